/*
 * Dual COM interface for one result column: read-only schema metadata plus the current record's
 * value, raw or converted.
 */
using System;
using System.Runtime.InteropServices;

namespace DBEngineInternal
{
    [Guid("9DF2AAC0-FC13-48FC-9532-A52031335DE3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDBField
    {
        string ColumnName { get; }
        int ColumnOrdinal { get; }
        int ColumnSize { get; }
        int NumericPrecision { get; }
        int NumericScale { get; }
        bool IsUnique { get; }
        bool IsKey { get; }
        string BaseColumnName { get; }
        string BaseTableName { get; }
        string DataType { get; }
        bool AllowDBNull { get; }
        string ProviderType { get; }
        bool IsAutoIncrement { get; }
        bool IsRowVersion { get; }
        bool IsLong { get; }
        bool IsReadOnly { get; }

        /// <summary>
        /// In DBField these two return "" and 0 on any failure, while Value lets errors through.
        /// </summary>
        string AsString { get; }
        int AsInteger { get; }

        object Value { get; }

    }
}
