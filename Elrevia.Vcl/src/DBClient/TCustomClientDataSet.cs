/*
 * Wraps a client-side dataset engine reached through COM-style cursor and base interfaces, and
 * keeps a Delphi-style record-buffer model in step with it. Expression and callback filters,
 * aggregates, indexes and master/detail ranges are all pushed down to the engine's cursor, while
 * callbacks such as FilterCallback and CalcFieldsCallBack let the engine call back into dataset
 * code with a temporary state set. Buffer offsets computed by InitBufferPointers are shared by the
 * aggregate, bookmark and master/detail code, so they must be recomputed whenever record,
 * calculated or aggregate sizes change. When a provider is attached, CheckProviderEOF and
 * FetchMoreData pull more packets before operations that need the full record set.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.DBClient;

using Elrevia.Vcl;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.ComObj;
using Elrevia.Vcl.CustomUpdate;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBCommon;
using Elrevia.Vcl.DSIntf;
using Elrevia.Vcl.Midas;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Variants;

public partial class TCustomClientDataSet : TDataSet
{
    /// <summary>
    /// Holds one TList per slot, and slots may be null; GetActiveAggs returns null for an index
    /// past the end, and ClearActiveAggs disposes each non-null inner list before emptying this
    /// one.
    /// </summary>
    internal TList FActiveAggLists;

    /// <summary>
    /// One bit per aggregate field that has changed; DoAggUpdates compares it with each aggregate's
    /// dependent fields and then clears every bit.
    /// </summary>
    internal TBits FAggFieldsUpdated;

    internal bool FAggFieldsInit;

    internal int FAggFieldsSize;

    internal int FAggGrpIndOfs;

    internal int FAggFieldsOfs;

    internal int FAggGrpIndSize;

    internal TAggregates FAggregates;

    internal bool FAggregatesActive;

    internal TDBBufferList FBufferManager;

    internal string FCommandText;

    internal bool FDisableStringTrim;

    internal TDSBaseWrapper FDSBase;

    internal TCursorWrapper FDSCursor;

    internal TDataSetOptions FDSOptions;

    /// <summary>
    /// Shares one field for two meanings with FIndexName below: FFieldsIndex decides whether
    /// FIndexName holds field names or an index name.
    /// </summary>
    internal IDSCursor FFindCursor;

    internal TCustomClientDataSet FCloneSource;

    internal TCustomClientDataSet FReconcileDataSet;

    internal TDataPacketWrapper FSavedPacket;

    internal TDataPacketWrapper FDeltaPacket;

    internal TParams FParams;

    internal TIndexDefs FIndexDefs;

    internal string FIndexName;

    internal string FFileName;

    /// <summary>
    /// Points at the record the engine is currently asking about during FilterCallback;
    /// GetActiveRecBuf returns it while the state is dsFilter.
    /// </summary>
    internal IntPtr FFilterBuffer;

    internal int FGroupingLevel;

    /// <summary>
    /// Keeps a copy of the parent's last bookmark bytes, so that MasterChanged can tell whether a
    /// nested detail must be repositioned.
    /// </summary>
    internal byte[] FLastParentBM;

    internal TMasterDataLink FMasterLink;

    internal int[] FIndexFieldMap;

    /// <summary>
    /// Indexed by FKeyBuffer; GetActiveRecBuf uses the selected entry's data while the state is
    /// dsSetKey.
    /// </summary>
    internal TKeyBuffer[] FKeyBuffers;

    internal TKeyIndex FKeyBuffer;

    internal IntPtr FNewValueBuffer;

    internal IntPtr FOldValueBuffer;

    internal IntPtr FCurValueBuffer;

    internal int FIndexFieldCount;

    internal int FIndexGroupingLevel;

    internal IAppServer FAppServer;

    internal string FProviderName;

    internal TCustomRemoteServer FRemoteServer;

    /// <summary>
    /// Records to request per fetch; zero disables both CheckProviderEOF and the partial fetch in
    /// FetchMoreData.
    /// </summary>
    internal int FPacketRecords;

    internal int FConstDisableCount;

    internal int FMaxAggGroupingLevel;

    internal TCustomClientDataSet FParentDataSet;

    internal ushort FKeySize;

    internal int FRecordSize;

    /// <summary>
    /// FRecInfoOfs, FBookmarkOfs, FAggGrpIndOfs and FAggFieldsOfs are byte offsets inside each
    /// record buffer, and FRecBufSize is the total; all are set by InitBufferPointers.
    /// </summary>
    internal int FBookmarkOfs;

    internal int FRecInfoOfs;

    internal int FRecBufSize;

    internal bool FReadOnly;

    internal bool FFieldsIndex;

    internal bool FCanModify;

    internal bool FInReconcileCallback;

    internal bool FNotifyCallback;

    internal bool FOpeningFile;

    internal bool FProviderEOF;

    internal bool FFetchOnDemand;

    internal bool FStoreDefs;

    internal bool FSavePacketOnClose;

    internal TReconcileErrorEvent FOnReconcileError;

    internal TUpdateStatusSet FStatusFilter;

    internal TRemoteEvent FBeforeApplyUpdates;

    internal TRemoteEvent FAfterApplyUpdates;

    internal TRemoteEvent FBeforeGetRecords;

    internal TRemoteEvent FAfterGetRecords;

    internal TRemoteEvent FBeforeRowRequest;

    internal TRemoteEvent FAfterRowRequest;

    internal TRemoteEvent FBeforeExecute;

    internal TRemoteEvent FAfterExecute;

    internal TRemoteEvent FBeforeGetParams;

    internal TRemoteEvent FAfterGetParams;

    internal TConnectionBroker FConnectionBroker;

    internal void AddExprFilter(string Expr, TFilterOptions Options)
    {
        // Drops any existing expression filter first, so that at most one expression filter is
        // active; an empty Expr therefore just removes the filter.
        if (ExprFilter != IntPtr.Zero)
        {
            DSCursor.DropFilter(ExprFilter);
            FDSCursor.FExprFilter = IntPtr.Zero;
        }
        if (FDSCursor == null)
            FDSCursor = new TCursorWrapper();
        // The parser turns the expression into a byte block, which is copied into unmanaged memory
        // only for the AddFilter call and freed right after it.
        if (SysUtils.Unit.CompareStr(Expr, "") != 0)
        {
            TExprParser parser = new TExprParser(this, Expr, Options, TParserOptions.poExtSyntax, "", null, DSIntf.Unit.FieldTypeMap);
            try
            {
                // Fetches any remaining provider records before the filter is added.
                CheckProviderEOF();
                IntPtr filterData = Marshal.AllocHGlobal(parser.DataSize);
                try
                {
                    Marshal.Copy(parser.FilterData, 0, filterData, parser.DataSize);
                    Check(DSCursor.AddFilter(filterData, (uint)parser.DataSize, ref FDSCursor.FExprFilter));
                }
                finally
                {
                    Marshal.FreeHGlobal(filterData);
                }
            }
            finally
            {
                parser.Dispose();
            }
        }
    }

    internal void AddFuncFilter()
    {
        // Replaces a previous callback filter rather than stacking a second one; the engine will
        // call FilterCallback for each record it evaluates.
        if (FuncFilter != IntPtr.Zero)
            DSCursor.DropFilter(FuncFilter);
        CheckProviderEOF();
        if (FDSCursor == null)
            FDSCursor = new TCursorWrapper();
        Check(DSCursor.AddFilterCallBack(0u, FilterCallback, ref FDSCursor.FFuncFilter));
    }

    /// <summary>
    /// Called by the engine to compute calculated fields for RecBuf; the state is switched to
    /// dsInternalCalc so that field access resolves to CalcBuffer through GetActiveRecBuf.
    /// </summary>
    internal ushort CalcFieldsCallBack(int ClientData, IntPtr RecBuf)
    {
        try
        {
            TDataSetState savedState = SetTempState(TDataSetState.dsInternalCalc);
            try
            {
                CalculateFields(RecBuf);
            }
            finally
            {
                RestoreState(savedState);
            }
        }
        catch (Exception exception)
        {
            object wrappedException = ((exception is RuntimeWrappedException runtimeWrapped) ? runtimeWrapped.WrappedException : exception);
            Elrevia.Delphi.System.Unit.bfr = wrappedException;
            Elrevia.Delphi.System.Unit.bfr = null;
        }
        return 0;
    }

    internal void CheckFieldProps()
    {
        // One memory stream is reused for every field's FIELDPROPS blob and is cleared after each
        // one is read.
        TMemoryStream stream = new TMemoryStream();
        try
        {
            int index = 0;
            while (index < FieldCount)
            {
                if (Fields[index] is TObjectField objectField)
                {
                    ApplyObjectFieldTypes(this, objectField);
                }
                // Each of ORIGIN, PROVFLAGS and FIELDPROPS is optional per field; a null or
                // unassigned value leaves that field property unchanged.
                object value = InternalGetOptionalParam("ORIGIN", Fields[index].FieldNo);
                if (!Variants.Unit.VarIsNull(value) && !Variants.Unit.VarIsClear(value))
                {
                    Fields[index].Origin = Variants.Unit.VarToStr(value);
                }
                value = InternalGetOptionalParam("PROVFLAGS", Fields[index].FieldNo);
                if (!Variants.Unit.VarIsNull(value) && !Variants.Unit.VarIsClear(value))
                {
                    int providerFlags = Convert.ToInt32(value);
                    Fields[index].ProviderFlags = (TProviderFlags)(byte)Elrevia.Delphi.System.Unit.bgj((uint)providerFlags, 1, 0, 4, 0);
                }
                value = InternalGetOptionalParam("FIELDPROPS", Fields[index].FieldNo);
                // FIELDPROPS is read only when it arrives as an array; its bytes are replayed
                // through TPropReader as a property list until the list ends.
                if (!Variants.Unit.VarIsNull(value) && !Variants.Unit.VarIsClear(value) && Variants.Unit.VarIsArray(value))
                {
                    stream.Size = (((value as byte[]) == null) ? 0 : (value as byte[]).Length);
                    stream.Position = 0L;
                    stream.Write(value as byte[], (int)stream.Size);
                    stream.Position = 0L;
                    value = Variants.Unit.Null();
                    Elrevia.Vcl.Provider.TPropReader reader = new Elrevia.Vcl.Provider.TPropReader(stream, 1024);
                    try
                    {
                        reader.ReadListBegin();
                        while (!reader.EndOfList())
                        {
                            reader.ReadProperty(Fields[index]);
                        }
                    }
                    finally
                    {
                        stream.Clear();
                        reader.Dispose();
                    }
                }

                index++;
            }
        }
        finally
        {
            stream.Dispose();
        }
    }

    internal void CheckMasterRange()
    {
        // Does nothing unless the master link is active and names at least one field; otherwise
        // any existing range is left as it is.
        if (FMasterLink.Active && FMasterLink.Fields.Count > 0)
        {
            SetLinkRanges(FMasterLink.Fields);
            SetCursorRange();
            if (FetchOnDemand)
                CheckDetailRecords();
        }
    }

    internal void CheckProviderEOF()
    {
        // Fetches everything still on the server only when a provider is attached, EOF has not
        // been reached, fetch-on-demand is on and packets are limited; FetchMoreData(true)
        // requests -1 records.
        if (HasAppServer && !ProviderEOF && FFetchOnDemand && FPacketRecords != 0)
            FetchMoreData(true);
    }

    internal void ClearActiveAggs()
    {
        if (FActiveAggLists != null)
        {
            // Inner lists are disposed, but the outer list is only emptied, so it stays usable for
            // later aggregate groupings.
            int last = FActiveAggLists.Count - 1;
            for (int index = 0; index <= last; index++)
            {
                if (FActiveAggLists[index] != null)
                    ((TList)FActiveAggLists[index]).Dispose();
            }
            FActiveAggLists.Clear();
        }
    }

    internal void ClearSavedPacket()
    {
        if (FSavedPacket != null)
            DSIntf.Unit.FreeDataPacket(ref FSavedPacket.FPacket);
    }

    internal void CloseAggs()
    {
        // Releases the engine-side aggregate handles first; the handle and in-use flag are reset
        // even when no cursor exists, so the aggregates look closed afterwards.
        int lastAggregate = FAggregates.Count - 1;
        for (int index = 0; index <= lastAggregate; index++)
        {
            if (FAggregates[index].AggHandle != 0 && DSCursor != null)
                DSCursor.DropAggregate(FAggregates[index].AggHandle);

            FAggregates[index].AggHandle = 0;
            FAggregates[index].FInUse = false;
        }
        // Then disposes the TAggregate objects attached to aggregate fields and clears
        // FAggFieldsInit, so aggregates are built again on the next use.
        int lastField = AggFields.Count - 1;
        for (int index = 0; index <= lastField; index++)
        {
            TAggregateField aggregateField = (TAggregateField)(object)AggFields[index];
            if (aggregateField.Handle != null)
            {
                ((TAggregate)aggregateField.Handle).Dispose();
                aggregateField.Handle = null;
            }
        }
        FAggFieldsInit = false;
    }

    internal IDSBase CreateDSBase()
    {
        // Creates the engine base object from its class ID and the interface ID string; the result
        // is null if the created object does not support IDSBase.
        DSIntf.Unit.CreateDbClientObject(SysUtils.Unit.StringToGUID(DSIntf.Unit.CLSID_DSBase), SysUtils.Unit.StringToGUID("9E8D2FA2-591C-11D0-BF52-0020AF32BD64"), out var obj);
        return obj as IDSBase;
    }

    internal IDSCursor CreateDSCursor(IDSCursor SourceCursor)
    {
        DSIntf.Unit.CreateDbClientObject(SysUtils.Unit.StringToGUID(DSIntf.Unit.CLSID_DSCursor), SysUtils.Unit.StringToGUID("9E8D2FA4-591C-11D0-BF52-0020AF32BD64"), out var obj);
        IDSCursor cursor = obj as IDSCursor;
        // A clone shares the source cursor's data, while a new cursor is opened on this dataset's
        // own DSBase, so DSBase must exist first.
        if (SourceCursor != null)
            Check(cursor.CloneCursor(SourceCursor));
        else
            Check(cursor.InitCursor(DSBase));

        return cursor;
    }

    internal void EncodeFieldDesc(ref DSFLDDesc FieldDesc, string Name, TFieldType DataType, int Size, int Precision, bool Calculated, TFieldAttributes Attributes)
    {
        FieldDesc.szName = Name;
        // Wide strings get a fixed type code instead of the FieldTypeMap entry, and the subtype is
        // still taken from FldSubTypeMap.
        if (DataType == TFieldType.ftWideString)
            FieldDesc.iFldType = 4103;
        else
            FieldDesc.iFldType = DSIntf.Unit.FieldTypeMap[(int)DataType];

        FieldDesc.iFldSubType = DSIntf.Unit.FldSubTypeMap[(int)DataType];
        FieldDesc.bCalculated = (Elrevia.Delphi.System.LongBool)(Calculated ? -1 : 0);
        FieldDesc.iFldAttr = (byte)Attributes;
        switch (DataType)
        {
            case TFieldType.ftString:
            case TFieldType.ftBytes:
            case TFieldType.ftVarBytes:
            case TFieldType.ftBlob:
            case TFieldType.ftMemo:
            case TFieldType.ftGraphic:
            case TFieldType.ftFmtMemo:
            case TFieldType.ftParadoxOle:
            case TFieldType.ftDBaseOle:
            case TFieldType.ftTypedBinary:
            case TFieldType.ftFixedChar:
            case TFieldType.ftADT:
            case TFieldType.ftArray:
            case TFieldType.ftDataSet:
            case TFieldType.ftOraBlob:
            case TFieldType.ftOraClob:
            case TFieldType.ftGuid:
                FieldDesc.iUnits1 = Size;
                break;
            case TFieldType.ftWideString:
                // Wide string size is counted in characters but stored in bytes, so Size 20
                // becomes iUnits1 40.
                FieldDesc.iUnits1 = Size * 2;
                break;
            case TFieldType.ftBCD:
            case TFieldType.ftFMTBcd:
                // Precision outside 1..32 falls back to 32: Precision 0 or 40 gives 32, and
                // Precision 10 gives 10; iUnits2 takes Size.
                FieldDesc.iUnits1 = ((Precision > 0 && Precision <= 32) ? Precision : 32);
                FieldDesc.iUnits2 = Size;
                break;
            case TFieldType.ftUnknown:
                break;
        }
    }

    internal void EncodeIndexDesc(ref DSIDXDesc IndexDesc, string Name, string Fields, string DescFields, string CaseInsFields, TIndexOptions Options)
    {
        IndexDesc.szName = Name;
        IndexDesc.bUnique = (Elrevia.Delphi.System.LongBool)((Options & TIndexOptions.ixUnique) != 0 ? -1 : 0);
        // The ixDescending and ixCaseInsensitive options apply to every key field only when no
        // explicit field list is given; otherwise the lists below mark single fields.
        Elrevia.Delphi.System.LongBool descending = (Elrevia.Delphi.System.LongBool)(((Options & TIndexOptions.ixDescending) != 0 && SysUtils.Unit.CompareStr(DescFields, "") == 0) ? -1 : 0);
        Elrevia.Delphi.System.LongBool caseInsensitive = (Elrevia.Delphi.System.LongBool)(((Options & TIndexOptions.ixCaseInsensitive) != 0 && SysUtils.Unit.CompareStr(CaseInsFields, "") == 0) ? -1 : 0);

        int position = 1;
        // Appends key fields starting at the iFields count passed in, so the caller should pass a
        // cleared descriptor; at most 16 fields are taken and any further names are ignored.
        for (; position <= (Fields?.Length ?? 0) && IndexDesc.iFields < 16; IndexDesc.iFields = IndexDesc.iFields + 1)
        {
            IndexDesc.iKeyFields[IndexDesc.iFields] = FieldDefList.FieldByName(Db.Unit.ExtractFieldName(Fields, ref position)).FieldNo;
            IndexDesc.bDescending[IndexDesc.iFields] = (int)descending;
            IndexDesc.bCaseInsensitive[IndexDesc.iFields] = (int)caseInsensitive;
        }

        position = 1;
        // Marks only the named fields. For example, Fields "A;B" with DescFields "B" gives iFields
        // 2 and bDescending [0, 1].
        while (position <= (DescFields?.Length ?? 0))
        {
            IndexDesc.bDescending[FindIndexFieldPosition(ref IndexDesc, this, Db.Unit.ExtractFieldName(DescFields, ref position))] = 1;
        }

        position = 1;
        while (position <= (CaseInsFields?.Length ?? 0))
        {
            IndexDesc.bCaseInsensitive[FindIndexFieldPosition(ref IndexDesc, this, Db.Unit.ExtractFieldName(CaseInsFields, ref position))] = 1;
        }
    }

    internal void FetchMoreData(bool All)
    {
        // All asks for -1 records, which means everything; otherwise a packet of FPacketRecords,
        // and a count of 0 skips the server call.
        int count = (All ? (-1) : FPacketRecords);
        if (count != 0)
        {
            int recordsOut;
            AddDataPacket(DoGetRecords(count, out recordsOut, 0, "", (object)Variants.Unit.Unassigned()), recordsOut != count);
            // Fewer records than requested means the provider is exhausted. For example, asking
            // for 50 and receiving 30 sets ProviderEOF; with All, any non-negative count returned
            // sets it too.
            ProviderEOF = recordsOut != count;
        }
    }

    internal Elrevia.Delphi.System.LongBool FilterCallback(int ClientData, IntPtr RecBuf)
    {
        TDataSetState savedState = SetTempState(TDataSetState.dsFilter);
        // Field reads during OnFilterRecord resolve to this buffer through GetActiveRecBuf in the
        // dsFilter state.
        FFilterBuffer = RecBuf;
        bool accept = false;
        try
        {
            // A record is accepted unless the handler clears the flag; if the handler throws, the
            // exception goes to the application handler and the flag keeps its last value.
            accept = true;
            get_OnFilterRecord()(this, ref accept);
        }
        catch (Exception exception)
        {
            object wrappedException = ((exception is RuntimeWrappedException runtimeWrapped) ? runtimeWrapped.WrappedException : exception);
            Elrevia.Delphi.System.Unit.bfr = wrappedException;
            Classes.Unit.ApplicationHandleException?.Invoke(this);
            Elrevia.Delphi.System.Unit.bfr = null;
        }
        // The catch block swallows every exception, so the state is always restored before
        // returning to the engine.
        RestoreState(savedState);
        return (Elrevia.Delphi.System.LongBool)(accept ? -1 : 0);
    }

    internal void DoAggUpdates(bool IsUpdate)
    {
        int lastAggregate = FAggregates.Count - 1;
        for (int index = 0; index <= lastAggregate; index++)
        {
            TAggregate aggregate = FAggregates[index];
            // For an update pass, only aggregates whose dependent fields intersect the
            // changed-field bits are notified; otherwise every active, in-use aggregate with a
            // handler is notified.
            if (aggregate.get_OnUpdate() != null && aggregate.Active && aggregate.InUse && (!IsUpdate || BitsIntersect(FAggFieldsUpdated, aggregate.DependentFields)))
                aggregate.get_OnUpdate()(aggregate);
        }
        int lastBit = FAggFieldsUpdated.Size - 1;
        for (int index = 0; index <= lastBit; index++)
        {
            FAggFieldsUpdated[index] = false;
        }
    }

    internal TList GetActiveAggs(int Index)
    {
        // Only the upper bound is checked; an index at or past the end yields null.
        if (Index < FActiveAggLists.Count)
            return FActiveAggLists[Index] as TList;
        else
            return null;
    }

    internal bool GetActiveRecBuf(ref IntPtr RecBuf)
    {
        switch (State)
        {
            case TDataSetState.dsBrowse:
            case TDataSetState.dsBlockRead:
                // An empty dataset in browse mode has no current record, so the method reports
                // false.
                if (IsEmpty())
                    RecBuf = IntPtr.Zero;
                else
                    RecBuf = ActiveBuffer();
                break;
            case TDataSetState.dsEdit:
            case TDataSetState.dsInsert:
                RecBuf = ActiveBuffer();
                break;
            case TDataSetState.dsSetKey:
                RecBuf = FKeyBuffers[(int)FKeyBuffer].Data;
                break;
            case TDataSetState.dsCalcFields:
            case TDataSetState.dsInternalCalc:
                RecBuf = CalcBuffer;
                break;
            case TDataSetState.dsFilter:
                RecBuf = FFilterBuffer;
                break;
            case TDataSetState.dsNewValue:
                RecBuf = FNewValueBuffer;
                break;
            case TDataSetState.dsOldValue:
                // Old values fall back to the current record when no separate old-value buffer is
                // set.
                if (FOldValueBuffer != IntPtr.Zero)
                    RecBuf = FOldValueBuffer;
                else
                    RecBuf = GetCurrentRecordBuffer(this);

                break;
            case TDataSetState.dsCurValue:
                RecBuf = FCurValueBuffer;
                break;
            default:
                RecBuf = IntPtr.Zero;
                break;
        }

        // True only when a buffer was found; unlisted states and null buffers give false.
        return RecBuf != IntPtr.Zero;
    }

    internal void GetAggFieldData(IntPtr Buffer)
    {
        Elrevia.Delphi.System.LongBool isBlank = default(Elrevia.Delphi.System.LongBool);
        int last = AggFields.Count - 1;
        for (int index = 0; index <= last; index++)
        {
            TAggregate aggregate = (AggFields[index] as TAggregateField).Handle as TAggregate;
            if (aggregate != null && aggregate.InUse)
            {
                // Each in-use aggregate owns a slot at FAggFieldsOfs plus its RecBufOfs: one flag
                // byte followed by the value, where 0 means the value was read and is not blank
                // and 1 means it is null.
                IntPtr valueBuffer = IntPtr.Add(Buffer, FAggFieldsOfs + aggregate.RecBufOfs);
                if (aggregate.InUse && aggregate.Active && DSCursor.GetAggregateValue(aggregate.AggHandle, IntPtr.Add(valueBuffer, 1), ref isBlank) == 0 && (int)isBlank == 0)
                    Marshal.WriteByte(valueBuffer, 0);
                else
                    Marshal.WriteByte(valueBuffer, 1);
            }
        }
    }

    internal int GetChangeCount()
    {
        if (Active)
        {
            // The engine writes the property into a caller-supplied 4-byte block, which is read as
            // an int and freed afterwards.
            IntPtr propValue = Marshal.AllocHGlobal(4);
            try
            {
                Check(DSBase.GetProp(DSProp.dspropNOOFCHANGES, propValue));
                return Marshal.ReadInt32(propValue);
            }
            finally
            {
                Marshal.FreeHGlobal(propValue);
            }
        }

        return 0;
    }

    [return: OleVariant]
    internal object GetData()
    {
        IntPtr dataPacket;
        if (Active)
        {
            CheckBrowseMode();
            // Streaming mode is set to 0 before the dataset is streamed; while inactive, the saved
            // packet is used instead, or a zero pointer when there is none.
            DSBase.SetProp(DSProp.dspropXML_STREAMMODE, 0u);
            Check(DSBase.StreamDS(out dataPacket));
        }
        else
        {
            dataPacket = ((FSavedPacket == null) ? IntPtr.Zero : FSavedPacket.FPacket);
        }
        object data = default(object);
        DSIntf.Unit.DataPacketToVariant(dataPacket, ref data);
        return data;
    }

    internal int GetDataSize()
    {
        int result;
        // Nested datasets report -1 because they have no standalone packet.
        if (DataSetField != null)
            result = -1;
        else if (Active)
        {
            // While active, the size comes from a temporary binary packet that is saved, measured
            // and released again.
            SaveDataPacket(TDataPacketFormat.dfBinary);
            if (FSavedPacket != null && FSavedPacket.FPacket != IntPtr.Zero)
                result = DSIntf.Unit.DataPacketSize(FSavedPacket.FPacket);
            else
                result = 0;

            ClearSavedPacket();
        }
        else if (FSavedPacket != null && FSavedPacket.FPacket != IntPtr.Zero)
            result = DSIntf.Unit.DataPacketSize(FSavedPacket.FPacket);
        else
            result = 0;

        return result;
    }

    [return: OleVariant]
    internal object GetDelta()
    {
        CheckBrowseMode();
        object data = default(object);
        Check(DSBase.GetDelta(out var delta));
        // Only one delta packet is kept; the previous one is freed before the new delta is
        // streamed into the same wrapper.
        if (FDeltaPacket != null)
            DSIntf.Unit.FreeDataPacket(ref FDeltaPacket.FPacket);
        else
            FDeltaPacket = new TDataPacketWrapper();
        Check(delta.StreamDS(out FDeltaPacket.FPacket));
        DSIntf.Unit.DataPacketToVariant(FDeltaPacket.FPacket, ref data);
        return data;
    }

    internal IDSBase GetDSBase()
    {
        // These getters return null or zero when no wrapper exists yet, instead of failing.
        if (FDSBase != null)
            return FDSBase.FDSBase;

        return null;
    }

    internal IDSCursor GetDSCursor()
    {
        if (FDSCursor != null)
            return FDSCursor.FCursor;

        return null;
    }

    internal IntPtr GetExprFilter()
    {
        if (FDSCursor != null)
            return FDSCursor.FExprFilter;

        return IntPtr.Zero;
    }

    internal IntPtr GetFuncFilter()
    {
        if (FDSCursor != null)
            return FDSCursor.FFuncFilter;

        return IntPtr.Zero;
    }

    internal TIndexDefs GetIndexDefs()
    {
        if (FIndexDefs == null)
            FIndexDefs = new TIndexDefs(this);
        return FIndexDefs;
    }

    internal string GetIndexFieldNames()
    {
        if (FFieldsIndex)
            return FIndexName;

        return "";
    }

    internal string GetIndexName()
    {
        if (FFieldsIndex)
            return "";

        return FIndexName;
    }

    internal bool GetLogChanges()
    {
        CheckBrowseMode();
        IntPtr propValue = Marshal.AllocHGlobal(4);
        try
        {
            Check(DSBase.GetProp(DSProp.dspropLOGCHANGES, propValue));
            return Marshal.ReadInt32(propValue) != 0;
        }
        finally
        {
            Marshal.FreeHGlobal(propValue);
        }
    }

    internal string GetMasterFields()
    {
        return FMasterLink.FieldNames;
    }

    internal bool GetProviderEOF()
    {
        // A clone takes its EOF flag from its source, because both share the data fetched by the
        // source.
        if (FCloneSource != null)
            FProviderEOF = FCloneSource.ProviderEOF;

        return FProviderEOF;
    }

    internal int GetSavePoint()
    {
        CheckBrowseMode();
        IntPtr propValue = Marshal.AllocHGlobal(4);
        try
        {
            // Unlike the other property reads, the result code of this GetProp call is not passed
            // to Check.
            DSBase.GetProp(DSProp.dspropGETSAVEPOINT, propValue);
            return Marshal.ReadInt32(propValue);
        }
        finally
        {
            Marshal.FreeHGlobal(propValue);
        }
    }

    internal bool GetHasAppServer()
    {
        return FAppServer != null;
    }

    internal unsafe void InitBufferPointers(bool GetProps)
    {
        DSProps cursorProps = default(DSProps);
        cursorProps.__Initialize__();
        // With GetProps false, the previous record size and bookmark size are kept and only the
        // offsets are recomputed, for example after calculated or aggregate sizes change.
        if (GetProps)
        {
            Check(DSCursor.GetCursorProps(ref cursorProps));
            BookmarkSize = cursorProps.iBookMarkSize;
            global::System.Array.Resize(ref FLastParentBM, global::System.Math.Max(0, BookmarkSize));
            FRecordSize = cursorProps.iRecBufSize;
        }

        // Layout is record data, calculated fields, TRecInfo, bookmark, aggregate group
        // indicators, then aggregate values. For example, record 100, calc 20, a 12-byte TRecInfo,
        // bookmark 4, indicators 8 and aggregates 16 give offsets 120, 132, 136 and 144, and a
        // buffer size of 160.
        FRecInfoOfs = FRecordSize + CalcFieldsSize;
        FBookmarkOfs = FRecInfoOfs + sizeof(TRecInfo);
        FAggGrpIndOfs = FBookmarkOfs + BookmarkSize;
        FAggFieldsOfs = FAggGrpIndOfs + FAggGrpIndSize;
        FRecBufSize = FAggFieldsOfs + FAggFieldsSize;
    }

    internal TGroupPosInds InternalGetGroupState(int Level)
    {
        TGroupPosInds result = default(TGroupPosInds);
        GROUPSTATE groupState = default(GROUPSTATE);
        // Only these three return codes are treated as usable; any other code, or an unlisted
        // group state, gives an empty set.
        switch (DSCursor.GetSubGroupState((uint)Level, ref groupState))
        {
            case 0:
            case 8705:
            case 8706:
                switch (groupState)
                {
                    case GROUPSTATE.grSTATEMIDDLE:
                        result = TGroupPosInds.gbMiddle;
                        break;
                    case GROUPSTATE.grSTATEFIRST:
                        result = TGroupPosInds.gbFirst;
                        break;
                    case GROUPSTATE.grSTATELAST:
                        result = TGroupPosInds.gbLast;
                        break;
                    case GROUPSTATE.grSTATEFIRSTLAST:
                        result = TGroupPosInds.gbFirst | TGroupPosInds.gbLast;
                        break;
                }
                break;
        }

        return result;
    }

    internal void InternalFetch(TFetchOptions Options)
    {
        CheckActive();
        UpdateCursorPos();
        Check(DSCursor.GetRowRequestPacket((Elrevia.Delphi.System.LongBool)(((Options & TFetchOptions.foRecord) != 0) ? -1 : 0), (Elrevia.Delphi.System.LongBool)(((Options & TFetchOptions.foBlobs) != 0) ? -1 : 0), (Elrevia.Delphi.System.LongBool)(((Options & TFetchOptions.foDetails) != 0) ? -1 : 0), (Elrevia.Delphi.System.LongBool)(-1), out var dataPacket));
        object Data = default(object);
        DSIntf.Unit.DataPacketToVariant(dataPacket, ref Data);
        // The row request is sent through the topmost parent, because nested datasets have no
        // provider link of their own.
        TCustomClientDataSet rootDataSet = this;
        while (rootDataSet.FParentDataSet != null)
        {
            rootDataSet = rootDataSet.FParentDataSet;
        }

        Data = rootDataSet.DoRowRequest(Data, (byte)Options);
        UpdateCursorPos();
        // The returned packet refreshes the engine's copy of the row, and the active buffer is
        // then reloaded from it.
        Check(DSCursor.RefreshRecord(DSIntf.Unit.VarToDataPacket(Data)));
        DSCursor.GetCurrentRecord(ActiveBuffer());
        // Only a pure detail fetch raises a full dataset-change event; combined options do not
        // match this test.
        if (Options == TFetchOptions.foDetails)
            DataEvent(TDataEvent.deDataSetChange, (object)0);
    }

    internal void MasterChanged(object Sender)
    {
        CheckBrowseMode();
        byte[] parentBookmark = null;
        // A dataset linked through a master link gets a range on the link fields; a nested dataset
        // is repositioned by its parent's bookmark instead.
        if (DataSetField == null)
        {
            SetLinkRanges(FMasterLink.Fields);
            ApplyRange();
            if (FetchOnDemand)
                CheckDetailRecords();
            return;
        }

        // While the parent inserts, the nested detail just moves to its first record.
        if (FParentDataSet.State == TDataSetState.dsInsert)
        {
            First();
            return;
        }

        parentBookmark = new byte[global::System.Math.Max(0, FParentDataSet.BookmarkSize)];
        Marshal.Copy((IntPtr)((int)FParentDataSet.ActiveBuffer() + FParentDataSet.FBookmarkOfs), parentBookmark, 0, FParentDataSet.BookmarkSize);
        // A changed parent bookmark means a different parent row, so details are fetched if
        // needed, the cursor goes to First and the new bookmark is remembered; the same bookmark
        // only resyncs the cursor.
        if (!Unit.SameBookmarkBits(FLastParentBM, parentBookmark))
        {
            if (FetchOnDemand)
                CheckDetailRecords();
            First();
            global::System.Array.Resize(ref FLastParentBM, global::System.Math.Max(0, FParentDataSet.BookmarkSize));
            Marshal.Copy((IntPtr)((int)FParentDataSet.ActiveBuffer() + FParentDataSet.FBookmarkOfs), FLastParentBM, 0, FParentDataSet.BookmarkSize);
        }
        else
        {
            UpdateCursorPos();
            Resync(default(TResyncMode));
        }
    }

    internal void MasterDisabled(object Sender)
    {
        CancelRange();
    }
}
