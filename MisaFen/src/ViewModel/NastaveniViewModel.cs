/*
 * Backs the administrator settings page. Construction requires the Administrator role and reloads
 * the global settings, which the view binds through Nastaveni. UlozitCommand receives the FTP and
 * e-mail PasswordBoxes and AES-encrypts each non-empty password with two values from the
 * application config. It then stores the results in the global settings, saves them and reports
 * success in the snackbar queue.
 */
using System;
using System.Security.Permissions;
using System.Windows.Controls;
using System.Windows.Input;
using MisaFen.Helper;
using MisaFen.Model;
using MisaFen.ViewModel.Helper;
using MisaFen.View.Helper;
using System.Configuration;

namespace MisaFen.ViewModel
{
    /// <summary>
    /// Other users get a SecurityException from the constructor, and MainViewModel turns it into a
    /// permission dialog.
    /// </summary>
    [PrincipalPermission(SecurityAction.Demand, Role = "Administrator")]
    public class NastaveniViewModel : BaseViewModel
    {
        /// <summary>
        /// Reads GlobalSettings.Setting on every access, so bindings see whatever object the last
        /// load produced.
        /// </summary>
        public GSetting Nastaveni => GlobalSettings.Setting;
        public ICommand UlozitCommand { get; set; }

        //kontruktor
        public NastaveniViewModel()
        {
            UlozitCommand = new DelegateCommand(UlozitNastaveni);

            NacistNastaveni();
        }

        //metoda pro načtení nastavení
        private void NacistNastaveni()
        {
            try
            {
                GlobalSettings.NactiNastaveni();
            }
            catch (Exception ex)
            {
                Dialogs.ShowErrorDialog("Chyba při načítání nastavení\n" + ex);
            }
        }

        //metoda pro uložení nastavení
        private void UlozitNastaveni(object obj)
        {
            try
            {
                //parametry, které se mohou zadat v okně navigace
                var atributy = (object[]) obj;
                var ftpPass = (PasswordBox) atributy[0];
                var passBoxEmail = (PasswordBox) atributy[1];

                //pokud je zadáno heslo do ftp, zašifruje se klíčem uloženým mimo databázi dat, je to bezpečnější
                if (ftpPass.SecurePassword.Length > 0)
                    GlobalSettings.Setting.HesloFTP = Encryption.AesEncryptString(ftpPass.Password,
                        ConfigurationManager.AppSettings["passDBGlobal"], ConfigurationManager.AppSettings["passDBLocal"]);

                //pokud je zadáno heslo do emailu, zašifruje se klíčem uloženým mimo databázi dat, je to bezpečnější
                if (passBoxEmail.SecurePassword.Length > 0)
                    GlobalSettings.Setting.EmailHeslo = Encryption.AesEncryptString(passBoxEmail.Password,
                        ConfigurationManager.AppSettings["passDBGlobal"], ConfigurationManager.AppSettings["passDBLocal"]);

                // A box left empty skipped its assignment, so the password already stored is saved
                // unchanged.
                GlobalSettings.UlozNastaveni();
                //odeslání MSG do snackbaru v MainWindow view
                MessageQueue.Enqueue("Nastavení bylo uloženo.");
            }
            catch (Exception ex)
            {
                Dialogs.ShowErrorDialog($"Nepodařilo se uložit nastavení\n{ex.Message}");
            }
        }
    }
}
