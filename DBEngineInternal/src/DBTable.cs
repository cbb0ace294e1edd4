/*
 * Runs one SQL command on the engine's connection and offers record navigation over the result.
 * SQL must be set before Open. Open executes the command, copies the whole result into a DBFields,
 * and moves to the first record. Navigation, EOF, BOF and the counts all delegate to that
 * DBFields, so they need a successful Open first. Close releases the reader and the command.
 */
using System.Data.OleDb;
using System.Data.Common;

using System.Runtime.InteropServices;


namespace DBEngineInternal
{
    [Guid("D58F5DE7-4559-43D4-918F-4C2D2311B20C")]
    [ProgId("GalvavanDBEngine.DBTable")]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class DBTable : IDBTable
    {
        /// <summary>
        /// Belongs to the engine; this class creates commands on it but does not close it.
        /// </summary>
        private DbConnection fConn;
        private DbCommand fCommand;
        private DbDataReader fResultSet;
        private string fSQL;
        private DBFields fFields;

        public DBTable(DbConnection AConnection)
        {
            fConn = AConnection;
            fFields = null;
        }

        public void Dispose()
        {
        }

        public bool Open()
        {
            fCommand = fConn.CreateCommand();
            fCommand.CommandText = fSQL;
            // In ADO.NET a timeout of 0 means the command waits without limit.
            fCommand.CommandTimeout = 0;

            try
            {
                // Any exception from execution or loading goes to the catch, where Close releases
                // the partly built state and false is returned.
                fResultSet = fCommand.ExecuteReader();

                fFields = new DBFields( fResultSet );

                First();
            }
            catch
            {
                Close();
                return false;
            }

            return true;
        }

        public void Close()
        {
            // Fields are dropped only when they hold rows; an empty result keeps its DBFields.
            if ((fFields != null) && (fFields.RecordCount() > 0))
            {
                fFields.Clear();
                fFields = null;
            }

            if (fResultSet != null)
            {
                fResultSet.Close();
                fResultSet.Dispose();
                fResultSet = null;
            }

            if (fCommand != null)
            {
                fCommand.Dispose();
                fCommand = null;
            }
        }

        public void First()
        {
            fFields.ReadFirst();
        }

        public void Last()
        {
            fFields.ReadLast();
        }

        public void Next()
        {
            fFields.ReadNext();
        }

        public void Prior()
        {
            fFields.ReadPrior();
        }

        public bool GotoAbsolute(int APosition)
        {
            return fFields.GotoAbsolute(APosition);
        }

        public bool EOF()
        {
            return fFields.EOF();
        }

        public bool BOF()
        {
            return fFields.BOF();
        }

        /// <summary>
        /// Only stored here; it takes effect on the next Open.
        /// </summary>
        public string SQL
        {
            get { return fSQL; }
            set { fSQL = value; }
        }

        public DBFields Fields
        {
            get { return fFields; }
        }

        public int RecordCount()
        {
            return fFields.RecordCount();
        }

        public int RecNo()
        {
            return fFields.RecNo();
        }
    }
}
