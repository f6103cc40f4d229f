/*
 * Shows one message and records it as read.
 */
using System;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;

namespace MisaFen.ViewModel
{
    [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Authenticated = true)]
    public class ZpravaDetailViewModel : BaseViewModel
    {
        public ZpravaDetailViewModel(Zprava zprava)
        {
            Zprava = zprava;
            // Marking the message read happens in the constructor, so merely creating this view
            // model changes the stored message. A failure is shown, but the view model is still
            // built.
            OznacJakoPrectenou();
        }

        public Zprava Zprava { get; set; }


        /// <summary>
        ///     Metoda pro označení zprávy jako přečtené
        /// </summary>
        private void OznacJakoPrectenou()
        {
            try
            {
                var manager = new ZpravaManager(Zprava);
                // The flag is set through the manager and then persisted by UlozZpravu, both
                // inside one try.
                manager.OznacJakoPrectenou();
                manager.UlozZpravu();
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Nepodařilo se označit zprávu jako přečtenou.\n" + e.Message);
            }
        }
    }
}
