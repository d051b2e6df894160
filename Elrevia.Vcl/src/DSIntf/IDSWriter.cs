using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.DSIntf {
/// <summary>
/// Builds a data packet sequentially, as the provider writes one: Init_Sequential with the column
/// count, the column descriptors and attributes (a nested dataset's columns follow its column and
/// end with an empty packet attribute), then the rows: a 1-byte record status, then one PutField
/// per column (a nested column is followed by its rows and EndOfNestedRows). Every method returns a
/// status; the method order stays fixed.
/// </summary>
[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("9E8D2FA6-591C-11D0-BF52-0020AF32BD64")]
public interface IDSWriter {
	[PreserveSig] ushort Init_Sequential(uint Flags, ushort iFields);
	[PreserveSig] ushort AddColumnDesc(ref TDSDataPacketFldDesc FldDes);
	[PreserveSig] ushort AddAttribute(TPcktAttrArea Area, IntPtr pszAttr, uint iType, uint iLen, IntPtr pValue);
	[PreserveSig] ushort PutField(TPcktFldStatus eFldStatus, uint iLen, IntPtr pSrc);
	[PreserveSig] ushort EndOfNestedRows();
	[PreserveSig] ushort GetDataPacket(ref IntPtr ppPacket);
	[PreserveSig] ushort Reset();
	[PreserveSig] ushort SetXMLMode(int iMode);
}
}
