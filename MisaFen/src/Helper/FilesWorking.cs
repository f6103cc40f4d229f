/*
 * Copies revision files to and from the FTP server named in GlobalSettings.Setting (address, port,
 * user and the encrypted password). Remote paths are relative to the FTP root; the folders of an
 * uploaded file are created when missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using MisaFen.Model;

namespace MisaFen.Helper
{
    public static class FilesWorking
    {
        private const int VelikostBloku = 64 * 1024;

        public static Task CopyFileToFtp(string mistniCesta, string vzdalenaCesta)
        {
            return NahrajSoubor(mistniCesta, vzdalenaCesta, prenos => { });
        }

        /// <summary>
        /// Uploads each local path (key) to its remote path (value). procenta gets the share of all
        /// bytes sent so far, ending with 100, and nazev gets each local path once its file is up.
        /// </summary>
        public static async Task CopyFilesToFtp(Dictionary<string, string> soubory, Action<double> procenta, Action<string> nazev)
        {
            double celkem = soubory.Keys.Sum(cesta => new FileInfo(cesta).Length);
            double odeslano = 0;
            foreach (var soubor in soubory)
            {
                await NahrajSoubor(soubor.Key, soubor.Value, prenos =>
                {
                    odeslano += prenos;
                    procenta(odeslano / celkem * 100);
                });
                nazev(soubor.Key);
            }
            procenta(100);
        }

        public static async Task DeleteFileAsync(string vzdalenaCesta)
        {
            using (await VytvorPozadavek(vzdalenaCesta, WebRequestMethods.Ftp.DeleteFile).GetResponseAsync())
            {
            }
        }

        public static async Task DeleteFileAsync(Dictionary<string, string> soubory)
        {
            foreach (var vzdalenaCesta in soubory.Values)
                await DeleteFileAsync(vzdalenaCesta);
        }

        /// <summary>
        /// Deletes what it can: a file that is missing or cannot be deleted is skipped.
        /// </summary>
        public static async Task DeleteFileAsyncTry(Dictionary<string, string> soubory)
        {
            foreach (var vzdalenaCesta in soubory.Values)
            {
                try
                {
                    await DeleteFileAsync(vzdalenaCesta);
                }
                catch (WebException)
                {
                }
            }
        }

        public static async Task DownloadFile(string vzdalenaCesta, string mistniCesta)
        {
            using (var odpoved = await VytvorPozadavek(vzdalenaCesta, WebRequestMethods.Ftp.DownloadFile).GetResponseAsync())
            using (var zdroj = odpoved.GetResponseStream())
            using (var cil = File.Create(mistniCesta))
            {
                await zdroj.CopyToAsync(cil);
            }
        }

        private static async Task NahrajSoubor(string mistniCesta, string vzdalenaCesta, Action<long> odeslano)
        {
            await VytvorSlozky(vzdalenaCesta);
            var pozadavek = VytvorPozadavek(vzdalenaCesta, WebRequestMethods.Ftp.UploadFile);
            using (var zdroj = File.OpenRead(mistniCesta))
            using (var cil = await pozadavek.GetRequestStreamAsync())
            {
                var blok = new byte[VelikostBloku];
                int precteno;
                while ((precteno = await zdroj.ReadAsync(blok, 0, blok.Length)) > 0)
                {
                    await cil.WriteAsync(blok, 0, precteno);
                    odeslano(precteno);
                }
            }
            using (await pozadavek.GetResponseAsync())
            {
            }
        }

        private static async Task VytvorSlozky(string vzdalenaCesta)
        {
            var slozky = vzdalenaCesta.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (var i = 1; i < slozky.Length; i++)
            {
                try
                {
                    using (await VytvorPozadavek(string.Join("/", slozky.Take(i)), WebRequestMethods.Ftp.MakeDirectory).GetResponseAsync())
                    {
                    }
                }
                catch (WebException)
                {
                    // The folder exists already.
                }
            }
        }

        private static FtpWebRequest VytvorPozadavek(string vzdalenaCesta, string metoda)
        {
            var nastaveni = GlobalSettings.Setting;
            var pozadavek = (FtpWebRequest)WebRequest.Create(new UriBuilder(Uri.UriSchemeFtp, nastaveni.AdresaFTP, nastaveni.PortFtp, vzdalenaCesta).Uri);
            pozadavek.Method = metoda;
            pozadavek.Credentials = new NetworkCredential(nastaveni.UserFTP, Encryption.DesifrujHesloNastaveni(nastaveni.HesloFTP));
            return pozadavek;
        }
    }
}
