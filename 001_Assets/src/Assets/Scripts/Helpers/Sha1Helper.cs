using System.Security.Cryptography;
using System.Text;

namespace Assets.Scripts.Helpers
{
    public static class Sha1Helper
    {
        /// <summary>
        /// Lower-case hexadecimal SHA-1 of the UTF-8 bytes of the text, usable as a file name.
        /// </summary>
        public static string ComputeSHA1FromUTF8(string text)
        {
            using (var sha1 = SHA1.Create())
            {
                var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
