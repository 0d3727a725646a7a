/*
 * Turns a password into a "$V1$"-prefixed Base64 SHA-256 digest. Values that already carry the
 * prefix pass through unchanged, so hashing twice gives the same result as hashing once.
 */
using System;
using Org.BouncyCastle.Crypto.Digests;
using System.Text;

namespace Wellanor.Mobile.Api
{
    public static class PasswordHasher
    {
        public static string Create(string password)
        {
            if (IsHashedPassword(password))
            {
                return password;
            }
            var bytes = Encoding.UTF8.GetBytes(password);
            var digest = new Sha256Digest();
            digest.BlockUpdate(bytes, 0, bytes.Length);
            var hash = new byte[digest.GetDigestSize()];
            digest.DoFinal(hash, 0);
            return $"$V1${Convert.ToBase64String(hash, 0, hash.Length)}";
        }

        public static bool IsHashedPassword(string hash)
        {
            // Null yields false, so Create(null) goes on to Encoding.GetBytes, which throws
            // ArgumentNullException.
            return hash?.StartsWith("$V1$") ?? false;
        }
    }
}
