/*
 * Drives the person list, the person form, the global settings and the main view's progress pane
 * through their view models, then reads the results back through PersonManager, DbContext and
 * AuthUser. Passwords reach the commands through HesloBox, which is given an empty string to mean
 * that the password is left as it is.
 */
using System.Linq;
using DataAcess;
using MisaFen.Helper;
using MisaFen.Manager;
using MisaFen.Model;
using MisaFen.ViewModel;
using Xunit;

namespace MisaFen.Tests
{
    public class OsobyTests : Prostredi
    {
        [Fact]
        public void PersonsListDeletesPerson()
        {
            var osoby = new PersonViewModel();
            // The starting data holds three persons, among them novak and svoboda.
            Assert.Equal(3, osoby.PersonCollection.Count);
            osoby.SelectedPerson = osoby.PersonCollection.Single(p => p.UzivatelskeJmeno == "svoboda");

            osoby.OdebratOsobuCommand.Execute(null);

            Assert.Null(new PersonManager().DejOsobu("svoboda"));
            Assert.Equal(2, osoby.PersonCollection.Count);
        }

        /// <summary>
        /// Fills in a complete new user, dvorak, so that each test varies only the password or the
        /// e-mail.
        /// </summary>
        private static AddPersonViewModel Formular()
        {
            var formular = new AddPersonViewModel();
            formular.Person.UzivatelskeJmeno = "dvorak";
            formular.Person.Jmeno = "Jan";
            formular.Person.Prijmeni = "Dvořák";
            formular.Person.Email = "dvorak@misafen.test";
            formular.Person.RoleOsoby = Role.Uživatel;
            return formular;
        }

        [Fact]
        public void AddAndEditPersonWithHashedPassword()
        {
            var pridani = Formular();

            pridani.PridejOdobuCommand.Execute(HesloBox("noveheslo"));
            // The stored Heslo must differ from the text typed in, so it is not kept in plain
            // form.
            Assert.NotEqual("noveheslo", new PersonManager().DejOsobu("dvorak").Heslo);

            var editace = new AddPersonViewModel(new PersonManager().DejOsobu("dvorak"));
            editace.Person.Email = "jan.dvorak@misafen.test";
            // An empty password on edit keeps the old one. The Login below succeeds only if
            // "noveheslo" still matches, since Login throws on a wrong password.
            editace.PridejOdobuCommand.Execute(HesloBox(""));
            Assert.Equal("jan.dvorak@misafen.test", new PersonManager().DejOsobu("dvorak").Email);
            AuthUser.Login("dvorak", "noveheslo");
        }

        [Fact]
        public void InvalidPersonIsNotSaved()
        {
            var bezHesla = Formular();
            // A new person with no password must not be saved.
            bezHesla.PridejOdobuCommand.Execute(HesloBox(""));

            var spatnyEmail = new AddPersonViewModel(new PersonManager().DejOsobu("novak"));
            spatnyEmail.Person.Email = "neni-email";
            // An invalid e-mail must leave the stored person unchanged.
            spatnyEmail.PridejOdobuCommand.Execute(HesloBox(""));

            Assert.Null(new PersonManager().DejOsobu("dvorak"));
            Assert.Equal("novak@misafen.test", new PersonManager().DejOsobu("novak").Email);
        }

        [Fact]
        public void GlobalSettingsStoreEncryptedPasswords()
        {
            // An encrypted e-mail password is stored first. The empty second box in the save below
            // must then keep it, which the last assertion checks by decrypting it.
            GlobalSettings.Setting.EmailHeslo = Zasifruj("emailheslo");
            GlobalSettings.UlozNastaveni();
            var nastaveni = new NastaveniViewModel();
            nastaveni.Nastaveni.AdresaFTP = "ftp.misafen.test";

            nastaveni.UlozitCommand.Execute(new[] { HesloBox("noveftp"), HesloBox("") });

            var ulozene = DbContext.Session.All<GSetting>().Single();
            Assert.Equal("ftp.misafen.test", ulozene.AdresaFTP);
            // The FTP password must be stored encrypted, not as typed, yet decrypt back to
            // "noveftp".
            Assert.NotEqual("noveftp", ulozene.HesloFTP);
            Assert.Equal("noveftp", Encryption.DesifrujHesloNastaveni(ulozene.HesloFTP));
            Assert.Equal("emailheslo", Encryption.DesifrujHesloNastaveni(ulozene.EmailHeslo));
        }

        [Fact]
        public void ProgressPaneShowsMinimisesMaximisesAndCloses()
        {
            var hlavni = new MainViewModel();
            hlavni.NavigateDocumentCommand.Execute(null);
            var prubeh = Assert.IsType<OrderProgresViewModel>(hlavni.SecondaryBaseViewModel);
            Assert.True(hlavni.IsSecondaryVisible);

            prubeh.MinimalizovatCommand.Execute(null);
            // Minimising sets the pane height to 30 and maximising sets it to 250. Closing hides
            // the pane.
            Assert.Equal(30, hlavni.SecondaryWindowHeight);
            prubeh.MaximalizovatCommand.Execute(null);
            Assert.Equal(250, hlavni.SecondaryWindowHeight);
            prubeh.ZavritCommand.Execute(null);
            Assert.False(hlavni.IsSecondaryVisible);
        }
    }
}
