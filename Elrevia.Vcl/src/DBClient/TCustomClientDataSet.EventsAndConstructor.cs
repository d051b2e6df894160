/*
 * Wraps a client dataset's event slots, creates and disposes the dataset, and implements its
 * indexing, range, update, blob, cloning and bookmark operations over the DSBase/DSCursor layer.
 * Standard dataset events pass straight through to the base TDataSet. Remote and reconcile events
 * each sit in one private field, so a new handler replaces the old one instead of joining it. The
 * constructor builds the master link, parameters, aggregates and buffer manager that later members
 * read and that Dispose frees in a fixed order. Operations that move the record position call
 * CheckBrowseMode or UpdateCursorPos first, then CursorPosChanged, Resync or First so the cached
 * record matches the cursor.
 */
using System;

namespace Elrevia.Vcl.DBClient
{
    public partial class TCustomClientDataSet : Elrevia.Vcl.Db.TDataSet
    {

        /// <summary>
        /// Re-declares the inherited event with the browsable flag off; add and remove forward to
        /// the base event, so handlers are kept in the base class's storage.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        protected internal event Elrevia.Vcl.Db.TDataSetNotifyEvent AfterScroll 
        { 
            add { base.AfterScroll += value; } 
            remove { base.AfterScroll -= value; } 
        }

        /// <summary>
        /// Getter/setter pairs like this one forward to the base accessors, so reading or assigning
        /// through them and through the event below touches the same handler.
        /// </summary>
        protected internal Elrevia.Vcl.Db.TDataSetNotifyEvent get_BeforeRefresh()
        {
            return base.get_BeforeRefresh();
        }

        protected internal void set_BeforeRefresh(Elrevia.Vcl.Db.TDataSetNotifyEvent Value)
        {
            base.set_BeforeRefresh(Value);
        }

        [global::System.ComponentModel.BrowsableAttribute(false)]
        protected internal event Elrevia.Vcl.Db.TDataSetNotifyEvent BeforeRefresh
        {
            add { base.BeforeRefresh += value; }
            remove { base.BeforeRefresh -= value; }
        }

        protected internal Elrevia.Vcl.Db.TDataSetNotifyEvent get_AfterRefresh()
        {
            return base.get_AfterRefresh();
        }

        protected internal void set_AfterRefresh(Elrevia.Vcl.Db.TDataSetNotifyEvent Value)
        {
            base.set_AfterRefresh(Value);
        }

        [global::System.ComponentModel.BrowsableAttribute(false)]
        protected internal event Elrevia.Vcl.Db.TDataSetNotifyEvent AfterRefresh
        {
            add { base.AfterRefresh += value; }
            remove { base.AfterRefresh -= value; }
        }

        protected internal Elrevia.Vcl.Db.TDataSetNotifyEvent get_OnCalcFields()
        {
            return base.get_OnCalcFields();
        }

        protected internal void set_OnCalcFields(Elrevia.Vcl.Db.TDataSetNotifyEvent Value)
        {
            base.set_OnCalcFields(Value);
        }

        [global::System.ComponentModel.BrowsableAttribute(false)] 
        protected internal event Elrevia.Vcl.Db.TDataSetNotifyEvent OnCalcFields
        {
            add { base.OnCalcFields += value; }
            remove { base.OnCalcFields -= value; }
        }

        protected internal Elrevia.Vcl.Db.TDataSetErrorEvent get_OnDeleteError()
        {
            return base.get_OnDeleteError();
        }

        protected internal void set_OnDeleteError(Elrevia.Vcl.Db.TDataSetErrorEvent Value)
        {
            base.set_OnDeleteError(Value);
        }

        [global::System.ComponentModel.BrowsableAttribute(false)] 
        protected internal event Elrevia.Vcl.Db.TDataSetErrorEvent OnDeleteError
        {
            add { base.OnDeleteError += value; }
            remove { base.OnDeleteError -= value; }
        }

        protected internal Elrevia.Vcl.Db.TDataSetErrorEvent get_OnEditError()
        {
            return base.get_OnEditError();
        }

        protected internal void set_OnEditError(Elrevia.Vcl.Db.TDataSetErrorEvent Value)
        {
            base.set_OnEditError(Value);
        }

        [global::System.ComponentModel.BrowsableAttribute(false)] 
        protected internal event Elrevia.Vcl.Db.TDataSetErrorEvent OnEditError
        {
            add { base.OnEditError += value; }
            remove { base.OnEditError -= value; }
        }

        protected internal Elrevia.Vcl.Db.TFilterRecordEvent get_OnFilterRecord()
        {
            return base.get_OnFilterRecord();
        }

        protected internal void set_OnFilterRecord(Elrevia.Vcl.Db.TFilterRecordEvent Value)
        {
            base.set_OnFilterRecord(Value);
        }

        [global::System.ComponentModel.BrowsableAttribute(false)] 
        protected internal event Elrevia.Vcl.Db.TFilterRecordEvent OnFilterRecord
        {
            add { base.OnFilterRecord += value; }
            remove { base.OnFilterRecord -= value; }
        }

        protected internal Elrevia.Vcl.Db.TDataSetNotifyEvent get_OnNewRecord()
        {
            return base.get_OnNewRecord();
        }

        protected internal void set_OnNewRecord(Elrevia.Vcl.Db.TDataSetNotifyEvent Value)
        {
            base.set_OnNewRecord(Value);
        }

        [global::System.ComponentModel.BrowsableAttribute(false)] 
        protected internal event Elrevia.Vcl.Db.TDataSetNotifyEvent OnNewRecord
        {
            add { base.OnNewRecord += value; }
            remove { base.OnNewRecord -= value; }
        }

        protected internal Elrevia.Vcl.Db.TDataSetErrorEvent get_OnPostError()
        {
            return base.get_OnPostError();
        }

        protected internal void set_OnPostError(Elrevia.Vcl.Db.TDataSetErrorEvent Value)
        {
            base.set_OnPostError(Value);
        }

        [global::System.ComponentModel.BrowsableAttribute(false)] 
        protected internal event Elrevia.Vcl.Db.TDataSetErrorEvent OnPostError
        {
            add { base.OnPostError += value; }
            remove { base.OnPostError -= value; }
        }

        /// <summary>
        /// Reads the single stored reconcile handler; it holds at most one delegate, not a
        /// multicast list.
        /// </summary>
        protected internal TReconcileErrorEvent get_OnReconcileError()
        {
            return this.FOnReconcileError;
        }

        protected internal void set_OnReconcileError(TReconcileErrorEvent Value)
        {
            this.FOnReconcileError = Value;
        }

        /// <summary>
        /// Unlike the base-backed events above, add overwrites the stored handler, so subscribing
        /// two handlers leaves only the second. Remove clears the slot only when the passed
        /// delegate is the very same object as the stored one; the object casts make this a
        /// reference comparison, so an equal but separately created delegate leaves the handler in
        /// place.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)] 
        protected internal event TReconcileErrorEvent OnReconcileError
        {
            add { this.set_OnReconcileError(value); }
            remove { if ((object)this.get_OnReconcileError()==(object)value) { this.set_OnReconcileError(null);} }
        }

        protected internal TRemoteEvent get_BeforeApplyUpdates()
        {
            return this.FBeforeApplyUpdates;
        }

        protected internal void set_BeforeApplyUpdates(TRemoteEvent Value)
        {
            this.FBeforeApplyUpdates = Value;
        }

        /// <summary>
        /// Same single-slot rule as OnReconcileError: the last add wins and remove only clears an
        /// identical instance. Every remote event below (the apply-updates, get-records,
        /// row-request, execute and get-params pairs) follows this pattern with its own field.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)] 
        protected internal event TRemoteEvent BeforeApplyUpdates
        {
            add { this.set_BeforeApplyUpdates(value); }
            remove { if ((object)this.get_BeforeApplyUpdates()==(object)value) { this.set_BeforeApplyUpdates(null);} }
        }

        protected internal TRemoteEvent get_AfterApplyUpdates()
        {
            return this.FAfterApplyUpdates;
        }

        protected internal void set_AfterApplyUpdates(TRemoteEvent Value)
        {
            this.FAfterApplyUpdates = Value;
        }

        [global::System.ComponentModel.BrowsableAttribute(false)] 
        protected internal event TRemoteEvent AfterApplyUpdates
        {
            add { this.set_AfterApplyUpdates(value); }
            remove { if ((object)this.get_AfterApplyUpdates()==(object)value) { this.set_AfterApplyUpdates(null);} }
        }

        protected internal TRemoteEvent get_BeforeGetRecords()
        {
            return this.FBeforeGetRecords;
        }

        protected internal void set_BeforeGetRecords(TRemoteEvent Value)
        {
            this.FBeforeGetRecords = Value;
        }

        [global::System.ComponentModel.BrowsableAttribute(false)] 
        protected internal event TRemoteEvent BeforeGetRecords
        {
            add { this.set_BeforeGetRecords(value); }
            remove { if ((object)this.get_BeforeGetRecords()==(object)value) { this.set_BeforeGetRecords(null);} }
        }

        protected internal TRemoteEvent get_AfterGetRecords()
        {
            return this.FAfterGetRecords;
        }

        protected internal void set_AfterGetRecords(TRemoteEvent Value)
        {
            this.FAfterGetRecords = Value;
        }

        [global::System.ComponentModel.BrowsableAttribute(false)] 
        protected internal event TRemoteEvent AfterGetRecords
        {
            add { this.set_AfterGetRecords(value); }
            remove { if ((object)this.get_AfterGetRecords()==(object)value) { this.set_AfterGetRecords(null);} }
        }

        protected internal TRemoteEvent get_BeforeRowRequest()
        {
            return this.FBeforeRowRequest;
        }

        protected internal void set_BeforeRowRequest(TRemoteEvent Value)
        {
            this.FBeforeRowRequest = Value;
        }

        [global::System.ComponentModel.BrowsableAttribute(false)] 
        protected internal event TRemoteEvent BeforeRowRequest
        {
            add { this.set_BeforeRowRequest(value); }
            remove { if ((object)this.get_BeforeRowRequest()==(object)value) { this.set_BeforeRowRequest(null);} }
        }

        protected internal TRemoteEvent get_AfterRowRequest()
        {
            return this.FAfterRowRequest;
        }

        protected internal void set_AfterRowRequest(TRemoteEvent Value)
        {
            this.FAfterRowRequest = Value;
        }

        [global::System.ComponentModel.BrowsableAttribute(false)]
        protected internal event TRemoteEvent AfterRowRequest
        {
            add { this.set_AfterRowRequest(value); }
            remove { if ((object)this.get_AfterRowRequest()==(object)value) { this.set_AfterRowRequest(null);} }
        }

        protected internal TRemoteEvent get_BeforeExecute()
        {
            return this.FBeforeExecute;
        }

        protected internal void set_BeforeExecute(TRemoteEvent Value)
        {
            this.FBeforeExecute = Value;
        }

        [global::System.ComponentModel.BrowsableAttribute(false)]
        protected internal event TRemoteEvent BeforeExecute
        {
            add { this.set_BeforeExecute(value); }
            remove { if ((object)this.get_BeforeExecute()==(object)value) { this.set_BeforeExecute(null);} }
        }

        protected internal TRemoteEvent get_AfterExecute()
        {
            return this.FAfterExecute;
        }

        protected internal void set_AfterExecute(TRemoteEvent Value)
        {
            this.FAfterExecute = Value;
        }

        [global::System.ComponentModel.BrowsableAttribute(false)]
        protected internal event TRemoteEvent AfterExecute
        {
            add { this.set_AfterExecute(value); }
            remove { if ((object)this.get_AfterExecute()==(object)value) { this.set_AfterExecute(null);} }
        }

        protected internal TRemoteEvent get_BeforeGetParams()
        {
            return this.FBeforeGetParams;
        }

        protected internal void set_BeforeGetParams(TRemoteEvent Value)
        {
            this.FBeforeGetParams = Value;
        }

        [global::System.ComponentModel.BrowsableAttribute(false)]
        protected internal event TRemoteEvent BeforeGetParams
        {
            add { set_BeforeGetParams(value); }
            remove { if ((object)this.get_BeforeGetParams()==(object)value) { this.set_BeforeGetParams(null);} }
        }

        protected internal TRemoteEvent get_AfterGetParams()
        {
            return this.FAfterGetParams;
        }

        protected internal void set_AfterGetParams(TRemoteEvent Value)
        {
            this.FAfterGetParams = Value;
        }

        [global::System.ComponentModel.BrowsableAttribute(false)] 
        protected internal event TRemoteEvent AfterGetParams
        {
            add { set_AfterGetParams(value); }
            remove { if ((object)this.get_AfterGetParams()==(object)value) { this.set_AfterGetParams(null);} }
        }

        /// <summary>
        /// Passes the owner to the base and then creates the objects that the other members use
        /// without null checks: index field map, key buffers, buffer manager, master link, params,
        /// aggregates and active aggregate list.
        /// </summary>
        public TCustomClientDataSet(System.ComponentModel.Component AOwner)
            : base(AOwner)
        {
            this.FIndexFieldMap = new int[16];
            this.FKeyBuffers = new TKeyBuffer[6];
            this.FBufferManager = new Elrevia.Vcl.Db.TDBBufferList();
            // The master link is given this dataset and its change and disable notifications are
            // routed to MasterChanged and MasterDisabled, so master/detail reactions go through
            // those two methods.
            this.FMasterLink = new Elrevia.Vcl.Db.TMasterDataLink(this);
            this.FMasterLink.set_OnMasterChange(new Elrevia.Vcl.Classes.TNotifyEvent(MasterChanged));
            this.FMasterLink.set_OnMasterDisable(new Elrevia.Vcl.Classes.TNotifyEvent(MasterDisabled));
            // Initial packet size and fetch-on-demand defaults; PacketRecords and FetchOnDemand
            // read these back later.
            this.FPacketRecords = -1;
            this.FFetchOnDemand = true;
            this.FParams = new Elrevia.Vcl.Db.TParams((System.MarshalByRefObject)this);
            this.FAggregates = new TAggregates(this);
            this.FActiveAggLists = new Elrevia.Vcl.Classes.TList();
            this.FOpeningFile = false;
            this.FDisableStringTrim = false;
            this.ObjectView = true;
        }

        /// <summary>
        /// The Disposed_ flag makes a second call a no-op, so every field below is freed once only.
        /// </summary>
        public override void Dispose()
        {
            if (!Disposed_)
            {
                // Cleared before base.Dispose runs, so any close the base performs during disposal
                // sees it off.
                this.FSavePacketOnClose = false;
                base.Dispose();
                // The saved packet and the delta packet are released after the base disposal and
                // before the remote server, broker and app server are detached.
                this.ClearSavedPacket();
                if (this.FDeltaPacket != null)
                    Elrevia.Vcl.DSIntf.Unit.FreeDataPacket(ref this.FDeltaPacket.FPacket);
                SetRemoteServer(null);
                SetConnectionBroker(null);
                this.AppServer = null;
                {
                    // FreeAndNil needs an object variable by reference, so each owned field is
                    // moved into a temporary, freed, and then assigned back from the temporary so
                    // the field ends with whatever FreeAndNil left there.
                    object t = this.FMasterLink as object;
                    Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref t);
                    this.FMasterLink = t as Elrevia.Vcl.Db.TMasterDataLink;
                }
                {
                    object t = this.FIndexDefs as object;
                    Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref t);
                    this.FIndexDefs = t as Elrevia.Vcl.Db.TIndexDefs;
                }
                {
                    object t = this.FParams as object;
                    Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref t);
                    this.FParams = t as Elrevia.Vcl.Db.TParams;
                }
                {
                    object t = this.FAggregates as object;
                    Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref t);
                    this.FAggregates = t as TAggregates;
                }
                {
                    object t = this.FBufferManager as object;
                    Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref t);
                    this.FBufferManager = t as Elrevia.Vcl.Db.TDBBufferList;
                }
                // Runs while FActiveAggLists still exists; the list itself is freed only in the
                // next block.
                this.ClearActiveAggs();
                {
                    object t = this.FActiveAggLists as object;
                    Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref t);
                    this.FActiveAggLists = t as Elrevia.Vcl.Classes.TList;
                }
                {
                    object t = this.FAggFieldsUpdated as object;
                    Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref t);
                    this.FAggFieldsUpdated = t as Elrevia.Vcl.Classes.TBits;
                }
                // Set last, so an exception earlier in the block leaves the flag false.
                this.Disposed_ = true;
            }
        }

        /// <summary>
        /// Assigning goes through SetConnectionBroker rather than writing the field, so Dispose and
        /// CloneCursor share the same setter path.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)] 

        public TConnectionBroker ConnectionBroker
        {
            get { return this.FConnectionBroker; }
            set { this.SetConnectionBroker(value); }
        }
        [global::System.ComponentModel.BrowsableAttribute(false)]

        public string IndexFieldNames
        {
            get { return this.GetIndexFieldNames(); }
            set { this.SetIndexFieldNames(value); }
        }
        [global::System.ComponentModel.BrowsableAttribute(false)]

        public string MasterFields
        {
            get { return this.GetMasterFields(); }
            set { this.SetMasterFields(value); }
        }
        /// <summary>
        /// The setter stores the value as given with no range check; the constructor's default is
        /// -1.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]

        public int PacketRecords
        {
            get { return this.FPacketRecords; }
            set { this.FPacketRecords = value; }
        }
        [global::System.ComponentModel.BrowsableAttribute(false)]

        public TCustomRemoteServer RemoteServer
        {
            get { return this.GetRemoteServer(); }
            set { this.SetRemoteServer(value); }
        }

        /// <summary>
        /// Adds an index to the underlying dataset from a name, field list and options, then brings
        /// IndexDefs up to date.
        /// </summary>
        public void AddIndex(string Name, string Fields, Elrevia.Vcl.Db.TIndexOptions Options, [global::System.Runtime.InteropServices.DefaultParameterValue("")] string DescFields, [global::System.Runtime.InteropServices.DefaultParameterValue("")] string CaseInsFields, [global::System.Runtime.InteropServices.DefaultParameterValue(0)] int GroupingLevel)
        {
            Elrevia.Vcl.Db.TIndexDef I = null;
            Elrevia.Vcl.DSIntf.DSIDXDesc DSIndex = new Elrevia.Vcl.DSIntf.DSIDXDesc();
            DSIndex.__Initialize__();
            // Requires browse mode first, and refreshes FieldDefs so EncodeIndexDesc sees current
            // field definitions.
            this.CheckBrowseMode();
            this.FieldDefs.Update();
            this.EncodeIndexDesc(ref DSIndex, Name, Fields, DescFields, CaseInsFields, Options);
            // Marks the cursor position as changed before CreateIndex, whose non-zero result Check
            // turns into an error.
            this.CursorPosChanged();
            this.Check(this.DSBase.CreateIndex(ref DSIndex));
            // With a positive GroupingLevel, IndexDefs is refreshed at once so the new definition
            // can be looked up and its level set; if Find returns null the level is silently not
            // applied. With zero or less, IndexDefs is only marked stale.
            if (GroupingLevel>0)
            {
                this.IndexDefs.Update();
                I = this.IndexDefs.Find(Name);
                if ((I!=null)) {
                    I.GroupingLevel = GroupingLevel;
                }
            }
            else
                this.IndexDefs.Updated = false;
        }

        /// <summary>
        /// When inactive, the packet becomes the whole Data; when active, it is appended to the
        /// records already loaded.
        /// </summary>
        public void AppendData([Elrevia.Vcl.Variants.OleVariant] object Data, bool HitEOF)
        {
            if (!Active)
            {
                this.Data = Data;
                // Without HitEOF the dataset is flagged partial through SetProp, so an inactive
                // load still records that more records may follow.
                if (!HitEOF)
                    DSBase.SetProp(Elrevia.Vcl.DSIntf.DSProp.dspropDSISPARTIAL, ((uint)(0)));
            }
            else
            {
                AddDataPacket(Elrevia.Vcl.DSIntf.Unit.VarToDataPacket(Data), HitEOF);
                // Only in browse mode is the view refreshed: an empty dataset moves to First,
                // otherwise the cursor is synced and the buffers resynchronised so the appended
                // records appear.
                if (State == Elrevia.Vcl.Db.TDataSetState.dsBrowse)
                    if (IsEmpty())
                        First();
                    else
                    {
                        UpdateCursorPos();
                        Resync(default(Elrevia.Vcl.Db.TResyncMode));
                    }
            }
        }

        /// <summary>
        /// Requires browse mode; only when SetCursorRange reports that it applied a range does the
        /// dataset move to the first record in it.
        /// </summary>
        public void ApplyRange()
        {
            CheckBrowseMode();
            if (SetCursorRange())
                First();
        }

        /// <summary>
        /// Walks FParentDataSet up to the top dataset and applies that dataset's Delta, so calling
        /// this on a nested detail applies the whole tree. Example: with A as parent of B,
        /// B.ApplyUpdates(0) reconciles A's changes. With no pending changes, zero is returned and
        /// DoApplyUpdates is not called; otherwise the error count comes from DoApplyUpdates' out
        /// parameter and its result is passed to Reconcile.
        /// </summary>
        public virtual int ApplyUpdates(int MaxErrors)
        {
            CheckBrowseMode();
            TCustomClientDataSet D = this;
            while (D.FParentDataSet != null)
                D = D.FParentDataSet;
            int ErrorCount;
            if (D.ChangeCount == 0)
                ErrorCount = 0;
            else
                D.Reconcile(D.DoApplyUpdates(D.Delta, MaxErrors, out ErrorCount));
            return ErrorCount;
        }
        
        /// <summary>
        /// Returns false when there is no cursor. Testing moves the cursor, so the position is
        /// marked changed first.
        /// </summary>
        public override bool BookmarkValid(IntPtr Bookmark)
        {
            bool RetVal = DSCursor != null ? true : false;
            if (RetVal)
            {
                CursorPosChanged();
                // Valid only when both moving to the bookmark and reading the current record
                // return 0.
                RetVal = (DSCursor.MoveToBookMark(Bookmark) == 0) && (DSCursor.GetCurrentRecord((IntPtr)0) == 0) ? true : false;
            }
            return RetVal;
        }

        /// <summary>
        /// Base cancel runs first; only if the state is still dsSetKey afterwards is the key buffer
        /// posted with false.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            if (State == Elrevia.Vcl.Db.TDataSetState.dsSetKey)
                PostKeyBuffer(false);
        }

        /// <summary>
        /// The cursor is synced before the range is reset; Resync runs only when ResetCursorRange
        /// reports that a range was removed.
        /// </summary>
        public void CancelRange()
        {
            CheckBrowseMode();
            UpdateCursorPos();
            if (ResetCursorRange())
                Resync(default(Elrevia.Vcl.Db.TResyncMode));

        }

        /// <summary>
        /// Discards pending changes by returning to save point 0.
        /// </summary>
        public void CancelUpdates() {
            SetSavePoint(0);
        }

        /// <summary>
        /// Creates a blob stream for the field, fetching blobs first in one case.
        /// </summary>
        public override Elrevia.Vcl.Classes.TStream  CreateBlobStream(Elrevia.Vcl.Db.TField Field, Elrevia.Vcl.Db.TBlobStreamMode Mode)
        { 
            IntPtr ARecBuf = IntPtr.Zero;
            ushort BlobStatus;
            System.UInt32 BlobSize =0;
            // The blob length is checked only when there is an active record buffer; the stream is
            // created either way.
            if (GetActiveRecBuf(ref ARecBuf))
            {
                BlobStatus = DSCursor.GetBlobLen(ARecBuf, (System.UInt32)Field.FieldNo, ref BlobSize);
                // Blobs are fetched before the stream is built only for that specific status and
                // when FetchOnDemand is on.
                if ((BlobStatus == 16393) && (FetchOnDemand))
                        FetchBlobs();
            }
            // The field is cast to TBlobField, so a non-blob field throws InvalidCastException
            // here.
            return new TClientBlobStream((Elrevia.Vcl.Db.TBlobField)Field, Mode);
            }

        /// <summary>
        /// Builds a new empty in-memory dataset from the field definitions and opens it. Must be
        /// called while inactive, and FieldDefs are first filled from any persistent fields.
        /// </summary>
        public void CreateDataSet()
        {
            CheckInactive();
                InitFieldDefsFromFields();
            int N = 0;
            int F;
            // Counts the field definitions into N; zero raises a database error before any native
            // object is created.
            CountFieldDefs(FieldDefs, ref N);
            if (N==0)
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.MidConst.Unit), "Elrevia.Vcl.MidConst:SCannotCreateDataSet"), null);
            Elrevia.Vcl.DSIntf.DSFLDDesc[] DSDesc = null;
            Elrevia.Vcl.DSIntf.DSFLDDesc[] Old = DSDesc;
            DSDesc = new Elrevia.Vcl.DSIntf.DSFLDDesc[N>0?N:0];
            if (N>0 && Old!=null) {
                int Low_Len = Old.Length;
                if (Low_Len > N) Low_Len = N;
                if (Low_Len > 0) Array.Copy(Old, DSDesc, Low_Len);
            }
            F = 0;
            // Fills DSDesc from FieldDefs, with F as the running position.
            EncodeFieldDefs(this, FieldDefs, DSDesc, ref F);
            DSBase = CreateDSBase();
            try
            {
                // The descriptor array is copied to a native buffer for Create, and the finally
                // block frees it whether Create succeeds or throws.
                IntPtr dsDescPtr = Elrevia.Vcl.WinUtils.Unit.ArrayToNativeBuf(DSDesc, IntPtr.Zero);
                try
                {
                    this.Check(this.DSBase.Create((uint)N, dsDescPtr, this.Name));
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(dsDescPtr);
                }
                // Indexes are created only after the base dataset exists.
                CreateIndexes(this);
                
            }
            catch (Exception E)
            {
                // On any failure the exception object is stored, DSBase and FCloneSource are
                // cleared, and the original exception is rethrown, so Open is reached only on
                // success.
                Object LExcept = E is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) E).WrappedException : E;
                Elrevia.Delphi.System.Unit.bfr = LExcept;
                DSBase = null;

                FCloneSource = null;
                throw;
            }
            Open();
        }

        /// <summary>
        /// Makes this dataset a second cursor over Source's data. Source must be active; this
        /// dataset is closed and then shares Source's DSBase and parent.
        /// </summary>
        public virtual void CloneCursor(TCustomClientDataSet Source, bool Reset, [global::System.Runtime.InteropServices.DefaultParameterValue(false)] bool KeepSettings)
        {
            Source.CheckActive();
            Close();
            DSBase = Source.DSBase;
            // Source's cursor is synced before the share is recorded.
            Source.UpdateCursorPos();
            FCloneSource = Source;
            FParentDataSet = Source.FParentDataSet;
            // Reset clears filter, index, master, read-only and remote settings; without Reset and
            // without KeepSettings they are copied from Source; with KeepSettings alone this
            // dataset keeps its own settings.
            if (Reset)
            {
                Filtered = false;
                Filter = "";
                set_OnFilterRecord(null);
                IndexName = "";
                MasterSource = null;
                MasterFields = "";
                ReadOnly = false;
                RemoteServer = null;
                ProviderName = "";
                AppServer = null;
            }
            else
                if (!KeepSettings)
            {
                Filter = Source.Filter;
                set_OnFilterRecord(Source.get_OnFilterRecord());
                FilterOptions = Source.FilterOptions;
                Filtered = Source.Filtered;
                // Chooses between copying Source's IndexName and copying its IndexFieldNames.
                if (Elrevia.Delphi.System.Unit.bgv(Source.IndexName, "") != 0)
                    IndexName = Source.IndexName;
                else
                    IndexFieldNames = Source.IndexFieldNames;
                MasterSource = Source.MasterSource;
                MasterFields = Source.MasterFields;
                ReadOnly = Source.ReadOnly;
                RemoteServer = Source.RemoteServer;
                ProviderName = Source.ProviderName;
                // The app server is copied only when Source reports having one.
                if (Source.HasAppServer)
                    AppServer = Source.AppServer;
            }
            Open();
            // After opening with Reset, Source's expression and function filters are dropped from
            // this cursor where their handles are non-zero, and the buffers are resynchronised.
            if (Reset)
            {
                if (Source.ExprFilter != (IntPtr)0)
                    DSCursor.DropFilter(Source.ExprFilter);
                if (Source.FuncFilter != (IntPtr)0)
                    DSCursor.DropFilter(Source.FuncFilter);
                Resync(default(Elrevia.Vcl.Db.TResyncMode));
            }
            // Both the clone and the source re-register notify callbacks, since they now share one
            // DSBase.
            SetNotifyCallback();
            Source.SetNotifyCallback();
        }

        /// <summary>
        /// R is first looked up from a table indexed by whether each bookmark is zero; only when
        /// that gives 2 is the cursor asked to compare, and a 2 from the cursor is also returned as
        /// 0.
        /// </summary>
        public override int CompareBookmarks(IntPtr Bookmark1, IntPtr Bookmark2)
        {
            int R = et.RetCodes[Bookmark1 == (IntPtr)0 ? 1 : 0, Bookmark2 == (IntPtr)0 ? 1 : 0];
            if (R == 2)
            {
                Check(DSCursor.CompareBookMarks(Bookmark1, Bookmark2, ref R));
                if (R == 2)
                    R = 0;
            }
            return R;
        }

        /// <summary>
        /// True while the disable counter is above zero, so nested disables stay in force until
        /// each one is undone.
        /// </summary>
        public bool ConstraintsDisabled()
        {
            return FConstDisableCount > 0;
        }

        /// <summary>
        /// Sends Data to the app server under the current ProviderName and returns the server's
        /// reply unchanged.
        /// </summary>
        [return: Elrevia.Vcl.Variants.OleVariant]
        public virtual object DataRequest([Elrevia.Vcl.Variants.OleVariant] object Data)
        {
            return AppServer.AS_DataRequest(ProviderName, Data);
        }
    }           
}
