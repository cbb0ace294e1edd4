/*
 * Dual COM interface for the engine, plus the DBType enum naming its three providers.
 */
using System;
using System.Runtime.InteropServices;

namespace DBEngineInternal
{
    /// <summary>
    /// COM clients see the values 0, 1 and 2 in declaration order, so reordering the members
    /// changes what those numbers mean.
    /// </summary>
    [ComVisible(true)]
    public enum DBType
    {
        MSSQL,
        SDF,
        SQLite
    };

    [Guid("91ABE91C-3450-4B55-AAA8-81DC7AF0EBA3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDBEngine
    {
        bool Connected { get; }

        string DatabasePath { get; set; }
        string DatabaseName { get; set; }
        string DatabasePassword { get; set; }

        bool Connect();
        void Disconnect();

        DBTable OpenQuery(string ASQLCommand);
    }
}
