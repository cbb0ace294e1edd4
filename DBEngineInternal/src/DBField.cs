/*
 * Exposes one result column to COM clients: its metadata and its value in the current record. Each
 * instance wraps one row of the reader's schema table. The metadata properties read that row by
 * schema column name. The value getters use its ColumnOrdinal to pick the column in the owner's
 * loaded DataTable. The record comes from the owner's fRecNo, clamped into the row range, so
 * reading a value never moves the cursor.
 */
using System;
using System.Runtime.InteropServices;
using System.Data;

namespace DBEngineInternal
{
    [Guid("CB15F053-8F94-4EF9-8C5D-8032C1BD37D2")]
    [ProgId("GalvavanDBEngine.DBField")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DBField : IDBField
    {
        /// <summary>
        /// One row of the schema table describing this column, not a data row.
        /// </summary>
        private DataRow fRow;
        /// <summary>
        /// Supplies the cursor position and the loaded rows, both read directly through its public
        /// fields.
        /// </summary>
        private DBFields fOwner;

        public DBField(DBFields AOwner, DataRow ARow)
        {
            fRow = ARow;
            fOwner = AOwner;
        }

        public string ColumnName
        {
            get { return fRow["ColumnName"].ToString(); }
        }

        public int ColumnOrdinal
        {
            // Convert.ToInt32 and Convert.ToBoolean throw on a DBNull schema value, so these
            // getters work only for schema columns the provider fills.
            get { return Convert.ToInt32(fRow["ColumnOrdinal"]); }
        }

        public int ColumnSize
        {
            get { return Convert.ToInt32(fRow["ColumnSize"]); }
        }
        public int NumericPrecision
        {
            get { return Convert.ToInt32(fRow["NumericPrecision"]); }
        }
        public int NumericScale
        {
            get { return Convert.ToInt32(fRow["NumericScale"]); }
        }
        public bool IsUnique
        {
            get { return Convert.ToBoolean(fRow["IsUnique"]); }
        }
        public bool IsKey
        {
            get { return Convert.ToBoolean(fRow["IsKey"]); }
        }

        public string BaseColumnName
        {
            get { return fRow["BaseColumnName"].ToString(); }
        }

        public string BaseTableName
        {
            get { return fRow["BaseTableName"].ToString(); }
        }

        public string DataType
        {
            // The schema's DataType holds a System.Type, so this yields its full name, such as
            // "System.Int32".
            get { return fRow["DataType"].ToString(); }
        }

        public bool AllowDBNull
        {
            get { return Convert.ToBoolean(fRow["AllowDBNull"]); }
        }

        public string ProviderType
        {
            get { return fRow["ProviderType"].ToString(); }
        }

        public bool IsAutoIncrement
        {
            get { return Convert.ToBoolean(fRow["IsAutoIncrement"]); }
        }

        public bool IsRowVersion
        {
            get { return Convert.ToBoolean(fRow["IsRowVersion"]); }
        }

        public bool IsLong
        {
            get
            {
                return Convert.ToBoolean(fRow["IsLong"]);
            }
        }

        public bool IsReadOnly
        {
            get { return Convert.ToBoolean(fRow["IsReadOnly"]); }
        }


        public object Value
        {
            get
            {
                // The schema ordinal serves as the column index in fDataTable, which relies on
                // DataTable.Load creating columns in the reader's order.
                int ordinal = Convert.ToInt32(fRow["ColumnOrdinal"]);
                int curRecNo = 0;
                // Clamping trace with 5 rows: fRecNo 5 (EOF) reads row 4, and fRecNo -1 (BOF)
                // reads row 0. With no rows, curRecNo becomes -1 and the row indexer throws.
                if ((fOwner.fRecNo >= 0) && (fOwner.fRecNo < fOwner.RecordCount()))
                {
                    curRecNo = fOwner.fRecNo;
                }
                else
                {
                    if (fOwner.fRecNo < 0)
                    {
                        curRecNo = 0;
                    }
                    if (fOwner.fRecNo >= fOwner.RecordCount())
                    {
                        curRecNo = fOwner.RecordCount() - 1;
                    }
                }
                // Field<object> turns a DBNull into null, so a null result stands for a database
                // NULL.
                return fOwner.fDataTable.Rows[curRecNo].Field<object>(ordinal);

            }
        }

        public string AsString
        {
            get
            {
                // Any failure yields "". This includes an empty result and a NULL value, whose
                // null makes ToString throw.
                try
                {
                    int ordinal = Convert.ToInt32(fRow["ColumnOrdinal"]);
                    int curRecNo = 0;
                    if ((fOwner.fRecNo >= 0) && (fOwner.fRecNo < fOwner.RecordCount()))
                    {
                        curRecNo = fOwner.fRecNo;
                    }
                    else
                    {
                        if (fOwner.fRecNo < 0)
                        {
                            curRecNo = 0;
                        }
                        if (fOwner.fRecNo >= fOwner.RecordCount())
                        {
                            curRecNo = fOwner.RecordCount() - 1;
                        }
                    }

                    return fOwner.fDataTable.Rows[curRecNo].Field<object>(ordinal).ToString();

                }
                catch
                {
                    return "";
                }
            }
        }

        public int AsInteger
        {
            get
            {
                try
                {
                    int ordinal = Convert.ToInt32(fRow["ColumnOrdinal"]);

                    int curRecNo = 0;
                    if ((fOwner.fRecNo >= 0) && (fOwner.fRecNo < fOwner.RecordCount()))
                    {
                        curRecNo = fOwner.fRecNo;
                    }
                    else
                    {
                        if (fOwner.fRecNo < 0)
                        {
                            curRecNo = 0;
                        }
                        if (fOwner.fRecNo >= fOwner.RecordCount())
                        {
                            curRecNo = fOwner.RecordCount() - 1;
                        }
                    }

                    // Field<int> needs the stored value to be exactly an int. A NULL, a value of
                    // another numeric type, or an empty result ends in the catch and gives 0.
                    return fOwner.fDataTable.Rows[curRecNo].Field<int>(ordinal);

                }
                catch
                {
                    return 0;
                }
            }
        }


        
    }
}
