using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BLL.Base
{
    /// <summary>
    /// Encrypts stored secrets (passwords, licence numbers) and the ids carried in URLs with AES under the
    /// pass phrase of the "EncryptionKey" setting, and verifies a password against its stored form.
    /// </summary>
    public static class EncryptionManager
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("HRSuite.EncryptionManager");

        private static byte[] KeyBytes(int length) =>
            new Rfc2898DeriveBytes(ConfigurationManager.AppSettings["EncryptionKey"] ?? string.Empty, Salt, 1000).GetBytes(length);

        public static string Encrypt(string plainText)
        {
            if (plainText == null) return null;
            using (var aes = Aes.Create())
            {
                var bytes = KeyBytes(48);
                aes.Key = bytes.AsSpanCopy(0, 32);
                aes.IV = bytes.AsSpanCopy(32, 16);
                using (var memStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var plainBytes = Encoding.UTF8.GetBytes(plainText);
                        cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                    }
                    return Convert.ToBase64String(memStream.ToArray());
                }
            }
        }

        /// <summary>The plain text, or the text as given when it is not something this class encrypted.</summary>
        public static string Decrypt(string encryptedText)
        {
            if (string.IsNullOrEmpty(encryptedText)) return encryptedText;
            try
            {
                using (var aes = Aes.Create())
                {
                    var bytes = KeyBytes(48);
                    aes.Key = bytes.AsSpanCopy(0, 32);
                    aes.IV = bytes.AsSpanCopy(32, 16);
                    var cipherBytes = Convert.FromBase64String(encryptedText);
                    using (var decryptor = aes.CreateDecryptor())
                        return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
                }
            }
            catch (Exception)
            {
                return encryptedText;
            }
        }

        /// <summary>Encrypt, in the URL-safe form of base 64.</summary>
        public static string EncryptUrl(string plainText)
        {
            return Encrypt(plainText)?.TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static string DecryptUrl(string encryptedText)
        {
            if (string.IsNullOrEmpty(encryptedText)) return encryptedText;
            var text = encryptedText.Replace('-', '+').Replace('_', '/');
            text = text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
            return Decrypt(text);
        }

        /// <summary>True when the stored (encrypted) password is this plain password.</summary>
        public static bool Verify(string plainPassword, string storedPassword)
        {
            return plainPassword != null && storedPassword != null && Decrypt(storedPassword) == plainPassword;
        }

        private static byte[] AsSpanCopy(this byte[] source, int start, int length)
        {
            var result = new byte[length];
            Array.Copy(source, start, result, 0, length);
            return result;
        }
    }
}
