/*
 * Uploads files chosen by the user as new documents of an existing order. VybratSoubory fills
 * TepmFileCollection from a multi-select file dialog. UlozitSoubory then turns each path into a
 * document under the order's document root and gives it the order's permissions. It hands the
 * batch to OrderProgresViewModel in the secondary area, and that view's success callback writes
 * the log entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Permissions;
using System.Windows.Input;
using MisaFen.Factory;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;

namespace MisaFen.ViewModel
{
	[PrincipalPermission(SecurityAction.Demand, Authenticated = true)]
	public class AddDocumentViewModel : BaseViewModel
	{

		public AddDocumentViewModel(Order zakazka)
		{
			Zakazka = zakazka;
			VybratSouboryCommand = new DelegateCommand(VybratSoubory);
			SaveCommand = new DelegateCommand(UlozitSoubory);
		}

		public bool IsWorking { get; }

		public ObservableCollection<string> TepmFileCollection { get; set; } = new ObservableCollection<string>();

		public ICommand VybratSouboryCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        public Order Zakazka { get; set; }

        private async void UlozitSoubory(object o)
        {
	        try
	        {
		        // The permission check runs before any document is created, so if it throws, the
		        // catch reports it and nothing is uploaded.
		        AuthUser.OverOpravneni(Zakazka, Opravneni.ČTENÍ_ZÁPIS);
				List<Document> noveSoubory = new List<Document>();
		        var docFactory = new DocumentFactory(Zakazka.DokumentRootSlozka);

		        foreach (var soubor in TepmFileCollection)
		        {
			        var dokument = await docFactory.CreateDocument(soubor);
			        var docManager = new DocumentManager(dokument);

			        // Each new document receives a copy of every permission entry the order holds.
			        foreach (var permission in Zakazka.Permissions)
			        {
				        docManager.PridejAktualizujOpravneni(permission.Key,permission.Value);
			        }

			        noveSoubory.Add(dokument);
		        }

		        // Log entries are written only in the success callback, one per uploaded file. The
		        // dialog is closed right after navigating, without waiting for the transfer.
		        Navigator.NavigateSecondary(new OrderProgresViewModel(noveSoubory, Zakazka, delegate(Order order)
		        {
					// SOUBORY USPĚŠNĚ NAHRÁNY
			        foreach (var file in noveSoubory)
			        {
				        LogManager.ZapisLog(order, $"Uživatel {AuthUser.Uzivatel.CeleJmeno} nahrál k zakázce nový soubor {file.Name}.");
			        }
		        }, null), true);

		        DialogHost.CloseDialogCommand.Execute(null, null);
			}
	        catch (Exception e)
	        {
		        Dialogs.ShowErrorDialog("Nepodařilo se pridat dokumenty. \n"+e.Message);
	        }
        }

        private void VybratSoubory(object o)
        {
            // The previous selection is cleared first, so cancelling the dialog leaves the list
            // empty rather than keeping the old files.
            TepmFileCollection.Clear();

            var dialog = new OpenFileDialog {Multiselect = true};
            var result = dialog.ShowDialog();

            if (result==true)
                foreach (var filename in dialog.FileNames)
                {
                    TepmFileCollection.Add(filename);
                }
        }
	}
}
