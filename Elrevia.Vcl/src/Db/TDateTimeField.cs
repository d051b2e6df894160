/*
 * Implements a date-time field whose value is a TDateTime held as the bit pattern of a double in
 * an unmanaged buffer. GetValue is the read path: it fills a buffer through GetData and
 * reinterprets eight bytes as a double. SetAsDateTime is the matching write path, and the string,
 * float and variant accessors convert through these two. Text formatting and parsing switch on
 * DataType, so subclasses that set ftDate or ftTime get date-only or time-only behavior. A nested
 * factory creates instances.
 */
namespace Elrevia.Vcl.Db {
    public class TDateTimeField : TField {
        internal string FDisplayFormat;
        /// <summary>
        /// Value is assigned only when GetData reports data, so callers preset it and check the
        /// returned flag.
        /// </summary>
        internal unsafe bool GetValue(ref Elrevia.Delphi.System.TDateTime Value) {
            bool Result;
            nint Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(Elrevia.Delphi.System.TDateTime));
            try {
                Result = GetData(Buffer, false);
                if (Result) Value = (Elrevia.Delphi.System.TDateTime)System.BitConverter.Int64BitsToDouble(System.Runtime.InteropServices.Marshal.ReadInt64(Buffer));
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
            return Result;
        }
        /// <summary>
        /// Calls PropertyChanged(false) only when bgv reports that the format differs from the
        /// stored one.
        /// </summary>
        internal void SetDisplayFormat([System.Runtime.InteropServices.In] string Value) {
            if (Elrevia.Delphi.System.Unit.bgv(FDisplayFormat, Value) != 0) {
                FDisplayFormat = Value;
                PropertyChanged(false);
            }
        }
        /// <summary>
        /// Copies eight bytes from Source to Dest as a single Int64.
        /// </summary>
        protected internal override void CopyData(nint Source, nint Dest) => System.Runtime.InteropServices.Marshal.WriteInt64(Dest, System.Runtime.InteropServices.Marshal.ReadInt64(Source));
        /// <summary>
        /// A field with no data reads as TDateTime 0.
        /// </summary>
        protected internal override Elrevia.Delphi.System.TDateTime GetAsDateTime() {
            Elrevia.Delphi.System.TDateTime Result_ = default;
            if (!GetValue(ref Result_)) Result_ = (Elrevia.Delphi.System.TDateTime)0;
            return Result_;
        }
        protected internal override double GetAsFloat() => (double)GetAsDateTime();
        protected internal override string GetAsString() {
            string Result_ = default;
            GetText(ref Result_, false);
            return Result_;
        }
        [return: Elrevia.Vcl.Variants.Variant]
        protected internal override object GetAsVariant() {
            object Result_;
            Elrevia.Delphi.System.TDateTime tmp = default;
            if (GetValue(ref tmp)) Result_ = (double)tmp; else Result_ = System.DBNull.Value;
            return Result_;
        }
        protected internal override unsafe int GetDataSize() => sizeof(Elrevia.Delphi.System.TDateTime);
        /// <summary>
        /// Computes twice DataSize plus two. A DataSize of 4, as TDateField and TTimeField report,
        /// gives 10.
        /// </summary>
        protected internal override int GetDefaultWidth() => (DataSize << 1) + 2;
        /// <summary>
        /// For display text, a nonempty DisplayFormat takes precedence. Otherwise ftDate uses
        /// ShortDateFormat, ftTime uses LongTimeFormat, and any other type passes Format to
        /// DateTimeToString still null. A field with no data gives an empty string.
        /// </summary>
        protected internal override void GetText(ref string Text, bool DisplayText) {
            string Format = default;
            Elrevia.Delphi.System.TDateTime tmp = default;
            if (GetValue(ref tmp)) {
                if (DisplayText && Elrevia.Delphi.System.Unit.bgv(FDisplayFormat, "") != 0) Format = FDisplayFormat; else {
                    switch (DataType) {
                    case TFieldType.ftDate:
                        Format = Elrevia.Vcl.SysUtils.Unit.ShortDateFormat;
                        break;
                    case TFieldType.ftTime:
                        Format = Elrevia.Vcl.SysUtils.Unit.LongTimeFormat;
                        break;
                    }
                }
                Elrevia.Vcl.SysUtils.Unit.DateTimeToString(ref Text, Format, tmp);
            } else Text = "";
        }
        /// <summary>
        /// Stores the double bits of Value in a buffer sized to TDateTime and passes false to
        /// SetData, mirroring the GetData call in GetValue.
        /// </summary>
        protected internal override unsafe void SetAsDateTime(Elrevia.Delphi.System.TDateTime Value) {
            nint Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(Elrevia.Delphi.System.TDateTime));
            try {
                System.Runtime.InteropServices.Marshal.WriteInt64(Buffer, System.BitConverter.DoubleToInt64Bits((double)Value));
                SetData(Buffer, false);
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
        }
        /// <summary>
        /// Takes the float as a TDateTime serial value with no range check.
        /// </summary>
        protected internal override void SetAsFloat(double Value) => SetAsDateTime((Elrevia.Delphi.System.TDateTime)Value);
        /// <summary>
        /// Empty input clears the field. Otherwise ftDate parses with StrToDate, ftTime with
        /// StrToTime, and every other type with StrToDateTime; any parse failure comes from those
        /// routines.
        /// </summary>
        protected internal override void SetAsString([System.Runtime.InteropServices.In] string Value) {
            if (Elrevia.Delphi.System.Unit.bgv(Value, "") == 0) Clear(); else {
                Elrevia.Delphi.System.TDateTime Result_;
                switch (DataType) {
                case TFieldType.ftDate:
                    Result_ = Elrevia.Vcl.SysUtils.Unit.StrToDate(Value);
                    break;
                case TFieldType.ftTime:
                    Result_ = Elrevia.Vcl.SysUtils.Unit.StrToTime(Value);
                    break;
                default:
                    Result_ = Elrevia.Vcl.SysUtils.Unit.StrToDateTime(Value);
                    break;
                }
                SetAsDateTime(Result_);
            }
        }
        /// <summary>
        /// The variant must convert to a double, which matches the form GetAsVariant returns.
        /// </summary>
        protected internal override void SetVarValue([System.Runtime.InteropServices.In] [Elrevia.Vcl.Variants.Variant] object Value) {
            Elrevia.Delphi.System.TDateTime tmp = (Elrevia.Delphi.System.TDateTime)System.Convert.ToDouble(Value);
            SetAsDateTime(tmp);
        }
        public TDateTimeField(System.ComponentModel.Component AOwner) : base(AOwner) => SetDataType(TFieldType.ftDateTime);
        [System.ComponentModel.Browsable(false)]
        public Elrevia.Delphi.System.TDateTime Value {
            get => GetAsDateTime();
            set => SetAsDateTime(value);
        }
        [System.ComponentModel.Browsable(true)]
        public string DisplayFormat {
            get => FDisplayFormat;
            [param: System.Runtime.InteropServices.In]
            set => SetDisplayFormat(value);
        }
        /// <summary>
        /// Redeclares the inherited EditMask to attach the TEditMask attribute and show it in the
        /// designer; the value is still held by the base property.
        /// </summary>
        [Elrevia.Vcl.MaskUtils.TEditMask]
        [System.ComponentModel.Browsable(true)]
        public string EditMask {
            [return: Elrevia.Vcl.MaskUtils.TEditMask]
            get => base.EditMask;
            [param: System.Runtime.InteropServices.In, Elrevia.Vcl.MaskUtils.TEditMask]
            set => base.EditMask = value;
        }
        [System.CLSCompliant(false)]
        [System.Runtime.InteropServices.ComVisible(false)]
        public class DateTimeFieldFactory : TField.TFieldClass {
            public static TDateTimeField.DateTimeFieldFactory DateTimeFactory;
            public DateTimeFieldFactory() : base() {
                FInstanceTypeHandle = typeof(TDateTimeField).TypeHandle;
                FClassParent = TField.TFieldClass.Instance;
            }
            static DateTimeFieldFactory() {
                DateTimeFactory = new TDateTimeField.DateTimeFieldFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TDateTimeField).TypeHandle);
            }
            public override object CreateComponent(System.ComponentModel.Component AOwner) => new TDateTimeField(AOwner);
        }
    }
}
