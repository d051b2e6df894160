/*
 * Builds flat, name-indexed string lists over a data set's field definitions or field objects, so
 * nested members can be looked up under one dotted or indexed name. TFlatList holds the shared
 * lazy-fill logic: Count, the typed indexers and FindItem first call Update when the list is
 * stale, and Update clears the list, calls the subclass's UpdateList to refill it, and marks it
 * updated. Outside Update the list stays locked, and ListChanging, hooked to OnChanging by the
 * constructor, reports an error if the list is changed while locked. TFieldDefList recursively
 * walks field definitions, expanding arrays and object types into child names. TFieldList walks
 * the data set's field objects in the same way.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;


namespace Elrevia.Vcl.Db
{
    /// <summary>
    /// Exposes the data set's field definitions, including nested child definitions, under
    /// flattened names such as Rec.Child or Rec.Tags[2].
    /// </summary>
    public class TFieldDefList : TFlatList
    {
        /// <summary>
        /// The list counts as current only when both its own flag and the data set's FieldDefs
        /// report updated, so a stale FieldDefs makes the next read rebuild this list.
        /// </summary>
        protected internal override bool GetUpdated()
        {
            int Result;
            if (!(FUpdated && this.DataSet.FieldDefs.Updated)) Result = 0; else Result = 1;
            return Result != 0;
        }
        
        /// <summary>
        /// Called from TFlatList.Update after the list is cleared. An active data set refreshes its
        /// FieldDefs first; an inactive one uses the definitions it already holds.
        /// </summary>
        protected internal override void UpdateList()
        {
            if (DataSet.Active) DataSet.FieldDefs.Update();
            AddFieldDefs(this, "", DataSet.FieldDefs);
        }
        
        /// <summary>
        /// Backs the indexer. It refreshes a stale list before reading and returns null when the
        /// stored object is not a TFieldDef.
        /// </summary>
        internal TFieldDef GetFieldDef(int Index)
        {
            if (!Updated) Update();
            return get_Objects(Index) as TFieldDef;
        }
        
        /// <summary>
        /// MustExist is true here, so an unknown name goes to the field-not-found error path rather
        /// than quietly returning null.
        /// </summary>
        public TFieldDef FieldByName([In] string Name)
        {
            return FindItem(Name, true) as TFieldDef;
        }
        
        /// <summary>
        /// Unlike FieldByName, an unknown name simply yields null.
        /// </summary>
        public TFieldDef Find([In] string Name)
        {
            return FindItem(Name, false) as TFieldDef;
        }
        
        [System.Runtime.InteropServices.ComVisible(false)]
        [System.CLSCompliant(false)]
        public class FieldDefListClass : TFlatList.FlatListClass
        {
            public FieldDefListClass()
            {
                base.FInstanceTypeHandle = typeof(TFieldDefList).TypeHandle;
                base.FClassParent = TFlatList.FlatListClass.FlatListInstance;
            }
            
            /// <summary>
            /// Creates the shared class object, then forces TFieldDefList's own static
            /// initialization.
            /// </summary>
            static FieldDefListClass()
            {
                FieldDefListInstance = new TFieldDefList.FieldDefListClass();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TFieldDefList).TypeHandle);
            }
            
            public static TFieldDefList.FieldDefListClass FieldDefListInstance;
            public override
                object CreateInstance(TDataSet ADataSet)
            {
                return new TFieldDefList(ADataSet);
            }
        }
        
        [System.Runtime.CompilerServices.IndexerName("FieldDefs")]
        [System.ComponentModel.Browsable(false)]
        public new TFieldDef this[int Index]
        {
            get
            {
                return GetFieldDef(Index);
            }
        }
        
        /// <summary>
        /// Runs Unit's class constructor first, so its static setup is done before this type is
        /// used.
        /// </summary>
        static TFieldDefList()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }
        
        public TFieldDefList(TDataSet ADataSet) : base(ADataSet)
        {
        }
        
        /// <summary>
        /// Adds each definition under ParentName plus its own name. Array definitions with children
        /// get one extra entry per element, Size entries in all, each mapped to the first child
        /// definition. Other parents recurse with Name plus a dot as the prefix. Unnamed parents
        /// are the exception: their children recurse with an empty prefix, so they land at the top
        /// level.
        /// </summary>
        private static void AddFieldDefs([In] TFieldDefList Self, [In] string ParentName, [In] TFieldDefs FieldDefs)
        {
            int i = 0;
            TFieldDef FieldDef;
            TFieldDef cf;
            int I2;
            string S;
            int FIELD_0Len;
            int FIELD_0Ofs;
            // The bound is set to Count - 1 and then incremented, so the do-while visits indexes 0
            // through Count-1 and is skipped entirely when there are no definitions.
            FIELD_0Len = FieldDefs.Count - 1;
            FIELD_0Ofs = i;
            if (FIELD_0Len >= FIELD_0Ofs)
            {
                FIELD_0Len++;
                do
                {
                    FieldDef = FieldDefs[FIELD_0Ofs];
                    S = ParentName + FieldDef.Name;
                    Self.AddObject(S, FieldDef);
                    // Only definitions with child definitions are expanded. The else below pairs
                    // with the ftArray test, so every non-array parent takes it.
                    if (FieldDef.HasChildDefs()) if (FieldDef.DataType == TFieldType.ftArray)
                    {
                        cf = FieldDef.ChildDefs[0];
                        // With Size 0 the element loop is skipped and only the array's own entry
                        // exists.
                        I2 = FieldDef.Size;
                        int FIELD_1Len;
                        int FIELD_1Ofs;
                        FIELD_1Len = I2 - 1;
                        FIELD_1Ofs = 0;
                        if (FIELD_1Len >= FIELD_1Ofs)
                        {
                            FIELD_1Len++;
                            do
                            {
                                string T1;
                                object[] T2;
                                T2 = new object[2];
                                T2[0] = S;
                                T2[1] = (object) FIELD_1Ofs;
                                // With S = "Rec.Tags", index 1 gives the entry "Rec.Tags[1]".
                                T1 = Elrevia.Vcl.SysUtils.Unit.Format("%s[%d]", T2);
                                Self.AddObject(T1, cf);
                                // Element members are listed only for ADT elements, under the
                                // indexed element name followed by a dot, e.g. "Rec.Tags[1].".
                                if (cf.DataType == TFieldType.ftADT) AddFieldDefs(Self, T1 + ".", cf.ChildDefs);
                                FIELD_1Ofs++;
                            }
                            while (FIELD_1Ofs != FIELD_1Len);
                        }
                    }
                    else
                    if ((FieldDef.Attributes & TFieldAttributes.faUnNamed) != 0) AddFieldDefs(Self, "", FieldDef.ChildDefs); else
                    AddFieldDefs(Self, ParentName + FieldDef.Name + ".", FieldDef.ChildDefs);
                    FIELD_0Ofs++;
                }
                while (FIELD_0Ofs != FIELD_0Len);
            }
        }
    }
    
    /// <summary>
    /// Abstract base for the lazily filled lists. Subclasses supply UpdateList, and FLocked is
    /// false only while Update is refilling.
    /// </summary>
    public abstract class TFlatList : Elrevia.Vcl.Classes.TStringList
    {
        /// <summary>
        /// Change handler installed by the constructor. While Locked, it calls DatabaseError with
        /// the read-only-property message against the data set, so the list cannot be edited
        /// outside Update.
        /// </summary>
        protected internal void ListChanging(object Sender)
        {
            if (Locked) Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.RTLConsts.Unit), "Elrevia.Vcl.RTLConsts:SReadOnlyProperty"), DataSet);
        }
        
        /// <summary>
        /// Refreshes a stale list, then looks the name up through IndexOf. An absent name returns
        /// null; with MustExist, DatabaseErrorFmt is first called with the field-not-found message
        /// and the name.
        /// </summary>
        protected internal object FindItem([In] string Name, bool MustExist )
        {
            int Index;
            if (!Updated) Update();
            Index = this.IndexOf(Name);
            if (Index > -1) return GetObject(Index); else
            {
                if (MustExist) Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldNotFound"), new object[]{Name}, DataSet);
                return null;
            }
        }
        
        /// <summary>
        /// Count rebuilds a stale list too, so loops bounded by Count see the refreshed entries.
        /// </summary>
        protected internal override int GetCount()
        {
            if (!Updated) Update();
            return base.GetCount();
        }
        
        internal TDataSet FDataSet;
        internal bool FLocked;
        internal bool FUpdated;
        /// <summary>
        /// Called only from Update, with the list cleared, unlocked and inside BeginUpdate.
        /// </summary>
        protected internal abstract void UpdateList();
        /// <summary>
        /// Virtual so a subclass can combine its own flag with outside state, as TFieldDefList
        /// does.
        /// </summary>
        protected internal virtual bool GetUpdated()
        {
            return FUpdated;
        }
        
        /// <summary>
        /// Setting false forces a rebuild on the next read. The getter goes through GetUpdated, so
        /// it may report false even while FUpdated is true.
        /// </summary>
        protected internal
            bool Updated
        {
            get
            {
                return GetUpdated();
            }
            set
            {
                FUpdated = value;
            }
        }
        
        protected internal
            bool Locked
        {
            get
            {
                return FLocked;
            }
            set
            {
                FLocked = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisible(false)]
        [System.CLSCompliant(false)]
        public class FlatListClass : Elrevia.Vcl.Classes.TStringList.lr
        {
            public FlatListClass()
            {
                FInstanceTypeHandle = typeof(TFlatList).TypeHandle;
                FClassParent = Elrevia.Vcl.Classes.TStringList.lr.aub;
            }
            
            static FlatListClass()
            {
                FlatListInstance = new TFlatList.FlatListClass();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TFlatList).TypeHandle);
            }
            
            public static TFlatList.FlatListClass FlatListInstance;
            /// <summary>
            /// Always throws, because TFlatList is abstract. The derived class objects override
            /// this to build their own list.
            /// </summary>
            public virtual
                object CreateInstance(TDataSet ADataSet)
            {
                throw new System.InvalidOperationException("Cannot create an instance of an abstract list class.");
            }
        }
        
        /// <summary>
        /// The list starts locked with FUpdated false, so the first read fills it.
        /// </summary>
        public TFlatList(TDataSet ADataSet)
        {
            FDataSet = ADataSet;
            OnChanging = new Elrevia.Vcl.Classes.TNotifyEvent(ListChanging);
            FLocked = true;
        }
        
        /// <summary>
        /// Unlocking lets Clear and the subclass's additions pass ListChanging. The finally block
        /// relocks even if UpdateList throws. FUpdated is set only after a complete refill, so a
        /// failed refill is retried on the next read.
        /// </summary>
        public void Update()
        {
            if (!Updated)
            {
                Locked = false;
                BeginUpdate();
                try
                {
                    Clear();
                    UpdateList();
                    FUpdated = true;
                }
                finally
                {
                    EndUpdate();
                    Locked = true;
                }
            }
        }
        
        [System.ComponentModel.Browsable(false)]
        public
            TDataSet DataSet
        {
            get
            {
                return FDataSet;
            }
        }
        
        static TFlatList()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }
    }
    
    /// <summary>
    /// Flattens the data set's field objects under each field's FullName, with object-typed fields
    /// adding their owned subfields.
    /// </summary>
    public class TFieldList : TFlatList
    {
        protected internal override void UpdateList()
        {
            // Reads the data set's FFields directly. Nothing is refreshed first, and staleness is
            // judged by the base FUpdated flag alone.
            AddFields(this, DataSet.FFields);
        }
        
        internal TField GetField(int Index)
        {
            if (!Updated) Update();
            return get_Objects(Index) as TField;
        }
        
        public TField FieldByName([In] string Name)
        {
            return (TField)FindItem(Name, true);
        }
        
        public TField Find([In] string Name)
        {
            return (TField)FindItem(Name, false);
        }
        
        [System.Runtime.InteropServices.ComVisible(false)]
        [System.CLSCompliant(false)]
        public class FieldListClass : TFlatList.FlatListClass
        {
            public FieldListClass()
            {
                base.FInstanceTypeHandle = typeof(TFieldList).TypeHandle;
                base.FClassParent = TFlatList.FlatListClass.FlatListInstance;
            }
            
            static FieldListClass()
            {
                FieldListInstance = new TFieldList.FieldListClass();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TFieldList).TypeHandle);
            }
            
            public static TFieldList.FieldListClass FieldListInstance;
            public override
                object CreateInstance(TDataSet ADataSet)
            {
                return new TFieldList(ADataSet);
            }
        }
        
        [System.Runtime.CompilerServices.IndexerName("Fields")]
        [System.ComponentModel.Browsable(false)]
        public new TField this[int Index]
        {
            get
            {
                return GetField(Index);
            }
        }
        
        static TFieldList()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }
        
        public TFieldList(TDataSet ADataSet) : base(ADataSet)
        {
        }
        
        /// <summary>
        /// Adds fields in collection order, each under its FullName. For data types ordered from
        /// ftADT up to but not including ftReference, it then recurses into the field's
        /// FOwnedFields. The count comes from FList, while items are read through the indexer.
        /// </summary>
        private static void
            AddFields([In] TFieldList Self, [In] TFields AFields)
        {
            int i = 0;
            TField Field;
            int FIELD_0Len;
            int FIELD_0Ofs;
            FIELD_0Len = AFields.FList.Count - 1;
            FIELD_0Ofs = i;
            if (FIELD_0Len >= FIELD_0Ofs)
            {
                FIELD_0Len++;
                do
                {
                    Field = AFields[FIELD_0Ofs];
                    Self.AddObject(Field.FullName, Field);
                    TFieldType T1 = Field.DataType;
                    if (T1 >= TFieldType.ftADT && T1 < TFieldType.ftReference) AddFields(Self, (Field as TObjectField).FOwnedFields);
                    FIELD_0Ofs++;
                }
                while (FIELD_0Ofs != FIELD_0Len);
            }
        }
    }
}
