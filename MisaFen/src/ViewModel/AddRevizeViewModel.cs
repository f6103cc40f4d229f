/*
 * Adds a new revision of a file to an existing document from a dialog. The constructor starts
 * building the revision asynchronously from the given path. SaveDocument later attaches it to the
 * document, marks it current and saves the document. It then logs against the owning order and
 * closes the dialog with the revision as the result.
 */
using System;
using System.Security.Permissions;
using System.Windows.Input;
using MisaFen.Factory;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;
using MaterialDesignThemes.Wpf;

namespace MisaFen.ViewModel
{
	[PrincipalPermission(SecurityAction.Demand, Authenticated = true)]
    public class AddRevizeViewModel : BaseViewModel
    {
        private bool _isWorking;
        private Revize _novaRevize;
        private readonly string cesta;
        private readonly Document document;

        public AddRevizeViewModel(Document dokumentKpridaniRevize, string cestaKsouboruRevize):this()
        {
            document = dokumentKpridaniRevize;
            cesta = cestaKsouboruRevize;
            // VytvorRevizi is async void and not awaited, so NovaRevize stays null until
            // CreateRevision finishes; its setter then notifies the view.
            VytvorRevizi();
        }

        public AddRevizeViewModel()
        {
            // Saving waits until CreateRevision has built the revision.
            SaveCommand = new DelegateCommand((o) => { SaveDocument(); }, o => NovaRevize != null);
        }

        public ICommand SaveCommand { get; set; }

        public bool IsWorking
        {
            get => _isWorking;
            set
            {
                _isWorking = value;
                OnPropertyChanged(nameof(IsWorking));
            }
        }

        public Revize NovaRevize
        {
            get => _novaRevize;
            set
            {
                _novaRevize = value;
                OnPropertyChanged(nameof(NovaRevize));
            }
        }

        private async void VytvorRevizi()
        {
            try
            {
                var revizeFactory = new RevizeFactory();
                NovaRevize = await revizeFactory.CreateRevision(cesta, document.RootFolder, AuthUser.Uzivatel);
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Soubor revize se nepodařilo načíst.\n" + e.Message);
            }
        }

        private async void SaveDocument()
        {
            try
            {
	            IsWorking = true;
                // Vyvolani aktualizace spravneho dokumentu na revizi.
                var docManager = new DocumentManager(document);
                await docManager.PridejRevizi(NovaRevize);
	            // Marking as current follows the awaited add, so a revision is made current only
	            // after it has been added.
	            docManager.OznacJakoAktualniRevizi(NovaRevize);
                docManager.UpdateDocument();

                var order = ZakazkaManager.NajdiZakazkuDleDokumentu(document);
                LogManager.ZapisLog(order, $"Uživatel {AuthUser.Uzivatel.CeleJmeno} nahrál revizi k souboru {document.Name}. Název souboru revize: {NovaRevize.NazevSouboruRevize}");
                // The revision is passed as the dialog result, so the code that opened the dialog
                // can read it when the dialog closes.
                DialogHost.CloseDialogCommand.Execute(NovaRevize, null);
            }
            catch (Exception e)
            {
	            // Cleanup tries to remove the partly added revision. Any error there is swallowed,
	            // so the original error is the one shown.
	            try
	            {
		            var docManager = new  DocumentManager(document);
		            await docManager.OdstranitRevizi(NovaRevize);
	            }
	            catch (Exception){}
	            // IsWorking is reset only on failure, because on success the dialog closes.
	            IsWorking = false;
                Dialogs.ShowErrorDialog("Při zpracování revize nastala chyba.\n" + e.Message);
            }
        }
    }
}
