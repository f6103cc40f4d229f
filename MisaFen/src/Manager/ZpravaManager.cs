/*
 * Stores the messages that people get from the program or from each other, and marks them read.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DataAcess;
using MisaFen.Model;

namespace MisaFen.Manager
{
    /// <summary>
    /// Wraps one message so it can be marked read and saved; the static members store new messages,
    /// list a recipient's messages and index them.
    /// </summary>
    public class ZpravaManager
    {
        private readonly Zprava _zprava;

        public ZpravaManager(Zprava zprava)
        {
            _zprava = zprava;
        }

        public void OznacJakoPrectenou()
        {
            // Sets the flag on the object in memory only; call UlozZpravu afterwards to store it.
            _zprava.IsRead = true;
        }

        public void UlozZpravu()
        {
            DbContext.Session.AddOrUpdate(_zprava);
        }

        public static void UlozNovouZpravu(Person odKoho, Person komu, string text, string predmet)
        {
            // Uses Add rather than AddOrUpdate because a message built here is always new; Datum
            // takes the local time, which DejVsechnyZpravyProUzivatele sorts on.
            DbContext.Session.Add(new Zprava
            {
                OdKoho = odKoho,
                Komu = komu,
                TextZpravy = text,
                Predmet = predmet,
                Datum = DateTime.Now
            });
        }

        /// <summary>
        /// The person's messages, newest first.
        /// </summary>
        public static ObservableCollection<Zprava> DejVsechnyZpravyProUzivatele(Person osoba)
        {
            // Matches the recipient by IdentifikatorOsoby, not by object reference, so a
            // separately loaded Person still finds its messages.
            var zpravy = DbContext.Session.Find<Zprava>(zprava => zprava.Komu.IdentifikatorOsoby == osoba.IdentifikatorOsoby);
            return new ObservableCollection<Zprava>(zpravy.OrderByDescending(zprava => zprava.Datum));
        }

        public static void CreateIndex()
        {
            // Indexes the same recipient identifier that DejVsechnyZpravyProUzivatele filters on.
            DbContext.Session.CreateIndex<Zprava>(zprava => zprava.Komu.IdentifikatorOsoby);
        }
    }
}
