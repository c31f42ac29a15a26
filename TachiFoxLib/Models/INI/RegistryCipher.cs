using System;
using System.Security.Cryptography;
using System.Text;

namespace TachiFoxLib.Models.INI
{
    /// <summary>
    /// Encrypts the registry copies of the INI and its signature (AES, key from the caller's
    /// crypto key, random IV in front), as Base64 text.
    /// </summary>
    internal static class RegistryCipher
    {
        public static string Encrypt(byte[] data, string cryptoKey)
        {
            using (Aes aes = CreateAes(cryptoKey))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// The data, or null when the text is not one encrypted with this key.
        /// </summary>
        public static byte[] Decrypt(string text, string cryptoKey)
        {
            try
            {
                byte[] data = Convert.FromBase64String(text);
                using (Aes aes = CreateAes(cryptoKey))
                {
                    byte[] iv = new byte[aes.BlockSize / 8];
                    Array.Copy(data, iv, iv.Length);
                    aes.IV = iv;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    }
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is CryptographicException)
            {
                return null;
            }
        }

        private static Aes CreateAes(string cryptoKey)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(cryptoKey ?? string.Empty));
            }

            return aes;
        }
    }
}
