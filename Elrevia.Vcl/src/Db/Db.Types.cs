/*
 * Declares the enums, set types and event delegates shared by the dataset, field and parameter
 * classes, plus small Auto-layout structs that carry state into local helpers. Several enums stand
 * for engine numbers by ordinal, so their member order is part of the contract.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.Db
{
/// <summary>
/// Member order fixes the ordinals that every 38-entry type map (field classes, type names, variant
/// types, sizes, the engines' type codes) is indexed by: new members only at the end.
/// </summary>
public enum TFieldType : byte{
	ftUnknown,
	ftString,
	ftSmallint,
	ftInteger,
	ftWord,
	ftBoolean,
	ftFloat,
	ftCurrency,
	ftBCD,
	ftDate,
	ftTime,
	ftDateTime,
	ftBytes,
	ftVarBytes,
	ftAutoInc,
	ftBlob,
	ftMemo,
	ftGraphic,
	ftFmtMemo,
	ftParadoxOle,
	ftDBaseOle,
	ftTypedBinary,
	ftCursor,
	ftFixedChar,
	ftWideString,
	ftLargeint,
	ftADT,
	ftArray,
	ftReference,
	ftDataSet,
	ftOraBlob,
	ftOraClob,
	ftVariant,
	ftInterface,
	ftIDispatch,
	ftGuid,
	ftTimeStamp,
	/// <summary>
	/// ftFMTBcd is ordinal 37, the last of 38 members, so every type map needs 38 entries and any
	/// new member would make it 39.
	/// </summary>
	ftFMTBcd
}

/// <summary>
/// The blob subrange of TFieldType, with the same ordinals, so the two convert by a cast.
/// </summary>
public enum TBlobType : byte{
	/// <summary>
	/// Only this first value is fixed and the rest count on from it; for example, ftMemo is 16 in
	/// both enums and ftOraClob is 31 in both.
	/// </summary>
	ftBlob = 15,
	ftMemo,
	ftGraphic,
	ftFmtMemo,
	ftParadoxOle,
	ftDBaseOle,
	ftTypedBinary,
	ftCursor,
	ftFixedChar,
	ftWideString,
	ftLargeint,
	ftADT,
	ftArray,
	ftReference,
	ftDataSet,
	ftOraBlob,
	ftOraClob
}

public enum TDataSetState : byte{
	dsInactive,
	dsBrowse,
	dsEdit,
	dsInsert,
	dsSetKey,
	dsCalcFields,
	dsFilter,
	dsNewValue,
	dsOldValue,
	dsCurValue,
	dsBlockRead,
	dsInternalCalc,
	dsOpening
}

public enum TDataEvent : byte{
	deFieldChange,
	deRecordChange,
	deDataSetChange,
	deDataSetScroll,
	deLayoutChange,
	deUpdateRecord,
	deUpdateState,
	deCheckBrowseMode,
	dePropertyChange,
	deFieldListChange,
	deFocusControl,
	deParentScroll,
	deConnectChange,
	deReconcileError,
	deDisabledStateChange
}

public enum TFieldKind : byte{
	fkData,
	fkCalculated,
	fkLookup,
	fkInternalCalc,
	fkAggregate
}

/// <summary>
/// Set forms below: member n of the base enum maps to bit 1 &lt;&lt; n.
/// </summary>
[Flags]
public enum TFieldKinds : byte{
	/// <summary>
	/// Example: TFieldKind.fkLookup has ordinal 2, so its set bit is 1 &lt;&lt; 2 = 4, and a set
	/// holding fkData and fkLookup is 5.
	/// </summary>
	fkData	= 1 << 0,
	fkCalculated	= 1 << 1,
	fkLookup	= 1 << 2,
	fkInternalCalc	= 1 << 3,
	fkAggregate	= 1 << 4
}

public enum TParamType : byte{
	ptUnknown,
	ptInput,
	ptOutput,
	ptInputOutput,
	ptResult
}

[Flags]
public enum TParamTypes : byte{
	ptUnknown	= 1 << 0,
	ptInput	= 1 << 1,
	ptOutput	= 1 << 2,
	ptInputOutput	= 1 << 3,
	ptResult	= 1 << 4
}

/// <summary>
/// Ordinals 0, 1 and 2 are the UpdateKind numbers the reconcile callback receives.
/// </summary>
public enum TUpdateKind : byte{
	ukModify,
	ukInsert,
	ukDelete
}

public enum TUpdateStatus : byte{
	usUnmodified,
	usModified,
	usInserted,
	usDeleted
}

/// <summary>
/// Bit 1 &lt;&lt; n matches TUpdateStatus ordinal n: usDeleted (3) is 8, so a filter of
/// usModified|usInserted is 2|4 = 6.
/// </summary>
[Flags]
public enum TUpdateStatusSet : byte{
	usUnmodified	= 1 << 0,
	usModified	= 1 << 1,
	usInserted	= 1 << 2,
	usDeleted	= 1 << 3
}

public enum TUpdateMode : byte{
	upWhereAll,
	upWhereChanged,
	upWhereKeyOnly
}

public enum TUpdateAction : byte{
	uaFail,
	uaAbort,
	uaSkip,
	uaRetry,
	uaApplied
}

/// <summary>
/// Flag sets hold up to eight members in their byte base, and an empty set is 0.
/// </summary>
[Flags]
public enum TFieldAttributes : byte{
	faHiddenCol	= 1 << 0,
	faReadonly	= 1 << 1,
	faRequired	= 1 << 2,
	faLink	= 1 << 3,
	faUnNamed	= 1 << 4,
	faFixed	= 1 << 5
}

[Flags]
public enum TIndexOptions : byte{
	ixPrimary	= 1 << 0,
	ixUnique	= 1 << 1,
	ixDescending	= 1 << 2,
	ixCaseInsensitive	= 1 << 3,
	ixExpression	= 1 << 4,
	ixNonMaintained	= 1 << 5
}

[Flags]
public enum TProviderFlags : byte{
	pfInUpdate	= 1 << 0,
	pfInWhere	= 1 << 1,
	pfInKey	= 1 << 2,
	pfHidden	= 1 << 3
}

[Flags]
public enum TFilterOptions : byte{
	foCaseInsensitive	= 1 << 0,
	foNoPartialCompare	= 1 << 1
}

[Flags]
public enum TLocateOptions : byte{
	loCaseInsensitive	= 1 << 0,
	loPartialKey	= 1 << 1
}

public enum TGetMode : byte{
	gmCurrent,
	gmNext,
	gmPrior
}

public enum TGetResult : byte{
	grOK,
	grBOF,
	grEOF,
	grError
}

public enum TBookmarkFlag : byte{
	bfCurrent,
	bfBOF,
	bfEOF,
	bfInserted
}

public enum TBlobStreamMode : byte{
	bmRead,
	bmWrite,
	bmReadWrite
}

/// <summary>
/// rmExact and rmCenter combine freely; 0 asks for neither.
/// </summary>
[Flags]
public enum TResyncMode : byte{
	rmExact	= 1 << 0,
	rmCenter	= 1 << 1
}

public enum TGroupPosInd : byte{
	gbFirst,
	gbMiddle,
	gbLast
}

[Flags]
public enum TGroupPosInds : byte{
	gbFirst	= 1 << 0,
	gbMiddle	= 1 << 1,
	gbLast	= 1 << 2
}

public enum TDataAction : byte{
	daFail,
	daAbort,
	daRetry
}

public enum TAutoRefreshFlag : byte{
	arNone,
	arAutoInc,
	arDefault
}

public delegate void TDataOperation();

public delegate void TDefUpdateMethod();

public delegate void TDataSetNotifyEvent(TDataSet DataSet);

/// <summary>
/// Action is passed by ref so that the handler's choice of TDataAction reaches the caller.
/// </summary>
public delegate void TDataSetErrorEvent(TDataSet DataSet, EDatabaseError E, ref TDataAction Action);

/// <summary>
/// Accept is by ref, so the handler sets it to keep or drop the record.
/// </summary>
public delegate void TFilterRecordEvent(TDataSet DataSet, ref bool Accept);

public delegate void TFieldNotifyEvent(TField Sender);

/// <summary>
/// Text is by ref so the handler can replace the text the caller will use.
/// </summary>
public delegate void TFieldGetTextEvent(TField Sender, ref string Text, bool DisplayText);

public delegate void TFieldSetTextEvent(TField Sender, string Text);

public delegate void TDataChangeEvent(object Sender, TField Field);

public delegate void TConnectChangeEvent(object Sender, bool Connecting);

/// <summary>
/// User name and password are by ref so the dialog can return edited values along with its bool
/// result.
/// </summary>
public delegate bool LoginDialogDelegate(string ADatabaseName, ref string AUserName, ref string APassword);

public delegate bool ExtendedLoginDialogHandler(string ADatabaseName, ref string AUserName, ref string APassword, bool NameReadOnly);

public delegate bool RemoteLoginDialogDelegate(ref string AUserName, ref string APassword);

public delegate void ScreenCursorDelegate(int CurIndex);

public delegate bool PasswordDialogDelegate(IDBSession ASession);

/// <summary>
/// Event and its argument, handed from DataEvent to its local helpers.
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal struct DataEventArgs
{
	/// <summary>
	/// Auto layout lets the runtime order these fields, so the struct cannot be marshalled to
	/// native code and only moves values between managed methods.
	/// </summary>
	public TDataEvent Event; public object Info;
}

[StructLayout(LayoutKind.Auto)]
internal struct BindingState
{
	public bool Binding;
}

[StructLayout(LayoutKind.Auto)]
internal struct ComponentNameChange
{
	public string Value; public string OldName;
}
}
namespace Elrevia.Vcl.Db
{
/// <summary>
/// The filer handed from TField.DefineProperties to its Is...Stored helpers.
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal struct FilerState
{
	/// <summary>
	/// Same Auto layout as the structs above, so this one also moves values only between managed
	/// methods.
	/// </summary>
	public TFiler Filer;
}
}
namespace Elrevia.Vcl.Db
{
/// <summary>
/// Receives the user name and password as plain values, so unlike the dialog delegates it cannot
/// change them.
/// </summary>
public delegate void TLoginEvent(object Sender, string Username, string Password);
}
