/*
 * Version dialog for one document. It can mark a chosen revision as the current one, save the
 * document and log the change on the owning order. It can also let the user pick a file and open
 * AddRevizeViewModel to add a new version.
 */
using System.Windows.Input;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;

namespace MisaFen.ViewModel
{
    [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Authenticated = true)]
    public class SpravujRevizeViewModel : BaseViewModel
    {
        private Document _document;

        /// <summary>
        /// Chains to the parameterless constructor so the commands exist before Document is set.
        /// </summary>
        public SpravujRevizeViewModel(Document document) : this()
        {
            Document = document;
        }

        public SpravujRevizeViewModel()
        {
            NovaVerzeCommand = new DelegateCommand(NovaVerze);
            NastavJakoAktualniReviziCommand = new DelegateCommand(NastavJakoAktualni);
        }

        public Document Document
        {
            get { return _document; }
            set
            {
                _document = value;
                OnPropertyChanged(nameof(Document));
            }
        }

        public ICommand NovaVerzeCommand { get; set; }
        public ICommand NastavJakoAktualniReviziCommand { get; set; }

        /// <summary>
        ///     Metoda pro označení revize jako aktuální
        /// </summary>
        /// <param name="o"></param>
        private void NastavJakoAktualni(object o)
        {
            // The command parameter is expected to be the Revize row; the log text reads its name,
            // date and author.
            var revize = o as Revize;
            var manager = new DocumentManager(Document);
            manager.OznacJakoAktualniRevizi(revize);
            manager.UpdateDocument();
            // The order for the log entry is looked up from the document, since this view model
            // holds no order.
            LogManager.ZapisLog(ZakazkaManager.NajdiZakazkuDleDokumentu(Document),
                $"Uživatel {AuthUser.Uzivatel.CeleJmeno} označil jako aktuální verzi dokumentu {Document.Name} revizi {revize.NazevSouboruRevize} ze dne {revize.DatumVlozeni} vloženou uživatelem {revize.AutorRevize.CeleJmeno}");
        }

        /// <summary>
        ///     Metoda pro zahájení aktualizace souboru
        /// </summary>
        /// <param name="o"></param>
        private async void NovaVerze(object o)
        {
            var dialog = new OpenFileDialog();
            if (dialog.ShowDialog() == true)
                await DialogHost.Show(new AddRevizeViewModel(Document, dialog.FileName), "LocalDialog");
        }
    }
}
