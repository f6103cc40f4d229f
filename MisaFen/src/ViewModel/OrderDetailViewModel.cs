/*
 * Detail screen of one order, holding the order's documents as seen by the current user, the
 * people with rights on it and, once the activity tab is chosen, the order's log. Most commands
 * first call AuthUser.OverOpravneni with the right they need, inside a try whose catch shows the
 * exception message. They then open a child view model in the RootDialog host, or act through a
 * DocumentManager or ZakazkaManager. Reloading the documents replaces Order and clears
 * SelecteDocument, so commands that change rights re-read the data after their dialog closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.View;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;

namespace MisaFen.ViewModel
{
    /// <summary>
    /// Construction and every member call demand an authenticated Thread.CurrentPrincipal;
    /// otherwise a SecurityException is thrown.
    /// </summary>
    [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Authenticated = true)]
    internal class OrderDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Extensions for which a preview is offered, in lower case; ZobrazNahled lower-cases the
        /// revision's type before the lookup.
        /// </summary>
        private static readonly List<string> PovoleneSouboryList = new List<string>
        {
            ".svg", ".m4a", ".wav", ".htm", ".html", ".groovy", ".sql", ".gif", ".png", ".jpg", ".jpeg", ".pdf", ".zip",
            ".txt", ".doc", ".docx", ".ppt", ".pptx", ".mp3", ".wsd", ".xls", ".xlsx"
        };

        private List<Log> _logCollection;
        private Order _order;
        private List<PersonItemsControl> _persons;
        private Document _selecteDocument;
        private TabItem _selectedTab;

        public OrderDetailViewModel(Order order)
        {
            // Order is set first because both loaders build their manager from it. The loaders run
            // before the commands are created, which works because they use none of them.
            Order = order;
            NactiDokumentyKZakazce();
            NactiOpravneni();
            SpravujVerzeCommand = new DelegateCommand(SpravujVerze);
            OdstranitDokumentCommand = new DelegateCommand(OdstranitDokumentZeZakázky);
            NahledSouboruCommand = new DelegateCommand(ZobrazNahled);
            ZmenitOpravneniCommand = new DelegateCommand(NastavOpravneni);
            VlozitSouboryCommand = new DelegateCommand(VlozitSouboryDialog);
            DownloadCommand = new DelegateCommand(Download);
            NastavitOpravneniZakazkaCommand = new DelegateCommand(NastavitOpravneniZakazka);
            EditaceZakazkyCommand = new DelegateCommand(EditaceZakazky);
        }

        public Document SelecteDocument
        {
            get { return _selecteDocument; }
            set
            {
                // Assigning the same document again raises nothing. A real change also raises
                // IsSelected, which is derived from this property.
                if (Equals(value, _selecteDocument)) return;
                _selecteDocument = value;
                OnPropertyChanged(nameof(SelecteDocument));
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public ICommand SpravujVerzeCommand { get; set; }
        public ICommand OdstranitDokumentCommand { get; set; }
        public ICommand NahledSouboruCommand { get; set; }
        public ICommand ZmenitOpravneniCommand { get; set; }
        public ICommand DownloadCommand { get; set; }
        public ICommand VlozitSouboryCommand { get; set; }
        public ICommand NastavitOpravneniZakazkaCommand { get; set; }
        public ICommand EditaceZakazkyCommand { get; set; }

        public Order Order
        {
            get { return _order; }
            set
            {
                _order = value;
                OnPropertyChanged(nameof(Order));
            }
        }

        public List<PersonItemsControl> Persons
        {
            get { return _persons; }
            set
            {
                _persons = value;
                OnPropertyChanged(nameof(Persons));
            }
        }

        public bool IsSelected => SelecteDocument != null;

        public List<Log> LogCollection
        {
            get { return _logCollection; }
            set
            {
                _logCollection = value;
                OnPropertyChanged(nameof(LogCollection));
            }
        }

        public TabItem SelectedTab
        {
            set
            {
                // Loading is triggered only by a change of tab, so returning to the activity tab
                // from another tab reloads the log each time.
                if (Equals(_selectedTab, value))
                    return;
                _selectedTab = value;
                NactiLogZakazka(_selectedTab.Name);
            }
        }

        /// <summary>
        /// Metoda pro načtení logu zakázky 
        /// </summary>
        /// <param name="tabName">Jméno záložky</param>
        private void NactiLogZakazka(string tabName)
        {
            if (string.IsNullOrWhiteSpace(tabName)) return;
            // Only the tab named AktivityTabItem loads the log; any other name, or a blank one,
            // leaves LogCollection as it was.
            if (tabName == "AktivityTabItem")
                LogCollection = new List<Log>(LogManager.DejLog(Order));
        }

        /// <summary>
        /// Metoda pro nastavení oprávnění
        /// </summary>
        /// <param name="o"></param>
        private async void NastavitOpravneniZakazka(object o)
        {
            try
            {
                // Opening the order rights dialog needs the highest right level used in this
                // class, ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA.
                AuthUser.OverOpravneni(Order, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA);
                await DialogHost.Show(new NastavOpravneniZakazkaViewModel(Order), Properties.Resources.RootDialog);
                // After the dialog closes, the rights list and then the documents are re-read,
                // since the dialog can change both. The second call replaces Order and clears the
                // selection.
                NactiOpravneni();
                NactiDokumentyKZakazce();
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Nepodařilo se spustit modul nastav oprávnění k zakázce. \n" + e.Message);
            }
        }

        /// <summary>
        /// Metoda pro stáhnutí souboru
        /// </summary>
        /// <param name="o"></param>
        private async void Download(object o)
        {
            try
            {
                // Downloading needs only ČTENÍ on the selected document.
                AuthUser.OverOpravneni(SelecteDocument, Opravneni.ČTENÍ);
                var dialog = new SaveFileDialog();
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                dialog.FileName = SelecteDocument.AktualniRevize.NazevSouboruRevize;
                dialog.DefaultExt = SelecteDocument.AktualniRevize.TypeDocument;
                // The filter is built as "ext|*ext", for example ".pdf|*.pdf", so the dialog
                // offers only the revision's own type.
                dialog.Filter = SelecteDocument.AktualniRevize.TypeDocument + "|*" +
                                SelecteDocument.AktualniRevize.TypeDocument;

                if (dialog.ShowDialog() == true)
                {
                    var tmpManager = new DocumentManager(SelecteDocument);
                    // The snackbar and the log line follow the awaited download, so a cancelled
                    // dialog logs nothing.
                    await tmpManager.DownloadDocument(dialog.FileName);
                    MessageQueue.Enqueue("Stahování souboru dokončeno.");
                    LogManager.ZapisLog(Order,
                        $"Uživatel {AuthUser.Uzivatel.CeleJmeno} stáhnul soubor {SelecteDocument.AktualniRevize.NazevSouboruRevize} ");
                }
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Nepodařilo se zahájit stahování souboru. \n" + e.Message);
            }
        }

        /// <summary>
        /// Metoda pro otevření dialogu pro vložení souborů
        /// </summary>
        /// <param name="o"></param>
        private async void VlozitSouboryDialog(object o)
        {
            try
            {
                // Adding files needs ČTENÍ_ZÁPIS on the order itself rather than on a document.
                AuthUser.OverOpravneni(Order, Opravneni.ČTENÍ_ZÁPIS);
                await DialogHost.Show(new AddDocumentViewModel(Order), Properties.Resources.RootDialog);
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Nepodařilo se spustit modul vlož soubory. \n" + e.Message);
            }
        }

        /// <summary>
        /// Metoda pro nastavení oprávnění k dokumentu
        /// </summary>
        /// <param name="o1"></param>
        private async void NastavOpravneni(object o1)
        {
            // With no document selected nothing is opened, but the list is still re-read below.
            if (SelecteDocument != null)
            {
                try
                {
                    AuthUser.OverOpravneni(SelecteDocument, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA);
                    await DialogHost.Show(new NastavOpravneniSoubourViewModel(SelecteDocument), Properties.Resources.RootDialog);
                }
                catch (Exception e)
                {
                    Dialogs.ShowErrorDialog("Nepodařilo se spustit modul nastav oprávnění. \n" + e.Message);
                }
                
            }
            // Reloading after the dialog picks up changed rights and also resets SelecteDocument
            // to null.
            NactiDokumentyKZakazce();
        }

        /// <summary>
        /// Metoda pro zobrazen náhledu
        /// </summary>
        /// <param name="o"></param>
        private async void ZobrazNahled(object o)
        {
            try
            {
                AuthUser.OverOpravneni(SelecteDocument, Opravneni.ČTENÍ);
                // Velikost is compared with 5*1000*1000, which the message calls 5MB. Above that,
                // or for a type outside PovoleneSouboryList, nothing is downloaded. For example,
                // 3,200,000 with type .pdf passes both checks and, being above 1*1000*1000, first
                // shows the "preparing" message.
                if (SelecteDocument.AktualniRevize.Velikost > 5*1000*1000)
                {
                    MessageQueue.Enqueue("Pro soubory větší jak 5MB není náhled k dispozici.");
                    return;
                }

                if (!PovoleneSouboryList.Contains(SelecteDocument.AktualniRevize.TypeDocument.ToLowerInvariant()))
                {
                    MessageQueue.Enqueue("Pro zvolený typ souboru není náhled k dispozici.");
                    return;
                }

                if (SelecteDocument.AktualniRevize.Velikost > 1*1000*1000)
                    MessageQueue.Enqueue("Připravuji náhled souboru...");
                // The temp file gets a fresh GUID name plus the revision's extension, so each
                // preview downloads to its own new file.
                var cestaKsouboru =
                    Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}{SelecteDocument.AktualniRevize.TypeDocument}");
                var dokumentmanager = new DocumentManager(SelecteDocument);
                await dokumentmanager.DownloadDocument(cestaKsouboru);
                var nahledWindow = new NahledWindow(cestaKsouboru);                
                // ShowDialog blocks until the preview window closes, so the log entry is written
                // only after viewing ends.
                nahledWindow.ShowDialog();
                LogManager.ZapisLog(Order,
                    $"Uživatel {AuthUser.Uzivatel.CeleJmeno} zobrazil náhled souboru {SelecteDocument.AktualniRevize.NazevSouboruRevize} ");
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Nepodařilo se vytvořit náhled souboru. \n " + e.Message);
            }
        }

        /// <summary>
        /// Metoda pro odstranění souboru
        /// </summary>
        /// <param name="o"></param>
        private async void OdstranitDokumentZeZakázky(object o)
        {
            try
            {
                // Removing needs ČTENÍ_ZÁPIS_MAZÁNÍ on the document. The removal is persisted with
                // the whole order before it is logged.
                AuthUser.OverOpravneni(SelecteDocument, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ);
                // The view clears SelecteDocument once the document leaves the order, so the log
                // line and the message name it through this local.
                var dokument = SelecteDocument;
                var manager = new ZakazkaManager(Order);
                await manager.VymazDokument(dokument);
                manager.UlozCelouZakazku();
                LogManager.ZapisLog(Order,
                    $"Uživatel {AuthUser.Uzivatel.CeleJmeno} odstranil soubor {dokument.AktualniRevize.NazevSouboruRevize}.");
                MessageQueue.Enqueue($"Soubor {dokument.AktualniRevize.NazevSouboruRevize} byl úspěšně odstraněn. ");
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Nepodařilo se odstranit soubor ze zakázky. \n" + e.Message);
            }
        }

        private async void EditaceZakazky(object o1)
        {
            await DialogHost.Show(new EditOrderViewModel(Order), Properties.Resources.RootDialog);
        }

        /// <summary>
        /// Metoda pro zobrazen dialogu  na správu verzí dokumentu
        /// </summary>
        /// <param name="o"></param>
        private async void SpravujVerze(object o)
        {
            try
            {
                // Managing versions needs ČTENÍ_ZÁPIS on the selected document.
                AuthUser.OverOpravneni(SelecteDocument, Opravneni.ČTENÍ_ZÁPIS);
                await DialogHost.Show(new SpravujRevizeViewModel(SelecteDocument), Properties.Resources.RootDialog);
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Nepodařilo se spustit modul správa verzí. \n" + e.Message);
            }
        }

        /// <summary>
        ///     Metoda pro načtení seznamu souborů
        /// </summary>
        private void NactiDokumentyKZakazce()
        {
            try
            {
                var manager = new ZakazkaManager(Order);
                // The current principal's identity is cast to Person to fetch the documents
                // visible to that user. The returned order replaces Order and raises its change
                // notice.
                Order = manager.NactiDokumentyKzakazce((Person)Thread.CurrentPrincipal.Identity);
                // Clearing the selection also raises IsSelected, so controls that depend on a
                // selection reset.
                SelecteDocument = null;
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Nepodařilo se získat seznam souborů.\n" + e.Message);
            }
        }

        /// <summary>
        ///     Metoda pro načtení opválnění
        /// </summary>
        private void NactiOpravneni()
        {
            try
            {
                var manager = new ZakazkaManager(Order);
                var personList = new List<PersonItemsControl>();
                foreach (var person in manager.NactiOpravneneOsobyOpravneni())
                {
                    var personItem = new PersonItemsControl(person.Key);
                    // Each entry is marked IsSelected before it is shown.
                    personItem.IsSelected = true;
                    personItem.Opravneni = person.Value;
                    personList.Add(personItem);
                }

                // A new list is assigned instead of filling the old one because List raises no
                // change events; the setter's notice refreshes the binding.
                Persons = personList;
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Nepodařilo se získat seznam oprávněních osob.\n" + e.Message);
            }
        }
    }
}
