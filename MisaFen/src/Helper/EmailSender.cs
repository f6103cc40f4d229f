/*
 * Sends an HTML e-mail to a person through the SMTP server named in GlobalSettings.Setting, from
 * and logged in as EmailJmeno with the decrypted EmailHeslo.
 */
using System.Net;
using System.Net.Mail;
using MisaFen.Model;

namespace MisaFen.Helper
{
    public static class EmailSender
    {
        public static void SendEmail(Person prijemce, string predmet, string text)
        {
            var nastaveni = GlobalSettings.Setting;
            using (var zprava = new MailMessage(nastaveni.EmailJmeno, prijemce.Email, predmet, text) { IsBodyHtml = true })
            using (var klient = new SmtpClient(nastaveni.Smtp, nastaveni.SmtpPort))
            {
                klient.Credentials = new NetworkCredential(nastaveni.EmailJmeno, Encryption.DesifrujHesloNastaveni(nastaveni.EmailHeslo));
                klient.Send(zprava);
            }
        }
    }
}
