/*
 * Edits an order in a dialog. The form binds to a clone, and only confirming copies the clone's
 * values back into the original and saves it; cancelling just closes the dialog and drops the
 * clone.
 */
using System;
using System.Security.Permissions;
using System.Windows.Input;
using MisaFen.Helper;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;
using MaterialDesignThemes.Wpf;

namespace MisaFen.ViewModel
{
    [PrincipalPermission(SecurityAction.Demand, Authenticated = true)]
    public class EditOrderViewModel : BaseViewModel
    {
        private readonly Order original;

        public EditOrderViewModel(Order zakazka)
        {
            original = zakazka;
            // Editing a copy leaves the original untouched until the user confirms.
            Zakazka = zakazka.CloneForEdit();
            PovrditCommand = new DelegateCommand(AktualizovatZakazku);
            ZrusitCommand = new DelegateCommand(Zrusit);
        }

        public Order Zakazka { get; set; }
        public ICommand PovrditCommand { get; set; }
        public ICommand ZrusitCommand { get; set; }

        private void Zrusit(object obj)
        {
            DialogHost.CloseDialogCommand.Execute(null, null);
        }

        private void AktualizovatZakazku(object o)
        {
            try
            {
                // Values are copied into the original before saving, so ZakazkaManager stores the
                // original instance, not the clone.
                original.Fill(Zakazka);
                var zakazkaManager = new ZakazkaManager(original);
                zakazkaManager.UlozZakazku();
                DialogHost.CloseDialogCommand.Execute(null, null);
                MessageQueue.Enqueue("Zakázka byla úspěšně aktualizována");
                LogManager.ZapisLog(Zakazka, $"Uživatel {AuthUser.Uzivatel} editoval zakázku.");
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Nepodařilo se aktualizovat zakázku.\n" + e.Message);
            }
        }
    }
}
