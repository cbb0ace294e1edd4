// Stand-in for SQL Server Compact's SqlCeConnection: NuGet serves no SQL Server Compact, and its
// engine runs only on Windows. The file named by the connection string's Data Source is opened as
// a SQLite database, and the work is handed on to that SQLiteConnection. The password and
// "max database size" are not applied: plain SQLite has no encryption.
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : DbConnection
    {
        private readonly SQLiteConnection fConn = new SQLiteConnection();
        private string fConnectionString = "";

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return fConnectionString; }
            set
            {
                fConnectionString = value;
                DbConnectionStringBuilder given = new DbConnectionStringBuilder { ConnectionString = value };
                fConn.ConnectionString = new SQLiteConnectionStringBuilder { DataSource = given["Data Source"].ToString() }.ConnectionString;
            }
        }

        public override string Database
        {
            get { return fConn.Database; }
        }

        public override string DataSource
        {
            get { return fConn.DataSource; }
        }

        public override string ServerVersion
        {
            get { return fConn.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return fConn.State; }
        }

        public override void Open()
        {
            fConn.Open();
        }

        public override void Close()
        {
            fConn.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            fConn.ChangeDatabase(databaseName);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return fConn.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return fConn.CreateCommand();
        }
    }
}
