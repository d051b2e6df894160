/*
 * An owned list of items of one class, and those items, which manage their own membership. An
 * item's constructor calls SetCollection, which calls the collection's InsertItem; disposing an
 * item or giving it another collection calls RemoveItem. Add therefore only builds an item through
 * the item class reference, and the item adds itself. Membership, order and display changes reach
 * the virtual Update hook through Changed, which stays silent while FUpdateCount is above zero, so
 * BeginUpdate and EndUpdate batch a run of changes into one Update(null). Notify and SetItemName
 * are further hooks for descendants.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Classes
{
    /// <summary>
    /// An owned list of items of one class (the item class reference makes them). Items join and
    /// leave through their Collection property; Update is told of every change unless updates are
    /// held back by BeginUpdate.
    /// </summary>
    public class TCollection : MarshalByRefObject, IPersistentComponent, IDisposable
    {
        /// <summary>
        /// Class reference for new items; when it is set, InsertItem rejects items that are not
        /// instances of its type.
        /// </summary>
        internal TCollectionItem.CollectionItemMetaClass FItemClass;
        internal TList FItems;
        /// <summary>
        /// Nesting depth of BeginUpdate calls; Update is only called while it is zero.
        /// </summary>
        internal int FUpdateCount;
        /// <summary>
        /// Next ID to hand out. It only increases, so IDs are never reused: after items 0 and 1,
        /// deleting item 0 and adding another gives ID 2.
        /// </summary>
        internal int FNextID;
        /// <summary>
        /// Cached result of the PropName lookup; null means the lookup has not run yet.
        /// </summary>
        internal string FPropName;

        [ComVisible(false), CLSCompliant(false)]
        public class CollectionMetaClass : DelphiClass
        {
            public static TCollection.CollectionMetaClass aqg;
            public static TCollection.CollectionMetaClass DefaultInstance;
            public CollectionMetaClass() { FInstanceTypeHandle = typeof(TCollection).TypeHandle; }
            static CollectionMetaClass()
            {
                aqg = new TCollection.CollectionMetaClass();
                DefaultInstance = aqg;
                RuntimeHelpers.RunClassConstructor(typeof(TCollection).TypeHandle);
            }

            object Construct(params object[] Args)
            {
                // Creates InstanceType with the given arguments, choosing the constructor by their
                // types and allowing non-public constructors.
                return Activator.CreateInstance(InstanceType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Args, null);
            }

            public override object CreateInstance() { return Construct(); }
            public virtual object CreateInstance(TCollectionItem.CollectionItemMetaClass ItemClass) { return Construct(ItemClass); }
            public virtual object CreateInstance(MarshalByRefObject AOwner) { return __n44d8890f883820620ec58307(AOwner); }
            public virtual object __n44d8890f883820620ec58307(MarshalByRefObject AOwner) { return Construct(AOwner); }
            public virtual object CreateInstance(MarshalByRefObject AOwner, TCollectionItem.CollectionItemMetaClass ItemClass) { return Construct(AOwner, ItemClass); }
        }

        static TCollection()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TCollection(TCollectionItem.CollectionItemMetaClass ItemClass)
        {
            FItemClass = ItemClass;
            FItems = new TList();
        }

        public virtual void Dispose()
        {
            // Setting the count to 1 keeps Clear's EndUpdate from reaching zero, so no Update call
            // runs while the collection is being destroyed.
            FUpdateCount = 1;
            if (FItems != null) Clear();
            FItems = null;
        }

        //-- items -----------------------------------------------------------------------------------

        [Browsable(false)]
        public int Count => FItems.Count;

        [Browsable(false)]
        public TCollectionItem.CollectionItemMetaClass ItemClass => FItemClass;

        protected internal int UpdateCount => FUpdateCount;

        protected internal int NextID => FNextID;

        protected internal TCollectionItem GetItem(int Index) => (TCollectionItem)FItems[Index];

        /// <summary>
        /// Setting an item copies Value into the existing item through Assign; the item object at
        /// Index is not replaced.
        /// </summary>
        protected internal void SetItem(int Index, TCollectionItem Value) => GetItem(Index).Assign(Value);

        [IndexerName("Items")]
        public TCollectionItem this[int Index]
        {
            get { return GetItem(Index); }
            set { SetItem(Index, value); }
        }

        /// <summary>
        /// A new item of the item class, at the end.
        /// </summary>
        public TCollectionItem Add()
        {
            // The item class builds the item with this collection as its argument, and the item's
            // constructor inserts it at the end, so Add itself never touches FItems.
            return (TCollectionItem)FItemClass.CreateInstance(this);
        }

        public TCollectionItem Insert(int Index)
        {
            // The item is added at the end first and then moved. E.g. with three items, Insert(1)
            // adds at 3 and moves it to 1, which also calls Update(null) through Changed(true).
            TCollectionItem Result = Add();
            Result.Index = Index;
            return Result;
        }

        public void Delete(int Index)
        {
            // Subscribers get cnDeleting here, then cnExtracting from RemoveItem when Dispose
            // takes the item out.
            Notify(GetItem(Index), TCollectionNotification.cnDeleting);
            GetItem(Index).Dispose();
        }

        public void Clear()
        {
            if (FItems.Count > 0)
            {
                // Batched so the removals give one Update(null) at EndUpdate rather than one per
                // item, or none while an outer BeginUpdate is active.
                BeginUpdate();
                // Items are disposed from the end. Each disposal removes its item through
                // RemoveItem, so the count shrinks until the loop stops.
                try
                {
                    while (FItems.Count > 0) ((TCollectionItem)FItems.Last()).Dispose();
                }
                finally { EndUpdate(); }
            }
        }

        public TCollectionItem FindItemID(int ID)
        {
            // Linear search by the ID given at insertion; null when no item has it.
            for (int I = 0; I < FItems.Count; I++)
                if (((TCollectionItem)FItems[I]).FID == ID) return (TCollectionItem)FItems[I];
            return null;
        }

        internal void InsertItem(TCollectionItem Item)
        {
            // With no item class any item is accepted; otherwise an item of the wrong type raises
            // the list error before anything changes.
            if (FItemClass != null && !FItemClass.InstanceType.IsInstanceOfType(Item))
                TList.Error(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SInvalidProperty), 0);
            // Order matters: the item is listed and has its collection and ID before SetItemName
            // and Notify see it, and Changed comes last.
            FItems.Add(Item);
            Item.FCollection = this;
            Item.FID = FNextID++;
            SetItemName(Item);
            Notify(Item, TCollectionNotification.cnAdded);
            Changed();
        }

        internal void RemoveItem(TCollectionItem Item)
        {
            // Notify runs while the item is still listed and still points to this collection.
            Notify(Item, TCollectionNotification.cnExtracting);
            FItems.Remove(Item);
            Item.FCollection = null;
            Changed();
        }

        public virtual void BeginUpdate()
        {
            FUpdateCount++;
        }

        public virtual void EndUpdate()
        {
            // Calls must be paired. E.g. Begin, Begin, End leaves 1 and gives no Update; the last
            // End reaches 0 and calls Update(null).
            FUpdateCount--;
            Changed();
        }

        protected internal void Changed()
        {
            // Update(null) means the collection changed as a whole.
            if (FUpdateCount == 0) Update(null);
        }

        /// <summary>
        /// Told of a change to Item, or to the collection as a whole when Item is null.
        /// </summary>
        protected internal virtual void Update(TCollectionItem Item) { }

        protected internal virtual void Notify(TCollectionItem Item, TCollectionNotification Action) { }

        protected internal virtual void SetItemName(TCollectionItem Item) { }

        //-- persistence -----------------------------------------------------------------------------

        public virtual void Assign(MarshalByRefObject Source)
        {
            // A collection source is copied by clearing, then adding one new item per source item
            // and filling it by Assign, all inside one update batch; other sources go to the
            // shared persistent assignment.
            if (Source is TCollection C)
            {
                BeginUpdate();
                try
                {
                    Clear();
                    for (int I = 0; I < C.Count; I++) Add().Assign(C.GetItem(I));
                }
                finally { EndUpdate(); }
                return;
            }
            TPersistentHelper.Assign(this, Source);
        }

        protected internal virtual void AssignTo(MarshalByRefObject Dest) => TPersistentHelper.AssignTo(this, Dest);

        protected internal virtual void DefineProperties(TFiler Filer) { }

        /// <summary>
        /// There is no owner in this class, so PropName is empty and GetNamePath falls back to the
        /// class name unless a descendant overrides this.
        /// </summary>
        protected internal virtual MarshalByRefObject GetOwner() => null;

        [Browsable(false)]
        public MarshalByRefObject Owner => GetOwner();

        /// <summary>
        /// The name of the owner's property that holds this collection ("" when none does).
        /// </summary>
        protected internal string PropName
        {
            get
            {
                if (FPropName == null)
                {
                    // The empty result is cached too, so a failed search is not repeated until
                    // PropName is set.
                    FPropName = "";
                    MarshalByRefObject O = GetOwner();
                    if (O != null)
                        foreach (PropertyInfo P in O.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                        {
                            // Only readable, non-indexed public properties whose type is a
                            // collection are candidates.
                            if (P.GetIndexParameters().Length != 0 || !typeof(TCollection).IsAssignableFrom(P.PropertyType) || !P.CanRead) continue;
                            object V;
                            // A getter that throws is passed over instead of failing the lookup.
                            try { V = P.GetValue(O, null); } catch (global::System.Exception) { continue; }
                            // Compared by reference: the first property whose value is this very
                            // collection names it.
                            if (V == this) { FPropName = P.Name; break; }
                        }
                }
                return FPropName;
            }
            set { FPropName = value; }
        }

        public virtual string GetNamePath()
        {
            string Result = TObjectHelper.ClassName(TObjectHelper.ClassType(this));
            MarshalByRefObject O = GetOwner();
            // Falls back to the class name whenever the owner, its name path or the property name
            // is missing. E.g. owner path Form1.Grid1 and property Columns give
            // Form1.Grid1.Columns.
            if (O == null) return Result;
            string S = TPersistentHelper.NamePathOf(O);
            if (string.IsNullOrEmpty(S)) return Result;
            string P = PropName;
            if (string.IsNullOrEmpty(P)) return Result;
            return S + "." + P;
        }

        public virtual IDesignerNotify GetRootDesigner() => TPersistentHelper.GetRootDesigner(this);

        void IPersistentComponent.AssignTo(MarshalByRefObject Dest) => AssignTo(Dest);
        void IPersistentComponent.DefineProperties(TFiler Filer) => DefineProperties(Filer);
        MarshalByRefObject IPersistentComponent.GetOwner() => GetOwner();

        public void Free() { TObjectHelper.Free(this); }
        public DelphiClass ClassType() { return TObjectHelper.ClassType(this); }
        public static string ClassName(CollectionMetaClass Self) { return TObjectHelper.ClassName(Self); }
        public static bool ClassNameIs(CollectionMetaClass Self, string Name) { return TObjectHelper.ClassNameIs(Self, Name); }
        public static DelphiClass ClassParent(CollectionMetaClass Self) { return TObjectHelper.ClassParent(Self); }
        public static bool InheritsFrom(CollectionMetaClass Self, DelphiClass AClass) { return TObjectHelper.InheritsFrom(Self, AClass); }
    }

    /// <summary>
    /// An item of a TCollection: made with its collection, it joins it at once and leaves it when
    /// freed or moved to another collection.
    /// </summary>
    public class TCollectionItem : MarshalByRefObject, IPersistentComponent, IDisposable
    {
        /// <summary>
        /// The collection this item belongs to, or null; it changes only through SetCollection and
        /// the collection's InsertItem and RemoveItem.
        /// </summary>
        internal TCollection FCollection;
        /// <summary>
        /// Assigned by InsertItem from the collection's counter each time the item joins a
        /// collection.
        /// </summary>
        internal int FID;

        [ComVisible(false), CLSCompliant(false)]
        public class CollectionItemMetaClass : DelphiClass
        {
            public static TCollectionItem.CollectionItemMetaClass aqh;
            public CollectionItemMetaClass() { FInstanceTypeHandle = typeof(TCollectionItem).TypeHandle; }
            static CollectionItemMetaClass()
            {
                aqh = new TCollectionItem.CollectionItemMetaClass();
                RuntimeHelpers.RunClassConstructor(typeof(TCollectionItem).TypeHandle);
            }

            /// <summary>
            /// A new item in Collection; a class reference overrides this or CreateItem with its own
            /// constructor call.
            /// </summary>
            public virtual object CreateInstance(TCollection Collection) { return CreateItem(Collection); }

            public virtual object CreateItem(TCollection Collection)
            {
                // Calls the item type's constructor that takes the collection, non-public ones
                // included; that constructor performs the insertion.
                return Activator.CreateInstance(InstanceType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { Collection }, null);
            }
        }

        static TCollectionItem()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TCollectionItem(TCollection Collection)
        {
            // A null collection leaves the item unattached.
            SetCollection(Collection);
        }

        public virtual void Dispose()
        {
            // Leaving the collection is all that disposal does here; the collection sees
            // cnExtracting and Changed.
            SetCollection(null);
        }

        protected internal virtual void SetCollection(TCollection Value)
        {
            // Moving between collections removes the item from the old one, then inserts it in the
            // new one with a fresh ID from that collection; the same collection is a no-op.
            if (FCollection != Value)
            {
                if (FCollection != null) FCollection.RemoveItem(this);
                if (Value != null) Value.InsertItem(this);
            }
        }

        [Browsable(false)]
        public TCollection Collection
        {
            get { return FCollection; }
            set { SetCollection(value); }
        }

        [Browsable(false)]
        public int ID => FID;

        /// <summary>
        /// -1 for an item in no collection; otherwise a linear search of the list.
        /// </summary>
        protected internal virtual int GetIndex() => FCollection != null ? FCollection.FItems.IndexOf(this) : -1;

        protected internal virtual void SetIndex(int Value)
        {
            int CurIndex = GetIndex();
            // Nothing happens outside a collection or at the same place. A move changes the order
            // of all items, so Update gets null.
            if (CurIndex >= 0 && CurIndex != Value)
            {
                FCollection.FItems.Move(CurIndex, Value);
                Changed(true);
            }
        }

        [Browsable(false)]
        public int Index
        {
            get { return GetIndex(); }
            set { SetIndex(value); }
        }

        protected internal virtual string GetDisplayName() => TObjectHelper.ClassName(TObjectHelper.ClassType(this));

        /// <summary>
        /// The value is not stored in this class; only a change for this item is signalled.
        /// </summary>
        protected internal virtual void SetDisplayName([In] string Value) => Changed(false);

        [Browsable(false)]
        public string DisplayName
        {
            get { return GetDisplayName(); }
            set { SetDisplayName(value); }
        }

        protected internal void Changed(bool AllItems)
        {
            // Silent while the collection is in an update batch; with AllItems false, Update is
            // told which item changed.
            if (FCollection != null && FCollection.FUpdateCount == 0)
                FCollection.Update(AllItems ? null : this);
        }

        public virtual void Assign(MarshalByRefObject Source) => TPersistentHelper.Assign(this, Source);

        protected internal virtual void AssignTo(MarshalByRefObject Dest) => TPersistentHelper.AssignTo(this, Dest);

        protected internal virtual void DefineProperties(TFiler Filer) { }

        protected internal virtual MarshalByRefObject GetOwner() => FCollection;

        public virtual string GetNamePath()
        {
            // E.g. the collection path Form1.Grid1.Columns and index 2 give
            // Form1.Grid1.Columns[2].
            if (FCollection != null) return SysUtils.Unit.Format("%s[%d]", new object[] { FCollection.GetNamePath(), Index });
            return TObjectHelper.ClassName(TObjectHelper.ClassType(this));
        }

        public virtual IDesignerNotify GetRootDesigner() => TPersistentHelper.GetRootDesigner(this);

        void IPersistentComponent.AssignTo(MarshalByRefObject Dest) => AssignTo(Dest);
        void IPersistentComponent.DefineProperties(TFiler Filer) => DefineProperties(Filer);
        MarshalByRefObject IPersistentComponent.GetOwner() => GetOwner();

        public void Free() { TObjectHelper.Free(this); }
        public DelphiClass ClassType() { return TObjectHelper.ClassType(this); }
        public static string ClassName(CollectionItemMetaClass Self) { return TObjectHelper.ClassName(Self); }
        public static bool ClassNameIs(CollectionItemMetaClass Self, string Name) { return TObjectHelper.ClassNameIs(Self, Name); }
        public static DelphiClass ClassParent(CollectionItemMetaClass Self) { return TObjectHelper.ClassParent(Self); }
        public static bool InheritsFrom(CollectionItemMetaClass Self, DelphiClass AClass) { return TObjectHelper.InheritsFrom(Self, AClass); }
    }
}
