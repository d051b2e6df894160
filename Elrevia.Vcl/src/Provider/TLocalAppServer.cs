/*
 * Answers IAppServer calls by forwarding each one to a single provider held in FProvider. Every
 * explicit interface member calls its protected internal counterpart, which passes the arguments
 * (minus ProviderName) on to the provider and returns its result. One constructor wraps a given
 * provider, another builds a TDataSetProvider around a dataset and owns it, and the parameterless
 * one leaves FProvider null. Dispose frees the provider only when this instance created it.
 * ServerClassRef supplies a class reference with factory methods matching the three constructors.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Elrevia.Vcl;
using Elrevia.Vcl.SysInit;
using Elrevia.Vcl.OleAuto;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Midas;
using Elrevia.Vcl.DSIntf;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Provider;

namespace Elrevia.Vcl.Provider
{
  public class TLocalAppServer : IAppServer, IDisposable
  {
    /// <summary>
    /// Target of every forwarding call; it stays null after the parameterless constructor, so those
    /// calls would throw NullReferenceException until it is assigned.
    /// </summary>
    internal TCustomProvider FProvider;
    /// <summary>
    /// True only when the dataset constructor built the provider; Dispose frees the provider only
    /// when this is set.
    /// </summary>
    internal Boolean FProviderCreated;
    /// <summary>
    /// Set by Dispose so that later calls to it do nothing.
    /// </summary>
    protected internal Boolean Disposed_;

    [return:OleVariant]
    protected internal Object AS_ApplyUpdates( [In] String ProviderName, [OleVariant]Object Delta, Int32 MaxErrors, out Int32 ErrorCount, [OleVariant]ref Object OwnerData)
    {
      // ProviderName is ignored here and in the other AS_ methods, so any name reaches the same
      // provider.
      return FProvider.ApplyUpdates(Delta, MaxErrors, out ErrorCount, ref OwnerData);
    }
    Object IAppServer.AS_ApplyUpdates(String ProviderName, Object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref Object OwnerData)
    {
      return this.AS_ApplyUpdates( ProviderName,  Delta,  MaxErrors, out  ErrorCount, ref  OwnerData);
    }

    protected internal TVarArrayData AS_GetRecords( [In] String ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, [In] String CommandText, [OleVariant]ref Object Params, [OleVariant]ref Object OwnerData)
    {
      // The provider returns a variant, which is converted here to the TVarArrayData that the
      // interface signature requires.
      return Elrevia.Vcl.DSIntf.Unit.VarToVarArrayData(FProvider.GetRecords(Count, out RecsOut, Options, CommandText, ref Params, ref OwnerData));
    }
    TVarArrayData IAppServer.AS_GetRecords(String ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, String CommandText, ref Object Params, ref Object OwnerData)
    {
      return this.AS_GetRecords( ProviderName,  Count, out  RecsOut,  Options,  CommandText, ref  Params, ref  OwnerData);
    }

    [return:OleVariant]
    protected internal Object AS_DataRequest( [In] String ProviderName, [OleVariant]Object Data)
    {
      return FProvider.DataRequest(Data);
    }
    Object IAppServer.AS_DataRequest(String ProviderName, Object Data)
    {
      return this.AS_DataRequest( ProviderName,  Data);
    }

    [return:OleVariant]
    protected internal virtual Object AS_GetProviderNames()
    {
      Object Result = null;
      // No list of names is built; callers always get a Null variant whatever the provider holds.
      Result = Elrevia.Vcl.Variants.Unit.Null();
      return Result;
    }
    Object IAppServer.AS_GetProviderNames()
    {
      return this.AS_GetProviderNames();
    }

    [return:OleVariant]
    protected internal Object AS_GetParams( [In] String ProviderName, [OleVariant]ref Object OwnerData)
    {
      return FProvider.GetParams(ref OwnerData);
    }
    Object IAppServer.AS_GetParams(String ProviderName, ref Object OwnerData)
    {
      return this.AS_GetParams( ProviderName, ref  OwnerData);
    }

    [return:OleVariant]
    protected internal Object AS_RowRequest( [In] String ProviderName, [OleVariant]Object Row, Int32 RequestType, [OleVariant]ref Object OwnerData)
    {
      return FProvider.RowRequest(Row, RequestType, ref OwnerData);
    }
    Object IAppServer.AS_RowRequest(String ProviderName, Object Row, Int32 RequestType, ref Object OwnerData)
    {
      return this.AS_RowRequest( ProviderName,  Row,  RequestType, ref  OwnerData);
    }

    protected internal void AS_Execute( [In] String ProviderName, [In] String CommandText, [OleVariant]ref Object Params, [OleVariant]ref Object OwnerData)
    {
      FProvider.Execute(CommandText, ref Params, ref OwnerData);
    }
    void IAppServer.AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
    {
      this.AS_Execute( ProviderName,  CommandText, ref  Params, ref  OwnerData);
    }

    [return:HRESULT]
    protected internal Int32 InterfaceSupportsErrorInfo([In] Guid iid)
    {
      // Follows HRESULT convention: 0 (S_OK) when iid matches this fixed interface ID, 1 (S_FALSE)
      // for any other ID.
      if (Elrevia.Vcl.SysUtils.Unit.IsEqualGUID(Elrevia.Vcl.SysUtils.Unit.StringToGUID("1AEFCC20-7A24-11D2-98B0-C69BEB4B5B6D"), iid)) return 0;
      else return 1;
    }

    public TLocalAppServer(TCustomProvider AProvider)
    {
      FProvider = AProvider;
    }

    public TLocalAppServer(TDataSet ADataset)
    {
      // Created with a null owner, so nothing else frees it; FProviderCreated below hands that job
      // to Dispose.
      FProvider = new TDataSetProvider(null);
      ((FProvider) as TDataSetProvider).DataSet = ADataset;
      FProviderCreated = true;
    }

    public TLocalAppServer()
    {
    }

    public void Free()
    {
      Elrevia.Delphi.System.TObjectHelper.Free(this);
    }

    public Elrevia.Delphi.System.DelphiClass ClassType()
    {
      return Elrevia.Delphi.System.TObjectHelper.ClassType(this);
    }

    public static String ClassName(ServerClassRef Self)
    {
      return Elrevia.Delphi.System.TObjectHelper.ClassName(Self);
    }

    public static Boolean ClassNameIs(ServerClassRef Self, [In] String Name)
    {
      return Elrevia.Delphi.System.TObjectHelper.ClassNameIs(Self, Name);
    }

    public static Elrevia.Delphi.System.DelphiClass ClassParent(ServerClassRef Self)
    {
      return Elrevia.Delphi.System.TObjectHelper.ClassParent(Self);
    }

    public static Type ClassInfo(ServerClassRef Self)
    {
      return Elrevia.Delphi.System.TObjectHelper.ClassInfo(Self);
    }

    public static Boolean InheritsFrom(ServerClassRef Self, Elrevia.Delphi.System.DelphiClass AClass)
    {
      return Elrevia.Delphi.System.TObjectHelper.InheritsFrom(Self, AClass);
    }

    public static System.Reflection.MemberInfo MethodAddress(ServerClassRef Self, [In] String AName)
    {
      return Elrevia.Delphi.System.TObjectHelper.MethodAddress(Self, AName);
    }

    public static String MethodName(ServerClassRef Self, System.Reflection.MemberInfo ACode)
    {
      return Elrevia.Delphi.System.TObjectHelper.MethodName(Self, ACode);
    }

    public Object FieldAddress([In] String AName)
    {
      return Elrevia.Delphi.System.TObjectHelper.FieldAddress(this, AName);
    }

    public void Dispatch(ref Object Message)
    {
      Elrevia.Delphi.System.TObjectHelper.Dispatch(this, ref Message);
    }

    [ComVisible(false)]
    [CLSCompliant(false)]
    public class ServerClassRef : Elrevia.Delphi.System.DelphiClass
    {
      /// <summary>
      /// Shared class reference, so callers can reach the factory methods without creating their
      /// own.
      /// </summary>
      public static ServerClassRef Instance = new ServerClassRef();

      public ServerClassRef() : base()
      {
        // Ties this class reference to TLocalAppServer, so the inherited helpers report on that
        // type.
        FInstanceTypeHandle = typeof(TLocalAppServer).TypeHandle;
      }

      static ServerClassRef()
      {
        // Makes sure TLocalAppServer's static constructor, and through it Unit's, has run before
        // the class reference is used.
        RuntimeHelpers.RunClassConstructor(typeof(TLocalAppServer).TypeHandle);
      }

      /// <summary>
      /// Virtual factories let a derived class reference create a derived server through the same
      /// calls.
      /// </summary>
      public virtual Object CreateFromProvider( TCustomProvider AProvider)
      {
        return new TLocalAppServer(AProvider);
      }

      public virtual Object CreateFromDataset( TDataSet ADataset)
      {
        return new TLocalAppServer(ADataset);
      }

      public virtual Object CreateDefault()
      {
        return new TLocalAppServer();
      }
    }

    static TLocalAppServer()
    {
      // Runs Unit's static initialization before any instance of this class is used.
      RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
    }

    public virtual void Dispose()
    {
      // A second call falls through without freeing anything.
      if (!Disposed_)
      {
        // A provider passed in by the caller is not freed; its lifetime stays with the caller.
        if (FProviderCreated)
        {
          {
            // FreeAndNil takes a ref Object, so the provider goes through a local: for example,
            // after the call a is null, and that null is stored back into FProvider.
            Object a = FProvider as Object;
            Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref a);
            FProvider = a as TCustomProvider;
          }
        }
        // Set whether or not a provider was freed, so ownership is decided only once.
        Disposed_ = true;
      }
    }
  }
}
