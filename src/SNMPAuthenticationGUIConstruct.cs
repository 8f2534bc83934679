/*
 * Plain holder of SNMP user, password, encryption type and passphrase strings, with no change
 * notification; the class has no access modifier, so it is internal to its assembly.
 */
namespace BelveNex.SMC.GUI
{
    class SNMPAuthenticationGUIConstruct
    {
        /// <summary>
        /// Fills display placeholders for the user and encryption type and leaves both secrets
        /// empty.
        /// </summary>
        public SNMPAuthenticationGUIConstruct()
        {
            User = "Enter Username";
            Password = string.Empty;
            EncryptionType = "No Encryption";
            PassPhrase = string.Empty;
        }

        public SNMPAuthenticationGUIConstruct(string user, string password, string encryptionType, string passphrase)
        {
            User = user;
            Password = password;
            EncryptionType = encryptionType;
            PassPhrase = passphrase;
        }

        public string User { get; set; }
        public string Password { get; set; }
        public string EncryptionType { get; set; }
        public string PassPhrase { get; set; }
    }
}
