/*
 * Progress view for saving an order and uploading its files. The full constructor fills
 * SouboryList with the files' path keys and immediately starts ZpracujZakazku. ZpracujZakazku
 * passes ZakazkaManager.UlozZakazku one callback for the percentage and one for the file being
 * handled, which removes that file from SouboryList. On success IsDone is refreshed and the ok
 * callback runs; on failure a rollback is tried, Error is set, the error callback runs, the window
 * is closed and the error shown. The window buttons only send messages through MessengerInstance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;

namespace MisaFen.ViewModel
{
    /// <summary>
    /// Construction and every member call demand an authenticated Thread.CurrentPrincipal.
    /// </summary>
    [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Authenticated = true)]
    public class OrderProgresViewModel : BaseViewModel
    {
        private readonly Action<Order> _notifikaceError;
        private readonly Action<Order> _notifikaceOk;
        private bool _error;
        private double _nahranoProcent;
        private string _nazevSouboru;
        private readonly List<Document> _soubory;
        private readonly Order _zakazka;

        public OrderProgresViewModel(List<Document> soubory, Order zakazka, Action<Order> notifikaceOk = null,
            Action<Order> notifikaceError = null)
        {
            _notifikaceError = notifikaceError;
            _notifikaceOk = notifikaceOk;
            _soubory = soubory;
            _zakazka = zakazka;
            ZavritCommand = new DelegateCommand(o => { Zavrit(); });
            MinimalizovatCommand = new DelegateCommand(o => { Minimalizovat(); });
            MaximalizovatCommand = new DelegateCommand(o => { Maximalizovat(); });
            // The list must exist before ZpracujZakazku starts, because its file callback reads
            // and edits SouboryList. ZpracujZakazku is async void, so the constructor returns
            // without waiting for the save.
            PripravSeznamSouboru();
            ZpracujZakazku();
        }

        /// <summary>
        /// This constructor only wires the window commands: SouboryList stays null and nothing is
        /// saved.
        /// </summary>
        public OrderProgresViewModel()
        {
            ZavritCommand = new DelegateCommand(o => { Zavrit(); });
            MinimalizovatCommand = new DelegateCommand(o => { Minimalizovat(); });
            MaximalizovatCommand = new DelegateCommand(o => { Maximalizovat(); });
        }

        public ICommand ZavritCommand { get; set; }
        public ICommand MinimalizovatCommand { get; set; }
        public ICommand MaximalizovatCommand { get; set; }

        public bool Error
        {
            get { return _error; }
            set
            {
                if (value == _error) return;
                _error = value;
                OnPropertyChanged(nameof(Error));
            }
        }

        public double NahranoProcent
        {
            get { return _nahranoProcent; }
            set
            {
                _nahranoProcent = value;
                OnPropertyChanged(nameof(NahranoProcent));
            }
        }


        public string NazevSouboru
        {
            get { return _nazevSouboru; }
            set
            {
                if (value == _nazevSouboru) return;
                _nazevSouboru = value;
                OnPropertyChanged(nameof(NazevSouboru));
            }
        }


        /// <summary>
        /// This is an exact comparison with 100, and the NahranoProcent setter does not announce
        /// it. Bindings see the value only when ZpracujZakazku raises it after the save.
        /// </summary>
        public bool IsDone => NahranoProcent == 100;

        public ObservableCollection<string> SouboryList { get; set; }

        /// <summary>
        ///     Metoda pro maximalizovací okna
        /// </summary>
        private void Maximalizovat()
        {
            MessengerInstance.NotifyColleagues("SecondaryMaximalize");
        }

        /// <summary>
        ///     Metoda pro zavření okna
        /// </summary>
        private void Zavrit()
        {
            MessengerInstance.NotifyColleagues("SecondaryClose");
        }

        /// <summary>
        ///     Metoda pro minimalizování okna
        /// </summary>
        private void Minimalizovat()
        {
            MessengerInstance.NotifyColleagues("SecondaryMinimalize");
        }

        /// <summary>
        ///     Metoda pro zpracování souborů
        /// </summary>
        public async void ZpracujZakazku()
        {
            var zakazkaManager = new ZakazkaManager(_zakazka);
            try
            {
                await zakazkaManager.UlozZakazku(d => NahranoProcent = d, s =>
                {
                    NazevSouboru = s;
                    // The check runs on the calling thread, but the removal is dispatched to the
                    // UI thread because SouboryList is an ObservableCollection bound to the view.
                    if (SouboryList.Contains(s))
                        Application.Current.Dispatcher.Invoke(() => { SouboryList.Remove(s); });
                }, _soubory);

                OnPropertyChanged(nameof(IsDone));
                _notifikaceOk?.Invoke(_zakazka);
            }
            catch (Exception e)
            {
                try
                {
                    // A failing rollback is swallowed, so the original error is still flagged,
                    // passed to the callback and shown.
                    await zakazkaManager.RollBackUlozeni(_soubory);
                }
                catch (Exception)
                {
                }

                Error = true;
                _notifikaceError?.Invoke(_zakazka);
                Zavrit();
                Dialogs.ShowErrorDialog("Chyba při zpracování zakázky. \n " + e.Message);
            }
        }

        private void PripravSeznamSouboru()
        {
            SouboryList = new ObservableCollection<string>();
            // Only the keys of the generated path map are listed, in reversed order.
            foreach (var cesta in Enumerable.Reverse(DocumentManager.GenerujCestyKsouborum(_soubory)))
            {
                SouboryList.Add(cesta.Key);
            }
        }
    }
}
