/*
 * Holds the view model shown in the application window. It starts on a login page that replaces
 * ViewModel after sign-in, and on LogOutEvent it swaps back to a fresh LoginViewModel.
 */
using MisaFen.ViewModel.Helper;

namespace MisaFen.ViewModel
{
    /// <summary>
    /// Hlavní viewmodel obsahující viewmodel handle pro aktivní okno
    /// </summary>
    public class MainWindowViewModel : BaseViewModel
    {
        private BaseViewModel _viewModel;
        //kontruktor
        public MainWindowViewModel()
        {
            // Passing this lets the login page set ViewModel to the main shell.
            ViewModel = new LoginViewModel(this);

            //odchycení eventu pro zavření uzivatele a navrat na prihlaseni
            MessengerInstance.Register(MessengerEventName.LogOutEvent, () => { ViewModel = new LoginViewModel(this); });
        }

        /// <summary>
        /// ViewModel obsahující handel pro hlavní aktivní ViewModel
        /// </summary>
        public BaseViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                OnPropertyChanged("ViewModel");
            }
        }
    }
}
