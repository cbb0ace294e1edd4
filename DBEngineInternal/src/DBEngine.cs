/*
 * Opens one database connection for COM clients and runs queries on it. Connect first looks for a
 * CONNECTION.CONFIG file under DatabasePath and takes its whole text as the connection string.
 * Without that file, it builds the string from DatabasePath, DatabaseName and DatabasePassword.
 * Either way, the file extension of the data source picks the provider: SQL Server Compact, SQLite
 * or SQL Server. OpenQuery hands the open connection to a new DBTable, so the properties must be
 * set and Connect called before any query.
 */
using System;
using System.Runtime.InteropServices;

using System.Data;
using System.Data.Common;

using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using System.IO;

namespace DBEngineInternal
{
    [Guid("D6D071CE-ADE5-4D9E-B066-2EF597DA4BDB")]
    [ProgId("GalvavanDBEngine.DBEngine")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DBEngine : IDBEngine
    {
        /// <summary>
        /// Read from the config file or built in Connect, and kept between calls.
        /// </summary>
        string ConnectionString = "";
        /// <summary>
        /// Connect sets this anew on each call, so this initial value only holds before the first
        /// Connect.
        /// </summary>
        DBType databaseType = DBType.SDF;

        /// <summary>
        /// The single connection that every DBTable created by OpenQuery shares.
        /// </summary>
        DbConnection fConn = null;

        /// <summary>
        /// Set from the connection state right after Open and cleared by Disconnect.
        /// </summary>
        bool fConnected = false;
        public bool Connected
        {
            get { return fConnected; }
        }

        string fDatabasePath = "";
        public string DatabasePath
        {
            get { return fDatabasePath; }
            set { fDatabasePath = value; }
        }
        string fDatabaseName = "";
        public string DatabaseName
        {
            get { return fDatabaseName; }
            set { fDatabaseName = value; }
        }
        string fDatabasePassword = "";
        public string DatabasePassword
        {
            get { return fDatabasePassword; }
            set { fDatabasePassword = value; }
        }



        private string GetDatasourceFromConnectionString(string ConnectionString)
        {
            // The key is matched in any case and the value ends at the first semicolon or at the
            // end. For example, "Data Source = C:\db\a.sdf; password=x" yields " C:\db\a.sdf" with
            // its leading space. With no match the result is empty, and an empty data source later
            // maps to SQL Server.
            Match match = Regex.Match(ConnectionString, @"Data Source\s*=([^;]+)", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                return match.Groups[1].Value;
            }
            return "";
        }


        private DBType GetDBTypeFromDatasource(string Datasource)
        {
            // Only the text after the last dot counts, without surrounding white space. "sdf" and
            // "sqlite" are matched in any case; any other extension, or a name with no dot, is
            // treated as SQL Server.
            Match match = Regex.Match(Datasource, @"\.([^.]*)$");
            if (match.Success)
            {
                switch(match.Groups[1].Value.Trim().ToLower())
                {
                    case "sdf":
                        return DBType.SDF;
                    case "sqlite":
                        return DBType.SQLite;
                    default:
                        return DBType.MSSQL;
                }
            }

            return DBType.MSSQL;
        }

        public bool Connect()
        {
            // The config file takes precedence: when it exists, DatabaseName and DatabasePassword
            // are not used.
            if (File.Exists(Path.Combine(fDatabasePath, "CONNECTION.CONFIG")))
            {
                StreamReader sr = new StreamReader(Path.Combine(fDatabasePath, "CONNECTION.CONFIG"));
                ConnectionString = sr.ReadToEnd();
                sr.Close();

                databaseType = GetDBTypeFromDatasource(GetDatasourceFromConnectionString(ConnectionString));
            }
            else
            {
                // Example: "orders.sdf" gives SDF and a data source of DatabasePath joined with
                // that name, and "shop.sqlite" gives SQLite. Any other name gives MSSQL, for which
                // this branch builds no connection string.
                databaseType = GetDBTypeFromDatasource(fDatabaseName);
                switch (databaseType)
                {
                    case DBType.SDF:
                        ConnectionString = "Data Source = " + Path.Combine(fDatabasePath, fDatabaseName) + "; password=" + fDatabasePassword + "; max database size=4000";
                        break;
                    case DBType.SQLite:
                        ConnectionString = "Data Source =" + Path.Combine(fDatabasePath, fDatabaseName)+ "; Version = 3;";
                        break;
                }
            }

            // A previous connection is closed before fConn is replaced by a new one.
            if (fConn != null)
                Disconnect();

            switch (databaseType)
            {
                case DBType.MSSQL:
                    fConn = new SqlConnection(ConnectionString);
                    break;
                case DBType.SDF:
                    fConn = new SqlCeConnection(ConnectionString);
                    break;
                case DBType.SQLite:
                    fConn = new SQLiteConnection(ConnectionString);
                    break;
            }

            // If the provider cannot connect, Open throws and the exception reaches the caller, so
            // the method returns true only after Open completes.
            fConn.Open();
            fConnected = fConn.State == ConnectionState.Open;

            return true;
        }


        public void Disconnect()
        {
            fConn.Close();
            fConnected = false;
        }

        /// <summary>
        /// The command runs at once. On failure, DBTable.Open has already released what it created,
        /// and the caller gets null instead of an exception.
        /// </summary>
        public DBTable OpenQuery(string ASQLCommand)
        {
            DBTable pq = new DBTable(fConn);
            pq.SQL = ASQLCommand;

            if (pq.Open())
            {
                return pq;
            }
            else
            {
                return null;
            }
        }
    }
}
