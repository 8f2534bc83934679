/*
 * Checks that ConnectionStringHelper splits connection strings into server, database, user and
 * password. It covers strings built by StringManager and hand-written strings that use different
 * key spellings and letter case.
 */
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using Xunit;

namespace BelveNex.SMC.Tests
{
    public class ConnectionStringHelperTests
    {
        /// <summary>
        /// Each case builds a string with the same inputs and reads it back. For SQLCe the database
        /// is expected to come back null even though "Automation" is passed in.
        /// </summary>
        [Theory]
        [InlineData(DataStoreType.MSSQL, "Automation")]
        [InlineData(DataStoreType.OracleODBC, "Automation")]
        [InlineData(DataStoreType.SQLCe, null)]
        public void FormedStringReadsBack(DataStoreType type, string database)
        {
            // The store type goes in as its enum's integer value.
            string formed = StringManager.GetFormedConnectionString((int)type, "db01", "Automation", "sa", "secret");

            ConnectionStringInfo info = ConnectionStringHelper.GetConnectionDetails(formed);

            Assert.Equal("db01", info.Server);
            Assert.Equal(database, info.Database);
            Assert.Equal("sa", info.Username);
            Assert.Equal("secret", info.Password);
        }

        [Fact]
        public void SqlServerStringIsTakenApart()
        {
            ConnectionStringInfo info = ConnectionStringHelper.GetConnectionDetails(
                "Provider=SQLOLEDB.1;Data Source = db01 ;Initial Catalog=Automation;User ID=sa;Password=secret");

            Assert.Equal("db01", info.Server);
            Assert.Equal("Automation", info.Database);
            Assert.Equal("sa", info.Username);
            Assert.Equal("secret", info.Password);
        }

        [Fact]
        public void OdbcSpellingsAreTakenApart()
        {
            ConnectionStringInfo info = ConnectionStringHelper.GetConnectionDetails(
                "Driver={MySQL ODBC 8.0 Driver};Server=mysql01;Database=bpa;Uid=root;Pwd=pw");

            Assert.Equal("mysql01", info.Server);
            Assert.Equal("bpa", info.Database);
            Assert.Equal("root", info.Username);
            Assert.Equal("pw", info.Password);
        }

        [Fact]
        public void UpperCaseOracleKeysAreTakenApart()
        {
            // The keys here are all in capitals and there is no database key. Only the server,
            // user and password are checked.
            ConnectionStringInfo info = ConnectionStringHelper.GetConnectionDetails("DATA SOURCE=orcl;USER ID=scott;PASSWORD=tiger");

            Assert.Equal("orcl", info.Server);
            Assert.Equal("scott", info.Username);
            Assert.Equal("tiger", info.Password);
        }

        [Fact]
        public void LocalDatabaseFileIsNotAServer()
        {
            // When the data source is a file path, both the server and the database come back
            // null.
            ConnectionStringInfo info = ConnectionStringHelper.GetConnectionDetails(
                @"Provider=Microsoft.SQLSERVER.CE.OLEDB.4.0;Data Source=C:\Data\BPA Local Database.vdb3");

            Assert.Null(info.Server);
            Assert.Null(info.Database);
        }
    }
}
