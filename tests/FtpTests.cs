/*
 * Runs the order and document workflows of the view models and managers end to end. SpustFtp is
 * called in the constructor for every test, and SpustSmtp is called where e-mails are checked.
 * Each test builds its data with the Prostredi helpers, drives a command or view model, and then
 * checks where a change must land: the files under NaServeru, the Document records in DbContext,
 * the order's log and the view models. Background work is awaited with Dokonci on a task that a
 * callback completes, or waited on with Cekej against a condition. The failure cases call
 * ZastavFtp only after the data they need already exists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DataAcess;
using MisaFen.Factory;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.ViewModel;
using MisaFen.ViewModel.Helper;
using Xunit;

namespace MisaFen.Tests
{
    public class FtpTests : Prostredi
    {
        public FtpTests() => SpustFtp();

        [Fact]
        public async Task NewOrderWizardUploadsSavesAndNotifies()
        {
            SpustSmtp();
            // The save finishes in the background. The test learns it is done from the
            // PridanaNovaZakazka message, so the handler has to be registered before either save
            // command runs.
            var hotovo = new TaskCompletionSource<Order>();
            BaseViewModel.MessengerInstance.Register<Order>(MessengerEventName.PridanaNovaZakazka, o => hotovo.TrySetResult(o));
            // This view model is created before the save. The later Contains check expects it to
            // have picked up the new order while already open.
            var mojeZakazky = new MyOrderViewModel();
            var pruvodce = new AddOrderViewModel();
            pruvodce.Zakazka.NazevZakazky = "Lávka";
            pruvodce.Zakazka.Zadavatel.NazevZadatele = "Obec";
            // Two navigations bring the wizard to step index 2, the step where files and
            // colleagues are chosen.
            pruvodce.NavigujCommand.Execute(null);
            pruvodce.NavigujCommand.Execute(null);
            Assert.Equal(2, pruvodce.TransitionerIndex);
            pruvodce.TepmFileCollection.Add(NovySoubor("zprava.pdf", "obsah zprávy"));
            var kolega = pruvodce.Persons.Single(p => p.Person.UzivatelskeJmeno == "svoboda");
            kolega.IsSelected = true;
            kolega.Opravneni = Opravneni.ČTENÍ;

            // The first save runs with no VedouciZakazky set. It must leave the button enabled and
            // upload nothing.
            pruvodce.UlozZakazkuCommand.Execute(null);
            Assert.True(pruvodce.EnableButton);
            Assert.Empty(Directory.GetFileSystemEntries(FtpSlozka));

            pruvodce.Zakazka.VedouciZakazky = pruvodce.PersonList.Single(p => p.UzivatelskeJmeno == "novak");
            // Property names are recorded from here on, so the Subset check below demands that
            // each of its four names is raised during the successful save.
            var zmeny = new List<string>();
            pruvodce.PropertyChanged += (s, e) => zmeny.Add(e.PropertyName);
            pruvodce.UlozZakazkuCommand.Execute(null);
            var zakazka = await Dokonci(hotovo.Task);

            var dokument = new ZakazkaManager(zakazka).NactiDokumentyKzakazce(Kolega).DokumentyCollection.Single();
            Assert.Equal("obsah zprávy", File.ReadAllText(NaServeru(dokument.AktualniRevize.CestaKsouboru)));
            // Uzivatel is expected to get ČTENÍ_ZÁPIS on the uploaded document, not the ČTENÍ
            // chosen for the colleague.
            Assert.Equal(Opravneni.ČTENÍ_ZÁPIS, dokument.Permissions[Uzivatel.IdentifikatorOsoby]);
            Assert.Equal("Lávka", ZakazkaManager.DejVsechnyZakazkyProUzivatele(Kolega).Single().NazevZakazky);
            Assert.Contains(mojeZakazky.OrdersCollection, o => o.NazevZakazky == "Lávka");
            Assert.True(ZadavatelManager.Exist("Obec"));
            Assert.Equal("Nová zakázka", ZpravaManager.DejVsechnyZpravyProUzivatele(Uzivatel).Single().Predmet);
            Assert.Equal("Nová zakázka", ZpravaManager.DejVsechnyZpravyProUzivatele(Kolega).Single().Predmet);
            OverEmaily("Nová zakázka", "novak@misafen.test", "svoboda@misafen.test");
            // A successful save writes exactly three log entries for the order and returns the
            // wizard to step 0.
            Assert.Equal(3, LogManager.DejLog(zakazka).Count());
            Assert.Equal(0, pruvodce.TransitionerIndex);
            Assert.Subset(new HashSet<string>(zmeny), new HashSet<string> { "TepmFileCollection", "Persons", "PersonList", "ZadavatelCollection" });
        }

        [Fact]
        public async Task FailedUploadIsRolledBack()
        {
            var zakazka = NovaZakazka("Most", Admin, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA);
            var tovarna = new DocumentFactory(zakazka.DokumentRootSlozka);
            var prvni = await tovarna.CreateDocument(NovySoubor("a.txt", "a"));
            var druhy = await tovarna.CreateDocument(NovySoubor("b.txt", "b"));
            // The second document is pointed beneath the first one's server file, so its upload is
            // expected to fail after the first file has been written. That written file is what
            // the rollback must remove.
            druhy.AktualniRevize.CestaKsouboru = prvni.AktualniRevize.CestaKsouboru + "/b.txt";
            var chyba = new TaskCompletionSource<Order>();

            var prubeh = new OrderProgresViewModel(new List<Document> { prvni, druhy }, zakazka, null, o => chyba.TrySetResult(o));
            await Dokonci(chyba.Task);

            // After the failure the first file must be gone from the server, and no Document
            // record may remain in the database or on the order.
            Assert.True(prubeh.Error);
            Assert.False(File.Exists(NaServeru(prvni.AktualniRevize.CestaKsouboru)));
            Assert.Empty(DbContext.Session.All<Document>());
            Assert.Empty(new ZakazkaManager(zakazka).NactiDokumentyKzakazce(Admin).DokumentyCollection);
        }

        [Fact]
        public async Task DownloadDocumentToChosenFolder()
        {
            var zakazka = NovaZakazka("Most", Uzivatel, Opravneni.ČTENÍ);
            var dokument = await NovyDokument(zakazka, "vykres.pdf", Uzivatel, Opravneni.ČTENÍ);
            AuthUser.Login("novak", Heslo);
            var cil = Path.Combine(Slozka, "stazeno.pdf");

            await new DocumentManager(dokument).DownloadDocument(cil);

            // The helper gives each file the text "obsah " followed by its name, so vykres.pdf
            // holds "obsah vykres.pdf".
            Assert.Equal("obsah vykres.pdf", File.ReadAllText(cil));
            var detail = new OrderDetailViewModel(zakazka) { SelecteDocument = dokument };
            // The command must complete without error. The empty log shows that neither kind of
            // download writes a log entry.
            Assert.Null(await Spust(detail.DownloadCommand));
            Assert.Empty(LogManager.DejLog(zakazka));
        }

        [Fact]
        public async Task DeleteDocumentFromOrderDetail()
        {
            var zakazka = NovaZakazka("Most", Admin, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA);
            var zustava = await NovyDokument(zakazka, "zustava.txt", Admin, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ);
            var dokument = await NovyDokument(zakazka, "smazat.txt", Admin, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ);
            var detail = new OrderDetailViewModel(zakazka);
            detail.SelecteDocument = detail.Order.DokumentyCollection.Single(d => d.Name == "smazat.txt");
            // As the view's ListBox does once the document leaves the order.
            detail.Order.DokumentyCollection.CollectionChanged += (s, e) => detail.SelecteDocument = null;

            // Only smazat.txt may go: its file and record are removed, zustava.txt stays, and one
            // log entry names the deleted file.
            Assert.Null(await Spust(detail.OdstranitDokumentCommand));
            Assert.False(File.Exists(NaServeru(dokument.AktualniRevize.CestaKsouboru)));
            Assert.Null(DbContext.Session.FindOne<Document>(d => d.Id == dokument.Id));
            Assert.True(File.Exists(NaServeru(zustava.AktualniRevize.CestaKsouboru)));
            Assert.Equal(new[] { zustava.Id }, new ZakazkaManager(zakazka).NactiDokumentyKzakazce(Admin).DokumentyCollection.Select(d => d.Id));
            Assert.Contains("smazat.txt", LogManager.DejLog(zakazka).Single().PopisAktivity);
        }

        [Fact]
        public async Task DeleteWithFtpStoppedShowsErrorAndKeepsDocument()
        {
            var zakazka = NovaZakazka("Most", Admin, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA);
            var dokument = await NovyDokument(zakazka, "smazat.txt", Admin, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ);
            var detail = new OrderDetailViewModel(zakazka);
            detail.SelecteDocument = detail.Order.DokumentyCollection.Single();
            // The server is stopped after the document and the view model exist, so only the
            // delete meets the stopped server.
            ZastavFtp();

            // The failed delete must still complete without error, while the record, the order's
            // list and the empty log show that nothing was removed.
            Assert.Null(await Spust(detail.OdstranitDokumentCommand));
            Assert.NotNull(DbContext.Session.FindOne<Document>(d => d.Id == dokument.Id));
            Assert.Single(new ZakazkaManager(zakazka).NactiDokumentyKzakazce(Admin).DokumentyCollection);
            Assert.Empty(LogManager.DejLog(zakazka));
        }

        [Fact]
        public async Task AddDocumentsToOrder()
        {
            var zakazka = NovaZakazka("Most", Uzivatel, Opravneni.ČTENÍ_ZÁPIS);
            // The order grants Uzivatel ČTENÍ_ZÁPIS, and the new document is expected to carry the
            // same right.
            AuthUser.Login("novak", Heslo);
            var pridani = new AddDocumentViewModel(zakazka);
            pridani.TepmFileCollection.Add(NovySoubor("novy.txt", "nový soubor"));

            pridani.SaveCommand.Execute(null);

            // SaveCommand returns before the upload ends, so the first log entry for the order is
            // taken as the sign that the save has finished.
            Cekej(() => LogManager.DejLog(zakazka).Any());
            var dokument = new ZakazkaManager(zakazka).NactiDokumentyKzakazce(Uzivatel).DokumentyCollection.Single();
            Assert.Equal("nový soubor", File.ReadAllText(NaServeru(dokument.AktualniRevize.CestaKsouboru)));
            Assert.Equal(Opravneni.ČTENÍ_ZÁPIS, dokument.Permissions[Uzivatel.IdentifikatorOsoby]);
        }

        [Fact]
        public async Task AddRevisionUploadsAndMakesItCurrent()
        {
            var zakazka = NovaZakazka("Most", Admin, Opravneni.ČTENÍ_ZÁPIS);
            var dokument = await NovyDokument(zakazka, "plan.txt", Admin, Opravneni.ČTENÍ_ZÁPIS);
            var pridani = new AddRevizeViewModel(dokument, NovySoubor("plan2.txt", "verze 2"));
            // The constructor fills NovaRevize in the background, and SaveCommand needs it set
            // first.
            Cekej(() => pridani.NovaRevize != null);

            pridani.SaveCommand.Execute(null);

            Cekej(() => LogManager.DejLog(zakazka).Any());
            var ulozeny = DbContext.Session.FindOne<Document>(d => d.Id == dokument.Id);
            Assert.Equal(2, ulozeny.ListRevisions.Count);
            Assert.Equal("verze 2", File.ReadAllText(NaServeru(ulozeny.AktualniRevize.CestaKsouboru)));
        }

        [Fact]
        public async Task FailedRevisionUploadShowsErrorAndKeepsRevisions()
        {
            var zakazka = NovaZakazka("Most", Admin, Opravneni.ČTENÍ_ZÁPIS);
            var dokument = await NovyDokument(zakazka, "plan.txt", Admin, Opravneni.ČTENÍ_ZÁPIS);
            var pridani = new AddRevizeViewModel(dokument, NovySoubor("plan2.txt", "verze 2"));
            Cekej(() => pridani.NovaRevize != null);
            // The server is stopped only after the revision has been prepared, so the failure
            // happens during upload.
            ZastavFtp();

            Assert.Null(await Spust(pridani.SaveCommand));
            // After the failure the view model is no longer busy, and both the in-memory and the
            // stored document keep their single revision.
            Assert.False(pridani.IsWorking);
            Assert.Single(dokument.ListRevisions);
            Assert.Single(DbContext.Session.FindOne<Document>(d => d.Id == dokument.Id).ListRevisions);
            AddRevizeViewModel chybejici = null;
            // A revision from a file that does not exist must not throw out of the constructor and
            // must leave NovaRevize null.
            Assert.Null(await Spust(() => chybejici = new AddRevizeViewModel(dokument, Path.Combine(Slozka, "chybi.txt"))));
            Assert.Null(chybejici.NovaRevize);
        }
    }
}
