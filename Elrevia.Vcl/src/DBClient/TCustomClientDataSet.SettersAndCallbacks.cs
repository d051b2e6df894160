using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DSIntf;
using Elrevia.Vcl.Midas;
using Elrevia.Vcl.Variants;

namespace Elrevia.Vcl.DBClient {
	/// <summary>
	/// The members of TCustomClientDataSet that its other parts call and no part defines: opening the
	/// cursor, the property setters, key buffers, index descriptors, saved packets, change log
	/// control, the engine's callbacks (calculated fields, notification, reconcile) and aggregates.
	/// </summary>
	public partial class TCustomClientDataSet {
		// The engine keeps the callbacks it is given; the delegates live as long as the dataset.
		internal pfDSCalcField FCalcFieldsProc;
		internal pfCHANGECallBack FNotifyProc;

		/// <summary>
		/// Opens a cursor on the base (a copy of the source's cursor for a clone), makes the fields,
		/// lays out the record buffers and puts back the index, filters, status filter and
		/// aggregates.
		/// </summary>
		protected internal override void InternalOpen() {
			DSProps Props = new DSProps();
			Props.__Initialize__();
			DSCursor = CreateDSCursor(FCloneSource != null ? FCloneSource.DSCursor : null);
			FieldDefs.Updated = false;
			FieldDefs.Update();
			IndexDefs.Updated = false;
			if (DefaultFields) CreateFields();
			BindFields(true);
			CheckFieldProps();
			if (FCloneSource == null) SetupInternalCalcFields(true);
			Check(DSCursor.GetCursorProps(ref Props));
			FCanModify = !(bool)Props.bReadOnly;
			FAggFieldsUpdated = new TBits();
			FAggFieldsUpdated.Size = global::System.Math.Max(FieldDefList.Count, FieldCount);
			if (!FAggFieldsInit) InitAggregateFields(this);
			InitBufferPointers(true);
			AllocKeyBuffers();
			if (FStatusFilter != 0) Check(DSCursor.SetProp(CURProp.curpropSTATUS_FILTER, (uint)FStatusFilter));
			if (!string.IsNullOrEmpty(FIndexName)) SwitchToIndex(IndexOrderName(FIndexName, FFieldsIndex));
			else GetIndexInfo("");
			if (Filtered && FCloneSource == null) ActivateFilters();
			ResetAllAggs(FAggregatesActive);
		}

		/// <summary>
		/// The engine's index behind IndexName or IndexFieldNames; a field list gets an index of its
		/// own, named by the list, made when it is first used.
		/// </summary>
		internal string IndexOrderName(string Value, bool FieldsIndex) {
			if (!FieldsIndex || string.IsNullOrEmpty(Value)) return Value;
			string Name = Value.Length > 31 ? Value.Substring(0, 31) : Value;
			DSIDXDesc Desc = new DSIDXDesc();
			Desc.__Initialize__();
			EncodeIndexDesc(ref Desc, Name, Value, "", "", default(TIndexOptions));
			Check(DSBase.CreateIndex(ref Desc));
			return Name;
		}

		internal void SetIndex(string Value, bool FieldsIndex) {
			if (Active) {
				CheckBrowseMode();
				UpdateCursorPos();
				if (Value != FIndexName || FieldsIndex != FFieldsIndex) {
					SwitchToIndex(IndexOrderName(Value, FieldsIndex));
					FIndexName = Value;
					FFieldsIndex = FieldsIndex;
					ResetAllAggs(FAggregatesActive);
					Resync(default(TResyncMode));
				}
			}
			FIndexName = Value;
			FFieldsIndex = FieldsIndex;
		}

		internal void SetIndexName(string Value) { SetIndex(Value, false); }

		internal void SetIndexFieldNames(string Value) { SetIndex(Value, true); }

		internal void SetIndexDefs(TIndexDefs Value) { IndexDefs.Assign(Value); }

		internal void SetFileName(string Value) { FFileName = Value; }

		internal void SetReadOnly(bool Value) { FReadOnly = Value; }

		internal void SetDisableStringTrim(bool Value) { FDisableStringTrim = Value; }

		internal void SetProviderEOF(bool Value) { FProviderEOF = Value; }

		internal void SetParams(TParams Value) { FParams.Assign(Value); }

		internal void SetMasterFields(string Value) { FMasterLink.FieldNames = Value; }

		internal void SetDataSource(TDataSource Value) {
			if (IsLinkedTo(Value)) Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SCircularDataLink"), this);
			FMasterLink.DataSource = Value;
		}

		/// <summary>A new provider name drops the server interface and, outside loading, the saved packet.</summary>
		internal void SetProviderName(string Value) {
			if (Value == FProviderName) return;
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0) {
				CheckInactive();
				ClearSavedPacket();
			}
			FAppServer = null;
			FProviderName = Value;
		}

		/// <summary>As SetRemoteServer: a broker and a remote server exclude each other.</summary>
		internal void SetConnectionBroker(TConnectionBroker Value) {
			if (object.Equals(Value, FConnectionBroker)) return;
			if (Value != null && RemoteServer != null) SetRemoteServer(null);
			AppServer = null;
			if (FConnectionBroker != null) FConnectionBroker.UnRegisterClient(this);
			FConnectionBroker = Value;
			if (Value != null) {
				CheckInactive();
				Value.RegisterClient(this, null);
				ClearSavedPacket();
				TComponentHelper.FreeNotification(Value, this);
			}
		}

		internal void SetDSBase(IDSBase Value) {
			if (Value == null) { FDSBase = null; return; }
			if (FDSBase == null) FDSBase = new TDSBaseWrapper();
			FDSBase.FDSBase = Value;
		}

		internal void SetDSCursor(IDSCursor Value) {
			if (Value == null) { FDSCursor = null; return; }
			if (FDSCursor == null) FDSCursor = new TCursorWrapper();
			FDSCursor.FCursor = Value;
		}

		/// <summary>Copies the key state and the key record; Dest keeps its own buffer.</summary>
		protected internal void CopyKeyBuffer(TKeyBuffer Source, ref TKeyBuffer Dest) {
			IntPtr Data = Dest.Data;
			if (Data != IntPtr.Zero && Source.Data != IntPtr.Zero && FRecordSize > 0) {
				byte[] Bytes = new byte[FRecordSize];
				Marshal.Copy(Source.Data, Bytes, 0, FRecordSize);
				Marshal.Copy(Bytes, 0, Data, FRecordSize);
			}
			Dest = Source;
			Dest.Data = Data;
		}

		/// <summary>The reverse of EncodeIndexDesc: names, descending and case-insensitive fields, options.</summary>
		internal void DecodeIndexDesc(DSIDXDesc IndexDesc, ref string Name, ref string Fields, ref string DescFields, ref string CaseInsFields, ref TIndexOptions Options) {
			Name = IndexDesc.szName;
			Fields = ""; DescFields = ""; CaseInsFields = "";
			Options = default(TIndexOptions);
			int NDesc = 0, NCase = 0;
			for (int I = 0; I < IndexDesc.iFields; I++) {
				string FieldName = FieldDefList[IndexDesc.iKeyFields[I] - 1].Name;
				Fields = Fields == "" ? FieldName : Fields + ";" + FieldName;
				if (IndexDesc.bDescending[I] != 0) { NDesc++; DescFields = DescFields == "" ? FieldName : DescFields + ";" + FieldName; }
				if (IndexDesc.bCaseInsensitive[I] != 0) { NCase++; CaseInsFields = CaseInsFields == "" ? FieldName : CaseInsFields + ";" + FieldName; }
			}
			if ((int)IndexDesc.bUnique != 0) Options |= TIndexOptions.ixUnique;
			if (IndexDesc.iFields > 0 && NDesc == IndexDesc.iFields) { Options |= TIndexOptions.ixDescending; DescFields = ""; }
			if (IndexDesc.iFields > 0 && NCase == IndexDesc.iFields) { Options |= TIndexOptions.ixCaseInsensitive; CaseInsFields = ""; }
		}

		/// <summary>Streams the data into the saved packet in the given format (the engine's stream mode).</summary>
		protected internal void SaveDataPacket(TDataPacketFormat Format) {
			if (FSavedPacket == null) FSavedPacket = new TDataPacketWrapper(); else ClearSavedPacket();
			DSBase.SetProp(DSProp.dspropXML_STREAMMODE, (uint)Format);
			Check(DSBase.StreamDS(out FSavedPacket.FPacket));
		}

		internal void ReadData(TStream Stream) { ReadDataPacket(Stream, true); }

		internal void WriteData(TStream Stream) { WriteDataPacket(Stream, true, TDataPacketFormat.dfBinary); }

		/// <summary>A packet (a byte array) becomes the dataset's data: closed, then opened on it; Null leaves it closed.</summary>
		internal void SetData([OleVariant] object Value) {
			Close();
			ClearSavedPacket();
			if (!Elrevia.Vcl.Variants.Unit.VarIsNull(Value) && !Elrevia.Vcl.Variants.Unit.VarIsEmpty(Value)) {
				if (FSavedPacket == null) FSavedPacket = new TDataPacketWrapper();
				FSavedPacket.FPacket = Elrevia.Vcl.DSIntf.Unit.VarToDataPacket(Value);
				Open();
			}
		}

		internal string GetXMLData() {
			string Result = "";
			if (Active) {
				SaveDataPacket(TDataPacketFormat.dfXML);
				object V = null;
				Elrevia.Vcl.DSIntf.Unit.DataPacketToVariant(FSavedPacket.FPacket, ref V);
				ClearSavedPacket();
				Result = Elrevia.Vcl.DSIntf.Unit.VariantArrayToString(V);
			}
			return Result;
		}

		internal void SetXMLData(string Value) { SetData(Elrevia.Vcl.DSIntf.Unit.StringToVariantArray(Value)); }

		internal void SetLogChanges(bool Value) {
			CheckBrowseMode();
			Check(DSBase.SetProp(DSProp.dspropLOGCHANGES, Value ? 1u : 0u));
		}

		/// <summary>Undoes the change log back to the save point (0: every change).</summary>
		internal void SetSavePoint(int Value) {
			Cancel();
			CheckBrowseMode();
			Check(DSBase.RollBack(Value));
			Resync(default(TResyncMode));
		}

		/// <summary>Shows only records whose update status is in the set (empty: all that are not deleted).</summary>
		internal void SetStatusFilter(TUpdateStatusSet Value) {
			if (Active) {
				CheckBrowseMode();
				Check(DSCursor.SetProp(CURProp.curpropSTATUS_FILTER, (uint)Value));
				FStatusFilter = Value;
				First();
			}
			FStatusFilter = Value;
		}

		/// <summary>Internal calculated fields are filled by the engine through CalcFieldsCallBack.</summary>
		internal void SetupInternalCalcFields(bool Add) {
			if (FDSBase == null || DSBase == null) return;
			if (Add && InternalCalcFields) {
				if (FCalcFieldsProc == null) FCalcFieldsProc = new pfDSCalcField(CalcFieldsCallBack);
				Check(DSBase.SetFieldCalculation(0u, FCalcFieldsProc));
				FDSBase.FCalcFields = true;
			} else if (FDSBase.FCalcFields) {
				DSBase.SetFieldCalculation(0u, null);
				FDSBase.FCalcFields = false;
			}
		}

		/// <summary>Hears of changes another cursor on the same data makes (clones).</summary>
		internal void SetNotifyCallback() {
			if (DSCursor == null) return;
			if (FNotifyProc == null) FNotifyProc = new pfCHANGECallBack(NotifyCallback);
			Check(DSCursor.SetNotifyCallBack(0u, FNotifyProc));
			FNotifyCallback = true;
		}

		internal void NotifyCallback(int ClientData) {
			try {
				if (Active && State == TDataSetState.dsBrowse) {
					CursorPosChanged();
					Resync(default(TResyncMode));
				}
			} catch (Exception E) {
				Elrevia.Delphi.System.Unit.bfr = E;
				Elrevia.Delphi.System.Unit.bfr = null;
			}
		}

		protected internal virtual void DoAfterGetParams(ref object OwnerData) {
			if (FAfterGetParams != null) FAfterGetParams(this, ref OwnerData);
		}

		[return: OleVariant]
		protected internal virtual object DoApplyUpdates([OleVariant] object Delta, int MaxErrors, out int ErrorCount) {
			object OwnerData = null;
			if (FBeforeApplyUpdates != null) FBeforeApplyUpdates(this, ref OwnerData);
			object Result = AppServer.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
			if (FAfterApplyUpdates != null) FAfterApplyUpdates(this, ref OwnerData);
			return Result;
		}

		/// <summary>
		/// Called by the engine for each record the error packet reports: the reconcile dataset shows
		/// the record (new, old and conflicting values), OnReconcileError picks the action.
		/// </summary>
		internal int ReconcileCallback(int ClientData, int ErrorCode, int UpdateKind, int Action, IntPtr ErrMessage,
			IntPtr ErrContext, IntPtr RecUpd, IntPtr RecOrg, IntPtr RecConflict, int Levels, IntPtr FieldIDs) {
			TReconcileAction Result = (TReconcileAction)Action;
			FInReconcileCallback = true;
			try {
				FReconcileDataSet.SetAltRecBuffers(RecOrg, RecUpd, RecConflict);
				EReconcileError E = new EReconcileError(Marshal.PtrToStringAnsi(ErrMessage), Marshal.PtrToStringAnsi(ErrContext), (ushort)ErrorCode, 0);
				if (FOnReconcileError != null) FOnReconcileError(FReconcileDataSet, E, (TUpdateKind)UpdateKind, ref Result);
			} catch (Exception E) {
				Elrevia.Delphi.System.Unit.bfr = E;
				Elrevia.Delphi.System.Unit.bfr = null;
				Result = TReconcileAction.raAbort;
			} finally {
				FInReconcileCallback = false;
			}
			return (int)Result;
		}

		internal void SetAggsActive(bool Value) {
			if (Value == FAggregatesActive) return;
			FAggregatesActive = Value;
			if (Active) {
				ResetAllAggs(Value);
				if (State == TDataSetState.dsBrowse) Resync(default(TResyncMode));
			}
		}

		/// <summary>Puts every aggregate (items and aggregate fields) in use or out of use again.</summary>
		internal void ResetAllAggs(bool Value) {
			if (DSCursor == null) return;
			ClearActiveAggs();
			FMaxAggGroupingLevel = 0;
			// The groups GetGroupState can tell of are those of the current index.
			FGroupingLevel = Value ? FIndexGroupingLevel : 0;
			for (int I = 0; I < FAggregates.Count; I++) ResetAgg(FAggregates[I], false);
			for (int I = 0; I < AggFields.Count; I++) {
				TAggregate Agg = ((TAggregateField)(object)AggFields[I]).Handle as TAggregate;
				if (Agg != null) ResetAgg(Agg, false);
			}
		}

		/// <summary>
		/// An active aggregate whose grouping fits the current index gets its engine handle and is
		/// in use while aggregates are active; any other loses its handle.
		/// </summary>
		internal void ResetAgg(TAggregate Agg, bool DeleteFirst) {
			if (DeleteFirst)
				for (int I = 0; I < FActiveAggLists.Count; I++) {
					TList L = FActiveAggLists[I] as TList;
					if (L != null && L.IndexOf(Agg) >= 0) L.Remove(Agg);
				}
			bool Fits = Agg.GroupingLevel == 0 || (string.Equals(Agg.IndexName ?? "", FIndexName ?? "", StringComparison.OrdinalIgnoreCase) && Agg.GroupingLevel <= FIndexFieldCount);
			if (Agg.Active && Fits) {
				Agg.Activate();
				Agg.InUse = FAggregatesActive;
				if (Agg.InUse) {
					while (FActiveAggLists.Count <= Agg.GroupingLevel) FActiveAggLists.Add(null);
					if (FActiveAggLists[Agg.GroupingLevel] == null) FActiveAggLists[Agg.GroupingLevel] = new TList();
					((TList)FActiveAggLists[Agg.GroupingLevel]).Add(Agg);
					if (Agg.GroupingLevel > FMaxAggGroupingLevel) FMaxAggGroupingLevel = Agg.GroupingLevel;
				}
			} else {
				if (Agg.AggHandle != 0) {
					DSCursor.DropAggregate(Agg.AggHandle);
					Agg.AggHandle = 0;
				}
				Agg.InUse = false;
			}
		}
	}

	public partial class TAggregate {
		protected internal bool Disposed_;

		/// <summary>TAggregate's class reference, as TAggregates creates its items.</summary>
		public class vu {
			public static TCollectionItem.CollectionItemMetaClass bdx => AggregateMetaclass.Instance;
		}
	}
}
