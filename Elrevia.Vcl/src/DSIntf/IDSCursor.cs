/*
 * Declares a view over one engine dataset. InitCursor binds it to an IDSBase, or CloneCursor to
 * another cursor, and the Move calls position it. Records are built in a caller buffer and
 * committed with InsertRecord or ModifyRecord. Indexes, ranges, filters and aggregates shape what
 * it shows.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.DSIntf {
/// <summary>
/// A cursor over an IDSBase: position, index order, range, filters and aggregates of one view.
/// Record buffers have the layout the field descriptors give (iFldOffsInRec, iNullOffsInRec);
/// bookmarks are DSBOOKMRK. Every method returns a status; the method order stays fixed.
/// </summary>
[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("9E8D2FA4-591C-11D0-BF52-0020AF32BD64")]
public interface IDSCursor {
	[PreserveSig] ushort InitCursor([MarshalAs(UnmanagedType.Interface)] IDSBase DataSet);
	[PreserveSig] ushort CloneCursor([MarshalAs(UnmanagedType.Interface)] IDSCursor Cursor);
	[PreserveSig] ushort GetCursorProps(ref DSProps Props);
	[PreserveSig] ushort GetIndexDescs(LongBool bCurrentOnly, ref DSIDXDesc IdxDesc);
	[PreserveSig] ushort GetCurrentRecord(IntPtr pRecBuf);
	/// <summary>
	/// pBookMark must point at a buffer of at least the 20 bytes of DSBOOKMRK; the same buffers
	/// feed MoveToBookMark and CompareBookMarks.
	/// </summary>
	[PreserveSig] ushort GetCurrentBookMark(IntPtr pBookMark);
	[PreserveSig] ushort GetSequenceNumber(ref uint piSeqNo);
	[PreserveSig] ushort GetRecordAttribute(ref byte pAttr);
	[PreserveSig] ushort GetRecordCount(ref int piRecs);
	[PreserveSig] ushort GetRecordNumber(ref uint piRecNo);
	[PreserveSig] ushort MoveToBOF();
	[PreserveSig] ushort MoveToEOF();
	[PreserveSig] ushort MoveRelative(int i);
	[PreserveSig] ushort MoveToSeqNo(uint i);
	[PreserveSig] ushort MoveToBookMark(IntPtr pBookMark);
	[PreserveSig] ushort MoveToKey(DBSearchCond SearchCond, uint iFields, uint iPartLen, IntPtr pRecBuf);
	[PreserveSig] ushort GetRecordForKey(uint iFields, uint iPartLen, IntPtr pKey, IntPtr pRecBuf);
	[PreserveSig] ushort CompareBookMarks(IntPtr pBookMark1, IntPtr pBookMark2, ref int piCmp);
	[PreserveSig] ushort InitRecord(IntPtr pRecBuf);
	[PreserveSig] ushort InsertRecord(IntPtr pRecBuf);
	[PreserveSig] ushort ModifyRecord(IntPtr pRecBuf);
	[PreserveSig] ushort DeleteRecord();
	[PreserveSig] ushort VerifyField(uint iFldNo, IntPtr pFldBuf);
	/// <summary>
	/// PutField writes into pRecBuf, the caller's record buffer; the record reaches the dataset
	/// through InsertRecord or ModifyRecord.
	/// </summary>
	[PreserveSig] ushort PutField(IntPtr pRecBuf, uint iFldNo, IntPtr pFldBuf);
	/// <summary>
	/// pbBlank comes back non-zero for a null field.
	/// </summary>
	[PreserveSig] ushort GetField(IntPtr pRecBuf, uint iFldNo, IntPtr pFldBuf, ref int pbBlank);
	/// <summary>
	/// GetBlobLen gives the byte length used to size pBuf before GetBlob reads from iOffSet.
	/// </summary>
	[PreserveSig] ushort GetBlobLen(IntPtr pRecBuf, uint iFldNo, ref uint piLength);
	[PreserveSig] ushort GetBlob(IntPtr pRecBuf, uint iFldNo, uint iOffSet, IntPtr pBuf, ref uint piLength);
	[PreserveSig] ushort PutBlob(IntPtr pRecBuf, uint iFldNo, uint iOffSet, IntPtr pBuf, uint iLength);
	[PreserveSig] ushort UseIndexOrder(IntPtr pszName);
	[PreserveSig] ushort SetRange(uint iFields, IntPtr pKey1, LongBool bKey1Incl, IntPtr pKey2, LongBool bKey2Incl);
	[PreserveSig] ushort DropRange();
	/// <summary>
	/// Each added filter returns a handle in hFilter, and DropFilter takes that handle to remove
	/// it.
	/// </summary>
	[PreserveSig] ushort AddFilter(IntPtr pcanExpr, uint iLen, ref IntPtr hFilter);
	/// <summary>
	/// The engine calls pfFilter for candidate records while the filter is active, so the delegate
	/// must stay referenced until DropFilter.
	/// </summary>
	[PreserveSig] ushort AddFilterCallBack(uint iClientData, [MarshalAs(UnmanagedType.FunctionPtr)] pfDSFilter pfFilter, ref IntPtr hFilter);
	[PreserveSig] ushort DropFilter(IntPtr hFilter);
	[PreserveSig] ushort LocateWithFilter(IntPtr pcanExpr, uint iLen);
	[PreserveSig] ushort UndoLastChange(LongBool bFollowChange);
	[PreserveSig] ushort RevertRecord();
	/// <summary>
	/// phAgg receives the handle that DropAggregate, GetAggregateValue and GetAggregateDesc take.
	/// </summary>
	[PreserveSig] ushort AddAggregate(uint iFlds, uint iCanLen, IntPtr pCanExpr, ref int phAgg);
	[PreserveSig] ushort DropAggregate(int hAgg);
	[PreserveSig] ushort GetAggregateValue(int hAgg, IntPtr pValue, ref LongBool pbBlank);
	[PreserveSig] ushort GetAggregateDesc(int hAgg, ref DSFLDDesc Desc);
	[PreserveSig] ushort GetSubGroupState(uint iFields, ref GROUPSTATE iSubGroupState);
	[PreserveSig] ushort GetRowRequestPacket(LongBool bKeysOnly, LongBool bFetchAllBlobs, LongBool bFetchAllDetails, LongBool bInclMetaData, out IntPtr ppDataPacket);
	[PreserveSig] ushort RefreshRecord(IntPtr pDataPacket);
	[PreserveSig] ushort GetProp(CURProp eProp, IntPtr piPropValue);
	[PreserveSig] ushort SetProp(CURProp eProp, uint iPropValue);
	/// <summary>
	/// The engine keeps the callback after this call returns, so keep the delegate referenced as
	/// long as it is set.
	/// </summary>
	[PreserveSig] ushort SetNotifyCallBack(uint iClientData, [MarshalAs(UnmanagedType.FunctionPtr)] pfCHANGECallBack pfCallBack);
}
}
