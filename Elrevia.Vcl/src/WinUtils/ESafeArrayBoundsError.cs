/*
 * Marks a safe-array bounds failure as its own subclass of ESafeArrayError, adding no state of its
 * own. Each of its constructors passes straight to the base class. The nested metaclass overrides
 * every factory method so that creating through it yields this subclass. It also links to the base
 * metaclass as its class parent. Its static constructor forces the exception's class constructor,
 * and that constructor runs the Unit setup.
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
    /// ESafeArrayBoundsError.
    /// </summary>
    internal class ESafeArrayBoundsError : ESafeArrayError {

        static ESafeArrayBoundsError() {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        /// <summary>
        /// Takes a result code, a message and a help context and hands all three unchanged to the
        /// base constructor.
        /// </summary>
        public ESafeArrayBoundsError([Elrevia.Vcl.Windows.HRESULT] int AResult, [In][DefaultParameterValue("")] string AMessage, [In][DefaultParameterValue((xp)0)] xp AHelpContext) : base(AResult, AMessage, AHelpContext) {
        }

        public ESafeArrayBoundsError() {
        }

        public ESafeArrayBoundsError(string message) : base(message) {
        }

        public ESafeArrayBoundsError(string message, System.Exception innerException) : base(message, innerException) {
        }

        [ComVisible(false)]
        [CLSCompliant(false)]
        protected internal class SafeArrayBoundsErrorMetaclass : ESafeArrayError.SafeArrayErrorMetaclass {

            public SafeArrayBoundsErrorMetaclass() {
                FInstanceTypeHandle = typeof(ESafeArrayBoundsError).TypeHandle;
                // Reading the base singleton triggers the base metaclass's static constructor
                // first, so this parent link is never null.
                FClassParent = ESafeArrayError.SafeArrayErrorMetaclass.SafeArrayErrorMetaclassInstance;
            }
            public static SafeArrayBoundsErrorMetaclass SafeArrayBoundsErrorMetaclassInstance;

            static SafeArrayBoundsErrorMetaclass() {
                // The singleton is created before the exception's class constructor is forced.
                SafeArrayBoundsErrorMetaclassInstance = new SafeArrayBoundsErrorMetaclass();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(
                    typeof(ESafeArrayBoundsError).TypeHandle
                );
            }
            /// <summary>
            /// Overrides the base factory so code holding only a base metaclass reference still
            /// gets this subclass.
            /// </summary>
            public override object CreateFromResult([Elrevia.Vcl.Windows.HRESULT] int AResult, [In][DefaultParameterValue("")] string AMessage, [In][DefaultParameterValue((xp)0)] xp AHelpContext) {
                return new ESafeArrayBoundsError(AResult, AMessage, AHelpContext);
            }
            public override object CreateInstance() {
                return new ESafeArrayBoundsError();
            }
            public override object CreateInstance(string message) {
                return new ESafeArrayBoundsError(message);
            }
            public override object CreateInstance(string message, System.Exception innerException) {
                return new ESafeArrayBoundsError(message, innerException);
            }
        }
    }
}
