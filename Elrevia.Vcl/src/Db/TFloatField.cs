/*
 * Implements a double-precision numeric field stored as eight bytes in an unmanaged buffer, with
 * optional range checking, a precision setting and currency formatting. The MinValue and MaxValue
 * setters recompute FCheckRange, which SetAsFloat consults before every write. All integer, string
 * and variant writes funnel into SetAsFloat. Reads go through GetData into a buffer that is freed
 * in a finally block, and GetText chooses between DisplayFormat, EditFormat and FloatToStrF
 * defaults depending on the currency flag.
 */
namespace Elrevia.Vcl.Db {
    public partial class TFloatField : TNumericField {
        /// <summary>
        /// When set and no format string applies, text uses currency or fixed formatting with
        /// CurrencyDecimals digits.
        /// </summary>
        internal bool FCurrency;
        /// <summary>
        /// True when either bound is nonzero, and kept in step by UpdateCheckRange. Both bounds at
        /// 0 means no range check.
        /// </summary>
        internal bool FCheckRange;
        internal int FPrecision;
        internal double FMinValue;
        internal double FMaxValue;
        internal void SetCurrency(bool Value) {
            if (FCurrency != Value) {
                FCurrency = Value;
                PropertyChanged(false);
            }
        }
        internal void SetMaxValue(double Value) {
            FMaxValue = Value;
            UpdateCheckRange();
        }
        internal void SetMinValue(double Value) {
            FMinValue = Value;
            UpdateCheckRange();
        }
        /// <summary>
        /// Clamps the value to the range 2 through 15 before comparing, so 1 becomes 2 and 20
        /// becomes 15. PropertyChanged fires only when the clamped value actually changes.
        /// </summary>
        internal void SetPrecision(int Value) {
            if (Value < 2) Value = (int)2;
            if (Value > 15) Value = (int)15;
            if (FPrecision != Value) {
                FPrecision = Value;
                PropertyChanged(false);
            }
        }
        /// <summary>
        /// For example, MinValue 0 with MaxValue 10 enables checking, while setting both bounds
        /// back to 0 disables it.
        /// </summary>
        internal void UpdateCheckRange() {
            FCheckRange = FMinValue != 0 || FMaxValue != 0;
        }
        protected internal override double GetAsFloat() {
            nint Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(8);
            try {
                if (GetData(Buffer, true)) return System.BitConverter.Int64BitsToDouble(System.Runtime.InteropServices.Marshal.ReadInt64(Buffer)); else return (double)0;
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
        }
        /// <summary>
        /// Math.Round uses banker's rounding, so 2.5 gives 2 and 3.5 gives 4. The conversion to
        /// long is checked and throws OverflowException for NaN or values beyond the long range.
        /// The narrowing to int is unchecked and wraps, so 3e9 becomes -1294967296.
        /// </summary>
        protected internal override int GetAsInteger() => unchecked((int)checked((long)System.Math.Round(GetAsFloat())));
        /// <summary>
        /// Formats with plain FloatToStr, ignoring DisplayFormat and Precision. A field with no
        /// data yields an empty string.
        /// </summary>
        protected internal override string GetAsString() {
            nint Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(8);
            try {
                if (GetData(Buffer, true)) return Elrevia.Vcl.SysUtils.Unit.FloatToStr(System.BitConverter.Int64BitsToDouble(System.Runtime.InteropServices.Marshal.ReadInt64(Buffer))); else return "";
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
        }
        [return: Elrevia.Vcl.Variants.Variant]
        protected internal override object GetAsVariant() {
            object Result;
            nint Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(8);
            try {
                if (GetData(Buffer, true)) {
                    Result = System.BitConverter.Int64BitsToDouble(System.Runtime.InteropServices.Marshal.ReadInt64(Buffer));
                } else {
                    Result = System.DBNull.Value;
                }
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
            return Result;
        }
        protected internal override int GetDataSize() => (int)8;
        /// <summary>
        /// Display text, and edit text when EditFormat is empty, use DisplayFormat; other edit text
        /// uses EditFormat. If the chosen format is empty, FloatToStrF runs with FPrecision
        /// significant digits. Currency fields use ffCurrency for display and ffFixed for editing,
        /// with CurrencyDecimals digits; other fields use ffGeneral with 0 digits. A nonempty
        /// format goes to FormatFloat.
        /// </summary>
        protected internal override void GetText(ref string Text, bool DisplayText) {
            double Value;
            Elrevia.Vcl.SysUtils.TFloatFormat Format;
            int Precision_;
            string EditFormatStr;
            nint Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(8);
            try {
                if (GetData(Buffer, true)) {
                    Value = System.BitConverter.Int64BitsToDouble(System.Runtime.InteropServices.Marshal.ReadInt64(Buffer));
                    if (DisplayText || Elrevia.Delphi.System.Unit.bgv(FEditFormat, "") == 0) EditFormatStr = FDisplayFormat; else EditFormatStr = FEditFormat;
                    if (Elrevia.Delphi.System.Unit.bgv(EditFormatStr, "") == 0) {
                        if (FCurrency) {
                            if (DisplayText) Format = Elrevia.Vcl.SysUtils.TFloatFormat.ffCurrency; else Format = Elrevia.Vcl.SysUtils.TFloatFormat.ffFixed;
                            Precision_ = Elrevia.Vcl.SysUtils.Unit.CurrencyDecimals;
                        } else {
                            Format = Elrevia.Vcl.SysUtils.TFloatFormat.ffGeneral;
                            Precision_ = 0;
                        }
                        Text = Elrevia.Vcl.SysUtils.Unit.FloatToStrF(Value, Format, FPrecision, Precision_);
                    } else Text = Elrevia.Vcl.SysUtils.Unit.FormatFloat(EditFormatStr, Value);
                } else Text = "";
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
        }
        /// <summary>
        /// The range check runs before the buffer is allocated. With MinValue 0 and MaxValue 10, a
        /// value of 11 goes to RangeError, while 10 is stored.
        /// </summary>
        protected internal override void SetAsFloat(double Value) {
            if (FCheckRange) if (Value < FMinValue || Value > FMaxValue) RangeError(Value, FMinValue, FMaxValue);
            nint Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(8);
            try {
                System.Runtime.InteropServices.Marshal.WriteInt64(Buffer, System.BitConverter.DoubleToInt64Bits(Value));
                SetData(Buffer, true);
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
        }
        [System.ComponentModel.Browsable(false)]
        public double Value {
            get => GetAsFloat();
            set => SetAsFloat(value);
        }
        protected internal override void SetAsInteger(int Value) => SetAsFloat((double)Value);
        /// <summary>
        /// Empty input clears the field. Text that TryStrToFloat rejects is reported through
        /// DatabaseErrorFmt, with SInvalidFloatValue, the input and DisplayName, before SetAsFloat
        /// is reached.
        /// </summary>
        protected internal override void SetAsString([System.Runtime.InteropServices.In] string Value) {
            if (Elrevia.Delphi.System.Unit.bgv(Value, "") == 0) Clear(); else {
                double tmp;
                if (!Elrevia.Vcl.SysUtils.Unit.TryStrToFloat(Value, out tmp)) {
                    string ss = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidFloatValue");
                    object[] argsArr = new object[2];
                    argsArr[0] = Value;
                    argsArr[1] = DisplayName;
                    Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(ss, argsArr, null);
                }
                SetAsFloat(tmp);
            }
        }
        protected internal override void SetVarValue([System.Runtime.InteropServices.In] [Elrevia.Vcl.Variants.Variant] object Value) {
            SetAsFloat(System.Convert.ToDouble(Value));
        }
        /// <summary>
        /// Extends the base set of accepted characters with the current DecimalSeparator, compared
        /// through bhf and bgv.
        /// </summary>
        public override bool IsValidChar(char InputChar) {
            bool Result = base.IsValidChar(InputChar);
            if (!Result) Result = Elrevia.Delphi.System.Unit.bgv(Elrevia.Delphi.System.Unit.bhf(InputChar), Elrevia.Vcl.SysUtils.Unit.DecimalSeparator) == 0;
            return Result;
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue((short)0)]
        public bool currency {
            get => FCurrency;
            set => SetCurrency(value);
        }
        /// <summary>
        /// Setting either bound recomputes FCheckRange; values that are already stored are not
        /// rechecked.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public double MaxValue {
            get => FMaxValue;
            set => SetMaxValue(value);
        }
        [System.ComponentModel.Browsable(true)]
        public double MinValue {
            get => FMinValue;
            set => SetMinValue(value);
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(15)]
        public int Precision {
            get => FPrecision;
            set => SetPrecision(value);
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        [System.CLSCompliant(false)]
        public class FloatFieldFactory : TNumericField.NumericFieldFactory {
            public static TFloatField.FloatFieldFactory FloatFactory;
            public FloatFieldFactory() : base() {
                FInstanceTypeHandle = typeof(TFloatField).TypeHandle;
                FClassParent = TNumericField.NumericFieldFactory.bad;
            }
            static FloatFieldFactory() {
                FloatFactory = new TFloatField.FloatFieldFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TFloatField).TypeHandle);
            }
            public override object CreateInstance(System.ComponentModel.Component AOwner) => new TFloatField(AOwner);
        }
    }
}
