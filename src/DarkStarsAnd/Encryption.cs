/*
 * Encrypt and Decrypt are inverses only for the same key string, since both derive the key by
 * hashing its UTF-8 bytes with SHA-256. The output is Base64 of the 16-byte IV followed by the CBC
 * ciphertext, and Decrypt splits it at byte 16.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DarkStarsAnd
{
    // AES over one line of text: the key is hashed to 256 bits, a fresh IV leads the Base64 text.
    static class Encryption
    {
        public static string Encrypt(string plainText, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                // aes.IV is a random value made by Aes.Create, so equal inputs encrypt differently
                // on each call.
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
                byte[] data = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(data, 0);
                cipher.CopyTo(data, aes.IV.Length);
                return Convert.ToBase64String(data);
            }
        }

        public static string Decrypt(string cipherText, string key)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                byte[] plain = aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
