/*
 * Implements the filter, key-buffer, index, remote-server and data-packet setters of a client
 * dataset, along with property and event accessors that mostly forward to the base dataset or to
 * private fields and Set methods. Filter changes go through the cursor: SetFiltered,
 * SetFilterOptions, SetFilterText and SetOnFilterRecord rebuild the cursor's filters and return to
 * the first record. The key methods share FKeyBuffer, which selects the active entry in
 * FKeyBuffers, and they write index-field values into that entry while the dataset is in dsSetKey
 * state. The index methods talk to DSCursor and DSBase through unmanaged memory, and that memory
 * is freed in finally blocks.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Midas;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.DBTables;
using Elrevia.Vcl.DBConsts;
using Elrevia.Vcl.DSIntf;
using Elrevia.Vcl.Math;

namespace Elrevia.Vcl.DBClient
{
	public partial class TCustomClientDataSet : TDataSet
	{
        /// <summary>
        /// When the dataset is open, a change to Filtered rebuilds the cursor's filters. When it is
        /// closed, only the flag is stored.
        /// </summary>
        protected internal override void SetFiltered(bool Value)
        {
            if ((Active))
            {
                CheckBrowseMode();
                // Only a real change touches the cursor. Setting the same value still reaches
                // First() below.
                if ((Filtered != Value))
                {
                    // The lookup cursor is destroyed and the cursor is moved to BOF before the
                    // filters change, so no position taken under the old filter set stays in use.
                    DestroyLookupCursor();
                    DSCursor.MoveToBOF();
                    if ((Value))
                    {
                        ActivateFilters();
                    }
                    else
                    {
                        DeactivateFilters();
                    }
                    // The base flag is set after the cursor filters change, so Filtered still
                    // reports the old value while ActivateFilters or DeactivateFilters run.
                    base.SetFiltered(Value);
                }
                // Repositions to the first record on every call made while the dataset is active,
                // even when Filtered did not change.
                First();
            }
            else
            {
                // A closed dataset has no cursor to rebuild, so only the base flag is stored.
                base.SetFiltered(Value);
            }
        }

        /// <summary>
        /// Filter text and options are always applied together. Each setter pairs its new value
        /// with the current value of the other one, for example new options with the existing
        /// Filter string.
        /// </summary>
        protected internal override void SetFilterOptions(TFilterOptions Value)
        {
            SetFilterData(Filter, Value);
        }

        /// <summary>
        /// The new text goes into SetFilterData together with the current FilterOptions.
        /// </summary>
        protected internal override void SetFilterText([In] string Value)
        {
            SetFilterData(Value, FilterOptions);
        }

        /// <summary>
        /// Index is a position in the current index's field list as GetIndexField resolves it.
        /// Assign copies the value of Value into that index field.
        /// </summary>
        protected internal void SetIndexField(int Index, TField Value)
        {
            GetIndexField(Index).Assign(Value);
        }

        /// <summary>
        /// Makes FKeyBuffers[KeyIndex] the active key buffer and leaves the dataset in dsSetKey
        /// state, so that later field writes go into this buffer. When Clear is false, the buffer's
        /// earlier key values stay available for editing.
        /// </summary>
        protected internal void SetKeyBuffer(TKeyIndex KeyIndex, bool Clear)
        {
            CheckBrowseMode();
            FKeyBuffer = KeyIndex;
            // The selected buffer is copied into entry 5 of FKeyBuffers before any clearing, so
            // entry 5 holds the buffer's contents as they were when this method began.
            CopyKeyBuffer(FKeyBuffers[((int)((byte)(FKeyBuffer))) ], ref FKeyBuffers[((int)((byte)(5)))]);
            if ((Clear))
            {
                InitKeyBuffer(ref FKeyBuffers[((int)((byte)(FKeyBuffer))) ]);
            }
            // The state changes only after the buffer is ready. Modified is then taken from the
            // buffer's own flag, which is read after InitKeyBuffer when Clear is true.
            SetState(TDataSetState.dsSetKey);
            SetModified(FKeyBuffers[((int)((byte)(FKeyBuffer))) ].Modified);
            // Broadcasts deDataSetChange so that listeners refresh against the key buffer now in
            // use.
            DataEvent(TDataEvent.deDataSetChange, 0);
        }

        /// <summary>
        /// Requires set-key mode through CheckSetKeyMode, and changes only the buffer that
        /// FKeyBuffer selects.
        /// </summary>
        protected internal void SetKeyExclusive(bool Value)
        {
            CheckSetKeyMode();
            FKeyBuffers[((int)((byte)(FKeyBuffer))) ].Exclusive = Value;
        }

        /// <summary>
        /// FieldCount is stored as given. This code does not check it against the number of index
        /// fields.
        /// </summary>
        protected internal void SetKeyFieldCount(int Value)
        {
            CheckSetKeyMode();
            FKeyBuffers[((int)((byte)(FKeyBuffer))) ].FieldCount = Value;
        }

        /// <summary>
        /// Fills the KeyIndex buffer from Values in one call. It enters a temporary dsSetKey state,
        /// and the finally block restores that state even if a value assignment throws.
        /// </summary>
        protected internal void SetKeyFields(TKeyIndex KeyIndex, [In] params object[] Values)
        {
            // A key needs at least one index field. With none, DatabaseError is called with the
            // no-field-indexes message before any state or buffer changes.
            if ((FIndexFieldCount == 0))
            {
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SNoFieldIndexes"), this);
            }
            int I = 0;
            int UpperBound = 0;
            // SetTempState returns the previous state, and RestoreState puts that state back in
            // the finally block.
            TDataSetState SaveState = SetTempState(TDataSetState.dsSetKey);
            try
            {
                FKeyBuffer = KeyIndex;
                // The buffer is always reinitialized before values are written here, unlike
                // SetKeyBuffer, where clearing is optional.
                InitKeyBuffer(ref FKeyBuffers[((int)((byte)(FKeyBuffer))) ]);
                // Without a parent dataset, the values map to index fields starting at 0. In a
                // nested dataset they start at index field 1 and leave field 0 untouched.
                if ((FParentDataSet == null))
                {
                    // A null Values counts as empty: UpperBound becomes -1, so the loop below is
                    // skipped.
                    UpperBound = ((Values!= null) ? Values.Length : 0 ) -1;
                    I = 0;
                    if (UpperBound >= I)
                    {
                        UpperBound = UpperBound + 1;
                        do
                        {
                            GetIndexField(I).AssignValue(Values[I]);
                            I = I + 1;
                        }
                        while (!(I == UpperBound));
                    }
                    // FieldCount equals the number of values. For example, 3 values give 3, and
                    // null gives 0.
                    FKeyBuffers[((int)((byte)(FKeyBuffer))) ].FieldCount = ((Values!= null) ? Values.Length : 0 )-1+1;
                }
                else
                {
                    UpperBound = ((Values!= null) ? Values.Length : 0 ) -1;
                    I = 0;
                    if (UpperBound >= I)
                    {
                        UpperBound = UpperBound + 1;
                        do
                        {
                            // Values[0] goes to index field 1. With 2 values, fields 1 and 2 are
                            // set and FieldCount below becomes 3. With null or empty Values it
                            // becomes 1.
                            GetIndexField(I + 1).AssignValue(Values[I]);
                            I = I + 1;
                        }
                        while (!(I == UpperBound));
                    }
                    // FieldCount counts from index field 0, so for a nested dataset it takes in the
                    // link field beside the values given.
                    FKeyBuffers[((int)((byte)(FKeyBuffer))) ].FieldCount = ((Values!= null) ? Values.Length : 0 )-1+2;
                }
                // The dataset's Modified flag is copied into the buffer while the temporary key
                // state is still in force.
                FKeyBuffers[((int)((byte)(FKeyBuffer))) ].Modified = Modified;
            }
            finally
            {
                RestoreState(SaveState);
            }
        }

        /// <summary>
        /// Builds a key from master fields. Each master field's value goes into the kiRangeStart
        /// buffer's index field at the same position, and the state is restored in finally.
        /// </summary>
        protected internal void SetLinkRanges(TList MasterFields)
        {
            int I = 0;
            int UpperBound = 0;
            TDataSetState SaveState = SetTempState(TDataSetState.dsSetKey);
            try
            {
                FKeyBuffer = TKeyIndex.kiRangeStart;
                InitKeyBuffer(ref FKeyBuffers[((int)((byte)(FKeyBuffer))) ]);
                // This buffer is marked modified outright, not copied from the dataset's flag as
                // in SetKeyFields.
                FKeyBuffers[((int)((byte)(FKeyBuffer))) ].Modified = true;
                UpperBound = MasterFields.Count -1;
                I = 0;
                if (UpperBound >= I)
                {
                    UpperBound = UpperBound + 1;
                    do
                    {
                        // Master fields pair with index fields by position. For example, two
                        // master fields set index fields 0 and 1 and give a FieldCount of 2, while
                        // an empty list leaves FieldCount at 0.
                        GetIndexField(I).Assign(MasterFields[I] as TField);
                        I = I + 1;
                    }
                    while (!(I == UpperBound));
                }
                FKeyBuffers[((int)((byte)(FKeyBuffer))) ].FieldCount = MasterFields.Count;
            }
            finally
            {
                RestoreState(SaveState);
            }
            // Runs after RestoreState, outside the temporary key state, and copies FKeyBuffers
            // entry 1 into entry 2.
            CopyKeyBuffer(FKeyBuffers[((int)((byte)(1)))], ref FKeyBuffers[((int)((byte)(2)))]);
        }

        /// <summary>
        /// The cursor's function filter changes only while the dataset is both active and filtered.
        /// In every case the handler is stored by the last line.
        /// </summary>
        protected internal override void SetOnFilterRecord([In] TFilterRecordEvent Value)
        {
            if ((Active && Filtered))
            {
                CheckBrowseMode();
                // Compares whether a handler is assigned before and after, not the handlers
                // themselves. Swapping one handler for another leaves both sides true, so no
                // filter is added or dropped.
                if (!Object.Equals(get_OnFilterRecord(), null) != !Object.Equals(Value, null))
                {
                    if (!Object.Equals(Value, null))
                    {
                        // The handler is stored before AddFuncFilter runs, so the new handler is
                        // already in place when the function filter is added.
                        base.SetOnFilterRecord(Value);
                        AddFuncFilter();
                    }
                    else
                        if (!Object.Equals((FDSCursor), null) && !Object.Equals(FDSCursor.FFuncFilter , (System.IntPtr)System.IntPtr.Zero))
                    {
                        // Dropping happens only when a cursor exists and holds a nonzero function
                        // filter. Zeroing FFuncFilter afterwards keeps a later call from dropping
                        // the same filter again.
                        DSCursor.DropFilter(FuncFilter);
                        FDSCursor.FFuncFilter = System.IntPtr.Zero;
                    }
                }
                // Runs whenever the dataset is active and filtered, including a handler swap, so
                // the lookup cursor is discarded and the view returns to the first record.
                DestroyLookupCursor();
                First();
            }
           base.SetOnFilterRecord(Value);
        }

        /// <summary>
        /// Moves to a record by sequence number. Asking for the current RecNo does nothing and
        /// fires no scroll events.
        /// </summary>
        protected internal override void SetRecNo(int Value)
        {
            CheckBrowseMode();
            if ((Value != RecNo))
            {
                DoBeforeScroll();
                // Value is cast to uint for MoveToSeqNo, and Check handles the cursor's result
                // code before the record buffers are resynced.
                Check(DSCursor.MoveToSeqNo(((uint)(Value))));
                // rmCenter resyncs the record buffers around the new record. The BeforeScroll and
                // AfterScroll calls bracket only an actual move.
                Resync(TResyncMode.rmCenter);
                DoAfterScroll();
            }
        }

        /// <summary>
        /// Swaps the remote server. Setting the same instance again does nothing at all.
        /// </summary>
        protected internal virtual void SetRemoteServer(TCustomRemoteServer Value)
        {
            if (!object.Equals(Value,(FRemoteServer)))
            {
                // A non-null server clears any connection broker. Setting the server to null
                // leaves the broker alone.
                if ((!(Object.Equals(Value,(null))) && !(Object.Equals(ConnectionBroker,(null)))))
                {
                    SetConnectionBroker(null);
                }
                // AppServer is dropped on every change, including a change to null.
                AppServer = null;
                if (!(Object.Equals(FRemoteServer,(null))))
                {
                    // The old server is unregistered before FRemoteServer is replaced.
                    FRemoteServer.UnRegisterClient(this);
                }
                FRemoteServer = Value;
                if (!(Object.Equals(Value,(null))))
                {
                    // A new server is accepted only when the dataset passes CheckInactive, and it
                    // is then registered with a null second argument.
                    CheckInactive();
                    Value.RegisterClient(this, null);
                    // The saved packet is cleared, and FreeNotification asks Value to notify this
                    // dataset when Value is freed.
                    ClearSavedPacket();
                    TComponentHelper.FreeNotification(Value, this);
                }
                FRemoteServer = Value;
            }
        }

        /// <summary>
        /// Makes IndexName the cursor's active order. If the cursor returns 9997, the index is
        /// built first. GetIndexInfo then refreshes the index information for the new name.
        /// </summary>
        protected internal void SwitchToIndex([In] string IndexName)
        {
            IntPtr pIndName = default(IntPtr);
            TIndexDef localIndexDef = default(TIndexDef);
            ushort Result = 0;
            DSIDXDesc IndDesc = new DSIDXDesc();
            IndDesc.__Initialize__();

            // The cursor range is reset before the order changes.
            ResetCursorRange();
            // The name is passed as an ANSI string in unmanaged memory, and the finally block
            // frees it even if UseIndexOrder throws.
            pIndName = Marshal.StringToHGlobalAnsi(IndexName);
            try
            {
                Result = DSCursor.UseIndexOrder(pIndName);
            }
            finally
            {
                Marshal.FreeHGlobal(pIndName);
            }
            if ((Result != 0))
            {
                // For result 9997, the IndexDefs entry of the same name supplies the name, fields,
                // descending fields, case-insensitive fields and options for CreateIndex, and the
                // switch is retried once. Any other nonzero result goes to Check.
                if ((Result == 9997))
                {
                    localIndexDef = IndexDefs.Find(IndexName);
                    EncodeIndexDesc(ref IndDesc, localIndexDef.Name, localIndexDef.Fields, 
                                    localIndexDef.DescFields, localIndexDef.CaseInsFields, 
                                    localIndexDef.Options);
                    Check(DSBase.CreateIndex(ref IndDesc));
                    // The first buffer has already been freed, so the name is marshalled again for
                    // the retry.
                    pIndName = Marshal.StringToHGlobalAnsi(IndexName);
                    try
                    {
                        Check(DSCursor.UseIndexOrder(pIndName));
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(pIndName);
                    }
                }
                else
                    Check(Result);
            }
            GetIndexInfo(IndexName);
        }

        /// <summary>
        /// Moves Cursor1 to the record Cursor2 is on by passing Cursor2's bookmark through an
        /// unmanaged buffer sized for DSBOOKMRK. Cursor2 is only read.
        /// </summary>
        protected internal void SyncCursors(IDSCursor Cursor1, IDSCursor Cursor2)
        {
            IntPtr Buffer = default(IntPtr);
            int BufferSize = 0;
            BufferSize = Marshal.SizeOf(typeof(DSBOOKMRK));
            Buffer = Marshal.AllocHGlobal(BufferSize);
            try
            {
                Cursor2.GetCurrentBookMark(Buffer);
                Cursor1.MoveToBookMark(Buffer);
            }
            finally
            {
                // The finally block frees the bookmark buffer even if either cursor call throws.
                Marshal.FreeHGlobal(Buffer);
            }
        }

        /// <summary>
        /// Rebuilds IndexDefs from the cursor's index descriptors when the dataset is open and
        /// IndexDefs is not marked Updated. At design time this happens only when IndexDefs is
        /// empty, so design-time entries are not replaced.
        /// </summary>
        protected internal override void UpdateIndexDefs()
        {
            TIndexDef LocalIndexDef = default(TIndexDef);
            int I = 0;
            int UpperBound = 0;
            DSProps DSProps = new DSProps();
            DSProps.__Initialize__();
            DSIDXDesc IDesc = new DSIDXDesc();
            IDesc.__Initialize__();
            TIndexOptions LocalOptions = default(TIndexOptions);
            string IndexName = null;
            string Fields = null;
            string DescFields = null;
            string CIFields = null;
            IntPtr pIDXDesc = default(IntPtr);

            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0 || (IndexDefs.Count <= 0))
            {
                if ((Active && !(IndexDefs.Updated)))
                {
                    FieldDefs.Update();
                    // The cursor properties supply iIndexes, the number of descriptors to read.
                    Check(DSCursor.GetCursorProps(ref DSProps));
                    // Existing definitions are cleared before the descriptors are read.
                    IndexDefs.Clear();
                    // One block holds all descriptors back to back. For example, 3 descriptors of
                    // size S take 3*S bytes and are read at offsets 0, S and 2*S.
                    pIDXDesc = Marshal.AllocHGlobal(DSProps.iIndexes * Marshal.SizeOf(typeof(DSIDXDesc)));
                    try
                    {
                        // The finally block frees the block even if reading or decoding throws.
                        Check(DSBase.GetIndexDescs(pIDXDesc));
                        IntPtr pCurrIDXDesc = pIDXDesc;
                        I = 0;
                        UpperBound = DSProps.iIndexes -1;
                        if (UpperBound >= I)
                        {
                            UpperBound = UpperBound + 1;
                            do
                            {
                                // Each descriptor is copied into the managed IDesc. aml() runs on
                                // that copy, and DecodeIndexDesc then splits it into a name, field
                                // lists and options.
                                IDesc = (DSIDXDesc)Marshal.PtrToStructure(pCurrIDXDesc, typeof(DSIDXDesc));
                                IDesc.aml();
                                DecodeIndexDesc(IDesc, ref IndexName, ref Fields, ref DescFields, ref CIFields, ref LocalOptions);
                                LocalIndexDef = IndexDefs.AddIndexDef();
                                LocalIndexDef.Name = IndexName;
                                LocalIndexDef.Fields = Fields;
                                LocalIndexDef.DescFields = DescFields;
                                LocalIndexDef.CaseInsFields = CIFields;
                                LocalIndexDef.Options = LocalOptions;
                                // Advances one descriptor size to the next entry.
                                pCurrIDXDesc = IntPtr.Add(pCurrIDXDesc, Marshal.SizeOf(typeof(DSIDXDesc)));
                                I = I + 1;
                            }
                            while (!(I == UpperBound));
                        }
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(pIDXDesc);
                    }
                    // Updated is set only after every descriptor has been added, so the next call
                    // skips the rebuild.
                    IndexDefs.Updated = true;
                }
            }
        }

        /// <summary>
        /// Writes the current data as a packet to Stream, with an optional 4-byte size prefix ahead
        /// of the packet bytes.
        /// </summary>
        protected internal void WriteDataPacket(TStream Stream, bool WriteSize, [DefaultParameterValue(TDataPacketFormat.dfBinary)] TDataPacketFormat Format)
        {
            int DataSize = 0;
            object vData = null;

            if (Active)
                CheckBrowseMode();
            // With an open cursor, CheckProviderEOF runs and a fresh packet is saved in Format.
            // With a closed cursor, whatever FSavedPacket already holds is written.
            if ((IsCursorOpen()))
            {
                CheckProviderEOF();
                SaveDataPacket(Format);
            }
            // Nothing is written, not even the size, when there is no saved packet or its pointer
            // is zero.
            if (!(Object.Equals(FSavedPacket, null)))
                if ((FSavedPacket.FPacket != (IntPtr)System.IntPtr.Zero))
                {
                    DataSize = Elrevia.Vcl.DSIntf.Unit.DataPacketSize(FSavedPacket.FPacket);
                    Elrevia.Vcl.DSIntf.Unit.DataPacketToVariant(FSavedPacket.FPacket, ref vData);
                    if ((WriteSize))
                        Stream.Write(DataSize, 4);
                    Stream.Write(vData as byte[], DataSize);
                    // On an active dataset the saved packet is cleared after writing. On an
                    // inactive one it stays in FSavedPacket.
                    if (Active)
                        ClearSavedPacket();
                }
        }

        /// <summary>
        /// Streaming rule for Constraints: they are stored only when at least one constraint
        /// exists. stored_Constraints forwards here.
        /// </summary>
        protected internal bool ConstraintsStored()
        {
            return ( Constraints.Count > 0);
        }

        /// <summary>
        /// Re-exposes the base Active property as protected internal with no added behaviour.
        /// </summary>
        protected internal bool Active
        {
            get
            {
                return base.Active;
            }
            set
            {
                base.Active = value;
            }
        }

        /// <summary>
        /// The getter reads FAggregates directly, while the setter goes through SetAggregates and
        /// not the field.
        /// </summary>
        protected internal TAggregates Aggregates
        {
            get
            {
                return FAggregates;
            }
            set
            {
                SetAggregates(value);
            }
        }

        /// <summary>
        /// The getter reads FAggregatesActive directly, while the setter goes through
        /// SetAggsActive.
        /// </summary>
        protected internal bool AggregatesActive
        {
            get
            {
                return FAggregatesActive;
            }
            set
            {
                SetAggsActive(value);
            }
        }

        protected internal bool AutoCalcFields
        {
            get
            {
                return base.AutoCalcFields;
            }
            set
            {
                base.AutoCalcFields = value;
            }
        }

        /// <summary>
        /// The getter reads FCommandText directly, while the setter goes through SetCommandText.
        /// </summary>
        protected internal string CommandText
        {
            get
            {
                return FCommandText;
            }
            set
            {
                SetCommandText(value);
            }
        }

        protected internal TCheckConstraints Constraints
        {
            get
            {
                return base.Constraints;
            }
            set
            {
                base.Constraints = value;
            }
        }

        protected internal bool stored_Constraints()
        {
            return ConstraintsStored();
        }

        protected internal TDataSetField DataSetField
        {
            get
            {
                return base.DataSetField;
            }
            set
            {
                base.DataSetField = value;
            }
        }

        protected internal bool DisableStringTrim
        {
            get
            {
                return FDisableStringTrim;
            }
            set
            {
                SetDisableStringTrim(value);
            }
        }

        /// <summary>
        /// The key, index and filter methods above reach the dataset engine through DSBase and
        /// DSCursor.
        /// </summary>
        protected internal IDSBase DSBase
        {
            get
            {
                return GetDSBase();
            }
            set
            {
                SetDSBase(value);
            }
        }

        protected internal IDSCursor DSCursor
        {
            get
            {
                return GetDSCursor();
            }
            set
            {
                SetDSCursor(value);
            }
        }

        /// <summary>
        /// Read-only. FuncFilter is the handle that SetOnFilterRecord passes to
        /// DSCursor.DropFilter.
        /// </summary>
        protected internal nint ExprFilter
        {
            get
            {
                return GetExprFilter();
            }
        }

        protected internal nint FuncFilter
        {
            get
            {
                return GetFuncFilter();
            }
        }

        protected internal string FileName
        {
            get
            {
                return FFileName;
            }
            set
            {
                SetFileName(value);
            }
        }

        protected internal string Filter
        {
            get
            {
                return base.Filter;
            }
            set
            {
                base.Filter = value;
            }
        }

        protected internal bool Filtered
        {
            get
            {
                return base.Filtered;
            }
            set
            {
                base.Filtered = value;
            }
        }

        protected internal TFilterOptions FilterOptions
        {
            get
            {
                return base.FilterOptions;
            }
            set
            {
                base.FilterOptions = value;
            }
        }

        protected internal TFieldDefs FieldDefs
        {
            get
            {
                return base.FieldDefs;
            }
            set
            {
                base.FieldDefs = value;
            }
        }

        /// <summary>
        /// FieldDefs and IndexDefs share one storage rule: both are streamed only when StoreDefs is
        /// true.
        /// </summary>
        protected internal bool stored_FieldDefs()
        {
            return FStoreDefs;
        }

        protected internal TIndexDefs IndexDefs
        {
            get
            {
                return GetIndexDefs();
            }
            set
            {
                SetIndexDefs(value);
            }
        }

        protected internal bool stored_IndexDefs()
        {
            return FStoreDefs;
        }

        /// <summary>
        /// Both directions go through GetIndexName and SetIndexName, not a field.
        /// </summary>
        protected internal string IndexName
        {
            get
            {
                return GetIndexName();
            }
            set
            {
                SetIndexName(value);
            }
        }

        /// <summary>
        /// Writes its field directly with no other effect.
        /// </summary>
        protected internal bool FetchOnDemand
        {
            get
            {
                return FFetchOnDemand;
            }
            set
            {
                FFetchOnDemand = value;
            }
        }

        /// <summary>
        /// MasterSource maps onto the base data source through GetDataSource and SetDataSource.
        /// </summary>
        protected internal TDataSource MasterSource
        {
            get
            {
                return GetDataSource();
            }
            set
            {
                SetDataSource(value);
            }
        }

        protected internal bool ObjectView
        {
            get
            {
                return base.ObjectView;
            }
            set
            {
                base.ObjectView = value;
            }
        }

        protected internal TParams Params
        {
            get
            {
                return FParams;
            }
            set
            {
                SetParams(value);
            }
        }

        /// <summary>
        /// WriteDataPacket calls CheckProviderEOF before saving a packet from an open cursor.
        /// </summary>
        protected internal bool ProviderEOF
        {
            get
            {
                return GetProviderEOF();
            }
            set
            {
                SetProviderEOF(value);
            }
        }

        protected internal string ProviderName
        {
            get
            {
                return FProviderName;
            }
            set
            {
                SetProviderName(value);
            }
        }

        protected internal bool ReadOnly
        {
            get
            {
                return FReadOnly;
            }
            set
            {
                SetReadOnly(value);
            }
        }

        /// <summary>
        /// Changing StoreDefs changes what stored_FieldDefs and stored_IndexDefs return. The write
        /// itself has no other effect.
        /// </summary>
        protected internal bool StoreDefs
        {
            get
            {
                return FStoreDefs;
            }
            set
            {
                FStoreDefs = value;
            }
        }

        /// <summary>
        /// Each dataset event is re-exposed with the same pattern. BrowsableAttribute(false) hides
        /// it from property browsers, and add and remove forward to the base event.
        /// MethodImplOptions.Synchronized locks on this instance for each call.
        /// </summary>
        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent BeforeOpen
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeOpen += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeOpen -= value;
            }
        }

        /// <summary>
        /// get_ returns the base handler currently set. set_ replaces the whole handler rather than
        /// adding to it, and both run under the instance lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_BeforeOpen()
        {
            return base.get_BeforeOpen();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_BeforeOpen(TDataSetNotifyEvent Value)
        {
            base.set_BeforeOpen(Value);
        }

        /// <summary>
        /// Same forwarding and locking pattern as BeforeOpen.
        /// </summary>
        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent AfterOpen
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterOpen += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterOpen -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_AfterOpen()
        {
            return base.get_AfterOpen();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_AfterOpen(TDataSetNotifyEvent Value)
        {
            base.set_AfterOpen(Value);
        }

        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent BeforeClose
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeClose += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeClose -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_BeforeClose()
        {
            return base.get_BeforeClose();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_BeforeClose(TDataSetNotifyEvent Value)
        {
            base.set_BeforeClose(Value);
        }

        /// <summary>
        /// Same forwarding and locking pattern as BeforeOpen.
        /// </summary>
        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent AfterClose
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterClose += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterClose -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_AfterClose()
        {
            return base.get_AfterClose();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_AfterClose(TDataSetNotifyEvent Value)
        {
            base.set_AfterClose(Value);
        }

        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent BeforeInsert
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeInsert += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeInsert -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_BeforeInsert()
        {
            return base.get_BeforeInsert();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_BeforeInsert(TDataSetNotifyEvent Value)
        {
            base.set_BeforeInsert(Value);
        }

        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent AfterInsert
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterInsert += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterInsert -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_AfterInsert()
        {
            return base.get_AfterInsert();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_AfterInsert(TDataSetNotifyEvent Value)
        {
            base.set_AfterInsert(Value);
        }

        /// <summary>
        /// Same forwarding and locking pattern as BeforeOpen.
        /// </summary>
        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent BeforeEdit
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeEdit += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeEdit -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_BeforeEdit()
        {
            return base.get_BeforeEdit();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_BeforeEdit(TDataSetNotifyEvent Value)
        {
            base.set_BeforeEdit(Value);
        }

        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent AfterEdit
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterEdit += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterEdit -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_AfterEdit()
        {
            return base.get_AfterEdit();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_AfterEdit(TDataSetNotifyEvent Value)
        {
            base.set_AfterEdit(Value);
        }

        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent BeforePost
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforePost += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforePost -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_BeforePost()
        {
            return base.get_BeforePost();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_BeforePost(TDataSetNotifyEvent Value)
        {
            base.set_BeforePost(Value);
        }

        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent AfterPost
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterPost += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterPost -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_AfterPost()
        {
            return base.get_AfterPost();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_AfterPost(TDataSetNotifyEvent Value)
        {
            base.set_AfterPost(Value);
        }

        /// <summary>
        /// Same forwarding and locking pattern as BeforeOpen.
        /// </summary>
        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent BeforeCancel
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeCancel += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeCancel -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_BeforeCancel()
        {
            return base.get_BeforeCancel();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_BeforeCancel(TDataSetNotifyEvent Value)
        {
            base.set_BeforeCancel(Value);
        }

        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent AfterCancel
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterCancel += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterCancel -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_AfterCancel()
        {
            return base.get_AfterCancel();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_AfterCancel(TDataSetNotifyEvent Value)
        {
            base.set_AfterCancel(Value);
        }

        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent BeforeDelete
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeDelete += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeDelete -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_BeforeDelete()
        {
            return base.get_BeforeDelete();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_BeforeDelete(TDataSetNotifyEvent Value)
        {
            base.set_BeforeDelete(Value);
        }

        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent AfterDelete
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterDelete += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterDelete -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_AfterDelete()
        {
            return base.get_AfterDelete();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_AfterDelete(TDataSetNotifyEvent Value)
        {
            base.set_AfterDelete(Value);
        }

        /// <summary>
        /// Same forwarding and locking pattern as BeforeOpen, for the event that the BeforeScroll
        /// call in SetRecNo relates to.
        /// </summary>
        [BrowsableAttribute(false)]
        protected internal event TDataSetNotifyEvent BeforeScroll
        {
         [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeScroll += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeScroll -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_BeforeScroll()
        {
            return base.get_BeforeScroll();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_BeforeScroll(TDataSetNotifyEvent Value)
        {
            base.set_BeforeScroll(Value);
        }

        /// <summary>
        /// Returns the base AfterScroll handler under the same instance lock as the other
        /// accessors.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TDataSetNotifyEvent get_AfterScroll()
        {
            return base.get_AfterScroll();
        }

        /// <summary>
        /// Replaces the whole base AfterScroll handler under the instance lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_AfterScroll(TDataSetNotifyEvent Value)
        {
            base.set_AfterScroll(Value);
        }
	}
}
