/*
 * Forwards page changes to one shared MainViewModel, so any view model can switch the main window
 * content without holding a reference to it. WindowViewModel must be set first, and from outside
 * it can only be written, not read.
 */
namespace MisaFen.ViewModel.Helper
{
    /// <summary>
    /// Provides methods for switching between BaseViewModels in ContentControl
    /// </summary>
    public static class Navigator
    {
        /// <summary>
        /// Gets or sets MainWindowViewModel in which the navigation is performed 
        /// </summary>
        public static MainViewModel WindowViewModel { private get; set; }

        /// <summary>
        /// Switches the content of ContentControl in MainWIndow to a different viewmodel
        /// </summary>
        /// <param name="newPage"> Instance of ViewModel that is to be inserted instead of the current one </param>
        public static void Navigate(BaseViewModel newPage)
        {
            // Null-conditional call: until WindowViewModel is set, navigation silently does
            // nothing.
            WindowViewModel?.Navigate(newPage);
        }

        /// <summary>
        /// Switches the content of ContentControl in MainWIndow to a different viewmodel
        /// </summary>
        /// <param name="newPage"> Instance of ViewModel that is to be inserted instead of the current one </param>
        public static void NavigateSecondary(BaseViewModel newPage, bool refresh = true)
        {
            // refresh is passed through unchanged, so its effect is whatever
            // MainViewModel.NavigateSecondary does with it.
            WindowViewModel?.NavigateSecondary(newPage, refresh);
        }

    }
}
