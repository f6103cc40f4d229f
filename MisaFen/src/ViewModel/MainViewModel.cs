/*
 * Hosts the main shell after login and registers itself as Navigator's window view model. Its
 * Navigate method sets the main page (SelectedBaseViewModel), and NavigateSecondary sets the
 * secondary pane (SecondaryBaseViewModel). The commands build page view models and hand them to
 * Navigator, and the dashboard is the starting page. The secondary pane's visibility and height
 * change through NavigateSecondary and through messenger messages for closing, minimising and
 * maximising. Secondary view models are cached per type so a pane can return without being
 * rebuilt. Logging out broadcasts LogOutEvent, to which the window-level view model responds by
 * showing the login page again.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Input;
using MisaFen.Model;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;

namespace MisaFen.ViewModel 
{
    /// <summary>
    /// Constructing this class demands an authenticated Thread.CurrentPrincipal and throws
    /// SecurityException otherwise.
    /// </summary>
    [PrincipalPermission(SecurityAction.Demand, Authenticated = true)]
    public class MainViewModel : BaseViewModel
    {
        private bool _isSecondaryVisible;

        private Person _prihlaseny;
        private double _secondaryWindowHeight;

        /// <summary>
        /// Cache of secondary-pane view models keyed by runtime type, holding at most one instance
        /// per type.
        /// </summary>
        private readonly Dictionary<Type, BaseViewModel> _viewModels =
            new Dictionary<Type, BaseViewModel>();

        public MainViewModel()
        {
            try
            {
                // This must be set before the Navigate calls below so Navigator has a window to
                // drive.
                Navigator.WindowViewModel = this;
                // Target view models can demand permissions in their constructors, so a
                // SecurityException from construction becomes a permission dialog instead of a
                // crash.
                NavigateNovaZakazkaCommand =
                    new DelegateCommand(o =>
                    {
                        try
                        {
                            Navigator.Navigate(new AddOrderViewModel());
                        }
                        catch (SecurityException)
                        {
                            Dialogs.ShowErrorDialog("Pro požadovanou akci nemáte dostatečná oprávnění.");
                        }
                    });

                NavigateDashboardCommand =
                    new DelegateCommand(o => { Navigator.Navigate(new DashboardViewModel()); });

                NavigateMyOrdersCommand =
                    new DelegateCommand(o => { Navigator.Navigate(new MyOrderViewModel()); });

                NavigatePersonCommand =
                    new DelegateCommand(o =>
                    {
                        try
                        {
                            Navigator.Navigate(new PersonViewModel());
                        }
                        catch (SecurityException)
                        {
                            Dialogs.ShowErrorDialog("Pro požadovanou akci nemáte dostatečná oprávnění.");
                        }
                    });


                // Passing true for refresh makes NavigateSecondary replace any cached progress
                // view model with this new instance.
                NavigateDocumentCommand =
                  new DelegateCommand(o => { Navigator.NavigateSecondary(new OrderProgresViewModel(), true); });

                // NastaveniViewModel demands the Administrator role, so for other users its
                // constructor throws SecurityException, which is caught below.
                NastaveniCommand =
                  new DelegateCommand(o =>
                  {
                      try
                      {
                          Navigator.Navigate(new NastaveniViewModel());
                      }
                      catch (SecurityException)
                      {
                          Dialogs.ShowErrorDialog("Pro požadovanou akci nemáte dostatečná oprávnění.");
                      }
                  });

                //výchozí stránka
                Navigator.Navigate(new DashboardViewModel());
                //příkaz pro odhlášení
                OdhlasitCommand = new DelegateCommand(LogOutUser);

                //registrace na msg stack od secondary window
                MessengerInstance.Register("SecondaryClose", SecondaryWindowClose);
                // Minimise shrinks the pane to 30, and maximise restores it to 250 and makes it
                // visible.
                MessengerInstance.Register("SecondaryMinimalize", SecondaryWindowMinimalize);
                MessengerInstance.Register("SecondaryMaximalize", SecondaryWindowOpen);

                // The current principal's Identity must be a Person, or this cast throws and the
                // outer catch shows the message.
                Prihlaseny = (Person)Thread.CurrentPrincipal.Identity;
            }
            catch (Exception ex)
            {
                Dialogs.ShowErrorDialog(ex.Message);
            }
           
        }

        public Person Prihlaseny
        {
            get => _prihlaseny;
            set
            {
                // Equals skips the property-changed notification when the same person is assigned
                // again.
                if (Equals(value, _prihlaseny)) return;
                _prihlaseny = value;
                OnPropertyChanged("Prihlaseny");
            }
        }

        public ICommand NavigateNovaZakazkaCommand { get; set; }

        public ICommand NavigateDashboardCommand { get; set; }

        public ICommand NavigateMyOrdersCommand { get; set; }

        public ICommand NavigatePersonCommand { get; set; }

        public ICommand NastaveniCommand { get; set; }
        public ICommand NavigateDocumentCommand { get; set; }

        public ICommand OdhlasitCommand { get; set; }

        public double SecondaryWindowHeight
        {
            get => _secondaryWindowHeight;
            set
            {
                // A repeated height value raises no notification.
                if (value.Equals(_secondaryWindowHeight)) return;
                _secondaryWindowHeight = value;
                OnPropertyChanged("SecondaryWindowHeight");
            }
        }

        public bool IsSecondaryVisible
        {
            get => _isSecondaryVisible;

            set
            {
                _isSecondaryVisible = value;
                OnPropertyChanged("IsSecondaryVisible");
            }
        }

        //hlavní okno na které se přepíná -->in viewmodel
        public BaseViewModel SelectedBaseViewModel { get; private set; }

        //sekundární okno na které se přepíná -->in viewmodel
        public BaseViewModel SecondaryBaseViewModel { get; private set; }

        //odhlášení uživatele
        private void LogOutUser(object obj)
        {
            try
            {
                // Signing out happens before the broadcast. If LogOut throws, LogOutEvent is not
                // sent and the user stays on this page.
                AuthUser.LogOut();
                //Pošle info ostaním o logoutu  kvůli secondary
                MessengerInstance.NotifyColleagues(MessengerEventName.LogOutEvent);
            }
            catch (Exception ex)
            {
                Dialogs.ShowErrorDialog("Chyba při ohlášení.\n" + ex.Message);
            }
        }

        //Eventy z ostatich vm
        //Eventy sekudninho okna
        //zavření secondary okna
        private void SecondaryWindowClose()
        {
            IsSecondaryVisible = false;
        }

        //Zmenšení okna
        private void SecondaryWindowMinimalize()
        {
            // 30 units leaves only a strip of the pane showing.
            SecondaryWindowHeight = 30;
        }

        //zvětšení okna
        private void SecondaryWindowOpen()
        {
            // Maximising both restores a height of 250 and shows the pane, so a closed pane
            // reopens at full size.
            SecondaryWindowHeight = 250;
            IsSecondaryVisible = true;
        }

        //navigace na různé stránky po aplikaci

        public void Navigate(BaseViewModel nextPage)
        {
            // A null page keeps the current page, but the change notification below is still
            // raised.
            if (nextPage != null)
            {

                SelectedBaseViewModel = nextPage;
            }


            OnPropertyChanged("SelectedBaseViewModel");
        }
        public void NavigateSecondary(BaseViewModel nextPage, bool refresh)
        {
            // A progress view model whose Error flag is set is dropped, and the pane is neither
            // changed nor opened.
            if (nextPage is OrderProgresViewModel v && v.Error) return;

            // Reuses the cached instance of the same type unless refresh is requested. For
            // example, NavigateSecondary(new X(), false) shows the X kept from the first visit,
            // while refresh true shows the new X and overwrites the cache entry.
            if (nextPage != null && _viewModels.ContainsKey(nextPage.GetType()) && !refresh)
            {
                SecondaryBaseViewModel = _viewModels[nextPage.GetType()];
            }
            else
            {
                // A null page clears the pane without touching the cache.
                SecondaryBaseViewModel = nextPage;
                if (nextPage != null && _viewModels.ContainsKey(nextPage.GetType()))
                {
                    _viewModels[nextPage.GetType()] = nextPage;
                }
                else if (nextPage != null)
                {
                    _viewModels.Add(nextPage.GetType(), nextPage);
                }
            }

            // Every accepted navigation opens the pane at height 250, even when it was minimised
            // or closed.
            SecondaryWindowOpen();

            OnPropertyChanged("SecondaryBaseViewModel");
        }

    }
}
