/*
 * Declares internal holder structs for code-page info and text, a read-write synchronization
 * interface, and enums for date order, float format and replace flags.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Windows;

namespace Elrevia.Vcl.SysUtils
{
    [StructLayout(LayoutKind.Auto)]
    struct CodePageState
    {
        public _cpinfo AnsiCPInfo;
    }
    [StructLayout(LayoutKind.Auto)]
    struct StringHolder
    {
        public string Text;
    }
    public interface IReadWriteSync
    {
        void BeginRead();
        void EndRead();
        /// <summary>
        /// BeginWrite is the only one of the four calls that returns a value.
        /// </summary>
        bool BeginWrite();
        void EndWrite();
    }
    /// <summary>
    /// Declared without an access modifier, so TDateOrder is internal.
    /// </summary>
    enum TDateOrder : byte
    {
        doMDY = 0,
        doDMY = 1,
        doYMD = 2
    }
    public enum TFloatFormat : byte
    {
        ffGeneral = 0,
        ffExponent = 1,
        ffFixed = 2,
        ffNumber = 3,
        ffCurrency = 4
    }
    [Serializable, Flags]
    public enum TReplaceFlags : byte
    {
        rfReplaceAll = 1,
        rfIgnoreCase = 2
    }
}
