using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.DBClient {
/// <summary>
/// The state a record buffer carries after the engine's record and the calculated fields: its
/// record number, bookmark flag and the engine's record attribute (0 unmodified, 2 deleted,
/// 4 inserted, 8 modified). Eight bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct TRecInfo {
	public int RecordNumber;
	public Elrevia.Vcl.Db.TBookmarkFlag BookmarkFlag;
	public byte Attribute;
}

/// <summary>
/// One of the six key buffers (TKeyIndex): a record buffer of the engine's size in Data, with the
/// number of key fields set, whether the key excludes its own value, and whether it was edited.
/// </summary>
public struct TKeyBuffer {
	public bool Modified;
	public bool Exclusive;
	public int FieldCount;
	public IntPtr Data;
}
}
