/*
 * Runs the dialog for granting colleagues permissions on one document. On construction it loads
 * the people who already hold permissions into the displayed list and all people into the pick
 * list. Pridat appends the chosen person and permission both to the displayed list and to
 * noveOsoby. Ulozit runs on a background task. It checks that the user holds full rights on the
 * document and writes every listed person's permission through one DocumentManager. It then saves
 * the document once, writes log entries against the owning order and closes the dialog on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;
using MaterialDesignThemes.Wpf;

namespace MisaFen.ViewModel
{
    [PrincipalPermission(SecurityAction.Demand, Authenticated = true)]
    public class NastavOpravneniSoubourViewModel : BaseViewModel
    {
        private bool _isWorking;

        /// <summary>
        /// Rows added during this dialog, used only to write the "added" log entries after saving.
        /// Rows loaded from the document are never in it.
        /// </summary>
        private readonly List<PersonItemsControl> noveOsoby =
            new List<PersonItemsControl>();

        //Konstktur
        public NastavOpravneniSoubourViewModel(Document dokument)
        {
            ZavritCommand = new DelegateCommand(ZavritOkno);
            PovrditCommand = new DelegateCommand(Ulozit);
            PridatCommand = new DelegateCommand(Pridat);
            // Document must be set before NactiSeznamOsob, which builds a DocumentManager from it.
            Document = dokument;
            //pro zobrazení listu
            NactiSeznamOsob();
        }

        public Document Document { get; set; }

        //Příkazy
        public ICommand ZavritCommand { get; set; }
        public ICommand PovrditCommand { get; set; }

        public ICommand PridatCommand { get; set; }

        //Osoby kterým mohou být přidělena oprávnění
        public Person SelectedPerson { get; set; }

        //observablecollection seznam příjemců odpoveddi +opravneni
        public ObservableCollection<PersonItemsControl> OsobySopravnenim { get; set; }

        //zdrojová kolekce 
        public List<Person> DostupneOsobyList { get; set; }

        //vybrané oprvánení v combboxu
        public Opravneni? SelectedOpravneni { get; set; }

        public bool IsWorking
        {
            get => _isWorking;
            set
            {
                _isWorking = value;
                OnPropertyChanged("IsWorking");
            }
        }

        /// <summary>
        /// Přidání na seinamk dalšího příjmce
        /// </summary>
        /// <param name="o"></param>
        private void Pridat(object o)
        {
            // Both a person and a permission must be chosen. SelectedOpravneni is nullable so an
            // empty combo box can be detected.
            if (SelectedPerson != null && SelectedOpravneni != null)
            {
                var controlItem = new PersonItemsControl(SelectedPerson)
                {
                    Opravneni = (Opravneni) SelectedOpravneni
                };
                OsobySopravnenim.Add(controlItem);
                noveOsoby.Add(controlItem);
            }
            else
            {
                Dialogs.ShowErrorDialog("Vyberte osobu a její oprávnění.");
            }
        }

        /// <summary>
        /// Uložení oprávnění
        /// </summary>
        /// <param name="o"></param>
        private void Ulozit(object o)
        {
            // The task is not awaited, so the command returns at once, and IsWorking marks the
            // busy state while the save runs.
            Task.Run(() =>
            {
                IsWorking = true;
                // The permission check at the top throws when the user lacks full rights, so
                // nothing is written and the catch shows the message.
                try
                {
                    //ověření oprávnění
                    AuthUser.OverOpravneni(Document, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA);
                    var order = ZakazkaManager.NajdiZakazkuDleDokumentu(Document);

                    var dm = new DocumentManager(Document);

                    // Every row is written, including unchanged ones loaded at start, so the
                    // stored permissions end up matching the displayed list.
                    foreach (var control in OsobySopravnenim)
                    {
                        dm.PridejAktualizujOpravneni(control.Person, control.Opravneni);


                        // Only rows with IsSelected set get a "changed" log entry.
                        if (control.IsSelected)
                            LogManager.ZapisLog(order,
                                $"Uživatel {AuthUser.Uzivatel.CeleJmeno} změnil opravnění u souboru {Document.AktualniRevize.NazevSouboruRevize} pro spolupracovníka {control.Person.CeleJmeno} na {control.Opravneni}");
                    }

                    // A single UpdateDocument after the loop saves all permission changes
                    // together.
                    dm.UpdateDocument();

                    // "Added" entries are written only after UpdateDocument returns, so a failed
                    // save logs no additions.
                    foreach (var newControl in noveOsoby)
                        LogManager.ZapisLog(order,
                            $"Uživatel {AuthUser.Uzivatel.CeleJmeno} přidal nového spolupracovníka  {newControl.Person.CeleJmeno} pro soubor {Document.AktualniRevize.NazevSouboruRevize} s oprávněním {newControl.Opravneni}");

                    //zavření a Odeslání notifikace
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Closing the dialog and queuing the snackbar message touch UI objects, so
                        // they run through the dispatcher.
                        DialogHost.CloseDialogCommand.Execute(null, null);
                        MessageQueue.Enqueue("Oprávnění byla úspěšně nastavena.");
                    });
                }
                catch (Exception ex)
                {
                    Dialogs.ShowErrorDialog("Chyba při nastavování oprávnění.\n" + ex.Message);
                }
                finally
                {
                    IsWorking = false;
                }
            });
        }

        /// <summary>
        /// Zavření okna
        /// </summary>
        /// <param name="o"></param>
        private void ZavritOkno(object o)
        {
            DialogHost.CloseDialogCommand.Execute(null, null);
        }

        /// <summary>
        /// List vsech osob z databáze a Kolekce osob s přidělenými oprávneními
        /// </summary>
        private void NactiSeznamOsob()
        {
            try
            {
                // The collection is created before the database calls, so if loading fails the
                // view and Pridat still have an empty list to use.
                OsobySopravnenim = new ObservableCollection<PersonItemsControl>();

                var dm = new DocumentManager(Document);
                // Each entry pairs a person with the permission they hold on this document and
                // becomes one row in the list.
                foreach (var personVsechnaOpravneni in dm.NactiOpravneneOsobyOpravneni())
                    OsobySopravnenim.Add(new PersonItemsControl(personVsechnaOpravneni.Key)
                        {Opravneni = personVsechnaOpravneni.Value});

                var pm = new PersonManager();
                // If loading fails before this point, DostupneOsobyList stays null and the pick
                // list is empty.
                DostupneOsobyList =
                    new List<Person>(pm.DejVsechnyOsoby());
            }
            catch (Exception ex)
            {
                Dialogs.ShowErrorDialog("Chyba při získávání seznamu osob.\n" + ex.Message);
            }
        }
    }
}
