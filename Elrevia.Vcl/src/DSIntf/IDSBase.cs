/*
 * Declares the engine dataset used on the client side. Create or AppendData fill it, and GetProps
 * and the descriptor calls describe it. Its change log is read with GetDelta and settled with
 * AcceptChanges, Reconcile_MD or RollBack. Nested datasets and clones come back as further IDSBase
 * objects.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.DSIntf {
/// <summary>
/// A dataset held by the in-memory dataset engine (midas.dll): its fields, records, change log,
/// indexes and optional parameters. Every method returns a status (0 or a DBIErrorConsts code).
/// The method order is the interface's vtable order and stays fixed.
/// </summary>
[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("9E8D2FA2-591C-11D0-BF52-0020AF32BD64")]
public interface IDSBase {
	[PreserveSig] ushort Create(uint iFields, IntPtr pFldDes, [MarshalAs(UnmanagedType.LPStr)] string pszName);
	[PreserveSig] ushort AppendData(IntPtr Packet, LongBool bLast);
	[PreserveSig] ushort GetOptParameter(uint iAttr, uint iFldNo, ref IntPtr ppName, ref uint piType, ref uint piLen, ref IntPtr ppValue);
	[PreserveSig] ushort AddOptParameter(uint iFldNo, IntPtr pszAttr, uint iType, uint iLen, IntPtr pValue);
	[PreserveSig] ushort DropOptParameter(uint iFldNo, IntPtr pName);
	[PreserveSig] ushort GetProps(ref DSProps Props);
	[PreserveSig] ushort GetFieldDescs(IntPtr pFldDes);
	[PreserveSig] ushort GetIndexDescs(IntPtr pIdxDesc);
	/// <summary>
	/// The interop marshaller wraps the returned pointer in a managed IDSBase, so the delta is used
	/// through this same interface.
	/// </summary>
	[PreserveSig] ushort GetDelta([MarshalAs(UnmanagedType.Interface)] out IDSBase DsDelta);
	[PreserveSig] ushort StreamDS(out IntPtr ppDataPacket);
	[PreserveSig] ushort AcceptChanges();
	[PreserveSig] ushort PutBlank(IntPtr pRecBuf, uint iRecNo, uint iFldNo, uint iBlankValue);
	[PreserveSig] ushort CreateIndex(ref DSIDXDesc IdxDesc);
	[PreserveSig] ushort RemoveIndex(IntPtr pszName);
	[PreserveSig] ushort GetErrorString(ushort iErrCode, IntPtr pString);
	[PreserveSig] ushort GetEmbeddedDS(uint iFieldID, [MarshalAs(UnmanagedType.Interface)] out IDSBase DsEmbedded);
	[PreserveSig] ushort Reset();
	[PreserveSig] ushort ReleaseBlobs(uint iBlobId);
	[PreserveSig] ushort GetProp(DSProp eProp, IntPtr piPropValue);
	[PreserveSig] ushort SetProp(DSProp eProp, uint iPropValue);
	[PreserveSig] ushort Clone(uint iPcktMode, LongBool bRecurse, LongBool bCloneLog, [MarshalAs(UnmanagedType.Interface)] ref IDSBase DsClone);
	/// <summary>
	/// The delegate becomes a native function pointer that stays valid only while the delegate
	/// lives, so keep it referenced until Reconcile_MD returns.
	/// </summary>
	[PreserveSig] ushort Reconcile_MD([MarshalAs(UnmanagedType.Interface)] IDSBase DsRec, IntPtr pDeltaPckt, IntPtr pErrPckt, uint iClientData, [MarshalAs(UnmanagedType.FunctionPtr)] pfDSReconcile_MD pfReconcile);
	/// <summary>
	/// The engine keeps this callback for later records, so the delegate must stay referenced while
	/// it is set, or the native pointer dangles.
	/// </summary>
	[PreserveSig] ushort SetFieldCalculation(uint iClientData, [MarshalAs(UnmanagedType.FunctionPtr)] pfDSCalcField pfCalc);
	[PreserveSig] ushort RollBack(int iSavePoint);
}
}
