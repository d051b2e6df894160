/*
 * List that backs TBookmarkList.FList and reports changes to the owning TBookmarkList passed to
 * its constructor. It calls the owner's BookmarksChanged so the owner's Find cache never returns a
 * stale index.
 */
using System;
namespace Elrevia.Vcl.DBGrids
{
  
  internal class TBookmarkNotifyList : Elrevia.Vcl.Classes.TList
  {
    internal TBookmarkList FBookmarkList;
    /// <summary>
    /// Every notification resets the owner's cache; the item and the action are not inspected.
    /// </summary>
    protected internal override void  Notify(System.Object Instance, Elrevia.Vcl.Classes.TListNotification Action) 
    {
      FBookmarkList.BookmarksChanged();
    }
    
    public TBookmarkNotifyList(TBookmarkList AList): base() {
      FBookmarkList = AList;
    }
    
    /// <summary>
    /// The cache is reset after the base list is emptied, on top of any notifications base.Clear
    /// raises.
    /// </summary>
    public override void Clear() {
              base.Clear();
              this.FBookmarkList.BookmarksChanged();
          }
    static TBookmarkNotifyList() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBGrids.Unit).TypeHandle); }
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.CLSCompliantAttribute(false)]
    protected internal class NotifyListClass : Elrevia.Vcl.Classes.TList.ListClass
    {
      public static NotifyListClass NotifyListInstance;
      public NotifyListClass() {
        this.FInstanceTypeHandle = typeof(TBookmarkNotifyList).TypeHandle;
        // The parent class reference is TList's shared instance.
        FClassParent = Elrevia.Vcl.Classes.TList.ListClass.ListInstance;
      }
      
      static NotifyListClass() {
        NotifyListInstance = new NotifyListClass();
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TBookmarkNotifyList).TypeHandle);
      }
      public virtual Object CreateInstance(TBookmarkList AList) { return new TBookmarkNotifyList(AList); }
    }
  }
}
