using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using BelveNex.Constructs.v11;

namespace BelveNex.Utilities.v11
{
    public static class StringManager
    {
        #region Root node captions

        public const string REPOSITORY_ROOTNODE_CAPTION = "Repository";
        public const string WORKFLOW_ROOTNODE_CAPTION = "Workflows";
        public const string TASK_ROOTNODE_CAPTION = "Tasks";
        public const string PROCESS_ROOTNODE_CAPTION = "Processes";
        public const string TRIGGER_ROOTNODE_CAPTION = "Conditions";

        #endregion

        #region Connection strings

        /// <summary>
        /// Forms the connection string of a data store from its parts, with the keys that the
        /// console reads back for that type: "Data Source/Initial Catalog/User ID/Password" for
        /// SQL Server and OLE DB, "Server/Database/Uid/Pwd" for Oracle over ODBC,
        /// "DATA SOURCE/USER ID/PASSWORD" for SQL Server Compact (no database) and "Data Source"
        /// for the embedded database file. The XML store has no connection string.
        /// </summary>
        public static string GetFormedConnectionString(int dataStoreType, string server, string database, string user, string password)
        {
            switch ((DataStoreType)dataStoreType)
            {
                case DataStoreType.MSSQL:
                case DataStoreType.ODBC:
                    return string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3}", server, database, user, password);

                case DataStoreType.OracleODBC:
                    return string.Format("Driver={{Microsoft ODBC for Oracle}};Server={0};Database={1};Uid={2};Pwd={3}", server, database, user, password);

                case DataStoreType.SQLCe:
                    return string.Format("DATA SOURCE={0};USER ID={1};PASSWORD={2}", server, user, password);

                case DataStoreType.VistaDB:
                    return string.Format("Data Source={0}", server);

                default:
                    return string.Empty;
            }
        }

        #endregion

        #region Names

        /// <summary>
        /// A variable name starts with a letter or an underscore and goes on with letters, digits
        /// and underscores. With allowDots, dot-separated parts (dataset.field) are accepted, each
        /// following the same rule.
        /// </summary>
        public static bool IsValidVariableName(string name, bool allowDots)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            string[] parts = allowDots ? name.Split('.') : new string[] { name };
            foreach (string part in parts)
            {
                if (part.Length == 0 || !(char.IsLetter(part[0]) || part[0] == '_'))
                {
                    return false;
                }

                foreach (char c in part)
                {
                    if (!(char.IsLetterOrDigit(c) || c == '_'))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        #region Dates and times

        private const string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss";
        private const string TimeFormat = "HH:mm:ss";

        /// <summary>
        /// Writes a date and time in a culture-independent form that ConvertStringToDateTime
        /// reads back.
        /// </summary>
        public static string ConvertDateTimeToString(DateTime dateTime)
        {
            return dateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime ConvertStringToDateTime(string text)
        {
            return DateTime.ParseExact(text, DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the time of day as hours, minutes and seconds (24-hour clock), which
        /// TimeSpan.Parse reads back.
        /// </summary>
        public static string ConvertTimeToString(DateTime time)
        {
            return time.ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Encryption

        /// <summary>
        /// Marks a string encrypted with the most advanced scheme (AES-256). The Base64 of the
        /// random IV followed by the cipher text comes after it.
        /// </summary>
        private const string EncryptionMarker = "!ENCRYPTED!";

        /// <summary>
        /// The AES key, derived once from the product's passphrase.
        /// </summary>
        private static readonly byte[] Key = Rfc2898DeriveBytes.Pbkdf2("BelveNex data protection key", Encoding.UTF8.GetBytes("BelveNex.Utilities.v11"), 10000, HashAlgorithmName.SHA256, 32);

        public static bool IsStringEncryptedWithMostAdvanced(string text)
        {
            return text != null && text.StartsWith(EncryptionMarker, StringComparison.Ordinal);
        }

        /// <summary>
        /// Encrypts the text with AES-256 and marks it. Null stays null.
        /// </summary>
        public static string EncryptWithMostAdvanced(string text)
        {
            if (text == null)
            {
                return null;
            }

            using (Aes aes = CreateAes())
            {
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = aes.EncryptCbc(plain, aes.IV);

                byte[] data = new byte[aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, data, 0, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, data, aes.IV.Length, cipher.Length);

                return EncryptionMarker + Convert.ToBase64String(data);
            }
        }

        /// <summary>
        /// Decrypts a string that EncryptWithMostAdvanced produced. A string without the marker
        /// is not encrypted and is returned as it is.
        /// </summary>
        public static string DecryptWithMostAdvanced(string text)
        {
            if (!IsStringEncryptedWithMostAdvanced(text))
            {
                return text;
            }

            byte[] data = Convert.FromBase64String(text.Substring(EncryptionMarker.Length));

            using (Aes aes = CreateAes())
            {
                int ivLength = aes.BlockSize / 8;
                if (data.Length < ivLength)
                {
                    throw new CryptographicException("The encrypted string is too short.");
                }

                byte[] iv = new byte[ivLength];
                Buffer.BlockCopy(data, 0, iv, 0, ivLength);
                byte[] cipher = new byte[data.Length - ivLength];
                Buffer.BlockCopy(data, ivLength, cipher, 0, cipher.Length);

                return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv));
            }
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Key = Key;
            return aes;
        }

        #endregion
    }
}
