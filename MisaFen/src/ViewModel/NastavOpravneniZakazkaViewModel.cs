/*
 * Edits who may work on one order, and with which right, inside a MaterialDesign dialog. The
 * constructor loads the order's current people and rights into OsobySopravnenim and all people
 * into DostupneOsobyList. Pridat appends each new entry both there and in novePridaneOsoby. Ulozit
 * runs on a thread-pool task: it can copy the new people's rights onto every document, writes
 * every listed right to the order and saves the order once. Only after that does it message,
 * e-mail and log each new person and close the dialog on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MisaFen.Helper;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;
using MaterialDesignThemes.Wpf;

namespace MisaFen.ViewModel
{
    /// <summary>
    /// The declarative demand makes construction and every member call throw a SecurityException
    /// unless Thread.CurrentPrincipal is authenticated.
    /// </summary>
    [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Authenticated = true)]
    public class NastavOpravneniZakazkaViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds only the entries added in this dialog session. Each is also in OsobySopravnenim,
        /// and Ulozit uses this subset for document rights, notifications and the "added" log line.
        /// </summary>
        private readonly List<PersonItemsControl> novePridaneOsoby;
        private bool _isWorking;
        public NastavOpravneniZakazkaViewModel(Order zakazka)
        {
            novePridaneOsoby = new List<PersonItemsControl>();
            ZavritCommand = new DelegateCommand(ZavritOkno);
            PovrditCommand = new DelegateCommand(Ulozit);
            PridatCommand = new DelegateCommand(Pridat);
            // Zakazka must be assigned before NactiSeznamOsob, which builds its ZakazkaManager
            // from it.
            Zakazka = zakazka;
            NactiSeznamOsob();
        }

        public Order Zakazka { get; set; }
        public ICommand ZavritCommand { get; set; }
        public ICommand PovrditCommand { get; set; }
        public ICommand PridatCommand { get; set; }
        public Person SelectedPerson { get; set; }

        public ObservableCollection<PersonItemsControl> OsobySopravnenim { get; set; }

        public List<Person> DostupneOsobyList { get; set; }
        public Opravneni? SelectedOpravneni { get; set; }
        public bool ZdeditProSoubory { get; set; }

        public bool IsWorking
        {
            get { return _isWorking; }
            set
            {
                _isWorking = value;
                OnPropertyChanged(nameof(IsWorking));
            }
        }

        /// <summary>
        /// Metoda pro přidání oprávneného uživatele
        /// </summary>
        /// <param name="o"></param>
        private void Pridat(object o)
        {
            // Both a person and a right are needed. If either is missing, the same error is shown
            // and nothing is added.
            if (SelectedPerson == null)
            {
                Dialogs.ShowErrorDialog("Vyberte osobu a její oprávnění.");
                return;
            }
            if (SelectedOpravneni != null)
            {
                // Nothing checks whether the person is already listed, so picking the same person
                // twice gives two entries, and Ulozit writes both in list order.
                var controlItem = new PersonItemsControl(SelectedPerson) {Opravneni = SelectedOpravneni.Value};
                OsobySopravnenim.Add(controlItem);
                novePridaneOsoby.Add(controlItem);
            }
            else
                Dialogs.ShowErrorDialog("Vyberte osobu a její oprávnění.");
        }

        /// <summary>
        /// Metoda pro uložení oprávnění
        /// </summary>
        /// <param name="o"></param>
        private void Ulozit(object o)
        {
            Task.Run(() =>
            {
                IsWorking = true;
                try
                {
                    // With ZdeditProSoubory set, each new person gets their right on each document
                    // of the order; for example, 2 new people and 3 documents make 6
                    // DocumentManager calls. People who were on the order before the dialog opened
                    // are not copied to documents.
                    if (ZdeditProSoubory)
                    {
                        foreach (
                            PersonItemsControl nova in
                                novePridaneOsoby)
                            foreach (Document document in Zakazka.DokumentyCollection)
                            {
                                var tmpManager = new DocumentManager(document);
                                tmpManager.PridejAktualizujOpravneni(nova.Person, nova.Opravneni);
                            }
                    }

                    var zakazkaManager = new ZakazkaManager(Zakazka);
                    // Every listed entry, old or new, is written with the flag false, but only
                    // entries whose IsSelected is true get a "changed" log line.
                    foreach (PersonItemsControl control in OsobySopravnenim)
                    {
                        zakazkaManager.PridejAktualizujOpravneni(control.Person,
                            control.Opravneni, false);
                        if (control.IsSelected)
                            LogManager.ZapisLog(Zakazka,
                                $"Uživatel {AuthUser.Uzivatel.CeleJmeno} změnil opravnění spolupracovníka {control.Person.CeleJmeno} na {control.Opravneni}");
                    }

                    // The order is saved once, after all rights are set. If anything above throws,
                    // no message, e-mail or "added" log is sent for new people and the dialog
                    // stays open.
                    zakazkaManager.UlozCelouZakazku();

                    foreach (PersonItemsControl nova in novePridaneOsoby)
                    {
                        ZpravaManager.UlozNovouZpravu(AuthUser.System, nova.Person,
                            $"Uživatel {AuthUser.Uzivatel.CeleJmeno} vás přidal jako spolupracovníka k zakázce {Zakazka.NazevZakazky} zpracovávanou pro {Zakazka.Zadavatel.NazevZadatele}",
                            "Stali jste se spolupracovníkem na zakázce");
                        EmailSender.SendEmail(nova.Person, "Stali jste se spolupracovníkem na zakázce",
                            $"Uživatel {AuthUser.Uzivatel.CeleJmeno} vás přidal jako spolupracovníka k zakázce {Zakazka.NazevZakazky} zpracovávanou pro {Zakazka.Zadavatel.NazevZadatele}");
                        LogManager.ZapisLog(Zakazka,
                            $"Uživatel {AuthUser.Uzivatel.CeleJmeno} přidal k zakázce nového spolupracovníka {nova.Person.CeleJmeno} s oprvněním {nova.Opravneni}");
                    }

                    // Closing the dialog and queuing the snackbar go through the dispatcher
                    // because this code runs on a pool thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DialogHost.CloseDialogCommand.Execute(null, null);
                        MessageQueue.Enqueue("Oprávnění byla úspěšně upravena.");
                    });
                }
                catch (Exception e)
                {
                    Dialogs.ShowErrorDialog("Chyba při nastavování oprávnění.\n" + e.Message);
                }
                finally
                {
                    // Reset in finally so the busy state clears after both success and failure.
                    IsWorking = false;
                }
            });
        }

        /// <summary>
        /// Metoda pro zavření okna
        /// </summary>
        /// <param name="o"></param>
        private void ZavritOkno(object o)
        {
            DialogHost.CloseDialogCommand.Execute(null, null);
        }

        /// <summary>
        /// Metoda pro získání seznamu osob
        /// </summary>
        private void NactiSeznamOsob()
        {
            try
            {
                // The collection is created before any load step, so a failure below still leaves
                // a list, empty or partly filled, for the view; DostupneOsobyList then stays null.
                OsobySopravnenim = new ObservableCollection<PersonItemsControl>();
                var manager = new ZakazkaManager(Zakazka);
                var opravneneOsobyList = manager.NactiOpravneneOsobyOpravneni();
                foreach (KeyValuePair<Person, Opravneni> osoba in opravneneOsobyList)
                {
                    OsobySopravnenim.Add(new PersonItemsControl(osoba.Key) {Opravneni = osoba.Value});
                }
                var pmanager = new PersonManager();
                DostupneOsobyList = new List<Person>(pmanager.DejVsechnyOsoby());
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Chyba při získávání seznamu osob.\n" + e.Message);
            }
        }
    }
}
