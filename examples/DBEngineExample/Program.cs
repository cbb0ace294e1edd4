/*
 * Connects a DBEngine to the database named on the command line and runs one query. It prints the
 * result as tab-separated text: a row of column names, then one row per record. A null table means
 * the query failed. The engine is disconnected in both cases.
 */
using System;
using DBEngineInternal;

namespace DBEngineExample
{
    /// <summary>
    /// Does a COM client's part: DBEngineExample FOLDER DATABASE "SQL" [PASSWORD]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            DBEngine engine = new DBEngine();
            engine.DatabasePath = args[0];
            engine.DatabaseName = args[1];
            // The password is the optional fourth argument, so it is set only when there are four
            // or more arguments.
            if (args.Length > 3)
                engine.DatabasePassword = args[3];

            engine.Connect();

            DBTable table = engine.OpenQuery(args[2]);
            if (table == null)
            {
                Console.WriteLine("The query failed.");
            }
            else
            {
                string line = "";
                for (int i = 0; i < table.Fields.FieldCount; i++)
                    line += (i > 0 ? "\t" : "") + table.Fields[i].ColumnName;
                Console.WriteLine(line);

                // First positions the table on the first record. Each pass reads the fields at the
                // current row, and Next advances until EOF.
                for (table.First(); !table.EOF(); table.Next())
                {
                    line = "";
                    for (int i = 0; i < table.Fields.FieldCount; i++)
                        line += (i > 0 ? "\t" : "") + table.Fields[i].AsString;
                    Console.WriteLine(line);
                }
                table.Close();
            }

            engine.Disconnect();
        }
    }
}
