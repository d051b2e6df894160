/*
 * Builds TStrings' abstract storage on a List of TStringItem structs. Every change calls Changing
 * before touching FList and Changed after it, and both stay silent while an update batch is open.
 * When Sorted is true, AddObject places each item at the spot Find reports, IndexOf searches the
 * same way, and Put and InsertObject refuse, since a caller-chosen index could break the order.
 * Sorting is an in-place quicksort reached through CustomSort, which acts only while FSorted is
 * false, so Sorted and CaseSensitive arrange that flag around their calls to Sort.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Classes
{
    /// <summary>
    /// A string list kept in memory; it can be kept sorted (then Find is a binary search), refuse or
    /// ignore duplicates, and tells OnChanging and OnChange around each change.
    /// </summary>
    public class TStringList : TStrings, IDisposable
    {
        /// <summary>
        /// A struct, so changing one field means copying the item out, editing the copy and storing
        /// it back, as Put and PutObject do.
        /// </summary>
        internal struct TStringItem
        {
            public string FString;
            public object FObject;
        }

        internal List<TStringItem> FList = new List<TStringItem>();
        internal bool FSorted;
        internal TDuplicates FDuplicates;
        /// <summary>
        /// Picks AnsiCompareStr or AnsiCompareText in CompareStrings; false until set.
        /// </summary>
        internal bool FCaseSensitive;
        internal TNotifyEvent FOnChange;
        internal TNotifyEvent FOnChanging;

        [ComVisible(false), CLSCompliant(false)]
        public class lr : TStrings.jt
        {
            public static TStringList.lr aub;
            public lr()
            {
                // Ties this metaclass to TStringList's type, with the TStrings metaclass instance
                // as its parent.
                FInstanceTypeHandle = typeof(TStringList).TypeHandle;
                FClassParent = TStrings.jt.asd;
            }
            static lr()
            {
                aub = new TStringList.lr();
                RuntimeHelpers.RunClassConstructor(typeof(TStringList).TypeHandle);
            }
            /// <summary>
            /// Virtual, so CreateInstance yields a TStringList unless a derived metaclass overrides
            /// this.
            /// </summary>
            public virtual object CreateStringList() { return new TStringList(); }
            public override object CreateInstance() { return CreateStringList(); }
        }

        static TStringList()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TStringList() { }

        /// <summary>
        /// Both handlers are dropped before FList is cleared directly rather than through Clear, so
        /// disposing raises no change events.
        /// </summary>
        public virtual void Dispose()
        {
            FOnChange = null;
            FOnChanging = null;
            FList.Clear();
        }

        //-- events ----------------------------------------------------------------------------------

        [Browsable(false)]
        public TNotifyEvent OnChange
        {
            get { return FOnChange; }
            set { FOnChange = value; }
        }

        [Browsable(false)]
        public TNotifyEvent OnChanging
        {
            get { return FOnChanging; }
            set { FOnChanging = value; }
        }

        /// <summary>
        /// Fires only outside an update batch.
        /// </summary>
        protected internal virtual void Changed()
        {
            if (FUpdateCount == 0 && FOnChange != null) FOnChange(this);
        }

        protected internal virtual void Changing()
        {
            if (FUpdateCount == 0 && FOnChanging != null) FOnChanging(this);
        }

        /// <summary>
        /// BeginUpdate calls this before raising FUpdateCount, and EndUpdate calls it after
        /// lowering it to 0. The guard in Changing and Changed therefore lets both through, so a
        /// batch raises one OnChanging at its start and one OnChange at its end.
        /// </summary>
        protected internal override void SetUpdateState(bool Updating)
        {
            if (Updating) Changing(); else Changed();
        }

        //-- settings --------------------------------------------------------------------------------

        [Browsable(false)]
        public TDuplicates Duplicates
        {
            get { return FDuplicates; }
            set { FDuplicates = value; }
        }

        [Browsable(false)]
        public bool Sorted
        {
            get { return FSorted; }
            // Sort runs while FSorted is still false, because CustomSort skips a list already
            // marked sorted. Turning Sorted off leaves the current order.
            set
            {
                if (FSorted != value)
                {
                    if (value) Sort();
                    FSorted = value;
                }
            }
        }

        [Browsable(false)]
        public bool CaseSensitive
        {
            get { return FCaseSensitive; }
            set
            {
                if (value != FCaseSensitive)
                {
                    FCaseSensitive = value;
                    if (Sorted)
                    {
                        // The flag is cleared so Sort can reorder under the new comparison, then
                        // set again. An unsorted list keeps its order.
                        FSorted = false;
                        Sort();
                        FSorted = true;
                    }
                }
            }
        }

        protected internal override int CompareStrings([In] string S1, [In] string S2)
        {
            return FCaseSensitive ? SysUtils.Unit.AnsiCompareStr(S1, S2) : SysUtils.Unit.AnsiCompareText(S1, S2);
        }

        //-- items -----------------------------------------------------------------------------------

        void CheckIndex(int Index, int Limit)
        {
            // Limit is the highest allowed index: Count - 1 when reading or replacing, Count when
            // inserting so that appending works. On an empty list Count - 1 is -1, which rejects
            // every index.
            if (Index < 0 || Index > Limit)
                Error(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SListIndexError), Index);
        }

        protected internal override string Get(int Index)
        {
            CheckIndex(Index, FList.Count - 1);
            return FList[Index].FString;
        }

        protected internal override int GetCount() => FList.Count;

        protected internal override object GetObject(int Index)
        {
            CheckIndex(Index, FList.Count - 1);
            return FList[Index].FObject;
        }

        protected internal override int GetCapacity() => FList.Capacity;

        protected internal override void SetCapacity(int NewCapacity)
        {
            // A capacity below the current count is ignored instead of dropping items.
            if (NewCapacity >= FList.Count) FList.Capacity = NewCapacity;
        }

        /// <summary>
        /// Refused on a sorted list. The object beside an item can still be replaced through
        /// PutObject.
        /// </summary>
        protected internal override void Put(int Index, [In] string S)
        {
            if (Sorted) Error(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SSortedListError), 0);
            CheckIndex(Index, FList.Count - 1);
            Changing();
            TStringItem Item = FList[Index];
            Item.FString = S;
            FList[Index] = Item;
            Changed();
        }

        protected internal override void PutObject(int Index, object AObject)
        {
            CheckIndex(Index, FList.Count - 1);
            Changing();
            TStringItem Item = FList[Index];
            Item.FObject = AObject;
            FList[Index] = Item;
            Changed();
        }

        /// <summary>
        /// In a sorted list the string goes to its place; a duplicate is then ignored (dupIgnore,
        /// giving the index of the one there) or refused (dupError).
        /// </summary>
        public override int Add([In] string S) => AddObject(S, null);

        public override int AddObject([In] string S, object AObject)
        {
            // Unsorted lists append. Otherwise Find sets Result to the match or the insertion
            // point, and with dupAccept a duplicate is inserted at that index. Example: sorted
            // ["a","c"] plus "b" makes Find return false with Result 1, so "b" goes to index 1.
            int Result = 0;
            if (!Sorted) Result = FList.Count;
            else if (Find(S, ref Result))
            {
                switch (Duplicates)
                {
                    case TDuplicates.dupIgnore: return Result;
                    case TDuplicates.dupError:
                        // Error throws, so the insert below is not reached.
                        Error(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SDuplicateString), 0);
                        break;
                }
            }
            InsertItem(Result, S, AObject);
            return Result;
        }

        public override void Insert(int Index, [In] string S) => InsertObject(Index, S, null);

        public override void InsertObject(int Index, [In] string S, object AObject)
        {
            if (Sorted) Error(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SSortedListError), 0);
            CheckIndex(Index, FList.Count);
            InsertItem(Index, S, AObject);
        }

        protected internal virtual void InsertItem(int Index, [In] string S, object AObject)
        {
            Changing();
            FList.Insert(Index, new TStringItem { FString = S, FObject = AObject });
            Changed();
        }

        public override void Clear()
        {
            // An empty list is left alone, so clearing it raises no events.
            if (FList.Count != 0)
            {
                Changing();
                FList.Clear();
                Changed();
            }
        }

        public override void Delete(int Index)
        {
            CheckIndex(Index, FList.Count - 1);
            Changing();
            FList.RemoveAt(Index);
            Changed();
        }

        public override void Exchange(int Index1, int Index2)
        {
            CheckIndex(Index1, FList.Count - 1);
            CheckIndex(Index2, FList.Count - 1);
            Changing();
            ExchangeItems(Index1, Index2);
            Changed();
        }

        /// <summary>
        /// Swaps the raw structs with no checks or events; Exchange and QuickSort add those around
        /// it.
        /// </summary>
        void ExchangeItems(int Index1, int Index2)
        {
            TStringItem Temp = FList[Index1];
            FList[Index1] = FList[Index2];
            FList[Index2] = Temp;
        }

        /// <summary>
        /// Binary search of a sorted list: true when S is there; Index is where it is, or where it
        /// would go.
        /// </summary>
        public virtual bool Find([In] string S, ref int Index)
        {
            // L ends at the first item not below S, assuming the items are in CompareStrings
            // order. Without dupAccept, a match sets L to its index, which puts L above H and ends
            // the loop at once. With dupAccept the search keeps narrowing to the left. Example
            // with dupIgnore, ["a","b","b","c"], S "b": I=1 compares equal, so H=0 and L=1, the
            // loop stops and Index is 1.
            bool Result = false;
            int L = 0, H = FList.Count - 1;
            while (L <= H)
            {
                int I = (L + H) >> 1;
                int C = CompareStrings(FList[I].FString, S);
                if (C < 0) L = I + 1;
                else
                {
                    H = I - 1;
                    if (C == 0)
                    {
                        Result = true;
                        if (Duplicates != TDuplicates.dupAccept) L = I;
                    }
                }
            }
            Index = L;
            return Result;
        }

        public override int IndexOf([In] string S)
        {
            if (!Sorted) return base.IndexOf(S);
            int Result = 0;
            return Find(S, ref Result) ? Result : -1;
        }

        public virtual void Sort() => CustomSort(StringListCompareStrings);

        /// <summary>
        /// Compares items by index through the list's own CompareStrings, so Sort honours
        /// CaseSensitive.
        /// </summary>
        static int StringListCompareStrings(TStringList List, int Index1, int Index2)
        {
            return List.CompareStrings(List.FList[Index1].FString, List.FList[Index2].FString);
        }

        public virtual void CustomSort(TStringListSortCompare Compare)
        {
            // A list of 0 or 1 items needs no sorting.
            if (!Sorted && FList.Count > 1)
            {
                Changing();
                QuickSort(0, FList.Count - 1, Compare);
                Changed();
            }
        }

        /// <summary>
        /// Partitions around the item at P, compared by index. ExchangeItems moves items, so P is
        /// moved along with the pivot item whenever it is swapped, and later comparisons keep using
        /// the same string. The left part recurses, and the right part is handled by the outer loop
        /// with L = I.
        /// </summary>
        void QuickSort(int L, int R, TStringListSortCompare SCompare)
        {
            do
            {
                int I = L, J = R, P = (L + R) >> 1;
                do
                {
                    while (SCompare(this, I, P) < 0) I++;
                    while (SCompare(this, J, P) > 0) J--;
                    if (I <= J)
                    {
                        ExchangeItems(I, J);
                        if (P == I) P = J; else if (P == J) P = I;
                        I++; J--;
                    }
                } while (I <= J);
                if (L < J) QuickSort(L, J, SCompare);
                L = I;
            } while (L < R);
        }
    }
}
