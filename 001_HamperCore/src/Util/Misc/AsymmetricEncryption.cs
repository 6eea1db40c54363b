using System;
using System.Security.Cryptography;
using System.Text;

namespace Hamper.Core.Util.Misc
{
    /// <summary>
    /// RSA encryption with a public key in the .NET RSAKeyValue XML form (PKCS#1 v1.5 padding). Only the
    /// server holds the private key, so nothing here decrypts.
    /// </summary>
    public static class AsymmetricEncryption
    {
        #region public methods
        /// <summary>
        /// Encrypts the UTF-8 bytes of the text with the 1024-bit public key and returns Base64.
        /// </summary>
        public static string EncryptText(string text, string publicKeyXml)
        {
            return Encrypt(text, publicKeyXml);
        }

        /// <summary>
        /// The same with the 2048-bit key, which takes longer texts such as access tokens.
        /// </summary>
        public static string EncryptText_2048(string text, string publicKeyXml)
        {
            return Encrypt(text, publicKeyXml);
        }
        #endregion

        #region private methods
        private static string Encrypt(string text, string publicKeyXml)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.FromXmlString(publicKeyXml);
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), RSAEncryptionPadding.Pkcs1));
            }
        }
        #endregion
    }
}
