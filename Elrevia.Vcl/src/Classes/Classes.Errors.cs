/*
 * Declares five exception types for stream, list, component-name, state and resource errors, each
 * built the same way: a nested DelphiClass metaclass with one static instance whose type handle
 * names the exception, three CreateInstance overloads matching the exception's three constructors,
 * and a static CreateFmt that builds a formatted exception through ExceptionHelper. Touching a
 * metaclass runs its static constructor, which creates the instance and then forces the
 * exception's static constructor, which in turn forces the Classes Unit's, so using any of these
 * exceptions first readies the Classes, System and SysUtils units.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Classes
{
    /// <summary>
    /// Raised when a component stream cannot be read or written; EReadError and EWriteError derive from it.
    /// </summary>
    public class EFilerError : global::System.Exception
    {
        /// <summary>
        /// The attributes keep the metaclass out of COM and mark it as not CLS-compliant; neither
        /// changes how it is used from C#.
        /// </summary>
        [ComVisible(false), CLSCompliant(false)]
        public class FilerErrorClass : DelphiClass
        {
            /// <summary>
            /// Set once by the static constructor below; callers share this metaclass rather than
            /// creating their own.
            /// </summary>
            public static EFilerError.FilerErrorClass Instance;
            public FilerErrorClass()
            {
                // Records EFilerError as the type this metaclass describes.
                FInstanceTypeHandle = typeof(EFilerError).TypeHandle;
                
            }
            static FilerErrorClass()
            {
                // Instance is assigned before the exception's static constructor is run, so it is
                // already set while that chain continues.
                Instance = new EFilerError.FilerErrorClass();
                RuntimeHelpers.RunClassConstructor(typeof(EFilerError).TypeHandle);
            }
            /// <summary>
            /// Overrides the parameterless DelphiClass factory; the two overloads below add a
            /// message and an inner exception and, being virtual, can be overridden by a derived
            /// metaclass.
            /// </summary>
            public override object CreateInstance() { return new EFilerError(); }
            public virtual object CreateInstance(string message) { return new EFilerError(message); }
            public virtual object CreateInstance(string message, global::System.Exception innerException) { return new EFilerError(message, innerException); }
        }
        static EFilerError()
        {
            // Runs the Classes Unit static constructor at most once per process, whichever
            // exception or metaclass is touched first.
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
        }
        /// <summary>
        /// The three constructors pass straight to System.Exception, matching the three
        /// CreateInstance overloads one for one.
        /// </summary>
        public EFilerError() : base() { }
        public EFilerError(string message) : base(message) { }
        public EFilerError(string message, global::System.Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Passes the metaclass, format and arguments to ExceptionHelper.CreateFmt and returns its
        /// result; nothing is thrown by this method itself.
        /// </summary>
        public static global::System.Exception CreateFmt(EFilerError.FilerErrorClass Self, string Msg, params object[] Args) => ExceptionHelper.CreateFmt(Self, Msg, Args);
    }

    /// <summary>
    /// Raised for a list index or capacity out of range and for a duplicate in a sorted list.
    /// </summary>
    public class EListError : global::System.Exception
    {
        /// <summary>
        /// fk is EListError's metaclass, built like FilerErrorClass; its single instance is held in
        /// anz.
        /// </summary>
        [ComVisible(false), CLSCompliant(false)]
        public class fk : DelphiClass
        {
            public static EListError.fk anz;
            public fk()
            {
                FInstanceTypeHandle = typeof(EListError).TypeHandle;
                
            }
            static fk()
            {
                // As for EFilerError: anz is set first, then EListError's static constructor is
                // forced.
                anz = new EListError.fk();
                RuntimeHelpers.RunClassConstructor(typeof(EListError).TypeHandle);
            }
            public override object CreateInstance() { return new EListError(); }
            public virtual object CreateInstance(string message) { return new EListError(message); }
            public virtual object CreateInstance(string message, global::System.Exception innerException) { return new EListError(message, innerException); }
        }
        static EListError()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
        }
        public EListError() : base() { }
        public EListError(string message) : base(message) { }
        public EListError(string message, global::System.Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Takes an fk, so only EListError's metaclass, or one derived from it, can be passed.
        /// </summary>
        public static global::System.Exception CreateFmt(EListError.fk Self, string Msg, params object[] Args) => ExceptionHelper.CreateFmt(Self, Msg, Args);
    }

    /// <summary>
    /// Raised for an invalid or duplicate component name.
    /// </summary>
    public class EComponentError : global::System.Exception
    {
        /// <summary>
        /// Same pattern as FilerErrorClass, for EComponentError.
        /// </summary>
        [ComVisible(false), CLSCompliant(false)]
        public class ComponentErrorClass : DelphiClass
        {
            public static EComponentError.ComponentErrorClass Instance;
            public ComponentErrorClass()
            {
                FInstanceTypeHandle = typeof(EComponentError).TypeHandle;
                
            }
            static ComponentErrorClass()
            {
                Instance = new EComponentError.ComponentErrorClass();
                // Forces EComponentError's static constructor after Instance is set, so the
                // Classes unit is ready once the metaclass is used.
                RuntimeHelpers.RunClassConstructor(typeof(EComponentError).TypeHandle);
            }
            public override object CreateInstance() { return new EComponentError(); }
            public virtual object CreateInstance(string message) { return new EComponentError(message); }
            public virtual object CreateInstance(string message, global::System.Exception innerException) { return new EComponentError(message, innerException); }
        }
        static EComponentError()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
        }
        public EComponentError() : base() { }
        public EComponentError(string message) : base(message) { }
        public EComponentError(string message, global::System.Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Delegates like the other CreateFmt methods, typed to this exception's own metaclass.
        /// </summary>
        public static global::System.Exception CreateFmt(EComponentError.ComponentErrorClass Self, string Msg, params object[] Args) => ExceptionHelper.CreateFmt(Self, Msg, Args);
    }

    /// <summary>
    /// Raised for an operation that the object's state does not allow.
    /// </summary>
    public class EInvalidOperation : global::System.Exception
    {
        /// <summary>
        /// Same pattern for EInvalidOperation; its CreateInstance overloads mirror the three public
        /// constructors.
        /// </summary>
        [ComVisible(false), CLSCompliant(false)]
        public class InvalidOperationClass : DelphiClass
        {
            public static EInvalidOperation.InvalidOperationClass Instance;
            public InvalidOperationClass()
            {
                FInstanceTypeHandle = typeof(EInvalidOperation).TypeHandle;
                
            }
            static InvalidOperationClass()
            {
                Instance = new EInvalidOperation.InvalidOperationClass();
                RuntimeHelpers.RunClassConstructor(typeof(EInvalidOperation).TypeHandle);
            }
            public override object CreateInstance() { return new EInvalidOperation(); }
            public virtual object CreateInstance(string message) { return new EInvalidOperation(message); }
            public virtual object CreateInstance(string message, global::System.Exception innerException) { return new EInvalidOperation(message, innerException); }
        }
        static EInvalidOperation()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
        }
        public EInvalidOperation() : base() { }
        public EInvalidOperation(string message) : base(message) { }
        public EInvalidOperation(string message, global::System.Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Typed to InvalidOperationClass, so the compiler rejects another exception's metaclass
        /// here.
        /// </summary>
        public static global::System.Exception CreateFmt(EInvalidOperation.InvalidOperationClass Self, string Msg, params object[] Args) => ExceptionHelper.CreateFmt(Self, Msg, Args);
    }

    /// <summary>
    /// Raised when the system runs out of a resource (handles, lines of a list control).
    /// </summary>
    public class EOutOfResources : global::System.Exception
    {
        /// <summary>
        /// Same pattern for EOutOfResources.
        /// </summary>
        [ComVisible(false), CLSCompliant(false)]
        public class OutOfResourcesClass : DelphiClass
        {
            public static EOutOfResources.OutOfResourcesClass Instance;
            public OutOfResourcesClass()
            {
                FInstanceTypeHandle = typeof(EOutOfResources).TypeHandle;
                
            }
            static OutOfResourcesClass()
            {
                // Created once per process by this static constructor, like the other four
                // metaclass instances.
                Instance = new EOutOfResources.OutOfResourcesClass();
                RuntimeHelpers.RunClassConstructor(typeof(EOutOfResources).TypeHandle);
            }
            public override object CreateInstance() { return new EOutOfResources(); }
            public virtual object CreateInstance(string message) { return new EOutOfResources(message); }
            public virtual object CreateInstance(string message, global::System.Exception innerException) { return new EOutOfResources(message, innerException); }
        }
        static EOutOfResources()
        {
            // As in each class here, this static constructor only forces the Classes Unit static
            // constructor.
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
        }
        public EOutOfResources() : base() { }
        public EOutOfResources(string message) : base(message) { }
        public EOutOfResources(string message, global::System.Exception innerException) : base(message, innerException) { }
        public static global::System.Exception CreateFmt(EOutOfResources.OutOfResourcesClass Self, string Msg, params object[] Args) => ExceptionHelper.CreateFmt(Self, Msg, Args);
    }
}
