/*
 * Holds the settings for reaching a CyberArk vault and converts them to and from JSON with the
 * default System.Text.Json options, so property names are written as declared and enums as
 * numbers.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

namespace BelveNex.Constructs.v11.Constructs.CredentialsConnections
{
    /// <summary>
    /// Settings of a connection to a CyberArk vault.
    /// </summary>
    public class CyberArkConnectionConstruct
    {
        public string EndPoint { get; set; }
        public string Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string APPID { get; set; }
        public string RestService { get; set; }
        public string SafeName { get; set; }
        public string FolderPath { get; set; }
        public bool UseCertificate { get; set; }
        /// <summary>
        /// With no enum converter supplied, the three certificate enums are written as their
        /// numeric values; for example, StoreLocation.LocalMachine becomes 2.
        /// </summary>
        public StoreLocation CertStoreLocation { get; set; }
        public StoreName CertStoreName { get; set; }
        public X509FindType CertSearchType { get; set; }
        public string CertSearchValue { get; set; }
        public string TimeOut { get; set; }

        /// <summary>
        /// The string form of the settings (JSON), which DeserializeObject reads back.
        /// </summary>
        public static string SerializeObject(CyberArkConnectionConstruct construct)
        {
            return JsonSerializer.Serialize(construct);
        }

        public static CyberArkConnectionConstruct DeserializeObject(string text)
        {
            // Under default options, property names match case-sensitively, so the text must use
            // the exact names SerializeObject writes; the JSON text null yields a null construct.
            return JsonSerializer.Deserialize<CyberArkConnectionConstruct>(text);
        }
    }
}
