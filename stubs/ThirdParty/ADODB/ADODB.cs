// Stand-in for the ADODB interop assembly (Microsoft ActiveX Data Objects). The console only
// uses an ADO connection to carry an OLE DB connection string to and from the data link dialog
// (MSDASC); it never opens one, so the connection here holds its string and nothing more.
using System.Runtime.InteropServices;

namespace ADODB
{
    /// <summary>
    /// An ADO connection, as the data link dialog hands it back.
    /// </summary>
    public interface _Connection
    {
        string ConnectionString { get; set; }
    }

    /// <summary>
    /// The creatable connection: <c>new Connection()</c> makes a <see cref="ConnectionClass"/>.
    /// </summary>
    [ComImport]
    [Guid("6F1B3C52-2A4E-4D8B-9C1E-5B7A0D3E4F21")]
    [CoClass(typeof(ConnectionClass))]
    public interface Connection : _Connection
    {
    }

    public class ConnectionClass : Connection
    {
        public string ConnectionString { get; set; } = string.Empty;
    }
}
