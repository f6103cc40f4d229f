/*
 * Settings entity holding FTP and SMTP connection values, loaded and saved through GlobalSettings
 * via the shared database session.
 */
namespace MisaFen.Model
{
    public class GSetting : BaseModel
    {
        public string AdresaFTP { get; set; }

        public string UserFTP { get; set; }

        public string HesloFTP { get; set; }

        public int PortFtp { get; set; }

        public string EmailJmeno { get; set; }

        public string EmailHeslo { get; set; }

        public string Smtp { get; set; }

        public int SmtpPort { get; set; }
    }
}
