/*
 * Checks sign-in, sign-out and rights through AuthUser and the window view models. Tests start
 * with admin signed in, which the failed-login test relies on, and switch user with
 * AuthUser.Login.
 */
using System;
using System.IO;
using MisaFen.Model;
using MisaFen.ViewModel;
using Xunit;

namespace MisaFen.Tests
{
    public class PrihlaseniTests : Prostredi
    {
        [Fact]
        public void LoginOpensMainPageAndStoresLocalSettings()
        {
            // Signing out first is what the cast below relies on: with nobody signed in, the
            // window's view model is expected to be the login page.
            AuthUser.LogOut();
            var okno = new MainWindowViewModel();
            var prihlaseni = (LoginViewModel)okno.ViewModel;
            prihlaseni.CestaMainDb = CestaDb;
            prihlaseni.UzivatelskeJmeno = "novak";
            prihlaseni.ZapamatovatUserName = true;

            prihlaseni.LoginCommand.Execute(HesloBox(Heslo));

            // LoginCommand works in the background, so the test waits until IsWorking drops before
            // checking the window.
            Cekej(() => !prihlaseni.IsWorking);
            Assert.IsType<MainViewModel>(okno.ViewModel);
            Assert.Equal("novak", AuthUser.Uzivatel.UzivatelskeJmeno);
            // A fresh LoginViewModel must read back the remembered user name, the flag and the
            // database path, which shows the login stored them.
            var znovu = new LoginViewModel(okno);
            Assert.Equal("novak", znovu.UzivatelskeJmeno);
            Assert.True(znovu.ZapamatovatUserName);
            Assert.Equal(CestaDb, znovu.CestaMainDb);
        }

        [Fact]
        public void LogOutReturnsToFreshLoginPage()
        {
            var okno = new MainWindowViewModel();
            var hlavni = new MainViewModel();
            okno.ViewModel = hlavni;

            hlavni.OdhlasitCommand.Execute(null);

            Assert.IsType<LoginViewModel>(okno.ViewModel);
            Assert.Null(AuthUser.Uzivatel);
        }

        [Fact]
        public void WrongPasswordOrUnknownUserIsRefusedAndKeepsSignedInUser()
        {
            // A wrong password, an empty password and an unknown user all throw
            // UnauthorizedAccessException and leave the signed-in user unchanged.
            Assert.Throws<UnauthorizedAccessException>(() => AuthUser.Login("novak", "spatne-heslo"));
            Assert.Throws<UnauthorizedAccessException>(() => AuthUser.Login("novak", ""));
            Assert.Throws<UnauthorizedAccessException>(() => AuthUser.Login("nikdo", Heslo));
            Assert.Equal("admin", AuthUser.Uzivatel.UzivatelskeJmeno);
        }

        [Fact]
        public void RightsChecksFollowRoleAndPermissionMaps()
        {
            var zakazka = new Order();
            zakazka.Permissions[Uzivatel.IdentifikatorOsoby] = Opravneni.ČTENÍ_ZÁPIS;
            var dokument = new Document();
            dokument.Permissions[Uzivatel.IdentifikatorOsoby] = Opravneni.ČTENÍ;
            // The maps hold an entry only for Uzivatel, yet the administrator passes even the
            // highest right on both the order and the document.
            AuthUser.OverRoli(Role.Administrator);
            Assert.True(AuthUser.OverOpravneni(zakazka, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA));
            Assert.True(AuthUser.OverOpravneni(dokument, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA));

            AuthUser.Login("novak", Heslo);
            AuthUser.OverRoli(Role.Uživatel);
            Assert.Throws<UnauthorizedAccessException>(() => AuthUser.OverRoli(Role.Administrator));
            // As novak the order map gives ČTENÍ_ZÁPIS, so a higher right throws from
            // OverOpravneni and gives false from OverOpravneniBool. The document map is checked on
            // its own and grants only ČTENÍ.
            Assert.True(AuthUser.OverOpravneni(zakazka, Opravneni.ČTENÍ_ZÁPIS));
            Assert.Throws<UnauthorizedAccessException>(() => AuthUser.OverOpravneni(zakazka, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ));
            Assert.False(AuthUser.OverOpravneniBool(zakazka, Opravneni.ČTENÍ_ZÁPIS_MAZÁNÍ));
            Assert.True(AuthUser.OverOpravneni(dokument, Opravneni.ČTENÍ));
            Assert.Throws<UnauthorizedAccessException>(() => AuthUser.OverOpravneni(dokument, Opravneni.ČTENÍ_ZÁPIS));

            AuthUser.Login("svoboda", Heslo);
            // svoboda has no entry in the order map, so even ČTENÍ is refused.
            Assert.False(AuthUser.OverOpravneniBool(zakazka, Opravneni.ČTENÍ));
        }
    }
}
