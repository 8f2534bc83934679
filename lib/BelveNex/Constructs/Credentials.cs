using System;

namespace BelveNex.Constructs.v11
{
    /// <summary>
    /// A credential the server keeps. AllowedUsers is a comma-separated list of user and group
    /// IDs.
    /// </summary>
    public class CredentialConstruct : ObjectConstruct
    {
        public string Value { get; set; }
        public string Comment { get; set; }
        public bool Enabled { get; set; }
        public string AllowedUsers { get; set; }
    }

    /// <summary>
    /// A connection to a credential vault. AuthorizationInformation holds the vault's connection
    /// settings in the vault type's own string form (for CyberArk, CyberArkConnectionConstruct's).
    /// </summary>
    public class VaultConnectionConstruct : ObjectConstruct
    {
        public VaultType VaultType { get; set; }
        public string AuthorizationInformation { get; set; }
        public string Comment { get; set; }
        public bool Enabled { get; set; }
        public string AllowedUsers { get; set; }
    }
}
