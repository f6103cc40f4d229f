/*
 * Keeps the signed-in Person as the identity of the thread's current principal and checks that
 * user against roles and per-item permissions. Login authenticates through AuthenticationService
 * and then stores the person, and LogOut clears it. Uzivatel reads the identity back and every
 * check relies on it, so Login must succeed first. Role checks compare enum values, while item
 * checks read the user's entry in an order's or document's permission map, and Administrator
 * passes every item check.
 */
using System;
using System.Threading;

namespace MisaFen.Model
{
    /// <summary>
    /// Provides functions for manipulation with Application User
    /// </summary>
    public static class AuthUser
    {
        /// <summary>
        /// Gets Currently Authenticated User
        /// </summary>
        public static Person Uzivatel { get { return (Person)Thread.CurrentPrincipal.Identity; } }

        /// <summary>
        /// Gets System Authenticated User
        /// </summary>
        public static Person System { get { return new Person { IdentifikatorOsoby = "1111", Jmeno = "System", Prijmeni = "MISAFEN" }; } }

        /// <summary>
        /// Authenticates User using AuthenticationService and sets Current PrincipalObject Identity Accordingly
        /// </summary>
        /// <param name="uzivatelskeJmeno">IdentifikatorOsoby of person that is to be authenticated</param>
        /// <param name="heslo">Password that is to be authenticated</param>
        public static void Login(string uzivatelskeJmeno, string heslo)
        {
            AuthenticationService authenticationService = new AuthenticationService();
            // Throws UnauthorizedAccessException on bad credentials before the principal is
            // touched, so a failed login leaves any previous identity in place.
            Person authenticatedUser = authenticationService.AuthenticateUser(uzivatelskeJmeno, heslo);

            // The thread principal must be the application's own Principal type; any other
            // principal, or none, makes the cast yield null.
            Principal currentPrincipal = Thread.CurrentPrincipal as Principal;
            if (currentPrincipal == null)
            {
                throw new ArgumentException("Hlavní vlákno nemamá nastaven PrincipalObject.");
            }
            currentPrincipal.Identity = authenticatedUser;
        }

        /// <summary>
        /// Logouts current user and sets current PrincipalObject Identity to NULL
        /// </summary>
        public static void LogOut()
        {
            Principal currentPrincipal = Thread.CurrentPrincipal as Principal;
            if (currentPrincipal == null)
            {
                throw new ArgumentException("Hlavní vlákno nemamá nastaven PrincipalObject.");
            }
            // Only the identity is cleared; the Principal object stays, so a later Login can reuse
            // it.
            currentPrincipal.Identity = null;
        }


        /// <summary>
        /// Checks if Authenticated User has sufficient Role
        /// </summary>
        /// <param name="minRole">Minimal necessary Role</param>
        public static void OverRoli(Role minRole)
        {
            // Relies on the declared numeric order of Role: any role whose value is at least
            // minRole passes. Unlike the permission checks, Administrator gets no special case
            // here.
            if (Uzivatel.RoleOsoby >= minRole)
            { return; }
            else
            { throw new UnauthorizedAccessException("Pro danou akci nemáte dostatečná oprávnění!"); }
        }

        /// <summary>
        /// Checks if Authenticated User has sufficient Permissions
        /// </summary>
        /// <param name="order">Object whose permission list is to be checked</param>
        /// <param name="minimalniOpravneni">Minimal necessary Permission</param>
        public static bool OverOpravneni(Order order, Opravneni minimalniOpravneni)
        {
            // Returns true or throws, never false; OverOpravneniBool gives a refusal as a plain
            // result.
            int minPravo = (int)minimalniOpravneni;

            // A user with no entry in Permissions fails unless Administrator, because && stops
            // before the lookup. Example: the entry casts to 2 and the minimum to 3, so 2 >= 3 is
            // false and a non-administrator gets the exception.
            if ((order.Permissions.ContainsKey(Uzivatel.IdentifikatorOsoby) && (int)order.Permissions[Uzivatel.IdentifikatorOsoby] >= minPravo)
                || Uzivatel.RoleOsoby == Role.Administrator)
            { return true; }
            else
            { throw new UnauthorizedAccessException("Pro danou akci nemáte dostatečná oprávnění!"); }
        }

        /// <summary>
        /// Checks if Authenticated User has sufficient Permissions
        /// </summary>
        /// <param name="order">Object whose permission list is to be checked</param>
        /// <param name="minimalniOpravneni">Minimal necessary Permission</param>
        public static bool OverOpravneniBool(Order order, Opravneni minimalniOpravneni)
        {
            // Same test as the throwing Order overload, but a refusal returns false.
            int minPravo = (int)minimalniOpravneni;

            if ((order.Permissions.ContainsKey(Uzivatel.IdentifikatorOsoby) && (int)order.Permissions[Uzivatel.IdentifikatorOsoby] >= minPravo)
                || Uzivatel.RoleOsoby == Role.Administrator)
            { return true; }
            else
            { return false; }
        }

        /// <summary>
        /// Checks if Authenticated User has sufficient Permissions
        /// </summary>
        /// <param name="dokument">Object whose permission list is to be checked</param>
        /// <param name="minimalniOpravneni">Minimal necessary Permission</param>
        public static bool OverOpravneni(Document dokument, Opravneni minimalniOpravneni)
        {
            int minPravo = (int)minimalniOpravneni;

            // Same rule on the document's permission map: an entry at or above the minimum, or the
            // Administrator role, passes; otherwise it throws.
            if ((dokument.Permissions.ContainsKey(Uzivatel.IdentifikatorOsoby) && (int)dokument.Permissions[Uzivatel.IdentifikatorOsoby] >= minPravo)
                || Uzivatel.RoleOsoby == Role.Administrator)
            { return true; }
            else
            { throw new UnauthorizedAccessException("Pro danou akci nemáte dostatečná oprávnění!"); }
        }
    }
}
