/*
 * Connects a data-aware grid to a dataset and manages the grid's column collection. TGridDataLink
 * receives dataset notifications (active, changed, scrolled, layout, record, editing) and forwards
 * each one to its owning grid. It also keeps a map from grid columns to dataset fields, which
 * AddMapping extends and ClearMapping empties. TDBGridColumns holds the grid's column items and
 * can rebuild them from the dataset's fields, including child fields of object fields. It reports
 * whether the columns are default or customized from the first item's IsStored flag, and it loads
 * or saves columns through a wrapper component.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Security.Permissions;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Delphi.Windows;
using Elrevia.Vcl.ActnList;
using Elrevia.Vcl.Buttons;
using Elrevia.Vcl.Clipbrd;
using Elrevia.Vcl.Consts;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Dialogs;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.ImgList;
using Elrevia.Vcl.Menus;
using Elrevia.Vcl.Printers;
using Elrevia.Vcl.StdCtrls;
using Elrevia.Vcl.ExtCtrls;
using Elrevia.Vcl.Grids;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBCtrls;
namespace Elrevia.Vcl.DBGrids
{
	public class TGridDataLink : TDataLink
	{
		/// <summary>
		/// Owning grid; every notification override below forwards to it.
		/// </summary>
		internal TCustomDBGrid FGrid;
		internal int FFieldCount;
		/// <summary>
		/// One slot per mapped grid column, holding an index into DataSet.FieldList, or -1 when no
		/// field was found; only the first FFieldCount entries are meaningful, the rest are spare
		/// capacity.
		/// </summary>
		internal int[] FFieldMap;
		/// <summary>
		/// Set by Modified and cleared after each notification that reloads data, so UpdateData
		/// writes back to the grid only when something was edited since the last reload.
		/// </summary>
		internal bool FModified;
		/// <summary>
		/// True only while UpdateData runs; the finally resets it even if the grid's UpdateData
		/// throws.
		/// </summary>
		internal bool FInUpdateData;
		/// <summary>
		/// When set, AddMapping looks fields up with FindField and records -1 for a name that is
		/// not found, instead of using FieldByName.
		/// </summary>
		internal bool FSparseMap;
		/// <summary>
		/// Starts true when there is no dataset, otherwise takes the dataset's DefaultFields; in
		/// sparse mode any unmapped column turns it false, e.g. map [0, -1, 2] gives false.
		/// </summary>
		internal bool GetDefaultFields()
		{
			int a;
			int b;
			bool Result = true;
			if (DataSet != null) Result = DataSet.DefaultFields;
			if (Result && SparseMap)
			{
				int StartValue = 0;
				a = FFieldCount - 1;
				b = StartValue;
				// The loop runs only when FFieldCount > 0; a is moved one past the last index so
				// the do-while visits b = 0 .. FFieldCount-1.
				if (a >= b)
				{
					a++;
					do
					{
						if (FFieldMap[b] < 0)
						{
							Result = false;
							break;
						}
						b++;
					} while(b != a);
				}
			}
			return Result;
		}
		/// <summary>
		/// Returns null both for an index outside 0..FFieldCount-1 and for a column whose map entry
		/// is -1.
		/// </summary>
		internal TField GetFields(int I)
		{
			if ((0 <= I) && (I < FFieldCount) && (FFieldMap[I] >= 0)) return DataSet.FieldList[FFieldMap[I]]; else return null;
		}
		protected internal override void ActiveChanged()
		{
			// Activation on a unidirectional dataset raises before the grid is told of the change.
			if (Active && (DataSource != null) && (DataSource.DataSet != null) && (DataSource.DataSet.IsUniDirectional)) Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.LoadResourceString(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetUnidirectional"), null);
			FGrid.LinkActive(Active);
			FModified = false;
		}
		protected internal void BuildAggMap()
		{
		}
		protected internal override void DataSetChanged()
		{
			FGrid.DataChanged();
			FModified = false;
		}
		protected internal override void DataSetScrolled(int Distance) { FGrid.Scroll(Distance); }
		/// <summary>
		/// The editor opens only if the grid accepted the field as its selection (it has a column
		/// for it) and focus could be acquired.
		/// </summary>
		protected internal override void FocusControl([In] TField Field)
		{
			if (Field != null)
			{
				FGrid.SelectedField = Field;
				if (FGrid.SelectedField == Field && FGrid.AcquireFocus()) FGrid.ShowEditor();
			}
		}
		protected internal override void EditingChanged() { FGrid.EditingChanged(); }
		protected internal virtual bool IsAggRow(int Value) { return false; }
		protected internal override void LayoutChanged()
		{
			// FLayoutFromDataset is forced true during the grid's relayout and the earlier value
			// is put back even on an exception, so a nested call does not clear an outer caller's
			// setting.
			bool SaveFromDataset = FGrid.FLayoutFromDataset;
			FGrid.FLayoutFromDataset = true;
			try
			{
				FGrid.LayoutChanged();
			}
			finally { FGrid.FLayoutFromDataset = SaveFromDataset; }
			base.LayoutChanged();
		}
		protected internal override int MoveBy(int Distance) { return base.MoveBy(Distance); }
		protected internal override void RecordChanged([In] TField Field)
		{
			FGrid.RecordChanged(Field);
			FModified = false;
		}
		protected internal override void UpdateData()
		{
			this.FInUpdateData = true;
			try
			{
				if (FModified) FGrid.UpdateData();
				FModified = false;
			}
			finally { this.FInUpdateData = false; }
		}
		/// <summary>
		/// Same -1 result for an out-of-range column as for an unmapped one, so callers need only
		/// one check.
		/// </summary>
		protected internal int GetMappedIndex(int ColIndex)
		{
			if ((0 <= ColIndex) && (ColIndex < FFieldCount)) return FFieldMap[ColIndex]; else return -1;
		}
		public TGridDataLink(TCustomDBGrid AGrid)
		{
			FGrid = AGrid;
			VisualControl = true;
		}
		public override void Dispose()
		{
			// The Disposed_ guard makes repeated Dispose calls do nothing after the first.
			if (!Disposed_)
			{
				ClearMapping();
				base.Dispose();
				Disposed_ = true;
			}
		}
		public bool AddMapping([In] string FieldName)
		{
			int I;
			int[] newMapping;
			TField Field;
			bool Result = true;
			// Guards the capacity cap used below before any field lookup or growth.
			if (FFieldCount >= 268435455) Unit.RaiseGridError(Elrevia.Delphi.System.Unit.LoadResourceString(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:STooManyColumns"));
			if (SparseMap) Field = DataSet.FindField(FieldName); else Field = DataSet.FieldByName(FieldName);
			// Grows the array only when it is full: capacity goes 0 -> 8 -> 16 -> 32 and so on,
			// capped at 268435455, and existing entries are copied over.
			if (FFieldCount == (FFieldMap != null ? FFieldMap.Length : 0))
			{
				I = FFieldMap != null ? FFieldMap.Length : 0;
				if (I == 0) I = 8; else I += I;
				if (I < FFieldCount) I = FFieldCount + 1;
				if (I > 268435455) I = 268435455;
				newMapping = new int[I];
				if (FFieldMap != null) System.Array.Copy(FFieldMap, newMapping, FFieldMap.Length < I ? FFieldMap.Length : I);
				FFieldMap = newMapping;
			}
			if (Field != null)
			{
				FFieldMap[FFieldCount] = DataSet.FieldList.IndexOfObject(Field);
				// Registers the grid for notification when this field is freed.
				Field.FreeNotification(FGrid);
			}
			else FFieldMap[FFieldCount] = -1;
			// Result is never set to false here, so AddMapping returns true whenever it returns
			// normally.
			FFieldCount++;
			return Result;
		}
		/// <summary>
		/// Drops the whole array, so the next AddMapping starts again from capacity 8.
		/// </summary>
		public void ClearMapping()
		{
			FFieldMap = null;
			FFieldCount = 0;
		}
		public void Modified() { FModified = true; }
		/// <summary>
		/// If edits are pending, it reloads the record through RecordChanged(null), which also
		/// clears FModified; otherwise it cancels the dataset's current operation.
		/// </summary>
		public void Reset()
		{
			if (FModified) RecordChanged(null);
			else DataSet.Cancel();
		}
		[Browsable(false)]
		public bool DefaultFields { get { return GetDefaultFields(); } }
		[Browsable(false)]
		public int FieldCount { get { return FFieldCount; } }
		[IndexerName("Fields")]
		[Browsable(false)]
		public TField this[int I] { get { return GetFields(I); } }
		[Browsable(false)]
		public bool SparseMap { get { return FSparseMap; } set { FSparseMap = value; } }
		[Browsable(false)]
		public TCustomDBGrid Grid { get { return FGrid; } }
		/// <summary>
		/// Forces the Unit class constructor to run before this type is used.
		/// </summary>
		static TGridDataLink() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class TGridDataLinkTypeInfo : TDataLink.DataLinkClass
		{
			public static TGridDataLink.TGridDataLinkTypeInfo DefaultInstance;
			public TGridDataLinkTypeInfo() { FInstanceTypeHandle = typeof(TGridDataLink).TypeHandle; FClassParent = TDataLink.DataLinkClass.DataLinkInstance; }
			static TGridDataLinkTypeInfo() { DefaultInstance = new TGridDataLink.TGridDataLinkTypeInfo();
			RuntimeHelpers.RunClassConstructor(typeof(TGridDataLink).TypeHandle); }
			/// <summary>
			/// Factory used through the type-info object to build a link for a given grid.
			/// </summary>
			public virtual object CreateInstance(TCustomDBGrid AGrid) { return new TGridDataLink(AGrid); }
		}
	}
	public class TDBGridColumns : TCollection
	{
		/// <summary>
		/// Grid that owns this collection; Update and RebuildColumns call back into it.
		/// </summary>
		internal TCustomDBGrid FGrid;
		internal TColumn GetColumn(int Index) { return base[Index] as TColumn; }
		/// <summary>
		/// Columns added this way get IsStored false, which GetState reads as the default state.
		/// </summary>
		internal TColumn InternalAdd()
		{
			TColumn Result = Add();
			Result.IsStored = false;
			return Result;
		}
		/// <summary>
		/// Copies the value's properties into the existing item through Assign instead of replacing
		/// the item.
		/// </summary>
		internal void SetColumn(int Index, [In] TColumn Value) { this[Index].Assign(Value); }
		internal void SetState([In] TDBGridColumnsState NewState)
		{
			// No-op when the state is unchanged; switching to default clears all columns, any
			// other state rebuilds them from the dataset.
			if (NewState != State)
			switch (NewState)
			{
				case TDBGridColumnsState.csDefault: Clear();
				break;
				default: RebuildColumns();
				break;
			}
		}
		internal TDBGridColumnsState GetState()
		{
			// An empty collection counts as default, and only the first item's IsStored flag
			// decides.
			if ((this.Count > 0) && this[0].IsStored) return TDBGridColumnsState.csCustomized; else return TDBGridColumnsState.csDefault;
		}
		protected internal override MarshalByRefObject GetOwner() { return FGrid; }
		protected internal override void Update(TCollectionItem Item)
		{
			// Changes are ignored while the grid is loading; a null item means the whole
			// collection changed and triggers a full relayout.
			if ((FGrid != null) && ((TComponentHelper.get_ComponentState(FGrid) & TComponentState.csLoading) == 0))
			if (Item == null) FGrid.LayoutChanged();
			else
			{
				int ACol;
				// Converts the item's collection index to the grid's raw column index, then
				// repaints that column and copies the item's width into it.
				ACol = FGrid.DataToRawColumn(Item.Index);
				FGrid.InvalidateCol(ACol);
				FGrid[ACol] = (Item as TColumn).Width;
			}
		}
		public TDBGridColumns([In] TCustomDBGrid Grid, [In] TColumn.ColumnClassInfo ColumnClass): base(ColumnClass) { this.FGrid = Grid; }
		public TColumn Add() { return base.Add() as TColumn; }
		public void LoadFromFile([In] string Filename)
		{
			TFileStream S = new TFileStream(Filename, Elrevia.Vcl.SysUtils.Unit.fmOpenRead);
			try
			{
				LoadFromStream(S);
			}
			finally { S.Free(); }
		}
		/// <summary>
		/// Reads into a temporary collection created by the grid and copies it in with Assign, so a
		/// read failure leaves this collection untouched; the temporary collection and the wrapper
		/// are freed in either case.
		/// </summary>
		public void LoadFromStream([In] TStream S)
		{
			TColumnsWrapper Cols = new TColumnsWrapper(null)  ;
			try
			{
				Cols.Columns = FGrid.CreateColumns();
				S.ReadComponent(Cols);
				Assign(Cols.Columns);
			}
			finally
			{
				Cols.Columns.Free();
				Cols.Free();
			}
		}
		public void RestoreDefaults()
		{
			// BeginUpdate/EndUpdate groups the per-column resets, and the finally makes sure
			// EndUpdate runs even if a reset throws.
			BeginUpdate();
			try
			{
				int I;
				int StopValue = Count - 1;
				int StartValue = 0;
				I = StartValue;
				if (I <= StopValue)
				{
					StopValue++;
					do
					{
						this[I].RestoreDefaults();
						I = unchecked((I + 1));
					} while(I != StopValue);
				}
			}
			finally { EndUpdate(); }
		}
		public void RebuildColumns()
		{
			// Without a grid, data source or dataset the columns are only cleared; otherwise
			// clearing and re-adding happen inside BeginLayout/EndLayout.
			if ((FGrid != null) && (FGrid.DataSource != null) && (FGrid.DataSource.DataSet != null))
			{
				FGrid.BeginLayout();
				try
				{
					Clear();
					AddFields(this, FGrid.DataSource.DataSet.Fields, 0);
				}
				finally { FGrid.EndLayout(); }
			}
			else Clear();
		}
		public void SaveToFile([In] string Filename)
		{
			TStream S = new TFileStream(Filename, Elrevia.Vcl.Classes.Unit.fmCreate);
			try
			{
				SaveToStream(S);
			}
			finally { S.Free(); }
		}
		/// <summary>
		/// The wrapper only points at this collection, so the finally frees the wrapper but not the
		/// columns.
		/// </summary>
		public void SaveToStream([In] TStream S)
		{
			TColumnsWrapper Cols = new TColumnsWrapper(null)  ;
			try
			{
				Cols.Columns = this;
				S.WriteComponent(Cols);
			}
			finally { Cols.Free(); }
		}
		[Browsable(false)]
		public TDBGridColumnsState State { get { return GetState(); } [param: In] set { SetState(value); } }
		[Browsable(false)]
		public TCustomDBGrid Grid { get { return FGrid; } }
		[IndexerName("Items")]
		[Browsable(false)]
		public TColumn this[int Index] { get { return GetColumn(Index); } [param: In] set { SetColumn(Index, value); } }
		static TDBGridColumns() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }
		/// <summary>
		/// Adds one column per field, named by FullName; a field typed from ftADT up to but not
		/// including ftReference also gets its child fields added right after it, so an object
		/// field with two children yields three columns in order.
		/// </summary>
		private static void AddFields([In] TDBGridColumns Self, [In] TFields Fields, int Depth)
		{
			Depth = unchecked((Depth + 1));
			int StopValue = Fields.Count - 1;
			int StartValue = 0;
			int I;
			I = StartValue;
			if (I <= StopValue)
			{
				StopValue++;
				do
				{
					Self.Add().FieldName = Fields[I].FullName;
					TFieldType FieldType;
					FieldType = Fields[I].DataType;
					if ((FieldType >= TFieldType.ftADT) && (FieldType < TFieldType.ftReference)) AddFields(Self, ((TObjectField) Fields[I]).Fields, Depth);
					I = unchecked((I + 1));
				} while(I != StopValue);
			}
		}
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class TDBGridColumnsTypeInfo : TCollection.CollectionMetaClass
		{
			public static TDBGridColumns.TDBGridColumnsTypeInfo DefaultInstance;
			public TDBGridColumnsTypeInfo() { FInstanceTypeHandle = typeof(TDBGridColumns).TypeHandle; FClassParent = TCollection.CollectionMetaClass.DefaultInstance; }
			static TDBGridColumnsTypeInfo() { DefaultInstance = new TDBGridColumns.TDBGridColumnsTypeInfo();
			RuntimeHelpers.RunClassConstructor(typeof(TDBGridColumns).TypeHandle); }
			public virtual object CreateInstance(TCustomDBGrid Grid, TColumn.ColumnClassInfo ColumnClass) { return new TDBGridColumns(Grid, ColumnClass); }
		}
	}
}
