/*
 * Saves and searches orders. An order keeps its documents as references to the Document
 * collection; its rights map person identifiers to a right, as a document's does. A person sees
 * the orders and documents on which they hold at least ČTENÍ, and an Administrator sees all.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DataAcess;
using MisaFen.Model;

namespace MisaFen.Manager
{
    public class ZakazkaManager
    {
        private readonly Order _zakazka;

        public ZakazkaManager(Order zakazka)
        {
            _zakazka = zakazka;
        }

        /// <summary>
        /// Uploads the new documents' files, stores the documents, adds them to the order and saves
        /// the order.
        /// </summary>
        public async Task UlozZakazku(Action<double> procenta, Action<string> nazev, List<Document> noveDokumenty)
        {
            var documentManager = new DocumentManager();
            await documentManager.NahrajSouboryNaServer(noveDokumenty, procenta, nazev);
            documentManager.AddOrUpdateDocument(noveDokumenty);
            foreach (var dokument in noveDokumenty)
                _zakazka.DokumentyCollection.Add(dokument);
            UlozZakazku();
        }

        /// <summary>
        /// Undoes a failed UlozZakazku: deletes the files that reached the server and the documents
        /// that were stored.
        /// </summary>
        public async Task RollBackUlozeni(List<Document> noveDokumenty)
        {
            await new DocumentManager().SmazDokumentyZeServeruTry(noveDokumenty);
            foreach (var dokument in noveDokumenty.Where(dokument => dokument.Id != 0))
            {
                _zakazka.DokumentyCollection.Remove(dokument);
                DbContext.Session.Delete<Document>(ulozeny => ulozeny.Id == dokument.Id);
            }
        }

        /// <summary>
        /// Saves the order. References to stored documents that the signed-in user may not see,
        /// and that NactiDokumentyKzakazce therefore left out, are kept.
        /// </summary>
        public void UlozZakazku()
        {
            var skryte = DbContext.Session.LazyLoad<Order>("$.DokumentyCollection[*]", _zakazka.Id)?.DokumentyCollection
                .Where(dokument => dokument != null && !MaPravo(dokument.Permissions, AuthUser.Uzivatel) && !_zakazka.DokumentyCollection.Contains(dokument))
                .ToList();
            if (skryte == null || skryte.Count == 0)
            {
                DbContext.Session.AddOrUpdate(_zakazka);
                return;
            }
            var viditelne = _zakazka.DokumentyCollection;
            _zakazka.DokumentyCollection = new ObservableCollection<Document>(viditelne.Concat(skryte));
            try
            {
                DbContext.Session.AddOrUpdate(_zakazka);
            }
            finally
            {
                _zakazka.DokumentyCollection = viditelne;
            }
        }

        /// <summary>
        /// Saves the order's documents, then the order.
        /// </summary>
        public void UlozCelouZakazku()
        {
            new DocumentManager().AddOrUpdateDocument(_zakazka.DokumentyCollection.ToList());
            UlozZakazku();
        }

        /// <summary>
        /// Sets a person's right on the order; BEZ_OPRÁVNĚNÍ removes it. With prenestNaDokumenty the
        /// same right is set on each of the order's documents.
        /// </summary>
        public void PridejAktualizujOpravneni(Person osoba, Opravneni opravneni, bool prenestNaDokumenty)
        {
            if (opravneni == Opravneni.BEZ_OPRÁVNĚNÍ)
                _zakazka.Permissions.Remove(osoba.IdentifikatorOsoby);
            else
                _zakazka.Permissions[osoba.IdentifikatorOsoby] = opravneni;
            if (prenestNaDokumenty)
                foreach (var dokument in _zakazka.DokumentyCollection)
                    new DocumentManager(dokument).PridejAktualizujOpravneni(osoba, opravneni);
        }

        public List<KeyValuePair<Person, Opravneni>> NactiOpravneneOsobyOpravneni()
        {
            var personManager = new PersonManager();
            return _zakazka.Permissions
                .Select(pravo => new KeyValuePair<Person, Opravneni>(personManager.DejOsobuIdentifikator(pravo.Key), pravo.Value))
                .ToList();
        }

        /// <summary>
        /// Reads the order again with its documents, keeping those the person may see.
        /// </summary>
        public Order NactiDokumentyKzakazce(Person osoba)
        {
            var zakazka = DbContext.Session.LazyLoad<Order>("$.DokumentyCollection[*]", _zakazka.Id) ?? _zakazka;
            zakazka.DokumentyCollection = new ObservableCollection<Document>(
                zakazka.DokumentyCollection.Where(dokument => dokument != null && MaPravo(dokument.Permissions, osoba)));
            return zakazka;
        }

        /// <summary>
        /// Takes the document out of the order and deletes its files and its record.
        /// </summary>
        public async Task VymazDokument(Document dokument)
        {
            _zakazka.DokumentyCollection.Remove(dokument);
            await new DocumentManager(dokument).VymazDokument();
        }

        public static int PocetZakazek(Func<Order, bool> podminka)
        {
            return DbContext.Session.All<Order>().Count(podminka);
        }

        public static List<Order> DejVsechnyZakazkyProUzivatele(Person osoba)
        {
            return DbContext.Session.All<Order>().Where(zakazka => MaPravo(zakazka.Permissions, osoba)).ToList();
        }

        /// <summary>
        /// The signed-in user's orders whose name or requester matches the regular expression,
        /// ignoring case.
        /// </summary>
        public static List<Order> HledejZakazky(string vyraz)
        {
            var regex = new Regex(vyraz, RegexOptions.IgnoreCase);
            return DejVsechnyZakazkyProUzivatele(AuthUser.Uzivatel)
                .Where(zakazka => regex.IsMatch(zakazka.NazevZakazky ?? "") || regex.IsMatch(zakazka.Zadavatel?.NazevZadatele ?? ""))
                .ToList();
        }

        /// <summary>
        /// The signed-in user's orders that meet every filter.
        /// </summary>
        public static List<Order> HledejZakazky(List<Predicate<Order>> filtry)
        {
            return DejVsechnyZakazkyProUzivatele(AuthUser.Uzivatel).Where(zakazka => filtry.All(filtr => filtr(zakazka))).ToList();
        }

        public static Order NajdiZakazkuDleDokumentu(Document dokument)
        {
            return DbContext.Session.All<Order>().FirstOrDefault(zakazka => zakazka.DokumentyCollection.Any(d => d.Id == dokument.Id));
        }

        public static void CreateIndex()
        {
            DbContext.Session.CreateIndex<Order>(zakazka => zakazka.OrderId);
        }

        private static bool MaPravo(Dictionary<string, Opravneni> prava, Person osoba)
        {
            return osoba.RoleOsoby == Role.Administrator ||
                   prava.TryGetValue(osoba.IdentifikatorOsoby, out var pravo) && pravo >= Opravneni.ČTENÍ;
        }
    }
}
