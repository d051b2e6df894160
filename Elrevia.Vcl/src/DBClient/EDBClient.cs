/*
 * Defines a database error that carries a numeric error code alongside its message. A nested
 * metaclass describes the type, links it to its parent's class info and can build new instances
 * from a message and a code.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Resources;
using Elrevia.Vcl;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.SysUtils;
using Elrevia.Delphi.Contnrs;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.DBConsts;

namespace Elrevia.Vcl.DBClient
{
  public class EDBClient : EDatabaseError
  {
    internal ushort FErrorCode = 0 ;
    /// <summary>
    /// The code is stored exactly as given. Zero is only the field's initial value, and the
    /// constructor always replaces it.
    /// </summary>
    public EDBClient( string Message, ushort ErrorCode ) : base( Message ) => FErrorCode = ErrorCode ;
    #region Error Code
    /// <summary>
    /// Hidden from property browsers. The code is read-only once the error has been constructed.
    /// </summary>
    [Browsable(false)]
    public ushort ErrorCode
    {
      get
      {
        return FErrorCode ;
      }
    }
    #endregion
    #region Static constructor to initialize the class.
    /// <summary>
    /// Makes Unit's type initializer run before this class is first used.
    /// </summary>
    static EDBClient()
    {
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor( typeof( Unit ).TypeHandle ) ;
    }

    #pragma warning disable 1591

    [ComVisible(false), CLSCompliant(false)]
    public class EDBClientClassInfo : EDatabaseError.EDatabaseErrorClass
    {
      public static EDBClient.EDBClientClassInfo Instance15 ;
      public EDBClientClassInfo()
      {
        FInstanceTypeHandle = typeof( EDBClient ).TypeHandle ;
        FClassParent = EDatabaseError.EDatabaseErrorClass.Instance ;
      }
      #region Static constructor to initialize the class metaclass.
      static EDBClientClassInfo()
      {
        // The shared metaclass instance is created before EDBClient's own type initializer is
        // triggered.
        EDBClient.EDBClientClassInfo.Instance15 = new EDBClient.EDBClientClassInfo()  ;
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor( typeof( EDBClient ).TypeHandle ) ;
      }
      #endregion
      /// <summary>
      /// Factory used through the metaclass, so callers can create the error without naming the
      /// concrete type.
      /// </summary>
      public virtual object CreateInstance( string Message, ushort ErrorCode ) => new EDBClient( Message, ErrorCode ) ;
    }

    #pragma warning restore 1591

    #endregion
  }
}
