/*
 * Serves as the base exception type for safe-array failures, carrying an integer result code
 * alongside the usual message. Its static helpers pass a metaclass to ExceptionHelper or
 * TObjectHelper, so the exception class comes from that argument. The class the call is written
 * against does not decide it. The nested metaclass's virtual factory methods build this class, and
 * the bounds and locked subclasses override each of them to build their own type. Static
 * constructors chain through the exception class into the Unit class constructor, so unit setup
 * runs before any of these are used.
 */
namespace Elrevia.Vcl.WinUtils {
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    using Elrevia.Delphi;
    using Elrevia.Vcl.SysUtils;
    using Elrevia.Vcl;
    using Elrevia.Delphi.System;

    /// <summary>
    /// ESafeArrayError.
    /// </summary>
    internal partial class ESafeArrayError : System.Exception {

        /// <summary>
        /// Backs ErrorCode. It is zero on the message-only constructors, which do not touch it.
        /// </summary>
        internal int FErrorCode;

        /// <summary>
        /// Hidden from designers and browsers. The HRESULT attributes on the getter's return and
        /// the setter's parameter mark the plain integer as a result code.
        /// </summary>
        [Browsable(false)]
        public int ErrorCode {
            [return: Elrevia.Vcl.Windows.HRESULT]
            get {
                return FErrorCode;
            }
            [param: Elrevia.Vcl.Windows.HRESULT]
            set {
                FErrorCode = value;
            }
        }

        static ESafeArrayError() {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public ESafeArrayError() {
        }

        public ESafeArrayError(string message) : base(message) {
        }

        public ESafeArrayError(string message, System.Exception innerException) : base(message, innerException) {
        }

        /// <summary>
        /// Static, so Self alone decides which exception class the formatted message goes into.
        /// Passing a subclass metaclass is how a caller gets a subclass.
        /// </summary>
        public static System.Exception CreateFmt(ESafeArrayError.SafeArrayErrorMetaclass Self, [In] string Msg, [In] params object[] Args) {
            return ExceptionHelper.CreateFmt(Self, Msg, Args);
        }

        /// <summary>
        /// Like CreateFmt, except the message is used as given and a help context is attached
        /// instead of format arguments.
        /// </summary>
        public static System.Exception CreateHelp(ESafeArrayError.SafeArrayErrorMetaclass Self, [In] string Msg, int AHelpContext) {
            return ExceptionHelper.CreateHelp(Self, Msg, AHelpContext);
        }

        /// <summary>
        /// Combines both: Args are formatted into Msg and the help context is attached. Args is an
        /// ordinary array here, not params.
        /// </summary>
        public static System.Exception CreateFmtHelp(ESafeArrayError.SafeArrayErrorMetaclass Self, [In] string Msg, [In] object[] Args, int AHelpContext) {
            return ExceptionHelper.CreateFmtHelp(Self, Msg, Args, AHelpContext);
        }

        public void Free() {
            TObjectHelper.Free(this);
        }

        public DelphiClass ClassType() {
            return TObjectHelper.ClassType(this);
        }

        public static string ClassName(ESafeArrayError.SafeArrayErrorMetaclass Self) {
            return TObjectHelper.ClassName(Self);
        }

        public static bool ClassNameIs(ESafeArrayError.SafeArrayErrorMetaclass Self, [In] string Name) {
            return TObjectHelper.ClassNameIs(Self, Name);
        }

        public static DelphiClass ClassParent(ESafeArrayError.SafeArrayErrorMetaclass Self) {
            return TObjectHelper.ClassParent(Self);
        }

        public static Type ClassInfo(ESafeArrayError.SafeArrayErrorMetaclass Self) {
            return TObjectHelper.ClassInfo(Self);
        }

        public static bool InheritsFrom(ESafeArrayError.SafeArrayErrorMetaclass Self, DelphiClass AClass) {
            return TObjectHelper.InheritsFrom(Self, AClass);
        }

        public static System.Reflection.MemberInfo MethodAddress(ESafeArrayError.SafeArrayErrorMetaclass Self, [In] string AName) {
            return TObjectHelper.MethodAddress(Self, AName);
        }

        public static string MethodName(ESafeArrayError.SafeArrayErrorMetaclass Self, System.Reflection.MemberInfo ACode) {
            return TObjectHelper.MethodName(Self, ACode);
        }

        public object FieldAddress([In] string AName) {
            return TObjectHelper.FieldAddress(this, AName);
        }

        public void Dispatch(ref object Message) {
            TObjectHelper.Dispatch(this, ref Message);
        }

        /// <summary>
        /// Subclass metaclasses derive from this one, so one reference of this type can build any
        /// of the three exception classes.
        /// </summary>
        [ComVisible(false)]
        [CLSCompliant(false)]
        protected internal class SafeArrayErrorMetaclass : DelphiClass {

            public SafeArrayErrorMetaclass() {
                // Derived metaclasses overwrite this handle in their own constructors after this
                // one runs.
                FInstanceTypeHandle = typeof(ESafeArrayError).TypeHandle;
            }
            public static SafeArrayErrorMetaclass SafeArrayErrorMetaclassInstance;

            static SafeArrayErrorMetaclass() {
                SafeArrayErrorMetaclassInstance = new SafeArrayErrorMetaclass();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(
                    typeof(ESafeArrayError).TypeHandle
                );
            }
            /// <summary>
            /// Builds through the three-argument constructor. The bounds and locked metaclasses
            /// override this to keep the subclass type.
            /// </summary>
            public virtual object CreateFromResult([Elrevia.Vcl.Windows.HRESULT] int AResult, [In][DefaultParameterValue("")] string AMessage, [In][DefaultParameterValue((xp)0)] xp AHelpContext) {
                return new ESafeArrayError(AResult, AMessage, AHelpContext);
            }
            /// <summary>
            /// Each of these overloads matches one public constructor, and every subclass must
            /// override all of them or creation falls back to the base class.
            /// </summary>
            public virtual object CreateInstance() {
                return new ESafeArrayError();
            }
            public virtual object CreateInstance(string message) {
                return new ESafeArrayError(message);
            }
            public virtual object CreateInstance(string message, System.Exception innerException) {
                return new ESafeArrayError(message, innerException);
            }
        }
    }
}
