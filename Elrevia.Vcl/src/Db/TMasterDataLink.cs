using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Contnrs;

namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// Links a detail dataset to the master's fields named in FieldNames (';'-separated). When the
	/// master scrolls or one of those fields changes, OnMasterChange runs; when the link goes
	/// inactive while it has fields, OnMasterDisable runs.
	/// </summary>
	public class TMasterDataLink
		: TDetailDataLink
	{
		internal TDataSet FDataSet;
		internal string FFieldNames = "";
		internal TObjectList FFields;
		internal TNotifyEvent FOnMasterChange;
		internal TNotifyEvent FOnMasterDisable;

		public TMasterDataLink(TDataSet DataSet) : base()
		{
			FDataSet = DataSet;
			FFields = new TObjectList(false);
		}

		protected internal override TDataSet GetDetailDataSet() => FDataSet;

		internal void UpdateFields()
		{
			FFields.Clear();
			if (Active && Elrevia.Delphi.System.Unit.bgv(FFieldNames, "") != 0)
			{
				try
				{
					DataSet.GetFieldList(FFields, FFieldNames);
				}
				catch (Exception)
				{
					FFields.Clear();
					throw;
				}
			}
		}

		protected internal override void ActiveChanged()
		{
			UpdateFields();
			if (Active)
			{
				if (FFields.Count > 0) FOnMasterChange?.Invoke(this);
			}
			else if (FOnMasterDisable != null)
				FOnMasterDisable(this);
		}

		protected internal override void LayoutChanged() => ActiveChanged();

		/// <summary>
		/// A change of the whole record (Field null) or of a linked field counts, unless the
		/// master is entering a key.
		/// </summary>
		protected internal override void RecordChanged([In] TField Field)
		{
			if (DataSource != null && DataSource.State != TDataSetState.dsSetKey && FFields.Count > 0
				&& (Field == null || FFields.IndexOf(Field) >= 0))
				FOnMasterChange?.Invoke(this);
		}

		protected internal override void CheckBrowseMode()
		{
			if (FDataSet != null && FDataSet.State == TDataSetState.dsSetKey) FDataSet.Refresh();
			base.CheckBrowseMode();
		}

		internal void SetFieldNames([In] string Value)
		{
			if (Elrevia.Delphi.System.Unit.bgv(FFieldNames, Value) != 0)
			{
				FFieldNames = Value;
				ActiveChanged();
			}
		}

		public string FieldNames
		{
			get => FFieldNames;
			set => SetFieldNames(value);
		}

		[Browsable(false)]
		public TList Fields => FFields;

		public TNotifyEvent get_OnMasterChange() => FOnMasterChange;
		public void set_OnMasterChange(TNotifyEvent Value) => FOnMasterChange = Value;
		public TNotifyEvent get_OnMasterDisable() => FOnMasterDisable;
		public void set_OnMasterDisable(TNotifyEvent Value) => FOnMasterDisable = Value;

		public override void Dispose()
		{
			if (!Disposed_)
			{
				FFields.Clear();
				base.Dispose();
			}
		}

		static TMasterDataLink()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
	}
}
