/*
 * Wraps a single unmanaged pointer, FPacket, in a class whose object-model helpers all forward to
 * TObjectHelper. Instance helpers such as Free, ClassType, FieldAddress and Dispatch pass the
 * object itself. The static ones take a metaclass object instead. The nested metaclass stores the
 * runtime type handle and builds new, empty wrappers. Its static constructor creates the singleton
 * metaclass and then forces the wrapper's class constructor, which in turn forces the Unit class
 * constructor. The effect is that unit-level setup always precedes use through the metaclass.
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

    /// <summary>
    /// TDataPacketWrapper.
    /// </summary>
    public class TDataPacketWrapper {

        [ComVisible(false)]
        [CLSCompliant(false)]
        public class DataPacketWrapperMetaclass : DelphiClass {

            public DataPacketWrapperMetaclass() {
                // TObjectHelper's metaclass overloads use this handle to know which class they are
                // asked about.
                FInstanceTypeHandle = typeof(TDataPacketWrapper).TypeHandle;
            }
            public static DataPacketWrapperMetaclass DataPacketWrapperMetaclassInstance;

            static DataPacketWrapperMetaclass() {
                // The singleton is created before the outer class constructor is forced, so it
                // exists even while that setup runs.
                DataPacketWrapperMetaclassInstance = new DataPacketWrapperMetaclass();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(
                    typeof(TDataPacketWrapper).TypeHandle
                );
            }
            /// <summary>
            /// The returned wrapper has FPacket equal to IntPtr.Zero until some other code assigns
            /// it.
            /// </summary>
            public virtual object CreateInstance() {
                return new TDataPacketWrapper();
            }
        }

        /// <summary>
        /// Nothing in this class allocates or releases what the pointer refers to, and Free only
        /// hands the object to TObjectHelper.
        /// </summary>
        internal IntPtr FPacket;

        static TDataPacketWrapper() {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        #region Methods

        public void Free() {
            TObjectHelper.Free(this);
        }

        public DelphiClass ClassType() {
            return TObjectHelper.ClassType(this);
        }

        public static string ClassName(TDataPacketWrapper.DataPacketWrapperMetaclass Self) {
            return TObjectHelper.ClassName(Self);
        }

        public static bool ClassNameIs(TDataPacketWrapper.DataPacketWrapperMetaclass Self, [In] string Name) {
            return TObjectHelper.ClassNameIs(Self, Name);
        }

        public static DelphiClass ClassParent(TDataPacketWrapper.DataPacketWrapperMetaclass Self) {
            return TObjectHelper.ClassParent(Self);
        }

        public static Type ClassInfo(TDataPacketWrapper.DataPacketWrapperMetaclass Self) {
            return TObjectHelper.ClassInfo(Self);
        }

        public static bool InheritsFrom(TDataPacketWrapper.DataPacketWrapperMetaclass Self, DelphiClass AClass) {
            return TObjectHelper.InheritsFrom(Self, AClass);
        }

        public static System.Reflection.MemberInfo MethodAddress(TDataPacketWrapper.DataPacketWrapperMetaclass Self, [In] string AName) {
            return TObjectHelper.MethodAddress(Self, AName);
        }

        public static string MethodName(TDataPacketWrapper.DataPacketWrapperMetaclass Self, System.Reflection.MemberInfo ACode) {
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
