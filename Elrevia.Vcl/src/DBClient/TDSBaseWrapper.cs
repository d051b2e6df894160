/*
 * Holds an IDSBase reference and a calc-fields flag, and gives the class an object model in which
 * every helper (Free, ClassType, ClassName and the rest) forwards to TObjectHelper. Instance
 * helpers pass the object itself. Static helpers pass a metaclass object instead. The nested
 * metaclass records the wrapper's runtime type and builds new wrappers through CreateInstance. The
 * static constructors chain so that touching the metaclass runs the class constructor, which runs
 * the Unit class constructor, so unit-level setup is done before any wrapper is used.
 */
namespace Elrevia.Vcl.DBClient {
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    using Elrevia.Delphi;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl;
    using Elrevia.Vcl.SysUtils;
    using Elrevia.Vcl.Classes;
    using Elrevia.Vcl.Db;
    using Elrevia.Vcl.DSIntf;

    /// <summary>
    /// TDSBaseWrapper.
    /// </summary>
    public class TDSBaseWrapper {

        [ComVisible(false)]
        [CLSCompliant(false)]
        public class DSBaseWrapperMetaclass : DelphiClass {

            public DSBaseWrapperMetaclass() {
                // The metaclass-based TObjectHelper calls work from this stored handle, so each
                // metaclass must set it to its own class.
                FInstanceTypeHandle = typeof(TDSBaseWrapper).TypeHandle;
            }
            public static DSBaseWrapperMetaclass DSBaseWrapperMetaclassInstance;

            static DSBaseWrapperMetaclass() {
                DSBaseWrapperMetaclassInstance = new DSBaseWrapperMetaclass();
                // Reading the singleton from outside means the outer class constructor, and
                // through it the Unit setup, has already run.
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(
                    typeof(TDSBaseWrapper).TypeHandle
                );
            }
            /// <summary>
            /// Virtual so a derived metaclass can build its own type. Here the new wrapper has a
            /// null FDSBase and a false FCalcFields.
            /// </summary>
            public virtual object CreateInstance() {
                return new TDSBaseWrapper();
            }
        }

        /// <summary>
        /// Internal and never assigned in this class, so other code in the assembly must set it
        /// before anything uses it.
        /// </summary>
        internal IDSBase FDSBase;
        internal bool FCalcFields;

        static TDSBaseWrapper() {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        #region Methods

        public void Free() {
            TObjectHelper.Free(this);
        }

        public DelphiClass ClassType() {
            return TObjectHelper.ClassType(this);
        }

        public static string ClassName(TDSBaseWrapper.DSBaseWrapperMetaclass Self) {
            return TObjectHelper.ClassName(Self);
        }

        public static bool ClassNameIs(TDSBaseWrapper.DSBaseWrapperMetaclass Self, [In] string Name) {
            return TObjectHelper.ClassNameIs(Self, Name);
        }

        public static DelphiClass ClassParent(TDSBaseWrapper.DSBaseWrapperMetaclass Self) {
            return TObjectHelper.ClassParent(Self);
        }

        public static Type ClassInfo(TDSBaseWrapper.DSBaseWrapperMetaclass Self) {
            return TObjectHelper.ClassInfo(Self);
        }

        public static bool InheritsFrom(TDSBaseWrapper.DSBaseWrapperMetaclass Self, DelphiClass AClass) {
            return TObjectHelper.InheritsFrom(Self, AClass);
        }

        public static System.Reflection.MemberInfo MethodAddress(TDSBaseWrapper.DSBaseWrapperMetaclass Self, [In] string AName) {
            return TObjectHelper.MethodAddress(Self, AName);
        }

        public static string MethodName(TDSBaseWrapper.DSBaseWrapperMetaclass Self, System.Reflection.MemberInfo ACode) {
            return TObjectHelper.MethodName(Self, ACode);
        }

        public object FieldAddress([In] string AName) {
            return TObjectHelper.FieldAddress(this, AName);
        }

        public void Dispatch(ref object Message) {
            TObjectHelper.Dispatch(this, ref Message);
        }

        #endregion
    }
}
