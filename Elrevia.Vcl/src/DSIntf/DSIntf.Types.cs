using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.ActiveX;

namespace Elrevia.Vcl.DSIntf {
/// <summary>
/// Properties of a dataset object read through IDSBase.GetProp (a 4-byte value written to the
/// buffer) and set through IDSBase.SetProp. Both sides of the boundary use the names, so the order
/// carries no meaning.
/// </summary>
public enum DSProp : uint {
	dspropLOGCHANGES,
	dspropNOOFCHANGES,
	dspropCONSTRAINTS_DISABLED,
	dspropDSISPARTIAL,
	dspropRECORDSINDS,
	dspropAUTOINC_DISABLED,
	dspropISDELTA,
	dspropDONTINCLMETADATA,
	dspropXML_STREAMMODE,
	dspropGETSAVEPOINT,
	dspropCOMPRESSARRAYS,
	dspropMD_SEMANTICS,
	dspropDATAHASCHANGED
}

/// <summary>
/// Properties of a cursor (IDSCursor.GetProp/SetProp). curpropGETORG_RECBUF copies the original
/// version of the current record into the buffer and fails when it has none; curpropSETCRACK puts
/// the cursor between records for a new record (Insert/Append): the next InsertRecord adds it at
/// the end of the default order unless the cursor is placed again first (then it goes before the
/// current record); curpropSTATUS_FILTER takes the bits of TUpdateStatusSet (0 shows every record
/// that is not deleted).
/// </summary>
public enum CURProp : uint {
	curpropSETCRACK,
	curpropGETORG_RECBUF,
	curpropSTATUS_FILTER
}

/// <summary>
/// Position of the current record within its group of the current index.
/// </summary>
public enum GROUPSTATE : int {
	grSTATEMIDDLE,
	grSTATEFIRST,
	grSTATELAST,
	grSTATEFIRSTLAST
}

/// <summary>
/// Search condition of IDSCursor.MoveToKey.
/// </summary>
public enum DBSearchCond : int {
	keySEARCHEQ,
	keySEARCHGT,
	keySEARCHGEQ
}

/// <summary>
/// Where IDSWriter.AddAttribute puts an attribute: on the data packet (dataset level) or on the
/// column added last.
/// </summary>
public enum TPcktAttrArea : int {
	fldAttrArea,
	pcktAttrArea
}

/// <summary>
/// Status of a value given to IDSWriter.PutField.
/// </summary>
public enum TPcktFldStatus : int {
	fldIsChanged,
	fldIsNull
}

/// <summary>
/// The library's DllGetClassObject entry point; the native function returns the factory.
/// </summary>
public delegate IClassFactory TDllGetClassObject(Guid CLSID, Guid IID);

/// <summary>
/// A registration entry point (DllRegisterServer) returning an HRESULT.
/// </summary>
public delegate int EntryPointProc();

/// <summary>
/// Record filter set with IDSCursor.AddFilterCallBack: RecBuf holds the candidate record; a
/// nonzero result keeps it.
/// </summary>
public delegate LongBool pfDSFilter(int ClientData, IntPtr RecBuf);

/// <summary>
/// Internal calculated fields, set with IDSBase.SetFieldCalculation: called with a record buffer
/// before the record is stored, to fill its calculated fields.
/// </summary>
public delegate ushort pfDSCalcField(int ClientData, IntPtr RecBuf);

/// <summary>
/// Set with IDSCursor.SetNotifyCallBack: called after another cursor on the same data changed it.
/// </summary>
public delegate void pfCHANGECallBack(int ClientData);

/// <summary>
/// Called by IDSBase.Reconcile_MD once for each record the error packet reports. UpdateKind is the
/// TUpdateKind ordinal, Action and the result are TReconcileAction ordinals (Action is the default
/// proposed), ErrMessage/ErrContext are ANSI texts, RecUpd the record as changed (a correction may
/// be written into it), RecOrg its original (zero for an insert), RecConflict the values the error
/// packet carries (zero when it carries none); FieldIDs points to Levels field numbers that lead
/// from the top dataset to a nested record.
/// </summary>
public delegate int pfDSReconcile_MD(int ClientData, int ErrorCode, int UpdateKind, int Action, IntPtr ErrMessage,
	IntPtr ErrContext, IntPtr RecUpd, IntPtr RecOrg, IntPtr RecConflict, int Levels, IntPtr FieldIDs);

/// <summary>
/// A bookmark as the engine writes it into a record buffer: packed, 20 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct DSBOOKMRK {
	public int iPos;
	public int iState;
	public int iRecNo;
	public int iSeqNo;
	public int iOrderID;
}

/// <summary>
/// A column given to IDSWriter.AddColumnDesc. iFieldType holds the packet type in its high word
/// and the value size (or child column count) in its low bits; iAttributes the field attributes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TDSDataPacketFldDesc {
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szFieldName;
	public int iFieldType;
	public ushort iAttributes;
}
}
