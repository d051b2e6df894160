/*
 * Connects a consumer to a data source and keeps a window of buffered records aligned with the
 * data set's active record. SetDataSource moves the link between sources through their
 * RemoveDataLink and AddDataLink. Notifications arrive through DataEvent, which refreshes Active
 * and Editing via UpdateState, shifts the window start FFirstRecord and dispatches to virtual
 * hooks such as RecordChanged, DataSetChanged and LayoutChanged, which subclasses override.
 * FFirstRecord and FBufferCount together define the window, and ActiveRecord and RecordCount are
 * reported relative to it. Persistence and class-reference members forward to shared helper
 * classes.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;


namespace Elrevia.Vcl.Db
{
    /// <summary>
    /// Base link. Its hook methods are empty or forward to each other here and are meant to be
    /// overridden.
    /// </summary>
    public class TDataLink : System.MarshalByRefObject, System.IDisposable, Elrevia.Vcl.Classes.IPersistentComponent
    {
        [System.ComponentModel.Browsable(false)]
        public
            TDataSet DataSet
        {
            get
            {
                return GetDataSet();
            }
        }
        
        /// <summary>
        /// Returns null when no data source is set. DataSet-based members such as GetBOF, GetEOF,
        /// MoveBy and UpdateRange therefore need a source assigned.
        /// </summary>
        internal TDataSet GetDataSet()
        {
            if (DataSource != null) return DataSource.DataSet;
            return null;
        }
        
        protected internal bool Disposed_;
        internal TDataSource FDataSource;
        [System.ComponentModel.Browsable(false)]
        public
            TDataSource DataSource
        {
            get
            {
                return FDataSource;
            }
            set
            {
                SetDataSource(value);
            }
        }
        
        /// <summary>
        /// Assigning the same source again does nothing. A fixed link calls DatabaseError with the
        /// data-source-change message before anything is detached. The old source is detached
        /// before the new one is attached.
        /// </summary>
        internal void SetDataSource(TDataSource ADataSource)
        {
            if (!object.Equals(FDataSource, ADataSource))
            {
                if (FDataSourceFixed) Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSourceChange"), FDataSource);
                if (FDataSource != null) FDataSource.RemoveDataLink(this);
                if (ADataSource != null) ADataSource.AddDataLink(this);
            }
        }
        
        internal TDataLink FNext;
        internal int FBufferCount;
        [System.ComponentModel.Browsable(false)]
        public
            int BufferCount
        {
            get
            {
                return FBufferCount;
            }
            set
            {
                SetBufferCount(value);
            }
        }
        
        /// <summary>
        /// Virtual read of the window size. The BufferCount property itself reads FBufferCount
        /// directly.
        /// </summary>
        protected internal virtual int GetBufferCount()
        {
            return FBufferCount;
        }
        
        /// <summary>
        /// On an active link, the window is clamped to the new size before the data set resizes its
        /// buffers. It is clamped again afterwards against whatever FActiveRecord and FRecordCount
        /// hold once UpdateBufferCount returns.
        /// </summary>
        protected internal virtual void SetBufferCount(int Value)
        {
            if (FBufferCount != Value)
            {
                FBufferCount = Value;
                if (Active)
                {
                    UpdateRange();
                    DataSet.UpdateBufferCount();
                    UpdateRange();
                }
            }
        }
        
        /// <summary>
        /// Clamps FFirstRecord so the active record lies inside the window and the window does not
        /// run past the last record. Example: FActiveRecord 5, FBufferCount 4, FRecordCount 10 give
        /// MinStart 2 and MaxStart min(6, 5) = 5, so FFirstRecord 0 becomes 2.
        /// </summary>
        internal void UpdateRange()
        {
            int MinStart, MaxStart;
            MinStart = DataSet.FActiveRecord - FBufferCount + 1;
            if (MinStart < 0) MinStart = 0;
            MaxStart = DataSet.FRecordCount - FBufferCount;
            if (MaxStart < 0) MaxStart = 0;
            if (MaxStart > DataSet.FActiveRecord) MaxStart = DataSet.FActiveRecord;
            if (FFirstRecord < MinStart) FFirstRecord = MinStart;
            if (FFirstRecord > MaxStart) FFirstRecord = MaxStart;
            // Moves the window back one row when the active record is not on its last row.
            // Example: FActiveRecord 5, FBufferCount 4, FFirstRecord 3 give 5 - 3 = 2, which is
            // below 3, so FFirstRecord becomes 2.
            if ((FFirstRecord != 0) && ((DataSet.FActiveRecord - FFirstRecord) < (FBufferCount - 1))) FFirstRecord--;
        }
        
        /// <summary>
        /// Active follows any source state other than dsInactive. Editing also needs a state from
        /// dsEdit through dsSetKey and a link that is not read-only. Both setters run their hooks
        /// only when the value actually changes.
        /// </summary>
        internal void UpdateState()
        {
            SetActive((DataSource != null) && (DataSource.State != TDataSetState.dsInactive));
            SetEditing((DataSource != null) && (DataSource.State >= TDataSetState.dsEdit) && (DataSource.State <= TDataSetState.dsSetKey) && !FReadOnly);
        }
        
        internal int FFirstRecord;
        [System.ComponentModel.Browsable(false)]
        public
            int ActiveRecord
        {
            get
            {
                return GetActiveRecord();
            }
            set
            {
                SetActiveRecord(value);
            }
        }
        
        /// <summary>
        /// In dsSetKey the link always reports row 0. Otherwise the result is relative to the
        /// window start, e.g. data-set record 5 with FFirstRecord 2 gives 2.
        /// </summary>
        protected internal virtual int GetActiveRecord()
        {
            if (DataSource.State == TDataSetState.dsSetKey) return 0; else return DataSource.DataSet.FActiveRecord - FFirstRecord;
        }
        
        /// <summary>
        /// Inverse of GetActiveRecord; it is ignored in dsSetKey.
        /// </summary>
        protected internal virtual void SetActiveRecord(int Value)
        {
            if (DataSource.State != TDataSetState.dsSetKey) DataSource.DataSet.FActiveRecord = Value + FFirstRecord;
        }
        
        internal bool FReadOnly;
        [System.ComponentModel.Browsable(false)]
        public
            bool ReadOnly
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
        /// Re-evaluating state means switching ReadOnly on drops Editing at once.
        /// </summary>
        internal void SetReadOnly(bool Value)
        {
            if (FReadOnly != Value)
            {
                FReadOnly = Value;
                UpdateState();
            }
        }
        
        internal bool FActive;
        [System.ComponentModel.Browsable(false)]
        public
            bool Active
        {
            get
            {
                return FActive;
            }
        }
        
        internal bool FVisualControl;
        protected internal bool VisualControl
        {
            get
            {
                return FVisualControl;
            }
            set
            {
                FVisualControl = value;
            }
        }
        
        internal bool FEditing;
        [System.ComponentModel.Browsable(false)]
        public
            bool Editing
        {
            get
            {
                return FEditing;
            }
        }
        
        /// <summary>
        /// EditingChanged runs only when the value flips.
        /// </summary>
        internal void SetEditing(bool Value)
        {
            if (FEditing != Value)
            {
                FEditing = Value;
                EditingChanged();
            }
        }
        
        /// <summary>
        /// True only while UpdateRecord runs, so DataEvent drops field and record change events
        /// raised while this link writes its own data.
        /// </summary>
        internal bool FUpdating;
        [System.ComponentModel.Browsable(false)]
        public
            bool BOF
        {
            get
            {
                return GetBOF();
            }
        }
        
        [System.ComponentModel.Browsable(false)]
        public
            bool Eof
        {
            get
            {
                return GetEOF();
            }
        }
        
        [System.ComponentModel.Browsable(false)]
        public
            int RecordCount
        {
            get
            {
                return GetRecordCount();
            }
        }
        
        /// <summary>
        /// When true, SetDataSource rejects any switch of sources; Dispose clears it before
        /// detaching.
        /// </summary>
        internal bool FDataSourceFixed;
        [System.ComponentModel.Browsable(false)]
        public
            bool DataSourceFixed
        {
            get
            {
                return FDataSourceFixed;
            }
            set
            {
                FDataSourceFixed = value;
            }
        }
        
        /// <summary>
        /// On activation the window is clamped around the current active record; on deactivation it
        /// resets to 0. ActiveChanged runs afterwards, and only on a real change.
        /// </summary>
        internal void SetActive(bool Value)
        {
            if (FActive != Value)
            {
                FActive = Value;
                if (Value) UpdateRange(); else FFirstRecord = 0;
                ActiveChanged();
            }
        }
        
        [System.Runtime.InteropServices.ComVisible(false)]
        [System.CLSCompliant(false)]
        public class DataLinkClass : Elrevia.Delphi.System.DelphiClass
        {
            public DataLinkClass()
            {
                FInstanceTypeHandle = typeof(TDataLink).TypeHandle;
            }
            
            static DataLinkClass()
            {
                DataLinkInstance = new TDataLink.DataLinkClass();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TDataLink).TypeHandle);
            }
            
            public static TDataLink.DataLinkClass DataLinkInstance;
            public virtual
                object CreateInstance()
            {
                return new TDataLink();
            }
        }
        
        protected internal virtual void ActiveChanged()
        {
        }
        
        protected internal virtual void CheckBrowseMode()
        {
        }
        
        /// <summary>
        /// deUpdateState is handled even while inactive; every other event is ignored until the
        /// link is active. Field and record change events are also dropped during UpdateRecord.
        /// </summary>
        protected internal virtual void DataEvent([In] TDataEvent Event, [In] object Info)
        {
            int Distance;
            if (Event == TDataEvent.deUpdateState) UpdateState(); else
            if (FActive)
            {
                switch (Event)
                {
                    case TDataEvent.deFieldChange:
                    case TDataEvent.deRecordChange: if (FUpdating) return;
                        RecordChanged((TField)Info);
                        break;
                    case TDataEvent.deDataSetChange:
                    case TDataEvent.deDataSetScroll:
                    // For these three events, Info must be a boxed int offset, which is added to
                    // FFirstRecord. The window then shifts just enough to contain the active
                    // record, and that shift is the Distance passed to DataSetScrolled. In
                    // dsSetKey the window is left as is and Distance stays 0.
                    case TDataEvent.deLayoutChange: Distance = 0;
                        if (DataSource.State != TDataSetState.dsSetKey)
                        {
                            int I;
                            I = DataSource.DataSet.FActiveRecord;
                            int FirstRecord;
                            FirstRecord = FFirstRecord + (int)Info;
                            int Last;
                            Last = FirstRecord + FBufferCount - 1;
                            // Example: FFirstRecord 0, Info 0, FBufferCount 3 and active record 4
                            // give Last 2, Distance 2 and a new FFirstRecord of 2. Active record 1
                            // with FirstRecord 2 gives Distance -1.
                            if (I > Last) Distance = I - Last; else if (I < FirstRecord) Distance = I - FirstRecord;
                            FFirstRecord = FirstRecord + Distance;
                        }
                        switch (Event)
                        {
                            case TDataEvent.deDataSetChange: DataSetChanged();
                                break;
                            case TDataEvent.deDataSetScroll: DataSetScrolled(Distance);
                                break;
                            case TDataEvent.deLayoutChange: LayoutChanged();
                                break;
                        }
                        break;
                    case TDataEvent.deUpdateRecord: UpdateRecord();
                        break;
                    case TDataEvent.deCheckBrowseMode: CheckBrowseMode();
                        break;
                    case TDataEvent.deFocusControl: FocusControl((TField)Info);
                        break;
                }
            }
        }
        
        /// <summary>
        /// The default passes a null field to RecordChanged. DataSetScrolled and LayoutChanged fall
        /// back here, so a subclass overriding only RecordChanged still sees all three events.
        /// </summary>
        protected internal virtual void DataSetChanged()
        {
            RecordChanged(null);
        }

        /// <summary>
        /// Distance is ignored by default; an override receives how many rows the window moved.
        /// </summary>
        protected internal virtual void DataSetScrolled([In] int Distance)
        {
            DataSetChanged();
        }

        protected internal virtual void EditingChanged()
        {
        }

        protected internal virtual void FocusControl([In] TField Field)
        {
        }
        
        protected internal virtual bool GetBOF()
        {
            return DataSet.Bof;
        }
        
        protected internal virtual bool GetEOF()
        {
            return DataSet.Eof;
        }
        
        /// <summary>
        /// Rows in the window: 1 in dsSetKey, otherwise the data set's record count capped at
        /// BufferCount. For example, 2 records with BufferCount 5 give 2, and 10 records give 5.
        /// </summary>
        protected internal virtual int GetRecordCount()
        {
            int Result;
            if (DataSource.State == TDataSetState.dsSetKey) Result = 1; else
            {
                Result = DataSource.DataSet.FRecordCount;
                if (Result > FBufferCount) Result = FBufferCount;
            }
            return Result;
        }
        
        protected internal virtual void LayoutChanged()
        {
            DataSetChanged();
        }
        
        /// <summary>
        /// Moves the data set itself rather than the window; the window follows through the scroll
        /// event's DataEvent handling.
        /// </summary>
        protected internal virtual int MoveBy([In] int Distance)
        {
            return DataSet.MoveBy(Distance);
        }
        
        protected internal virtual void RecordChanged([In] TField Field)
        {
        }
        
        protected internal virtual void UpdateData()
        {
        }
        
        /// <summary>
        /// Asks the source to enter edit mode unless the link is read-only or unattached. The
        /// result is FEditing, which only UpdateState changes, not anything returned by
        /// DataSource.Edit.
        /// </summary>
        public bool Edit()
        {
            if (!FReadOnly) if (DataSource != null) DataSource.Edit();
            return FEditing;
        }
        
        /// <summary>
        /// The persistence members forward to TPersistentHelper. The explicit interface versions
        /// route through these virtual ones, so overrides take effect.
        /// </summary>
        protected internal virtual void AssignTo([In] System.MarshalByRefObject Dest)
        {
            Elrevia.Vcl.Classes.TPersistentHelper.AssignTo(this, Dest);
        }

        void Elrevia.Vcl.Classes.IPersistentComponent.AssignTo(System.MarshalByRefObject Dest)
        {
            this.AssignTo(Dest);
        }

        protected internal virtual void DefineProperties(Elrevia.Vcl.Classes.TFiler Filer)
        {
            Elrevia.Vcl.Classes.TPersistentHelper.DefineProperties(this, Filer);
        }

        void Elrevia.Vcl.Classes.IPersistentComponent.DefineProperties(Elrevia.Vcl.Classes.TFiler Filer)
        {
            this.DefineProperties(Filer);
        }

        protected internal virtual System.MarshalByRefObject GetOwner()
        {
            return Elrevia.Vcl.Classes.TPersistentHelper.GetOwner(this);
        }

        System.MarshalByRefObject Elrevia.Vcl.Classes.IPersistentComponent.GetOwner()
        {
            return this.GetOwner();
        }

        public virtual void Assign([In] System.MarshalByRefObject Source)
        {
            Elrevia.Vcl.Classes.TPersistentHelper.Assign(this, Source);
        }

        public virtual string GetNamePath()
        {
            return Elrevia.Vcl.Classes.TPersistentHelper.GetNamePath(this);
        }

        public virtual Elrevia.Vcl.Classes.IDesignerNotify GetRootDesigner()
        {
            return Elrevia.Vcl.Classes.TPersistentHelper.GetRootDesigner(this);
        }
        
        /// <summary>
        /// BufferCount starts at 1, a one-row window.
        /// </summary>
        public TDataLink()
        {
            Elrevia.Vcl.Classes.TPersistentHelper.Create(this);
            FBufferCount = 1;
        }
        
        /// <summary>
        /// Applies the action to the data source when the action accepts it as a target, and
        /// reports whether it did. UpdateAction follows the same pattern for updating.
        /// </summary>
        public virtual bool ExecuteAction([In] Elrevia.Vcl.Classes.TBasicAction Action)
        {
            if (Action.HandlesTarget(DataSource))
            {
                Action.ExecuteTarget(DataSource);
                return true;
            }
            else return false;
        }
        
        public virtual bool UpdateAction([In] Elrevia.Vcl.Classes.TBasicAction Action)
        {
            if (Action.HandlesTarget(DataSource))
            {
                Action.UpdateTarget(DataSource);
                return true;
            }
            else return false;
        }
        
        /// <summary>
        /// The flag is cleared in finally, so an exception in UpdateData does not leave change
        /// events suppressed.
        /// </summary>
        public void UpdateRecord()
        {
            FUpdating = true;
            try
            {
                UpdateData();
            }
            finally
            {
                FUpdating = false;
            }
        }
        
        /// <summary>
        /// These object and class-reference members forward to TObjectHelper, passing either this
        /// instance or the class object.
        /// </summary>
        public void Free()
        {
            Elrevia.Delphi.System.TObjectHelper.Free(this);
        }

        public DelphiClass ClassType()
        {
            return Elrevia.Delphi.System.TObjectHelper.ClassType(this);
        }

        public static string ClassName(TDataLink.DataLinkClass Self)
        {
            return Elrevia.Delphi.System.TObjectHelper.ClassName(Self);
        }

        public static bool ClassNameIs(TDataLink.DataLinkClass Self, [In] string Name)
        {
            return Elrevia.Delphi.System.TObjectHelper.ClassNameIs(Self, Name);
        }

        public static DelphiClass ClassParent(TDataLink.DataLinkClass Self)
        {
            return Elrevia.Delphi.System.TObjectHelper.ClassParent(Self);
        }

        public static System.Type ClassInfo(TDataLink.DataLinkClass Self)
        {
            return Elrevia.Delphi.System.TObjectHelper.ClassInfo(Self);
        }

        public static bool InheritsFrom(TDataLink.DataLinkClass Self, [In] DelphiClass AClass)
        {
            return Elrevia.Delphi.System.TObjectHelper.InheritsFrom(Self, AClass);
        }

        public static System.Reflection.MemberInfo MethodAddress(TDataLink.DataLinkClass Self, [In] string AName)
        {
            return Elrevia.Delphi.System.TObjectHelper.MethodAddress(Self, AName);
        }

        public static string MethodName(TDataLink.DataLinkClass Self, [In] System.Reflection.MemberInfo ACode)
        {
            return Elrevia.Delphi.System.TObjectHelper.MethodName(Self, ACode);
        }

        public object FieldAddress([In] string AName)
        {
            return Elrevia.Delphi.System.TObjectHelper.FieldAddress(this, AName);
        }

        public void Dispatch(ref object Message)
        {
            Elrevia.Delphi.System.TObjectHelper.Dispatch(this, ref Message);
        }
        
        /// <summary>
        /// Runs once. It clears Active and Editing directly, without their hooks, and clears the
        /// fixed flag first so that SetDataSource(null) can detach without raising the change
        /// error.
        /// </summary>
        public virtual void Dispose()
        {
            if (!Disposed_)
            {
                FActive = false;
                FEditing = false;
                FDataSourceFixed = false;
                SetDataSource(null);
                Disposed_ = true;
            }
        }
        
        /// <summary>
        /// Runs Unit's class constructor first, so its static setup is done before TDataLink is
        /// used.
        /// </summary>
        static TDataLink()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }
    }
}
