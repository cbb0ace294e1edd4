/*
 * Dual COM interface for a loaded result: column lookup by position or by name, and cursor
 * movement over its records.
 */
using System;
using System.Runtime.InteropServices;

namespace DBEngineInternal
{
    [Guid("36B7D2F9-B2A0-4B60-BEAD-445E7EA174A8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDBFields
    {
        DBField this[int index]
        {
            get;
        }

        DBField this[string FieldName]
        {
            get;
        }

        int FieldCount { get; }

        int DBFieldExists(string AFieldName);

        int RecordCount();

        int RecNo();

        void ReadFirst();
        void ReadLast();
        void ReadNext();
        void ReadPrior();

        /// <summary>
        /// EOF means the cursor is past the last record; BOF means it is before the first.
        /// </summary>
        bool EOF();
        bool BOF();

        bool GotoAbsolute(int APosition);
    }
}
