/*
 * Presents a dataset's BCD column as a Currency value: every typed getter and setter funnels
 * through GetValue and SetAsCurrency, which move the value through a 34-byte unmanaged buffer by
 * GetData and SetData. Setters check MinValue..MaxValue only when a bound is set, GetText picks
 * between the display, edit and currency styles, and Precision and the factory's size check both
 * hold their values within 0..32.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.FMTBcd;

namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// A decimal field kept by the dataset as a 34-byte BCD and seen by the field as a Currency
	/// (8 bytes, four decimals). Size is the scale, Precision the number of digits.
	/// </summary>
	public class TBCDField
		: TNumericField
	{
		internal bool FCurrency;
		/// <summary>
		/// True when MinValue or MaxValue is nonzero; UpdateCheckRange keeps it current.
		/// </summary>
		internal bool FCheckRange;
		internal int FPrecision;
		internal Currency FMinValue;
		internal Currency FMaxValue;

		public TBCDField(Component AOwner) : base(AOwner)
		{
			SetDataType(TFieldType.ftBCD);
			FSize = 4;
			FPrecision = 0;
			byte[] Chars = ValidChars;
			// ValidChars is a 256-bit set with one bit per character code: '.' (46) sets bit 6 of
			// byte 5. Writing the array back goes through the property setter.
			Chars['.' >> 3] |= (byte)(1 << ('.' & 7));
			ValidChars = Chars;
		}

		protected internal override int GetDataSize() => 34;

		/// <summary>
		/// False for a null field.
		/// </summary>
		protected internal bool GetValue(ref Currency Value)
		{
			// The buffer is as large as GetDataSize so the dataset may fill a whole record; only
			// its first eight bytes are read, as a 64-bit currency.
			IntPtr Buffer = Marshal.AllocHGlobal(34);
			try
			{
				bool Result = GetData(Buffer, false);
				if (Result) Value = Currency.FromOACurrency(Marshal.ReadInt64(Buffer));
				return Result;
			}
			finally
			{
				Marshal.FreeHGlobal(Buffer);
			}
		}

		protected internal override Currency GetAsCurrency()
		{
			Currency C = default(Currency);
			GetValue(ref C);
			return C;
		}

		protected internal override TBcd GetAsBCD()
		{
			TBcd Result = new TBcd(GetAsCurrency(), 32, Size);
			Result.CloneFraction();
			return Result;
		}

		protected internal override double GetAsFloat() => (double)GetAsCurrency();

		/// <summary>
		/// Rounded through Currency.op_Round rather than cut off by the cast.
		/// </summary>
		protected internal override int GetAsInteger() => (int)Currency.op_Round(GetAsCurrency());

		protected internal override string GetAsString()
		{
			Currency C = default(Currency);
			return GetValue(ref C) ? Elrevia.Vcl.SysUtils.Unit.CurrToStr(C) : "";
		}

		protected internal override object GetAsVariant()
		{
			Currency C = default(Currency);
			if (GetValue(ref C)) return C;
			return Elrevia.Vcl.Variants.Unit.Null();
		}

		/// <summary>
		/// Precision 10 gives a width of 11; Precision 0 falls back to the base width.
		/// </summary>
		protected internal override int GetDefaultWidth() => FPrecision > 0 ? FPrecision + 1 : base.GetDefaultWidth();

		/// <summary>
		/// DisplayFormat (EditFormat while editing, when set) formats the value; without one,
		/// currency fields show the currency style and others the plain number.
		/// </summary>
		protected internal override void GetText(ref string Text, bool DisplayText)
		{
			Currency C = default(Currency);
			if (!GetValue(ref C)) { Text = ""; return; }
			// DisplayFormat serves display text, and editing too when EditFormat is empty.
			string Fmt = DisplayText || Elrevia.Delphi.System.Unit.bgv(FEditFormat, "") == 0 ? FDisplayFormat : FEditFormat;
			if (Elrevia.Delphi.System.Unit.bgv(Fmt, "") != 0)
				Text = Elrevia.Vcl.SysUtils.Unit.FormatFloat(Fmt, (double)C);
			else if (FCurrency)
				Text = Elrevia.Vcl.SysUtils.Unit.FloatToStrF((double)C, DisplayText ? Elrevia.Vcl.SysUtils.TFloatFormat.ffCurrency : Elrevia.Vcl.SysUtils.TFloatFormat.ffFixed, 19, Elrevia.Vcl.SysUtils.Unit.CurrencyDecimals);
			else
				Text = Elrevia.Vcl.SysUtils.Unit.CurrToStr(C);
		}

		protected internal override void SetAsCurrency(Currency Value)
		{
			// RangeError always raises, so an out-of-range value is never written.
			if (FCheckRange && (Value < FMinValue || Value > FMaxValue))
				RangeError((double)Value, (double)FMinValue, (double)FMaxValue);
			IntPtr Buffer = Marshal.AllocHGlobal(34);
			try
			{
				Marshal.WriteInt64(Buffer, Value.ToOACurrency());
				SetData(Buffer, false);
			}
			finally
			{
				Marshal.FreeHGlobal(Buffer);
			}
		}

		protected internal override void SetAsBCD(TBcd Value) => SetAsCurrency((Currency)Value);

		protected internal override void SetAsFloat(double Value) => SetAsCurrency((Currency)Value);

		protected internal override void SetAsInteger(int Value) => SetAsCurrency(Value);

		/// <summary>
		/// Empty text clears the field; text that is no number raises.
		/// </summary>
		protected internal override void SetAsString([In] string Value)
		{
			if (Elrevia.Delphi.System.Unit.bgv(Value, "") == 0) { Clear(); return; }
			double D;
			if (!Elrevia.Vcl.SysUtils.Unit.TryStrToFloat(Value, out D))
				Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidFloatValue"), new object[] { Value, DisplayName }, null);
			// The parsed double becomes a Currency, so only four decimals are kept.
			SetAsCurrency((Currency)D);
		}

		protected internal override void SetVarValue([In] object Value) => SetAsCurrency((Currency)Convert.ToDecimal(Value));

		/// <summary>
		/// Both bounds zero switch checking off; MinValue 0 with MaxValue 100 turns it on, and -1
		/// then raises.
		/// </summary>
		internal void UpdateCheckRange() => FCheckRange = FMinValue != default(Currency) || FMaxValue != default(Currency);

		[Browsable(false)]
		public Currency Value
		{
			get => GetAsCurrency();
			set => SetAsCurrency(value);
		}

		[DefaultValue(false)]
		public bool currency
		{
			get => FCurrency;
			set { if (FCurrency != value) { FCurrency = value; PropertyChanged(false); } }
		}

		public Currency MaxValue
		{
			get => FMaxValue;
			set { FMaxValue = value; UpdateCheckRange(); }
		}

		public Currency MinValue
		{
			get => FMinValue;
			set { FMinValue = value; UpdateCheckRange(); }
		}

		[DefaultValue(0)]
		public int Precision
		{
			get => FPrecision;
			// CheckInactive runs before any change; values are clamped, so 40 becomes 32 and -3
			// becomes 0, and PropertyChanged runs only on a real change.
			set { CheckInactive(); if (value < 0) value = 0; if (value > 32) value = 32; if (FPrecision != value) { FPrecision = value; PropertyChanged(false); } }
		}

		static TBCDField()
		{
			// Running Unit's class constructor first completes its static setup before the field
			// type is used.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		[CLSCompliant(false)]
		[ComVisible(false)]
		public class BCDFieldFactory : TNumericField.NumericFieldFactory
		{
			public static BCDFieldFactory BCDFactory;

			public BCDFieldFactory() : base()
			{
				FInstanceTypeHandle = typeof(TBCDField).TypeHandle;
				FClassParent = TNumericField.NumericFieldFactory.bad;
			}

			static BCDFieldFactory()
			{
				// Creates the shared factory once and makes sure TBCDField's own static setup has
				// run.
				BCDFactory = new BCDFieldFactory();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TBCDField).TypeHandle);
			}

			/// <summary>
			/// The scale may be 0 to 32.
			/// </summary>
			protected internal override void CheckTypeSize(int Value)
			{
				if (Value < 0 || Value > 32)
					Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidFieldSize"), null);
			}

			/// <summary>
			/// Builds the field with a direct constructor call.
			/// </summary>
			public override object CreateInstance(Component AOwner) => new TBCDField(AOwner);
		}
	}
}
