/*
 * Turns strings into Base64 text and back with TripleDES, using a key derived from the KEY
 * constant. Encrypt and Decrypt each rebuild the same provider, IV and hashed key on every call,
 * so output from Encrypt is read back only by Decrypt with the same constant.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CampTrack.Models
{
    /// <summary>
    /// Provides simple DES encryption and decryption with given key
    /// </summary>
    public static class DESPlus
    {
        /// <summary>
        /// Changing this value leaves every string encrypted earlier unreadable by Decrypt.
        /// </summary>
        private const string KEY = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// Encrypt string
        /// </summary>
        /// <param name="clearString">String to encrypt</param>
        /// <returns>Encrypted string</returns>
        public static string Encrypt(string clearString)
        {
            // Text is taken as UTF-16 bytes, and Decrypt decodes with the same encoding; a null
            // input throws here.
            byte[] clearByteArray = Encoding.Unicode.GetBytes(clearString);
            SymmetricAlgorithm provider = new TripleDESCryptoServiceProvider();
            // TripleDES has a 64-bit block, so this is a new 8-byte array, and Decrypt builds the
            // same one.
            byte[] IV = new byte[provider.BlockSize / 8];
            HashAlgorithm hasher = HashAlgorithm.Create("md5");
            // MD5 gives 16 bytes, a key length TripleDES accepts.
            byte[] key = hasher.ComputeHash(Encoding.Unicode.GetBytes(KEY));
            ICryptoTransform transform = provider.CreateEncryptor(key, IV);
            byte[] encryptedByteArray = transform.TransformFinalBlock(clearByteArray, 0, clearByteArray.Length);
            return Convert.ToBase64String(encryptedByteArray);
        }

        /// <summary>
        /// Decrypt string
        /// </summary>
        /// <param name="encryptedString">String to decrypt</param>
        /// <returns>Decrypted string</returns>
        public static string Decrypt(string encryptedString)
        {
            // Text that is not valid Base64 throws a FormatException here.
            byte[] encryptedByteArray = Convert.FromBase64String(encryptedString);
            SymmetricAlgorithm provider = new TripleDESCryptoServiceProvider();
            byte[] IV = new byte[provider.BlockSize / 8];
            HashAlgorithm hasher = HashAlgorithm.Create("md5");
            byte[] key = hasher.ComputeHash(Encoding.Unicode.GetBytes(KEY));
            ICryptoTransform transform = provider.CreateDecryptor(key, IV);
            byte[] decryptedByteArray = transform.TransformFinalBlock(encryptedByteArray, 0, encryptedByteArray.Length);
            return Encoding.Unicode.GetString(decryptedByteArray);
        }
    }
}
