/*
 * Defines an exception type derived from EFilerError, paired with a nested metaclass object that
 * stores its runtime type handle and parent metaclass and creates instances through overridden
 * factory methods. The metaclass's static constructor triggers EWriteError's, which triggers
 * Unit's, so using either type sets up the ones it depends on.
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
  public class EWriteError : Elrevia.Vcl.Classes.EFilerError
  {
    [System.Runtime.InteropServices.ComVisible(false)]
    [System.CLSCompliant(false)]
    public class WriteErrorClass : Elrevia.Vcl.Classes.EFilerError.FilerErrorClass
    {
      /// <summary>
      /// Shared singleton assigned by the static constructor; null until that constructor has run.
      /// </summary>
      public static Elrevia.Vcl.Classes.EWriteError.WriteErrorClass Instance;
      public WriteErrorClass() : base()
      {
        FInstanceTypeHandle = typeof(Elrevia.Vcl.Classes.EWriteError).TypeHandle;
        // Points at the base metaclass singleton, mirroring the inheritance of EWriteError from
        // EFilerError.
        FClassParent = Elrevia.Vcl.Classes.EFilerError.FilerErrorClass.Instance;
      }
      static WriteErrorClass()
      {
        Instance = new Elrevia.Vcl.Classes.EWriteError.WriteErrorClass();
        // Runs EWriteError's static constructor explicitly, because building the metaclass never
        // instantiates EWriteError itself.
        RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.EWriteError).TypeHandle);
      }
      /// <summary>
      /// Factory overloads create an EWriteError from the metaclass alone, passing arguments to the
      /// matching constructor.
      /// </summary>
      public override System.Object CreateInstance()
      {
        return new Elrevia.Vcl.Classes.EWriteError();
      }
      public override System.Object CreateInstance(System.String message)
      {
        return new Elrevia.Vcl.Classes.EWriteError(message);
      }
      public override System.Object CreateInstance(System.String message, System.Exception innerException)
      {
        return new Elrevia.Vcl.Classes.EWriteError(message, innerException);
      }
    }
    static EWriteError()
    {
      // Forces Unit's static initialization before any EWriteError is constructed.
      RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
    }
    public EWriteError() : base()
    {
    }
    public EWriteError(System.String message) : base(message)
    {
    }
    public EWriteError(System.String message, System.Exception innerException) : base(message, innerException)
    {
    }
  }
}
