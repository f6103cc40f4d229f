namespace DataAcess
{
    using System.Configuration;
    using System.Net;
    using System.Security;

    public static class DbContext
    {
        private static IRepository _session;

        private static SecureString ConnectionString { get; set; }

        public static IRepository Session => GetOrCreateSession();

        /// <summary>
        /// The session is created on first access, so Init must run before Session is read or this
        /// throws.
        /// </summary>
        private static IRepository GetOrCreateSession()
        {
            if (_session == null)
            {
                if (ConnectionString == null)
                {
                    throw new System.InvalidOperationException("Cesta k databázi není nastavena.");
                }

                _session = new LiteDbRepository(ConnectionString);
            }

            return _session;
        }

        /// <summary>
        /// Nastaví připojení k databázi
        /// </summary>
        /// <param name="cesta">Cesta k souboru databáze</param>
        public static void Init(string cesta)
        {
            // The whole connection string, file name and password, is kept in a SecureString. The
            // password is read from the "passDBGlobal" app setting. Shared mode lets the program's
            // background tasks open the file while another call has it open.
            ConnectionString = new NetworkCredential("", $"Filename={cesta}; Password={ConfigurationManager.AppSettings["passDBGlobal"]}; Connection=shared").SecurePassword;
            // Dropping the old session makes the next Session access build a repository with the
            // new connection string.
            _session = null;
        }
    }
}
