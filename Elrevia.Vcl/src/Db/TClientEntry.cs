/*
 * Pairs one client object with a single connect-change handler and adds Delphi-style class helpers
 * that forward to TObjectHelper. The event accessors store at most one handler: adding replaces
 * the stored handler, and removing clears it only for the same delegate instance. Static
 * constructors run Unit's, and then this type's, class initialization before use.
 */
#pragma warning disable 0169

using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using System.ComponentModel;
using Elrevia.Delphi;
using Elrevia.Vcl;
using Elrevia.Delphi.System;
namespace Elrevia.Vcl.Db
{
  public class TClientEntry
  {
    internal object FClient;
    internal TConnectChangeEvent FEvent;
    
    public TClientEntry([In] object AClient, [In] TConnectChangeEvent AEvent)
    {
      FClient = AClient;
      FEvent = AEvent;
    }
    
    static TClientEntry()
    {
      // Runs Unit's class constructor before any TClientEntry member is used.
      RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
    }
    
    [CLSCompliant(false), ComVisible(false)]
    public class EntryMetaclass : Elrevia.Delphi.System.DelphiClass
    {
      public static EntryMetaclass DefaultInstance;
      public EntryMetaclass() { FInstanceTypeHandle = typeof(TClientEntry).TypeHandle; }
      static EntryMetaclass()
      {
        DefaultInstance = new EntryMetaclass();
        // Touching the metaclass also runs TClientEntry's static constructor, and through it
        // Unit's.
        RuntimeHelpers.RunClassConstructor(typeof(TClientEntry).TypeHandle);
      }
      /// <summary>
      /// Virtual factory, so a derived metaclass can return a different entry type.
      /// </summary>
      public virtual object NewEntry([In] object AClient, [In] TConnectChangeEvent AEvent) { return new TClientEntry(AClient, AEvent); }
    }
    
    [BrowsableAttribute(false)]
    public object Client
    {
      get { return FClient; }
      set { FClient = value; }
    }
    
    /// <summary>
    /// Synchronized instance methods lock on this object, so these accessors and the event's add
    /// and remove run one at a time per entry.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public TConnectChangeEvent get_ConnectChangeEvent() { return FEvent; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void set_ConnectChangeEvent(TConnectChangeEvent Value) { FEvent = Value; }
    
    [BrowsableAttribute(false)]
    public event TConnectChangeEvent ConnectChangeEvent
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { set_ConnectChangeEvent(value); }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { if (object.ReferenceEquals(get_ConnectChangeEvent(), value)) set_ConnectChangeEvent(null); }
    }
    
    public void Free() { TObjectHelper.Free(this); }
    public Elrevia.Delphi.System.DelphiClass ClassType() { return TObjectHelper.ClassType(this); }
    public static string ClassName(TClientEntry.EntryMetaclass Self) { return TObjectHelper.ClassName(Self); }
    public static bool ClassNameIs(TClientEntry.EntryMetaclass Self, [In] string Name) { return TObjectHelper.ClassNameIs(Self, Name); }
    public static Elrevia.Delphi.System.DelphiClass ClassParent(TClientEntry.EntryMetaclass Self) { return TObjectHelper.ClassParent(Self); }
    public static System.Type ClassInfo(TClientEntry.EntryMetaclass Self) { return TObjectHelper.ClassInfo(Self); }
    public static bool InheritsFrom(TClientEntry.EntryMetaclass Self, Elrevia.Delphi.System.DelphiClass AClass) { return TObjectHelper.InheritsFrom(Self, AClass); }
    public static System.Reflection.MemberInfo MethodAddress(TClientEntry.EntryMetaclass Self, [In] string AName) { return TObjectHelper.MethodAddress(Self, AName); }
    public static string MethodName(TClientEntry.EntryMetaclass Self, System.Reflection.MemberInfo ACode) { return TObjectHelper.MethodName(Self, ACode); }
    public object FieldAddress([In] string AName) { return TObjectHelper.FieldAddress(this, AName); }
    public void Dispatch(ref object Message) { TObjectHelper.Dispatch(this, ref Message); }
  }
}
