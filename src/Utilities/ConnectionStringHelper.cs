/*
 * Splits a database connection string into server, database, user name and password.
 * GetConnectionDetails walks the semicolon-separated entries and matches each one by its key
 * prefix. It stores the text after the first '=' in a new ConnectionStringInfo, which it returns.
 * Keys it does not recognise are ignored, and properties that no entry matched stay null.
 */
using System;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// Holds the four values parsed from a connection string; any of them is null when the string
    /// had no matching key.
    /// </summary>
    public class ConnectionStringInfo
    {
        public String Server { get; set; }
        public String Database { get; set; }
        public String Username { get; set; }
        public String Password { get; set; }
    }

    public class ConnectionStringHelper
    {
        public static ConnectionStringInfo GetConnectionDetails(String connectionString)
        {
            ConnectionStringInfo connection = new ConnectionStringInfo();

            // Null or empty input skips parsing and returns an instance whose properties are all
            // null.
            if (!String.IsNullOrEmpty(connectionString))
            {
                // Splitting on every ';' cuts short any value that itself contains ';'.
                String[] conArray = connectionString.Split(';');

                for (int i = 0; i < conArray.Length; i++)
                {
                    var currentArrayItem = conArray[i].Trim();

                    // Prefix tests are case-sensitive, so only these exact spellings and the
                    // all-caps variants below match. A later entry for the same property
                    // overwrites an earlier one, e.g. "Server=a;Data Source=b" leaves Server as
                    // "b".
                    if (currentArrayItem.StartsWith("Data Source"))
                    {
                        String data;

                        // Takes everything after the first '=', so "Password=a=b" yields "a=b";
                        // with no '=', IndexOf gives -1 and the whole entry is kept.
                        data = conArray[i].Substring(conArray[i].IndexOf('=') + 1).Trim();
                        // An entry whose value contains this text leaves Server at whatever an
                        // earlier entry set, or null.
                        if (data.Contains("BPA Local Database.vdb3"))
                        {
                            //don't overwrite, this isn't a valid connection
                        }
                        else
                        {
                            connection.Server = data;
                        }
                    }
                    else if (currentArrayItem.StartsWith("Initial Catalog"))
                    {
                        connection.Database = conArray[i].Substring(conArray[i].IndexOf('=') + 1).Trim();
                    }
                    else if (currentArrayItem.StartsWith("User ID"))
                    {
                        connection.Username = conArray[i].Substring(conArray[i].IndexOf('=') + 1).Trim();
                    }
                    else if (currentArrayItem.StartsWith("Password"))
                    {
                        connection.Password = conArray[i].Substring(conArray[i].IndexOf('=') + 1).Trim();
                    }
                    else if (currentArrayItem.StartsWith("Server"))
                    {
                        connection.Server = conArray[i].Substring(conArray[i].IndexOf('=') + 1).Trim();
                    }
                    else if (currentArrayItem.StartsWith("Database"))
                    {
                        connection.Database = conArray[i].Substring(conArray[i].IndexOf('=') + 1).Trim();
                    }
                    else if (currentArrayItem.StartsWith("Uid"))
                    {
                        connection.Username = conArray[i].Substring(conArray[i].IndexOf('=') + 1).Trim();
                    }
                    else if (currentArrayItem.StartsWith("Pwd"))
                    {
                        connection.Password = conArray[i].Substring(conArray[i].IndexOf('=') + 1).Trim();
                    }
                    else if (currentArrayItem.StartsWith("DATA SOURCE"))
                    {
                        connection.Server = conArray[i].Substring(conArray[i].IndexOf('=') + 1).Trim();
                    }
                    else if (currentArrayItem.StartsWith("USER ID"))
                    {
                        connection.Username = conArray[i].Substring(conArray[i].IndexOf('=') + 1).Trim();
                    }
                    else if (currentArrayItem.StartsWith("PASSWORD"))
                    {
                        connection.Password = conArray[i].Substring(conArray[i].IndexOf('=') + 1).Trim();
                    }
                }
            }

            return connection;
        }
    }
}
