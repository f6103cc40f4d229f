/*
 * Password hashing for login and AES encryption of the FTP and e-mail passwords kept in the global
 * settings. A hash is stored as "iterations:salt:hash" in Base64 (PBKDF2-SHA1). An encrypted
 * password is Base64 of a random IV followed by the AES-CBC cipher text, under a key derived from
 * the given key and salt.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MisaFen.Helper
{
    public static class Encryption
    {
        private const int Iterace = 10000;
        private const int DelkaSoli = 16;
        private const int DelkaHashe = 32;

        public static string CreateHashPassword(string heslo)
        {
            var sul = new byte[DelkaSoli];
            using (var generator = RandomNumberGenerator.Create())
                generator.GetBytes(sul);
            using (var pbkdf2 = new Rfc2898DeriveBytes(heslo, sul, Iterace))
                return $"{Iterace}:{Convert.ToBase64String(sul)}:{Convert.ToBase64String(pbkdf2.GetBytes(DelkaHashe))}";
        }

        /// <summary>
        /// False for an empty password or a stored value that is not a hash made by
        /// CreateHashPassword.
        /// </summary>
        public static bool ValidatePassword(string heslo, string ulozenyHash)
        {
            var casti = ulozenyHash?.Split(':');
            if (string.IsNullOrEmpty(heslo) || casti == null || casti.Length != 3 || !int.TryParse(casti[0], out var iterace))
                return false;
            var hash = Convert.FromBase64String(casti[2]);
            using (var pbkdf2 = new Rfc2898DeriveBytes(heslo, Convert.FromBase64String(casti[1]), iterace))
            {
                var spocitany = pbkdf2.GetBytes(hash.Length);
                var rozdil = 0;
                for (var i = 0; i < hash.Length; i++)
                    rozdil |= hash[i] ^ spocitany[i];
                return rozdil == 0;
            }
        }

        public static string AesEncryptString(string text, string klic, string sul)
        {
            using (var aes = VytvorAes(klic, sul))
            {
                aes.GenerateIV();
                using (var vystup = new MemoryStream())
                {
                    vystup.Write(aes.IV, 0, aes.IV.Length);
                    using (var sifra = new CryptoStream(vystup, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var data = Encoding.UTF8.GetBytes(text);
                        sifra.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(vystup.ToArray());
                }
            }
        }

        public static string AesDecryptString(string zasifrovano, string klic, string sul)
        {
            var data = Convert.FromBase64String(zasifrovano);
            using (var aes = VytvorAes(klic, sul))
            {
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var desifrator = aes.CreateDecryptor())
                {
                    var text = desifrator.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(text);
                }
            }
        }

        /// <summary>
        /// Decrypts a password from the global settings with the keys from App.config, as
        /// NastaveniViewModel encrypted it; an empty value stays empty.
        /// </summary>
        public static string DesifrujHesloNastaveni(string zasifrovano)
        {
            return string.IsNullOrEmpty(zasifrovano)
                ? ""
                : AesDecryptString(zasifrovano, ConfigurationManager.AppSettings["passDBGlobal"], ConfigurationManager.AppSettings["passDBLocal"]);
        }

        private static Aes VytvorAes(string klic, string sul)
        {
            var aes = Aes.Create();
            using (var pbkdf2 = new Rfc2898DeriveBytes(klic, Encoding.UTF8.GetBytes(sul), Iterace))
                aes.Key = pbkdf2.GetBytes(aes.KeySize / 8);
            return aes;
        }
    }
}
