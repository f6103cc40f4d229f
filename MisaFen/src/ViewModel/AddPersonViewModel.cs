/*
 * Creates or edits a person from a form and saves it through PersonManager. The password comes
 * from the PasswordBox passed as the command parameter. In edit mode a blank box keeps the stored
 * value, and any entered password is hashed before validation and saving.
 */
using System;
using System.Security.Permissions;
using System.Windows.Controls;
using System.Windows.Input;
using MisaFen.Helper;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;

namespace MisaFen.ViewModel
{
    [PrincipalPermission(SecurityAction.Demand, Authenticated = true)]
    public class AddPersonViewModel : BaseViewModel
    {
        private readonly bool _edit;

        public AddPersonViewModel()
        {
            PridejOdobuCommand = new DelegateCommand(UlozOsobu);
            ZrusitCommand = new DelegateCommand(o => { Navigator.Navigate(new PersonViewModel()); });

            // A new person gets a generated identifier up front. The edit constructor then
            // replaces the whole Person, so that identifier is discarded.
            Person = new Person {IdentifikatorOsoby = PersonManager.GenerujGUID()};
        }

        public AddPersonViewModel(Person person) : this()
        {
            Person = person;
            _edit = true;
        }

        public Person Person { get; set; }

        public ICommand PridejOdobuCommand { get; set; }

        public ICommand ZrusitCommand { get; set; }

        private void UlozOsobu(object o)
        {
            // The PasswordBox itself is passed in because WPF does not allow its Password property
            // to be data-bound.
            var passwordControl = o as PasswordBox;
            
			if(_edit)
            {
				if (!string.IsNullOrWhiteSpace(passwordControl?.Password))
				{
					// hashovací algoritmus
					Person.Heslo = Encryption.CreateHashPassword(passwordControl.Password);
				}
			}
            

			// For a new person a blank password leaves Heslo untouched, and validation decides
			// whether the form is accepted.
			if(!_edit && !string.IsNullOrWhiteSpace(passwordControl.Password))
            {
				// hashovací algoritmus
				Person.Heslo = Encryption.CreateHashPassword(passwordControl.Password);
			}
			
			// Validation runs after hashing, so Heslo already holds the hash when it is checked.
			Person.Validate();
            if (!Person.IsValid)
            {
                Dialogs.ShowErrorDialog("Všechna pole musí být vyplněna.");
                return;
            }

            try
            {
                var personManager = new PersonManager();
                personManager.UlozAktualizujOsobu(Person);
                Navigator.Navigate(new PersonViewModel());
                MessageQueue.Enqueue("Osoba byla úspěšně uložena.");
            }
            catch (Exception e)
            {
                // The error dialog shows the full exception text, not only its message.
                Dialogs.ShowErrorDialog("Při ukládání nastala chyba!\n" + e);
            }
        }
    }
}
