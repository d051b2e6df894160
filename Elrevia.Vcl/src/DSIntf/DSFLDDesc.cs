/*
 * Describes one field as a byte-packed record in declaration order: a name marshaled inline into
 * 32 characters, then integer type, size and offset values, 16-bit field IDs, a calculated flag
 * and attribute counts.
 */
namespace Elrevia.Vcl.DSIntf;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct DSFLDDesc
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string szName;

    public int iFldType;

    public int iFldSubType;

    public int iUnits1;

    public int iUnits2;

    public int iFldLen;

    public int iFldOffsInRec;

    public int iNullOffsInRec;

    public ushort iFieldID;

    public ushort iFieldIDParent;

    public LongBool bCalculated;

    public int iFldAttr;

    public int iOptParameters;

    static DSFLDDesc() => RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
}
