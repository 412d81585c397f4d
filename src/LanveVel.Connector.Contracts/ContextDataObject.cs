using System;
using System.Collections.Generic;
using System.IO;

namespace LanveVel.Connector.Contracts
{
    [Serializable]
    public class ContextDataObject
    {
        public string Tenant { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Version { get; set; }

        public string Company { get; set; }

        public string AuthorizationCode { get; set; }

        public string Endpoint { get; set; }

        public string ApiUsername { get; set; }

        public string ApiPassword { get; set; }

        public string ServerEndpoint { get; set; }

        public IDictionary<string, object> Parameters { get; set; }

        /// <summary>
        /// Decrypt the authorization code.
        /// </summary>
        public string GetDecryptedAuthorizationCode()
        {
            // The key and IV used to encrypt the authorization code.
            string key = "REPLACE_WITH_32_BYTE_AES_KEY____";
            string iv = "REPLACE_16B_IV__";

            // ASCII gives one byte per character, so the key string needs exactly 32 characters
            // for 256 bits and the IV string 16 for the 128-bit block.
            byte[] bytesKey = System.Text.Encoding.ASCII.GetBytes(key);
            byte[] bytesIV = System.Text.Encoding.ASCII.GetBytes(iv);

            using (var rijndaelManaged = new System.Security.Cryptography.RijndaelManaged()
                {
                    Key = bytesKey,
                    IV = bytesIV,
                    Mode = System.Security.Cryptography.CipherMode.CBC
                })
            {
                // Block size : Gets or sets the block size, in bits, of the cryptographic operation.
                rijndaelManaged.BlockSize = 128;

                // KeySize : Gets or sets the size, in bits, of the secret key. 
                rijndaelManaged.KeySize = 256;

                /*
                   Creates a symmetric Rijndael decryptor object with the specified Key and initialization vector (IV).
                   Creates a memory stream.
                   Creates a cryptographic stream decryptor.
                   Reads the decrypted bytes from the crypto stream.
                 */
                using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(AuthorizationCode)))
                {
                    // AuthorizationCode must be Base64 text: null throws ArgumentNullException and
                    // malformed text throws FormatException here, while a wrong key shows up as a
                    // CryptographicException while reading.
                    var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, rijndaelManaged.CreateDecryptor(bytesKey, bytesIV), System.Security.Cryptography.CryptoStreamMode.Read);
                    var streamReader = new StreamReader(cryptoStream);
                    // StreamReader decodes the plaintext as UTF-8 unless a byte order mark says
                    // otherwise.
                    return streamReader.ReadToEnd();
                }
            }
        }
    }
}
