/*
 * Builds a revision from a local file: its name, type, size, file dates and SHA-1 hash, the author,
 * and a remote path in the document's root folder named by the new revision id, so revisions of
 * the same file never overwrite each other.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MisaFen.Model;

namespace MisaFen.Factory
{
    public class RevizeFactory
    {
        public async Task<Revize> CreateRevision(string cestaKsouboru, string korenovaSlozka, Person autor)
        {
            var soubor = new FileInfo(cestaKsouboru);
            var idRevize = Guid.NewGuid().ToString();
            return new Revize
            {
                IdRevize = idRevize,
                NazevSouboruRevize = soubor.Name,
                TypeDocument = soubor.Extension,
                OriginalCesta = soubor.FullName,
                CestaKsouboru = $"{korenovaSlozka}/{idRevize}{soubor.Extension}",
                DatumVlozeni = DateTime.Now,
                DatumPosledniModifikaceSouboru = soubor.LastWriteTime,
                DatumVytvoreniSouboru = soubor.CreationTime,
                Velikost = soubor.Length,
                AutorRevize = autor,
                HashSHA1 = await Task.Run(() => SpocitejHash(soubor.FullName))
            };
        }

        private static string SpocitejHash(string cesta)
        {
            using (var sha1 = SHA1.Create())
            using (var obsah = File.OpenRead(cesta))
                return BitConverter.ToString(sha1.ComputeHash(obsah)).Replace("-", "");
        }
    }
}
