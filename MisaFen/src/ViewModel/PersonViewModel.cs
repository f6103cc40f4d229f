/*
 * Administrator screen that lists all people. It loads them into PersonCollection, opens
 * AddPersonViewModel through Navigator to add or edit a person, and deletes the selected person
 * from storage and then from the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MisaFen.Helper;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.View.Helper;
using MisaFen.ViewModel.Helper;
using Microsoft.Win32;

namespace MisaFen.ViewModel
{
    /// <summary>
    /// The demand requires Thread.CurrentPrincipal to be in the Administrator role for construction
    /// and for every member call.
    /// </summary>
    [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "Administrator")]
    public class PersonViewModel : BaseViewModel
    {
        public PersonViewModel()
        {
            NactiOsoby();
            PridatOsobuCommand = new DelegateCommand(o => { Navigator.Navigate(new AddPersonViewModel()); });
            // SelectedPerson is read when the command runs, not when the command is created.
            EditovatOsobuCommand = new DelegateCommand(o => { Navigator.Navigate(new AddPersonViewModel(SelectedPerson)); });
            OdebratOsobuCommand = new DelegateCommand(OdebratOsobu);
        }

        public Person SelectedPerson { get; set; }
        public ObservableCollection<Person> PersonCollection { get; set; }
        public ICommand PridatOsobuCommand { get; set; }
        public ICommand EditovatOsobuCommand { get; set; }
        public ICommand OdebratOsobuCommand { get; set; }

        /// <summary>
        ///     Metoda pro odebrání osoby
        /// </summary>
        /// <param name="o"></param>
        private void OdebratOsobu(object o)
        {
            try
            {
                var manager = new PersonManager();
                // Storage is changed first. The list entry is removed and the selection cleared
                // only if that call returns without throwing.
                manager.OdeberOsobu(SelectedPerson);
                PersonCollection.Remove(SelectedPerson);
                SelectedPerson = null;
                MessageQueue.Enqueue("Osoba úspěšně byla odebrána.");
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog("Při odebírání nastala chyba. \n" + e.Message);
            }
        }

        /// <summary>
        ///     Metoda pro načtení seznamu osob
        /// </summary>
        private void NactiOsoby()
        {
            try
            {
                var manager = new PersonManager();
                // If loading throws, PersonCollection stays null.
                PersonCollection = new ObservableCollection<Person>(manager.DejVsechnyOsoby());
            }
            catch (Exception e)
            {
                Dialogs.ShowErrorDialog(e.Message + "\n" + e.Message);
            }
        }
    }
}
