/*
 * Implements an abstract data set that keeps a window of record buffers. Descendants supply record
 * fetching through GetRecord, opening and closing through InternalOpen and InternalClose, and
 * buffers through AllocRecordBuffer and the bookmark hooks. The window is sized to the largest
 * BufferCount any attached data link asks for. Navigation (First, Last, MoveBy, Resync) fills and
 * rotates the window through GetNextRecord and GetPriorRecord, using the slot just past the last
 * record as scratch space for each fetch. Editing (Edit, Insert, Append, Post, Cancel, Delete,
 * AddRecord) moves between TDataSetState values and wraps each step in Before and After events,
 * with CheckOperation offering retry on database errors. State and data changes go out through
 * DataEvent to the attached data sources and the designer unless DisableControls has raised the
 * disable count, and nested sets reached through a TDataSetField are cancelled, checked and
 * scrolled along with their parent.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Runtime.CompilerServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Contnrs;
using Elrevia.Vcl.FMTBcd;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Variants;
using SystemUnit = Elrevia.Delphi.System.Unit;

namespace Elrevia.Vcl.Db
{
    /// <summary>
    /// The class is abstract: a descendant must supply GetRecord, InternalClose,
    /// InternalInitFieldDefs, InternalOpen and IsCursorOpen. Most other storage hooks near the end
    /// of the class are virtual, and their base versions do nothing or return zero, false or null.
    /// </summary>
    [RootDesignerSerializer("", "", false)]
    public abstract class TDataSet : Component, IProviderSupport, IDisposable, IComponentService, IPersistentComponent
    {
        /// <summary>
        /// Holds the fields bound to the record buffers. FindField searches these first, then
        /// FieldList when ObjectView is on, then FAggFields, which the constructor limits to
        /// aggregate fields.
        /// </summary>
        internal TFields FFields;
        internal TFields FAggFields;
        internal TFieldDefs FFieldDefs;
        internal TFieldDefList FFieldDefList;
        internal TFieldList FFieldList;
        /// <summary>
        /// Holds the attached data sources in attach order. The constructor creates the list with a
        /// false flag, and Dispose detaches each source through RemoveDataSource before the list
        /// itself is freed.
        /// </summary>
        internal TObjectList FDataSources;
        /// <summary>
        /// Head of a singly linked chain, joined through TDataLink.FNext, holding every data link
        /// of every attached source. UpdateBufferCount rebuilds it from scratch. SetBufferCount and
        /// UpdateDataLinkFirstRecordRange walk it to read or shift each active link's FFirstRecord.
        /// </summary>
        internal TDataLink FFirstDataLink;
        /// <summary>
        /// Number of record slots in the visible window. FBuffers is kept one entry longer
        /// (SetBufListSize(Value + 1)), so index FBufferCount is the scratch slot. GetNextRecord,
        /// GetPriorRecord, Resync and TempBuffer fetch into it before a record joins the window.
        /// </summary>
        internal int FBufferCount;
        /// <summary>
        /// Number of filled slots, from 0 up to FBufferCount. IsEmpty compares FActiveRecord
        /// against it, and the slot at this index is the current scratch buffer.
        /// </summary>
        internal int FRecordCount;
        /// <summary>
        /// Slot index of the record that fields and controls read. MoveBy moves it inside the
        /// window and fetches only when it would step past either end.
        /// </summary>
        internal int FActiveRecord;
        /// <summary>
        /// Slot index the underlying cursor sits on, or -1 when unknown (after ClearBuffers or
        /// CursorPosChanged). SetCurrentRecord compares against it so the cursor is not
        /// repositioned when it is already on the wanted slot.
        /// </summary>
        internal int FCurrentRecord;
        /// <summary>
        /// Record buffers returned by AllocRecordBuffer: null while closed, FBufferCount + 1
        /// entries while open. MoveBuffer reorders these pointers rather than copying record data.
        /// </summary>
        internal IntPtr[] FBuffers;
        internal IntPtr FCalcBuffer;
        internal int FBookmarkSize;
        /// <summary>
        /// Bytes of calculated and lookup field storage, summed by BindFields as DataSize + 1 per
        /// field. GetCalcFields skips calculation when this is zero and no internal-calc fields
        /// exist.
        /// </summary>
        internal int FCalcFieldsSize;
        internal TDataSetDesigner FDesigner;
        /// <summary>
        /// Nesting depth of DisableControls, also raised by SetTempState. While it is nonzero,
        /// DataEvent withholds most events from data sources and the designer.
        /// </summary>
        internal int FDisableCount;
        /// <summary>
        /// Count of blob fields found by BindFields. Each blob field's FOffset is its position in
        /// this count; for example, the third blob field gets offset 2.
        /// </summary>
        internal int FBlobFieldCount;
        internal string FFilterText;
        internal int FBlockReadSize;
        internal TCheckConstraints FConstraints;
        internal TDataSetField FDataSetField;
        internal bool FIsUniDirectional;
        internal TObjectList FNestedDataSets;
        internal DataSetClass FNestedDatasetClass;
        internal object FReserved;
        /// <summary>
        /// Added to a field definition's list index to give a data field its FFieldNo. The
        /// constructor sets it to 1, so the first definition becomes field number 1.
        /// </summary>
        internal int FFieldNoOfs;
        internal TFilterOptions FFilterOptions;
        internal TDataSetState FState;
        /// <summary>
        /// Event sent by the outermost EnableControls when the set is still active. DisableControls
        /// resets it to deDataSetChange, and DataEvent raises it to deLayoutChange when a layout
        /// change arrives while controls are disabled.
        /// </summary>
        internal TDataEvent FEnableEvent;
        /// <summary>
        /// State captured by the outermost DisableControls. EnableControls sends deUpdateState only
        /// if the state has changed since then.
        /// </summary>
        internal TDataSetState FDisableState;
        internal bool FBOF;
        internal bool FEOF;
        internal bool FModified;
        /// <summary>
        /// Holds an Active value assigned while the component is read from a stream. Loaded applies
        /// it once reading is done.
        /// </summary>
        internal bool FStreamedActive;
        internal bool FInternalCalcFields;
        internal bool FFound;
        /// <summary>
        /// True when the set was opened with no persistent fields (FieldCount was 0 in
        /// DoInternalOpen). CloseCursor clears it again.
        /// </summary>
        internal bool FDefaultFields;
        internal bool FAutoCalcFields;
        internal bool FFiltered;
        internal bool FObjectView;
        internal bool FSparseArrays;
        /// <summary>
        /// Set only after InternalOpen returns. OpenCursorComplete reads it to decide between
        /// entering browse mode and closing the half-opened cursor.
        /// </summary>
        internal bool FInternalOpenComplete;
        internal TDataSetNotifyEvent FBeforeOpen;
        internal TDataSetNotifyEvent FAfterOpen;
        internal TDataSetNotifyEvent FBeforeClose;
        internal TDataSetNotifyEvent FAfterClose;
        internal TDataSetNotifyEvent FBeforeInsert;
        internal TDataSetNotifyEvent FAfterInsert;
        internal TDataSetNotifyEvent FBeforeEdit;
        internal TDataSetNotifyEvent FAfterEdit;
        internal TDataSetNotifyEvent FBeforePost;
        internal TDataSetNotifyEvent FAfterPost;
        internal TDataSetNotifyEvent FBeforeCancel;
        internal TDataSetNotifyEvent FAfterCancel;
        internal TDataSetNotifyEvent FBeforeDelete;
        internal TDataSetNotifyEvent FAfterDelete;
        internal TDataSetNotifyEvent FBeforeRefresh;
        internal TDataSetNotifyEvent FAfterRefresh;
        internal TDataSetNotifyEvent FBeforeScroll;
        internal TDataSetNotifyEvent FAfterScroll;
        internal TDataSetNotifyEvent FOnNewRecord;
        internal TDataSetNotifyEvent FOnCalcFields;
        internal TDataSetErrorEvent FOnEditError;
        internal TDataSetErrorEvent FOnPostError;
        internal TDataSetErrorEvent FOnDeleteError;
        internal TFilterRecordEvent FOnFilterRecord;

        /// <summary>
        /// Guards Dispose so that a second call returns without touching members that were already
        /// freed.
        /// </summary>
        protected internal bool Disposed_;

        /// <summary>
        /// Fills Buffer with a record relative to the cursor, as GetMode asks. Navigation passes
        /// DoCheck true; Resync passes false while it probes for any record near a lost position.
        /// Every caller in this class treats only grOK as success.
        /// </summary>
        protected internal abstract TGetResult GetRecord(IntPtr Buffer, TGetMode GetMode, bool DoCheck);

        protected internal abstract void InternalClose();

        protected internal abstract void InternalInitFieldDefs();

        protected internal abstract void InternalOpen();

        protected internal abstract bool IsCursorOpen();

        /// <summary>
        /// The source is added and linked before UpdateBufferCount runs, so its data links count
        /// toward the new window size. UpdateState runs last, so the source sees the resized
        /// window.
        /// </summary>
        internal void AddDataSource(TDataSource DataSource)
        {
            FDataSources.Add(DataSource);
            DataSource.FDataSet = this;
            UpdateBufferCount();
            DataSource.UpdateState();
        }

        /// <summary>
        /// Inserts or appends a whole record in one call, assigning Values to fields by position
        /// through SetFields. Controls stay disabled for the whole call, so they see only the final
        /// resync and not the intermediate insert state.
        /// </summary>
        internal void AddRecord(object[] Values, bool Append)
        {
            // Runs the same checks and the same BeforeInsert and BeforeScroll events as Insert and
            // Append. It settles any pending edit first through CheckBrowseMode.
            BeginInsertAppend();
            // Only the insert variant positions the cursor on the active record. InternalAddRecord
            // receives the Append flag to decide where the record goes.
            if (!Append)
                UpdateCursorPos();
            DisableControls();
            try
            {
                // Pulls the scratch slot into the active position and shifts the following slots
                // up by one. For example, slots [a, b, c] with scratch s and active index 1 become
                // [a, s, b, c], and the new record is built in s.
                MoveBuffer(FRecordCount, FActiveRecord);
                try
                {
                    IntPtr ActiveRecordBuffer = ActiveBuffer();
                    InitRecord(ActiveRecordBuffer);
                    // The state is written directly rather than through SetState, so no
                    // deUpdateState goes out and Modified is not reset here. The finally block
                    // below returns to browse and clears Modified even when a handler or
                    // InternalAddRecord throws.
                    FState = TDataSetState.dsInsert;
                    try
                    {
                        // The order is fixed. OnNewRecord sets defaults first, then AfterInsert
                        // fires, then the caller's values overwrite the defaults, and BeforePost
                        // sees the complete record before it is stored.
                        DoOnNewRecord();
                        DoAfterInsert();
                        SetFields(Values);
                        DoBeforePost();
                        InternalAddRecord(ActiveRecordBuffer, Append);
                    }
                    finally
                    {
                        FreeFieldBuffers();
                        FState = TDataSetState.dsBrowse;
                        FModified = false;
                    }
                }
                catch (System.Exception E)
                {
                    SystemUnit.bfr = E is RuntimeWrappedException ? ((RuntimeWrappedException)E).WrappedException : E;
                    // Reverses the earlier move, returning the scratch buffer to the end of the
                    // window so the records shown before the call are back in their slots before
                    // the exception continues. Resync and AfterPost are skipped on this path, but
                    // EnableControls still runs.
                    MoveBuffer(FActiveRecord, FRecordCount);
                    throw;
                }
                // After a successful store, the window is rebuilt around the active slot so the
                // added record appears as the storage now holds it.
                Resync(default(TResyncMode));
                DoAfterPost();
            }
            finally
            {
                EnableControls();
            }
        }

        /// <summary>
        /// Shared first step of Insert, Append and AddRecord. CheckBrowseMode settles any pending
        /// edit, CheckCanModify rejects read-only sets, and CheckParentState puts the owner of a
        /// nested set into edit mode before BeforeScroll fires.
        /// </summary>
        internal void BeginInsertAppend()
        {
            CheckBrowseMode();
            CheckCanModify();
            DoBeforeInsert();
            CheckParentState();
            DoBeforeScroll();
        }

        /// <summary>
        /// GetCanModify is virtual and returns true in this class, so this check rejects only when
        /// a descendant reports the set as read-only.
        /// </summary>
        internal void CheckCanModify()
        {
            if (!CanModify)
                Unit.DatabaseError(SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetReadOnly"), this);
        }

        /// <summary>
        /// Runs Operation, repositioning the cursor before each attempt, and lets ErrorEvent choose
        /// how an EDatabaseError is handled. The action starts as daFail, so without a handler the
        /// error is rethrown. daAbort ends through SysUtils Abort, and any other action value
        /// repeats UpdateCursorPos and the operation. Exceptions that are not EDatabaseError leave
        /// the loop without reaching the handler.
        /// </summary>
        internal void CheckOperation(TDataOperation Operation, TDataSetErrorEvent ErrorEvent)
        {
            bool continueLoop = false;
            do
            {
                try
                {
                    UpdateCursorPos();
                    Operation.Invoke();
                    continueLoop = true;
                }
                catch (EDatabaseError E)
                {
                    SystemUnit.bfr = E;
                    TDataAction Action = TDataAction.daFail;
                    if (ErrorEvent != null)
                        ErrorEvent(this, E, ref Action);
                    if (Action == TDataAction.daFail)
                        throw;
                    if (Action == TDataAction.daAbort)
                        SysUtils.Unit.Abort();
                    SystemUnit.bfr = null;
                }
            } while (!(continueLoop));
        }

        /// <summary>
        /// For a nested set, puts the data set that owns the DataSetField into edit mode, so the
        /// nested change becomes part of the parent's edit.
        /// </summary>
        internal void CheckParentState()
        {
            if ((DataSetField != null))
                DataSetField.DataSet.Edit();
        }

        /// <summary>
        /// Walks every field in order. A field that is required, not read-only, of kind fkData and
        /// currently null gets focus and is reported through DatabaseErrorFmt with its display
        /// name. Calculated, lookup and read-only fields are not checked.
        /// </summary>
        internal void CheckRequiredFields()
        {
            int I = 0;
            TField F;
            int UpperBound = (FFields.Count) - (1);
            int FieldIndex = I;
            if (UpperBound >= FieldIndex)
            {
                int StopIndex = (UpperBound) + (1);
                do
                {
                    F = FFields[FieldIndex];
                    if (((F.Required) && !(F.ReadOnly)) && (F.FieldKind == TFieldKind.fkData) && F.IsNull)
                    {
                        F.FocusControl();
                        string ErrorFmt = SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldRequired");
                        object[] ErrorArgs = new object[1];
                        ErrorArgs[0] = F.DisplayName;
                        Unit.DatabaseErrorFmt(ErrorFmt, ErrorArgs, null);
                    };
                    FieldIndex++;
                } while (!(FieldIndex == StopIndex));
            }
        }

        /// <summary>
        /// FDefaultFields is recorded before InternalOpen, so it reflects whether persistent fields
        /// existed before opening. The window is sized only after FInternalOpenComplete is set, and
        /// FBOF starts true for the newly opened cursor.
        /// </summary>
        internal void DoInternalOpen()
        {
            FDefaultFields = FieldCount == 0;
            InternalOpen();
            FInternalOpenComplete = true;
            UpdateBufferCount();
            FBOF = true;
        }

        /// <summary>
        /// Shared last step of Insert and Append, run once the new record sits in the active slot.
        /// Modified is cleared after OnNewRecord, so defaults assigned by that handler do not by
        /// themselves count as a change.
        /// </summary>
        internal void EndInsertAppend()
        {
            SetState(TDataSetState.dsInsert);
            try
            {
                DoOnNewRecord();
            }
            catch (System.Exception E)
            {
                // If OnNewRecord throws, the insert is undone: the cursor is repositioned, field
                // buffers freed, the state returned to browse and the window rebuilt. The
                // exception then propagates with no half-built record left in the window.
                SystemUnit.bfr = E is RuntimeWrappedException ? ((RuntimeWrappedException)E).WrappedException : E;
                UpdateCursorPos();
                FreeFieldBuffers();
                SetState(TDataSetState.dsBrowse);
                Resync(default(TResyncMode));
                throw;
            };
            FModified = false;
            DataEvent(TDataEvent.deDataSetChange, 0);
            DoAfterInsert();
            DoAfterScroll();
        }

        /// <summary>
        /// dsOpening counts as inactive, so Active stays false while a nested set waits for its
        /// parent to open.
        /// </summary>
        internal bool GetActive()
        {
            switch (State)
            {
                case TDataSetState.dsInactive:
                case TDataSetState.dsOpening:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns IntPtr.Zero for an index past the end of FBuffers. This covers the closed case,
        /// where FBuffers is null and its length is taken as 0.
        /// </summary>
        internal IntPtr GetBuffer(int Index)
        {
            if (Index <= (((FBuffers != null) ? FBuffers.Length : 0)) - (1))
                return FBuffers[Index];
            else
                return IntPtr.Zero;
        }

        internal int GetFieldCount()
        {
            return FFields.Count;
        }

        [return: Variants.Variant]
        internal object GetFieldValue(string FieldName)
        {
            int I;
            int UpperBound;
            TObjectList FieldList;
            object result;
            if ((SystemUnit.Pos(";", FieldName) != 0))
            {
                // The list is created with a false flag and freed in the finally block, so the
                // fields placed in it are only borrowed.
                FieldList = new TObjectList(false);
                try
                {
                    GetFieldList(FieldList, FieldName);
                    result = ((object)(Array.CreateInstance(typeof(object), FieldList.Count) as object));
                    UpperBound = (FieldList.Count) - (1);
                    I = 0;
                    if (UpperBound >= I)
                    {
                        UpperBound++;
                        do
                        {
                            VariantHelper.set_Items(result, new int[] {
												I
										}, ((TField)(FieldList[I])).Value);
                            I++;
                        } while (!(I == UpperBound));
                    };
                }
                finally
                {
                    FieldList.Free();
                };
            }
            else
                result = FieldByName(FieldName).Value;
            return result;
        }

        internal bool GetFound()
        {
            return FFound;
        }

        internal TObjectList GetNestedDataSets()
        {
            if ((FNestedDataSets == null))
                FNestedDataSets = new TObjectList(false);
            return FNestedDataSets;
        }

        /// <summary>
        /// Moves the pointer at CurIndex to NewIndex and shifts the slots in between by one toward
        /// the gap. For example, MoveBuffer(3, 1) turns [a, b, c, d] into [a, d, b, c], and
        /// MoveBuffer(0, 3) turns [a, b, c, d] into [b, c, d, a]. Nothing happens for a
        /// unidirectional set or when the two indexes are equal.
        /// </summary>
        internal void MoveBuffer(int CurIndex, int NewIndex)
        {
            int I;
            int UpperBound;
            IntPtr TempBuf;
            if (((!IsUniDirectional) && ((CurIndex) != (NewIndex))))
            {
                TempBuf = FBuffers[CurIndex];
                if ((CurIndex < NewIndex))
                {
                    UpperBound = (NewIndex) - (1);
                    I = CurIndex;
                    if (UpperBound >= I)
                    {
                        UpperBound++;
                        do
                        {
                            FBuffers[I] = FBuffers[((I) + (1))];
                            I++;
                        } while (!(I == UpperBound));
                    };
                }
                else
                {
                    int LowerBound = (NewIndex) + (1);
                    I = CurIndex;
                    if (LowerBound <= I)
                    {
                        LowerBound--;
                        do
                        {
                            FBuffers[I] = FBuffers[((I) - (1))];
                            I--;
                        } while (!(I == LowerBound));
                    };
                }
                FBuffers[NewIndex] = TempBuf;
            }
        }

        /// <summary>
        /// Reverses AddDataSource: the source is unlinked and told its new state before the window
        /// is resized for the remaining links.
        /// </summary>
        internal void RemoveDataSource(TDataSource DataSource)
        {
            DataSource.FDataSet = null;
            FDataSources.Remove(DataSource);
            DataSource.UpdateState();
            UpdateBufferCount();
        }

        /// <summary>
        /// Resizes the window to Value slots. When a filled window shrinks, J is the lowest first
        /// record of any active link or the active record, and the Value slots starting at J move
        /// to the front. Example: 10 slots shrinking to 4, with active record 6 and a link starting
        /// at 5, give J = 5. Slots 5 to 8 move to 0 to 3, the active record becomes 1 and the
        /// link's first record becomes 0.
        /// </summary>
        internal void SetBufferCount(int Value)
        {
            int I;
            int J;
            TDataLink DataLink;
            if ((FBufferCount != Value))
            {
                if (((FBufferCount > Value)) && ((FRecordCount > 0)))
                {
                    J = FActiveRecord;
                    DataLink = FFirstDataLink;
                    if (DataLink != null)
                        do
                        {
                            if ((DataLink.Active) && ((DataLink.FFirstRecord) < (J)))
                                J = DataLink.FFirstRecord;
                            DataLink = DataLink.FNext;
                        } while (!(DataLink == null));
                    // Keeps J + Value below the length of FBuffers. With a buffer array of 11
                    // entries and Value 4, a J of 8 is lowered to 6.
                    if ((((J) + (Value)) >= (((FBuffers != null) ? FBuffers.Length : 0))))
                        J = (((FBuffers != null) ? FBuffers.Length : 0)) - (Value) - (1);
                    {
                        int UpperBound = (Value) - (1);
                        I = 0;
                        if (UpperBound >= I)
                        {
                            UpperBound++;
                            do
                            {
                                MoveBuffer(((I) + (J)), I);
                                I++;
                            } while (!(I == UpperBound));
                        }
                    };

                    // All slot indexes shift down by J together. FCurrentRecord stays -1 when the
                    // cursor position is unknown, and the links are shifted by -J through
                    // UpdateDataLinkFirstRecordRange.
                    FActiveRecord -= J;
                    if ((FCurrentRecord != -1))
                        FCurrentRecord -= J;
                    if ((FRecordCount > Value))
                        FRecordCount = Value;
                    UpdateDataLinkFirstRecordRange(this, ((0) - (J)));
                }
                // One slot beyond Value is kept as the fetch scratch area.
                SetBufListSize(((Value) + (1)));
                FBufferCount = Value;
                // Skipped while the component is being destroyed. Otherwise new space is filled
                // forward first, then backward, and the links are shifted up by the number of
                // records inserted in front; if two prior records are fetched, every active link's
                // first record grows by 2.
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) == 0)
                {
                    GetNextRecords();
                    UpdateDataLinkFirstRecordRange(this, GetPriorRecords());
                }
            }
        }

        internal void SetConstraints(TCheckConstraints Value)
        {
            FConstraints.Assign(Value);
        }

        internal void SetFieldDefs(TFieldDefs Value)
        {
            FieldDefs.Assign(Value);
        }

        internal void SetFieldValue(string FieldName, [Variants.Variant] object Value)
        {
            int I;
            int UpperBound;
            TObjectList FieldList;
            if ((SystemUnit.Pos(";", FieldName) != 0))
            {
                FieldList = new TObjectList(false);
                try
                {
                    GetFieldList(FieldList, FieldName);
                    UpperBound = (FieldList.Count) - (1);
                    I = 0;
                    if (UpperBound >= I)
                    {
                        UpperBound++;
                        do
                        {
                            (((FieldList[I]) as TField)).Value = VariantHelper.get_Items(Value, new int[] {
												I
										});
                            I++;
                        } while (!(I == UpperBound));
                    };
                }
                finally
                {
                    FieldList.Free();
                };
            }
            else
                FieldByName(FieldName).Value = Value;
        }

        /// <summary>
        /// CheckInactive closes the set at design time or during an update and otherwise reports an
        /// error, so in practice the flag changes only on a closed set.
        /// </summary>
        internal void SetSparseArrays(bool Value)
        {
            CheckInactive();
            FSparseArrays = Value;
        }

        /// <summary>
        /// Start of the IProviderSupport defaults. Each interface member is implemented explicitly
        /// and forwards to a protected virtual method, so a descendant overrides the virtual method
        /// rather than the interface member. The transaction, parameter, command and reset hooks do
        /// nothing here.
        /// </summary>
        protected internal virtual void PSEndTransaction(bool Commit)
        {
        }

        void IProviderSupport.PSEndTransaction(bool Commit)
        {
            PSEndTransaction(Commit);
        }

        protected internal virtual void PSExecute()
        {
            // Both execution entries report an unsupported-operation error through DatabaseError.
            // PSExecuteStatement returns 0 only if that call returns.
            Unit.DatabaseError(SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SProviderExecuteNotSupported"), this);
        }

        void IProviderSupport.PSExecute()
        {
            PSExecute();
        }

        protected internal virtual int PSExecuteStatement(string ASQL, TParams AParams, ref object ResultSet)
        {
            int result = 0;
            Unit.DatabaseError(SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SProviderSQLNotSupported"), this);
            return result;
        }

        int IProviderSupport.PSExecuteStatement(string ASQL, TParams AParams, ref object ResultSet)
        {
            return PSExecuteStatement(ASQL, AParams, ref ResultSet);
        }

        protected internal virtual void PSGetAttributes(TList List)
        {
        }

        void IProviderSupport.PSGetAttributes(TList List)
        {
            PSGetAttributes(List);
        }

        protected internal virtual TIndexDef PSGetDefaultOrder()
        {
            return null;
        }

        TIndexDef IProviderSupport.PSGetDefaultOrder()
        {
            return PSGetDefaultOrder();
        }

        /// <summary>
        /// Joins the FieldName of each field whose ProviderFlags include pfInKey, in field order,
        /// separated by semicolons, for example "ID;Code". When no field carries the flag, the
        /// result stays at its default of null. SetKeyFields reads this list back when fields are
        /// created.
        /// </summary>
        protected internal virtual string PSGetKeyFields()
        {
            int I;
            int UpperBound = (Fields.Count) - (1);
            I = 0;
            string result = default(string);
            if (UpperBound >= I)
            {
                UpperBound++;
                do
                {
                    if ((int)((Fields[I].ProviderFlags) & (TProviderFlags.pfInKey)) != 0)
                    {
                        if ((SystemUnit.bgv(result, "") != 0))
                            result += ";";
                        result += Fields[I].FieldName;
                    };
                    I++;
                } while (!(I == UpperBound));
            }
            return result;
        }

        string IProviderSupport.PSGetKeyFields()
        {
            return PSGetKeyFields();
        }

        /// <summary>
        /// The descriptive defaults describe a set that is not SQL based and supports no SQL, with
        /// no params, table name, quote character, default order or index definitions. It applies
        /// no updates itself: PSUpdateRecord returns false.
        /// </summary>
        protected internal virtual TParams PSGetParams()
        {
            return null;
        }

        TParams IProviderSupport.PSGetParams()
        {
            return PSGetParams();
        }

        protected internal virtual string PSGetQuoteChar()
        {
            return "";
        }

        string IProviderSupport.PSGetQuoteChar()
        {
            return PSGetQuoteChar();
        }

        protected internal virtual string PSGetTableName()
        {
            return "";
        }

        string IProviderSupport.PSGetTableName()
        {
            return PSGetTableName();
        }

        protected internal virtual TIndexDefs PSGetIndexDefs(TIndexOptions IndexTypes)
        {
            return null;
        }

        TIndexDefs IProviderSupport.PSGetIndexDefs(TIndexOptions IndexTypes)
        {
            return PSGetIndexDefs(IndexTypes);
        }

        /// <summary>
        /// Wraps E in an EUpdateError that carries E's message. The error code is taken from Prev
        /// when there is a previous error and is 0 otherwise.
        /// </summary>
        protected internal virtual EUpdateError PSGetUpdateException(System.Exception E, EUpdateError Prev)
        {
            int ErrorCode;
            if (Prev != null)
                ErrorCode = Prev.ErrorCode;
            else
                ErrorCode = 0;
            return new EUpdateError(E.Message, "", 1, ErrorCode, E);
        }

        EUpdateError IProviderSupport.PSGetUpdateException(System.Exception E, EUpdateError Prev)
        {
            return PSGetUpdateException(E, Prev);
        }

        protected internal virtual bool PSInTransaction()
        {
            return false;
        }

        bool IProviderSupport.PSInTransaction()
        {
            return PSInTransaction();
        }

        protected internal virtual bool PSIsSQLBased()
        {
            return false;
        }

        bool IProviderSupport.PSIsSQLBased()
        {
            return PSIsSQLBased();
        }

        protected internal virtual bool PSIsSQLSupported()
        {
            return false;
        }

        bool IProviderSupport.PSIsSQLSupported()
        {
            return PSIsSQLSupported();
        }

        protected internal virtual void PSReset()
        {
        }

        void IProviderSupport.PSReset()
        {
            PSReset();
        }

        protected internal virtual void PSSetParams(TParams AParams)
        {
        }

        void IProviderSupport.PSSetParams(TParams AParams)
        {
            PSSetParams(AParams);
        }

        protected internal virtual void PSSetCommandText(string CommandText)
        {
        }

        void IProviderSupport.PSSetCommandText(string CommandText)
        {
            PSSetCommandText(CommandText);
        }

        protected internal virtual void PSStartTransaction()
        {
        }

        void IProviderSupport.PSStartTransaction()
        {
            PSStartTransaction();
        }

        protected internal virtual bool PSUpdateRecord(TUpdateKind UpdateKind, TDataSet Delta)
        {
            return false;
        }

        bool IProviderSupport.PSUpdateRecord(TUpdateKind UpdateKind, TDataSet Delta)
        {
            return PSUpdateRecord(UpdateKind, Delta);
        }

        protected internal virtual void ResetAggField(TField Field)
        {
        }

        /// <summary>
        /// Resets the calculated-field size, the blob count and the internal-calc flag before the
        /// static BindFields walks Fields recursively. The totals are therefore rebuilt from
        /// scratch on every bind or unbind.
        /// </summary>
        protected internal void BindFields(bool Binding)
        {
            BindingState Instance = new BindingState();
            Instance.Binding = Binding;
            FCalcFieldsSize = 0;
            FBlobFieldCount = 0;
            FInternalCalcFields = false;
            BindFields(this, ref Instance, Fields);
        }

        /// <summary>
        /// A bookmark exists only on a bidirectional set in browse, edit or insert state, with a
        /// non-empty window whose active slot is flagged bfCurrent. An inserted record or a BOF or
        /// EOF placeholder has none.
        /// </summary>
        protected internal bool BookmarkAvailable()
        {
            bool result;
            if (IsUniDirectional)
                result = false;
            else
            {
                TDataSetState CurrentState = this.State;
                if ((CurrentState == TDataSetState.dsBrowse || CurrentState == TDataSetState.dsEdit || CurrentState == TDataSetState.dsInsert) && !(this.IsEmpty()) && this.GetBookmarkFlag(this.ActiveBuffer()) == TBookmarkFlag.bfCurrent)
                    result = true;
                else
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// FCalcBuffer is set first, so CalcBuffer points at the record being calculated while
        /// handlers run. Calculated slots are cleared and lookup values fetched unless the state is
        /// dsInternalCalc or the set is unidirectional; OnCalcFields fires in either case.
        /// </summary>
        protected internal virtual void CalculateFields(IntPtr Buffer)
        {
            TField F;
            FCalcBuffer = Buffer;
            if ((State != TDataSetState.dsInternalCalc) && !(IsUniDirectional))
            {
                ClearCalcFields(CalcBuffer);
                int UpperBound = (FFields.Count) - (1);
                int FieldIndex = 0;
                if (UpperBound >= FieldIndex)
                {
                    UpperBound++;
                    do
                    {
                        F = FFields[FieldIndex];
                        if (F.FieldKind == TFieldKind.fkLookup)
                            F.CalcLookupValue();
                        FieldIndex++;
                    } while (!(FieldIndex == UpperBound));
                };
            }
            DoOnCalcFields();
        }

        /// <summary>
        /// Only dsInactive counts as closed here, unlike GetActive, which also treats dsOpening as
        /// inactive.
        /// </summary>
        protected internal virtual void CheckActive()
        {
            if (State == TDataSetState.dsInactive)
                Unit.DatabaseError(SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetClosed"), this);
        }

        protected internal void CheckBiDirectional()
        {
            if (IsUniDirectional)
                Unit.DatabaseError(SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetUnidirectional"), this);
        }

        /// <summary>
        /// First compares the base type families of the field and its definition. For BCD, bytes,
        /// var-bytes and reference fields it also requires equal Size; for example, a ftBytes field
        /// of size 8 bound to a definition of size 16 is reported as a size mismatch.
        /// </summary>
        protected internal virtual void CheckFieldCompatibility(TField Field, TFieldDef FieldDef)
        {
            object[] TypeMismatchArgs;
            if ((Unit.BaseFieldTypes[(int)(byte)Field.DataType] != Unit.BaseFieldTypes[(int)(byte)FieldDef.DataType]))
            {
                string TypeMismatchFmt = SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldTypeMismatch");
                TypeMismatchArgs = new object[3];
                TypeMismatchArgs[0] = Field.DisplayName;
                TypeMismatchArgs[1] = Unit.FieldTypeNames[(int)(byte)Field.DataType];
                TypeMismatchArgs[2] = Unit.FieldTypeNames[(int)(byte)FieldDef.DataType];
                Unit.DatabaseErrorFmt(TypeMismatchFmt, TypeMismatchArgs, this);
            };
            switch (Field.DataType)
            {
                case TFieldType.ftBCD:
                case TFieldType.ftBytes:
                case TFieldType.ftVarBytes:
                case TFieldType.ftReference:
                    if ((Field.Size != FieldDef.Size))
                    {
                        string SizeMismatchFmt = SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldSizeMismatch");
                        object[] SizeMismatchArgs = new object[3];
                        SizeMismatchArgs[0] = Field.DisplayName;
                        SizeMismatchArgs[1] = Field.Size;
                        SizeMismatchArgs[2] = FieldDef.Size;
                        Unit.DatabaseErrorFmt(SizeMismatchFmt, SizeMismatchArgs, this);
                    }
                    break;
            };
        }

        /// <summary>
        /// At design time or during an update the set is closed instead of reporting an error, so
        /// setters that call this can go on.
        /// </summary>
        protected internal virtual void CheckInactive()
        {
            if (Active)
                if ((TComponentHelper.get_ComponentState(this) & (TComponentState.csDesigning | TComponentState.csUpdating)) != 0)
                    Close();
                else
                    Unit.DatabaseError(SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetOpen"), this);
        }

        /// <summary>
        /// Resets to an empty window with an unknown cursor position and both BOF and EOF set. The
        /// buffers themselves stay allocated.
        /// </summary>
        protected internal virtual void ClearBuffers()
        {
            FRecordCount = 0;
            FActiveRecord = 0;
            FCurrentRecord = -1;
            FBOF = true;
            FEOF = true;
        }

        protected internal virtual void ClearCalcFields(IntPtr Buffer)
        {
        }

        protected internal virtual void CloseBlob(TField Field)
        {
        }

        /// <summary>
        /// Setting BlockReadSize to 0 first leaves dsBlockRead. Field buffers are then released and
        /// the window emptied and freed before InternalClose, so the descendant closes with no
        /// record buffers outstanding. FBufferCount is zeroed last, which makes SetBufferCount
        /// rebuild the window on the next open.
        /// </summary>
        protected internal virtual void CloseCursor()
        {
            BlockReadSize = 0;
            FInternalOpenComplete = false;
            FreeFieldBuffers();
            ClearBuffers();
            SetBufListSize(0);
            InternalClose();
            FBufferCount = 0;
            FDefaultFields = false;
        }

        /// <summary>
        /// With ObjectView, the top-level FieldDefs create their fields. Otherwise the flattened
        /// FieldDefList is used, each field gets its flattened list name, and definitions typed in
        /// the range ftADT to ftDataSet are skipped. In both paths unknown types are skipped, and
        /// hidden columns are created only when FieldDefs.HiddenFields is set.
        /// </summary>
        protected internal virtual void CreateFields()
        {
            int I;
            TFieldDef FieldDef;
            TFieldType DataType;
            if (ObjectView)
            {
                for (I = 0; I < FieldDefs.Count; I++)
                {
                    FieldDef = FieldDefs[I];
                    if (FieldDef.DataType != TFieldType.ftUnknown)
                        if (((FieldDef.Attributes & TFieldAttributes.faHiddenCol) == 0) || FieldDefs.HiddenFields)
                            FieldDef.CreateField(this, null, "", true);
                }
            }
            else
            {
                for (I = 0; I < FieldDefList.Count; I++)
                {
                    FieldDef = FieldDefList[I];
                    if (FieldDef.DataType != TFieldType.ftUnknown)
                    {
                        DataType = FieldDef.DataType;
                        if ((DataType < TFieldType.ftADT) || (DataType > TFieldType.ftDataSet))
                            if (((FieldDef.Attributes & TFieldAttributes.faHiddenCol) == 0) || FieldDefs.HiddenFields)
                                FieldDef.CreateField(this, null, ((TStrings)FieldDefList)[I], true);
                    }
                }
            }
            // Marks key fields from PSGetKeyFields once all fields exist.
            SetKeyFields(this);
        }

        /// <summary>
        /// Creates the instance through NestedDataSetClass and frees it again if setting ObjectView
        /// or attaching the DataSetField throws. The caller receives either a fully attached set or
        /// the exception.
        /// </summary>
        protected internal virtual TDataSet CreateNestedDataSet(TDataSetField DataSetField)
        {
            TDataSet result = NestedDataSetClass.CreateInstance(DataSetField) as TDataSet;
            try
            {
                result.ObjectView = true;
                result.DataSetField = DataSetField;
            }
            catch (System.Exception E)
            {
                SystemUnit.bfr = E is RuntimeWrappedException ? ((RuntimeWrappedException)E).WrappedException : E;
                result.Free();
                throw;
            };
            return result;
        }

        /// <summary>
        /// Converts one field value between the layout used by the field objects and the layout
        /// stored in record buffers; ToNative true reads field layout at Source and writes native
        /// layout at Dest. For types not listed in the switch, Dest is left untouched. ftBytes,
        /// ftTimeStamp and ftFMTBcd are copied unchanged through CopyData.
        /// </summary>
        protected internal virtual void DataConvert(TField Field, IntPtr Source, IntPtr Dest, bool ToNative)
        {
            int I;
            int UpperBound;
            ushort Length;
            TBcd TmpBcd;
            byte[] BcdBuffer;
            TTimeStamp TmpValue;
            double TmpDouble;
            double MSecs;
            switch (Field.DataType)
            {
                // On the field side BCD is an 8-byte currency value; natively it is a 34-byte TBcd
                // block. The block is built from the currency value with the arguments 32 and the
                // field's Size.
                case TFieldType.ftBCD:
                    if (ToNative)
                    {
                        TmpBcd = new TBcd(Currency.FromOACurrency(Marshal.ReadInt64(Source)), 32, Field.Size);
                        TmpBcd.CloneFraction();
                        BcdBuffer = TBcd.ToBytes(TmpBcd);
                        Marshal.Copy(BcdBuffer, 0, Dest, 34);
                    }
                    else
                    {
                        BcdBuffer = new byte[34];
                        Marshal.Copy(Source, BcdBuffer, 0, 34);
                        Currency TmpCurr = (Currency)TBcd.FromBytes(BcdBuffer);
                        Marshal.WriteInt64(Dest, TmpCurr.ToOACurrency());
                    }
                    break;
                // Dates travel as a TDateTime double on the field side and as the Date part of a
                // TTimeStamp natively. The reverse direction rebuilds the double with Time set to
                // 0, so any time of day is dropped.
                case TFieldType.ftDate:
                    if (ToNative)
                    {
                        TmpValue = SysUtils.Unit.DateTimeToTimeStamp((TDateTime)BitConverter.Int64BitsToDouble(Marshal.ReadInt64(Source)));
                        Marshal.WriteInt32(Dest, TmpValue.Date);
                    }
                    else
                    {
                        TmpValue.Time = 0;
                        TmpValue.Date = Marshal.ReadInt32(Source);
                        Marshal.WriteInt64(Dest, BitConverter.DoubleToInt64Bits((double)SysUtils.Unit.TimeStampToDateTime(TmpValue)));
                    }
                    break;
                // Natively, times keep only the Time part of the TTimeStamp. The reverse direction
                // pairs it with a fixed Date value before converting back to a double.
                case TFieldType.ftTime:
                    if (ToNative)
                    {
                        TmpValue = SysUtils.Unit.DateTimeToTimeStamp((TDateTime)BitConverter.Int64BitsToDouble(Marshal.ReadInt64(Source)));
                        Marshal.WriteInt32(Dest, TmpValue.Time);
                    }
                    else
                    {
                        TmpValue.Time = Marshal.ReadInt32(Source);
                        TmpValue.Date = 693594;
                        Marshal.WriteInt64(Dest, BitConverter.DoubleToInt64Bits((double)SysUtils.Unit.TimeStampToDateTime(TmpValue)));
                    }
                    break;
                // Date-times are stored natively as milliseconds in a double. A result that is NaN
                // or infinite raises OverflowException instead of being written.
                case TFieldType.ftDateTime:
                    if (ToNative)
                    {
                        MSecs = (double)SysUtils.Unit.TimeStampToMSecs(SysUtils.Unit.DateTimeToTimeStamp((TDateTime)BitConverter.Int64BitsToDouble(Marshal.ReadInt64(Source))));
                        if (double.IsNaN(MSecs) || double.IsInfinity(MSecs))
                            throw new OverflowException();
                        TmpDouble = MSecs;
                        Marshal.WriteInt64(Dest, BitConverter.DoubleToInt64Bits(TmpDouble));
                    }
                    else
                    {
                        TmpValue = SysUtils.Unit.MSecsToTimeStamp(SystemUnit.bfv(BitConverter.Int64BitsToDouble(Marshal.ReadInt64(Source))));
                        Marshal.WriteInt64(Dest, BitConverter.DoubleToInt64Bits((double)SysUtils.Unit.TimeStampToDateTime(TmpValue)));
                    }
                    break;
                case TFieldType.ftBytes:
                    Field.CopyData(Source, Dest);
                    break;
                // Variable bytes use a 2-byte length prefix, in the machine's byte order, followed
                // by the data. For example, FActualSize 3 writes the length and then three bytes
                // at offsets 2, 3 and 4 of Dest. Reading back sets FActualSize from the prefix and
                // copies that many bytes to the start of Dest.
                case TFieldType.ftVarBytes:
                    if (ToNative)
                    {
                        Length = (ushort)((Field as TVarBytesField).FActualSize);
                        BcdBuffer = BitConverter.GetBytes(Length);
                        Marshal.Copy(BcdBuffer, 0, Dest, 2);
                        UpperBound = (Length) - (1);
                        I = 0;
                        if (UpperBound >= I)
                        {
                            UpperBound++;
                            do
                            {
                                Marshal.WriteByte(Dest, ((I) + (2)), Marshal.ReadByte(Source, I));
                                I++;
                            } while (!(I == UpperBound));
                        };
                    }
                    else
                    {
                        Length = (ushort)Marshal.ReadInt16(Source);
                        ((TVarBytesField)(Field)).FActualSize = Length;
                        UpperBound = (Length) - (1);
                        I = 0;
                        if (UpperBound >= I)
                        {
                            UpperBound++;
                            do
                            {
                                Marshal.WriteByte(Dest, I, Marshal.ReadByte(Source, ((I) + (2))));
                                I++;
                            } while (!(I == UpperBound));
                        };
                    }
                    break;
                case TFieldType.ftTimeStamp:
                    Field.CopyData(Source, Dest);
                    break;
                case TFieldType.ftFMTBcd:
                    Field.CopyData(Source, Dest);
                    break;
            };
        }

        /// <summary>
        /// Applies the event's side effects to this set and then, unless suppressed, forwards it to
        /// every attached data source in list order and then to the designer. Forwarding is off
        /// while controls are disabled or the state is dsBlockRead. deUpdateState alone overrides
        /// that, by turning into deDisabledStateChange so controls still learn whether the set is
        /// active.
        /// </summary>
        protected internal virtual void DataEvent(TDataEvent Event, object Info)
        {
            DataEventArgs _EBuf = new DataEventArgs();
            _EBuf.Info = Info;
            _EBuf.Event = Event;
            bool InitialSendEvent;
            if (ControlsDisabled() || (State == TDataSetState.dsBlockRead))
                InitialSendEvent = false;
            else
                InitialSendEvent = true;
            int UpperBound, SourceIndex;
            bool SendEvent = InitialSendEvent;
            switch (_EBuf.Event)
            {
                // A field change marks the record modified only for data and internal-calc fields.
                // It then recalculates dependent fields and notifies the field through
                // CalcFieldChange.
                case TDataEvent.deFieldChange:
                    {
                        TFieldKind FieldKind = ((TField)(_EBuf.Info)).FieldKind;
                        if ((FieldKind == TFieldKind.fkData || FieldKind == TFieldKind.fkInternalCalc))
                        {
                            SetModified(true);
                        }
                        CalcFieldChange(ref _EBuf, this);
                        break;
                    };
                // Field list changes and property changes only mark the field list or the field
                // definitions as out of date. deCheckBrowseMode settles nested sets, and change
                // and scroll events go to DataScroll for nested sets and block reading.
                case TDataEvent.deFieldListChange:
                    {
                        FieldList.Updated = false;
                        break;
                    };
                case TDataEvent.dePropertyChange:
                    {
                        FieldDefs.Updated = false;
                        break;
                    };
                case TDataEvent.deCheckBrowseMode:
                    {
                        CheckBrowseMode(this);
                        break;
                    };
                case TDataEvent.deDataSetChange:
                case TDataEvent.deDataSetScroll:
                    {
                        DataScroll(ref _EBuf, this);
                        break;
                    };
                // Invalidates the field list and, while controls are disabled, raises the event
                // EnableControls will send later, so the layout change is not lost.
                case TDataEvent.deLayoutChange:
                    {
                        FieldList.Updated = false;
                        if (ControlsDisabled())
                            FEnableEvent = TDataEvent.deLayoutChange;
                        break;
                    };
                // While controls are disabled, Info becomes a boolean telling whether the state is
                // anything other than dsInactive.
                case TDataEvent.deUpdateState:
                    {
                        if (ControlsDisabled())
                        {
                            _EBuf.Event = TDataEvent.deDisabledStateChange;
                            _EBuf.Info = (State != TDataSetState.dsInactive);
                            SendEvent = true;
                        }
                        break;
                    };
            };
            if (SendEvent)
            {
                UpperBound = (FDataSources.Count) - (1);
                SourceIndex = 0;
                if (UpperBound >= SourceIndex)
                {
                    UpperBound++;
                    do
                    {
                        (FDataSources[SourceIndex] as TDataSource).DataEvent(_EBuf.Event, _EBuf.Info);
                        SourceIndex++;
                    } while (!(SourceIndex == UpperBound));
                };
                if ((FDesigner != null))
                    FDesigner.DataEvent(_EBuf.Event, _EBuf.Info);
            }
        }

        protected internal virtual void DefChanged(object Sender)
        {
        }

        /// <summary>
        /// Clears the field collection and, once the nested-set list has been created, empties that
        /// list as well.
        /// </summary>
        protected internal virtual void DestroyFields()
        {
            FFields.Clear();
            if ((FNestedDataSets != null))
                FNestedDataSets.Clear();
        }

        /// <summary>
        /// Each Do method calls its handler only when one is assigned. They are virtual, so a
        /// descendant can add work around the event.
        /// </summary>
        protected internal virtual void DoAfterCancel()
        {
            if ((FAfterCancel != null))
                FAfterCancel(this);
        }

        protected internal virtual void DoAfterClose()
        {
            if ((FAfterClose != null))
                FAfterClose(this);
        }

        protected internal virtual void DoAfterDelete()
        {
            if ((FAfterDelete != null))
                FAfterDelete(this);
        }

        protected internal virtual void DoAfterEdit()
        {
            if ((FAfterEdit != null))
                FAfterEdit(this);
        }

        protected internal virtual void DoAfterInsert()
        {
            if ((FAfterInsert != null))
                FAfterInsert(this);
        }

        /// <summary>
        /// AfterOpen is followed by AfterScroll when the opened set has a record, so scroll
        /// handlers also see the first position.
        /// </summary>
        protected internal virtual void DoAfterOpen()
        {
            if ((FAfterOpen != null))
                FAfterOpen(this);
            if (!(IsEmpty()))
                DoAfterScroll();
        }

        protected internal virtual void DoAfterPost()
        {
            if ((FAfterPost != null))
                FAfterPost(this);
        }

        protected internal virtual void DoAfterRefresh()
        {
            if ((FAfterRefresh != null))
                FAfterRefresh(this);
        }

        protected internal virtual void DoAfterScroll()
        {
            if ((FAfterScroll != null))
                FAfterScroll(this);
        }

        protected internal virtual void DoBeforeCancel()
        {
            if ((FBeforeCancel != null))
                FBeforeCancel(this);
        }

        protected internal virtual void DoBeforeClose()
        {
            if ((FBeforeClose != null))
                FBeforeClose(this);
        }

        protected internal virtual void DoBeforeDelete()
        {
            if ((FBeforeDelete != null))
                FBeforeDelete(this);
        }

        protected internal virtual void DoBeforeEdit()
        {
            if ((FBeforeEdit != null))
                FBeforeEdit(this);
        }

        protected internal virtual void DoBeforeInsert()
        {
            if ((FBeforeInsert != null))
                FBeforeInsert(this);
        }

        protected internal virtual void DoBeforeOpen()
        {
            if ((FBeforeOpen != null))
                FBeforeOpen(this);
        }

        protected internal virtual void DoBeforePost()
        {
            if ((FBeforePost != null))
                FBeforePost(this);
        }

        protected internal virtual void DoBeforeRefresh()
        {
            if ((FBeforeRefresh != null))
                FBeforeRefresh(this);
        }

        protected internal virtual void DoBeforeScroll()
        {
            if ((FBeforeScroll != null))
                FBeforeScroll(this);
        }

        protected internal virtual void DoOnCalcFields()
        {
            if ((FOnCalcFields != null))
                FOnCalcFields(this);
        }

        protected internal virtual void DoOnNewRecord()
        {
            if ((FOnNewRecord != null))
                FOnNewRecord(this);
        }

        protected internal TField FieldByNumber(int FieldNo)
        {
            return FFields.FieldByNumber(FieldNo);
        }

        protected internal virtual bool FindRecord(bool Restart, bool GoForward)
        {
            return false;
        }

        /// <summary>
        /// Asks each top-level field to release its buffers. Called whenever an edit ends or the
        /// window is rebuilt.
        /// </summary>
        protected internal virtual void FreeFieldBuffers()
        {
            int I;
            int UpperBound = (FFields.Count) - (1);
            I = 0;
            if (UpperBound >= I)
            {
                UpperBound++;
                do
                {
                    FFields[I].FreeBuffers();
                    I++;
                } while (!(I == UpperBound));
            };
        }

        /// <summary>
        /// The aggregate defaults report Null and a record count of 0.
        /// </summary>
        [return: Variants.Variant]
        protected internal virtual object GetAggregateValue(TField Field)
        {
            return Variants.Unit.Null();
        }

        protected internal virtual int GetAggRecordCount(TGroupPosInd Grp)
        {
            return 0;
        }

        /// <summary>
        /// Turns the window into one filled slot, index 0, that is both active and under the
        /// cursor, and clears BOF and EOF. GetNextRecord and GetPriorRecord use it for the first
        /// record fetched into an empty window; Resync uses it after moving the found record to
        /// slot 0.
        /// </summary>
        protected internal virtual void ActivateBuffers()
        {
            FRecordCount = 1;
            FActiveRecord = 0;
            FCurrentRecord = 0;
            FBOF = false;
            FEOF = false;
        }

        /// <summary>
        /// Reads the bookmark into a zero-filled unmanaged block of BookmarkSize bytes and returns
        /// it as an ANSI string of BookmarkSize characters. Without an available bookmark an empty
        /// string is returned. The block is freed in every case.
        /// </summary>
        protected internal virtual string GetBookmarkStr()
        {
            string result;
            if (BookmarkAvailable())
            {
                IntPtr BookmarkBuf = Marshal.AllocHGlobal(BookmarkSize);
                try
                {
                    DBCommon.Unit.InitializeBuffer(BookmarkBuf, BookmarkSize, 0);
                    GetBookmarkData(ActiveBuffer(), ref BookmarkBuf);
                    result = Marshal.PtrToStringAnsi(BookmarkBuf, BookmarkSize);
                }
                finally
                {
                    Marshal.FreeHGlobal(BookmarkBuf);
                };
            }
            else
                result = "";
            return result;
        }

        /// <summary>
        /// Calculates only when calculated fields or internal-calc fields exist. The state is
        /// switched to dsCalcFields directly, without a data event, and restored in the finally
        /// block even if a handler throws.
        /// </summary>
        protected internal virtual void GetCalcFields(IntPtr Buffer)
        {
            if ((FCalcFieldsSize > 0) || FInternalCalcFields)
            {
                TDataSetState OldState = FState;
                FState = TDataSetState.dsCalcFields;
                try
                {
                    CalculateFields(Buffer);
                }
                finally
                {
                    FState = OldState;
                };
            }
        }

        protected internal virtual bool GetCanModify()
        {
            return true;
        }

        protected internal virtual TDataSource GetDataSource()
        {
            return null;
        }

        /// <summary>
        /// Looks up the default field class for the type in Unit.DefaultFieldClasses by the type's
        /// ordinal.
        /// </summary>
        protected internal virtual TField.TFieldClass GetFieldClass(TFieldType FieldType)
        {
            return Unit.DefaultFieldClasses[(int)(byte)FieldType];
        }

        /// <summary>
        /// Adds the name of each named, non-array ancestor field in front. For example, field
        /// "City" inside ADT field "Address" inside ADT field "Customer" yields
        /// "Customer.Address.City"; a parent of type ftArray adds nothing.
        /// </summary>
        protected internal virtual string GetFieldFullName(TField Field)
        {
            TObjectField ParentField;
            string result = Field.FieldName;
            ParentField = Field.ParentField;
            if ((ParentField != null))
                do
                {
                    if ((ParentField.DataType != TFieldType.ftArray) && !(ParentField.UnNamed))
                    {
                        object[] FormatArgs = new object[2];
                        FormatArgs[0] = ParentField.FieldName;
                        FormatArgs[1] = result;
                        result = SysUtils.Unit.Format("%s.%s", FormatArgs);
                    }
                    ParentField = ParentField.ParentField;
                } while (!(ParentField == null));
            return result;
        }

        /// <summary>
        /// Reads Field's value as seen under State by switching FState for the duration of the read
        /// and restoring it afterwards. Only data and internal-calc fields are read; other kinds
        /// return Null without touching the state.
        /// </summary>
        [return: Variants.Variant]
        protected internal virtual object GetStateFieldValue(TDataSetState State, TField Field)
        {
            TDataSetState OldState;
            TFieldKind FieldKind = Field.FieldKind;
            if ((FieldKind == TFieldKind.fkData || FieldKind == TFieldKind.fkInternalCalc))
            {
                OldState = FState;
                FState = State;
                try
                {
                    return Field.AsVariant;
                }
                finally
                {
                    FState = OldState;
                };
            }
            else
                return Variants.Unit.Null();
        }

        protected internal virtual bool GetIsIndexField(TField Field)
        {
            return false;
        }

        /// <summary>
        /// Returns a copy of IndexDefs that keeps only indexes whose options share a flag with
        /// IndexTypes (all of them when IndexTypes is empty) and whose field list resolves. Entries
        /// are visited from last to first, so freeing one does not shift those still to visit. Any
        /// other failure empties the copy. An empty result comes back as null rather than as an
        /// empty collection.
        /// </summary>
        protected internal TIndexDefs GetIndexDefs(TIndexDefs IndexDefs, TIndexOptions IndexTypes)
        {
            int I;
            TIndexDefs TempDefs = null;
            try
            {
                IndexDefs.Update();
                if ((IndexDefs.Count == 0))
                {
                    SystemUnit.bfr = null;
                    return null;
                }
                TempDefs = new TIndexDefs(null);
                TempDefs.Assign(IndexDefs);
                I = (TempDefs.Count) - (1);
                if (I >= 0)
                    do
                    {
                        if ((IndexTypes != default(TIndexOptions)) && ((TempDefs[I].Options) & (IndexTypes)) == 0)
                            TempDefs[I].Free();
                        else
                        {
                            try
                            {
                                // A null list only validates the names; an unknown field name
                                // throws, and that index is dropped.
                                GetFieldList(null, TempDefs[I].Fields);
                            }
                            catch (System.Exception E)
                            {
                                SystemUnit.bfr = E is RuntimeWrappedException ? ((RuntimeWrappedException)E).WrappedException : E;
                                TempDefs[I].Free();
                                SystemUnit.bfr = null;
                            }
                        };
                        I--;
                    } while (!(I == -1));
            }
            catch (System.Exception E)
            {
                SystemUnit.bfr = E is RuntimeWrappedException ? ((RuntimeWrappedException)E).WrappedException : E;
                if (TempDefs != null)
                    TempDefs.Clear();
                SystemUnit.bfr = null;
            };
            if (TempDefs != null && TempDefs.Count == 0)
            {
                TempDefs.Free();
                TempDefs = null;
            }
            return TempDefs;
        }

        /// <summary>
        /// Fetches forward until the window is full or no record follows, and returns how many
        /// records were added.
        /// </summary>
        protected internal virtual int GetNextRecords()
        {
            int I = 0;
            while ((FRecordCount < FBufferCount) && GetNextRecord())
                I++;
            return I;
        }

        /// <summary>
        /// Fetches the record after the last slot into the scratch slot. The cursor is first placed
        /// on the last slot; when that slot is the record being inserted and is flagged bfCurrent,
        /// gmCurrent re-reads it instead of moving past it. For a nested set with an empty window,
        /// the parent's cursor is synchronised first unless the parent is inserting.
        /// </summary>
        protected internal virtual bool GetNextRecord()
        {
            bool result;
            TGetMode GetMode = TGetMode.gmNext;
            if ((FRecordCount > 0))
            {
                SetCurrentRecord(FRecordCount - 1);
                if (((State == TDataSetState.dsInsert) && ((FCurrentRecord) == (FActiveRecord))) && (GetBookmarkFlag(ActiveBuffer()) == TBookmarkFlag.bfCurrent))
                    GetMode = TGetMode.gmCurrent;
            }
            else if (DataSetField != null && DataSetField.DataSet.State != TDataSetState.dsInsert)
                DataSetField.DataSet.UpdateCursorPos();
            result = ((GetRecord(GetBuffer(FRecordCount), GetMode, true)) == TGetResult.grOK);
            if (result)
            {
                // On success, the first record activates the window and a window with room grows
                // by one. A full window rotates: slot 0 moves to the scratch position, so [r1, r2,
                // r3, new] becomes [r2, r3, new, r1], and FActiveRecord keeps its index while the
                // records shift under it. A failed fetch marks the cursor position unknown.
                if ((FRecordCount == 0))
                    ActivateBuffers();
                else
                if ((FRecordCount < FBufferCount))
                    FRecordCount++;
                else
                    MoveBuffer(0, FRecordCount);
                FCurrentRecord = FRecordCount - 1;
                result = true;
            }
            else
                CursorPosChanged();
            return result;
        }

        /// <summary>
        /// Unidirectional sets never fetch backward. Otherwise prior records are added in front
        /// until the window is full or none remain, and the count is returned.
        /// </summary>
        protected internal virtual int GetPriorRecords()
        {
            int I = 0;
            if (!(IsUniDirectional))
                while ((FRecordCount < FBufferCount) && GetPriorRecord())
                    I++;
            return I;
        }

        /// <summary>
        /// Fetches the record before slot 0 into the scratch slot and rotates it to the front. With
        /// room, the window grows and FActiveRecord goes up by one so the same record stays active;
        /// with a full window, the last record drops into the scratch slot. For example, [b, c]
        /// with c active and room to spare becomes [a, b, c] with index 2 active.
        /// </summary>
        protected internal virtual bool GetPriorRecord()
        {
            bool result;
            CheckBiDirectional();
            if ((FRecordCount > 0))
                SetCurrentRecord(0);
            result = ((GetRecord(GetBuffer(FRecordCount), TGetMode.gmPrior, true)) == TGetResult.grOK);
            if (result)
            {
                if ((FRecordCount == 0))
                    ActivateBuffers();
                else
                {
                    MoveBuffer(FRecordCount, 0);
                    if ((FRecordCount < FBufferCount))
                    {
                        FRecordCount++;
                        FActiveRecord++;
                    }
                }
                FCurrentRecord = 0;
            }
            else
                CursorPosChanged();
            return result;
        }

        /// <summary>
        /// RecordCount and RecNo report -1 unless a descendant overrides these methods.
        /// </summary>
        protected internal virtual int GetRecordCount()
        {
            return -1;
        }

        protected internal virtual int GetRecNo()
        {
            return -1;
        }

        /// <summary>
        /// Field definitions are read straight from the cursor when it is open or when the
        /// designer's FSaveActive flag is set. Otherwise a temporary info-only open runs
        /// InternalInitFieldDefs, and CloseCursor follows even on failure.
        /// </summary>
        protected internal virtual void InitFieldDefs()
        {
            if (IsCursorOpen() || (FDesigner != null) && (FDesigner.FSaveActive))
                InternalInitFieldDefs();
            else
            {
                try
                {
                    OpenCursor(true);
                }
                finally
                {
                    CloseCursor();
                };
            }
        }

        /// <summary>
        /// Builds field definitions from the existing persistent fields, but only when no
        /// definitions exist. The finally block undoes BeginUpdate and the FInternalUpdateCount
        /// increment in reverse order.
        /// </summary>
        protected internal void InitFieldDefsFromFields()
        {
            if ((FieldDefs.Count == 0))
            {
                FieldDefs.FInternalUpdateCount++;
                FieldDefs.BeginUpdate();
                try
                {
                    InitFieldDefsFromFields(FFields, FieldDefs);
                }
                finally
                {
                    FieldDefs.EndUpdate();
                    FieldDefs.FInternalUpdateCount--;
                };
            }
        }

        /// <summary>
        /// A new record is initialised by the descendant, has its calculated area cleared and is
        /// flagged bfInserted, so BookmarkAvailable is false until it is posted.
        /// </summary>
        protected internal virtual void InitRecord(IntPtr Buffer)
        {
            InternalInitRecord(Buffer);
            ClearCalcFields(Buffer);
            SetBookmarkFlag(Buffer, TBookmarkFlag.bfInserted);
        }

        protected internal virtual void InternalCancel()
        {
        }

        protected internal virtual void InternalEdit()
        {
        }

        protected internal virtual void InternalInsert()
        {
        }

        protected internal virtual void InternalRefresh()
        {
        }

        /// <summary>
        /// Applies an Active value read while loading. At design time an open failure goes to
        /// InternalHandleException instead of escaping, so loading continues; at run time it
        /// propagates.
        /// </summary>
        protected internal virtual void Loaded()
        {
            TComponentHelper.Loaded(this);
            try
            {
                if (FStreamedActive)
                    Active = true;
            }
            catch (System.Exception E)
            {
                SystemUnit.bfr = E is RuntimeWrappedException ? ((RuntimeWrappedException)E).WrappedException : E;
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)
                    InternalHandleException();
                else
                    throw;
                SystemUnit.bfr = null;
            };
        }

        void IComponentService.Loaded()
        {
            Loaded();
        }

        /// <summary>
        /// With InfoQuery, only field definitions are read and no cursor is opened. While the state
        /// is dsOpening, the internal open is left to OpenCursorComplete.
        /// </summary>
        protected internal virtual void OpenCursor(bool InfoQuery = false)
        {
            if (InfoQuery)
                InternalInitFieldDefs();
            else if (State != TDataSetState.dsOpening)
                DoInternalOpen();
        }

        /// <summary>
        /// The finally block decides the outcome. If InternalOpen completed, the set enters browse
        /// mode and AfterOpen fires. Otherwise, including when DoInternalOpen throws, the state
        /// returns to inactive and CloseCursor releases what was allocated before the exception
        /// goes on.
        /// </summary>
        protected internal void OpenCursorComplete()
        {
            try
            {
                if (State == TDataSetState.dsOpening)
                    DoInternalOpen();
            }
            finally
            {
                if (FInternalOpenComplete)
                {
                    SetState(TDataSetState.dsBrowse);
                    DoAfterOpen();
                }
                else
                {
                    SetState(TDataSetState.dsInactive);
                    CloseCursor();
                };
            }
        }

        /// <summary>
        /// While the parent opens, this set's state is held at dsOpening, so GetActive reports it
        /// inactive. It is then set back to dsInactive directly, without a data event, and the
        /// parent's cursor is placed on its active record unless the parent is inserting.
        /// </summary>
        protected internal void OpenParentDataSet(TDataSet ParentDataSet)
        {
            if (!(ParentDataSet.IsCursorOpen()))
            {
                FState = TDataSetState.dsOpening;
                try
                {
                    ParentDataSet.Open();
                }
                finally
                {
                    FState = TDataSetState.dsInactive;
                };
            }
            if (ParentDataSet.State != TDataSetState.dsInsert)
                ParentDataSet.UpdateCursorPos();
        }

        /// <summary>
        /// Reassigns each internal-calc field its own value, so the write path runs again for the
        /// active record. Other field kinds are left alone.
        /// </summary>
        protected internal virtual void RefreshInternalCalcFields(IntPtr Buffer)
        {
            TField F;
            int UpperBound = (FieldCount) - (1);
            int FieldIndex = 0;
            if (UpperBound >= FieldIndex)
            {
                UpperBound++;
                do
                {
                    F = Fields[FieldIndex];
                    if (F.FieldKind == TFieldKind.fkInternalCalc)
                        F.Value = F.Value;
                    FieldIndex++;
                } while (!(FieldIndex == UpperBound));
            };
        }

        /// <summary>
        /// Undoes SetTempState: the saved state comes back and the disable count drops by one.
        /// Neither method fires a data event. Because SetTempState raises the disable count, events
        /// raised in the temporary state are not forwarded.
        /// </summary>
        protected internal void RestoreState(TDataSetState Value)
        {
            FState = Value;
            FDisableCount--;
            FModified = false;
        }

        /// <summary>
        /// Block reading steps one record through MoveBy. The method is virtual, so a descendant
        /// can replace the step.
        /// </summary>
        protected internal virtual void BlockReadNext()
        {
            MoveBy(1);
        }

        /// <summary>
        /// While the component is being read, the value is only stored for Loaded. Opening runs
        /// BeforeOpen and OpenCursor, and the finally block calls OpenCursorComplete unless the
        /// state is dsOpening, so an exception from OpenCursor still leaves the set inactive.
        /// Closing sets the state to inactive before CloseCursor, so controls are told first.
        /// BeforeClose and AfterClose are skipped while the component is being destroyed.
        /// </summary>
        protected internal virtual void SetActive(bool Value)
        {
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csReading) != 0)
                FStreamedActive = Value;
            else
            if ((Active != Value))
                if (Value)
                {
                    DoBeforeOpen();
                    try
                    {
                        OpenCursor();
                    }
                    finally
                    {
                        if ((State != TDataSetState.dsOpening))
                            OpenCursorComplete();
                    };
                }
                else
                {
                    if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) == 0)
                        DoBeforeClose();
                    SetState(TDataSetState.dsInactive);
                    CloseCursor();
                    if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) == 0)
                        DoAfterClose();
                }
        }

        /// <summary>
        /// Copies the string into an unmanaged ANSI block, moves to that bookmark through
        /// GotoBookmark, and frees the block in every case.
        /// </summary>
        protected internal virtual void SetBookmarkStr(string Value)
        {
            IntPtr TempBuf = default(IntPtr);
            try
            {
                TempBuf = Marshal.StringToHGlobalAnsi(Value);
                GotoBookmark(TempBuf);
            }
            finally
            {
                Marshal.FreeHGlobal(TempBuf);
            };
        }

        /// <summary>
        /// A positive size requires an open set and enters dsBlockRead, which stops DataEvent
        /// forwarding. Zero or less returns to browse, but only from dsBlockRead. The size is
        /// stored in either case.
        /// </summary>
        protected internal virtual void SetBlockReadSize(int Value)
        {
            if ((Value > 0))
            {
                CheckActive();
                SetState(TDataSetState.dsBlockRead);
            }
            else
            if ((State == TDataSetState.dsBlockRead))
                SetState(TDataSetState.dsBrowse);
            FBlockReadSize = Value;
        }

        /// <summary>
        /// Resizes FBuffers to Value entries; zero or less leaves FBuffers null. Shrinking keeps
        /// the first Value pointers and frees the rest through FreeRecordBuffer. Growing keeps the
        /// existing pointers and allocates a record buffer for each new entry. For example,
        /// shrinking 5 entries to 3 frees entries 3 and 4, and growing 3 to 6 allocates entries 3,
        /// 4 and 5.
        /// </summary>
        protected internal virtual void SetBufListSize(int Value)
        {
            int I, OldCount;
            IntPtr[] NewBuffers = null;
            OldCount = (FBuffers != null) ? FBuffers.Length : 0;
            if ((OldCount != Value))
            {
                if ((Value <= 0))
                {
                    Value = 0;
                    NewBuffers = null;
                }
                if ((OldCount > Value))
                {
                    if ((Value != 0))
                        NewBuffers = (IntPtr[])SystemUnit.bgb(FBuffers, typeof(IntPtr).TypeHandle, 0, Value);
                    for (I = Value; I < OldCount; I++)
                        FreeRecordBuffer(ref FBuffers[I]);
                }
                else
                {
                    if ((OldCount != 0))
                        NewBuffers = (IntPtr[])SystemUnit.bgb(FBuffers, typeof(IntPtr).TypeHandle, 0, OldCount);
                    IntPtr[] ResizedBuffers = new IntPtr[Value];
                    if (NewBuffers != null)
                    {
                        int Count = NewBuffers.Length;
                        if (Count > Value)
                            Count = Value;
                        if (Count > 0)
                            Array.Copy(NewBuffers, ResizedBuffers, Count);
                    }
                    NewBuffers = ResizedBuffers;
                    I = OldCount;
                    try
                    {
                        while (I < Value)
                        {
                            NewBuffers[I] = AllocRecordBuffer();
                            I++;
                        }
                    }
                    catch (System.Exception E)
                    {
                        SystemUnit.bfr = E is RuntimeWrappedException ? ((RuntimeWrappedException)E).WrappedException : E;
                        while (I > OldCount)
                        {
                            FreeRecordBuffer(ref NewBuffers[I]);
                            I--;
                        }
                        throw;
                    };
                }
                FBuffers = NewBuffers;
            }
        }

        /// <summary>
        /// Reorders only fields that belong to this set's field collection; any other component
        /// passed in is ignored.
        /// </summary>
        protected internal virtual void SetChildOrder(Component Component, int Order)
        {
            TField F = ((TField)(Component));
            if ((FFields.IndexOf(F) >= 0))
                F.Index = Order;
        }

        void IComponentService.SetChildOrder(Component Component, int Order)
        {
            SetChildOrder(Component, Order);
        }

        /// <summary>
        /// Positions the cursor on the record in slot Index, as that slot's bookmark flag selects.
        /// Current and inserted records go to their own position; BOF and EOF placeholders go to
        /// the first or last record. A nested set always resynchronises its parent first, even when
        /// Index is unchanged. A unidirectional set only records the index.
        /// </summary>
        protected internal virtual void SetCurrentRecord(int Index)
        {
            if (((FCurrentRecord != Index) || FDataSetField != null))
            {
                if (DataSetField != null && DataSetField.DataSet.State != TDataSetState.dsInsert)
                    DataSetField.DataSet.UpdateCursorPos();
                if (!(IsUniDirectional))
                {
                    IntPtr Buffer = FBuffers[Index];
                    switch (GetBookmarkFlag(Buffer))
                    {
                        case TBookmarkFlag.bfCurrent:
                        case TBookmarkFlag.bfInserted:
                            InternalSetToRecord(Buffer);
                            break;
                        case TBookmarkFlag.bfBOF:
                            InternalFirst();
                            break;
                        case TBookmarkFlag.bfEOF:
                            InternalLast();
                            break;
                    };
                }
                FCurrentRecord = Index;
            }
        }

        /// <summary>
        /// Before attaching, checks for a circular link and requires this set's class to inherit
        /// from the parent's NestedDataSetClass. A link is circular when it points to this same
        /// set, or to the set whose data source points back here. The set is then closed, detached
        /// from the old field, attached to the new one, and reopened if the new parent is active.
        /// </summary>
        protected internal virtual void SetDataSetField(TDataSetField Value)
        {
            if (!(object.Equals(Value, FDataSetField)))
            {
                if (Value != null)
                    if (object.Equals(Value.DataSet, this) || (Value.DataSet.GetDataSource() != null) && object.Equals(Value.DataSet.GetDataSource().DataSet, this))
                        Unit.DatabaseError(SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SCircularDataLink"), this);
                if ((Value != null) && !(InheritsFrom(SystemUnit.bgf(this) as DataSetClass, Value.DataSet.FNestedDatasetClass)))
                {
                    string ErrorFmt = SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SNestedDataSetClass");
                    object[] ErrorArgs = new object[1];
                    ErrorArgs[0] = ClassName(Value.DataSet.FNestedDatasetClass);
                    Unit.DatabaseErrorFmt(ErrorFmt, ErrorArgs, this);
                };
                if ((Active))
                    Close();
                if ((FDataSetField != null))
                    FDataSetField.AssignNestedDataSet(null);
                FDataSetField = Value;
                if ((Value != null))
                {
                    Value.AssignNestedDataSet(this);
                    if ((Value.DataSet.Active))
                        Open();
                }
            }
        }

        protected internal void SetDefaultFields(bool Value)
        {
            FDefaultFields = Value;
        }

        /// <summary>
        /// Filtering needs a bidirectional set. Filtered checks only when it is turned on; filter
        /// text, filter options and the OnFilterRecord handler check on every assignment, including
        /// null.
        /// </summary>
        protected internal virtual void SetFiltered(bool Value)
        {
            if ((Value == true))
                CheckBiDirectional();
            FFiltered = Value;
        }

        protected internal virtual void SetFilterOptions(TFilterOptions Value)
        {
            CheckBiDirectional();
            FFilterOptions = Value;
        }

        protected internal virtual void SetFilterText(string Value)
        {
            CheckBiDirectional();
            FFilterText = Value;
        }

        protected internal void SetFound(bool Value)
        {
            FFound = Value;
        }

        protected internal void SetModified(bool Value)
        {
            FModified = Value;
        }

        /// <summary>
        /// At design time, a real rename also renames fields and aggregate fields whose names begin
        /// with the old component name. At run time, or when the name is unchanged, fields keep
        /// their names.
        /// </summary>
        protected internal virtual void SetName([TComponentName()] string Value)
        {
            ComponentNameChange Instance = new ComponentNameChange();
            Instance.Value = Value;
            Instance.OldName = GetName();
            TComponentHelper.SetName(this, Instance.Value);
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) && (SystemUnit.bgv(GetName(), Instance.OldName) != 0))
            {
                SetName(ref Instance, this, Fields);
                SetName(ref Instance, this, AggFields);
            }
        }

        void IComponentService.SetName(string Value)
        {
            SetName(Value);
        }

        protected internal void SetObjectView(bool Value)
        {
            CheckInactive();
            FObjectView = Value;
        }

        protected internal virtual void SetOnFilterRecord(TFilterRecordEvent Value)
        {
            CheckBiDirectional();
            FOnFilterRecord = Value;
        }

        protected internal virtual void SetRecNo(int Value)
        {
        }

        /// <summary>
        /// Only a real change resets Modified and sends deUpdateState; setting the same state does
        /// nothing.
        /// </summary>
        protected internal void SetState(TDataSetState Value)
        {
            if (((FState != Value)))
            {
                FState = Value;
                FModified = false;
                DataEvent(TDataEvent.deUpdateState, null);
            }
        }

        /// <summary>
        /// Unlike GetStateFieldValue, only fkData fields are written; internal-calc fields and
        /// other kinds are ignored.
        /// </summary>
        protected internal virtual void SetStateFieldValue(TDataSetState State, TField Field, [Variants.Variant] object Value)
        {
            TDataSetState OldState;
            if (Field.FieldKind == TFieldKind.fkData)
            {
                OldState = FState;
                FState = State;
                try
                {
                    Field.AsVariant = Value;
                }
                finally
                {
                    FState = OldState;
                };
            }
        }

        /// <summary>
        /// Switches the state for an internal operation and returns the previous state, which must
        /// be passed to RestoreState. The raised disable count holds back forwarding until then.
        /// </summary>
        protected internal TDataSetState SetTempState(TDataSetState Value)
        {
            TDataSetState result = FState;
            FState = Value;
            FDisableCount++;
            FModified = false;
            return result;
        }

        protected internal void SetUniDirectional(bool Value)
        {
            FIsUniDirectional = Value;
        }

        /// <summary>
        /// Returns the scratch slot just past the last filled record.
        /// </summary>
        protected internal IntPtr TempBuffer()
        {
            return FBuffers[FRecordCount];
        }

        /// <summary>
        /// Rebuilds the data-link chain and resizes the window to the largest BufferCount of any
        /// link, never less than 1; links asking for 1, 10 and 3 give a window of 10. Sources and
        /// links are walked from last to first and each link is put at the head, so the chain ends
        /// up in forward order. Nothing happens while the cursor is closed.
        /// </summary>
        protected internal void UpdateBufferCount()
        {
            int MaxBufferCount;
            TDataLink DataLink;
            TDataSource DataSource;
            if ((IsCursorOpen()))
            {
                MaxBufferCount = 1;
                FFirstDataLink = null;
                int SourceIndex = (FDataSources.Count) - 1;
                if (SourceIndex >= 0)
                    do
                    {
                        DataSource = (TDataSource)FDataSources[SourceIndex];
                        int LinkIndex = (DataSource.FDataLinks.Count) - 1;
                        if (LinkIndex >= 0)
                            do
                            {
                                DataLink = (TDataLink)(DataSource.FDataLinks[LinkIndex]);
                                DataLink.FNext = FFirstDataLink;
                                FFirstDataLink = DataLink;
                                if ((DataLink.FBufferCount > MaxBufferCount))
                                    MaxBufferCount = DataLink.FBufferCount;
                                LinkIndex--;
                            } while (!(LinkIndex == -1));
                        SourceIndex--;
                    } while (!(SourceIndex == -1));
                SetBufferCount(MaxBufferCount);
            }
        }

        protected internal virtual void UpdateIndexDefs()
        {
        }

        protected internal int ActiveRecord
        {
            get
            {
                return FActiveRecord;
            }
        }

        protected internal int CurrentRecord
        {
            get
            {
                return FCurrentRecord;
            }
        }

        protected internal int BlobFieldCount
        {
            get
            {
                return FBlobFieldCount;
            }
        }

        /// <summary>
        /// Set by a descendant; GetBookmark and GetBookmarkStr allocate this many bytes for each
        /// bookmark.
        /// </summary>
        protected internal int BookmarkSize
        {
            get
            {
                return FBookmarkSize;
            }
            set
            {
                FBookmarkSize = value;
            }
        }

        /// <summary>
        /// Indexer form of GetBuffer, so indexes past the end give IntPtr.Zero.
        /// </summary>
        [IndexerName("Buffers")]
        protected internal IntPtr this[int Index]
        {
            get
            {
                return GetBuffer(Index);
            }
        }

        protected internal int BufferCount
        {
            get
            {
                return FBufferCount;
            }
        }

        /// <summary>
        /// Points at the buffer passed to the most recent CalculateFields call and keeps that value
        /// afterwards.
        /// </summary>
        protected internal IntPtr CalcBuffer
        {
            get
            {
                return FCalcBuffer;
            }
        }

        protected internal int CalcFieldsSize
        {
            get
            {
                return FCalcFieldsSize;
            }
        }

        protected internal TCheckConstraints Constraints
        {
            get
            {
                return FConstraints;
            }
            set
            {
                SetConstraints(value);
            }
        }

        protected internal int FieldNoOfs
        {
            get
            {
                return FFieldNoOfs;
            }
            set
            {
                FFieldNoOfs = value;
            }
        }

        protected internal bool InternalCalcFields
        {
            get
            {
                return FInternalCalcFields;
            }
        }

        protected internal TObjectList NestedDataSets
        {
            get
            {
                return GetNestedDataSets();
            }
        }

        protected internal DataSetClass NestedDataSetClass
        {
            get
            {
                return FNestedDatasetClass;
            }
            set
            {
                FNestedDatasetClass = value;
            }
        }

        protected internal object Reserved
        {
            get
            {
                return FReserved;
            }
            set
            {
                FReserved = value;
            }
        }

        /// <summary>
        /// Base storage hooks, which a descendant overrides to supply buffers, bookmarks and field
        /// storage. Here they allocate nothing and store nothing.
        /// </summary>
        protected internal virtual IntPtr AllocRecordBuffer()
        {
            return IntPtr.Zero;
        }

        protected internal virtual void FreeRecordBuffer(ref IntPtr Buffer)
        {
        }

        protected internal virtual void GetBookmarkData(IntPtr Buffer, ref IntPtr Bookmark)
        {
        }

        /// <summary>
        /// Because the default flag is bfCurrent, SetCurrentRecord uses InternalSetToRecord for
        /// every slot, and BookmarkAvailable holds for any non-empty window in browse mode.
        /// </summary>
        protected internal virtual TBookmarkFlag GetBookmarkFlag(IntPtr Buffer)
        {
            return TBookmarkFlag.bfCurrent;
        }

        protected internal virtual ushort GetRecordSize()
        {
            return 0;
        }

        protected internal virtual void InternalAddRecord(IntPtr Buffer, bool Append)
        {
        }

        protected internal virtual void InternalDelete()
        {
        }

        protected internal virtual void InternalFirst()
        {
        }

        protected internal virtual void InternalGotoBookmark(IntPtr Bookmark)
        {
        }

        /// <summary>
        /// Passes exception handling to the application-wide handler when one is installed.
        /// </summary>
        protected internal virtual void InternalHandleException()
        {
            if ((Classes.Unit.ApplicationHandleException != null))
                Classes.Unit.ApplicationHandleException(this);
        }

        protected internal virtual void InternalInitRecord(IntPtr Buffer)
        {
        }

        protected internal virtual void InternalLast()
        {
        }

        /// <summary>
        /// Base posting only checks required fields; storing the record is left to an override.
        /// </summary>
        protected internal virtual void InternalPost()
        {
            CheckRequiredFields();
        }

        protected internal virtual void InternalSetToRecord(IntPtr Buffer)
        {
        }

        protected internal virtual void SetBookmarkFlag(IntPtr Buffer, TBookmarkFlag Value)
        {
        }

        protected internal virtual void SetBookmarkData(IntPtr Buffer, IntPtr Bookmark)
        {
        }

        protected internal virtual void SetFieldData(TField Field, IntPtr Buffer)
        {
        }

        /// <summary>
        /// Native data goes through directly, as does any field with DataSize 0. Otherwise the
        /// value is converted through DataConvert into an unmanaged block of DataSize bytes, which
        /// is freed even when storing fails.
        /// </summary>
        protected internal virtual void SetFieldData(TField Field, IntPtr Buffer, bool NativeFormat)
        {
            IntPtr TempBuf;
            if ((NativeFormat) || Field.DataSize == 0)
                SetFieldData(Field, Buffer);
            else
            {
                TempBuf = Marshal.AllocHGlobal(Field.DataSize);
                try
                {
                    DataConvert(Field, Buffer, TempBuf, true);
                    SetFieldData(Field, TempBuf);
                }
                finally
                {
                    Marshal.FreeHGlobal(TempBuf);
                };
            }
        }

        /// <summary>
        /// Fields, definitions and the source list are created before ClearBuffers, which leaves
        /// the window empty with the cursor position unknown. NestedDataSetClass starts as this
        /// set's own class.
        /// </summary>
        public TDataSet(System.ComponentModel.Component AOwner)
        {
            TComponentHelper.Create(this, AOwner);
            FIsUniDirectional = false;
            FFieldDefs = new TFieldDefs(this);
            FFieldDefList = new TFieldDefList(this);
            FFields = new TFields(this);
            FFieldList = new TFieldList(this);
            FDataSources = new TObjectList(false);
            FAutoCalcFields = true;
            FConstraints = new TCheckConstraints(this);
            FNestedDatasetClass = (ClassType() as DataSetClass);
            FAggFields = new TFields(this);
            FAggFields.ValidFieldKinds = TFieldKinds.fkAggregate;
            FFieldNoOfs = 1;
            ClearBuffers();
            Unit.ReservedPlaceholder();
        }

        /// <summary>
        /// Teardown order matters. Destroying runs first, then Close and detaching from any
        /// DataSetField while the fields still exist. Every data source is then removed, taking the
        /// last one each time, and only after that are the owned collections freed and the base
        /// disposed. The flag is set last, so later calls do nothing.
        /// </summary>
        public new virtual void Dispose()
        {
            if ((!(Disposed_)))
            {
                Destroying();
                Close();
                SetDataSetField(null);
                if ((FDesigner != null))
                {
                    object Obj = ((object)(FDesigner as object));
                    SysUtils.Unit.FreeAndNil(ref Obj);
                    FDesigner = Obj as TDataSetDesigner;
                };
                if ((FDataSources != null))
                    while ((FDataSources.Count > 0))
                        RemoveDataSource(((TDataSource)FDataSources.Last()));
                if ((FDataSources != null))
                {
                    object Obj = ((object)(FDataSources as object));
                    SysUtils.Unit.FreeAndNil(ref Obj);
                    FDataSources = Obj as TObjectList;
                };
                if ((FFields != null))
                {
                    object Obj = ((object)(FFields as object));
                    SysUtils.Unit.FreeAndNil(ref Obj);
                    FFields = Obj as TFields;
                };
                if ((FAggFields != null))
                {
                    object Obj = ((object)(FAggFields as object));
                    SysUtils.Unit.FreeAndNil(ref Obj);
                    FAggFields = Obj as TFields;
                };
                if ((FFieldList != null))
                {
                    object Obj = ((object)(FFieldList as object));
                    SysUtils.Unit.FreeAndNil(ref Obj);
                    FFieldList = Obj as TFieldList;
                };
                if ((FFieldDefList != null))
                {
                    object Obj = ((object)(FFieldDefList as object));
                    SysUtils.Unit.FreeAndNil(ref Obj);
                    FFieldDefList = Obj as TFieldDefList;
                };
                if ((FFieldDefs != null))
                {
                    object Obj = ((object)(FFieldDefs as object));
                    SysUtils.Unit.FreeAndNil(ref Obj);
                    FFieldDefs = Obj as TFieldDefs;
                };
                if ((FConstraints != null))
                {
                    object Obj = ((object)(FConstraints as object));
                    SysUtils.Unit.FreeAndNil(ref Obj);
                    FConstraints = Obj as TCheckConstraints;
                };
                if ((FNestedDataSets != null))
                {
                    object Obj = ((object)(FNestedDataSets as object));
                    SysUtils.Unit.FreeAndNil(ref Obj);
                    FNestedDataSets = Obj as TObjectList;
                };
                base.Dispose();
                Disposed_ = true;
            }
        }

        /// <summary>
        /// Indexes FBuffers directly, so the set must be open with its buffers allocated.
        /// </summary>
        public IntPtr ActiveBuffer()
        {
            return FBuffers[FActiveRecord];
        }

        /// <summary>
        /// Appending clears the window and builds the new record in slot 0, flagged bfEOF.
        /// GetPriorRecords then reaches the last record through InternalLast, as that flag selects,
        /// and fills backward. With three slots, the window becomes [second to last, last, new]
        /// with the new record active.
        /// </summary>
        public void Append()
        {
            BeginInsertAppend();
            ClearBuffers();
            IntPtr NewRecordBuffer = FBuffers[0];
            InitRecord(NewRecordBuffer);
            SetBookmarkFlag(NewRecordBuffer, TBookmarkFlag.bfEOF);
            FRecordCount = 1;
            FBOF = false;
            GetPriorRecords();
            InternalInsert();
            EndInsertAppend();
        }

        public void AppendRecord(params object[] Values)
        {
            AddRecord(Values, true);
        }

        public virtual bool BookmarkValid(IntPtr Bookmark)
        {
            return false;
        }

        /// <summary>
        /// Only edit and insert are cancelled, and nested sets are cancelled first. BeforeScroll
        /// and AfterScroll fire only when an insert is dropped, since that removes a record from
        /// the window.
        /// </summary>
        public virtual void Cancel()
        {
            bool Scrolled;
            TDataSetState CurrentState = State;
            if (CurrentState == TDataSetState.dsEdit || CurrentState == TDataSetState.dsInsert)
            {
                CancelNested(this);
                DataEvent(TDataEvent.deCheckBrowseMode, null);
                DoBeforeCancel();
                Scrolled = State == TDataSetState.dsInsert;
                if (Scrolled)
                    DoBeforeScroll();
                UpdateCursorPos();
                InternalCancel();
                FreeFieldBuffers();
                SetState(TDataSetState.dsBrowse);
                Resync(default(TResyncMode));
                DoAfterCancel();
                if (Scrolled)
                    DoAfterScroll();
            }
        }

        /// <summary>
        /// Settles pending changes before moving. An edited or inserted record is posted if
        /// modified and cancelled otherwise, and dsSetKey is posted. In browse mode only the active
        /// check and the deCheckBrowseMode event run; that event also settles active nested sets.
        /// </summary>
        public void CheckBrowseMode()
        {
            CheckActive();
            DataEvent(TDataEvent.deCheckBrowseMode, null);
            switch (State)
            {
                case TDataSetState.dsEdit:
                case TDataSetState.dsInsert:
                    {
                        // UpdateRecord comes first, so values still held by controls reach the
                        // fields before Modified is examined.
                        UpdateRecord();
                        if ((Modified))
                            Post();
                        else
                            Cancel();
                        break;
                    };
                case TDataSetState.dsSetKey:
                    {
                        Post();
                        break;
                    };
            };
        }

        /// <summary>
        /// Resets every field of the active record by initialising its buffer again. Calculated
        /// fields are recomputed except in dsSetKey.
        /// </summary>
        public void ClearFields()
        {
            TDataSetState CurrentState = State;
            if (CurrentState != TDataSetState.dsEdit && CurrentState != TDataSetState.dsInsert && CurrentState != TDataSetState.dsSetKey)
                Unit.DatabaseError(SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SNotEditing"), this);
            DataEvent(TDataEvent.deCheckBrowseMode, null);
            FreeFieldBuffers();
            InternalInitRecord(ActiveBuffer());
            if ((State != TDataSetState.dsSetKey))
                GetCalcFields(ActiveBuffer());
            DataEvent(TDataEvent.deRecordChange, null);
        }

        public void Close()
        {
            Active = false;
        }

        public bool ControlsDisabled()
        {
            return (FDisableCount != 0);
        }

        public virtual int CompareBookmarks(IntPtr Bookmark1, IntPtr Bookmark2)
        {
            return 0;
        }

        public virtual TStream CreateBlobStream(TField Field, TBlobStreamMode Mode)
        {
            return null;
        }

        public void CursorPosChanged()
        {
            FCurrentRecord = -1;
        }

        /// <summary>
        /// Deleting while inserting or setting a key just cancels. Otherwise an empty window is an
        /// error. InternalDelete runs through CheckOperation with OnDeleteError, and the window is
        /// rebuilt before AfterDelete and AfterScroll.
        /// </summary>
        public void Delete()
        {
            CheckActive();
            TDataSetState CurrentState = State;
            if (CurrentState == TDataSetState.dsInsert || CurrentState == TDataSetState.dsSetKey)
                Cancel();
            else
            {
                if ((FRecordCount == 0))
                    Unit.DatabaseError(SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetEmpty"), this);
                DataEvent(TDataEvent.deCheckBrowseMode, null);
                DoBeforeDelete();
                DoBeforeScroll();
                CheckOperation(new TDataOperation(InternalDelete), FOnDeleteError);
                FreeFieldBuffers();
                SetState(TDataSetState.dsBrowse);
                Resync(default(TResyncMode));
                DoAfterDelete();
                DoAfterScroll();
            }
        }

        /// <summary>
        /// Calls nest. Only the outermost call records the state and resets the pending event, and
        /// each call must be matched by EnableControls.
        /// </summary>
        public void DisableControls()
        {
            if ((FDisableCount == 0))
            {
                FDisableState = FState;
                FEnableEvent = TDataEvent.deDataSetChange;
            }
            FDisableCount++;
        }

        /// <summary>
        /// Does nothing when already editing or inserting, and starts an insert instead on an empty
        /// window. Calculated fields are refreshed before the state changes, so controls entering
        /// edit mode see current values.
        /// </summary>
        public void Edit()
        {
            TDataSetState CurrentState = State;
            if (CurrentState != TDataSetState.dsEdit && CurrentState != TDataSetState.dsInsert)
                if ((FRecordCount == 0))
                    Insert();
                else
                {
                    CheckBrowseMode();
                    CheckCanModify();
                    DoBeforeEdit();
                    CheckParentState();
                    CheckOperation(new TDataOperation(InternalEdit), FOnEditError);
                    GetCalcFields(ActiveBuffer());
                    SetState(TDataSetState.dsEdit);
                    DataEvent(TDataEvent.deRecordChange, null);
                    DoAfterEdit();
                };
        }

        /// <summary>
        /// The outermost call sends deUpdateState if the state changed while disabled. It then
        /// sends the pending event, deDataSetChange or deLayoutChange, provided the set was active
        /// both when disabled and now. A call made when the count is already zero is ignored.
        /// </summary>
        public void EnableControls()
        {
            if ((FDisableCount != 0))
            {
                FDisableCount--;
                if ((FDisableCount == 0))
                {
                    if ((FDisableState != FState))
                        DataEvent(TDataEvent.deUpdateState, null);
                    if (FDisableState != TDataSetState.dsInactive && FState != TDataSetState.dsInactive)
                        DataEvent(FEnableEvent, 0);
                }
            }
        }

        /// <summary>
        /// Like FindField, but an unknown name is reported through DatabaseErrorFmt.
        /// </summary>
        public TField FieldByName(string FieldName)
        {
            TField Result = FindField(FieldName);
            if ((Result == null))
            {
                string ErrorFmt = SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldNotFound");
                object[] ErrorArgs = new object[1];
                ErrorArgs[0] = FieldName;
                Unit.DatabaseErrorFmt(ErrorFmt, ErrorArgs, this);
            }
            return Result;
        }

        /// <summary>
        /// Searches Fields first, then FieldList for ObjectView sets, then AggFields.
        /// </summary>
        public TField FindField(string FieldName)
        {
            TField Result = FFields.FindField(FieldName);
            if ((Result == null) && (ObjectView))
                Result = FieldList.Find(FieldName);
            if ((Result == null))
                Result = FAggFields.FindField(FieldName);
            return Result;
        }

        /// <summary>
        /// The four Find methods map to FindRecord's Restart and GoForward flags; the base
        /// FindRecord finds nothing.
        /// </summary>
        public bool FindFirst()
        {
            return FindRecord(true, true);
        }

        public bool FindLast()
        {
            return FindRecord(true, false);
        }

        public bool FindNext()
        {
            return FindRecord(false, true);
        }

        public bool FindPrior()
        {
            return FindRecord(false, false);
        }

        /// <summary>
        /// A unidirectional set is closed and reopened unless it is already at BOF, and this method
        /// fetches no further records for it. Otherwise the window is cleared and refilled from the
        /// first record. The finally block sets BOF and notifies controls even if fetching throws.
        /// </summary>
        public void First()
        {
            CheckBrowseMode();
            DoBeforeScroll();
            bool DoAppend = false;
            if ((IsUniDirectional))
            {
                if ((!(Bof)))
                {
                    Active = false;
                    Active = true;
                }
                DoAppend = true;
            }
            else
                ClearBuffers();
            try
            {
                InternalFirst();
                if ((!(DoAppend)))
                {
                    GetNextRecord();
                    GetNextRecords();
                }
            }
            finally
            {
                FBOF = true;
                DataEvent(TDataEvent.deDataSetChange, 0);
                DoAfterScroll();
            };
        }

        /// <summary>
        /// Releases a block returned by GetBookmark.
        /// </summary>
        public virtual void FreeBookmark(ref IntPtr Bookmark)
        {
            Marshal.FreeHGlobal(Bookmark);
        }

        /// <summary>
        /// Passes to Proc only the fields and aggregate fields whose owner is Root.
        /// </summary>
        public virtual void GetChildren(TGetChildProc Proc, Component Root)
        {
            TField F;
            int I;
            int FieldUpperBound = (FFields.Count) - (1);
            I = 0;
            if (FieldUpperBound >= I)
            {
                FieldUpperBound++;
                do
                {
                    F = FFields[I];
                    if (object.Equals(TComponentHelper.get_Owner(F), Root))
                        Proc(F);
                    I++;
                } while (!(I == FieldUpperBound));
            };
            int AggFieldUpperBound = (FAggFields.Count) - (1);
            I = 0;
            if (AggFieldUpperBound >= I)
            {
                AggFieldUpperBound++;
                do
                {
                    F = FAggFields[I];
                    if (object.Equals(TComponentHelper.get_Owner(F), Root))
                        Proc(F);
                    I++;
                } while (!(I == AggFieldUpperBound));
            };
        }

        /// <summary>
        /// Returns a new unmanaged block of BookmarkSize bytes filled by GetBookmarkData, or
        /// IntPtr.Zero when no bookmark is available. The caller owns the block and releases it
        /// with FreeBookmark.
        /// </summary>
        public virtual IntPtr GetBookmark()
        {
            IntPtr result;
            if (BookmarkAvailable())
            {
                result = Marshal.AllocHGlobal(FBookmarkSize);
                GetBookmarkData(ActiveBuffer(), ref result);
            }
            else
                result = IntPtr.Zero;
            return result;
        }

        public virtual bool GetCurrentRecord(IntPtr Buffer)
        {
            return false;
        }

        /// <summary>
        /// Clears List, then collects the detail sets linked through TDetailDataLink from every
        /// attached source. Nested sets, which have a DataSetField, are skipped.
        /// </summary>
        public virtual void GetDetailDataSets(TObjectList List)
        {
            List.Clear();
            int LinkIndex;
            TDataSource DetailDataSource;
            int SourceIndex = (FDataSources.Count) - 1;
            if (SourceIndex >= 0)
                do
                {
                    DetailDataSource = (TDataSource)FDataSources[SourceIndex];
                    LinkIndex = (DetailDataSource.FDataLinks.Count) - 1;
                    if (LinkIndex >= 0)
                        do
                        {
                            if (((DetailDataSource.FDataLinks[LinkIndex]) as TDataLink) is TDetailDataLink && ((DetailDataSource.FDataLinks[LinkIndex]) as TDetailDataLink).DetailDataSet != null && ((DetailDataSource.FDataLinks[LinkIndex]) as TDetailDataLink).DetailDataSet.DataSetField == null)
                                List.Add(((DetailDataSource.FDataLinks[LinkIndex]) as TDetailDataLink).DetailDataSet);
                            LinkIndex--;
                        } while (!(LinkIndex == -1));
                    SourceIndex--;
                } while (!(SourceIndex == -1));
        }

        public virtual void GetDetailLinkFields(TObjectList MasterFields, TObjectList DetailFields)
        {
        }

        /// <summary>
        /// Reads the whole blob into Buffer and returns its size. The buffer grows by a quarter
        /// extra when it is not strictly larger than the blob; for example, a 100-byte blob with a
        /// 40-byte buffer resizes it to 125. An empty blob returns 0 without reading, and the
        /// stream is freed in every case.
        /// </summary>
        public virtual int GetBlobFieldData(int FieldNo, ref byte[] Buffer)
        {
            int result = default(int);
            TStream Stream = CreateBlobStream(((TBlobField)(FieldByNumber(FieldNo))), TBlobStreamMode.bmRead);
            try
            {
                result = (int)Stream.Size;
                if ((result > 0))
                {
                    {
                        byte[] OldBuffer = Buffer;
                        if ((((OldBuffer != null) ? OldBuffer.Length : 0) <= result))
                            Array.Resize(ref Buffer, result + result / 4);
                    };
                    Stream.Read(ref Buffer[0], result);
                }
            }
            finally
            {
                Stream.Free();
            };
            return result;
        }

        public virtual bool GetFieldData(TField Field, IntPtr Buffer)
        {
            return false;
        }

        public virtual bool GetFieldData(int FieldNo, IntPtr Buffer)
        {
            return GetFieldData(FieldByNumber(FieldNo), Buffer);
        }

        /// <summary>
        /// Native requests, and fields with DataSize 0, read straight into Buffer. Otherwise the
        /// native data is read into a temporary block and converted with DataConvert, but only when
        /// a value was present.
        /// </summary>
        public virtual bool GetFieldData(TField Field, IntPtr Buffer, bool NativeFormat)
        {
            bool result;
            IntPtr TempBuf;
            if ((NativeFormat) || Field.DataSize == 0)
                result = GetFieldData(Field, Buffer);
            else
            {
                TempBuf = Marshal.AllocHGlobal(Field.DataSize);
                try
                {
                    result = GetFieldData(Field, TempBuf);
                    if ((result))
                        DataConvert(Field, TempBuf, Buffer, false);
                }
                finally
                {
                    Marshal.FreeHGlobal(TempBuf);
                };
            }
            return result;
        }

        /// <summary>
        /// Splits a semicolon list with ExtractFieldName, starting at position 1, and resolves each
        /// name through FieldByName. A null List only validates the names; GetIndexDefs calls it
        /// that way.
        /// </summary>
        public void GetFieldList(TObjectList List, string FieldNames)
        {
            int Pos;
            TField Field;
            Pos = 1;
            while ((Pos <= (FieldNames != null ? FieldNames.Length : 0)))
            {
                Field = FieldByName(Unit.ExtractFieldName(FieldNames, ref Pos));
                List?.Add(Field);
            }
        }

        /// <summary>
        /// Existing fields win. Without them, the field definitions are refreshed and their
        /// flattened names are used.
        /// </summary>
        public virtual void GetFieldNames(TStrings List)
        {
            if ((FFields.Count > 0))
                List.Assign(FieldList);
            else
            {
                FieldDefs.Update();
                List.Assign(FieldDefList);
            }
        }

        /// <summary>
        /// A zero bookmark is ignored. Otherwise pending edits are settled and the window is
        /// rebuilt with the exact record in the middle; Resync reports an error if that record no
        /// longer exists.
        /// </summary>
        public void GotoBookmark(IntPtr Bookmark)
        {
            if ((Bookmark != IntPtr.Zero))
            {
                CheckBrowseMode();
                DoBeforeScroll();
                InternalGotoBookmark(Bookmark);
                Resync(TResyncMode.rmExact | TResyncMode.rmCenter);
                DoAfterScroll();
            }
        }

        /// <summary>
        /// The current record's bookmark is taken before the buffers move, because afterwards the
        /// active slot holds the new record. The new record is flagged bfBOF in an empty window;
        /// otherwise it gets the saved bookmark of the record it displaced. With a full window the
        /// count stays the same, and the last record's buffer becomes the scratch slot.
        /// </summary>
        public void Insert()
        {
            BeginInsertAppend();
            IntPtr Buffer;
            string SavedBookmark = Bookmark;
            MoveBuffer(FRecordCount, FActiveRecord);
            Buffer = ActiveBuffer();
            InitRecord(Buffer);
            IntPtr TempPtr = default(IntPtr);
            if ((FRecordCount == 0))
                SetBookmarkFlag(Buffer, TBookmarkFlag.bfBOF);
            else
            {
                try
                {
                    TempPtr = Marshal.StringToHGlobalAnsi(SavedBookmark);
                    SetBookmarkData(Buffer, TempPtr);
                }
                finally
                {
                    Marshal.FreeHGlobal(TempPtr);
                };
            }
            if ((FRecordCount < FBufferCount))
                FRecordCount++;
            InternalInsert();
            EndInsertAppend();
        }

        public void InsertRecord(params object[] Values)
        {
            AddRecord(Values, false);
        }

        /// <summary>
        /// True when no record lies under the active index. This covers an empty window and also a
        /// closed set after ClearBuffers, where both counts are 0.
        /// </summary>
        public bool IsEmpty()
        {
            return (FActiveRecord >= FRecordCount);
        }

        /// <summary>
        /// Follows the master chain through each set's DataSource and returns true on reaching this
        /// set, either directly or as the parent of a nested set. A source with no data set ends
        /// the search.
        /// </summary>
        public bool IsLinkedTo(TDataSource DataSource)
        {
            TDataSet ds;
            while (DataSource != null)
            {
                ds = DataSource.DataSet;
                if ((ds == null))
                    break;
                if (object.Equals(ds, this) || ds.DataSetField != null && object.Equals(ds.DataSetField.DataSet, this))
                    return true;
                DataSource = ds.DataSource;
            }
            return false;
        }

        public virtual bool IsSequenced()
        {
            return true;
        }

        /// <summary>
        /// Refills the window backward from the last record. Unidirectional sets are rejected
        /// first. EOF is set and controls are notified even if fetching throws.
        /// </summary>
        public void Last()
        {
            CheckBiDirectional();
            CheckBrowseMode();
            DoBeforeScroll();
            ClearBuffers();
            try
            {
                InternalLast();
                GetPriorRecord();
                GetPriorRecords();
            }
            finally
            {
                FEOF = true;
                DataEvent(TDataEvent.deDataSetChange, 0);
                DoAfterScroll();
            };
        }

        public virtual bool Locate(string KeyFields, [Variants.Variant] object KeyValues, TLocateOptions Options)
        {
            return false;
        }

        [return: Variants.Variant]
        public virtual object Lookup(string KeyFields, [Variants.Variant] object KeyValues, string ResultFields)
        {
            object Result = VariantHelper.op_Implicit(false);
            return Result;
        }

        /// <summary>
        /// Moves the active record by Distance, fetching only when the move would leave the window,
        /// and returns how far it actually moved. For example, MoveBy(5) with two records left
        /// returns 2 and sets EOF. A negative distance returns a negative count.
        /// </summary>
        public int MoveBy(int Distance)
        {
            CheckBrowseMode();
            int Result = 0;
            DoBeforeScroll();
            // BeforeScroll has already fired. When this test fails nothing moves, the result stays
            // 0, and neither a data event nor AfterScroll follows.
            if (((Distance > 0) && !(FEOF)) || ((Distance < 0) && !(FBOF)))
            {
                FBOF = false;
                FEOF = false;
                int B;
                int OldRecordCount = FRecordCount;
                int ScrollOffset = 0;
                try
                {
                    if ((Distance > 0))
                        do
                        {
                            if ((FActiveRecord < FRecordCount - 1))
                                FActiveRecord++;
                            else
                            {
                                // B is 1 when the window is full, because a successful fetch then
                                // rotates every slot by one. With room, the window simply grows
                                // and nothing shifts.
                                if ((FRecordCount < FBufferCount))
                                    B = 0;
                                else
                                    B = 1;
                                if ((GetNextRecord()))
                                {
                                    // ScrollOffset collects the net buffer shift. For example, two
                                    // forward fetches on a full window give -2, which is passed as
                                    // the Info of deDataSetScroll.
                                    ScrollOffset -= B;
                                    if ((FActiveRecord < FRecordCount - 1))
                                        FActiveRecord++;
                                }
                                else
                                {
                                    FEOF = true;
                                    break;
                                };
                            };
                            Distance--;
                            Result++;
                        } while (!(Distance <= 0));
                    if ((Distance < 0))
                        do
                        {
                            if ((FActiveRecord > 0))
                                FActiveRecord--;
                            else
                            {
                                if ((FRecordCount < FBufferCount))
                                    B = 0;
                                else
                                    B = 1;
                                if ((GetPriorRecord()))
                                {
                                    ScrollOffset += B;
                                    if ((FActiveRecord > 0))
                                        FActiveRecord--;
                                }
                                else
                                {
                                    FBOF = true;
                                    break;
                                };
                            };
                            Distance++;
                            Result--;
                        } while (!(Distance >= 0));
                }
                finally
                {
                    // A grown window needs a full refresh; otherwise controls get a scroll event
                    // carrying the net shift.
                    if ((FRecordCount != OldRecordCount))
                        DataEvent(TDataEvent.deDataSetChange, 0);
                    else
                        DataEvent(TDataEvent.deDataSetScroll, ScrollOffset);
                    DoAfterScroll();
                };
            }
            return Result;
        }

        /// <summary>
        /// In block-read mode the step goes through BlockReadNext, which a descendant can replace.
        /// </summary>
        public void Next()
        {
            if ((BlockReadSize > 0))
                BlockReadNext();
            else
                MoveBy(1);
        }

        public void Open()
        {
            Active = true;
        }

        /// <summary>
        /// UpdateRecord reports an error unless the set is editing, inserting or setting a key.
        /// From dsSetKey, Post only collects pending values. Edits and inserts run InternalPost
        /// through CheckOperation with OnPostError before the window is rebuilt.
        /// </summary>
        public virtual void Post()
        {
            UpdateRecord();
            TDataSetState CurrentState = State;
            if (CurrentState == TDataSetState.dsEdit || CurrentState == TDataSetState.dsInsert)
            {
                DataEvent(TDataEvent.deCheckBrowseMode, null);
                DoBeforePost();
                CheckOperation(new TDataOperation(InternalPost), FOnPostError);
                FreeFieldBuffers();
                SetState(TDataSetState.dsBrowse);
                Resync(default(TResyncMode));
                DoAfterPost();
            };
        }

        public void Prior()
        {
            MoveBy(-1);
        }

        /// <summary>
        /// BeforeRefresh fires before pending edits are settled. Resync and AfterRefresh run in the
        /// finally block, so the window is rebuilt even when InternalRefresh throws.
        /// </summary>
        public void Refresh()
        {
            DoBeforeRefresh();
            CheckBrowseMode();
            UpdateCursorPos();
            try
            {
                InternalRefresh();
            }
            finally
            {
                Resync(default(TResyncMode));
                DoAfterRefresh();
            };
        }

        public virtual void Resync(TResyncMode Mode)
        {
            if (!(IsUniDirectional))
            {
                if ((Mode & TResyncMode.rmExact) != 0)
                {
                    CursorPosChanged();
                    if (((GetRecord(FBuffers[FRecordCount], TGetMode.gmCurrent, true))) != TGetResult.grOK)
                        Unit.DatabaseError(SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SRecordNotFound"), this);
                }
                else
                if (((GetRecord(FBuffers[FRecordCount], TGetMode.gmCurrent, false))) != TGetResult.grOK && ((GetRecord(FBuffers[FRecordCount], TGetMode.gmNext, false))) != TGetResult.grOK && ((GetRecord(FBuffers[FRecordCount], TGetMode.gmPrior, false))) != TGetResult.grOK)
                {
                    ClearBuffers();
                    DataEvent(TDataEvent.deDataSetChange, 0);
                    return ;
                }
                int I;
                // rmCenter puts the record in the middle slot, for example (7 - 1) / 2 = 3 in a
                // seven-slot window; otherwise it keeps its current active index.
                if ((Mode & TResyncMode.rmCenter) != 0)
                    I = (FBufferCount - 1) / 2;
                else
                    I = FActiveRecord;
                MoveBuffer(FRecordCount, 0);
                ActivateBuffers();
                try
                {
                    for (; I > 0 && GetPriorRecord(); I--)
                    {
                    }
                    GetNextRecords();
                    GetPriorRecords();
                }
                finally
                {
                    DataEvent(TDataEvent.deDataSetChange, 0);
                };
            }
        }

        /// <summary>
        /// Assigns Values to fields by position. Fields past the end of Values keep their values,
        /// and a null or empty array assigns nothing.
        /// </summary>
        public void SetFields(params object[] Values)
        {
            int I;
            int UpperBound = (((Values != null) ? Values.Length : 0)) - (1);
            I = 0;
            if (((UpperBound) >= (I)))
            {
                UpperBound++;
                do
                {
                    Fields[I].AssignValue(Values[I]);
                    I++;
                } while (((I) != (UpperBound)));
            };
        }

        /// <summary>
        /// Copies Src to Dest and returns the byte count of Dest up to its first null character. An
        /// empty source returns 0 and leaves Dest unchanged.
        /// </summary>
        public virtual int Translate(string Src, ref string Dest, bool ToOem)
        {
            if (((Src != null ? Src.Length : 0)) != 0)
            {
                if (!(object.ReferenceEquals(Src, Dest)))
                    Dest = Src;
                string localValue = Dest;
                char[] chars = new char[] { '\0' };
                byte[] bytes;
                bytes = SystemUnit.BytesOf(localValue.Split(chars)[0]);
                return bytes != null ? bytes.Length : 0;
            }
            else
                return 0;
        }

        /// <summary>
        /// Does nothing on an empty window.
        /// </summary>
        public void UpdateCursorPos()
        {
            if ((FRecordCount > 0))
                SetCurrentRecord(FActiveRecord);
        }

        /// <summary>
        /// Sends deUpdateRecord to attached sources and the designer. Outside edit, insert and key
        /// states it reports an error instead.
        /// </summary>
        public void UpdateRecord()
        {
            TDataSetState CurrentState = State;
            if (CurrentState != TDataSetState.dsEdit && CurrentState != TDataSetState.dsInsert && CurrentState != TDataSetState.dsSetKey)
                Unit.DatabaseError(SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SNotEditing"), this);
            DataEvent(TDataEvent.deUpdateRecord, null);
        }

        public virtual TUpdateStatus UpdateStatus()
        {
            return TUpdateStatus.usUnmodified;
        }

        [Browsable(false)]
        public TFields AggFields
        {
            get
            {
                return FAggFields;
            }
        }

        [Browsable(false)]
        public bool Bof
        {
            get
            {
                return FBOF;
            }
        }

        /// <summary>
        /// The string form has the fixed length described at GetBookmarkStr.
        /// </summary>
        [Browsable(false)]
        public string Bookmark
        {
            get
            {
                return GetBookmarkStr();
            }
            set
            {
                SetBookmarkStr(value);
            }
        }

        [Browsable(false)]
        public bool CanModify
        {
            get
            {
                return GetCanModify();
            }
        }

        [Browsable(false)]
        public TDataSetField DataSetField
        {
            get
            {
                return FDataSetField;
            }
            set
            {
                SetDataSetField(value);
            }
        }

        [Browsable(false)]
        public TDataSource DataSource
        {
            get
            {
                return GetDataSource();
            }
        }

        [Browsable(false)]
        public bool DefaultFields
        {
            get
            {
                return FDefaultFields;
            }
        }

        [Browsable(false)]
        public TDataSetDesigner Designer
        {
            get
            {
                return FDesigner;
            }
        }

        [Browsable(false)]
        public bool Eof
        {
            get
            {
                return FEOF;
            }
        }

        [Browsable(false)]
        public int BlockReadSize
        {
            get
            {
                return FBlockReadSize;
            }
            set
            {
                SetBlockReadSize(value);
            }
        }

        [Browsable(false)]
        public int FieldCount
        {
            get
            {
                return GetFieldCount();
            }
        }

        [Browsable(false)]
        public TFieldDefs FieldDefs
        {
            get
            {
                return FFieldDefs;
            }
            set
            {
                SetFieldDefs(value);
            }
        }

        [Browsable(false)]
        public TFieldDefList FieldDefList
        {
            get
            {
                return FFieldDefList;
            }
        }

        [Browsable(false)]
        public TFields Fields
        {
            get
            {
                return FFields;
            }
        }

        [Browsable(false)]
        public TFieldList FieldList
        {
            get
            {
                return FFieldList;
            }
        }

        [return: Variants.Variant]
        public object get_FieldValues(string FieldName)
        {
            return GetFieldValue(FieldName);
        }

        public void set_FieldValues(string FieldName, [Variants.Variant] object Value)
        {
            SetFieldValue(FieldName, Value);
        }

        [Browsable(false)]
        public bool Found
        {
            get
            {
                return GetFound();
            }
        }

        [Browsable(false)]
        public bool IsUniDirectional
        {
            get
            {
                return FIsUniDirectional;
            }
        }

        [Browsable(false)]
        public bool Modified
        {
            get
            {
                return FModified;
            }
        }

        [Browsable(false)]
        public bool ObjectView
        {
            get
            {
                return FObjectView;
            }
            set
            {
                SetObjectView(value);
            }
        }

        [Browsable(false)]
        public int RecordCount
        {
            get
            {
                return GetRecordCount();
            }
        }

        [Browsable(false)]
        public int RecNo
        {
            get
            {
                return GetRecNo();
            }
            set
            {
                SetRecNo(value);
            }
        }

        [Browsable(false)]
        public ushort RecordSize
        {
            get
            {
                return GetRecordSize();
            }
        }

        [Browsable(false)]
        public bool SparseArrays
        {
            get
            {
                return FSparseArrays;
            }
            set
            {
                SetSparseArrays(value);
            }
        }

        [Browsable(false)]
        public TDataSetState State
        {
            get
            {
                return FState;
            }
        }

        [Browsable(false)]
        public string Filter
        {
            get
            {
                return FFilterText;
            }
            set
            {
                SetFilterText(value);
            }
        }

        [Browsable(false)]
        public bool Filtered
        {
            get
            {
                return FFiltered;
            }
            set
            {
                SetFiltered(value);
            }
        }

        [Browsable(false)]
        public TFilterOptions FilterOptions
        {
            get
            {
                return FFilterOptions;
            }
            set
            {
                SetFilterOptions(value);
            }
        }

        [Browsable(false)]
        public bool Active
        {
            get
            {
                return GetActive();
            }
            set
            {
                SetActive(value);
            }
        }

        [Browsable(false)]
        public bool AutoCalcFields
        {
            get
            {
                return FAutoCalcFields;
            }
            set
            {
                FAutoCalcFields = value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_BeforeOpen()
        {
            return FBeforeOpen;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeOpen(TDataSetNotifyEvent Value)
        {
            FBeforeOpen = Value;
        }

        /// <summary>
        /// The event accessors hold a single handler, not a multicast list. Adding replaces
        /// whatever handler was stored, and removing clears it only when the given delegate equals
        /// the stored one. Every event below follows the same pattern.
        /// </summary>
        [Browsable(false)]
        public event TDataSetNotifyEvent BeforeOpen
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_BeforeOpen(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_BeforeOpen())) == ((TDataSetNotifyEvent)(value)))
                    set_BeforeOpen(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_AfterOpen()
        {
            return FAfterOpen;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterOpen(TDataSetNotifyEvent Value)
        {
            FAfterOpen = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent AfterOpen
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_AfterOpen(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_AfterOpen())) == ((TDataSetNotifyEvent)(value)))
                    set_AfterOpen(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_BeforeClose()
        {
            return FBeforeClose;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeClose(TDataSetNotifyEvent Value)
        {
            FBeforeClose = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent BeforeClose
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_BeforeClose(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_BeforeClose())) == ((TDataSetNotifyEvent)(value)))
                    set_BeforeClose(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_AfterClose()
        {
            return FAfterClose;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterClose(TDataSetNotifyEvent Value)
        {
            FAfterClose = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent AfterClose
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_AfterClose(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_AfterClose())) == ((TDataSetNotifyEvent)(value)))
                    set_AfterClose(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_BeforeInsert()
        {
            return FBeforeInsert;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeInsert(TDataSetNotifyEvent Value)
        {
            FBeforeInsert = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent BeforeInsert
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_BeforeInsert(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_BeforeInsert())) == ((TDataSetNotifyEvent)(value)))
                    set_BeforeInsert(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_AfterInsert()
        {
            return FAfterInsert;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterInsert(TDataSetNotifyEvent Value)
        {
            FAfterInsert = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent AfterInsert
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_AfterInsert(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_AfterInsert())) == ((TDataSetNotifyEvent)(value)))
                    set_AfterInsert(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_BeforeEdit()
        {
            return FBeforeEdit;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeEdit(TDataSetNotifyEvent Value)
        {
            FBeforeEdit = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent BeforeEdit
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_BeforeEdit(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_BeforeEdit())) == ((TDataSetNotifyEvent)(value)))
                    set_BeforeEdit(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_AfterEdit()
        {
            return FAfterEdit;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterEdit(TDataSetNotifyEvent Value)
        {
            FAfterEdit = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent AfterEdit
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_AfterEdit(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_AfterEdit())) == ((TDataSetNotifyEvent)(value)))
                    set_AfterEdit(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_BeforePost()
        {
            return FBeforePost;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforePost(TDataSetNotifyEvent Value)
        {
            FBeforePost = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent BeforePost
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_BeforePost(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_BeforePost())) == ((TDataSetNotifyEvent)(value)))
                    set_BeforePost(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_AfterPost()
        {
            return FAfterPost;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterPost(TDataSetNotifyEvent Value)
        {
            FAfterPost = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent AfterPost
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_AfterPost(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_AfterPost())) == ((TDataSetNotifyEvent)(value)))
                    set_AfterPost(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_BeforeCancel()
        {
            return FBeforeCancel;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeCancel(TDataSetNotifyEvent Value)
        {
            FBeforeCancel = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent BeforeCancel
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_BeforeCancel(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_BeforeCancel())) == ((TDataSetNotifyEvent)(value)))
                    set_BeforeCancel(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_AfterCancel()
        {
            return FAfterCancel;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterCancel(TDataSetNotifyEvent Value)
        {
            FAfterCancel = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent AfterCancel
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_AfterCancel(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_AfterCancel())) == ((TDataSetNotifyEvent)(value)))
                    set_AfterCancel(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_BeforeDelete()
        {
            return FBeforeDelete;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeDelete(TDataSetNotifyEvent Value)
        {
            FBeforeDelete = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent BeforeDelete
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_BeforeDelete(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_BeforeDelete())) == ((TDataSetNotifyEvent)(value)))
                    set_BeforeDelete(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_AfterDelete()
        {
            return FAfterDelete;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterDelete(TDataSetNotifyEvent Value)
        {
            FAfterDelete = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent AfterDelete
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_AfterDelete(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_AfterDelete())) == ((TDataSetNotifyEvent)(value)))
                    set_AfterDelete(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_BeforeScroll()
        {
            return FBeforeScroll;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeScroll(TDataSetNotifyEvent Value)
        {
            FBeforeScroll = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent BeforeScroll
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_BeforeScroll(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_BeforeScroll())) == ((TDataSetNotifyEvent)(value)))
                    set_BeforeScroll(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_AfterScroll()
        {
            return FAfterScroll;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterScroll(TDataSetNotifyEvent Value)
        {
            FAfterScroll = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent AfterScroll
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_AfterScroll(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_AfterScroll())) == ((TDataSetNotifyEvent)(value)))
                    set_AfterScroll(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_BeforeRefresh()
        {
            return FBeforeRefresh;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeRefresh(TDataSetNotifyEvent Value)
        {
            FBeforeRefresh = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent BeforeRefresh
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_BeforeRefresh(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_BeforeRefresh())) == ((TDataSetNotifyEvent)(value)))
                    set_BeforeRefresh(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_AfterRefresh()
        {
            return FAfterRefresh;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterRefresh(TDataSetNotifyEvent Value)
        {
            FAfterRefresh = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent AfterRefresh
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_AfterRefresh(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_AfterRefresh())) == ((TDataSetNotifyEvent)(value)))
                    set_AfterRefresh(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_OnCalcFields()
        {
            return FOnCalcFields;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnCalcFields(TDataSetNotifyEvent Value)
        {
            FOnCalcFields = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent OnCalcFields
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_OnCalcFields(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_OnCalcFields())) == ((TDataSetNotifyEvent)(value)))
                    set_OnCalcFields(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetErrorEvent get_OnDeleteError()
        {
            return FOnDeleteError;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnDeleteError(TDataSetErrorEvent Value)
        {
            FOnDeleteError = Value;
        }

        [Browsable(false)]
        public event TDataSetErrorEvent OnDeleteError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_OnDeleteError(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetErrorEvent)(get_OnDeleteError())) == ((TDataSetErrorEvent)(value)))
                    set_OnDeleteError(((TDataSetErrorEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetErrorEvent get_OnEditError()
        {
            return FOnEditError;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnEditError(TDataSetErrorEvent Value)
        {
            FOnEditError = Value;
        }

        [Browsable(false)]
        public event TDataSetErrorEvent OnEditError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_OnEditError(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetErrorEvent)(get_OnEditError())) == ((TDataSetErrorEvent)(value)))
                    set_OnEditError(((TDataSetErrorEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TFilterRecordEvent get_OnFilterRecord()
        {
            return FOnFilterRecord;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnFilterRecord(TFilterRecordEvent Value)
        {
            SetOnFilterRecord(Value);
        }

        /// <summary>
        /// Adding or removing this handler goes through SetOnFilterRecord, so it fails on a
        /// unidirectional set.
        /// </summary>
        [Browsable(false)]
        public event TFilterRecordEvent OnFilterRecord
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_OnFilterRecord(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TFilterRecordEvent)(get_OnFilterRecord())) == ((TFilterRecordEvent)(value)))
                    set_OnFilterRecord(((TFilterRecordEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetNotifyEvent get_OnNewRecord()
        {
            return FOnNewRecord;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnNewRecord(TDataSetNotifyEvent Value)
        {
            FOnNewRecord = Value;
        }

        [Browsable(false)]
        public event TDataSetNotifyEvent OnNewRecord
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_OnNewRecord(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetNotifyEvent)(get_OnNewRecord())) == ((TDataSetNotifyEvent)(value)))
                    set_OnNewRecord(((TDataSetNotifyEvent)(null)));
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataSetErrorEvent get_OnPostError()
        {
            return FOnPostError;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnPostError(TDataSetErrorEvent Value)
        {
            FOnPostError = Value;
        }

        [Browsable(false)]
        public event TDataSetErrorEvent OnPostError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_OnPostError(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (((TDataSetErrorEvent)(get_OnPostError())) == ((TDataSetErrorEvent)(value)))
                    set_OnPostError(((TDataSetErrorEvent)(null)));
            }
        }

        [return: TComponentName()]
        protected internal string GetName()
        {
            return TComponentHelper.GetName(this);
        }

        /// <summary>
        /// Name and Tag forward to TComponentHelper. Setting Name goes through SetName, so
        /// design-time renames also reach the fields.
        /// </summary>
        public string Name
        {
            get { return GetName(); }
            set { SetName(value); }
        }
        void IComponentService.set_Name(string Value) { SetName(Value); }

        public bool stored_Name()
        {
            return TComponentHelper.stored_Name(this);
        }

        [return: Variants.Variant]
        protected internal object GetTag()
        {
            return TComponentHelper.GetTag(this);
        }

        [Variants.Variant]
        [Browsable(true)]
        public object Tag
        {
            [return: Variants.Variant]
            get
            {
                return GetTag();
            }
            [param: Variants.Variant]
            set
            {
                SetTag(value);
            }
        }

        protected internal void SetTag([Variants.Variant] object Value)
        {
            TComponentHelper.SetTag(this, Value);
        }

        protected internal void ChangeName([TComponentName()] string NewName)
        {
            TComponentHelper.ChangeName(this, NewName);
        }

        /// <summary>
        /// The remaining component, persistence and object members forward to TComponentHelper,
        /// TPersistentHelper and TObjectHelper. The explicit interface members route into the
        /// virtual ones, so an override applies through either path.
        /// </summary>
        protected internal virtual void DefineProperties(TFiler Filer)
        {
            TComponentHelper.DefineProperties(this, Filer);
        }

        void IPersistentComponent.DefineProperties(TFiler Filer)
        {
            DefineProperties(Filer);
        }

        protected internal virtual Component GetChildOwner()
        {
            return TComponentHelper.GetChildOwner(this);
        }

        Component IComponentService.GetChildOwner()
        {
            return GetChildOwner();
        }

        protected internal virtual Component GetChildParent()
        {
            return TComponentHelper.GetChildParent(this);
        }

        Component IComponentService.GetChildParent()
        {
            return GetChildParent();
        }

        protected internal virtual MarshalByRefObject GetOwner()
        {
            return TComponentHelper.GetOwner(this);
        }

        MarshalByRefObject IPersistentComponent.GetOwner()
        {
            return GetOwner();
        }

        protected internal TComponentSite GetSiteObject()
        {
            return TComponentHelper.GetSiteObject(this);
        }

        protected internal void HandleDisposed(object Sender, System.EventArgs Args)
        {
            TComponentHelper.HandleDisposed(this, Sender, Args);
        }

        protected internal virtual void Notification(Component AComponent, TOperation Operation)
        {
            TComponentHelper.Notification(this, AComponent, Operation);
        }

        void IComponentService.Notification(Component AComponent, TOperation Operation)
        {
            Notification(AComponent, Operation);
        }

        protected internal virtual void PaletteCreated()
        {
            TComponentHelper.PaletteCreated(this);
        }

        void IComponentService.PaletteCreated()
        {
            PaletteCreated();
        }

        protected internal virtual void ReadState(TReader Reader)
        {
            TComponentHelper.ReadState(this, Reader);
        }

        void IComponentService.ReadState(TReader Reader)
        {
            ReadState(Reader);
        }

        protected internal void SetAncestor(bool Value)
        {
            TComponentHelper.SetAncestor(this, Value);
        }

        protected internal void SetDesigning(bool Value, bool SetChildren = true)
        {
            TComponentHelper.SetDesigning(this, Value, SetChildren);
        }

        protected internal void SetInline(bool Value)
        {
            TComponentHelper.SetInline(this, Value);
        }

        protected internal void SetDesignInstance(bool Value)
        {
            TComponentHelper.SetDesignInstance(this, Value);
        }

        protected internal virtual void Updating()
        {
            TComponentHelper.Updating(this);
        }

        void IComponentService.Updating()
        {
            Updating();
        }

        protected internal virtual void Updated()
        {
            TComponentHelper.Updated(this);
        }

        void IComponentService.Updated()
        {
            Updated();
        }

        protected internal virtual void ValidateRename(Component AComponent, string CurName, string NewName)
        {
            TComponentHelper.ValidateRename(this, AComponent, CurName, NewName);
        }

        void IComponentService.ValidateRename(Component AComponent, string CurName, string NewName)
        {
            ValidateRename(AComponent, CurName, NewName);
        }

        protected internal virtual void ValidateContainer(Component AComponent)
        {
            TComponentHelper.ValidateContainer(this, AComponent);
        }

        void IComponentService.ValidateContainer(Component AComponent)
        {
            ValidateContainer(AComponent);
        }

        protected internal virtual void ValidateInsert(Component AComponent)
        {
            TComponentHelper.ValidateInsert(this, AComponent);
        }

        void IComponentService.ValidateInsert(Component AComponent)
        {
            ValidateInsert(AComponent);
        }

        protected internal virtual void WriteState(TWriter Writer)
        {
            TComponentHelper.WriteState(this, Writer);
        }

        void IComponentService.WriteState(TWriter Writer)
        {
            WriteState(Writer);
        }

        public void DestroyComponents()
        {
            TComponentHelper.DestroyComponents(this);
        }

        public void Destroying()
        {
            TComponentHelper.Destroying(this);
        }

        public virtual bool ExecuteAction(TBasicAction Action)
        {
            return TComponentHelper.ExecuteAction(this, Action);
        }

        public Component FindComponent(string AName)
        {
            return TComponentHelper.FindComponent(this, AName);
        }

        public void FreeNotification(Component AComponent)
        {
            TComponentHelper.FreeNotification(this, AComponent);
        }

        public void RemoveFreeNotification(Component AComponent)
        {
            TComponentHelper.RemoveFreeNotification(this, AComponent);
        }

        public virtual Component GetParentComponent()
        {
            return TComponentHelper.GetParentComponent(this);
        }

        public virtual string GetNamePath()
        {
            return TComponentHelper.GetNamePath(this);
        }

        public virtual bool HasParent()
        {
            return TComponentHelper.HasParent(this);
        }

        public void InsertComponent(Component AComponent)
        {
            TComponentHelper.InsertComponent(this, AComponent);
        }

        public void RemoveComponent(Component AComponent)
        {
            TComponentHelper.RemoveComponent(this, AComponent);
        }

        public virtual void SetParentComponent(Component Value)
        {
            TComponentHelper.SetParentComponent(this, Value);
        }

        public void SetSubComponent(bool IsSubComponent)
        {
            TComponentHelper.SetSubComponent(this, IsSubComponent);
        }

        public virtual bool UpdateAction(TBasicAction Action)
        {
            return TComponentHelper.UpdateAction(this, Action);
        }

        public bool IsImplementorOf(object I)
        {
            return TComponentHelper.IsImplementorOf(this, I);
        }

        public bool ReferenceInterface(object I, TOperation Operation)
        {
            return TComponentHelper.ReferenceInterface(this, I, Operation);
        }

        public static void ChangeComponentName(Component Instance, string NewName)
        {
            TComponentHelper.ChangeComponentName(Instance, NewName);
        }

        public static void SetComponentParent(Component Instance, Component Parent)
        {
            TComponentHelper.SetComponentParent(Instance, Parent);
        }

        protected internal virtual void AssignTo(MarshalByRefObject Dest)
        {
            TPersistentHelper.AssignTo(this, Dest);
        }

        void IPersistentComponent.AssignTo(MarshalByRefObject Dest)
        {
            AssignTo(Dest);
        }

        public virtual void Assign(MarshalByRefObject Source)
        {
            TPersistentHelper.Assign(this, Source);
        }

        public virtual IDesignerNotify GetRootDesigner()
        {
            return TPersistentHelper.GetRootDesigner(this);
        }

        public void Free()
        {
            TObjectHelper.Free(this);
        }

        public DelphiClass ClassType()
        {
            return TObjectHelper.ClassType(this);
        }

        public static string ClassName(DataSetClass Self)
        {
            return TObjectHelper.ClassName(Self);
        }

        public static bool ClassNameIs(DataSetClass Self, string Name)
        {
            return TObjectHelper.ClassNameIs(Self, Name);
        }

        public static DelphiClass ClassParent(DataSetClass Self)
        {
            return TObjectHelper.ClassParent(Self);
        }

        public static Type ClassInfo(DataSetClass Self)
        {
            return TObjectHelper.ClassInfo(Self);
        }

        public static bool InheritsFrom(DataSetClass Self, DelphiClass AClass)
        {
            return TObjectHelper.InheritsFrom(Self, AClass);
        }

        public static MemberInfo MethodAddress(DataSetClass Self, string AName)
        {
            return TObjectHelper.MethodAddress(Self, AName);
        }

        public static string MethodName(DataSetClass Self, MemberInfo ACode)
        {
            return TObjectHelper.MethodName(Self, ACode);
        }

        public object FieldAddress(string AName)
        {
            return TObjectHelper.FieldAddress(this, AName);
        }

        public void Dispatch(ref object Message)
        {
            TObjectHelper.Dispatch(this, ref Message);
        }

        /// <summary>
        /// Runs Unit's static constructor before the first TDataSet member is used.
        /// </summary>
        static TDataSet()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        /// <summary>
        /// Renames each field that has the same owner as the set and whose name starts with the old
        /// set name, compared case-insensitively. For example, renaming set "Orders" to "Sales"
        /// turns field "OrdersID" into "SalesID". Names no longer than the old name are left alone,
        /// EComponentError from a rename is ignored, and ADT and array fields are walked
        /// recursively.
        /// </summary>
        private static void SetName([In] ref ComponentNameChange Self, [In] TDataSet Owner, TFields Fields)
        {
            TField Field;
            int I;
            int UpperBound = (Fields.Count) - (1);
            I = 0;
            if (UpperBound >= I)
            {
                UpperBound++;
                do
                {
                    Field = Fields[I];
                    if (object.Equals(TComponentHelper.get_Owner(Field), TComponentHelper.get_Owner(Owner)))
                    {
                        string CurName = Field.Name;
                        string LabelName = CurName;
                        string localValue;
                        int OldNameLength;
                        string localValue3;
                        if (((LabelName != null ? LabelName.Length : 0)) > ((Self.OldName != null ? Self.OldName.Length : 0)))
                        {
                            localValue = Self.OldName;
                            OldNameLength = localValue != null ? localValue.Length : 0;
                            if (object.ReferenceEquals(LabelName, null))
                                LabelName = string.Empty;
                            if (OldNameLength > LabelName.Length)
                                LabelName = LabelName.PadRight(OldNameLength);
                            else
                                LabelName = LabelName.Substring(0, OldNameLength);
                            if (SysUtils.Unit.CompareText(Self.OldName, LabelName) == 0)
                            {
                                localValue3 = Self.OldName;
                                Unit.StrDelete(ref CurName, 1, localValue3 != null ? localValue3.Length : 0);
                                Unit.StrInsert(Self.Value, ref CurName, 1);
                                try
                                {
                                    Field.Name = CurName;
                                }
                                catch (EComponentError E)
                                {
                                    SystemUnit.bfr = E;
                                    SystemUnit.bfr = null;
                                };
                            }
                        }
                        TFieldType DataType = Field.DataType;
                        if (DataType == TFieldType.ftADT || DataType == TFieldType.ftArray)
                            SetName(ref Self, Owner, ((TObjectField)(Field)).Fields);
                    };
                    I++;
                } while (!(I == UpperBound));
            }
        }

        /// <summary>
        /// Adds one definition per data field, copying name, type and size. Required sets the
        /// attributes to faRequired and ReadOnly adds faReadonly. BCD and FMTBcd fields of the
        /// matching class also copy Precision, and object fields recurse into the new definition's
        /// ChildDefs.
        /// </summary>
        private static void InitFieldDefsFromFields(TFields Fields, TFieldDefs FieldDefs)
        {
            TField FieldDef;
            TFieldDef NewFieldDef;
            int FieldIndex = 0;
            int UpperBound = (Fields.Count) - (1);
            if (UpperBound >= FieldIndex)
            {
                UpperBound++;
                do
                {
                    FieldDef = Fields[FieldIndex];
                    if (FieldDef.FieldKind == TFieldKind.fkData)
                    {
                        NewFieldDef = FieldDefs.AddFieldDef();
                        NewFieldDef.Name = FieldDef.FieldName;
                        NewFieldDef.DataType = FieldDef.DataType;
                        NewFieldDef.Size = FieldDef.Size;
                        if (FieldDef.Required)
                            NewFieldDef.Attributes = TFieldAttributes.faRequired;
                        if (FieldDef.ReadOnly)
                            NewFieldDef.Attributes = NewFieldDef.Attributes | TFieldAttributes.faReadonly;
                        if (((FieldDef.DataType == TFieldType.ftBCD) && (FieldDef is TBCDField)))
                            NewFieldDef.Precision = ((FieldDef as TBCDField)).Precision;
                        else
                        if (((FieldDef.DataType == TFieldType.ftFMTBcd) && (FieldDef is TFMTBCDField)))
                            NewFieldDef.Precision = ((FieldDef as TFMTBCDField)).Precision;
                        if ((FieldDef is TObjectField))
                            InitFieldDefsFromFields(((FieldDef as TObjectField)).Fields, NewFieldDef.ChildDefs);
                    };
                    FieldIndex++;
                } while (!(FieldIndex == UpperBound));
            }
        }

        /// <summary>
        /// For each name in the key list, the first field whose FieldName matches
        /// case-insensitively gets pfInKey added. Names with no matching field are skipped.
        /// </summary>
        private static void SetKeyFields([In] TDataSet Self)
        {
            int I;
            int Pos;
            string FieldName;
            string KeyFields = Self.PSGetKeyFields();
            Pos = 1;
            while (Pos <= (KeyFields != null ? KeyFields.Length : 0))
            {
                FieldName = Unit.ExtractFieldName(KeyFields, ref Pos);
                for (I = 0; I < Self.FieldCount; I++)
                {
                    if ((SysUtils.Unit.WideCompareText(FieldName, Self.Fields[I].FieldName)) == 0)
                    {
                        Self.Fields[I].ProviderFlags = Self.Fields[I].ProviderFlags | TProviderFlags.pfInKey;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Binding gives each field a field number and storage. Calculated and lookup fields get
        /// FFieldNo -1 and consecutive offsets in the calculated area, each using DataSize + 1
        /// bytes; sizes 4 and 8 give offsets 0 and 5 and a total of 14. Aggregate fields get only
        /// -1. Data fields are matched by full name in FieldDefList. Unbinding sets FFieldNo to 0,
        /// and ADT and array fields recurse in both cases.
        /// </summary>
        private static void BindFields([In] TDataSet Self, [In] ref BindingState Binding, TFields Fields)
        {
            TField Field;
            TFieldDef FieldDef;
            int FieldIndex, I;
            TFieldType DataType;
            int UpperBound = (Fields.Count) - (1);
            I = 0;
            if (UpperBound >= I)
            {
                UpperBound++;
                do
                {
                    Field = Fields[I];
                    if ((Binding.Binding))
                    {
                        if (Field.FieldKind == TFieldKind.fkCalculated || Field.FieldKind == TFieldKind.fkLookup)
                        {
                            DataType = Field.DataType;
                            // Calculated and lookup fields must have a known type below ftBytes or
                            // one of the listed exceptions; any other type is reported as invalid.
                            if (DataType == TFieldType.ftUnknown || (DataType >= TFieldType.ftBytes && DataType != TFieldType.ftWideString && DataType != TFieldType.ftLargeint && DataType != TFieldType.ftVariant && DataType != TFieldType.ftTimeStamp && DataType != TFieldType.ftFMTBcd))
                            {
                                string ErrorFmt = SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidCalcType");
                                object[] ErrorArgs = new object[1];
                                ErrorArgs[0] = Field.DisplayName;
                                Unit.DatabaseErrorFmt(ErrorFmt, ErrorArgs, Self);
                            }
                            Field.FFieldNo = -1;
                            Field.FOffset = Self.FCalcFieldsSize;
                            Self.FCalcFieldsSize += Field.DataSize + 1;
                        }
                        else
                        if (Field.FieldKind == TFieldKind.fkAggregate)
                            Field.FFieldNo = -1;
                        else
                        {
                            FieldDef = null;
                            FieldIndex = ((TStringList)Self.FieldDefList).IndexOf(Field.FullName);
                            if (FieldIndex != -1)
                                FieldDef = Self.FieldDefList[FieldIndex];
                            else
                            {
                                string ErrorFmt = SystemUnit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldNotFound");
                                object[] ErrorArgs = new object[1];
                                ErrorArgs[0] = Field.DisplayName;
                                Unit.DatabaseErrorFmt(ErrorFmt, ErrorArgs, Self);
                            }
                            // Data fields are numbered by their definition's list position plus
                            // FFieldNoOfs, so index 2 becomes 3. Internal-calc fields take the
                            // definition's own FieldNo.
                            if (Field.FieldKind == TFieldKind.fkInternalCalc)
                                Field.FFieldNo = FieldDef.FieldNo;
                            else
                                Field.FFieldNo = FieldIndex + Self.FFieldNoOfs;
                            Self.CheckFieldCompatibility(Fields[I], FieldDef);
                            if ((FieldDef.InternalCalcField))
                                Self.FInternalCalcFields = true;
                            // Blob fields take the definition's size and the next blob index as
                            // their offset.
                            if (((SystemUnit.bgf(Field) as TField.TFieldClass).IsBlob()))
                            {
                                Field.FSize = FieldDef.Size;
                                Field.FOffset = Self.FBlobFieldCount;
                                Self.FBlobFieldCount++;
                            }
                        }
                        Field.Bind(true);
                    }
                    else
                    {
                        Field.Bind(false);
                        Field.FFieldNo = 0;
                    }
                    DataType = Fields[I].DataType;
                    if (DataType == TFieldType.ftADT || DataType == TFieldType.ftArray)
                        BindFields(Self, ref Binding, ((TObjectField)(Fields[I])).Fields);
                    I++;
                } while (!(I == UpperBound));
            }
        }

        /// <summary>
        /// Skipped in dsSetKey. A change to a data field refreshes internal-calc fields when any
        /// exist. Otherwise, when AutoCalcFields is on and calculated storage exists, it
        /// recalculates calculated fields. The field's Change runs in every case.
        /// </summary>
        private static void CalcFieldChange([In] ref DataEventArgs _EventBuffer, [In] TDataSet Self)
        {
            TField Field;
            if (Self.State != TDataSetState.dsSetKey)
            {
                Field = ((TField)(_EventBuffer.Info));
                if ((Self.FInternalCalcFields) && (Field.FieldKind == TFieldKind.fkData))
                    Self.RefreshInternalCalcFields(Self.ActiveBuffer());
                else
                if ((Self.FCalcFieldsSize != 0) && (Self.FAutoCalcFields) && (Field.FieldKind == TFieldKind.fkData))
                    Self.CalculateFields(Self.ActiveBuffer());
                Field.Change();
            };
        }

        /// <summary>
        /// Nested sets get deParentScroll after the cursor is placed on the active record, unless
        /// inserting. In dsBlockRead, where normal forwarding is held back, the sources are still
        /// called through NotifyLinkTypes.
        /// </summary>
        private static void DataScroll([In] ref DataEventArgs _EventBuffer, [In] TDataSet Self)
        {
            TDataSet DataSet;
            int I;
            if ((Self.FNestedDataSets != null))
            {
                if ((Self.State != TDataSetState.dsInsert))
                    Self.UpdateCursorPos();
                int UpperBound = (Self.FNestedDataSets.Count) - (1);
                I = 0;
                if (UpperBound >= I)
                {
                    UpperBound++;
                    do
                    {
                        DataSet = ((Self.FNestedDataSets[I]) as TDataSet);
                        if ((DataSet.Active))
                            DataSet.DataEvent(TDataEvent.deParentScroll, null);
                        I++;
                    } while (!(I == UpperBound));
                };
            }
            if (Self.State == TDataSetState.dsBlockRead)
            {
                int UpperBound = (Self.FDataSources.Count) - (1);
                I = 0;
                if (UpperBound >= I)
                {
                    UpperBound++;
                    do
                    {
                        (Self.FDataSources[I] as TDataSource).NotifyLinkTypes(_EventBuffer.Event, _EventBuffer.Info, false);
                        I++;
                    } while (!(I == UpperBound));
                };
            };
        }

        /// <summary>
        /// Settles pending edits in every active nested set before the parent continues.
        /// </summary>
        private static void CheckBrowseMode([In] TDataSet Self)
        {
            TDataSet DataSet;
            int I;
            if ((Self.FNestedDataSets != null))
            {
                int UpperBound = (Self.FNestedDataSets.Count) - (1);
                I = 0;
                if (UpperBound >= I)
                {
                    UpperBound++;
                    do
                    {
                        DataSet = ((Self.FNestedDataSets[I]) as TDataSet);
                        if ((DataSet.Active))
                            DataSet.CheckBrowseMode();
                        I++;
                    } while (!(I == UpperBound));
                };
            }
        }

        /// <summary>
        /// Shifts FFirstRecord of every active link by Delta, and a Delta of zero does nothing. For
        /// example, a Delta of -5 moves a link starting at 5 to 0.
        /// </summary>
        private static void UpdateDataLinkFirstRecordRange([In] TDataSet Self, int Delta)
        {
            TDataLink DataLink;
            if (((Delta) != (0)))
            {
                DataLink = Self.FFirstDataLink;
                if (DataLink != null)
                    do
                    {
                        if ((DataLink.Active))
                            DataLink.FFirstRecord += Delta;
                        DataLink = DataLink.FNext;
                    } while (!(DataLink == null));
            }
        }

        /// <summary>
        /// Cancels each active nested set before its parent continues.
        /// </summary>
        private static void CancelNested([In] TDataSet Self)
        {
            TDataSet DataSet;
            int I;
            if ((Self.FNestedDataSets != null))
            {
                int UpperBound = (Self.FNestedDataSets.Count) - (1);
                I = 0;
                if (UpperBound >= I)
                {
                    UpperBound++;
                    do
                    {
                        DataSet = ((Self.FNestedDataSets[I]) as TDataSet);
                        if ((DataSet.Active))
                            DataSet.Cancel();
                        I++;
                    } while (!(I == UpperBound));
                };
            }
        }

        /// <summary>
        /// Class object for TDataSet. Its static constructor creates SharedInstance and also runs
        /// TDataSet's static constructor.
        /// </summary>
        [ComVisible(false), CLSCompliant(false)]
        public class DataSetClass : DelphiClass
        {
            public static TDataSet.DataSetClass SharedInstance;

            public DataSetClass()
            {
                FInstanceTypeHandle = typeof(TDataSet).TypeHandle;
            }

            static DataSetClass()
            {
                TDataSet.DataSetClass.SharedInstance = new TDataSet.DataSetClass();
                RuntimeHelpers.RunClassConstructor(typeof(TDataSet).TypeHandle);
            }

            public virtual object CreateInstance(Component AOwner)
            {
                return Activator.CreateInstance(typeof(TDataSet), AOwner);
            }

            protected internal virtual void UpdateRegistry(bool Register, string ClassID, string ProgID)
            {
                TComponentHelper.UpdateRegistry(this, Register, ClassID, ProgID);
            }
        }
    }
}
