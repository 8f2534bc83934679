// Stand-in for the MSDASC interop assembly (OLE DB Service Components). The Windows "Data Link
// Properties" dialog is replaced by DataLinkDialog, a small WPF dialog that builds and edits an
// OLE DB connection string (provider, server, database, user, password).
using System;
using System.Data.Common;
using System.Windows.Interop;
using ADODB;

namespace MSDASC
{
    /// <summary>
    /// Prompts the user for an OLE DB data source.
    /// </summary>
    public interface IDataSourceLocator
    {
        /// <summary>Handle of the window that owns the dialog; 0 for none.</summary>
        int hWnd { get; set; }

        /// <summary>
        /// Asks for a new data source. Returns an ADO connection whose ConnectionString holds it,
        /// or null when the user cancels.
        /// </summary>
        object PromptNew();

        /// <summary>
        /// Edits the connection string of the ADO connection passed in. Returns false when the user
        /// cancels; the connection is then left as it was. Throws ArgumentException when the
        /// string cannot be read.
        /// </summary>
        bool PromptEdit(ref object ppADOConnection);
    }

    public interface DataLinks : IDataSourceLocator
    {
    }

    public class DataLinksClass : DataLinks
    {
        public int hWnd { get; set; }

        public object PromptNew()
        {
            string connectionString = Prompt(new DbConnectionStringBuilder());
            if (connectionString == null)
                return null;

            return new ConnectionClass() { ConnectionString = connectionString };
        }

        public bool PromptEdit(ref object ppADOConnection)
        {
            _Connection connection = ppADOConnection as _Connection;
            if (connection == null)
                throw new ArgumentException("An ADO connection is expected.", "ppADOConnection");

            // Throws ArgumentException for a string that is not a list of key=value pairs.
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connection.ConnectionString ?? string.Empty;

            string connectionString = Prompt(builder);
            if (connectionString == null)
                return false;

            connection.ConnectionString = connectionString;
            return true;
        }

        /// <summary>
        /// Shows the dialog over the hWnd window. Returns the edited string, or null on cancel.
        /// </summary>
        private string Prompt(DbConnectionStringBuilder builder)
        {
            DataLinkDialog dialog = new DataLinkDialog(builder);
            if (hWnd != 0)
                new WindowInteropHelper(dialog).Owner = new IntPtr(hWnd);

            if (dialog.ShowDialog() != true)
                return null;

            return dialog.ConnectionString;
        }
    }
}
