/*
 * Dual COM interface for one query: set SQL, call Open, then navigate and read Fields until Close.
 */
using System;
using System.Runtime.InteropServices;

namespace DBEngineInternal
{
    [Guid("1A0546A5-6A88-4F58-97B8-A1FE8E1DB6E6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDBTable
    {
        //properties
        string SQL { get; set; }
        DBFields Fields { get; }
        
        //methods
        bool Open();
        void Close();

        void First();
        void Last();
        void Next();
        void Prior();

        /// <summary>
        /// Returns false and leaves the position unchanged when the position is out of range.
        /// </summary>
        bool GotoAbsolute(int APosition);
        
        bool EOF();
        bool BOF();

        int RecordCount();
        int RecNo();
    }
}
