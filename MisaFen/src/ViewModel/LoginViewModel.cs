/*
 * Drives the login screen. The constructor loads the locally stored settings to fill in the user
 * name, the remember-name flag and the main database path. LoginCommand runs Prihlaseni on a
 * background task, which opens the database and builds indexes, logs in with the password from the
 * PasswordBox passed as the command parameter, writes the local settings back, loads the global
 * settings and swaps the window's page to MainViewModel. Failures are shown in the "LoginError"
 * dialog host, and IsWorking stays true until the attempt ends.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DataAcess;
using MisaFen.ViewModel.Helper;
using MisaFen.Model;
using MisaFen.Manager;
using MaterialDesignThemes.Wpf;

namespace MisaFen.ViewModel
{
    public class LoginViewModel : BaseViewModel
    {
        private bool _isWorking;
        private readonly MainWindowViewModel _mainWindowViewModel;

        public LoginViewModel(BaseViewModel mainWindowViewModel)
        {
            // The cast requires a MainWindowViewModel, and any other BaseViewModel throws
            // InvalidCastException here. The reference is kept so a successful login can replace
            // its ViewModel.
            _mainWindowViewModel = (MainWindowViewModel)mainWindowViewModel;
            LoginCommand = new DelegateCommand(Prihlaseni);
            // Settings must be loaded before the three assignments below read
            // LocalSettings.Setting.
            LocalSettings.NactiNastaveni();
            UzivatelskeJmeno = LocalSettings.Setting.UserName;
            ZapamatovatUserName = LocalSettings.Setting.PamatovatJmeno;
            CestaMainDb = LocalSettings.Setting.CestaMaindb;
        }

        public ICommand LoginCommand { get; set; }

        public bool ZapamatovatUserName { get; set; }

        public bool VyzadatCestuDB { get; set; }

        public string CestaMainDb { get; set; }

        public string UzivatelskeJmeno { get; set; }



        public bool IsWorking
        {
            get { return _isWorking; }
            set
            {
                _isWorking = value;
                OnPropertyChanged("IsWorking");
            }
        }
        public bool JeVyplnenaCestaDB => string.IsNullOrWhiteSpace(CestaMainDb);

        private async void Prihlaseni(object o)
        {
            IsWorking = true;
                try
                {
                    // The database and login work runs on a thread-pool thread to keep the UI
                    // responsive. Because the task is awaited, IsWorking is reset only after it
                    // finishes.
                    await Task.Run(async () =>
                    {
                        try
                        {
                            //inicializuje DB
                            DbInit();
                            //Heslo převezme z Pass Controlu.
                            var pass = (o as PasswordBox)?.Password;
                            // If Login throws, control jumps to the inner catch, so no settings
                            // are saved and no navigation happens.
                            AuthUser.Login(UzivatelskeJmeno, pass);

                            //Uloží si info je-li požadováno
                            if (ZapamatovatUserName)
                            {
                                LocalSettings.Setting.UserName = UzivatelskeJmeno;
                                LocalSettings.Setting.PamatovatJmeno = ZapamatovatUserName;
                            }
                            else
                            {
                                LocalSettings.Setting.UserName = "";
                                LocalSettings.Setting.PamatovatJmeno = false;
                            }
                            // The database path is stored whether or not the user name is
                            // remembered.
                            LocalSettings.Setting.CestaMaindb = CestaMainDb;

                            LocalSettings.UlozNastaveni();
                            //nastaví globální
                            GlobalSettings.NactiNastaveni();
                            //vybere novou stránku
                            _mainWindowViewModel.ViewModel = new MainViewModel();
                           
                        }
                        catch (Exception ex)
                        {
                            // DialogHost.Show has to run on the UI thread, so the call is
                            // marshalled through the dispatcher, and awaiting the returned task
                            // waits for the dialog to close.
                            await Application.Current.Dispatcher.Invoke(async () =>
                            {
                                 await DialogHost.Show(new ErrorDialogViewModel(ex.Message), "LoginError");
                            }
                            );
                        }
                    });

               }
                catch (Exception e)
                {
                // Reached only by exceptions that escape the task itself, because the inner catch
                // already handles failures in the login steps.
                await DialogHost.Show(new ErrorDialogViewModel(e.Message), "LoginError");
                }
                finally
                {
                    IsWorking = false;
                }  
        }

        /// <summary>
        /// Opens the database at CestaMainDb and then asks each manager to create its indexes. An
        /// exception here stops the login before the credentials are checked.
        /// </summary>
        private void DbInit()
        {
            //otestuje připojení k DB
            DbContext.Init(CestaMainDb);
            ZakazkaManager.CreateIndex();
            ZpravaManager.CreateIndex();
            DocumentManager.CreateIndex();
            LogManager.CreateIndex();
            PersonManager.CreateIndex();
            ZadavatelManager.CreateIndex();
        }
    }
}
