/*
 * Stores a field value as a 34-byte BCD record and converts it to and from currency, float,
 * integer, string, variant and formatted text. Every write path ends in SetAsBCD, which checks the
 * value against the parsed MinValue and MaxValue text when FCheckRange is set, then copies the
 * bytes into the record buffer. Reads go through GetValue into a TBcd, and each getter supplies 0,
 * empty text, an empty BCD or Null when the field holds no value. Precision and the currency flag
 * affect only display width and text formatting.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.DBConsts;
using Elrevia.Vcl.FMTBcd;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.TypInfo;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.XSBuiltIns;

namespace Elrevia.Vcl.Db
{
	public partial class TFMTBCDField
		: TNumericField
	{
		/// <summary>
		/// When set, GetText uses currency or fixed formatting with CurrencyDecimals digits instead
		/// of general formatting.
		/// </summary>
		internal bool FCurrency;
		/// <summary>
		/// Recomputed from both bound strings whenever either changes, so SetAsBCD only reads this
		/// flag instead of testing the strings on each write.
		/// </summary>
		internal bool FCheckRange;
		internal string FMinValue;
		internal string FMaxValue;
		internal int FPrecision;
		
		internal void BcdRangeError([Elrevia.Vcl.Variants.Variant] object Value, string Max, string Min)
		{
			object[] args = new object[4];
			args[0] = Value;
			args[1] = FieldName;
			args[2] = Max;
			args[3] = Min;
			Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SBcdFieldRangeError"), args, null);
		}
		
		internal void BcdRangeError(TBcd Value, string Max, string Min)
		{
			Value.CloneFraction();
			object[] args = new object[4];
			args[0] = Value.ToString();
			args[1] = FieldName;
			args[2] = Max;
			args[3] = Min;
			Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SBcdFieldRangeError"), args, null);
		}
		
		internal void SetCurrency(bool Value)
		{
			if (FCurrency != Value)
			{
				FCurrency = Value;
				PropertyChanged(false);
			}
		}
		
		internal void SetMaxValue(string Value)
		{
			FMaxValue = Value;
			UpdateCheckRange();
		}
		
		internal void SetMinValue(string Value)
		{
			FMinValue = Value;
			UpdateCheckRange();
		}
		
		internal void SetPrecision(int Value)
		{
			// Precision can change only while the dataset is inactive, so CheckInactive runs
			// before anything is stored.
			if (DataSet != null)
			{
				DataSet.CheckInactive();
			}

			// Input is clamped to 0..64: 70 becomes 64 and -3 becomes 0. PropertyChanged fires
			// only when the clamped value differs.
			if (Value < 0)
			{
				Value = 0;
			}

			if (Value > 64)
			{
				Value = 64;
			}

			if (FPrecision != Value)
			{
				FPrecision = Value;
				PropertyChanged(false);
			}
		}
		
		internal void UpdateCheckRange()
		{
			FCheckRange = Elrevia.Delphi.System.Unit.bgv(FMinValue, "") != 0 || Elrevia.Delphi.System.Unit.bgv(FMaxValue, "") != 0;
		}

		protected internal override void CopyData(IntPtr Source, IntPtr Dest)
		{
			// Copies the same 34 bytes that GetDataSize reports, one at a time, so both buffers
			// must hold at least that many.
			for (int offset = 0; offset < 34; offset++)
			{
				Marshal.WriteByte(Dest, offset, Marshal.ReadByte(Source, offset));
			}
		}
		
		protected internal override Currency GetAsCurrency()
		{
			return (Currency)GetAsFloat();
		}
		
		protected internal override TBcd GetAsBCD()
		{
			TBcd bcd = new TBcd();
			bcd.__Initialize__();
			if (!GetValue(ref bcd))
			{
				bcd = TBcd.Empty();
				bcd.CloneFraction();
			}
			return bcd;
		}
		
		protected internal override double GetAsFloat()
		{
			TBcd bcd = new TBcd();
			bcd.__Initialize__();
			if (!GetValue(ref bcd))
			{
				return 0;
			}
			return (double)bcd;
		}
		
		protected internal override int GetAsInteger()
		{
			// Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4; the checked long
			// cast throws OverflowException for NaN or for values beyond the long range.
			return (int)checked((long)System.Math.Round(GetAsFloat()));
		}
		
		protected internal override string GetAsString()
		{
			TBcd bcd = new TBcd();
			bcd.__Initialize__();
			if (GetValue(ref bcd))
			{
				return bcd.ToString();
			}
			return "";
		}
		
		[return: Elrevia.Vcl.Variants.Variant]
		protected internal override object GetAsVariant()
		{
			TBcd bcd = new TBcd();
			bcd.__Initialize__();
			if (GetValue(ref bcd))
			{
				return Elrevia.Vcl.FMTBcd.Unit.VarFMTBcdCreate(bcd);
			}
			return Elrevia.Vcl.Variants.Unit.Null();
		}
		
		protected internal override int GetDataSize()
		{
			return 34;
		}
		
		protected internal override int GetDefaultWidth()
		{
			// With Precision 10 the default width is 11; a zero precision defers to the inherited
			// width.
			if (FPrecision > 0)
			{
				return FPrecision + 1;
			}
			return base.GetDefaultWidth();
		}
		
		protected internal override void GetText(ref string Text, bool DisplayText)
		{
			TBcd bcd = new TBcd();
			bcd.__Initialize__();
			try
			{
				if (GetValue(ref bcd))
				{
					string format;
					if (DisplayText || Elrevia.Delphi.System.Unit.bgv(EditFormat, "") == 0)
					{
						format = DisplayFormat;
					}
					else
					{
						format = EditFormat;
					}

					if (Elrevia.Delphi.System.Unit.bgv(format, "") == 0)
					{
						TFloatFormat floatFormat;
						int digits;
						// In this branch, currency fields use ffCurrency for display text and
						// ffFixed for edit text, both with CurrencyDecimals digits; other fields
						// use ffGeneral, and FPrecision is passed as the precision in every case.
						if (FCurrency)
						{
							floatFormat = DisplayText ? TFloatFormat.ffCurrency : TFloatFormat.ffFixed;
							digits = Elrevia.Vcl.SysUtils.Unit.CurrencyDecimals;
						}
						else
						{
							floatFormat = TFloatFormat.ffGeneral;
							digits = 0;
						}
						Text = bcd.ToString(floatFormat, FPrecision, digits);
					}
					else
					{
						Text = bcd.Format(format);
					}
				}
				else
				{
					Text = "";
				}
			}
			catch (System.Exception)
			{
				// Any exception raised while reading or formatting sets Text to the SBcdOverflow
				// resource string instead of propagating.
				Text = Elrevia.Delphi.System.Unit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SBcdOverflow");
			}
		}
		
		protected internal override void SetAsCurrency(Currency Value)
		{
			// Currency becomes a BCD of precision 18 and scale 4 and goes through SetAsBCD, so it
			// gets the same range check and storage path as every other write.
			TBcd bcd = new TBcd(Value, 18, 4);
			bcd.CloneFraction();
			SetAsBCD(bcd);
		}
		
		protected internal override void SetAsBCD(TBcd Value)
		{
			// Both bounds are parsed again on each checked write; a value above MaxValue or below
			// MinValue is passed to BcdRangeError before anything is stored.
			if (FCheckRange && (TBcd.Compare(Value, TBcd.Parse(FMaxValue)) > 0 || TBcd.Compare(Value, TBcd.Parse(FMinValue)) < 0))
			{
				BcdRangeError(Value, FMinValue, FMaxValue);
			}

			// The temporary buffer matches GetDataSize and is freed in finally, including when
			// SetData throws.
			IntPtr buffer = Marshal.AllocHGlobal(34);
			try
			{
				byte[] bytes = TBcd.ToBytes(Value);
				Marshal.Copy(bytes, 0, buffer, bytes != null ? bytes.Length : 0);
				SetData(buffer, true);
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}
		
		protected internal override void SetAsFloat(double Value)
		{
			// Doubles are written as plain decimal text using the current decimal separator and
			// parsed into a BCD, so they are not limited to Currency's scale or range.
			NumberFormatInfo numberFormat = (NumberFormatInfo)NumberFormatInfo.InvariantInfo.Clone();
			numberFormat.NumberDecimalSeparator = Convert.ToString(Elrevia.Vcl.SysUtils.Unit.DecimalSeparator);
			// The 64 '#' placeholders allow up to 64 fractional digits without exponent notation,
			// so with a '.' separator 1E-5 becomes 0.00001 and 2.0 becomes 2 before parsing.
			SetAsBCD(TBcd.Parse(Value.ToString("0." + new string('#', 64), numberFormat)));
		}
		
		protected internal override void SetAsInteger(int Value)
		{
			// An int reaches SetAsBCD through Currency, so it is stored at precision 18 and scale
			// 4.
			SetAsCurrency((Currency)Value);
		}
		
		protected internal override void SetAsString(string Value)
		{
			if (Elrevia.Delphi.System.Unit.bgv(Value, "") == 0)
			{
				Clear();
			}
			else
			{
				SetAsBCD(TBcd.Parse(Value));
			}
		}
		
		protected internal override void SetVarValue([Elrevia.Vcl.Variants.Variant] object Value)
		{
			// Looks for a public static op_Implicit on TBcd from object to TBcd; if none exists,
			// VariantConverter throws InvalidCastException.
			SetAsBCD(VariantConverter.Convert<object, TBcd>(typeof(TBcd), Value));
		}
		
		public override bool IsValidChar(char InputChar)
		{
			bool result = base.IsValidChar(InputChar);
			if (!result)
			{
				result = Elrevia.Delphi.System.Unit.bgv(Elrevia.Delphi.System.Unit.bhf(InputChar), Elrevia.Vcl.SysUtils.Unit.DecimalSeparator) == 0;
			}
			return result;
		}

		[Browsable(false)]
		public TBcd Value
		{
			get
			{
				TBcd bcd = GetAsBCD();
				bcd.CloneFraction();
				return bcd;
			}
			set { SetAsBCD(value); }
		}

		[Browsable(true)]
		[DefaultValue((short)0)]
		public bool currency
		{
			get { return FCurrency; }
			set { SetCurrency(value); }
		}

		[Browsable(true)]
		public string MaxValue
		{
			get { return FMaxValue; }
			set { SetMaxValue(value); }
		}

		[Browsable(true)]
		public string MinValue
		{
			get { return FMinValue; }
			set { SetMinValue(value); }
		}

		[Browsable(true)]
		[DefaultValue(typeof(int), "0")]
		public int Precision
		{
			get { return FPrecision; }
			set { SetPrecision(value); }
		}

		[Browsable(true)]
		[DefaultValue(typeof(int), "4")]
		public new int Size
		{
			get { return base.Size; }
			set { base.Size = value; }
		}

		public class BcdFieldFactory : TNumericField.NumericFieldFactory
		{
			public static BcdFieldFactory Instance;

			public BcdFieldFactory()
			{
				FInstanceTypeHandle = typeof(TFMTBCDField).TypeHandle;
				FClassParent = TNumericField.NumericFieldFactory.bad;
			}

			static BcdFieldFactory()
			{
				Instance = new BcdFieldFactory();
			}
			
			/// <summary>
			/// Sizes above 64 are rejected with SInvalidFieldSize, the same upper limit that
			/// SetPrecision clamps to.
			/// </summary>
			protected internal override void CheckTypeSize(int Value)
			{
				if (Value > 64)
				{
					Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidFieldSize"), null);
				}
			}

			public override object CreateInstance(Component AOwner)
			{
				return new TFMTBCDField(AOwner);
			}
		}
	}
}
