/*
 * Defines a fixed-layout value record of five integer fields used as a bookmark, and its static
 * constructor forces the `Unit` class constructor to run first.
 */
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Delphi.Helpers;
using Elrevia.Vcl;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Constraints;

namespace Elrevia.Vcl.DSIntf
{
    /// <summary>
    /// Fields stay in declaration order with no padding, so the struct is exactly twenty bytes,
    /// five four-byte ints back to back.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DataSetBookmark
    {
        public int iPos;
        public int iState;
        public int iRecNo;
        public int iSeqNo;
        public int iOrderID;

        static DataSetBookmark()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); // for dependent static methods
        }
    }
} // Elrevia.Vcl.DSIntf
