/*
 * Checks a user name and clear-text password against the stored person record, returning that
 * person or throwing.
 */
using MisaFen.Helper;
using MisaFen.Manager;

namespace MisaFen.Model
{
    public class AuthenticationService
    {
        public Person AuthenticateUser(string username, string clearTextPassword)
        {
            PersonManager pm = new PersonManager();


            Person authenticatedPerson = pm.DejOsobu(username);

            // An unknown user and a wrong password fail the same way with one message, so the
            // caller cannot tell which check failed.
            if (authenticatedPerson != null && Encryption.ValidatePassword(clearTextPassword, authenticatedPerson.Heslo))
            {
                return authenticatedPerson;
            }
            else
            {
                throw new System.UnauthorizedAccessException("Přístup zamítnut. \n Chybné uživatelské jméno nebo heslo.");
            }
        }
    }
}
