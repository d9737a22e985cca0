/*
 * Builds URL-safe Base64 text for random tokens and SHA-256 digests.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
    public static class Crypto
    {
        /// <summary>
        /// Drops padding and swaps the two URL-unsafe characters; for example 32 bytes encode to 44
        /// Base64 characters and come out as 43.
        /// </summary>
        public static string Base64UrlEncode(byte[] data) => Convert.ToBase64String(data)
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');

        /// <summary>
        /// length counts random bytes, not output characters; the default 32 yields a 43-character
        /// token.
        /// </summary>
        public static string RandomToken(int length = 32)
        {
            byte[] bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return Base64UrlEncode(bytes);
        }

        public static string Sha256(string text)
        {
            using (var sha = SHA256.Create())
                return Base64UrlEncode(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }
    }
}
