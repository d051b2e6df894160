/*
 * Defines an exception type derived from EFilerError, together with a nested metaclass object that
 * records its runtime type handle and parent metaclass and builds instances through virtual
 * factory overloads. Initialization is chained: the metaclass's static constructor runs
 * EReadError's, which in turn runs Unit's.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.SysUtils;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Elrevia.Vcl.Classes
{
  public class EReadError : Elrevia.Vcl.Classes.EFilerError
  {
    [System.Runtime.InteropServices.ComVisible(false)]
    [System.CLSCompliant(false)]
    public class ReadErrorClass : Elrevia.Vcl.Classes.EFilerError.FilerErrorClass
    {
      /// <summary>
      /// Singleton set once by the static constructor below; it stays null until that constructor
      /// has run.
      /// </summary>
      public static Elrevia.Vcl.Classes.EReadError.ReadErrorClass Instance;
      public ReadErrorClass() : base()
      {
        FInstanceTypeHandle = typeof(Elrevia.Vcl.Classes.EReadError).TypeHandle;
        // Links to the base metaclass singleton, so the metaclass chain mirrors EReadError
        // deriving from EFilerError.
        FClassParent = Elrevia.Vcl.Classes.EFilerError.FilerErrorClass.Instance;
      }
      static ReadErrorClass()
      {
        Instance = new Elrevia.Vcl.Classes.EReadError.ReadErrorClass();
        // Creating the metaclass does not construct an EReadError, so this explicitly forces that
        // type's static setup to run.
        RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.EReadError).TypeHandle);
      }
      /// <summary>
      /// Lets code holding only the metaclass object create the matching exception, each overload
      /// forwarding to the same-shaped constructor.
      /// </summary>
      public override System.Object CreateInstance()
      {
        return new Elrevia.Vcl.Classes.EReadError();
      }
      public override System.Object CreateInstance(System.String message)
      {
        return new Elrevia.Vcl.Classes.EReadError(message);
      }
      public override System.Object CreateInstance(System.String message, System.Exception innerException)
      {
        return new Elrevia.Vcl.Classes.EReadError(message, innerException);
      }
    }
    static EReadError()
    {
      // Guarantees Unit's static initialization has run before any EReadError exists.
      RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
    }
    public EReadError() : base()
    {
    }
    public EReadError(System.String message) : base(message)
    {
    }
    public EReadError(System.String message, System.Exception innerException) : base(message, innerException)
    {
    }
  }
}
