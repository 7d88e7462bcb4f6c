/*
 * Checks a typed password against a stored PBKDF2 hash written as
 * "iterations:base64 salt:base64 hash" (SHA-1, the hash's own length). A stored value that is not
 * of that form throws InvalidHashException; callers count any exception as a refusal.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Pritarix.Standard.Security
{
    public static class PasswordManager
    {
        public static bool VerifyPassword(string password, string correctHash)
        {
            var parts = correctHash?.Split(':');
            if (parts == null || parts.Length != 3 || !int.TryParse(parts[0], out var iterations) || iterations <= 0)
                throw new InvalidHashException("The stored hash is not in the iterations:salt:hash form.");

            byte[] salt, hash;
            try
            {
                salt = Convert.FromBase64String(parts[1]);
                hash = Convert.FromBase64String(parts[2]);
            }
            catch (FormatException e)
            {
                throw new InvalidHashException("The stored hash is not base 64.", e);
            }

            using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password ?? string.Empty), salt, iterations))
            {
                return pbkdf2.GetBytes(hash.Length).SequenceEqual(hash);
            }
        }
    }
}
