/*
 * Holds two RSA public keys as constant XML strings in the RSAKeyValue layout, a base64 Modulus
 * and Exponent, which is the form .NET's RSA.FromXmlString reads. The publicKey and publicKey_2048
 * properties return those constants as they are; nothing here builds or checks a key.
 */
namespace Hamper.Core.Util.Config
{
    public class SecurityConfig
    {
        #region private fields
        private const int keySize = 1024; // default key size    
        private const string _publicKey = "<RSAKeyValue><Modulus>q3u77JJ4S/InHIvc9jfrSrtsFd7kWvTHUOHzSHHR69cPLEi/pGr/Dsxc7wtp5CtOr1/NQpiKCQuW7/LrhZhtY9JDEHQrggpXdIphIIh0bi1vt/EzorjLSO4C49ksvTrOu8llPSpwZJXXbXeB4SHn2ZqNeTVWNQ35SK7OmACp9zU=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        /// <summary>
        /// The 2048-bit public key, in the same form.
        /// </summary>
        private const string _publicKey_2048 = "<RSAKeyValue><Modulus>j9ww3CdovfI5W4xZOa9s6FIfo3VK665mVGH5NjNqVtIciXr2SyRcx7dY40etbD5AbIBymg27TFrE8jeo99vs1+7HZdu69kX5Fko6iVpQf4wx6Z/b7m6sIyYm61Q6LFjICbWoLdXmynggefA9Cw5ilfIDgbxwefIHwmsnVNywOSp6fBRA8R+8yD/Sabzzjq9Sa3Mis8VRTFVm6FgBUvtfSx1HGbTjLyjyIDih76iDO6MCOxQRiBihHwWhMiNFVG3uV44eJom3rEJPcKAmSa/wLaEIEDg3VghUmEIRUEsTRcnVAWCvA1DZbZRUONOghDXJlst+J1PHlnxoxG4RjEBInw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private const bool USE_SECURITY = false;
        #endregion

        #region public methods
        public static string publicKey
        {
            get
            {
                return _publicKey;
            }
        }
        /// <summary>
        /// Both properties return text in the same XML layout, so the key in use depends only on
        /// which property is read.
        /// </summary>
        public static string publicKey_2048
        {
            get
            {
                return _publicKey_2048;
            }
        }
        #endregion
    }
}
