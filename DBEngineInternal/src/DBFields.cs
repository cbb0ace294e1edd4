/*
 * Holds a whole query result in memory with a cursor over it. The constructor reads the reader's
 * schema, loads every row into fDataTable, and adds one DBField per schema row in schema order.
 * fRecNo is the cursor: the Read methods and GotoAbsolute move it, and EOF and BOF test it. Each
 * DBField reads both public fields directly to pick its value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Data;
using System.Data.Common;
using System.Collections;

namespace DBEngineInternal
{
    [ProgId("GalvavanDBEngine.DBFields")]
    [Guid("2AA91643-71BD-4172-8187-6C3CD64C96CC")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DBFields : CollectionBase, IDBFields
    {
        /// <summary>
        /// Ranges from -1 (BOF) to RecordCount (EOF); only the values in between name a row.
        /// </summary>
        public int fRecNo;
        public DataTable fDataTable;

        public DBFields(DbDataReader AResultSet)
        {
            fDataTable = new DataTable();

            // The schema is taken before Load, which reads through the reader's rows.
            DataTable schemaTable = AResultSet.GetSchemaTable();
            fDataTable.Load(AResultSet);


            foreach(DataRow schemarow in schemaTable.Rows)
            {
                List.Add(new DBField(this, schemarow));
            }

            fRecNo = 0;
        }

        ~DBFields()
        {
            List.Clear();
        }

        public DBField this[int index]
        {
            get
            {
                return (DBField)List[index];
            }
        }

        public DBField this[string FieldName]
        {
            get
            {
                // Names match regardless of case and the first match wins; an unknown name gives
                // null rather than an exception.
                foreach (DBField dbf in List)
                {
                    if (dbf.ColumnName.ToUpper() == FieldName.ToUpper())
                    {
                        return dbf;
                    }
                }

                return null;
            }
        }

        public int FieldCount
        {
            get { return List.Count; }
        }

        /// <summary>
        /// Uses the same case-insensitive test as the name indexer and returns the column's
        /// ordinal, or -1 when no name matches.
        /// </summary>
        public int DBFieldExists(string AFieldName)
        {
            foreach (DBField dbf in List)
            {
                if (dbf.ColumnName.ToUpper() == AFieldName.ToUpper())
                {
                    return dbf.ColumnOrdinal;
                }
            }

            return -1;
        }


        public int RecordCount()
        {
            return fDataTable.Rows.Count;
        }

        public int RecNo()
        {
            return fRecNo;
        }

        public void ReadFirst()
        {
            fRecNo = 0;
        }

        public void ReadLast()
        {
            // With no rows this sets -1, which makes BOF true.
            fRecNo = RecordCount() - 1;
        }

        public void ReadNext()
        {
            // Stops at RecordCount. With 3 rows, ReadNext from 2 gives 3 and EOF turns true;
            // further calls leave the cursor at 3.
            if (fRecNo < RecordCount())
            {
                fRecNo++;
            }
        }

        public void ReadPrior()
        {
            // Stops at -1 the same way, so once BOF is reached it stays true.
            if (fRecNo >= 0)
            {
                fRecNo--;
            }
        }

        public bool EOF()
        {
            // Right after an empty result loads, fRecNo is 0, so EOF is true and BOF is false.
            return (fRecNo >= RecordCount());
        }

        public bool BOF()
        {
            return (fRecNo < 0);
        }

        public bool GotoAbsolute(int APosition)
        {
            // An out-of-range position leaves the cursor where it was and returns false.
            if ( (APosition >= 0 ) && (APosition < RecordCount()) )
            {
                fRecNo = APosition;

                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
