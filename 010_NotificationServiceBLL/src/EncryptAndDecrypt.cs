/*
 * Encrypts and decrypts strings with Rijndael in CBC mode and carries the ciphertext as Base64.
 * The 256-bit key comes from PBKDF2 (Rfc2898DeriveBytes) over fixed password and salt strings, and
 * the IV is also fixed. Encrypt pads with zero bytes, while Decrypt reads with no padding and
 * trims trailing NULs, so plain text that ends in NUL characters loses them on the way back. Key
 * and IV never change, so the same input always yields the same output, and UserRepository
 * compares stored passwords on that basis.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace NotificationServiceBLL
{
    public class EncryptAndDecrypt
    {
        /// <summary>
        /// PasswordHash and SaltKey feed the key derivation, and the ASCII bytes of VIKey become
        /// the IV, which must match the 16-byte block size.
        /// </summary>
        private static readonly string PasswordHash = "<password-hash>";
        private static readonly string SaltKey = "<salt-key>";
        private static readonly string VIKey = "<iv-key-16bytes>";

        public static string Encrypt(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // 256 / 8 = 32 bytes, a 256-bit key, and it is derived again on every call.
            var key = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey)).GetBytes(256 / 8);

            // Zero padding stores no length, so input already a multiple of 16 bytes gets no
            // padding. For example, 5 bytes become one 16-byte block and 16 bytes stay one block.
            var symmetricKey = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };

            var encryptor = symmetricKey.CreateEncryptor(key, Encoding.ASCII.GetBytes(VIKey));
            byte[] cipherTextBytes;
            using (var memStream = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                    cryptoStream.FlushFinalBlock();
                    // The buffer is read after FlushFinalBlock has written the last block, so it
                    // holds the whole ciphertext.
                    cipherTextBytes = memStream.ToArray();
                    cryptoStream.Close();
                }
                memStream.Close();
            }
            return Convert.ToBase64String(cipherTextBytes);
        }

        /// <summary>
        /// Any failure, such as input that is not Base64, returns the input unchanged rather than
        /// throwing.
        /// </summary>
        public static string Decrypt(string encryptedText)
        {
            try
            {
                var cipherTextBytes = Convert.FromBase64String(encryptedText);
                var key = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey)).GetBytes(256 / 8);

                // No padding mode here: the zero bytes added by Encrypt come back as NULs and are
                // trimmed at the end.
                var symmetricKey = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.None };

                var decryptor = symmetricKey.CreateDecryptor(key, Encoding.ASCII.GetBytes(VIKey));
                var memStream = new MemoryStream(cipherTextBytes);
                var cryptoStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read);
                // Plain text is never longer than the ciphertext, so a buffer of that length is
                // enough, and only the byte count reported by the one Read is decoded.
                var plainTextBytes = new byte[cipherTextBytes.Length];

                var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                memStream.Close();
                cryptoStream.Close();
                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd("\0".ToCharArray());
            }
            catch (Exception)
            {
                return encryptedText;
            }
        }

    }
}
