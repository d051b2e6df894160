/*
 * Stores a field value as an integer in the record buffer and converts it to and from float,
 * string, variant and display text. Every write goes through SetAsInteger, which checks the user
 * bounds when either is non-zero and otherwise checks the type limits. Reads go through the
 * virtual GetValue, which returns false for a null field so that each getter can substitute 0,
 * empty text or Null. Subclasses change the storage width by overriding GetDataSize, GetValue and
 * SetAsInteger.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.DBConsts;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.TypInfo;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.XSBuiltIns;

namespace Elrevia.Vcl.Db
{
	public partial class TIntegerField
		: TNumericField
	{
		/// <summary>
		/// Type limits of the stored integer; TSmallintField's constructor sets them to -32768 and
		/// 32767.
		/// </summary>
		internal int FMinRange;
		internal int FMaxRange;
		/// <summary>
		/// User bounds. When both are zero, the type limits apply instead.
		/// </summary>
		internal int FMinValue;
		internal int FMaxValue;
		
		internal void CheckRange(int Value, int Min, int Max)
		{
			if (Value < Min || Value > Max)
			{
				RangeError(Value, Min, Max);
			}
		}
		
		/// <summary>
		/// A new bound is checked against the type limits before it is stored, so a bound the
		/// storage cannot hold goes to RangeError.
		/// </summary>
		internal void SetMaxValue(int Value)
		{
			CheckRange(Value, FMinRange, FMaxRange);
			FMaxValue = Value;
		}
		
		internal void SetMinValue(int Value)
		{
			CheckRange(Value, FMinRange, FMaxRange);
			FMinValue = Value;
		}

		protected internal override double GetAsFloat()
		{
			return GetAsInteger();
		}
		
		protected internal override int GetAsInteger()
		{
			int value = 0;
			if (!GetValue(ref value))
			{
				value = 0;
			}
			return value;
		}
		
		protected internal override string GetAsString()
		{
			int value = 0;
			if (GetValue(ref value))
			{
				return Elrevia.Vcl.SysUtils.Unit.IntToStr(value);
			}
			return "";
		}
		
		[return: Elrevia.Vcl.Variants.Variant]
		protected internal override object GetAsVariant()
		{
			int value = 0;
			if (GetValue(ref value))
			{
				return VariantConverter.Convert<int, object>(typeof(VariantHelper), value);
			}
			return Elrevia.Vcl.Variants.Unit.Null();
		}
		
		protected internal override int GetDataSize()
		{
			return 4;
		}
		
		protected internal override void GetText(ref string Text, bool DisplayText)
		{
			int value = 0;
			if (GetValue(ref value))
			{
				string format;
				if (DisplayText || Elrevia.Delphi.System.Unit.bgv(FEditFormat, "") == 0)
				{
					format = FDisplayFormat;
				}
				else
				{
					format = FEditFormat;
				}

				if (Elrevia.Delphi.System.Unit.bgv(format, "") == 0)
				{
					Text = Elrevia.Vcl.SysUtils.Unit.IntToStr(value);
				}
				else
				{
					Text = Elrevia.Vcl.SysUtils.Unit.FormatFloat(format, (double)value);
				}
			}
			else
			{
				Text = "";
			}
		}
		
		protected internal virtual bool GetValue(ref int Value)
		{
			bool result;
			// GetData fills the unmanaged buffer, which is read only when GetData reports a value
			// and is freed in finally; for a null field Value is left untouched.
			IntPtr buffer = Marshal.AllocHGlobal(sizeof(int));
			try
			{
				result = GetData(buffer, true);
				if (result)
				{
					Value = Marshal.ReadInt32(buffer);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
			return result;
		}
		
		protected internal override void SetAsFloat(double Value)
		{
			// Math.Round rounds halves to even, so 2.5 stores 2; the checked casts throw
			// OverflowException for results outside the int range, such as 3e9.
			SetAsInteger(checked((int)(long)System.Math.Round(Value)));
		}
		
		protected internal override void SetAsInteger(int Value)
		{
			// For example, with MinValue 0 and MaxValue 100 a value of 150 goes to RangeError,
			// while with both at zero any value within FMinRange..FMaxRange is checked against the
			// type limits only.
			if (FMinValue != 0 || FMaxValue != 0)
			{
				CheckRange(Value, FMinValue, FMaxValue);
			}
			else
			{
				CheckRange(Value, FMinRange, FMaxRange);
			}

			IntPtr buffer = Marshal.AllocHGlobal(4);
			try
			{
				Marshal.WriteInt32(buffer, Value);
				SetData(buffer, true);
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}
		
		protected internal override void SetAsString(string Value)
		{
			if (Elrevia.Delphi.System.Unit.bgv(Value, "") == 0)
			{
				Clear();
			}
			else
			{
				int value;
				// Text that TryStrToInt rejects is reported as SInvalidIntegerValue with the text
				// and DisplayName.
				if (!Elrevia.Vcl.SysUtils.Unit.TryStrToInt(Value, out value))
				{
					object[] args = new object[2];
					args[0] = Value;
					args[1] = DisplayName;
					Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidIntegerValue"), args, null);
				}
				SetAsInteger(value);
			}
		}
		
		protected internal override void SetVarValue([Elrevia.Vcl.Variants.Variant] object Value)
		{
			// Looks for a public static op_Implicit on VariantHelper from object to int; if none
			// exists, InvalidCastException is thrown.
			SetAsInteger(VariantConverter.Convert<object, int>(typeof(VariantHelper), Value));
		}

		[Browsable(false)]
		public int Value
		{
			get { return GetAsInteger(); }
			set { SetAsInteger(value); }
		}

		[Browsable(true)]
		[DefaultValue(typeof(int), "0")]
		public int MaxValue
		{
			get { return FMaxValue; }
			set { SetMaxValue(value); }
		}

		[Browsable(true)]
		[DefaultValue(typeof(int), "0")]
		public int MinValue
		{
			get { return FMinValue; }
			set { SetMinValue(value); }
		}

		public class IntegerFieldFactory : TNumericField.NumericFieldFactory
		{
			public static IntegerFieldFactory Instance;

			public IntegerFieldFactory()
			{
				FInstanceTypeHandle = typeof(TIntegerField).TypeHandle;
				FClassParent = TNumericField.NumericFieldFactory.bad;
			}

			static IntegerFieldFactory()
			{
				Instance = new IntegerFieldFactory();
			}
			
			public override object CreateInstance(Component AOwner)
			{
				return new TIntegerField(AOwner);
			}
		}
	}
}
