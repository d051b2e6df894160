/*
 * Exposes a blob field's value for the active record buffer as an in-memory stream. The value is
 * written back to the engine on Dispose. The constructor finds the buffer and, for modes other
 * than bmRead, checks that the field is writable and that the dataset is in dsEdit, dsInsert or
 * dsSetKey. bmWrite starts empty and already modified; other modes load the value through
 * ReadBlobData.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.DBClient {
	/// <summary>
	/// The stream a client dataset hands out for a blob field: the field's value of the active record
	/// buffer (IDSCursor.GetBlob), kept in memory; written data goes back with IDSCursor.PutBlob when
	/// the stream is freed.
	/// </summary>
	public class TClientBlobStream : TMemoryStream {
		internal TBlobField FField;
		internal TCustomClientDataSet FDataSet;
		internal IntPtr FBuffer;
		internal uint FFieldNo;
		internal bool FModified;

		public TClientBlobStream(TBlobField Field, TBlobStreamMode Mode) {
			FField = Field;
			FFieldNo = (uint)Field.FieldNo;
			FDataSet = (TCustomClientDataSet)Field.DataSet;
			// With no active record buffer the constructor stops here: the stream stays empty and
			// FModified false, so Dispose writes nothing.
			if (!FDataSet.GetActiveRecBuf(ref FBuffer)) return;
			if (Mode != TBlobStreamMode.bmRead) {
				if (FField.ReadOnly) Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldReadOnly"), new object[] {FField.DisplayName}, null);
				if (FDataSet.State != TDataSetState.dsEdit && FDataSet.State != TDataSetState.dsInsert && FDataSet.State != TDataSetState.dsSetKey)
					Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SNotEditing"), FDataSet);
			}
			if (Mode == TBlobStreamMode.bmWrite) FModified = true;
			else ReadBlobData();
		}

		internal void ReadBlobData() {
			uint Len = 0;
			FDataSet.Check(FDataSet.DSCursor.GetBlobLen(FBuffer, FFieldNo, ref Len));
			// A zero length leaves the stream empty, so AllocHGlobal is only reached with a length
			// above zero.
			if (Len == 0) return;
			IntPtr P = Marshal.AllocHGlobal((int)Len);
			try {
				FDataSet.Check(FDataSet.DSCursor.GetBlob(FBuffer, FFieldNo, 0, P, ref Len));
				byte[] Bytes = new byte[Len];
				Marshal.Copy(P, Bytes, 0, (int)Len);
				// Write runs through the override below, so outside dsBrowse the loaded value
				// itself sets FModified; Position 0 lets reading start at the first byte.
				Write(Bytes, 0, (int)Len);
				Position = 0;
			} finally {
				Marshal.FreeHGlobal(P);
			}
		}

		public override int Write(byte[] Buffer, int Offset, int Count) {
			int Result = base.Write(Buffer, Offset, Count);
			if (FDataSet != null && FDataSet.State != TDataSetState.dsBrowse) FModified = true;
			return Result;
		}

		public override void Dispose() {
			if (FModified && FDataSet != null) {
				// Cleared first so that a second Dispose does not write again.
				FModified = false;
				int N = (int)Size;
				// Max(1, N) keeps the allocation nonzero for an empty stream, which is still
				// written, with length 0.
				IntPtr P = Marshal.AllocHGlobal(global::System.Math.Max(1, N));
				try {
					Marshal.Copy(Memory, 0, P, N);
					FDataSet.Check(FDataSet.DSCursor.PutBlob(FBuffer, FFieldNo, 0, P, (uint)N));
				} finally {
					Marshal.FreeHGlobal(P);
				}
				FField.SetModified(true);
				FDataSet.DataEvent(TDataEvent.deFieldChange, FField);
			}
			base.Dispose();
		}
	}
}
