/*
 * Keeps an ordered list of object references in FList and reports changes to the virtual Notify.
 * Add, Insert and Put report lnAdded; Delete, Put and the Count setter report lnDeleted; Extract
 * reports lnExtracted. Null items are stored and counted but never reported as added or deleted.
 * Exchange, Move and Pack rearrange or drop items without calling Notify. Index checks go through
 * CheckIndex and Error, which raise EListError. Clear, Dispose and Assign are built on Count,
 * Delete and Add, so a subclass's Notify sees every non-null item they drop or copy in.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Classes
{
    /// <summary>
    /// A list of object references; Notify tells subclasses of each item added, extracted or
    /// deleted.
    /// </summary>
    public class TList : IDisposable
    {
        /// <summary>
        /// Assign reads another list's FList directly, which skips that list's index checks.
        /// </summary>
        internal List<object> FList = new List<object>();

        [ComVisible(false), CLSCompliant(false)]
        public class fj : DelphiClass
        {
            public static TList.fj any;
            public fj() { FInstanceTypeHandle = typeof(TList).TypeHandle; }
            /// <summary>
            /// Creating any and then running TList's static constructor means TList's own static
            /// setup has run once this reference is in use.
            /// </summary>
            static fj()
            {
                any = new TList.fj();
                RuntimeHelpers.RunClassConstructor(typeof(TList).TypeHandle);
            }
            public override object CreateInstance() { return new TList(); }
        }

        /// <summary>
        /// The class reference under its other name (ListClass.ListInstance).
        /// </summary>
        [ComVisible(false), CLSCompliant(false)]
        public class ListClass : fj
        {
            public static TList.ListClass ListInstance;
            public ListClass() { }
            static ListClass() { ListInstance = new TList.ListClass(); }
        }

        /// <summary>
        /// Forces Unit's static constructor to run before the first use of TList.
        /// </summary>
        static TList()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TList() { }

        /// <summary>
        /// Always throws, so callers such as CheckIndex never reach their following lines with a
        /// bad value. Data is the single format argument, so the message carries the offending
        /// index, count or capacity.
        /// </summary>
        internal static void Error(string Msg, int Data)
        {
            throw EListError.CreateFmt(EListError.fk.anz, Msg, new object[] { Data });
        }

        /// <summary>
        /// Valid indexes run from 0 to Count - 1, so on an empty list every index fails.
        /// </summary>
        void CheckIndex(int Index)
        {
            if (Index < 0 || Index >= FList.Count)
                Error(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SListIndexError), Index);
        }

        /// <summary>
        /// Called only after FList has been changed, so an override sees the list in its new state.
        /// It does nothing here.
        /// </summary>
        protected internal virtual void Notify(object Instance, TListNotification Action) { }

        public int Count
        {
            get { return FList.Count; }
            // Shrinking deletes from the end one item at a time, so each dropped non-null item
            // gets lnDeleted. Growing appends nulls without any Notify. Example: setting Count
            // from 3 to 5 adds two nulls; setting it back to 1 then deletes indexes 4, 3, 2 and 1
            // in that order.
            set
            {
                if (value < 0) Error(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SListCountError), value);
                while (FList.Count > value) Delete(FList.Count - 1);
                while (FList.Count < value) FList.Add(null);
            }
        }

        public int Capacity
        {
            get { return FList.Capacity; }
            set
            {
                // A capacity below Count is rejected here with EListError before it reaches
                // List<T>.Capacity.
                if (value < FList.Count) Error(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SListCapacityError), value);
                FList.Capacity = value;
            }
        }

        protected internal object Get(int Index)
        {
            CheckIndex(Index);
            return FList[Index];
        }

        protected internal void Put(int Index, object Item)
        {
            CheckIndex(Index);
            object Old = FList[Index];
            // Storing the same reference again returns early, so an unchanged slot raises no
            // notifications. Otherwise the old item is reported as deleted before the new one is
            // reported as added.
            if (Item == Old) return;
            FList[Index] = Item;
            if (Old != null) Notify(Old, TListNotification.lnDeleted);
            if (Item != null) Notify(Item, TListNotification.lnAdded);
        }

        [IndexerName("Items")]
        public object this[int Index]
        {
            get { return Get(Index); }
            set { Put(Index, value); }
        }

        /// <summary>
        /// Returns the new item's index, which equals the Count before the call.
        /// </summary>
        public int Add(object Item)
        {
            FList.Add(Item);
            if (Item != null) Notify(Item, TListNotification.lnAdded);
            return FList.Count - 1;
        }

        public void Insert(int Index, object Item)
        {
            // Index may equal Count, which appends; only a negative index or one past Count is an
            // error.
            if (Index < 0 || Index > FList.Count)
                Error(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SListIndexError), Index);
            FList.Insert(Index, Item);
            if (Item != null) Notify(Item, TListNotification.lnAdded);
        }

        public void Delete(int Index)
        {
            // The item is removed before Notify runs, so an override that looks the item up no
            // longer finds it in the list.
            CheckIndex(Index);
            object Item = FList[Index];
            FList.RemoveAt(Index);
            if (Item != null) Notify(Item, TListNotification.lnDeleted);
        }

        public int IndexOf(object Item)
        {
            // Returns the first match scanning from index 0, or -1 when there is none. Reference
            // types match only by identity, so two equal but distinct strings do not match.
            for (int I = 0; I < FList.Count; I++) if (FList[I] == Item || (Item is ValueType && Item.Equals(FList[I]))) return I; // a boxed pointer compares by value
            return -1;
        }

        public int Remove(object Item)
        {
            // Returns the index the item had, or -1 when it was not found and nothing changed.
            int Result = IndexOf(Item);
            if (Result >= 0) Delete(Result);
            return Result;
        }

        public object Extract(object Item)
        {
            // Unlike Remove, this reports lnExtracted instead of lnDeleted and returns the item
            // itself; it returns null when the item is absent.
            int I = IndexOf(Item);
            if (I < 0) return null;
            object Result = FList[I];
            FList.RemoveAt(I);
            Notify(Result, TListNotification.lnExtracted);
            return Result;
        }

        public virtual void Clear()
        {
            // Count = 0 deletes item by item with notifications, and the capacity then drops to
            // zero.
            Count = 0;
            FList.Capacity = 0;
        }

        public void Exchange(int Index1, int Index2)
        {
            // Swaps without any Notify, since the same items stay in the list.
            CheckIndex(Index1);
            CheckIndex(Index2);
            object Item = FList[Index1];
            FList[Index1] = FList[Index2];
            FList[Index2] = Item;
        }

        public void Move(int CurIndex, int NewIndex)
        {
            // Get checks CurIndex. NewIndex is checked before removal; after RemoveAt the list is
            // one shorter, so NewIndex = Count - 1 still inserts at the end.
            if (CurIndex == NewIndex) return;
            CheckIndex(NewIndex);
            object Item = Get(CurIndex);
            FList.RemoveAt(CurIndex);
            FList.Insert(NewIndex, Item);
        }

        /// <summary>
        /// On an empty list both First and Last raise the index error; Last asks for index -1.
        /// </summary>
        public object First() => Get(0);

        public object Last() => Get(FList.Count - 1);

        public TList Expand() => this;

        /// <summary>
        /// Removes the nil items.
        /// </summary>
        public void Pack()
        {
            // Nulls are dropped without Notify, in keeping with nulls never being reported.
            FList.RemoveAll(X => X == null);
        }

        /// <summary>
        /// A quick sort by the compare function (not stable, as the original).
        /// </summary>
        public void Sort(TListSortCompare Compare)
        {
            // Lists of zero or one item are left untouched and Compare is never called.
            if (FList.Count > 1) QuickSort(0, FList.Count - 1, Compare);
        }

        void QuickSort(int L, int R, TListSortCompare SCompare)
        {
            do
            {
                int I = L, J = R;
                // The pivot is copied out, so the swaps below cannot change the value being
                // compared against.
                object P = FList[(L + R) >> 1];
                do
                {
                    while (SCompare(FList[I], P) < 0) I++;
                    while (SCompare(FList[J], P) > 0) J--;
                    if (I <= J)
                    {
                        object T = FList[I]; FList[I] = FList[J]; FList[J] = T;
                        I++; J--;
                    }
                } while (I <= J);
                if (L < J) QuickSort(L, J, SCompare);
                L = I;
            } while (L < R);
        }

        /// <summary>
        /// Copies the items of ListA (laCopy) or combines them with this list's.
        /// </summary>
        public void Assign(TList ListA, TListAssignOp AOperator = TListAssignOp.laCopy)
        {
            // Source items are read straight from ListA.FList, so nulls in ListA take part like
            // any other item.
            switch (AOperator)
            {
                case TListAssignOp.laCopy:
                    // laCopy: Clear reports each old item as deleted, then each ListA item is
                    // added and reported in ListA's order.
                    Clear();
                    Capacity = ListA.Capacity;
                    for (int I = 0; I < ListA.Count; I++) Add(ListA.FList[I]);
                    break;
                case TListAssignOp.laAnd:
                    // laAnd keeps only the items ListA also holds. Walking down from the end means
                    // a Delete never shifts an index still to be visited.
                    for (int I = Count - 1; I >= 0; I--) if (ListA.IndexOf(FList[I]) < 0) Delete(I);
                    break;
                case TListAssignOp.laOr:
                    // laOr appends each ListA item not already here, in ListA's order. Because the
                    // check runs against the growing list, an item that appears twice in ListA is
                    // added once.
                    for (int I = 0; I < ListA.Count; I++) if (IndexOf(ListA.FList[I]) < 0) Add(ListA.FList[I]);
                    break;
                case TListAssignOp.laXor:
                    {
                        // Temp is filled before any deletion; after the deletion the shared items
                        // would be missing here and would be added back. Example: this {a, b} and
                        // ListA {b, c}: Temp gets c, b is deleted and c is added, giving {a, c}.
                        TList Temp = new TList();
                        for (int I = 0; I < ListA.Count; I++) if (IndexOf(ListA.FList[I]) < 0) Temp.Add(ListA.FList[I]);
                        for (int I = Count - 1; I >= 0; I--) if (ListA.IndexOf(FList[I]) >= 0) Delete(I);
                        for (int I = 0; I < Temp.Count; I++) Add(Temp.FList[I]);
                        break;
                    }
                case TListAssignOp.laSrcUnique:
                    {
                        object[] Src = ListA.FList.ToArray();
                        Clear();
                        foreach (object O in Src) Add(O);
                        break;
                    }
                case TListAssignOp.laDestUnique:
                    // laDestUnique removes every item that ListA also holds, walking down from the
                    // end for the same reason as laAnd.
                    for (int I = Count - 1; I >= 0; I--) if (ListA.IndexOf(FList[I]) >= 0) Delete(I);
                    break;
            }
        }

        public virtual void Dispose()
        {
            // Clearing reports each remaining non-null item to Notify as deleted.
            Clear();
        }

        public void Free() { TObjectHelper.Free(this); }

        public DelphiClass ClassType() { return TObjectHelper.ClassType(this); }
    }
}
