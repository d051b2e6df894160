    /*
     * Holds one aggregate in a client dataset's aggregate collection. It compiles the aggregate's
     * expression into an aggregate on the dataset's cursor and reads the current value back.
     * Changing Expression or GroupingLevel sets FOutOfDate. Activate then drops any existing
     * cursor aggregate, parses the expression with TExprParser, passes the parsed bytes to
     * AddAggregate through unmanaged memory, and reads the result's type and size from
     * GetAggregateDesc. Value reads the result into a buffer of FBufferSize bytes, so Activate
     * must run before Value is called. Dispose drops the cursor aggregate and clears any aggregate
     * field that still points at this item.
     */
    using Elrevia.Vcl.Classes;
    using Elrevia.Vcl.Controls;
    using Elrevia.Vcl.Db;
    using Elrevia.Vcl.DBClient;
    using Elrevia.Vcl.DBCommon;
    using Elrevia.Vcl.DBCommonTypes;
    using Elrevia.Vcl.DBTables;
    using Elrevia.Vcl.DSIntf;
    using Elrevia.Vcl.Forms;
    using Elrevia.Vcl.Graphics;
    using Elrevia.Vcl.Grids;
    using Elrevia.Vcl.Menus;
    using Elrevia.Vcl.SimpleDS;
    using Elrevia.Vcl.StdCtrls;
    using Elrevia.Vcl.SysUtils;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    namespace Elrevia.Vcl.DBClient
    {
        public partial class TAggregate : Elrevia.Vcl.Classes.TCollectionItem
        {
            /// <summary>
            /// Source text of the aggregate. An empty text still gets a cursor aggregate in
            /// Activate, registered with zero length and no expression data.
            /// </summary>
            internal string FExpression;
            
            /// <summary>
            /// Filled by GetAggregateDesc in Activate. Its length gives FBufferSize and FDataSize,
            /// and its type code gives FDataType.
            /// </summary>
            internal Elrevia.Vcl.DSIntf.DSFLDDesc FFldDesc;
            
            /// <summary>
            /// Stays null until the first nonzero handle is set. GetAggHandle reports 0 while it is
            /// null, so a handle of 0 means no cursor aggregate exists.
            /// </summary>
            internal TAggCursor FAggHandle;
            
            internal string FAggregateName;
            
            internal int FGroupingLevel;
            
            internal TCustomClientDataSet FDataSet;
            
            internal string FIndexName;
            
            /// <summary>
            /// Number of bytes Value allocates to receive the aggregate result. It stays 0 until
            /// Activate has read the descriptor for a non-empty expression.
            /// </summary>
            internal int FBufferSize;
            
            internal Elrevia.Vcl.Db.TFieldType FDataType;
            
            internal int FDataSize;
            
            /// <summary>
            /// Created on first activation and passed to the parser, which runs with poFieldDepend.
            /// It is freed and set to null in Dispose.
            /// </summary>
            internal Elrevia.Vcl.Classes.TBits FDependentFields;
            
            internal int FRecBufOfs;
            
            /// <summary>
            /// Value returns Null unless both this flag and FActive are set.
            /// </summary>
            internal bool FInUse;
            
            internal bool FActive;
            
            internal bool FVisible;
            
            /// <summary>
            /// Set by SetExpression and SetGroupingLevel. Activate uses it to drop the existing
            /// cursor aggregate before building a new one, then clears it.
            /// </summary>
            internal bool FOutOfDate;
            
            internal TAggUpdateEvent FOnUpdate;
            
            /// <summary>
            /// Reads the raw handle from the holder, or returns 0 when no holder has been created
            /// yet.
            /// </summary>
            [return: Elrevia.Vcl.DSIntf.hDSAggregate()]
            internal int GetAggHandle()
            {
                if (FAggHandle != null)
                {
                    return FAggHandle.FHAggregate;
                }
                else
                {
                    return 0;
                }
            }
            
            /// <summary>
            /// Stores the new flag first, then asks the dataset to reset this aggregate, but only
            /// when a dataset and its cursor exist. If the value is unchanged, no reset happens. If
            /// the reset throws, the flag falls back to false and the exception propagates to the
            /// caller.
            /// </summary>
            internal void SetActive(bool Value)
            {
                if (Value != FActive)
                {
                    FActive = Value;
                    if (FDataSet != null)
                    {
                        if (FDataSet.DSCursor != null)
                        {
                            try
                            {
                                FDataSet.ResetAgg(this, true);
                            }
                            catch (System.Exception Ex)
                            {
                                // Objects thrown that do not derive from Exception arrive wrapped
                                // in RuntimeWrappedException. The inner object, not the wrapper,
                                // is stored in bfr.
                                object E = Ex is RuntimeWrappedException
                                    ? ((RuntimeWrappedException) Ex).WrappedException
                                    : Ex;
                                Elrevia.Delphi.System.Unit.bfr = E;
                                // Reverting keeps Active from reporting true for an aggregate
                                // whose reset failed.
                                FActive = false;
                                throw;
                            }
                        }
                    }
                }
            }
            
            /// <summary>
            /// A zero value does not create a holder, so clearing a handle that was never set
            /// allocates nothing. Once a holder exists it is kept, and later values, including 0,
            /// are written into it. The new holder copies the dataset's cursor, so FDataSet must be
            /// set when the first nonzero handle arrives.
            /// </summary>
            internal void SetAggHandle(
                [Elrevia.Vcl.DSIntf.hDSAggregate()]
                int Value)
            {
                if (FAggHandle == null)
                {
                    if (Value == 0)
                    {
                        return;
                    }
                    FAggHandle = new TAggCursor();
                    FAggHandle.FDSCursor = FDataSet.FDSCursor;
                }
                FAggHandle.FHAggregate = Value;
            }
            
            /// <summary>
            /// When attached to a dataset that is not loading, changing the text of an active
            /// aggregate raises the SAggActive database error before anything is stored. During
            /// loading the same change is accepted.
            /// </summary>
            internal void SetExpression([In] string Text)
            {
                if (FDataSet != null)
                {
                    if (Elrevia.Delphi.System.Unit.bgv(FExpression, Text) != 0)
                    {
                        if (Active)
                            if ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(FDataSet) & Elrevia.Vcl.Classes.TComponentState.csLoading) == 
                                0)
                                Elrevia.Vcl.Db.Unit.DatabaseError(
                                    Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SAggActive"), FDataSet);
                    }
                }
                // A nonzero bgv result between the new and old text sets FOutOfDate, so the next
                // Activate rebuilds the cursor aggregate. The text is stored in either case.
                if (Elrevia.Delphi.System.Unit.bgv(Text, FExpression) != 0)
                {
                    FOutOfDate = true;
                }
                FExpression = Text;
            }
            
            /// <summary>
            /// Uses the same guard as SetExpression. For example, moving an active, attached,
            /// non-loading aggregate from level 0 to 1 raises SAggActive. When the aggregate is
            /// inactive, the same change sets FOutOfDate and stores 1.
            /// </summary>
            internal void SetGroupingLevel(int GroupingLevel)
            {
                if (FDataSet != null)
                {
                    if (GroupingLevel != FGroupingLevel)
                    {
                        if (Active)
                            if ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(FDataSet) & Elrevia.Vcl.Classes.TComponentState.csLoading) == 
                                0)
                                Elrevia.Vcl.Db.Unit.DatabaseError(
                                    Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SAggActive"), FDataSet);
                    }
                }
                if (GroupingLevel != FGroupingLevel)
                {
                    FOutOfDate = true;
                }
                FGroupingLevel = GroupingLevel;
            }
            
            /// <summary>
            /// Uses the same active guard as the other setters, then stores the name. FOutOfDate is
            /// left unchanged here.
            /// </summary>
            internal void SetIndexName(string Value)
            {
                if (FDataSet != null)
                {
                    if (Elrevia.Delphi.System.Unit.bgv(FIndexName, Value) != 0)
                    {
                        if (Active)
                            if ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(FDataSet) & Elrevia.Vcl.Classes.TComponentState.csLoading) == 
                                0)
                                Elrevia.Vcl.Db.Unit.DatabaseError(
                                    Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SAggActive"), FDataSet);
                    }
                }
                FIndexName = Value;
            }
            
            /// <summary>
            /// If the item is out of date, drops the current cursor aggregate first. When no handle
            /// remains, it registers a new aggregate at GroupingLevel. A non-empty expression is
            /// parsed and its descriptor is read back, while an empty expression is registered with
            /// no data. If a handle is still present and the item is not out of date, the call does
            /// nothing.
            /// </summary>
            protected internal void Activate()
            {
                if (FOutOfDate)
                {
                    // Dropping happens only when a handle exists. A failed drop is raised through
                    // Check, which leaves FOutOfDate still set.
                    if (AggHandle != 0)
                    {
                        FDataSet.Check(FDataSet.DSCursor.DropAggregate(AggHandle));
                        AggHandle = 0;
                    }
                }
                // Cleared even when there was nothing to drop, so a later call will not drop a
                // freshly built aggregate.
                FOutOfDate = false;
                if (AggHandle == 0)
                {
                    if (FDependentFields == null)
                    {
                        FDependentFields = new Elrevia.Vcl.Classes.TBits();
                    }
                    if (Elrevia.Delphi.System.Unit.bgv(FExpression, System.String.Empty) != 0)
                    {
                        // The parser gets the dataset for field lookup and the shared dependency
                        // bits, which it fills with the fields the expression references.
                        TExprParser Parser = 
                            new TExprParser(FDataSet, FExpression, default(Elrevia.Vcl.Db.TFilterOptions),
                                Elrevia.Vcl.DBCommon.TParserOptions.poExtSyntax 
                                | Elrevia.Vcl.DBCommon.TParserOptions.poAggregate 
                                | Elrevia.Vcl.DBCommon.TParserOptions.poFieldDepend, System.String.Empty, FDependentFields, 
                                Elrevia.Vcl.DSIntf.Unit.FieldTypeMap);
                        try
                        {
                            // The parsed bytes are copied into unmanaged memory for AddAggregate.
                            // The memory is freed in the finally block whether or not the call
                            // succeeds.
                            nint ExpressionData = Marshal.AllocHGlobal(Parser.DataSize);
                            try
                            {
                                Marshal.Copy(Parser.FilterData, 0, ExpressionData, Parser.DataSize);
                                int HAgg = default;
                                FDataSet.Check(FDataSet.DSCursor.AddAggregate((uint) GroupingLevel, (uint) 
                                    Parser.DataSize, ExpressionData, ref HAgg));
                                // Goes through the AggHandle setter, which creates the holder on
                                // the first nonzero handle.
                                AggHandle = HAgg;
                            }
                            finally
                            {
                                Marshal.FreeHGlobal(ExpressionData);
                            }
                            // Reads the type and length of the aggregate's result, which Value
                            // needs in order to size and decode its buffer.
                            FDataSet.Check(FDataSet.DSCursor.GetAggregateDesc(AggHandle, ref FFldDesc));
                            FBufferSize = FFldDesc.iFldLen;
                            // Type codes below 26 index DataTypeMap directly. Code 4103 maps to
                            // ftWideString, and every other code maps to ftUnknown.
                            if (FFldDesc.iFldType < 26)
                            {
                                FDataType = Elrevia.Vcl.DSIntf.Unit.DataTypeMap[FFldDesc.iFldType];
                            }
                            else
                            {
                                if (FFldDesc.iFldType == 
                                    4103)
                                {
                                    FDataType = Elrevia.Vcl.Db.TFieldType.ftWideString;
                                }
                                else
                                {
                                    FDataType = Elrevia.Vcl.Db.TFieldType.ftUnknown;
                                }
                            }
                            FDataSize = FFldDesc.iFldLen;
                        }
                        finally
                        {
                            // Runs even when a Check above raises, so the parser is freed on every
                            // path.
                            Parser.Free();
                        }
                    }
                    else
                    {
                        // An empty expression registers an aggregate with length 0 and a null
                        // pointer. FBufferSize, FDataSize and FDataType are left unchanged on this
                        // path.
                        int HAgg1 = default;
                        FDataSet.Check(FDataSet.DSCursor.AddAggregate((uint) GroupingLevel, 0, 
                            System.IntPtr.Zero, ref HAgg1));
                        AggHandle = HAgg1;
                    }
                }
            }
            
            protected internal Elrevia.Vcl.Classes.TBits DependentFields
            {
                get
                {
                    return FDependentFields;
                }
            }
            
            protected internal int RecBufOfs
            {
                get
                {
                    return FRecBufOfs;
                }
                set
                {
                    FRecBufOfs = value;
                }
            }
            
            /// <summary>
            /// Falls back in order: the name, then the expression, then the base name. For example,
            /// with an empty name and an expression of "SUM(Qty)", the result is "SUM(Qty)".
            /// </summary>
            protected internal override string GetDisplayName()
            {
                string Result = FAggregateName;
                if (Elrevia.Delphi.System.Unit.bgv(Result, System.String.Empty) == 0)
                {
                    Result = Expression;
                }
                if (Elrevia.Delphi.System.Unit.bgv(Result, System.String.Empty) == 0)
                {
                    Result = base.GetDisplayName();
                }
                return Result;
            }
            
            /// <summary>
            /// Binds the item to the dataset whose cursor will host its aggregate. The collection
            /// is passed to the base class.
            /// </summary>
            public TAggregate(TAggregates Aggregates, TCustomClientDataSet ADataSet) : 
                    base(Aggregates)
            {
                FDataSet = ADataSet;
            }
            
            /// <summary>
            /// The Disposed_ flag makes repeated calls harmless. The cursor aggregate is dropped
            /// only while a dataset and a handle exist.
            /// </summary>
            public override void Dispose()
            {
                if (!Disposed_)
                {
                    if (FDataSet != null)
                    {
                        if (AggHandle != 0)
                        {
                            FDataSet.DSCursor.DropAggregate(AggHandle);
                            AggHandle = 0;
                        }
                        if (FDataSet.AggFields != null)
                        {
                            // Clears Handle on every aggregate field that points at this item, so
                            // no field keeps a reference to a disposed item.
                            for (int I = 0; I <= (FDataSet.AggFields.Count - 1); I++)
                            {
                                Elrevia.Vcl.Db.TAggregateField AggField = 
                                    FDataSet.AggFields[I] as Elrevia.Vcl.Db.TAggregateField;
                                if (object.Equals(AggField.Handle, this))
                                {
                                    AggField.Handle = null;
                                }
                            }
                        }
                    }
                    if (FDependentFields != null)
                    {
                        // FreeAndNil works through an object reference. The result is cast back,
                        // which leaves FDependentFields null.
                        object BitsObj = FDependentFields;
                        Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref BitsObj);
                        FDependentFields = BitsObj as TBits;
                    }
                    base.Dispose();
                    Disposed_ = true;
                }
            }
            
            /// <summary>
            /// Copies from a TAggregate or a TAggregateField through the property setters, so the
            /// active guard and out-of-date marking still apply. Active is assigned last, so any
            /// reset runs after expression, index and level are in place. If this item is already
            /// active and attached, changing Expression raises before Active is reached.
            /// </summary>
            public override void Assign(MarshalByRefObject Source)
            {
                if (Source is TAggregate)
                {
                    DisplayName = (Source as TAggregate).DisplayName;
                    Visible = (Source as TAggregate).Visible;
                    Expression = (Source as TAggregate).Expression;
                    IndexName = (Source as TAggregate).IndexName;
                    GroupingLevel = (Source as TAggregate).GroupingLevel;
                    Active = (Source as TAggregate).Active;
                }
                else
                {
                    if (Source is Elrevia.Vcl.Db.TAggregateField)
                    {
                        DisplayName = (Source as Elrevia.Vcl.Db.TAggregateField).DisplayName;
                        Visible = (Source as Elrevia.Vcl.Db.TAggregateField).Visible;
                        Expression = (Source as Elrevia.Vcl.Db.TAggregateField).Expression;
                        IndexName = (Source as Elrevia.Vcl.Db.TAggregateField).IndexName;
                        GroupingLevel = (Source as Elrevia.Vcl.Db.TAggregateField).GroupingLevel;
                        Active = (Source as Elrevia.Vcl.Db.TAggregateField).Active;
                    }
                    else
                    {
                        base.Assign(Source);
                    }
                }
            }
            
            /// <summary>
            /// Returns Null unless the item is in use, active and attached to a dataset.
            /// UpdateCursorPos runs first so the value reflects the dataset's current record. A
            /// blank result also yields Null. Otherwise AggValueAsVariant decodes the buffer, using
            /// the type fixed by Activate.
            /// </summary>
            [return: Elrevia.Vcl.Variants.Variant()]
            public object Value()
            {
                object Result = Elrevia.Vcl.Variants.Unit.Null();
                Elrevia.Delphi.System.LongBool Blank = default;
                if (InUse)
                {
                    if (Active)
                    {
                        if (FDataSet != null)
                        {
                            FDataSet.UpdateCursorPos();
                            nint P = Marshal.AllocHGlobal(FBufferSize);
                            try
                            {
                                FDataSet.DSCursor.GetAggregateValue(AggHandle, P, ref Blank);
                                if ((int) Blank != 0)
                                {
                                    Result = Elrevia.Vcl.Variants.Unit.Null();
                                }
                                else
                                {
                                    Result = Elrevia.Vcl.DBClient.Unit.AggValueAsVariant(this, P);
                                }
                            }
                            finally
                            {
                                Marshal.FreeHGlobal(P);
                            }
                        }
                    }
                }
                return Result;
            }
            
            /// <summary>
            /// Wraps GetAggHandle and SetAggHandle, so setting a value can create the holder.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            public int AggHandle
            {
                [return: Elrevia.Vcl.DSIntf.hDSAggregate()]
                get
                {
                    return GetAggHandle();
                }
                [param: Elrevia.Vcl.DSIntf.hDSAggregate()]
                set
                {
                    SetAggHandle(value);
                }
            }
            
            [System.ComponentModel.Browsable(false)]
            public bool InUse
            {
                get
                {
                    return FInUse;
                }
                set
                {
                    FInUse = value;
                }
            }
            
            [System.ComponentModel.Browsable(false)]
            public Elrevia.Vcl.DBClient.TCustomClientDataSet DataSet
            {
                get
                {
                    return FDataSet;
                }
            }
            
            [System.ComponentModel.Browsable(false)]
            public int DataSize
            {
                get
                {
                    return FDataSize;
                }
            }
            
            [System.ComponentModel.Browsable(false)]
            public Elrevia.Vcl.Db.TFieldType DataType
            {
                get
                {
                    return FDataType;
                }
            }
            
            /// <summary>
            /// Setting this property goes through SetActive, which resets the aggregate on the
            /// dataset's cursor when one exists.
            /// </summary>
            [System.ComponentModel.DefaultValue((short) 0)]
            [System.ComponentModel.Browsable(true)]
            public bool Active
            {
                get
                {
                    return FActive;
                }
                set
                {
                    SetActive(value);
                }
            }
            
            [System.ComponentModel.Browsable(true)]
            public string AggregateName
            {
                get
                {
                    return FAggregateName;
                }
                set
                {
                    FAggregateName = value;
                }
            }
            
            /// <summary>
            /// Setting this property goes through SetExpression, which can raise SAggActive and
            /// marks the item out of date.
            /// </summary>
            [System.ComponentModel.Browsable(true)]
            public string Expression
            {
                get
                {
                    return FExpression;
                }
                [param: In]
                set
                {
                    SetExpression(value);
                }
            }
            
            /// <summary>
            /// Setting this property goes through SetGroupingLevel, which applies the same guard
            /// and marking as Expression.
            /// </summary>
            [System.ComponentModel.DefaultValue(0)]
            [System.ComponentModel.Browsable(true)]
            public int GroupingLevel
            {
                get
                {
                    return FGroupingLevel;
                }
                set
                {
                    SetGroupingLevel(value);
                }
            }
            
            [System.ComponentModel.Browsable(true)]
            public string IndexName
            {
                get
                {
                    return FIndexName;
                }
                set
                {
                    SetIndexName(value);
                }
            }
            
            [System.ComponentModel.DefaultValue((short) -1)]
            [System.ComponentModel.Browsable(true)]
            public bool Visible
            {
                get
                {
                    return FVisible;
                }
                set
                {
                    FVisible = value;
                }
            }
            
            /// <summary>
            /// The accessors are synchronized, so reads and writes of the handler take the instance
            /// lock.
            /// </summary>
            [MethodImpl(MethodImplOptions.Synchronized)]
            public TAggUpdateEvent get_OnUpdate()
            {
                return FOnUpdate;
            }
            
            [MethodImpl(MethodImplOptions.Synchronized)]
            public void set_OnUpdate(TAggUpdateEvent Value)
            {
                FOnUpdate = Value;
            }
            
            /// <summary>
            /// Holds at most one handler. Adding a handler replaces any existing one, and removing
            /// clears the stored handler only if it is the one passed in.
            /// </summary>
            public event TAggUpdateEvent OnUpdate
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    set_OnUpdate(value);
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    if (get_OnUpdate() == value)
                    {
                        set_OnUpdate(null);
                    }
                }
            }
            
            /// <summary>
            /// Forces the DBClient unit's class constructor to run before this type is used.
            /// </summary>
            static TAggregate()
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(
                    typeof(Elrevia.Vcl.DBClient.Unit).TypeHandle);
            }

            /// <summary>
            /// Leaves FDataSet null. As a result, the setters skip the active check, Value returns
            /// Null, and Dispose skips dropping and field cleanup.
            /// </summary>
            public TAggregate(TCollection Collection)
                : base(Collection)
            {
            }
            
            /// <summary>
            /// Factory used to create aggregate items by type. Instance is built once in the static
            /// constructor, which also runs TAggregate's class constructor.
            /// </summary>
            [CLSCompliant(false)]
            [System.Runtime.InteropServices.ComVisible(false)]
            public class AggregateMetaclass : TCollectionItem.CollectionItemMetaClass
            {
                
                public static AggregateMetaclass Instance;
                
                public AggregateMetaclass() : 
                        base()
                {
                    FInstanceTypeHandle = typeof(TAggregate).TypeHandle;
                    // Records the collection item metaclass as the parent of this factory.
                    FClassParent = TCollectionItem.CollectionItemMetaClass.aqh;
                }
                
                static AggregateMetaclass()
                {
                    Instance = new AggregateMetaclass();
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(
                        typeof(TAggregate).TypeHandle);
                }
                
                /// <summary>
                /// Creates an item bound to both a collection and a dataset, which is the form
                /// needed for Activate and Value.
                /// </summary>
                public virtual object CreateItem(TAggregates Aggregates, 
                    TCustomClientDataSet ADataSet)
                {
                    return new TAggregate(Aggregates, ADataSet);
                }
                
                /// <summary>
                /// Creates an item from a collection alone, with no dataset attached.
                /// </summary>
                public override object CreateItem(Elrevia.Vcl.Classes.TCollection Collection)
                {
                    return new TAggregate(Collection);
                }
            }
        }
    }
