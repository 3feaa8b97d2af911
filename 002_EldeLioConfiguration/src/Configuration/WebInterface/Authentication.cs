using System.Security.Cryptography;
using System.Text;

namespace EldeLio.Configuration.WebInterface
{
    // The logger's login: it keeps SHA-256(password + salt) and hands out a fresh transport salt per login,
    // so the password travels (in the URL path) only as SHA-256(SHA-256(password + salt) + transport salt).
    public static class Authentication
    {
        public static string PasswordHash(string password, string salt, string transportSalt)
        {
            return Sha256Hex(Sha256Hex(password + salt) + transportSalt);
        }

        private static string Sha256Hex(string text)
        {
            using (var sha256 = SHA256.Create())
            {
                byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(text));
                var hex = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
