/*
 * Keeps the grid's selected rows as dataset bookmark strings, ordered by the dataset's
 * CompareBookmarks, so Find can locate a row or its insertion point by binary search. Find caches
 * its last key, index and outcome, and the TBookmarkNotifyList behind FList calls BookmarksChanged
 * to drop that cache. CurrentRowSelected reads and toggles the current record through Find. Delete
 * and Refresh walk the list backwards against the dataset. Clear, LinkActive and Dispose empty the
 * list.
 */
using System;
namespace Elrevia.Vcl.DBGrids
{
  public class TBookmarkList : IDisposable
  {
    internal Elrevia.Vcl.Classes.TList FList;
    internal TCustomDBGrid FGrid;
    /// <summary>
    /// Last key passed to Find; FCacheIndex and FCacheFind hold that key's index and found flag,
    /// and an FCacheIndex of -1 marks the cache empty.
    /// </summary>
    internal System.String FCache;
    internal int FCacheIndex;
    internal bool FCacheFind;
    internal bool FLinkActive;
    internal int GetCount() { return this.FList.Count;
              }
    
    /// <summary>
    /// Find writes the insertion index into a throwaway variable; only the found flag matters here.
    /// </summary>
    internal bool GetCurrentRowSelected()
    {
      int notused = 0;
      return this.Find(this.CurrentRow(), ref notused);
    }
    
    internal System.String GetItem(int Index)
    {
      return this.FList[Index].ToString();
    }
    
    /// <summary>
    /// An empty bookmark leaves the list untouched. Find gives the sorted insertion point for
    /// adding and the found position for removing, so Insert keeps the order. When the row's state
    /// already equals Value, nothing changes and no row is repainted.
    /// </summary>
    internal void SetCurrentRowSelected(bool Value)
    {
      int Index = 0;
      System.String CurrRow = this.CurrentRow();
      if (!String.IsNullOrEmpty(CurrRow))
      {
        if (this.Find(CurrRow, ref Index) != Value)
        {
          if (Value)
                        this.FList.Insert(Index, CurrRow);
                    else
                        this.FList.Delete(Index);
                    this.FGrid.InvalidateRow(this.FGrid.Row);
        }
      }
    }
    
        /// <summary>
        /// An index of -1 fails the cache test in Find, so the next lookup searches the list again.
        /// </summary>
        internal void BookmarksChanged()
        {
            this.FCache = null;
            this.FCacheIndex = -1;
        }
    
    /// <summary>
    /// Raises the closed-dataset grid error before reading the bookmark when the link is inactive.
    /// </summary>
    protected internal System.String CurrentRow() {
              if (!this.FLinkActive) Unit.RaiseGridError(Elrevia.Delphi.System.Unit.LoadResourceString(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetClosed"));
              return this.FGrid.DataLink.DataSource.DataSet.Bookmark;
          }
    
    /// <summary>
    /// CompareBookmarks takes unmanaged pointers, so both strings are copied to ANSI global memory
    /// and released in finally even if the comparison throws; the sign of the result orders the
    /// list.
    /// </summary>
    protected internal int Compare([System.Runtime.InteropServices.In] System.String Item1, [System.Runtime.InteropServices.In] System.String Item2) {
              Elrevia.Vcl.Db.TDataSet DataSet = this.FGrid.DataLink.DataSource.DataSet;
              IntPtr IP1 = new IntPtr(), IP2 = new IntPtr();
              try {
                  IP1 = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(Item1);
                  IP2 = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(Item2);
                  return DataSet.CompareBookmarks(IP1, IP2);
              } finally {
                  System.Runtime.InteropServices.Marshal.FreeHGlobal(IP1);
                  if (IP2 != System.IntPtr.Zero) System.Runtime.InteropServices.Marshal.FreeHGlobal(IP2);
              }
    }
    
    /// <summary>
    /// The selection is discarded before the flag changes, so no bookmark survives a change in link
    /// state.
    /// </summary>
    protected internal void LinkActive(bool Value) {
              this.Clear();
              this.FLinkActive = Value;
          }
    
    public TBookmarkList(TCustomDBGrid AGrid)
    {
      this.FList = new TBookmarkNotifyList(this);
      this.FGrid = AGrid;
    }
    
    protected internal bool Disposed_;
    /// <summary>
    /// Disposed_ makes repeated calls do nothing; the list is emptied before FreeAndNil frees it.
    /// </summary>
    public virtual void  Dispose() {
              if (!this.Disposed_) {
                  this.Clear();
                  object ListObj = this.FList;
                  Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref ListObj);
                  this.FList = ListObj as Elrevia.Vcl.Classes.TList;
                  this.Disposed_ = true;
              }
    }
    
    /// <summary>
    /// The grid is repainted only when there was something to clear.
    /// </summary>
    public void  Clear() {
              if (this.FList.Count != 0) {
                  this.FList.Clear();
                  this.FGrid.Invalidate();
              }
    }
    
    /// <summary>
    /// Deletes every selected record and empties the list; DisableControls holds back linked
    /// controls during the deletions and EnableControls runs in finally even if a delete throws.
    /// </summary>
    public void  Delete() {
              int I;
              Elrevia.Vcl.Db.TDataSet DataSet = this.FGrid.DataLink.DataSource.DataSet;
              DataSet.DisableControls();
              try {
                  for (I = this.FList.Count - 1; I >= 0; I--) {
                      DataSet.Bookmark = this.FList[I].ToString();
                      DataSet.Delete();
                      this.FList.Delete(I);
                  }
              } finally {
                  DataSet.EnableControls();
              }
    }
    
    public bool  Find([System.Runtime.InteropServices.In] System.String Item, ref int Index) {
              int I, L, H;
              bool Result;
              // Repeating the previous key returns the cached answer without calling Compare.
              if (System.String.CompareOrdinal(Item ?? System.String.Empty, this.FCache ?? System.String.Empty) == 0 && this.FCacheIndex >= 0) {
                  Index = this.FCacheIndex;
                  Result = this.FCacheFind;
              } else {
                  Result = false;
                  L = 0;
                  H = this.FList.Count - 1;
                  while (L <= H)
                  {
                      I = (int) ((L + H) >> 1);
                      int Trichotomies;
                      Trichotomies = this.Compare(this.FList[I].ToString(), Item);
                      if (Trichotomies < 0) L = I + 1;
                                          else
                      {
                          H = I - 1;
                          if (Trichotomies == 0)
                          {
                              Result = true;
                              L = I;
                          }
                      }
                  }
                  Index = L;
                  // Kept until BookmarksChanged clears it.
                  this.FCache = Item;
                  this.FCacheIndex = Index;
                  this.FCacheFind = Result;
              }
              return Result;
    }
    
    /// <summary>
    /// Returns -1 when Find reports the item absent.
    /// </summary>
    public int  IndexOf([System.Runtime.InteropServices.In] System.String Item) {
              int Result = default(int);
              if (!this.Find(Item, ref Result))
              Result = -1;
              return Result;
    }
    
    /// <summary>
    /// Removes bookmarks the dataset no longer reports as valid and returns true if any were
    /// removed.
    /// </summary>
    public bool  Refresh() {
              int I = 0;
              Elrevia.Vcl.Db.TDataSet DataSet = default(Elrevia.Vcl.Db.TDataSet);
              bool Result = default(bool);
              DataSet = this.FGrid.DataLink.DataSource.DataSet;
              try {
                  DataSet.CheckBrowseMode();
                  // Walks backwards, as Delete does, so removals never shift an entry still to be
                  // visited; each bookmark is marshalled to ANSI memory for BookmarkValid and
                  // freed straight after.
                  for (I = this.FList.Count - 1; I >= 0; I--)
                  {
                      System.IntPtr BM = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(this.FList[I].ToString());
                      bool Valid;
                      try {
                          Valid = DataSet.BookmarkValid(BM);
                      } finally {
                          System.Runtime.InteropServices.Marshal.FreeHGlobal(BM);
                      }
                      if (!Valid)
                      {
                          Result = true;
                          this.FList.Delete(I);
                      }
                  }
              } finally {
                  // Runs even if a check throws; the grid is repainted only when entries were
                  // dropped.
                  DataSet.UpdateCursorPos();
                  if (Result) this.FGrid.Invalidate();
              }
              return Result;
    }
    
    [System.ComponentModel.BrowsableAttribute(false)]
    public int Count {
      get {
        return this.GetCount();
              }
    }
    
    [System.ComponentModel.BrowsableAttribute(false)]
    public bool CurrentRowSelected {
      get {
        return this.GetCurrentRowSelected();
              } set {
                  this.SetCurrentRowSelected(value);
              }
    }
    
    /// <summary>Default member of TBookmarkList class.</summary>
    [System.Runtime.CompilerServices.IndexerName("Items")] [System.ComponentModel.BrowsableAttribute(false)] public string this[int Index] {
      get {
        return this.GetItem(Index);
              }
    }
    
    public void Free() { Elrevia.Delphi.System.TObjectHelper.Free(this); }
    public Elrevia.Delphi.System.DelphiClass ClassType() { return Elrevia.Delphi.System.TObjectHelper.ClassType(this); }
    public static System.String ClassName(BookmarkListClass Self) { return Elrevia.Delphi.System.TObjectHelper.ClassName(Self); }
    public static bool ClassNameIs(BookmarkListClass Self, [System.Runtime.InteropServices.In] System.String Name) { return Elrevia.Delphi.System.TObjectHelper.ClassNameIs(Self, Name); }
    public static Elrevia.Delphi.System.DelphiClass ClassParent(BookmarkListClass Self) { return Elrevia.Delphi.System.TObjectHelper.ClassParent(Self); }
    public static System.Type ClassInfo(BookmarkListClass Self) { return Elrevia.Delphi.System.TObjectHelper.ClassInfo(Self); }
    public static bool InheritsFrom(BookmarkListClass Self, Elrevia.Delphi.System.DelphiClass AClass) { return Elrevia.Delphi.System.TObjectHelper.InheritsFrom(Self, AClass); }
    public static System.Reflection.MemberInfo MethodAddress(BookmarkListClass Self, [System.Runtime.InteropServices.In] System.String AName) { return Elrevia.Delphi.System.TObjectHelper.MethodAddress(Self, AName); }
    public static System.String MethodName(BookmarkListClass Self, System.Reflection.MemberInfo ACode) { return Elrevia.Delphi.System.TObjectHelper.MethodName(Self, ACode); }
    public System.Object FieldAddress([System.Runtime.InteropServices.In] System.String AName) { return Elrevia.Delphi.System.TObjectHelper.FieldAddress(this, AName); }
    public void Dispatch(ref System.Object Message) { Elrevia.Delphi.System.TObjectHelper.Dispatch(this, ref Message); }
    /// <summary>
    /// Forces the unit's class constructor to run before this class is first used.
    /// </summary>
    static TBookmarkList() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBGrids.Unit).TypeHandle); }
    
    /// <summary>
    /// Class-reference object for TBookmarkList; CreateInstance builds a new list for a given grid.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.CLSCompliantAttribute(false)]
    public class BookmarkListClass : Elrevia.Delphi.System.DelphiClass
    {
      public static BookmarkListClass BookmarkListInstance;
      public BookmarkListClass() {
        this.FInstanceTypeHandle = typeof(TBookmarkList).TypeHandle;
      }
      
      static BookmarkListClass() {
        // Single shared instance, after which TBookmarkList's own class constructor is forced to
        // run.
        BookmarkListInstance = new BookmarkListClass();
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TBookmarkList).TypeHandle);
      }
      public virtual Object CreateInstance(TCustomDBGrid AGrid) { return new TBookmarkList(AGrid); }
    }
  }
}
