/*
 * Declares client dataset vocabulary: constraint, packet-format, key-index and reconcile
 * enumerations; option and fetch sets, each with an ordinal twin; reconcile, remote and aggregate
 * event signatures; and internal auto-layout structs that bundle fields. The handlers answer
 * through ref parameters.
 */
using System;
using System.Runtime.InteropServices;
using System.Configuration.Assemblies;
using Elrevia.Delphi;                  // Pascal compatibility library by Elrevia

namespace Elrevia.Vcl.DBClient {
public delegate void TAggUpdateEvent(TAggregate Agg);

public enum TConstraintType : byte{
	ctField,
	ctRecord,
	ctDefault
}

public enum TDataPacketFormat : byte{
	dfBinary,
	dfXML,
	dfXMLUTF8
}

/// <summary>
/// Each ordinal n here corresponds to bit 1 &lt;&lt; n in TDataSetOptions. So disabling inserts and
/// deletes together is 1 | 2 = 3 in the flags form.
/// </summary>
public enum TDataSetOption : byte{
	doDisableInserts,
	doDisableDeletes,
	doDisableEdits,
	doNoResetCall
}
[Serializable,
 Flags]
public enum TDataSetOptions : byte{
	doDisableInserts	= 1 << 0,
	doDisableDeletes	= 1 << 1,
	doDisableEdits	= 1 << 2,
	doNoResetCall	= 1 << 3
}

public enum TFetchOption : byte{
	foRecord,
	foBlobs,
	foDetails
}
[Serializable,
 Flags]
public enum TFetchOptions : byte{
	foRecord	= 1 << 0,
	foBlobs	= 1 << 1,
	foDetails	= 1 << 2
}

public delegate void TGetUsernameEvent(object Sender, ref String Username);

public enum TKeyIndex : byte{
	kiLookup,
	kiRangeStart,
	kiRangeEnd,
	kiCurRangeStart,
	kiCurRangeEnd,
	kiSave
}

public enum TReconcileAction : byte{
	raSkip,
	raAbort,
	raMerge,
	raCorrect,
	raCancel,
	raRefresh
}

/// <summary>
/// Action is ref, so the handler's assignment decides which of the six TReconcileAction values the
/// caller proceeds with.
/// </summary>
public delegate void TReconcileErrorEvent(TCustomClientDataSet DataSet, EReconcileError E, Elrevia.Vcl.Db.TUpdateKind UpdateKind, ref TReconcileAction Action);

/// <summary>
/// OwnerData is a ref object tagged with an OleVariant attribute, so a handler can replace the
/// value the caller passes in.
/// </summary>
public delegate void TRemoteEvent(object Sender, [Elrevia.Vcl.Variants.OleVariant] ref object OwnerData);
[StructLayout(LayoutKind.Auto)]
internal struct FieldListHolder
{
	public Elrevia.Vcl.Contnrs.TObjectList FieldList;
}

[StructLayout(LayoutKind.Auto)]
internal struct DataFilerHolder
{
	public Elrevia.Vcl.Classes.TFiler Filer;
}

[StructLayout(LayoutKind.Auto)]
internal struct FieldStatePair
{
	public Elrevia.Vcl.Db.TField Field; public Elrevia.Vcl.Db.TDataSetState State;
}
} // Elrevia.Vcl.DBClient
