using System;
using System.Linq;
using System.Threading.Tasks;
using DataAcess;
using MaterialDesignThemes.Wpf;
using MisaFen.Factory;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.ViewModel;
using Xunit;

namespace MisaFen.Tests
{
    public class ZakazkyTests : Prostredi
    {
        /// <summary>
        /// Saved through ZakazkaManager so that the deadline and status set after NovaZakazka are
        /// stored too; osoba only gets the right to read.
        /// </summary>
        private Order UlozenaZakazka(string nazev, Person osoba, DateTime termin, OrderStatus stav = OrderStatus.Rozpracovaná)
        {
            var zakazka = NovaZakazka(nazev, osoba, Opravneni.ČTENÍ);
            zakazka.PozadovaneDatumDokonceni = termin;
            zakazka.OrderStatus = stav;
            new ZakazkaManager(zakazka).UlozZakazku();
            return zakazka;
        }

        /// <summary>
        /// Sorted names keep the assertions independent of the order in which a view model lists
        /// orders.
        /// </summary>
        private static string[] Nazvy(System.Collections.Generic.IEnumerable<Order> zakazky) => zakazky.Select(z => z.NazevZakazky).OrderBy(n => n).ToArray();

        [Fact]
        public void DashboardCountsReadableOrdersAndShowsMessages()
        {
            // Uzivatel can read Dnes, Později and Hotová; Cizí belongs to Kolega. Dnes and Později
            // are unfinished (2), and Hotová is excluded as Dokončená. Only Dnes counts as due
            // this month and as overdue. Později, 40 days out, always falls in a later month.
            UlozenaZakazka("Dnes", Uzivatel, DateTime.Today);
            UlozenaZakazka("Později", Uzivatel, DateTime.Today.AddDays(40));
            UlozenaZakazka("Hotová", Uzivatel, DateTime.Today, OrderStatus.Dokončená);
            UlozenaZakazka("Cizí", Kolega, DateTime.Today);
            // Messages are saved oldest first, and the dashboard is expected to list only
            // Uzivatel's two, newest first.
            ZpravaManager.UlozNovouZpravu(Admin, Uzivatel, "text", "Starší");
            ZpravaManager.UlozNovouZpravu(Admin, Uzivatel, "text", "Novější");
            ZpravaManager.UlozNovouZpravu(Admin, Kolega, "text", "Cizí");
            // Logging in after the setup means the view model is built for Uzivatel rather than
            // the administrator.
            AuthUser.Login("novak", Heslo);

            var nastenka = new DashboardViewModel();

            Assert.Equal(2, nastenka.PocetNedokoncenych);
            Assert.Equal(1, nastenka.PocetKdokonceeniTentoMesic);
            Assert.Equal(1, nastenka.PocetPoTerminu);
            Assert.Equal(new[] { "Novější", "Starší" }, nastenka.ZpravaKolekce.Select(z => z.Predmet));
        }

        [Fact]
        public void MessageDetailMarksMessageRead()
        {
            ZpravaManager.UlozNovouZpravu(Admin, Uzivatel, "text", "Ahoj");
            AuthUser.Login("novak", Heslo);

            // Merely constructing the detail view model must mark the message read; a fresh query
            // shows IsRead.
            new ZpravaDetailViewModel(ZpravaManager.DejVsechnyZpravyProUzivatele(Uzivatel).Single());

            Assert.True(ZpravaManager.DejVsechnyZpravyProUzivatele(Uzivatel).Single().IsRead);
        }

        [Fact]
        public void MyOrdersListSearchFilterAndClear()
        {
            UlozenaZakazka("Most přes řeku", Uzivatel, DateTime.Today.AddDays(5));
            UlozenaZakazka("Lávka", Uzivatel, DateTime.Today.AddDays(20).AddHours(15));
            UlozenaZakazka("Cizí most", Kolega, DateTime.Today.AddDays(5));
            AuthUser.Login("novak", Heslo);
            var moje = new MyOrderViewModel();
            Assert.Equal(new[] { "Lávka", "Most přes řeku" }, Nazvy(moje.OrdersCollection));

            // "MOST" matches "Most přes řeku" regardless of case, and "Cizí most" stays out
            // because only Kolega can read it.
            moje.VyhledejCommand.Execute("MOST");
            Assert.Equal(new[] { "Most přes řeku" }, Nazvy(moje.OrdersCollection));

            // A range from today to day 10 with an empty search keeps Most (day 5) and drops Lávka
            // (day 20, 15:00).
            moje.DateTimeOd = DateTime.Today;
            moje.DateTimeDo = DateTime.Today.AddDays(10);
            moje.VyhledejCommand.Execute("");
            Assert.Equal(new[] { "Most přes řeku" }, Nazvy(moje.OrdersCollection));

            // Clearing must reset the dates to null and list both orders again.
            moje.OdstranVsechnyFiltryCommand.Execute(null);
            Assert.Null(moje.DateTimeOd);
            Assert.Equal(new[] { "Lávka", "Most přes řeku" }, Nazvy(moje.OrdersCollection));
        }

        [Fact]
        public void DateFilterCoversWholeLastDayMatchesRequesterAndDefaultsToToday()
        {
            // Lávka is due at 15:00 on day 20, Most at midnight of day 20, and Dnes at 10:00
            // today.
            UlozenaZakazka("Lávka", Uzivatel, DateTime.Today.AddDays(20).AddHours(15));
            UlozenaZakazka("Most", Uzivatel, DateTime.Today.AddDays(20));
            UlozenaZakazka("Dnes", Uzivatel, DateTime.Today.AddHours(10));
            AuthUser.Login("novak", Heslo);
            // The upper bound is midnight of day 20, yet Lávka at 15:00 is expected to pass
            // because the last day counts whole.
            var moje = new MyOrderViewModel { DateTimeDo = DateTime.Today.AddDays(20) };

            // "Firma Lávka" matches the Zadavatel name that NovaZakazka sets, not the order name.
            moje.VyhledejCommand.Execute("Firma Lávka");
            Assert.Equal(new[] { "Lávka" }, Nazvy(moje.OrdersCollection));

            moje.DateTimeOd = null;
            moje.DateTimeDo = null;
            // With only a lower bound of today, the upper bound is expected to default to today as
            // well, so only Dnes (10:00 today) is listed and the day-20 orders are not.
            moje.DateTimeOd = DateTime.Today;
            moje.VyhledejCommand.Execute(null);
            Assert.Equal(new[] { "Dnes" }, Nazvy(moje.OrdersCollection));
        }

        [Fact]
        public void EditOrderCancelLeavesOriginalAndConfirmSaves()
        {
            var zakazka = NovaZakazka("Most", Admin, Opravneni.ČTENÍ_ZÁPIS);
            var editace = new EditOrderViewModel(zakazka);
            // Both the order name and the nested Zadavatel name are edited through
            // editace.Zakazka; cancelling must leave the original object unchanged in both.
            editace.Zakazka.NazevZakazky = "Lávka";
            editace.Zakazka.Zadavatel.NazevZadatele = "Jiná firma";

            editace.ZrusitCommand.Execute(null);
            Assert.Equal("Most", zakazka.NazevZakazky);
            Assert.Equal("Firma Most", zakazka.Zadavatel.NazevZadatele);

            editace = new EditOrderViewModel(zakazka);
            editace.Zakazka.NazevZakazky = "Lávka";
            // Confirming must store the new name, which is checked by a fresh read from the
            // database, and write exactly one log entry.
            editace.PovrditCommand.Execute(null);
            Assert.Equal("Lávka", DbContext.Session.FindOne<Order>(o => o.Id == zakazka.Id).NazevZakazky);
            Assert.Single(LogManager.DejLog(zakazka));
        }

        [Fact]
        public async Task OrderDetailShowsVisibleDocumentsPeopleAndLog()
        {
            var zakazka = NovaZakazka("Most", Uzivatel, Opravneni.ČTENÍ);
            // Uzivatel may read only a.txt, and b.txt is Kolega's, so the detail is expected to
            // show a.txt and list only Uzivatel among the order's people.
            await NovyDokument(zakazka, "a.txt", Uzivatel, Opravneni.ČTENÍ);
            await NovyDokument(zakazka, "b.txt", Kolega, Opravneni.ČTENÍ);
            LogManager.ZapisLog(zakazka, "Založeno");
            AuthUser.Login("novak", Heslo);

            var detail = new OrderDetailViewModel(zakazka);
            Assert.Equal(new[] { "a.txt" }, detail.Order.DokumentyCollection.Select(d => d.Name));
            Assert.Equal(new[] { "novak" }, detail.Persons.Select(p => p.Person.UzivatelskeJmeno));

            // The property is set by reflection with a TabItem built by name, and selecting the
            // tab named AktivityTabItem loads the log.
            typeof(OrderDetailViewModel).GetProperty("SelectedTab").SetValue(detail, Ovladac("TabItem", "Name", "AktivityTabItem"));
            Assert.Equal("Založeno", detail.LogCollection.Single().PopisAktivity);
        }

        [Fact]
        public async Task DocumentUserMayNotSeeIsKeptOnSaveAndRefused()
        {
            var zakazka = NovaZakazka("Most", Uzivatel, Opravneni.ČTENÍ_ZÁPIS);
            await NovyDokument(zakazka, "a.txt", Uzivatel, Opravneni.ČTENÍ);
            var skryty = await NovyDokument(zakazka, "b.txt", Kolega, Opravneni.ČTENÍ);
            AuthUser.Login("novak", Heslo);
            // Uzivatel loads the order with only the documents he can see, renames it and saves;
            // b.txt must still belong to the stored order, and his download of it must be refused.
            var videna = new ZakazkaManager(zakazka).NactiDokumentyKzakazce(Uzivatel);
            videna.NazevZakazky = "Most 2";

            new ZakazkaManager(videna).UlozZakazku();

            Assert.Equal(new[] { "a.txt", "b.txt" }, new ZakazkaManager(zakazka).NactiDokumentyKzakazce(Admin).DokumentyCollection.Select(d => d.Name).OrderBy(n => n));
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => new DocumentManager(skryty).DownloadDocument(System.IO.Path.Combine(Slozka, "b.txt")));
        }

        [Fact]
        public void PreviewRefusesLargeFilesAndUnknownTypes()
        {
            var detail = new OrderDetailViewModel(NovaZakazka("Most", Admin, Opravneni.ČTENÍ));
            // The queue is static on BaseViewModel, so it is emptied first and the two dequeued
            // messages then come from these two commands.
            var fronta = (SnackbarMessageQueue)BaseViewModel.MessageQueue;
            while (fronta.TryDequeue(out _)) { }

            // 6,000,000 bytes is over the 5 MB limit; the .exe file of 1,000 bytes is small but of
            // a type that has no preview.
            detail.SelecteDocument = DokumentSRevizi(6 * 1000 * 1000, ".pdf");
            detail.NahledSouboruCommand.Execute(null);
            detail.SelecteDocument = DokumentSRevizi(1000, ".exe");
            detail.NahledSouboruCommand.Execute(null);

            Assert.True(fronta.TryDequeue(out var prvni));
            Assert.Equal("Pro soubory větší jak 5MB není náhled k dispozici.", prvni);
            Assert.True(fronta.TryDequeue(out var druha));
            Assert.Equal("Pro zvolený typ souboru není náhled k dispozici.", druha);
        }

        private static Document DokumentSRevizi(double velikost, string typ)
        {
            // Documents with other ids, as SelecteDocument ignores one equal to the current.
            var dokument = new Document { Id = (int)velikost };
            // Preview reads size and type from the revision; Id comes out as 6000000 and 1000 for
            // the two documents.
            dokument.ListRevisions.Add(new Revize { Velikost = velikost, TypeDocument = typ, NazevSouboruRevize = "soubor" + typ });
            return dokument;
        }

        [Fact]
        public async Task SetCurrentRevision()
        {
            var zakazka = NovaZakazka("Most", Admin, Opravneni.ČTENÍ_ZÁPIS);
            var dokument = await NovyDokument(zakazka, "plan.txt", Admin, Opravneni.ČTENÍ_ZÁPIS);
            var puvodni = dokument.AktualniRevize;
            // A second revision is added, made current and stored; the command then restores the
            // original, and the test expects a single log entry, written by the command.
            var nova = await new RevizeFactory().CreateRevision(NovySoubor("plan2.txt", "2"), dokument.RootFolder, Admin);
            var manager = new DocumentManager(dokument);
            dokument.ListRevisions.Add(nova);
            manager.OznacJakoAktualniRevizi(nova);
            manager.UpdateDocument();

            new SpravujRevizeViewModel(dokument).NastavJakoAktualniReviziCommand.Execute(puvodni);

            Assert.Equal(puvodni.IdRevize, DbContext.Session.FindOne<Document>(d => d.Id == dokument.Id).AktualniRevize.IdRevize);
            Assert.Single(LogManager.DejLog(zakazka));
        }

        [Fact]
        public async Task DocumentSaveRefusesCopyChangedByAnotherUser()
        {
            var dokument = await NovyDokument(NovaZakazka("Most", Admin, Opravneni.ČTENÍ_ZÁPIS), "plan.txt", Admin, Opravneni.ČTENÍ_ZÁPIS);
            // kopie is read before dokument is updated, so afterwards saving kopie by either
            // method must throw, while dokument itself can still be saved.
            var kopie = DbContext.Session.FindOne<Document>(d => d.Id == dokument.Id);
            new DocumentManager(dokument).UpdateDocument();

            Assert.ThrowsAny<Exception>(() => new DocumentManager(kopie).UpdateDocument());
            Assert.ThrowsAny<Exception>(() => new DocumentManager().AddOrUpdateDocument(kopie));
            new DocumentManager(dokument).UpdateDocument();
        }

        [Fact]
        public async Task DocumentPermissionsDialogSavesNewColleague()
        {
            var zakazka = NovaZakazka("Most", Admin, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA);
            var dokument = await NovyDokument(zakazka, "a.txt", Admin, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA);
            var dialog = new NastavOpravneniSoubourViewModel(dokument);
            // Confirming finishes on another thread, so the test waits for the log entry before it
            // reads the stored permission.
            dialog.SelectedPerson = dialog.DostupneOsobyList.Single(p => p.UzivatelskeJmeno == "svoboda");
            dialog.SelectedOpravneni = Opravneni.ČTENÍ;
            dialog.PridatCommand.Execute(null);

            dialog.PovrditCommand.Execute(null);

            Cekej(() => LogManager.DejLog(zakazka).Any());
            Assert.Equal(Opravneni.ČTENÍ, DbContext.Session.FindOne<Document>(d => d.Id == dokument.Id).Permissions[Kolega.IdentifikatorOsoby]);
        }

        [Fact]
        public async Task OrderPermissionsDialogCopiesRightsAndNotifies()
        {
            SpustSmtp();
            var zakazka = NovaZakazka("Most", Admin, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA);
            var dokument = await NovyDokument(zakazka, "a.txt", Admin, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA);
            // ZdeditProSoubory makes the right that is granted on the order apply to its documents
            // too; SMTP runs because confirming mails the new colleague.
            var dialog = new NastavOpravneniZakazkaViewModel(zakazka) { ZdeditProSoubory = true };
            dialog.SelectedPerson = dialog.DostupneOsobyList.Single(p => p.UzivatelskeJmeno == "svoboda");
            dialog.SelectedOpravneni = Opravneni.ČTENÍ_ZÁPIS;
            dialog.PridatCommand.Execute(null);

            dialog.PovrditCommand.Execute(null);

            OverEmaily("Stali jste se spolupracovníkem na zakázce", "svoboda@misafen.test");
            Cekej(() => LogManager.DejLog(zakazka).Any());
            Assert.Equal("Most", ZakazkaManager.DejVsechnyZakazkyProUzivatele(Kolega).Single().NazevZakazky);
            Assert.Equal(Opravneni.ČTENÍ_ZÁPIS, DbContext.Session.FindOne<Document>(d => d.Id == dokument.Id).Permissions[Kolega.IdentifikatorOsoby]);
            Assert.Equal("Stali jste se spolupracovníkem na zakázce", ZpravaManager.DejVsechnyZpravyProUzivatele(Kolega).Single().Predmet);
        }

        [Fact]
        public async Task NoRightRemovesPersonFromOrderAndDocuments()
        {
            var zakazka = NovaZakazka("Most", Kolega, Opravneni.ČTENÍ);
            var dokument = await NovyDokument(zakazka, "a.txt", Kolega, Opravneni.ČTENÍ);

            // BEZ_OPRÁVNĚNÍ with true is expected to remove Kolega's entry from both the order and
            // the document, checked on the objects in memory.
            new ZakazkaManager(zakazka).PridejAktualizujOpravneni(Kolega, Opravneni.BEZ_OPRÁVNĚNÍ, true);

            Assert.Empty(zakazka.Permissions);
            Assert.Empty(dokument.Permissions);
        }
    }
}
