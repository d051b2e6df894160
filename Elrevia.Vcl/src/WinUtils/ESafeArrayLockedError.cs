/*
 * Marks a failure on a locked safe array as its own subclass of ESafeArrayError, with no fields or
 * logic added. Each of its constructors forwards directly to the base class. The nested metaclass
 * overrides all four factory methods to build this subclass. It also records the base metaclass
 * singleton as its class parent. Its static constructor makes the singleton and forces the
 * exception's class constructor, which runs the Unit setup.
 */
namespace Elrevia.Vcl.WinUtils {
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    using Elrevia.Delphi;
    using Elrevia.Vcl.SysUtils;
    using Elrevia.Vcl;
    using Elrevia.Delphi.System;

    /// <summary>
    /// ESafeArrayLockedError.
    /// </summary>
    internal class ESafeArrayLockedError : ESafeArrayError {

        static ESafeArrayLockedError() {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        /// <summary>
        /// Hands the result code, message and help context unchanged to the base constructor.
        /// </summary>
        public ESafeArrayLockedError([Elrevia.Vcl.Windows.HRESULT] int AResult, [In][DefaultParameterValue("")] string AMessage, [In][DefaultParameterValue((xp)0)] xp AHelpContext) : base(AResult, AMessage, AHelpContext) {
        }

        public ESafeArrayLockedError() {
        }

        public ESafeArrayLockedError(string message) : base(message) {
        }

        public ESafeArrayLockedError(string message, System.Exception innerException) : base(message, innerException) {
        }

        [ComVisible(false)]
        [CLSCompliant(false)]
        protected internal class SafeArrayLockedErrorMetaclass : ESafeArrayError.SafeArrayErrorMetaclass {

            public SafeArrayLockedErrorMetaclass() {
                FInstanceTypeHandle = typeof(ESafeArrayLockedError).TypeHandle;
                // Accessing the base singleton runs the base metaclass's static constructor first,
                // so the parent link is set to a live object.
                FClassParent = ESafeArrayError.SafeArrayErrorMetaclass.SafeArrayErrorMetaclassInstance;
            }
            public static SafeArrayLockedErrorMetaclass SafeArrayLockedErrorMetaclassInstance;

            static SafeArrayLockedErrorMetaclass() {
                // The singleton exists before the exception's class constructor is forced.
                SafeArrayLockedErrorMetaclassInstance = new SafeArrayLockedErrorMetaclass();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(
                    typeof(ESafeArrayLockedError).TypeHandle
                );
            }
            /// <summary>
            /// Overriding here means a caller holding this metaclass as a base reference still gets
            /// a locked error back.
            /// </summary>
            public override object CreateFromResult([Elrevia.Vcl.Windows.HRESULT] int AResult, [In][DefaultParameterValue("")] string AMessage, [In][DefaultParameterValue((xp)0)] xp AHelpContext) {
                return new ESafeArrayLockedError(AResult, AMessage, AHelpContext);
            }
            public override object CreateInstance() {
                return new ESafeArrayLockedError();
            }
            public override object CreateInstance(string message) {
                return new ESafeArrayLockedError(message);
            }
            public override object CreateInstance(string message, System.Exception innerException) {
                return new ESafeArrayLockedError(message, innerException);
            }
        }
    }
}
