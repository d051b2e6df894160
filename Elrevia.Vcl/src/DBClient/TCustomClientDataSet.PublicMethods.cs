/*
 * Public operations of a client dataset whose records live in a native dataset engine reached
 * through DSBase and DSCursor. They cover index and key navigation, ranges, constraint switching,
 * change-log handling, optional parameters, packet fetching and persistence to files and streams.
 * The key-based moves follow one order: check browse mode, fill or read a key buffer, call the
 * cursor, then Resync so the record buffers match the engine position, with scroll events around
 * the move. Engine return codes go to Check, except where a nonzero code is simply turned into a
 * false result. Fields such as FConstDisableCount, FOpeningFile and ProviderEOF carry state from
 * one call to the next.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DSIntf;
using Elrevia.Vcl.Midas;
using Elrevia.Vcl.Provider;
using Elrevia.Vcl.SqlTimSt;

namespace Elrevia.Vcl.DBClient
{
  public partial class TCustomClientDataSet : TDataSet
  {
    public void DeleteIndex(string Name)
    {
      this.CheckBrowseMode();
      // The comparison ignores case, so deleting "ByName" while IndexName is "BYNAME" still clears
      // the active index before the engine removes it.
      if (Vcl.SysUtils.Unit.AnsiCompareText(Name, this.IndexName) == 0)
      this.IndexName = "";
      // The engine takes an ANSI copy of the name in unmanaged memory, which the finally block
      // frees even if Check raises.
      IntPtr hsName = Marshal.StringToHGlobalAnsi(Name);
      try
            {
        Check(this.DSBase.RemoveIndex(hsName));
      }
      finally
            {
        Marshal.FreeHGlobal(hsName);
      }
      // Marks the index definitions stale so the next access rereads them without the removed
      // index.
      this.IndexDefs.Updated = false;
    }
    public void DisableConstraints()
    {
      // Calls nest through a counter, so only the first call switches constraints off in the
      // engine. For example, two Disable calls followed by one Enable still leave them disabled.
      if (this.FConstDisableCount == 0)
      Check(this.DSBase.SetProp(DSProp.dspropCONSTRAINTS_DISABLED, 1u));
      ++this.FConstDisableCount;
    }
    public void EnableConstraints()
    {
      // Extra Enable calls at a count of zero are ignored, so the counter cannot go negative.
      if (this.FConstDisableCount != 0)
            {
      --this.FConstDisableCount;
        // The engine property is cleared only when the last nested Disable has been matched.
        if (this.FConstDisableCount == 0)
        Check(this.DSBase.SetProp(DSProp.dspropCONSTRAINTS_DISABLED, 0u));
      }
    }
    public void EditKey()
    {
      this.SetKeyBuffer(TKeyIndex.kiLookup, false);
    }
    public void EditRangeEnd()
    {
      this.SetKeyBuffer(TKeyIndex.kiRangeEnd, false);
    }
    public void EditRangeStart()
    {
      this.SetKeyBuffer(TKeyIndex.kiRangeStart, false);
    }
    public void EmptyDataSet()
    {
      this.CheckBrowseMode();
      // Resetting clears the records, and the property set on the next line flags the data as
      // changed.
      Check(this.DSBase.Reset());
      this.DSBase.SetProp(DSProp.dspropDATAHASCHANGED, 1u);
      // Setting ProviderEOF stops GetNextPacket and CheckProviderEOF from pulling more records
      // into the emptied dataset.
      this.ProviderEOF = true;
      this.Resync(default(TResyncMode));
      // After the resync, the active buffer is reinitialised so no stale field values remain in
      // it.
      this.InitRecord(this.ActiveBuffer());
    }
    public virtual void Execute()
    {
      // Every parameter direction is packed, so output and result parameters are sent to DoExecute
      // as well.
      this.DoExecute(Vcl.DBClient.Unit.PackageParams(this.Params, TParamTypes.ptUnknown | TParamTypes.ptInput | TParamTypes.ptOutput | TParamTypes.ptInputOutput | TParamTypes.ptResult));
    }
    public void FetchBlobs()
    {
      this.InternalFetch(TFetchOptions.foBlobs);
    }
    public void FetchDetails()
    {
      this.InternalFetch(TFetchOptions.foDetails);
    }
    public void RefreshRecord()
    {
      this.InternalFetch(TFetchOptions.foRecord);
      // Called after the single-record fetch so the visible buffers show the refreshed values.
      this.Resync(default(TResyncMode));
    }
    public void FetchParams()
    {
      // ParamData starts null and is passed by reference through the before event, the server call
      // and the after event, so each step can read or replace what the previous one left.
      object ParamData = null;
      this.DoBeforeGetParams(ref ParamData);
      Vcl.DBClient.Unit.UnpackParams(this.AppServer.AS_GetParams(this.ProviderName, ref ParamData), this.Params);
      this.DoAfterGetParams(ref ParamData);
    }
    public virtual bool FindKey(params object[] KeyValues)
    {
      this.CheckBrowseMode();
      // The values go into the lookup key buffer, which GotoKey then reads from FKeyBuffers[0].
      this.SetKeyFields(TKeyIndex.kiLookup, KeyValues);
      return this.GotoKey();
    }
    public void FindNearest(params object[] KeyValues)
    {
      this.CheckBrowseMode();
      this.SetKeyFields(TKeyIndex.kiLookup, KeyValues);
      // Unlike FindKey, this has no result and always moves: it lands on the first record at or
      // after the key.
      this.GotoNearest();
    }
    public override bool GetCurrentRecord(IntPtr Buffer)
    {
      // A record is returned only when the dataset has rows and the active buffer is an ordinary
      // current record, not a BOF, EOF or inserted placeholder.
      if (!this.IsEmpty() && this.GetBookmarkFlag(this.ActiveBuffer()) == TBookmarkFlag.bfCurrent)
            {
        // Moves the engine cursor to the active record before the engine copies it into Buffer.
        this.UpdateCursorPos();
        return this.DSCursor.GetCurrentRecord(Buffer) == 0;
      }
      else
            {
        return false;
      }
    }
    public override bool GetFieldData(TField Field, IntPtr Buffer)
    {
      bool Result = false;
      IntPtr RecBuf = IntPtr.Zero;
      if (this.GetActiveRecBuf(ref RecBuf))
      {
        // Data and internally calculated fields are stored by the engine, which reports whether
        // the value is blank. Any other field kind is read from the area that follows the engine
        // record.
        if (Field.FieldKind == TFieldKind.fkData || Field.FieldKind == TFieldKind.fkInternalCalc)
            {
          int IsBlank = 0;
          Check(this.DSCursor.GetField(RecBuf, (uint) Field.FieldNo, Buffer, ref IsBlank));
          Result = IsBlank == 0;
        }
        else
            {
          TDataSetState State = this.State;
          if (State == TDataSetState.dsBrowse || State == TDataSetState.dsEdit || State == TDataSetState.dsInsert || State == TDataSetState.dsCalcFields)
                {
            // Past FRecordSize, each such field has a one-byte null flag followed by its data. For
            // example, with FRecordSize 100 and Offset 10, the flag is read at byte 110 and the
            // value at bytes 111 onward.
            RecBuf = IntPtr.Add(RecBuf, this.FRecordSize + Field.Offset);
            Result = Marshal.ReadByte(RecBuf) != 0;
            // A null Buffer lets callers test only for a non-null value without copying anything.
            if (Result && Buffer != IntPtr.Zero)
                    {
              int L = Field.DataSize;
              for (int I = 1; I <= L; I++)
                Marshal.WriteByte(Buffer, I - 1, Marshal.ReadByte(RecBuf, I));
            }
          }
        }
      }
      return Result;
    }
    /// <summary>
    /// Reads by engine field number only, without the calculated-field branch of the TField
    /// overload.
    /// </summary>
    public override bool GetFieldData(int FieldNo, IntPtr Buffer)
    {
      bool Result;
      IntPtr P = default(IntPtr);
      Result = this.GetActiveRecBuf(ref P);
      if (Result)
            {
        int N = default(int);
        Check(this.DSCursor.GetField(P, (uint) FieldNo, Buffer, ref N));
        Result = N == 0;
      }
      return Result;
    }
    public TGroupPosInds GetGroupState(int Level)
    {
      if (this.Active && this.AggregatesActive && this.FIndexName != "")
            {
        // A level above the dataset's grouping level is an error, while the level range is not
        // checked against zero.
        if (Level > this.FGroupingLevel)
        Elrevia.Vcl.Db.Unit.DatabaseError(MidConst.Unit.SAggsNoSuchLevel, this);
        this.UpdateCursorPos();
        return this.InternalGetGroupState(Level);
      }
      else
            {
        // With no active dataset, no active aggregates or no index, the default, empty group state
        // is returned rather than an error.
        return default(TGroupPosInds);
      }
    }
    public void GetIndexInfo(string IndexName)
    {
      DSIDXDesc Desc = default(DSIDXDesc);
      Desc.__Initialize__();
      // The -1 LongBool passes true to the engine. Index fields, key map and key length are only
      // updated when the call succeeds.
      if (this.DSCursor.GetIndexDescs((Elrevia.Delphi.System.LongBool)(-1), ref Desc) == 0)
            {
        this.FIndexFieldCount = Desc.iFields;
        // At most 16 key field numbers are copied into FIndexFieldMap.
        Array.Copy(Desc.iKeyFields, this.FIndexFieldMap, 16);
        this.FKeySize = (ushort) Desc.iKeyLen;
      }
      int i = this.IndexDefs.IndexOf(IndexName);
      // Unknown index names fall back to a grouping level of 0.
      if (i != -1)
      this.FIndexGroupingLevel = this.IndexDefs[i].GroupingLevel;
      else
      this.FIndexGroupingLevel = 0;
    }
    public void GetIndexNames(TStrings List)
    {
      // Refreshing first makes the list reflect indexes added or removed in the engine.
      this.IndexDefs.Update();
      this.IndexDefs.GetItemNames(List);
    }
    public int GetNextPacket()
    {
      this.CheckActive();
      int Result = 0;
      // Once ProviderEOF is set, nothing is requested and 0 is returned.
      if (this.ProviderEOF)
      {
        Result = 0;
      }
      else
            {
        this.UpdateCursorPos();
        // A detail set fetching zero records per packet behind an active master link with link
        // fields loads its records through CheckDetailRecords instead of asking for a packet.
        if (this.FPacketRecords == 0 && this.FMasterLink.Active && this.FMasterLink.Fields.Count > 0)
        this.CheckDetailRecords();
        else
                {
          // Result receives the count actually delivered, and a short count marks the last packet.
          // For example, asking for 50 and receiving 20 sets ProviderEOF.
          this.AddDataPacket(this.DoGetRecords(this.FPacketRecords, out Result, 0, "", Vcl.Variants.Unit.Unassigned()), Result != this.FPacketRecords);
          this.ProviderEOF = Result != this.FPacketRecords;
        }
        this.Resync(default(TResyncMode));
      }
      return Result;
    }
    public object GetOptionalParam(string ParamName)
    {
      return this.InternalGetOptionalParam(ParamName, 0);
    }
    public void GotoCurrent(TCustomClientDataSet  DataSet)
    {
      this.CheckBrowseMode();
      // Fetches any outstanding packets first, then checks both datasets before the other
      // dataset's bookmark is applied to this one.
      this.CheckProviderEOF();
      DataSet.CheckActive();
      this.Bookmark = DataSet.Bookmark;
    }
    public bool GotoKey()
    {
      this.CheckBrowseMode();
      // BeforeScroll fires even when the key is not found, while AfterScroll fires only after a
      // successful move.
      this.DoBeforeScroll();
      this.CursorPosChanged();
      this.CheckProviderEOF();
      bool Result;
      IntPtr Buff = this.FKeyBuffers[0].Data;
      // Searches with the lookup buffer over as many fields as it holds. A nonzero engine code
      // becomes false instead of raising.
      Result = this.DSCursor.GetRecordForKey((uint) this.FKeyBuffers[0].FieldCount, 0, Buff, IntPtr.Zero) == 0;
      if (Result)
            {
        this.Resync(TResyncMode.rmExact | TResyncMode.rmCenter);
        this.DoAfterScroll();
      }
      return Result;
    }
    public void GotoNearest()
    {
      this.CheckBrowseMode();
      this.DoBeforeScroll();
      this.CheckProviderEOF();
      DBSearchCond Cond = default(DBSearchCond);
      IntPtr Buff = this.FKeyBuffers[0].Data;
      // With KeyExclusive set, the search moves to the first key strictly greater than the buffer,
      // otherwise to the first key greater than or equal to it.
      if (this.FKeyBuffers[0].Exclusive)
      Cond = DBSearchCond.keySEARCHGT;
      else
      Cond = DBSearchCond.keySEARCHGEQ;
      Check(this.DSCursor.MoveToKey(Cond, (uint) this.FKeyBuffers[0].FieldCount, 0, Buff));
      this.Resync(TResyncMode.rmCenter);
      this.DoAfterScroll();
    }
    [Browsable(false)]
    public bool HasAppServer
    {
      get { return this.GetHasAppServer(); }
    }
    public override bool Locate(string KeyFields, object KeyValues, TLocateOptions Options)
    {
      this.DoBeforeScroll();
      // The last argument moves the cursor on a match, which Lookup does not request.
      bool Result = this.LocateRecord(KeyFields, KeyValues, Options, true);
      if (Result)
            {
        this.Resync(TResyncMode.rmExact | TResyncMode.rmCenter);
        this.DoAfterScroll();
      }
      return Result;
    }
    public override object Lookup(string KeyFields, object KeyValues, string ResultFields)
    {
      object Result = Vcl.Variants.Unit.Null();
      // Returns Null when no record matches, and the current position is left alone.
      if (this.LocateRecord(KeyFields, KeyValues, 0, false))
            {
        // Calculated fields of the found record are computed into the temporary buffer under a
        // temporary state. The finally block restores browse state even if computing or reading
        // the fields raises.
        this.SetTempState(TDataSetState.dsCalcFields);
        try
                {
          this.CalculateFields(this.TempBuffer());
          Result = this.get_FieldValues(ResultFields);
        }
        finally
                {
          this.RestoreState(TDataSetState.dsBrowse);
        }
      }
      return Result;
    }
    public void LoadFromFile(string FileName = "")
    {
      this.Close();
      TStream FS = null;
      // An empty argument falls back to the FileName property.
      if (FileName != "")
      FS = new TFileStream(FileName, Vcl.SysUtils.Unit.fmOpenRead);
      else
      FS = new TFileStream(this.FileName, Vcl.SysUtils.Unit.fmOpenRead);
      try
            {
        // FOpeningFile is true only while the stream is being read, and is reset even if loading
        // raises.
        this.FOpeningFile = true;
        try
                {
          this.LoadFromStream(FS);
        }
        finally
                {
          this.FOpeningFile = false;
        }
      }
      finally
            {
        FS.Free();
      }
    }
    public void LoadFromStream(TStream Stream)
    {
      this.Close();
      // Closes, replaces the data with the packet read from the stream, then reopens on the new
      // data.
      this.ReadDataPacket(Stream, false);
      this.Open();
    }
    public void MergeChangeLog()
    {
      this.CheckBrowseMode();
      // Accepts all logged changes in the engine, so ChangeCount drops to zero and the edits can
      // no longer be undone.
      this.DSBase.AcceptChanges();
      this.UpdateCursorPos();
      this.Resync(default(TResyncMode));
    }
    public override void Post()
    {
      DSProps Props = default(DSProps);
      Props.__Initialize__();
      Check(this.DSBase.GetProps(ref Props));
      // When the engine reports that this dataset holds a delta, an edit or insert is posted
      // straight through InternalPost, skipping base.Post and its events.
      if ((int) Props.bDelta != 0)
            {
        TDataSetState State = this.State;
        if (State == TDataSetState.dsEdit || State == TDataSetState.dsInsert)
                {
          this.UpdateRecord();
          this.InternalPost();
          this.SetState(TDataSetState.dsBrowse);
          return;
        }
      }
      base.Post();
      // After base.Post, a dataset still in key-editing state commits its key buffer.
      if (this.State == TDataSetState.dsSetKey)
      this.PostKeyBuffer(true);
    }
    public bool Reconcile(object Results)
    {
      // A null result means the server reported no errors, so all changes are simply merged.
      if (Vcl.Variants.Unit.VarIsNull(Results))
            {
        this.MergeChangeLog();
      }
      else
            {
        this.UpdateCursorPos();
        // A temporary dataset is opened on a clone of the engine data, with object fields shown as
        // nested fields. Display labels are copied from matching fields of this dataset by name.
        this.FReconcileDataSet = new TCustomClientDataSet(this);
        try
                {
          this.FReconcileDataSet.FDSBase = new TDSBaseWrapper();
          Check(this.DSBase.Clone(0, (Elrevia.Delphi.System.LongBool)(-1), (Elrevia.Delphi.System.LongBool)0, ref this.FReconcileDataSet.FDSBase.FDSBase));
          this.FReconcileDataSet.ObjectView = true;
          this.FReconcileDataSet.Open();
          TField FromField = default(TField);
          int H = this.FReconcileDataSet.FieldCount;
          for (int I = 0; I < H; I++)
                {
            FromField = this.FindField(this.FReconcileDataSet.Fields[I].FieldName);
            if (FromField != null)
                        {
              this.FReconcileDataSet.Fields[I].DisplayLabel = FromField.DisplayLabel;
            }
          }
          // The delta packet, the server results and ReconcileCallback are handed to the engine.
          // The finally block frees the temporary dataset and clears the field even if reconciling
          // raises.
          Check(this.DSBase.Reconcile_MD(this.FReconcileDataSet.DSBase, this.FDeltaPacket.FPacket, Elrevia.Vcl.DSIntf.Unit.VarToDataPacket(Results), 0, new pfDSReconcile_MD(this.ReconcileCallback)));
        }
        finally
                {
          this.FReconcileDataSet.Free();
          this.FReconcileDataSet = null;
        }
        this.Resync(default(TResyncMode));
      }
      // True only when no logged changes remain, which also covers the merged-null case.
      return this.ChangeCount == 0;
    }
    public void RevertRecord()
    {
      // Any pending edit is cancelled before the engine reverts the logged change for the current
      // record.
      this.Cancel();
      this.CheckBrowseMode();
      this.UpdateCursorPos();
      Check(this.DSCursor.RevertRecord());
      this.Resync(default(TResyncMode));
    }
    public void SaveToFile(string FileName = "", TDataPacketFormat Format = TDataPacketFormat.dfBinary)
    {
      // Writes only when the dataset is active, or has engine data and is not a nested dataset
      // field. Otherwise the call does nothing.
      if (this.Active || this.DSBase != null && this.DataSetField == null)
            {
        TStream FS = null;
        string F = "";
        if (FileName != "")
        F = FileName;
        else
        F = this.FileName;
        FS = new TFileStream(F, Vcl.Classes.Unit.fmCreate);
        try
                {
          // The extension check ignores case, so "orders.XML" switches the default binary format
          // to XML. An explicitly chosen format other than binary is kept.
          if (Format == TDataPacketFormat.dfBinary && Vcl.SysUtils.Unit.LowerCase(Vcl.SysUtils.Unit.ExtractFileExt(F)) == ".xml")
          Format = TDataPacketFormat.dfXML;
          this.SaveToStream(FS, Format);
        }
        finally
                {
          FS.Free();
        }
      }
    }
    public void SaveToStream(TStream Stream, TDataPacketFormat Format = TDataPacketFormat.dfBinary)
    {
      this.WriteDataPacket(Stream, false, Format);
    }
    public void SetAltRecBuffers(IntPtr Old, IntPtr New, IntPtr Cur)
    {
      // The three pointers are stored as given, with no copy or validation.
      this.FOldValueBuffer = Old;
      this.FNewValueBuffer = New;
      this.FCurValueBuffer = Cur;
    }
    public void SetKey()
    {
      this.SetKeyBuffer(TKeyIndex.kiLookup, true);
    }
    public void SetOptionalParam(string ParamName, object Value, bool IncludeInDelta = false)
    {
      uint OldType = 0;
      uint OldLen = 0;
      IntPtr OldValue = IntPtr.Zero;
      TSQLTimeStamp TS = default(TSQLTimeStamp);
      this.CheckActive();
      int VType = Vcl.Variants.Unit.VarType(Value);
      // Byte arrays are accepted, as are variant type codes below 64 that are set in the fixed
      // bitmask. Any other value raises SInvalidOptParamType.
      bool IsByteArray = Vcl.Variants.Unit.VarIsArray(Value) && Vcl.Variants.Unit.VarArrayElementsType(Value) == 17;
      if (IsByteArray || ((uint) VType < 64 && (10373436UL & (1UL << VType)) != 0))
            {
        // The type code and length are derived from the low 12 bits of the variant type.
        uint Dt = (uint) (Unit.ParamTypeFromVarType(VType & 4095));
        uint Len = (uint) (Unit.ParamLenFromVarType(VType & 4095));
        IntPtr OptParams = IntPtr.Zero;
        try
                {
          if (Vcl.Variants.Unit.VarIsArray(Value))
                    {
            // Array data is written as a 4-byte length followed by the bytes. For example, 3 bytes
            // give a 7-byte buffer and Len 7.
            Dt = 11;
            byte[] ValueBytes = Value as byte[];
            Len = (uint) ((ValueBytes == null) ? 0 : ValueBytes.Length);
            OptParams = Marshal.AllocHGlobal((int) (Len + 4));
            Marshal.WriteInt32(OptParams, (int) Len);
            for (int I = 0; I < (int) Len; I++)
              Marshal.WriteByte(OptParams, 4 + I, ValueBytes[I]);
            Len = Len + 4;
          }
          else
          if (VType != 8)
                    {
            OptParams = Marshal.AllocHGlobal((int) Len);
            // Values are written into a buffer of the derived length, and a write failure raises.
            if (!Unit.WriteVariantToPointer(Value, VType, OptParams))
            Elrevia.Vcl.Db.Unit.DatabaseError(MidConst.Unit.SInvalidOptParamType, this);
          }
          else
          if (TSQLTimeStamp.TryParse(Value.ToString(), ref TS))
                    {
            Dt = 17;
            Len = (uint) Marshal.SizeOf(typeof(TSQLTimeStamp));
            OptParams = Marshal.AllocHGlobal((int) Len);
            Marshal.StructureToPtr(TS, OptParams, false);
          }
          else
                    {
            byte[] Temp = Elrevia.Delphi.System.Unit.BytesOf(Value.ToString());
            // One extra zero byte terminates the text, so "abc" gives 4 bytes.
            Len = (uint) (((Temp == null) ? 0 : Temp.Length) + 1);
            byte[] TempBytes = new byte[(int) Len];
            if (Temp != null)
              Array.Copy(Temp, TempBytes, Temp.Length);
            Temp = TempBytes;
            OptParams = Marshal.AllocHGlobal((int) Len);
            Marshal.Copy(Temp, 0, OptParams, (int) Len);
          }
          // The type code goes into the upper 16 bits and the length into the lower 16. For
          // example, type 11 with Len 7 becomes 0xB0007, and IncludeInDelta then sets the top bit.
          Dt = Dt << 16 | Len;
          if (IncludeInDelta)
          Dt = Dt | 0x80000000;
          // The name is passed to the engine as null-terminated bytes in unmanaged memory.
          byte[] ParamNameBytes = Elrevia.Delphi.System.Unit.BytesOf(ParamName + "\0");
          int ParamNameLen = (ParamNameBytes == null) ? 0 : ParamNameBytes.Length;
          IntPtr TempParamName = Marshal.AllocHGlobal(ParamNameLen);
          try
                    {
            Marshal.Copy(ParamNameBytes, 0, TempParamName, ParamNameLen);
            // An existing parameter of the same name is dropped first, so setting a name twice
            // replaces the value instead of adding a second one.
            if (this.DSBase.GetOptParameter(0, 0, ref TempParamName, ref OldType, ref OldLen, ref OldValue) == 0)
                        {
              // The name bytes are written again because GetOptParameter received the pointer by
              // reference.
              Marshal.Copy(ParamNameBytes, 0, TempParamName, ParamNameLen);
              Check(this.DSBase.DropOptParameter(0, TempParamName));
            }
            Check(this.DSBase.AddOptParameter(0, TempParamName, Dt, Len, OptParams));
          }
          finally
                    {
            Marshal.FreeHGlobal(TempParamName);
          }
        }
        finally
                {
          // The value buffer stays zero when allocation never happened, so it is freed only if it
          // was allocated.
          if (OptParams != IntPtr.Zero)
                    {
            Marshal.FreeHGlobal(OptParams);
          }
        }
      }
      else
            {
        Elrevia.Vcl.Db.Unit.DatabaseError(MidConst.Unit.SInvalidOptParamType, this);
      }
    }
    public void SetProvider(Component Provider)
    {
      // A provider or a dataset is wrapped in a local app server. Any other component, or null,
      // clears AppServer.
      if (Provider is TCustomProvider)
      this.AppServer = new TLocalAppServer(Provider as TCustomProvider) as IAppServer;
      else
      if (Provider is TDataSet)
      this.AppServer = new TLocalAppServer(Provider as TDataSet) as IAppServer;
      else
      this.AppServer = null;
    }
    public void SetRange(object[] StartValues, object[] EndValues)
    {
      this.CheckBrowseMode();
      // Both key buffers are filled before ApplyRange reads them.
      this.SetKeyFields(TKeyIndex.kiRangeStart, StartValues);
      this.SetKeyFields(TKeyIndex.kiRangeEnd, EndValues);
      this.ApplyRange();
    }
    public void SetRangeEnd()
    {
      this.SetKeyBuffer(TKeyIndex.kiRangeEnd, true);
    }
    public void SetRangeStart()
    {
      this.SetKeyBuffer(TKeyIndex.kiRangeStart, true);
    }
    public bool UndoLastChange(bool FollowChange)
    {
      // Any pending edit is cancelled before the engine undoes the last logged change.
      this.Cancel();
      this.CheckBrowseMode();
      this.UpdateCursorPos();
      // FollowChange is passed as -1 for true and 0 for false. A nonzero engine code returns false
      // with no resync.
      bool Result = this.DSCursor.UndoLastChange((Elrevia.Delphi.System.LongBool)(-(FollowChange == false ? 0 : 1))) == 0;
      if (Result)
            {
        // When following the change, the cached cursor position is invalidated so the resync takes
        // it from where the engine left the cursor.
        if (FollowChange)
        this.CursorPosChanged();
        this.Resync(default(TResyncMode));
      }
      return Result;
    }
    public override TUpdateStatus UpdateStatus()
    {
      this.CheckActive();
      // Rows built during internal calculation always report as unmodified.
      if (this.State == TDataSetState.dsInternalCalc)
      return TUpdateStatus.usUnmodified;
      else
            {
        IntPtr P = default(IntPtr);
        byte Flag = default(byte);
        if (this.State == TDataSetState.dsCalcFields)
        P = this.CalcBuffer;
        else
        P = this.ActiveBuffer();
        // Reads the attribute byte of the record-info block at FRecInfoOfs in the active or calc
        // buffer.
        Flag = ((TRecInfo)Marshal.PtrToStructure(IntPtr.Add(P, this.FRecInfoOfs), typeof(TRecInfo))).Attribute;
        // Bits are tested in this order, so a record with both bit 8 and bit 2 reports as
        // modified.
        if ((Flag & 8) != 0)
        return TUpdateStatus.usModified;
        else
        if ((Flag & 2) != 0)
        return TUpdateStatus.usDeleted;
        else
        if ((Flag & 4) != 0)
        return TUpdateStatus.usInserted;
        else
        return TUpdateStatus.usUnmodified;
      }
    }
    /// <summary>
    /// The attribute names this indexer ActiveAggs, which returns the active aggregates at the
    /// given index.
    /// </summary>
    [IndexerName("ActiveAggs")]
    [Browsable(false)]
    public TList this[int Index]
    {
      get
      {
        return this.GetActiveAggs(Index);
      }
    }
    [Browsable(false)]
    public int ChangeCount
    {
      get
      {
        return this.GetChangeCount();
      }
    }
    [Browsable(false)]
    public TCustomClientDataSet CloneSource
    {
      get
      {
        return this.FCloneSource;
      }
    }
    [Browsable(false)]
    public object Data
    {
      get
      {
        return this.GetData();
      }
      set
      {
        this.SetData(value);
      }
    }
    [Browsable(false)]
    public string XMLData
    {
      get
      {
        return this.GetXMLData();
      }
      set
      {
        this.SetXMLData(value);
      }
    }
    [Browsable(false)]
    public IAppServer AppServer
    {
      get
      {
        return this.GetAppServer();
      }
      set
      {
        this.SetAppServer(value);
      }
    }
    [Browsable(false)]
    public int DataSize
    {
      get
      {
        return this.GetDataSize();
      }
    }
    [Browsable(false)]
    public object Delta
    {
      get
      {
        return this.GetDelta();
      }
    }
    [Browsable(false)]
    public int GroupingLevel
    {
      get
      {
        return this.FGroupingLevel;
      }
    }
    [Browsable(false)]
    public int IndexFieldCount
    {
      get
      {
        return this.GetIndexFieldCount();
      }
    }
    /// <summary>
    /// This get/set pair is marked SpecialName to act as an indexed IndexFields accessor over
    /// GetIndexField and SetIndexField.
    /// </summary>
    [SpecialName]
    public TField get_IndexFields(int Index)
    {
      return this.GetIndexField(Index);
    }
    [SpecialName]
    public void set_IndexFields(int Index, TField Value)
    {
      this.SetIndexField(Index, Value);
    }
    [Browsable(false)]
    public bool KeyExclusive
    {
      get
      {
        return this.GetKeyExclusive();
      }
      set
      {
        this.SetKeyExclusive(value);
      }
    }
    [Browsable(false)]
    public int KeyFieldCount
    {
      get
      {
        return this.GetKeyFieldCount();
      }
      set
      {
        this.SetKeyFieldCount(value);
      }
    }
    [Browsable(false)]
    public ushort KeySize
    {
      get
      {
        return this.FKeySize;
      }
    }
    [Browsable(false)]
    public bool LogChanges
    {
      get
      {
        return this.GetLogChanges();
      }
      set
      {
        this.SetLogChanges(value);
      }
    }
    [Browsable(false)]
    public int SavePoint
    {
      get
      {
        return this.GetSavePoint();
      }
      set
      {
        this.SetSavePoint(value);
      }
    }
    [Browsable(false)]
    public TUpdateStatusSet StatusFilter
    {
      get
      {
        return this.FStatusFilter;
      }
      set
      {
        this.SetStatusFilter(value);
      }
    }
    static TCustomClientDataSet()
    {
      // Forces the static constructor of Unit to run before this class is first used.
      RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
    }
    private static void CheckCircularDataLink(TCustomClientDataSet Self)
    {
      // Applies only to a master-linked dataset that has an owner and a provider name, and no
      // remote server or connection broker.
      if (Self.MasterSource != null && TComponentHelper.get_Owner(Self) != null && Self.RemoteServer == null && Self.ProviderName != "" && Self.ConnectionBroker == null)
            {
        Component Provider = TComponentHelper.FindComponent(TComponentHelper.get_Owner(Self), Self.ProviderName);
        // It raises when the provider found by that name on the owner is a TDataSetProvider whose
        // dataset is the master source's dataset.
        if (Provider != null && Provider is TDataSetProvider && Self.MasterSource.DataSet != null && (Provider as TDataSetProvider).DataSet != null && object.Equals((Provider as TDataSetProvider).DataSet, Self.MasterSource.DataSet))
        Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Vcl.DBConsts.Unit.SCircularDataLink, Self.MasterSource.DataSet);
      }
    }
    private static void ApplyObjectFieldTypes(TCustomClientDataSet Self, TObjectField Field)
    {
      // Any TYPENAME optional parameter stored for the field number becomes the field's object
      // type. Null or clear values leave it unchanged.
      object TempVal = Self.InternalGetOptionalParam("TYPENAME", Field.FieldNo);
      if (!Vcl.Variants.Unit.VarIsNull(TempVal) && !Vcl.Variants.Unit.VarIsClear(TempVal))
      {
        Field.ObjectType = (string)TempVal;
      }
      switch (Field.DataType)
      {
        // Both ADT and array fields recurse into child object fields. Other field types stop after
        // their own type name.
        case TFieldType.ftADT:
        case TFieldType.ftArray:
        int L = Field.FieldCount;
        for (int J = 0; J < L; J++)
            {
          if (Field.Fields[J] is TObjectField)
                {
            ApplyObjectFieldTypes(Self, Field.Fields[J] as TObjectField);
          }
        }
        break;
      }
    }
    private static bool GetOptionalBoolParam(TCustomClientDataSet Self, string ParamName)
    {
      object TempVal = Self.GetOptionalParam(ParamName);
      // Only a value with variant type code 11 is converted. A missing value, or one of any other
      // type, yields false.
      bool Result = !Vcl.Variants.Unit.VarIsNull(TempVal) && !Vcl.Variants.Unit.VarIsClear(TempVal) && Vcl.Variants.Unit.VarType(TempVal) == 11;
      if (Result)
      {
        Result = (bool)TempVal;
      }
      return Result;
    }
    private static void CountFieldDefs(TFieldDefs FieldDefs, ref int Count)
    {
      // Count grows by each level's definitions plus, through recursion, all their children. For
      // example, three definitions with one holding two children add 5.
      Count = Count + FieldDefs.Count;
      int L = FieldDefs.Count;
      for (int J = 0; J < L; J++)
      {
        TFieldDef FieldDef = FieldDefs[J];
        // Names of 32 or more characters raise, with 31 reported as the limit.
        if (FieldDef.Name != null && FieldDef.Name.Length >= 32)
            {
          throw EDSWriter.CreateFmt(EDSWriter.ProviderErrorKind.beq, Elrevia.Vcl.DBConsts.Unit.SFieldNameTooLarge, new object[]{FieldDef.Name, 31});
        }
        if (FieldDef.HasChildDefs())
            {
          CountFieldDefs(FieldDef.ChildDefs, ref Count);
        }
      }
    }
  }
}
