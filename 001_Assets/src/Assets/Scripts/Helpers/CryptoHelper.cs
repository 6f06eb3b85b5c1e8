using System;
using System.Security.Cryptography;
using System.Text;

namespace Assets.Scripts.Helpers
{
    public static class CryptoHelper
    {
        /// <summary>
        /// Reverses the stored password encryption: base64 of a 16-byte IV followed by the AES-CBC
        /// cipher text, keyed by the SHA-256 of the key text. Anything that cannot be decrypted,
        /// including null, gives an empty string.
        /// </summary>
        public static string Decrypt(string cipher, string key)
        {
            if (string.IsNullOrEmpty(cipher) || key == null)
            {
                return string.Empty;
            }

            try
            {
                var data = Convert.FromBase64String(cipher);
                if (data.Length <= 16)
                {
                    return string.Empty;
                }

                using (var sha = SHA256.Create())
                using (var aes = Aes.Create())
                {
                    aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                    var iv = new byte[16];
                    Array.Copy(data, iv, 16);
                    aes.IV = iv;
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        var plain = decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                        return Encoding.UTF8.GetString(plain);
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The stored password encryption that Decrypt reverses; the IV is taken from the text's
        /// hash, so one password always gives the same stored form. Null gives null.
        /// </summary>
        public static string Encrypt(string plain, string key)
        {
            if (plain == null || key == null)
            {
                return null;
            }

            using (var sha = SHA256.Create())
            using (var aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                var iv = new byte[16];
                Array.Copy(sha.ComputeHash(Encoding.UTF8.GetBytes(key + plain)), iv, 16);
                aes.IV = iv;
                using (var encryptor = aes.CreateEncryptor())
                {
                    var data = Encoding.UTF8.GetBytes(plain);
                    var cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    var result = new byte[16 + cipher.Length];
                    Array.Copy(iv, result, 16);
                    Array.Copy(cipher, 0, result, 16, cipher.Length);
                    return Convert.ToBase64String(result);
                }
            }
        }
    }
}
