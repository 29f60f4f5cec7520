/*
 * Encrypts and decrypts strings with AES, using a key built from a UTF-8 string and a fixed IV
 * shared by both methods, and passes ciphertext as Base64. Files uses Encrypt when saving version
 * files and Decrypt when reading them back, so both methods must keep the same key and IV.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MeldeRen.Utility
{
    public static class Crypto
    {
        static string key = "PLACEHOLDER-KEY-32-CHARACTERS-00";
        internal static string Encrypt(string plainInput)
        {
            byte[] IV = new byte[16];
            byte[] encrypted;
            using (Aes aesAlg = Aes.Create())
            {
                // The UTF-8 bytes of key must be a valid AES key length (16, 24 or 32 bytes),
                // otherwise setting Key throws.
                aesAlg.Key = Encoding.UTF8.GetBytes(key);
                aesAlg.IV = IV;

                ICryptoTransform encrypter = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encrypter, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainInput);
                        }
                        // Read only after the writer's using block ends. Disposing the writer
                        // closes the CryptoStream, which writes the final padded block; reading
                        // earlier would lose it.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return Convert.ToBase64String(encrypted);
        }

        internal static string Decrypt(string cipherText)
        {
            byte[] IV = new byte[16];
            // Text that is not valid Base64 throws FormatException here, before any decryption.
            byte[] buffer = Convert.FromBase64String(cipherText);

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Encoding.UTF8.GetBytes(key);
                aesAlg.IV = IV;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msDecrypted = new MemoryStream(buffer))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypted, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {

                            return srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
        }
    }
}
