using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Variants;

namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// A text field held as Size one-byte characters plus a terminating zero. Longer text is cut to
	/// Size characters when it is stored.
	/// </summary>
	public class TStringField
		: TField
	{
		internal bool FFixedChar;
		internal bool FTransliterate;

		public TStringField(Component AOwner) : base(AOwner)
		{
			SetDataType(TFieldType.ftString);
			// Set directly: descendants such as TGuidField allow other sizes only.
			FSize = 20;
			FTransliterate = true;
		}

		/// <summary>
		/// One byte more than Size, for the terminating zero.
		/// </summary>
		protected internal override int GetDataSize() => Size + 1;

		protected internal override int GetDefaultWidth() => Size;

		/// <summary>
		/// False for a null field; Value is then empty.
		/// </summary>
		protected internal virtual bool GetValue(ref string Value)
		{
			IntPtr Buffer = Marshal.AllocHGlobal(DataSize);
			try
			{
				bool Result = GetData(Buffer, true);
				// The text ends at the first zero byte, so a zero inside the data cuts the value
				// there.
				Value = Result ? Marshal.PtrToStringAnsi(Buffer) : "";
				return Result;
			}
			finally
			{
				Marshal.FreeHGlobal(Buffer);
			}
		}

		protected internal override string GetAsString()
		{
			string S = "";
			GetValue(ref S);
			return S;
		}

		protected internal override object GetAsVariant()
		{
			string S = "";
			if (GetValue(ref S)) return S;
			return Elrevia.Vcl.Variants.Unit.Null();
		}

		protected internal override bool GetAsBoolean()
		{
			string S = GetAsString();
			// Only text whose first character is T, t, Y or y is true; empty text is false.
			return (S ?? "").Length > 0 && "TtYy".IndexOf(S[0]) >= 0;
		}

		/// <summary>
		/// The text goes to StrToInt as it is, empty or not.
		/// </summary>
		protected internal override int GetAsInteger() => Elrevia.Vcl.SysUtils.Unit.StrToInt(GetAsString());

		protected internal override double GetAsFloat() => Elrevia.Vcl.SysUtils.Unit.StrToFloat(GetAsString());

		protected internal override TDateTime GetAsDateTime() => Elrevia.Vcl.SysUtils.Unit.StrToDateTime(GetAsString());

		/// <summary>
		/// Text beyond Size characters is dropped; the stored value always ends with a zero byte.
		/// </summary>
		protected internal override void SetAsString([In] string Value)
		{
			byte[] Bytes = Elrevia.Delphi.System.Unit.BytesOf(Value);
			// Counted in bytes: with Size 20, 25 bytes of text keep only the first 20.
			int Len = global::System.Math.Min(Bytes.Length, Size);
			// Size + 1 leaves room for the zero even when Len equals Size.
			IntPtr Buffer = Marshal.AllocHGlobal(Size + 1);
			try
			{
				Marshal.Copy(Bytes, 0, Buffer, Len);
				Marshal.WriteByte(Buffer, Len, 0);
				SetData(Buffer, true);
			}
			finally
			{
				Marshal.FreeHGlobal(Buffer);
			}
		}

		/// <summary>
		/// Stores "T" or "F", which GetAsBoolean reads back as true or false.
		/// </summary>
		protected internal override void SetAsBoolean(bool Value) => SetAsString(Value ? "T" : "F");

		protected internal override void SetAsInteger(int Value) => SetAsString(Elrevia.Vcl.SysUtils.Unit.IntToStr(Value));

		protected internal override void SetAsFloat(double Value) => SetAsString(Elrevia.Vcl.SysUtils.Unit.FloatToStr(Value));

		protected internal override void SetAsDateTime(TDateTime Value) => SetAsString(Elrevia.Vcl.SysUtils.Unit.DateTimeToStr(Value));

		protected internal override void SetVarValue([In] [Variant] object Value) => SetAsString(Elrevia.Vcl.Variants.Unit.VarToStr(Value));

		[Browsable(false)]
		public string Value
		{
			get => GetAsString();
			set => SetAsString(value);
		}

		[Browsable(true)]
		[DefaultValue(false)]
		public bool FixedChar
		{
			get => FFixedChar;
			set
			{
				FFixedChar = value;
				PropertyChanged(false);
			}
		}

		[Browsable(true)]
		[DefaultValue(true)]
		public bool Transliterate
		{
			get => FTransliterate;
			set => FTransliterate = value;
		}

		static TStringField()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		[CLSCompliant(false)]
		[ComVisible(false)]
		public class rh
			: TField.TFieldClass
		{
			public static rh azl;

			/// <summary>
			/// Any size from 0 up is allowed; a negative size raises.
			/// </summary>
			protected internal override void CheckTypeSize(int Value)
			{
				if (Value < 0)
					Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidFieldSize"), null);
			}

			public rh() : base()
			{
				FInstanceTypeHandle = typeof(TStringField).TypeHandle;
				FClassParent = TField.TFieldClass.Instance;
			}

			static rh()
			{
				azl = new rh();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TStringField).TypeHandle);
			}

			public override object CreateInstance(Component AOwner) => new TStringField(AOwner);
		}
	}
}
