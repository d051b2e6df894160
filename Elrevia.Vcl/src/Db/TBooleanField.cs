/*
 * Implements a boolean field stored as a two-byte integer in unmanaged memory, where any nonzero
 * value reads as true and writes store 1 or 0. FTextValues holds the false text at index 0 and the
 * true text at index 1. These texts come from resource strings by default or from DisplayValues,
 * and drive both string formatting and string parsing. Each accessor allocates a two-byte buffer,
 * exchanges it with GetData or SetData, and frees it in a finally block. A nested factory creates
 * instances for an owner.
 */
namespace Elrevia.Vcl.Db {
    public class TBooleanField : TField {
        /// <summary>
        /// Last value given to DisplayValues. FTextValues is derived from it, so writes go through
        /// SetDisplayValues to keep the two in step.
        /// </summary>
        internal string FDisplayValues;
        /// <summary>
        /// Fills both texts from the STextFalse and STextTrue resource strings. Called from the
        /// constructor and when DisplayValues is set to an empty string.
        /// </summary>
        internal void LoadTextValues() {
            FTextValues[0] = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:STextFalse");
            FTextValues[1] = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:STextTrue");
        }
        /// <summary>
        /// Does anything only when bgv reports that the new value differs from the stored one. A
        /// nonempty value is split at the first semicolon found by Pos: the true text is taken from
        /// Value with arguments 1 and i - 1, and the false text with i + 1 and 255. With no
        /// semicolon, Pos gives 0 and i becomes 256, so the true text uses arguments 1 and 255 and
        /// the false text starts at position 257. PropertyChanged(true) follows either branch.
        /// </summary>
        internal void SetDisplayValues([System.Runtime.InteropServices.In] string Value) {
            if (Elrevia.Delphi.System.Unit.bgv(FDisplayValues, Value) != 0) {
                FDisplayValues = Value;
                if (Elrevia.Delphi.System.Unit.bgv(Value, "") == 0) LoadTextValues(); else {
                    int i = Elrevia.Delphi.System.Unit.Pos(";", Value);
                    if (i == 0) i = (int)256;
                    FTextValues[0] = Elrevia.Delphi.System.Unit.bha(Value, i + 1, (int)255);
                    FTextValues[1] = Elrevia.Delphi.System.Unit.bha(Value, 1, i - 1);
                }
                PropertyChanged(true);
            }
        }
        /// <summary>
        /// A field with no data reads as false here; GetAsVariant is the accessor that reports
        /// DBNull for that case.
        /// </summary>
        protected internal override bool GetAsBoolean() {
            nint Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(2);
            try {
                if (GetData(Buffer, true)) return System.Runtime.InteropServices.Marshal.ReadInt16(Buffer) != 0; else return false;
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
        }
        /// <summary>
        /// Indexes FTextValues with 1 when the stored short is nonzero and 0 otherwise. A field
        /// with no data yields an empty string.
        /// </summary>
        protected internal override string GetAsString() {
            nint Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(2);
            try {
                if (GetData(Buffer, true)) return FTextValues[System.Runtime.InteropServices.Marshal.ReadInt16(Buffer) != 0 ? 1 : 0]; else return "";
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
        }
        [return: Elrevia.Vcl.Variants.Variant]
        protected internal override object GetAsVariant() {
            object Result;
            nint Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(2);
            try {
                if (GetData(Buffer, true)) {
                    Result = System.Runtime.InteropServices.Marshal.ReadInt16(Buffer) != 0;
                } else {
                    Result = System.DBNull.Value;
                }
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
            return Result;
        }
        protected internal override int GetDataSize() => (int)2;
        /// <summary>
        /// The width is the length of the longer text, with null counting as 0 and ties going to
        /// the true text. For a false text of 5 characters and a true text of 4, the result is 5.
        /// </summary>
        protected internal override int GetDefaultWidth() {
            string s1 = FTextValues[0], s2 = FTextValues[1];
            if ((s1 == null ? 0 : s1.Length) > (s2 == null ? 0 : s2.Length)) {
                string s = FTextValues[0];
                return s == null ? 0 : s.Length;
            } else {
                string s = FTextValues[1];
                return s == null ? 0 : s.Length;
            }
        }
        [System.ComponentModel.Browsable(false)]
        public bool Value {
            get => GetAsBoolean();
            set => SetAsBoolean(value);
        }
        /// <summary>
        /// Writes exactly 1 for true and 0 for false into the two-byte buffer before passing it to
        /// SetData.
        /// </summary>
        protected internal override void SetAsBoolean(bool Value) {
            nint Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(2);
            try {
                if (Value) System.Runtime.InteropServices.Marshal.WriteInt16(Buffer, unchecked((short)1)); else System.Runtime.InteropServices.Marshal.WriteInt16(Buffer, unchecked((short)0));
                SetData(Buffer, true);
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
        }
        /// <summary>
        /// Empty input sets false when the false text is empty, else true when the true text is
        /// empty, and otherwise clears the field. Nonempty input is matched with SameText against
        /// bha of each text with arguments 1 and Len, checking the false text first, so when both
        /// match the result is false. With no match, DatabaseErrorFmt receives SInvalidBoolValue
        /// along with the input and DisplayName.
        /// </summary>
        protected internal override void SetAsString([System.Runtime.InteropServices.In] string Value) {
            int Len = Value == null ? 0 : Value.Length;
            if (Len == 0) {
                if ((FTextValues[0] == null ? 0 : FTextValues[0].Length) == 0) SetAsBoolean(false); else if ((FTextValues[1] == null ? 0 : FTextValues[1].Length) == 0) SetAsBoolean(true); else Clear();
            } else if (Elrevia.Vcl.SysUtils.Unit.SameText(Value, Elrevia.Delphi.System.Unit.bha(FTextValues[0], 1, Len))) SetAsBoolean(false); else if (Elrevia.Vcl.SysUtils.Unit.SameText(Value, Elrevia.Delphi.System.Unit.bha(FTextValues[1], 1, Len))) SetAsBoolean(true); else {
                string ss = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidBoolValue");
                object[] argsArr = new object[2];
                argsArr[0] = Value;
                argsArr[1] = DisplayName;
                Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(ss, argsArr, null);
            }
        }
        /// <summary>
        /// Converts with Convert.ToBoolean, so a DBNull or non-convertible variant fails in that
        /// call instead of clearing the field.
        /// </summary>
        protected internal override void SetVarValue([System.Runtime.InteropServices.In] [Elrevia.Vcl.Variants.Variant] object Value) {
            SetAsBoolean(System.Convert.ToBoolean(Value));
        }
        /// <summary>
        /// Holds two entries: index 0 is the false text and index 1 is the true text.
        /// </summary>
        internal string[] FTextValues = new string[2];
        /// <summary>
        /// SetDataType runs before LoadTextValues. The texts start from the resource strings, and
        /// FDisplayValues is left null.
        /// </summary>
        public TBooleanField(System.ComponentModel.Component AOwner) : base(AOwner) {
            SetDataType(TFieldType.ftBoolean);
            LoadTextValues();
        }
        [System.ComponentModel.Browsable(true)]
        public string DisplayValues {
            get => FDisplayValues;
            [param: System.Runtime.InteropServices.In]
            set => SetDisplayValues(value);
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        [System.CLSCompliant(false)]
        public class BooleanFieldFactory : TField.TFieldClass {
            public static TBooleanField.BooleanFieldFactory BooleanFactory;
            public BooleanFieldFactory() : base() {
                FInstanceTypeHandle = typeof(TBooleanField).TypeHandle;
                FClassParent = TField.TFieldClass.Instance;
            }
            static BooleanFieldFactory() {
                BooleanFactory = new TBooleanField.BooleanFieldFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TBooleanField).TypeHandle);
            }
            public override object CreateComponent(System.ComponentModel.Component AOwner) => new TBooleanField(AOwner);
        }
    }
}
