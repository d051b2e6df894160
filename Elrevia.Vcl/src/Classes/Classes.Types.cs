/*
 * Declares the shared vocabulary of the class layer: byte- or ushort-backed enumerations, flag
 * sets built from single bits, delegate signatures for reader, writer and notification callbacks,
 * four interfaces, and small internal structs that only group fields. Several ordinal enums have a
 * flags twin whose bit positions follow the ordinals. Many delegates pass ref parameters, so a
 * handler reports its answer by assigning to them rather than by returning a value.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.ComponentModel;
using System.Configuration.Assemblies;
using Elrevia.Delphi;                  // Pascal compatibility library by Elrevia

namespace Elrevia.Vcl.Classes {
public interface IDesignCollection  {
									                   int GetAttrCount();
									                   string GetAttr(int Index);
									                   string GetItemAttr(int Index, int ItemIndex);
									               }

public interface IDesignCollectionItem  {
									                       MarshalByRefObject GetOwner();
									                   }

public interface IDesignerNotify  {
									                   void Modified();
									                   /// <summary>
									                   /// The operation argument has just two values here,
									                   /// opInsert (0) and opRemove (1), so an
									                   /// implementation handles both insertion and removal
									                   /// through this one method.
									                   /// </summary>
									                   void Notification(MarshalByRefObject AnObject, TOperation Operation);
									               }

public interface IStreamPersist  {
									                   void LoadFromStream(TStream Stream);
									                   void SaveToStream(TStream Stream);
									               }
public enum TAlignment : byte{
	taLeftJustify,
	taRightJustify,
	taCenter
}

/// <summary>
/// Component is passed by ref so a handler can supply or replace the instance. In a multicast
/// delegate every handler gets the same reference, so a later handler sees whatever an earlier one
/// assigned.
/// </summary>
public delegate void TAncestorNotFoundEvent(TReader Reader, String ComponentName, Elrevia.Delphi.System.DelphiClass ComponentClass, ref Component Component);

public enum TBiDiMode : byte{
	bdLeftToRight,
	bdRightToLeft,
	bdRightToLeftNoAlign,
	bdRightToLeftReadingOnly
}

public enum TCollectionNotification : byte{
	cnAdded,
	cnExtracting,
	cnDeleting
}
[Serializable,
 Flags]
public enum TComponentState : ushort{
	/// <summary>
	/// Twelve single-bit flags occupy bits 0 to 11 of the ushort, so all of them together equal
	/// 4095. For example, csLoading | csReading is 1 | 2 = 3.
	/// </summary>
	csLoading		= 1 << 0,
	csReading		= 1 << 1,
	csWriting		= 1 << 2,
	csDestroying		= 1 << 3,
	csDesigning		= 1 << 4,
	csAncestor		= 1 << 5,
	csUpdating		= 1 << 6,
	csFixups		= 1 << 7,
	csFreeNotification	= 1 << 8,
	csInline		= 1 << 9,
	csDesignInstance	= 1 << 10,
	csNotificationSent	= 1 << 11
}
[Serializable,
 Flags]
public enum TComponentStyle : byte{
	csInheritable	= 1 << 0,
	csCheckPropAvail	= 1 << 1,
	csSubComponent	= 1 << 2,
	csTransient	= 1 << 3
}

public delegate void TCreateComponentEvent(TReader Reader, Elrevia.Delphi.System.DelphiClass ComponentClass, ref Component Component);

public enum TDuplicates : byte{
	dupIgnore,
	dupAccept,
	dupError
}

public enum TFilerFlag : byte{
												/// <summary>
												/// These ordinals pair with the bits of TFilerFlags
												/// below: ordinal n becomes 1 &lt;&lt; n. So ffInline
												/// is ordinal 2 here and 4 there.
												/// </summary>
												ffInherited,
												ffChildPos,
												ffInline
											}
[Serializable,
 Flags]
public enum TFilerFlags : byte{
												/// <summary>
												/// Combining ffInherited and ffInline gives 1 | 4 =
												/// 5. Bits 3 to 7 of the byte are unused.
												/// </summary>
												ffInherited	= 1 << 0,
												ffChildPos	= 1 << 1,
												ffInline		= 1 << 2
											}

public delegate void TFindAncestorEvent(TWriter Writer, Component Component, String Name, ref Component Ancestor, ref Component RootAncestor);

public delegate void TFindComponentClassEvent(TReader Reader, String ClassName, ref Elrevia.Delphi.System.DelphiClass ComponentClass);

public delegate void TFindComponentInstanceEvent(TReader Reader, String Name, ref object Instance);

/// <summary>
/// This is the only delegate here that returns a component. If several handlers are combined, C#
/// keeps only the last handler's return value.
/// </summary>
public delegate Component TFindGlobalComponent(string Name);

public delegate void TFindMethodEvent(TReader Reader, String MethodName, ref MemberInfo Address, ref bool Error);

public delegate void TFindMethodInstanceEvent(TReader Reader, String MethodName, ref Elrevia.Delphi.System.TMethod Method, ref bool Error);

public delegate void TFindMethodNameEvent(TWriter Writer, Elrevia.Delphi.System.TMethod Method, ref String MethodName);

public delegate void TGetChildProc(Component Child);

public delegate void TGetClass(Elrevia.Delphi.System.DelphiClass AClass);

public delegate void TGetLookupInfoEvent(ref MarshalByRefObject Ancestor, ref Component Root, ref Component LookupRoot, ref Component RootAncestor);

public delegate void TGetStrProc(String S);
/// <summary>
/// The two members are range bounds, not values of their own. The lower bound -2147483647 is one
/// above int.MinValue, so int.MinValue itself falls outside the declared range.
/// </summary>
[Elrevia.Delphi.System.TSubrange]
public enum THelpContext : int {
	MinValue = -2147483647,
	MaxValue = 2147483647
}
public enum THelpType : byte{
	htKeyword,
	htContext
}

public delegate Boolean TIdentToInt(String Ident, ref int Int);

public delegate Boolean TIntToIdent(int Int, ref String Ident);

public delegate Boolean TIsUniqueGlobalComponentName(String Name);
[Elrevia.Delphi.System.TSubrange]
public enum TLeftRight : byte {
	MinValue = 0,
	MaxValue = 1
}

public enum TListAssignOp : byte{
	laCopy,
	laAnd,
	laOr,
	laXor,
	laSrcUnique,
	laDestUnique
}

public enum TListNotification : byte{
	lnAdded,
	lnExtracted,
	lnDeleted
}

public delegate int TListSortCompare(object Item1, object Item2);

public delegate void TNotifyEvent(object Sender);

public enum TOperation : byte{
	opInsert,
	opRemove
}

public delegate void TReadComponentsProc(Component Component);

public delegate void TReaderError(TReader Reader, String Message, ref Boolean Handled);

public delegate void TReaderProc(TReader Reader);

public delegate void TReferenceNameEvent(TReader Reader, ref string Name);

public enum TSeekOrigin : byte{
	soBeginning,
	soCurrent,
	soEnd
}

public delegate void TSetNameEvent(TReader Reader, Component Component, ref String Name);
[Serializable,
 Flags]
public enum TShiftState : byte{
	/// <summary>
	/// Seven flags use bits 0 to 6, and bit 7 of the byte is left free. A Shift+Ctrl state is 1 | 4
	/// = 5.
	/// </summary>
	ssShift	= 1 << 0,
	ssAlt	= 1 << 1,
	ssCtrl	= 1 << 2,
	ssLeft	= 1 << 3,
	ssRight	= 1 << 4,
	ssMiddle	= 1 << 5,
	ssDouble	= 1 << 6
}

public enum TStreamOwnership : byte{
	soReference,
	soOwned
}

public delegate void TStreamProc(TStream Stream);

public delegate int TStringListSortCompare(TStringList List, int Index1, int Index2);
[Serializable,
 Flags]
public enum TStringsDefined : byte{
	sdDelimiter		= 1 << 0,
	sdQuoteChar	= 1 << 1,
	sdNameValueSeparator	= 1 << 2,
	sdLineBreak	= 1 << 3
}

public delegate void TThreadMethod();

/// <summary>
/// The values are implicit and follow declaration order, running from vaNull = 0 to vaDouble = 21.
/// Any code that stores or compares these numbers depends on that order, because inserting a member
/// shifts every later value by one.
/// </summary>
public enum TValueType : byte{
	vaNull,
	vaList,
	vaInt8,
	vaInt16,
	vaInt32,
	vaExtended,
	vaString,
	vaIdent,
	vaFalse,
	vaTrue,
	vaBinary,
	vaSet,
	vaLString,
	vaNil,
	vaCollection,
	vaSingle,
	vaCurrency,
	vaDate,
	vaWString,
	vaInt64,
	vaUTF8String,
	vaDouble
}

public enum TVerticalAlignment : byte{
	taAlignTop,
	taAlignBottom,
	taVerticalCenter
}

public delegate void TWriterProc(TWriter Writer);

/// <summary>
/// LayoutKind.Auto lets the runtime reorder fields, so these structs cannot be marshaled to
/// unmanaged code. A default instance holds null references and false.
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal struct PropertyLookupState
{
	public MemberInfo PropInfo; public Type PropType; public MarshalByRefObject Instance; public bool AncestorValid;
}

[StructLayout(LayoutKind.Auto)]
internal struct ReaderLookupContext
{
	public object Instance; public MemberInfo PropInfo; public bool AncestorValid; public MarshalByRefObject Ancestor; public Component RootAncestor; public Component Root; public TFindMethodNameEvent OnFindMethodName; public TWriter Writer; public Component LookupRoot;
}

[StructLayout(LayoutKind.Auto)]
internal struct ValueHolder
{
	public object Value;
}

[StructLayout(LayoutKind.Auto)]
internal struct PropertyPathInfo
{
	public MarshalByRefObject AInstance; public string PropPath;
}

[StructLayout(LayoutKind.Auto)]
internal struct InstancePropertyPair
{
	public MarshalByRefObject Instance; public MemberInfo PropInfo;
}
} // Elrevia.Vcl.Classes
