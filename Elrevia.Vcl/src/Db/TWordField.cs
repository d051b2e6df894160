/*
 * Specializes the integer field for unsigned 16-bit values stored in a two-byte unmanaged buffer.
 * The constructor sets ftWord and a default range of 0 to 65535, which SetAsInteger checks against
 * unless MinValue or MaxValue is nonzero. A nested factory creates instances.
 */
namespace Elrevia.Vcl.Db {
    public class TWordField : TIntegerField {
        protected internal override int GetDataSize() => 2;
        /// <summary>
        /// Only the low 16 bits are written as a short, so 65535 is stored as -1 and read back as
        /// 65535 by GetValue.
        /// </summary>
        protected internal override void SetAsInteger(int Value) {
            if (FMinValue != 0 || FMaxValue != 0) CheckRange(Value, FMinValue, FMaxValue); else CheckRange(Value, FMinRange, FMaxRange);
            nint Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(2);
            try {
                System.Runtime.InteropServices.Marshal.WriteInt16(Buffer, unchecked((short)Value));
                SetData(Buffer, true);
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
        }
        /// <summary>
        /// Reinterprets the stored short as ushort, so results lie in the range 0 to 65535. Value
        /// is left untouched when there is no data.
        /// </summary>
        protected internal override bool GetValue(ref int Value) {
            bool Result;
            nint Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(2);
            try {
                Result = GetData(Buffer, true);
                if (Result) Value = unchecked((ushort)System.Runtime.InteropServices.Marshal.ReadInt16(Buffer));
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
            return Result;
        }
        /// <summary>
        /// FMinRange and FMaxRange are assigned after the base constructor, so these are the values
        /// in effect.
        /// </summary>
        public TWordField(System.ComponentModel.Component AOwner) : base(AOwner) {
            SetDataType(TFieldType.ftWord);
            FMinRange = 0;
            FMaxRange = 65535;
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        [System.CLSCompliant(false)]
        public class WordFieldFactory : TIntegerField.IntegerFieldFactory {
            public static TWordField.WordFieldFactory WordFactory;
            public WordFieldFactory() : base() {
                FInstanceTypeHandle = typeof(TWordField).TypeHandle;
                FClassParent = TIntegerField.IntegerFieldFactory.Instance;
            }
            static WordFieldFactory() {
                WordFactory = new TWordField.WordFieldFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TWordField).TypeHandle);
            }
            public override object CreateInstance(System.ComponentModel.Component AOwner) => new TWordField(AOwner);
        }
    }
}
