/*
 * Holds one error message for an error dialog. The login view model builds it from an exception's
 * message and passes it to DialogHost.Show.
 */
using MisaFen.Model;

namespace MisaFen.ViewModel
{
    /// <summary>
    /// ViewModel pro nastavení chybového dialogu
    /// </summary>
    public class ErrorDialogViewModel : BaseViewModel
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="errorMessage">Chybová zpráva</param>
        public ErrorDialogViewModel(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Parameterless constructor leaves ErrorMessage null.
        /// </summary>
        public ErrorDialogViewModel()
        {

        }

        /// <summary>
        /// Chybová hláška
        /// </summary>
        public string ErrorMessage { get; set; }


    }
}
