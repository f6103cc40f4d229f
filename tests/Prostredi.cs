/*
 * What every test of the program needs: one shared Principal as the program's start sets it, an
 * Application so that error dialogs fail quietly, and per test a temporary folder with its own
 * database file (an administrator, a user and a colleague, one GSetting row) and its own FTP folder.
 * A test that needs FTP or e-mail starts the real servers on free local ports through SpustFtp and
 * SpustSmtp; GSetting points at them by name.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DataAcess;
using MisaFen.Factory;
using MisaFen.Helper;
using MisaFen.Manager;
using MisaFen.Model;
using netDumbster.smtp;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MisaFen.Tests
{
    /// <summary>
    /// Base for every test class: xunit makes a new instance per test, so the constructor builds a
    /// fresh environment for each test and Dispose removes it afterwards.
    /// </summary>
    public abstract class Prostredi : IDisposable
    {
        /// <summary>
        /// The one password that NovaOsoba hashes for every person, so the constructor and the
        /// tests can log in as any of them with it.
        /// </summary>
        protected const string Heslo = "heslo1234";
        /// <summary>
        /// Assembly-qualified suffix used to load WPF types by reflection here and in Ovladac.
        /// </summary>
        private const string Wpf = "PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
        /// <summary>
        /// Static, so every test instance and every thread share the same Principal object.
        /// </summary>
        private static readonly Principal SdilenyPrincipal = new Principal();
        /// <summary>
        /// The FTP server process started by SpustFtp; it stays null in tests that never start one.
        /// </summary>
        private Process _ftp;

        static Prostredi()
        {
            // The default thread principal of an AppDomain may be set only once, which the static
            // constructor ensures; threads started later in the domain pick up this object.
            AppDomain.CurrentDomain.SetThreadPrincipal(SdilenyPrincipal);
            // WPF allows a single Application per AppDomain, so it is created once here rather
            // than per test; throwOnError makes a missing assembly fail at once.
            Activator.CreateInstance(Type.GetType("System.Windows.Application, " + Wpf, true));
        }

        protected Prostredi()
        {
            // Tests may run their constructor on different threads, so the current thread gets the
            // shared principal as well.
            Thread.CurrentPrincipal = SdilenyPrincipal;
            // The GUID keeps each test's folder, database and FTP files apart from every other
            // test.
            Slozka = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "misafen-" + Guid.NewGuid())).FullName;
            FtpSlozka = Directory.CreateDirectory(Path.Combine(Slozka, "ftp")).FullName;
            // Code that locates its configuration through XDG_CONFIG_HOME writes into the test
            // folder, which Dispose deletes.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Slozka);
            CestaDb = Path.Combine(Slozka, "misafen.db");
            // Must run before NovaOsoba and the GSetting insert, which both write through
            // DbContext.Session.
            DbContext.Init(CestaDb);
            Admin = NovaOsoba("admin", Role.Administrator);
            Uzivatel = NovaOsoba("novak", Role.Uživatel);
            Kolega = NovaOsoba("svoboda", Role.Uživatel);
            // The FTP password is stored encrypted with Zasifruj and matches the -P argument of
            // SpustFtp; the ports are filled in later by SpustFtp and SpustSmtp.
            DbContext.Session.Add(new GSetting { AdresaFTP = "localhost", UserFTP = "misafen", HesloFTP = Zasifruj("ftpheslo"), Smtp = "localhost", EmailJmeno = "misafen@misafen.test" });
            // Loads the row into GlobalSettings.Setting, the object that SpustFtp and SpustSmtp
            // then give their ports to.
            GlobalSettings.NactiNastaveni();
            // Every test starts logged in as the administrator; tests switch to another person
            // with AuthUser.Login.
            AuthUser.Login("admin", Heslo);
        }

        protected string Slozka { get; }
        protected string FtpSlozka { get; }
        protected string CestaDb { get; }
        protected Person Admin { get; }
        protected Person Uzivatel { get; }
        protected Person Kolega { get; }
        protected SimpleSmtpServer Smtp { get; private set; }

        public void Dispose()
        {
            // The servers are stopped and the user logged out before the folder holding the
            // database is removed.
            ZastavFtp();
            Smtp?.Dispose();
            // An ArgumentException from LogOut is ignored so that the folder is still deleted.
            try { AuthUser.LogOut(); } catch (ArgumentException) { }
            Directory.Delete(Slozka, true);
        }

        /// <summary>
        /// Encrypts with the passDBGlobal and passDBLocal app settings from the test configuration.
        /// </summary>
        protected static string Zasifruj(string heslo) =>
            Encryption.AesEncryptString(heslo, ConfigurationManager.AppSettings["passDBGlobal"], ConfigurationManager.AppSettings["passDBLocal"]);

        /// <summary>
        /// Stores the person at once and returns that same object, so tests can use its
        /// IdentifikatorOsoby as a permission key.
        /// </summary>
        protected Person NovaOsoba(string jmeno, Role role)
        {
            var osoba = new Person
            {
                UzivatelskeJmeno = jmeno, Jmeno = jmeno, Prijmeni = "Test", Email = jmeno + "@misafen.test", RoleOsoby = role,
                Heslo = Encryption.CreateHashPassword(Heslo), IdentifikatorOsoby = Guid.NewGuid().ToString()
            };
            DbContext.Session.Add(osoba);
            return osoba;
        }

        /// <summary>
        /// Runs pyftpdlib as a python3 process on a free loopback port, with write access (-w),
        /// serving FtpSlozka for the user and password held in GSetting.
        /// </summary>
        protected void SpustFtp()
        {
            var port = VolnyPort();
            _ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                $"-m pyftpdlib -i 127.0.0.1 -p {port} -w -d \"{FtpSlozka}\" -u misafen -P ftpheslo") { UseShellExecute = false, RedirectStandardError = true });
            // Standard error is read asynchronously into an empty handler so the server's output
            // is drained and the pipe does not fill up.
            _ftp.ErrorDataReceived += (s, e) => { };
            _ftp.BeginErrorReadLine();
            GlobalSettings.Setting.PortFtp = port;
            // Polls up to 100 times at 100 ms intervals, about 10 seconds in all, and returns on
            // the first successful connection; otherwise it throws.
            for (var pokus = 0; pokus < 100; pokus++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("FTP server did not start.");
        }

        protected void ZastavFtp()
        {
            // Does nothing when no server was started or it has already exited, so Dispose can
            // call it after every test.
            if (_ftp == null || _ftp.HasExited) return;
            _ftp.Kill();
            // Blocks until the process has ended, so the caller continues only once the server is
            // gone.
            _ftp.WaitForExit();
        }

        protected void SpustSmtp()
        {
            // Received mail is kept in memory by the server, where OverEmaily reads it.
            Smtp = SimpleSmtpServer.Start(VolnyPort());
            GlobalSettings.Setting.SmtpPort = Smtp.Configuration.Port;
        }

        /// <summary>
        /// Waits for what the program finishes on another thread.
        /// </summary>
        protected static void Cekej(Func<bool> podminka)
        {
            // Gives up after 30 seconds and checks the condition every 50 ms.
            var konec = DateTime.Now.AddSeconds(30);
            while (!podminka())
            {
                if (DateTime.Now > konec)
                    throw new TimeoutException();
                Thread.Sleep(50);
            }
        }

        protected Order NovaZakazka(string nazev, Person osoba, Opravneni pravo)
        {
            // The administrator is always the leader, and the Zadavatel name is "Firma " plus
            // nazev; only the given person is granted pravo.
            var zakazka = new Order { NazevZakazky = nazev, VedouciZakazky = Admin, Zadavatel = new Zadavatel { NazevZadatele = "Firma " + nazev } };
            zakazka.Permissions[osoba.IdentifikatorOsoby] = pravo;
            DbContext.Session.Add(zakazka);
            return zakazka;
        }

        /// <summary>
        /// A stored document of the order whose file already lies in the FTP folder.
        /// </summary>
        protected async Task<Document> NovyDokument(Order zakazka, string nazev, Person osoba, Opravneni pravo)
        {
            // The factory works from a local file made by NovySoubor; copying that file to the
            // revision's path under FtpSlozka puts it where the FTP server serves it, with no
            // upload needed.
            var dokument = await new DocumentFactory(zakazka.DokumentRootSlozka).CreateDocument(NovySoubor(nazev, "obsah " + nazev));
            dokument.Permissions[osoba.IdentifikatorOsoby] = pravo;
            var naServeru = NaServeru(dokument.AktualniRevize.CestaKsouboru);
            Directory.CreateDirectory(Path.GetDirectoryName(naServeru));
            File.Copy(dokument.AktualniRevize.OriginalCesta, naServeru);
            new DocumentManager().AddDocument(dokument);
            zakazka.DokumentyCollection.Add(dokument);
            new ZakazkaManager(zakazka).UlozZakazku();
            return dokument;
        }

        /// <summary>
        /// Runs a view-model command with a null parameter.
        /// </summary>
        protected static Task<Exception> Spust(ICommand prikaz) => Spust(() => prikaz.Execute(null));

        /// <summary>
        /// Runs a command or a constructor and waits for the async void work that it starts, which
        /// xunit's context tracks; returns the exception that escaped that work, if any.
        /// </summary>
        protected static Task<Exception> Spust(Action akce)
        {
            // The xunit context counts async void operations started while it is current;
            // restoring the previous context in finally limits the count to work started by akce.
            var kontext = new AsyncTestSyncContext(null);
            var puvodni = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(kontext);
            try
            {
                akce();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(puvodni);
            }
            // The task completes once every counted operation has ended and yields the first
            // exception that escaped, or null.
            return kontext.WaitForCompletionAsync();
        }

        protected static async Task<T> Dokonci<T>(Task<T> uloha)
        {
            // If the 30-second delay wins, Assert.Same fails instead of the test hanging;
            // otherwise the second await returns the result or rethrows.
            Assert.Same(uloha, await Task.WhenAny(uloha, Task.Delay(30000)));
            return await uloha;
        }

        protected void OverEmaily(string predmet, params string[] prijemci)
        {
            // Waits for as many mails as there are recipients, then compares all addresses of all
            // mails, sorted, with prijemci, so prijemci must be given in sorted order.
            Cekej(() => Smtp.ReceivedEmailCount >= prijemci.Length);
            Assert.Equal(prijemci, Smtp.ReceivedEmail.SelectMany(email => email.ToAddresses).Select(adresa => adresa.Address).OrderBy(a => a));
            Assert.All(Smtp.ReceivedEmail, email => Assert.Equal(predmet, email.Subject));
        }

        /// <summary>
        /// A WPF control made by name, as the tests cannot reference WPF: its properties are set by
        /// reflection.
        /// </summary>
        protected static object Ovladac(string typ, string vlastnost, object hodnota)
        {
            // typ is a class in System.Windows.Controls, for example TabItem or PasswordBox.
            var ovladac = Activator.CreateInstance(Type.GetType($"System.Windows.Controls.{typ}, {Wpf}", true));
            ovladac.GetType().GetProperty(vlastnost).SetValue(ovladac, hodnota);
            return ovladac;
        }

        protected static object HesloBox(string heslo) => Ovladac("PasswordBox", "Password", heslo);

        /// <summary>
        /// Maps a path on the FTP server to the file on disk in the folder that the server serves.
        /// </summary>
        protected string NaServeru(string vzdalenaCesta) => Path.Combine(FtpSlozka, vzdalenaCesta);

        protected string NovySoubor(string nazev, string obsah)
        {
            // The file lies in Slozka, so Dispose removes it; a file of the same name is
            // overwritten.
            var cesta = Path.Combine(Slozka, nazev);
            File.WriteAllText(cesta, obsah);
            return cesta;
        }

        private static int VolnyPort()
        {
            // Port 0 lets the system choose a free loopback port, which is read back and released
            // for the server to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
