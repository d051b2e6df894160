/*
 * Implements the record-level side of a client dataset. It wraps the fetch, row-request and
 * execute calls to the application server in before/after hooks that share one OwnerData value,
 * and turns packet field descriptors into field definitions. It also allocates and fills the
 * unmanaged record and key buffers. A record buffer holds the native record of FRecordSize bytes,
 * then the calculated fields, with record info, bookmark and aggregate slots at FRecInfoOfs,
 * FBookmarkOfs and FAggFieldsOfs. GetRecord moves the native cursor and fills that layout, and
 * CloseCursor may save or reset data before it drops its references.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Vcl;
using Elrevia.Delphi;
using Elrevia.Vcl.DBConsts;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.DSIntf;
using Elrevia.Vcl.Provider;
using Elrevia.Vcl.Midas;
using Elrevia.Vcl.MidConst;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.DBClient
{
    public partial class TCustomClientDataSet : TDataSet
    {
        /// <summary>
        /// Runs FBeforeGetParams when it is assigned; OwnerData is passed by reference so the
        /// handler can replace the value that later steps see.
        /// </summary>
        protected internal virtual void DoBeforeGetParams(ref object OwnerData)
        {
            if (FBeforeGetParams != null) FBeforeGetParams(this, ref OwnerData);
        }

        protected internal virtual void DoAfterGetRecords(ref object OwnerData)
        {
            if (FAfterGetRecords != null) FAfterGetRecords(this, ref OwnerData);
        }

        protected internal virtual void DoBeforeGetRecords(ref object OwnerData)
        {
            if (FBeforeGetRecords != null) FBeforeGetRecords(this, ref OwnerData);
        }

        /// <summary>
        /// Runs the before hook, the server fetch and the after hook in that order; OwnerData
        /// travels by reference through all three, so a value set by the before handler reaches the
        /// server and the after handler.
        /// </summary>
        protected internal virtual IntPtr DoGetRecords(int Count, out int RecsOut, int Options, [In] string CommandText, object Params)
        {
            IntPtr Result;
            object OwnerData = default(object);
            DoBeforeGetRecords(ref OwnerData);
            // Packs this.Params only when the caller passed an empty variant and the dataset has
            // parameters; a non-empty Params argument is sent unchanged. The mask covers all five
            // parameter types listed.
            if (Elrevia.Vcl.Variants.Unit.VarIsEmpty(OleVariantHelper.op_Implicit(Params)) && this.Params.Count > 0)
            {
                Params = Unit.PackageParams(this.Params, 
                    TParamTypes.ptUnknown | TParamTypes.ptInput | TParamTypes.ptOutput | TParamTypes.ptInputOutput | TParamTypes.ptResult);
            }
            // Params goes by reference so the server can return output values, and the next line
            // copies them into this.Params before the after hook fires.
            Result = Elrevia.Vcl.DSIntf.Unit.VarArrayDataToDataPacket(AppServer.AS_GetRecords(ProviderName, Count, out RecsOut,
                                                                           Options, CommandText, ref Params, ref OwnerData));
            Unit.UnpackParams(Params, this.Params);
            DoAfterGetRecords(ref OwnerData);
            return Result;
        }

        protected internal virtual void DoAfterRowRequest(ref object OwnerData)
        {
            if (FAfterRowRequest != null) FAfterRowRequest(this, ref OwnerData);
        }

        protected internal virtual void DoBeforeRowRequest(ref object OwnerData)
        {
            if (FBeforeRowRequest != null) FBeforeRowRequest(this, ref OwnerData);
        }

        /// <summary>
        /// Follows the same hook order as DoGetRecords but sends no parameters; the server's reply
        /// is returned as it is.
        /// </summary>
        protected internal virtual object DoRowRequest(object Row, int RequestType)
        {
            object Result, OwnerData = default(object);
            DoBeforeRowRequest(ref OwnerData);
            Result = AppServer.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            DoAfterRowRequest(ref OwnerData);
            return Result;
        }

        protected internal virtual void DoAfterExecute(ref object OwnerData)
        {
            if (FAfterExecute != null) FAfterExecute(this, ref OwnerData);
        }

        protected internal virtual void DoBeforeExecute(ref object OwnerData)
        {
            if (FBeforeExecute != null) FBeforeExecute(this, ref OwnerData);
        }

        /// <summary>
        /// Sends the dataset's own CommandText and the given Params unpacked, unlike DoGetRecords;
        /// values the server returns in Params are copied into this.Params before the after hook.
        /// </summary>
        protected internal virtual void DoExecute(object Params)
        {
            object OwnerData = default(object);
            DoBeforeExecute(ref OwnerData);
            AppServer.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            Unit.UnpackParams(Params, this.Params);
            DoAfterExecute(ref OwnerData);
        }

        /// <summary>
        /// Scans every aggregate field, with no early exit. For each match it turns its aggregate
        /// off and reassigns it from the field; fields whose Handle is not a TAggregate are
        /// skipped.
        /// </summary>
        protected internal override void ResetAggField(TField Field)
        {
            int I;
            for (I = 0; I <= (AggFields.Count - 1); I++)
            {
                if (object.Equals(AggFields[I], Field))
                {
                    TAggregate Agg;
                    var A = (TAggregateField)(AggFields[I]);
                    Agg = A.Handle as TAggregate;
                    if (Agg != null)
                    {
                        Agg.Active = false;
                        Agg.Assign(A);
                    }
                }
            }
        }

        /// <summary>
        /// Installs the expression filter only for non-empty Filter text and the function filter
        /// only when OnFilterRecord is assigned; Filtered is not consulted. DeactivateFilters
        /// removes both.
        /// </summary>
        protected internal void ActivateFilters()
        {
            if (!string.IsNullOrEmpty(Filter)) AddExprFilter(Filter, FilterOptions);
            if (get_OnFilterRecord() != null) AddFuncFilter();
        }

        /// <summary>
        /// HitEOF becomes -1 (all bits set) or 0 for the LongBool; any nonzero status from
        /// AppendData is raised through Check.
        /// </summary>
        protected internal virtual void AddDataPacket(IntPtr Data, bool HitEOF)
        {
            Check(DSBase.AppendData(Data, (Elrevia.Delphi.System.LongBool)(HitEOF ? -1 : 0)));
        }

        /// <summary>
        /// Consumes FieldDescs[DescNo] and advances DescNo. ADT and array entries recurse, so on
        /// return DescNo points past the whole subtree. FieldID is the running field number shared
        /// across the recursion.
        /// </summary>
        protected internal void AddFieldDesc(DSFLDDesc[] FieldDescs, ref int DescNo, ref int FieldID, TFieldDefs FieldDefs)
        {
            TFieldDef FieldDef;
            int Size, Precision, I, J;
            TFieldType DataType;
            string FieldName;
            DSFLDDesc FieldDesc = FieldDescs[DescNo];
            DescNo++;
            // Descriptors with attribute bit 8 add no definition but still use up a field number,
            // so the numbers of later fields are unchanged.
            if ((FieldDesc.iFldAttr & 8) != 0)
            {
                FieldID++;
            }
            else
            {
                FieldName = FieldDesc.szName;
                FieldName = Elrevia.Vcl.SysUtils.Unit.TrimRight(FieldDesc.szName);
                // FNL keeps the trimmed length, so every retry below cuts the name back to its
                // base before adding a suffix.
                var FNL = FieldName != null ? FieldName.Length : 0;
                I = 0;
                // Suffixes replace one another and do not pile up. Example: with "ID" and "ID_1"
                // taken, the first pass gives "ID_1", the second cuts it back to "ID" and gives
                // "ID_2".
                while (FieldDefs.IndexOf(FieldName) >= 0)
                {
                    I++;
                    if (FieldName == null) FieldName = string.Empty;
                    if (FNL > FieldName.Length) FieldName = FieldName.PadRight(FNL);
                    else FieldName = FieldName.Substring(0, FNL);
                    FieldName = Elrevia.Vcl.SysUtils.Unit.Format("%s_%d", new object[] { FieldName, I });
                }
                // Codes below 26 index DataTypeMap directly and 4103 maps to a wide string. Every
                // other code gives ftUnknown and is dropped at the check further down.
                if (FieldDesc.iFldType < 26)
                    DataType = Elrevia.Vcl.DSIntf.Unit.DataTypeMap[FieldDesc.iFldType];
                else if (FieldDesc.iFldType == 4103)
                    DataType = TFieldType.ftWideString;
                else DataType = TFieldType.ftUnknown;
                Size = 0;
                Precision = 0;
                switch (FieldDesc.iFldType)
                {
                    case 1: case 9:
                    case 15: case 20:
                    case 21:
                        // Size comes straight from iUnits1; subtype 38 turns the field into a GUID
                        // field.
                        Size = FieldDesc.iUnits1;
                        if (FieldDesc.iFldSubType == 38) DataType = TFieldType.ftGuid;
                        break;
                    case 4103:
                        // Halves iUnits1, so 40 becomes a Size of 20, which matches the two bytes
                        // per character that DataConvert writes for wide strings.
                        Size = FieldDesc.iUnits1 / 2;
                        break;
                    case 5: case 12:
                        // These two codes are kept only when iFldLen is 2; any other length makes
                        // the type unknown, and the field is dropped.
                        if (FieldDesc.iFldLen != 2) DataType = TFieldType.ftUnknown;
                        break;
                    case 6:
                        if (FieldDesc.iFldSubType == 29) DataType = TFieldType.ftAutoInc;
                        break;
                    case 7:
                        if (FieldDesc.iFldSubType == 21) DataType = TFieldType.ftCurrency;
                        break;
                    case 8: case 25:
                        // Example: iUnits1 18 and iUnits2 -4 give Precision 18 and Size 4, because
                        // the sign of iUnits2 is discarded.
                        Size = global::System.Math.Abs(FieldDesc.iUnits2);
                        Precision = FieldDesc.iUnits1;
                        if (FieldDesc.iFldType == 25) DataType = TFieldType.ftFMTBcd;
                        break;
                    case 3:
                        Size = FieldDesc.iUnits1;
                        // Subtypes 22 to 28, 33 and 34 index BlobTypeMap at subtype minus 22, so
                        // 22 reads entry 0 and 34 reads entry 12; the map needs at least 13
                        // entries.
                        if (FieldDesc.iFldSubType >= 22 && FieldDesc.iFldSubType <= 28
                            || FieldDesc.iFldSubType == 33 || FieldDesc.iFldSubType == 34)
                            DataType = Elrevia.Vcl.DSIntf.Unit.BlobTypeMap[FieldDesc.iFldSubType - 22];
                        break;
                    case 23:
                        if (FieldDesc.iFldSubType == 70)
                            DataType = TFieldType.ftReference;
                        break;
                }
                // Unknown types add no definition and, unlike the attribute-8 case, do not use up
                // a field number.
                if (DataType != TFieldType.ftUnknown)
                {
                    FieldDef = FieldDefs.AddFieldDef();
                    FieldDef.FieldNo = FieldID;
                    FieldID++;
                    FieldDef.Name = FieldName;
                    FieldDef.DataType = DataType;
                    FieldDef.Size = Size;
                    FieldDef.Precision = Precision;
                    // Keeps only the low two bits of iFldAttr; for example, 7 yields 3. Other bits
                    // never reach Attributes.
                    FieldDef.Attributes = (TFieldAttributes)((byte)FieldDesc.iFldAttr & 1 | ((byte)FieldDesc.iFldAttr & 2));

                    if (FieldDesc.iFldSubType == 31) FieldDef.Attributes |= TFieldAttributes.faFixed;
                    FieldDef.InternalCalcField = (int)FieldDesc.bCalculated != 0;
                    switch (DataType)
                    {
                        // The iUnits1 child descriptors follow the parent directly. Each recursive
                        // call shares FieldID, so the children take consecutive numbers after the
                        // parent.
                        case TFieldType.ftADT:
                            for (I = 0; I <= (FieldDesc.iUnits1 - 1); I++)
                                AddFieldDesc(FieldDescs, ref DescNo, ref FieldID, FieldDef.ChildDefs);
                            break;
                        // Reads only one element descriptor and numbers it with the copy J, so the
                        // child does not advance FieldID. FieldID then jumps by iUnits2: a parent
                        // numbered 5 leaves FieldID at 6, the child gets 6, and with iUnits2 of 3
                        // the next field starts at 9.
                        case TFieldType.ftArray:
                            J = FieldID;
                            AddFieldDesc(FieldDescs, ref DescNo, ref J, FieldDef.ChildDefs);
                            FieldID += FieldDesc.iUnits2;
                            break;
                    } // switch
                }
            }
        }

        /// <summary>
        /// Clears all six pointers first, so a failed allocation lets FreeKeyBuffers in the catch
        /// free only what was allocated. Key buffers hold FRecordSize bytes, the native record
        /// only, and a clone copies its source's key buffers.
        /// </summary>
        protected internal void AllocKeyBuffers()
        {
            try
            {
                for (int KeyIndex = 0; KeyIndex < 6; KeyIndex++)
                {
                    FKeyBuffers[KeyIndex].Data = IntPtr.Zero;
                }
                for (int KeyIndex = 0; KeyIndex < 6; KeyIndex++)
                {
                    FKeyBuffers[KeyIndex].Data = FBufferManager.AllocHGlobal(FRecordSize);
                }
                if (FCloneSource != null)
                {
                    for (int KeyIndex = 0; KeyIndex < 6; KeyIndex++)
                    {
                        CopyKeyBuffer(FCloneSource.FKeyBuffers[KeyIndex], ref FKeyBuffers[KeyIndex]);
                    }
                }
            }
            catch
            {
                FreeKeyBuffers();
                throw;
            }
        }

        /// <summary>
        /// Uses FRecBufSize, the full layout with calculated, info, bookmark and aggregate areas,
        /// unlike the key buffers, which use FRecordSize.
        /// </summary>
        protected internal override IntPtr AllocRecordBuffer()
        {
            IntPtr Result = FBufferManager.AllocHGlobal(FRecBufSize); 
            return Result;
        }

        /// <summary>
        /// Zero means success. For any other status the ANSI message is read from a 2048-byte
        /// unmanaged block, the block is freed, and EDBClient is thrown with both the text and the
        /// status.
        /// </summary>
        protected internal void Check(UInt16 Status)
        {
            if (Status != 0)
            {
                string Result;
                IntPtr ErrorStr = Marshal.AllocHGlobal(2048);
                DSBase.GetErrorString(Status, ErrorStr);
                try
                {
                    Result = Marshal.PtrToStringAnsi(ErrorStr);
                }
                finally
                {
                    Marshal.FreeHGlobal(ErrorStr);
                }
                throw new EDBClient(Result, Status);
            }
        }

        /// <summary>
        /// A nested dataset (DataSetField set) asks its parent to fetch details when the count
        /// status is 16394 and fetching on demand is on. A master-linked dataset fetches only when
        /// it is empty, has a server, is not at provider EOF, has FPacketRecords 0, and its master
        /// is non-empty and not inserting.
        /// </summary>
        protected internal virtual void CheckDetailRecords()
        {
            TField F;
            int I, J;
            int RecCount = default(int);
            object Params = default(object);
            UInt16 Status = DSCursor.GetRecordCount(ref RecCount);
            if (DataSetField != null)
            {
                if (Status == 16394 && FetchOnDemand)
                {
                    FParentDataSet.FetchDetails();
                }
            }
            else
            {
                if ((RecCount == 0) && HasAppServer && !ProviderEOF && FPacketRecords == 0 && !MasterSource.DataSet.IsEmpty()
                    && MasterSource.DataSet.State != TDataSetState.dsInsert)
                {
                    // Builds one element per master link field. Each element is a three-item array
                    // of the index field name, the master field value and the index field data
                    // type, which goes to the server as the fetch parameters.
                    Params = OleVariantHelper.op_Implicit(Elrevia.Vcl.Variants.Unit.VarArrayCreate(new int[] { 0, FMasterLink.Fields.Count - 1 }, 12));
                    for (I = 0; I <= (FMasterLink.Fields.Count - 1); I++)
                    {
                        F = FMasterLink.Fields[I] as TField;
                        OleVariantHelper.set_Items(Params, new int[] { I }, OleVariantHelper.op_Implicit(Elrevia.Vcl.Variants.Unit.VarArrayOf(new object[] { get_IndexFields(I).FieldName, F.Value, get_IndexFields(I).DataType })));
                    }
                    // The packet is appended with HitEOF false, and the dataset moves to its first
                    // record only while it is active.
                    AddDataPacket(DoGetRecords(-1, out J, 0, "", Params), false);
                    if (Active)
                    {
                        First();
                    }
                }

            }
        }

        /// <summary>
        /// Raises unless the state is dsSetKey; the key buffer getters below call it before they
        /// read FKeyBuffers.
        /// </summary>
        protected internal void CheckSetKeyMode()
        {
            if (State != TDataSetState.dsSetKey)
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Vcl.DBConsts.RTLConsts.SNotEditing, this);
        }

        /// <summary>
        /// Calculated fields start right after the native record, so this zeroes CalcFieldsSize
        /// bytes from offset FRecordSize.
        /// </summary>
        protected internal override void ClearCalcFields(IntPtr Buffer)
        {
            for (int I = 0; I < CalcFieldsSize; I++)
                Marshal.WriteByte(Buffer, FRecordSize + I, 0);
        }

        /// <summary>
        /// The change flag is read before base.CloseCursor while DSBase still exists, and it
        /// defaults to true when there is none. Saving, the reset call and the clearing of
        /// FAppServer happen in that order, and the references are cleared at the end.
        /// </summary>
        protected internal override void CloseCursor()
        {
            bool HasData = true;
            TGetRecordOptions Options;
            int RecsOut;
            if (DSBase != null)
            {
                // A 4-byte block receives the property; any nonzero Int32 counts as changed.
                IntPtr HasDataPtr = Marshal.AllocHGlobal(4);
                try
                {
                DSBase.GetProp((DSProp)(DSProp.dspropDATAHASCHANGED), HasDataPtr);
                    HasData = Marshal.ReadInt32(HasDataPtr) != 0;
                }
                finally
                {
                    Marshal.FreeHGlobal(HasDataPtr);
                }
            }
            // Saves to FileName only when data changed and component-state bit 16 is clear.
            if (!string.IsNullOrEmpty(FileName) && HasData && ((ushort)TComponentHelper.get_ComponentState(this) & 16) == 0)
                SaveToFile(FileName, TDataPacketFormat.dfBinary);
            base.CloseCursor();
            if (HasAppServer) 
            {
                // With component-state bit 8 clear, a reset fetch of zero records is sent unless
                // doNoResetCall is set, and the server reference is dropped in either case.
                if (((ushort)TComponentHelper.get_ComponentState(this) & 8) == 0)
                {
                    if ((FDSOptions & TDataSetOptions.doNoResetCall) == 0)
                    {
                        Options = TGetRecordOptions.grReset;
                        DoGetRecords(0, out RecsOut, (int)Options, "", OleVariantHelper.op_Implicit(Elrevia.Vcl.Variants.Unit.Unassigned()));
                    }
                    FAppServer = null;
                }
            }
            else if (FSavePacketOnClose && string.IsNullOrEmpty(FileName) && string.IsNullOrEmpty(ProviderName) && DataSetField == null)
                SaveDataPacket(TDataPacketFormat.dfBinary);
            DSBase = null;
            FCloneSource = null;
            FParentDataSet = null;
        }

        /// <summary>
        /// For wide strings the native form is a 16-bit byte count followed by UTF-16 units with no
        /// terminator, while the field side is null-terminated. Example: "AB" becomes a prefix of 4
        /// with units at offsets 2 and 4; reading back gives L = 2, the units are copied to offsets
        /// 0 and 2, and a zero goes at offset 4.
        /// </summary>
        protected internal override void DataConvert(TField Field, IntPtr Source, IntPtr Dest, bool ToNative)
        {
            int I, L;
            if (Field.DataType == TFieldType.ftWideString)
            {
                if (ToNative)
                {
                    string S;
                    S = Marshal.PtrToStringUni(Source);
                    Marshal.WriteInt16(Dest, (short)((S != null ? S.Length : 0) << 1));
                    for (I = 1; I <= (S != null ? S.Length : 0); I++)
                    {
                        Marshal.WriteInt16(Dest, I << 1, (short)S[I - 1]);
                    }
                }
                else
                {
                    L = Marshal.ReadInt16(Source) / 2;
                    for (I = 1; I <= L; I++)
                    {
                        Marshal.WriteInt16(Dest, 2 * (I - 1), Marshal.ReadInt16(Source, (I << 1)));
                    }
                    Marshal.WriteInt16(Dest, (L << 1), 0);
                }
            }
            else base.DataConvert(Field, Source, Dest, ToNative);
        }

        /// <summary>
        /// Change and scroll events clear the alternate record buffers, a false connect change
        /// drops the server, and a field list change forces the aggregate fields to be set up
        /// again. The base handler always runs afterwards.
        /// </summary>
        protected internal override void DataEvent(TDataEvent Event, object Info)
        {
            switch (Event)
            {
                case TDataEvent.deDataSetChange:
                case TDataEvent.deDataSetScroll:
                    SetAltRecBuffers(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                    break;
                case TDataEvent.deParentScroll:
                    MasterChanged(this);
                    break;
                case TDataEvent.deConnectChange:
                    if (!(bool)Info) AppServer = null;
                    break;
                case TDataEvent.deFieldListChange:
                    FAggFieldsInit = false;
                    break;
                default:
                    break;
            }
            base.DataEvent(Event, Info);
        }

        /// <summary>
        /// Each handle is zeroed after its filter is dropped, so a second call does nothing.
        /// </summary>
        protected internal void DeactivateFilters()
        {
            if (FuncFilter != IntPtr.Zero)
            {
                DSCursor.DropFilter(FuncFilter);
                FDSCursor.FFuncFilter = IntPtr.Zero;
            }
            if (ExprFilter != IntPtr.Zero)
            {
                DSCursor.DropFilter(ExprFilter);
                FDSCursor.FExprFilter = IntPtr.Zero;
            }
        }

        protected internal override void DefChanged(object Sender)
        {
            FStoreDefs = true;
        }

        /// <summary>
        /// Registers the binary "Data" property with ReadData and WriteData; whether it is written
        /// is decided by ShouldStoreData through the holder.
        /// </summary>
        protected internal override void DefineProperties(TFiler Filer)
        {
            DataFilerHolder Holder = default(DataFilerHolder);
            Holder.Filer = Filer;
            base.DefineProperties(Holder.Filer);
            Holder.Filer.DefineBinaryProperty("Data", new TStreamProc(ReadData), new TStreamProc(WriteData), ShouldStoreData(ref Holder, this));
        }

        protected internal virtual void DestroyLookupCursor()
        {
            FFindCursor = null;
        }

        /// <summary>
        /// doDisableInserts raises before the base hook runs. A nested dataset posts its parent
        /// first when the parent is still in insert state.
        /// </summary>
        protected internal override void DoBeforeInsert()
        {
            if ((FDSOptions & TDataSetOptions.doDisableInserts) != 0)
                Elrevia.Vcl.Db.Unit.DatabaseError(MidConst.RTLConsts.SNoInsertsAllowed, this);
            base.DoBeforeInsert();
            if (DataSetField != null)
                if (DataSetField.DataSet.State == TDataSetState.dsInsert)
                    DataSetField.DataSet.Post();
        }


        /// <summary>
        /// When linked through a master source rather than a dataset field, copies the master link
        /// values into the index fields; aggregates are then filled into the active buffer.
        /// </summary>
        protected internal override void DoOnNewRecord()
        {
            int I;
            if (DataSetField == null)
            {
                if (FMasterLink.Active && FMasterLink.Fields.Count > 0)
                    for (I = 0; I <= (FMasterLink.Fields.Count - 1); I++)
                        set_IndexFields(I, FMasterLink.Fields[I] as TField);
            }
            if (AggFields.Count > 0 && AggregatesActive)
                GetAggFieldData(ActiveBuffer());
            base.DoOnNewRecord();
        }

        /// <summary>
        /// An unfiltered dataset searches a separate find cursor that is created with the filters
        /// applied for that moment only, so the search honours Filter and OnFilterRecord. A
        /// filtered dataset moves its main cursor directly.
        /// </summary>
        protected internal override bool FindRecord(bool Restart, bool GoForward)
        {
            CheckBrowseMode();
            SetFound(false);
            UpdateCursorPos();
            CursorPosChanged();
            CheckProviderEOF();
            DoBeforeScroll();
            UInt16 Status;
            bool Result;
            IDSCursor C;
            if (!Filtered)
            {
                // The find cursor is cached between calls. Restart rebuilds it, and otherwise it
                // is first synced to the main cursor's position.
                if (Restart) FFindCursor = null;
                if (FFindCursor == null)
                {
                    ActivateFilters();
                    try
                    {
                        FFindCursor = CreateDSCursor(DSCursor);
                    }
                    finally
                    {
                        DeactivateFilters();
                    }
                }
                else if (!Restart)
                    SyncCursors(FFindCursor, DSCursor);
                C = FFindCursor;
            }
            else C = DSCursor;
            if (GoForward)
            {
                // Restart goes to BOF or EOF and then takes one step, landing on the first or last
                // visible record; without Restart the step starts from the current position.
                if (Restart) Check(C.MoveToBOF());
                Status = C.MoveRelative(1);
            }
            else
            {
                if (Restart) Check(C.MoveToEOF());
                Status = C.MoveRelative(-1);
            }
            // After moving the find cursor, the main cursor is synced to it and Status is taken
            // again from the main cursor's current record.
            if ((object)C != (object)DSCursor)
            {
                SyncCursors(DSCursor, FFindCursor);
                Status = DSCursor.GetCurrentRecord(IntPtr.Zero);
            }
            // Only on success are the buffers resynced with the record centred and Found set, and
            // AfterScroll runs only then.
            if (Status == DBIErrorConsts.DBIERR_NONE)
            {
                Resync(TResyncMode.rmExact | TResyncMode.rmCenter);
                SetFound(true);
            }
            Result = Found;
            if (Result) DoAfterScroll();
            return Result;
        }

        /// <summary>
        /// Each pointer is zeroed after freeing, so calling again frees nothing twice.
        /// </summary>
        protected internal void FreeKeyBuffers()
        {
            for (int KeyIndex = 0; KeyIndex < 6; KeyIndex++)
            {
                if (FKeyBuffers[KeyIndex].Data != IntPtr.Zero) FBufferManager.FreeHGlobal(FKeyBuffers[KeyIndex].Data);
                FKeyBuffers[KeyIndex].Data = IntPtr.Zero;
            }
        }

        protected internal override void FreeRecordBuffer(ref IntPtr Buffer)
        {
            FBufferManager.FreeHGlobal(Buffer);
            Buffer = IntPtr.Zero;
        }

        /// <summary>
        /// Returns Null unless aggregates are active, the active buffer is available, and the
        /// field's handle is a TAggregate in use.
        /// </summary>
        protected internal override object GetAggregateValue(TField Field)
        {
            TAggregate Agg;
            object Result;
            
            Result = Elrevia.Vcl.Variants.Unit.Null();
            IntPtr Buf = IntPtr.Zero;
            if (FAggregatesActive && GetActiveRecBuf(ref Buf))
            {
                Agg = (Field as TAggregateField).Handle as TAggregate;
                if (Agg != null)
                {
                    if (Agg.InUse)
                    {
                        // The first byte of the aggregate slot is a null flag; the value itself
                        // starts one byte after it.
                        if (Marshal.ReadByte(Buf, FAggFieldsOfs + Agg.RecBufOfs) == 1) Result = Elrevia.Vcl.Variants.Unit.Null();
                        else Result = Unit.AggValueAsVariant(Agg, Buf + FAggFieldsOfs + Agg.RecBufOfs + 1);
                    }
                    else Result = Elrevia.Vcl.Variants.Unit.Null();
                }
            }
            return Result;
        }

        protected internal virtual IAppServer GetAppServer()
        {
            if (!HasAppServer)
            {
                // Tries RemoteServer, then ConnectionBroker, then a provider component with
                // ProviderName on the Owner, wrapped in TLocalAppServer. A provider whose DataSet
                // is this dataset raises instead.
                if (!string.IsNullOrEmpty(ProviderName)) if (RemoteServer != null) FAppServer = RemoteServer.GetServer();
                    else if (ConnectionBroker != null) FAppServer = ConnectionBroker.GetServer();
                    else if (TComponentHelper.get_Owner(this) != null)
                    {
                        System.ComponentModel.Component provider = TComponentHelper.FindComponent(TComponentHelper.get_Owner(this), ProviderName);
                        if (provider != null && provider is TCustomProvider)
                        {
                            var obj = Elrevia.Vcl.Provider.Unit.GetObjectProperty(provider, "DataSet");
                            if (obj != null && obj.Equals(this))
                                Elrevia.Vcl.Db.Unit.DatabaseError(MidConst.RTLConsts.SNoCircularReference, this);
                            FAppServer = new TLocalAppServer(provider as TCustomProvider);
                        }
                    }
                // Raises when no server was found, including when ProviderName is empty.
                if (!HasAppServer) Elrevia.Vcl.Db.Unit.DatabaseError(MidConst.RTLConsts.SNoDataProvider, this);
            }
            return FAppServer;
        }

        /// <summary>
        /// Copies BookmarkSize bytes from the buffer's bookmark slot; the caller supplies Bookmark
        /// storage of that size.
        /// </summary>
        protected internal override void GetBookmarkData(IntPtr Buffer, ref IntPtr Bookmark)
        {
            for (int I = 0; I < BookmarkSize; I++)
                Marshal.WriteByte(Bookmark, I, Marshal.ReadByte(Buffer, FBookmarkOfs + I));
        }

        protected internal override TBookmarkFlag GetBookmarkFlag(IntPtr Buffer)
        {
            TRecInfo rInfo = (TRecInfo)Marshal.PtrToStructure(Buffer + FRecInfoOfs, typeof(TRecInfo));
            return rInfo.BookmarkFlag;
        }

        protected internal override bool GetCanModify()
        {
            int Result;
            if (!FCanModify || ReadOnly) Result = 0; else Result = 1;
            return Result != 0;
        }

        protected internal override TDataSource GetDataSource()
        {
            return FMasterLink.DataSource;
        }

        /// <summary>
        /// FIndexFieldMap holds 1-based field numbers, hence FieldDefs[Fld - 1] in the message for
        /// a missing field. An index outside 0 to FIndexFieldCount - 1 raises.
        /// </summary>
        protected internal TField GetIndexField(int Index)
        {
            if ((Index < 0) || (Index >= FIndexFieldCount))
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Vcl.DBConsts.RTLConsts.SFieldIndexError, this);
            int Fld = FIndexFieldMap[Index];
            TField Result = FieldByNumber(Fld);
            if (Result == null)
                Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Vcl.DBConsts.RTLConsts.SIndexFieldMissing, new object[] { FieldDefs[Fld - 1].Name }, this);
            return Result;
        }

        protected internal int GetIndexFieldCount()
        {
            return FIndexFieldCount;
        }

        /// <summary>
        /// Fields with FieldNo 0 or below are never index fields; otherwise a linear scan of the
        /// map decides.
        /// </summary>
        protected internal override bool GetIsIndexField(TField Field)
        {
            int I;
            bool Result = false;
            if (Field.FieldNo > 0)
            {
                for (I = 0; I <= (FIndexFieldCount - 1); I++)
                {
                    if (FIndexFieldMap[I] == Field.FieldNo)
                    {
                        Result = true;
                        break;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// FKeyBuffer selects which of the six key buffers is read; this is valid only in dsSetKey.
        /// </summary>
        protected internal bool GetKeyExclusive()
        {
            CheckSetKeyMode();
            return FKeyBuffers[(int)FKeyBuffer].Exclusive;
        }

        protected internal int GetKeyFieldCount()
        {
            CheckSetKeyMode();
            return FKeyBuffers[(int)FKeyBuffer].FieldCount;
        }

        /// <summary>
        /// gmNext and gmPrior move one step; every other mode reads the current record without
        /// moving.
        /// </summary>
        protected internal override TGetResult GetRecord(IntPtr Buffer, TGetMode GetMode, bool DoCheck)
        {
            uint pRecNo = default(uint);
            TRecInfo rInfo = default(TRecInfo);
            UInt16 Status;
            TGetResult Result;
            IDSCursor C = DSCursor;
            switch (GetMode)
            {
                case TGetMode.gmNext:
                    Status = C.MoveRelative(1);
                    // At EOF with more data on the provider and fetching on demand, the cursor
                    // steps back, more data is fetched, and the move of one is retried from that
                    // record.
                    if (Status == DBIErrorConsts.DBIERR_EOF && !ProviderEOF && FFetchOnDemand)
                    {
                        C.MoveRelative(-1);
                        FetchMoreData(false);
                        Status = C.MoveRelative(1);
                    }
                    ;
                    break;
                case TGetMode.gmPrior:
                    Status = C.MoveRelative(-1);
                    break;
                default:
                    Status = DBIErrorConsts.DBIERR_NONE;
                    break;
            }
            if (Status == DBIErrorConsts.DBIERR_NONE)
                Status = C.GetCurrentRecord(Buffer);
            switch (Status)
            {
                // A successful read fills aggregates, then record info (bfCurrent, sequence
                // number, attribute), then calculated fields, then the bookmark. Calculated fields
                // are computed after the native data and record info are in place.
                case DBIErrorConsts.DBIERR_NONE:
                    if (AggFields.Count > 0 && AggregatesActive)
                        GetAggFieldData(Buffer);
                    rInfo.BookmarkFlag = TBookmarkFlag.bfCurrent;
                    C.GetSequenceNumber(ref pRecNo);
                    rInfo.RecordNumber = (int)pRecNo;
                    C.GetRecordAttribute(ref rInfo.Attribute);
                    Marshal.StructureToPtr(rInfo, Buffer + FRecInfoOfs, false);
                    GetCalcFields(Buffer);
                    Check(C.GetCurrentBookMark(Buffer + FBookmarkOfs));
                    Result = TGetResult.grOK;
                    break;
                case DBIErrorConsts.DBIERR_BOF:
                    Result = TGetResult.grBOF;
                    break;
                case DBIErrorConsts.DBIERR_EOF:
                    Result = TGetResult.grEOF;
                    break;
                // Any other status gives grError, and it is raised only when DoCheck is true.
                default:
                    Result = TGetResult.grError;
                    if (DoCheck) Check(Status);
                    break;
            }
            return Result;
        }

        protected internal override int GetRecordCount()
        {
            CheckActive();
            // The parent cursor is repositioned first unless the parent is inserting, so a nested
            // count reflects the current parent row.
            if (FParentDataSet != null && FParentDataSet.State != TDataSetState.dsInsert) FParentDataSet.UpdateCursorPos();
            UInt16 Status;
            int Result = default(int);
            Status = DSCursor.GetRecordCount(ref Result);
            // Status 16394 is not raised, and the count is returned as the cursor left it.
            if (Status != 16394)
                Check(Status);
            return Result;
        }

        protected internal override int GetRecNo()
        {
            CheckActive();
            // Returns -1 during dsInternalCalc; during dsCalcFields it reads CalcBuffer instead of
            // the active buffer.
            if (State == TDataSetState.dsInternalCalc) return -1;
            IntPtr Buffer;
            if (State == TDataSetState.dsCalcFields) Buffer = CalcBuffer; else Buffer = ActiveBuffer();
            TRecInfo rInfo = (TRecInfo)Marshal.PtrToStructure(Buffer + FRecInfoOfs, typeof(TRecInfo));
            return rInfo.RecordNumber;
        }

        protected internal override UInt16 GetRecordSize()
        {
            return (UInt16)FRecordSize;
        }

        protected internal virtual TCustomRemoteServer GetRemoteServer()
        {
            return FRemoteServer;
        }

        protected internal override object GetStateFieldValue(TDataSetState State, TField Field)
        {
            FieldStatePair Pair = default(FieldStatePair);
            Pair.Field = Field;
            Pair.State = State;
            object Result;
            switch (Pair.State)
            {
                case TDataSetState.dsNewValue:
                    // With no new-value buffer set, the active buffer is used for this one read
                    // and cleared in finally, so a later call starts with none again.
                    if (FNewValueBuffer == IntPtr.Zero)
                    {
                        FNewValueBuffer = ActiveBuffer();
                        try
                        {
                            Result = GetFieldValue2(ref Pair, this, FNewValueBuffer);
                        }
                        finally
                        {
                            FNewValueBuffer = IntPtr.Zero;
                        }
                    }
                    else Result = GetFieldValue2(ref Pair, this, FNewValueBuffer);
                    break;
                case TDataSetState.dsCurValue:
                    Result = GetFieldValue2(ref Pair, this, FCurValueBuffer);
                    break;
                default:
                    Result = base.GetStateFieldValue(Pair.State, Pair.Field);
                    break;
            }
            return Result;
        }

        /// <summary>
        /// Clears the flags and field count, and has the cursor set up the record data; a nonzero
        /// status raises.
        /// </summary>
        protected internal void InitKeyBuffer(ref TKeyBuffer Buffer)
        {
            Buffer.Modified = false;
            Buffer.Exclusive = false;
            Buffer.FieldCount = 0;
            Check(DSCursor.InitRecord(Buffer.Data));
        }
        protected internal override void InitRecord(IntPtr Buffer)
        {
            base.InitRecord(Buffer);
            TRecInfo rInfo;
            // A freshly set up record is marked inserted with number -1 and attribute 4, which
            // GetRecNo and GetBookmarkFlag later read back.
            rInfo.BookmarkFlag = TBookmarkFlag.bfInserted;
            rInfo.RecordNumber = -1;
            rInfo.Attribute = 4;
            Marshal.StructureToPtr(rInfo, Buffer + FRecInfoOfs, false);
        }

        protected internal override void InternalAddRecord(IntPtr Buffer, bool Append)
        {
            // Append moves to EOF first; otherwise the record is inserted at the current cursor
            // position.
            if (Append) DSCursor.MoveToEOF();
            Check(DSCursor.InsertRecord(Buffer));
        }

        protected internal override void InternalCancel()
        {
            // Blobs are released only when the dataset has blob fields.
            if (BlobFieldCount > 0) DSBase.ReleaseBlobs(0);
        }
    }
}
