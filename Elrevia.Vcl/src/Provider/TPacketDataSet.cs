/*
 * A client dataset that providers use to hold a packet or a delta and to expose three versions of
 * a record: old, current and new values. Two extra record buffers are allocated on open and freed
 * on close. InitAltRecBuffers points the dataset's alternate buffers at them for the active
 * record. Setting WritingCurValues sends field writes into the current-values buffer, and clearing
 * it rebuilds the alternates, which is how both AssignCurValues overloads work. Change and scroll
 * events drop the current values, so they apply only to the record where they were written.
 */
using System;
using Elrevia.Vcl;
using Elrevia.Vcl.Db;
using System.ComponentModel;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.DBClient;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Provider
{
	public class TPacketDataSet : TCustomClientDataSet
	{
		/// <summary>
		/// Holds a copy of the older version of the record for InitAltRecBuffers.
		/// </summary>
		internal IntPtr FOldRecBuf;
		/// <summary>
		/// Receives field writes while WritingCurValues is true.
		/// </summary>
		internal IntPtr FCurRecBuf;
		/// <summary>
		/// Zero means the active record has no current values; otherwise it points at FCurRecBuf.
		/// </summary>
		internal IntPtr FCurValues; // buffer pointer
		internal bool FUseCurValues;
		internal bool FWritingCurValues;
		internal bool FNewValuesModified;
		/// <summary>
		/// Reads the exclude-metadata property through a 4-byte unmanaged buffer, freed in finally;
		/// metadata is streamed when the value is zero.
		/// </summary>
		internal bool GetStreamMetaData()
		{
			IntPtr buffer = Marshal.AllocHGlobal(4);
			try
			{
				DSBase.GetProp(Elrevia.Vcl.DSIntf.DSProp.dspropDONTINCLMETADATA, buffer);
				return Marshal.ReadInt32(buffer) == 0;
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}
		internal void SetStreamMetaData(bool Value)
		{
			// The stored property is the inverse: true writes 0 and false writes 1.
			DSBase.SetProp(Elrevia.Vcl.DSIntf.DSProp.dspropDONTINCLMETADATA, Value ? 0u : 1u);
		}
		/// <summary>
		/// Turning writing on points FCurValues at FCurRecBuf and reinitializes it, so every field
		/// starts blank. Turning it off rebuilds the alternate buffers with the modified check. The
		/// flag is set only after the buffers are ready.
		/// </summary>
		internal void SetWritingCurValues([System.Runtime.InteropServices.In] bool Value)
		{
			if (Value)
			{
				FCurValues = FCurRecBuf;
				InitRecord(FCurValues);
			}
			else
				InitAltRecBuffers(true);
			FWritingCurValues = Value;
		}
		/// <summary>
		/// A dataset change or scroll invalidates the current values and the new-values flag, which
		/// belong to the previous record.
		/// </summary>
		protected internal override void DataEvent(TDataEvent Event, object Info)
		{
			if (Event == TDataEvent.deDataSetChange || Event == TDataEvent.deDataSetScroll)
			{
				FNewValuesModified = false;
				FCurValues = IntPtr.Zero;
			}
			base.DataEvent(Event, Info);
		}
		[return: Elrevia.Vcl.Variants.Variant]
		protected internal override object GetStateFieldValue(TDataSetState State, TField Field)
		{
			// With UseCurValues on and current values present, reading OldValue returns the
			// current value, and it falls back to the stored old value when the current one is
			// clear.
			if (FUseCurValues && State == TDataSetState.dsOldValue && HasCurValues())
			{
				object value = base.GetStateFieldValue(TDataSetState.dsCurValue, Field);
				if (!Elrevia.Vcl.Variants.Unit.VarIsClear(value))
					return value;
			}
			return base.GetStateFieldValue(State, Field);
		}
		protected internal override void InternalClose()
		{
			base.InternalClose();
			FreeRecordBuffer(ref FOldRecBuf);
			FreeRecordBuffer(ref FCurRecBuf);
		}
		/// <summary>
		/// After the base open, both extra buffers are allocated. The metadata semantics property
		/// keeps only bit 8 and is written back, so a read of 13 (binary 1101) is stored as 8.
		/// </summary>
		protected internal override void InternalOpen()
		{
			base.InternalOpen();
			FOldRecBuf = AllocRecordBuffer();
			FCurRecBuf = AllocRecordBuffer();
			uint semantics;
			IntPtr buffer = Marshal.AllocHGlobal(4);
			try
			{
				DSBase.GetProp(Elrevia.Vcl.DSIntf.DSProp.dspropMD_SEMANTICS, buffer);
				semantics = (uint)(Marshal.ReadInt32(buffer) & 8);
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
			DSBase.SetProp(Elrevia.Vcl.DSIntf.DSProp.dspropMD_SEMANTICS, semantics);
		}
		protected internal override void InternalInitRecord(IntPtr Buffer)
		{
			base.InternalInitRecord(Buffer);
			// Field numbers here run from 1 to FieldCount; every field is marked blank in the new
			// buffer.
			for (int i = 1; i <= FieldCount; i++)
				DSBase.PutBlank(Buffer, 0u, (uint)i, 2u);
		}
		protected internal override void SetFieldData(TField Field, IntPtr Buffer)
		{
			// Any write made while in the new-value state sets NewValuesModified.
			if (State == TDataSetState.dsNewValue)
				FNewValuesModified = true;
			if (FWritingCurValues)
				Check(DSCursor.PutField(FCurRecBuf, (uint)Field.FieldNo, Buffer));
			else
				base.SetFieldData(Field, Buffer);
		}
		protected internal bool WritingCurValues {
			get {
				return FWritingCurValues;
			}
			[param: System.Runtime.InteropServices.In]
			set {
				SetWritingCurValues(value);
			}
		}
		public TPacketDataSet(Component AOwner) : base(AOwner)
		{
			// Fetch on demand is turned off for every packet dataset.
			FetchOnDemand = false;
		}
		/// <summary>
		/// For each field found by name in Source, blob, bytes and varbytes fields are skipped. A
		/// source value is copied only when it differs from the old value and the new value is
		/// clear or also differs. With old 5 and source 7, a new value of 7 skips the copy, while a
		/// clear new value copies 7. Writing is switched off in finally, even on an exception.
		/// </summary>
		public void AssignCurValues(TDataSet Source)
		{
			WritingCurValues = true;
			try
			{
				for (int i = 0; i < FieldCount; i++)
				{
					TField field = Fields[i];
					TField sourceField = Source.FindField(field.FieldName);
					if (sourceField != null && !(Elrevia.Delphi.System.Unit.ClassOf(field) as TField.TFieldClass).IsBlob())
					{
						TFieldType dataType = field.DataType;
						if (dataType != TFieldType.ftBytes && dataType != TFieldType.ftVarBytes)
						{
							if (Elrevia.Vcl.Variants.VariantHelper.op_Inequality(field.OldValue, sourceField.Value))
							{
								object newValue = field.NewValue;
								if (Elrevia.Vcl.Variants.Unit.VarIsClear(newValue) || Elrevia.Vcl.Variants.VariantHelper.op_Inequality(newValue, sourceField.Value))
									field.Assign(sourceField);
							}
						}
					}
				}
			}
			finally
			{
				WritingCurValues = false;
			}
		}
		/// <summary>
		/// A Null or empty array clears the current values. Each element is either a two-item array
		/// of field name and value, or a plain value matched to Fields by its array index. Clear
		/// values and values equal to the old value are skipped.
		/// </summary>
		public void AssignCurValues([System.Runtime.InteropServices.In] [Elrevia.Vcl.Variants.Variant] object CurValues)
		{
			WritingCurValues = true;
			object curValue = null;
			try
			{
				if (Elrevia.Vcl.Variants.Unit.VarIsNull(CurValues) || Elrevia.Vcl.Variants.Unit.VarIsArray(CurValues) && (CurValues as Array).Length == 0)
				{
					FCurValues = IntPtr.Zero;
				}
				else
				{
					int high = Elrevia.Vcl.Variants.Unit.VarArrayHighBound(CurValues, 1);
					for (int i = Elrevia.Vcl.Variants.Unit.VarArrayLowBound(CurValues, 1); i <= high; i++)
					{
						TField field;
						object item = Elrevia.Vcl.Variants.VariantHelper.get_Items(CurValues, new int[] { i });
						if (Elrevia.Vcl.Variants.Unit.VarIsArray(item))
						{
							curValue = Elrevia.Vcl.Variants.VariantHelper.get_Items(item, new int[] { 1 });
							field = FieldByName(Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Elrevia.Vcl.Variants.VariantHelper.get_Items(item, new int[] { 0 })));
						}
						else
						{
							curValue = item;
							field = Fields[i];
						}
						if (!Elrevia.Vcl.Variants.Unit.VarIsClear(curValue) && Elrevia.Vcl.Variants.VariantHelper.op_Inequality(field.OldValue, curValue))
							field.Value = curValue;
					}
				}
			}
			finally
			{
				WritingCurValues = false;
			}
		}
		public void CreateFromDelta(TPacketDataSet Source)
		{
			Elrevia.Vcl.DSIntf.IDSBase clone = null;
			// Check on Source raises an error if cloning its underlying dataset fails; this
			// dataset then adopts the clone and opens it.
			Source.Check(Source.DSBase.Clone(2u, true, false, ref clone));
			DSBase = clone;
			Open();
		}
		public bool HasCurValues()
		{
			return FCurValues != IntPtr.Zero;
		}
		/// <summary>
		/// Returns true at the first field whose current and new values are both set and differ:
		/// current 3 with new 4 is a conflict, but current 3 with a clear new value is not.
		/// </summary>
		public bool HasMergeConflicts()
		{
			for (int i = 0; i < FieldCount; i++)
			{
				TField field = Fields[i];
				object curValue = field.CurValue;
				if (!Elrevia.Vcl.Variants.Unit.VarIsClear(curValue))
				{
					object newValue = field.NewValue;
					if (!Elrevia.Vcl.Variants.Unit.VarIsClear(newValue) && !Elrevia.Vcl.Variants.VariantHelper.op_Equality(curValue, newValue))
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Unmodified or deleted rows are copied into the old buffer. With CheckModified set, an
		/// unmodified row moves on to the next row and stays there only if that row is modified, so
		/// the pair serve as the old and new versions; otherwise the saved RecNo is restored.
		/// Inserted rows use the active buffer for both old and new.
		/// </summary>
		public void InitAltRecBuffers([System.Runtime.InteropServices.DefaultParameterValue(true)] bool CheckModified)
		{
			TUpdateStatus status = UpdateStatus();
			if (status == TUpdateStatus.usUnmodified || status == TUpdateStatus.usDeleted)
				GetCurrentRecord(FOldRecBuf);
			if (CheckModified && UpdateStatus() == TUpdateStatus.usUnmodified)
			{
				int recNo = RecNo;
				Next();
				if (UpdateStatus() != TUpdateStatus.usModified)
					RecNo = recNo;
			}
			if (UpdateStatus() == TUpdateStatus.usInserted)
				SetAltRecBuffers(ActiveBuffer(), ActiveBuffer(), FCurValues);
			else
				SetAltRecBuffers(FOldRecBuf, ActiveBuffer(), FCurValues);
		}
		/// <summary>
		/// Anything other than inserted or deleted, including unmodified, reports ukModify.
		/// </summary>
		public TUpdateKind UpdateKind()
		{
			switch (UpdateStatus())
			{
				case TUpdateStatus.usInserted:
					return TUpdateKind.ukInsert;
				case TUpdateStatus.usDeleted:
					return TUpdateKind.ukDelete;
			}
			return TUpdateKind.ukModify;
		}
		[BrowsableAttribute(false)]
		public bool NewValuesModified {
			get {
				return FNewValuesModified;
			}
		}
		[System.ComponentModel.BrowsableAttribute(false)]
		public bool StreamMetaData {
			get {
				return GetStreamMetaData();
			}
			set {
				SetStreamMetaData(value);
			}
		}
		[System.ComponentModel.BrowsableAttribute(false)]
		public bool UseCurValues {
			get {
				return FUseCurValues;
			}
			set {
				FUseCurValues = value;
			}
		}
		[System.Runtime.InteropServices.ComVisibleAttribute(false)]
		[System.CLSCompliantAttribute(false)]
		public class PacketDataSetFactory : TCustomClientDataSet.TCustomClientDataSetClass
		{
			public static TPacketDataSet.PacketDataSetFactory Instance;
			public PacketDataSetFactory()
			{
				FInstanceTypeHandle = typeof(TPacketDataSet).TypeHandle;
				FClassParent = TCustomClientDataSet.TCustomClientDataSetClass.Metaclass;
			}
			static PacketDataSetFactory()
			{
				Instance = new TPacketDataSet.PacketDataSetFactory();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TPacketDataSet).TypeHandle);
			}
			public override object CreateInstance(Component AOwner)
			{
				return new TPacketDataSet(AOwner);
			}
		}
	}
}
