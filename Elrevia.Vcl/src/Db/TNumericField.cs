using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// Base of the number fields: right-aligned, only sign and digit characters accepted while
	/// typing, and optional display and edit formats.
	/// </summary>
	public class TNumericField
		: TField
	{
		internal string FDisplayFormat = "";
		internal string FEditFormat = "";

		public TNumericField(Component AOwner) : base(AOwner)
		{
			FAlignment = Elrevia.Vcl.Classes.TAlignment.taRightJustify;
			// 32 bytes give one bit for each of the 256 character codes; '5' (53) sets bit 5 of
			// byte 6.
			byte[] Chars = new byte[32];
			foreach (char C in "+-0123456789")
				Chars[C >> 3] |= (byte)(1 << (C & 7));
			ValidChars = Chars;
		}

		internal void SetDisplayFormat([In] string Value)
		{
			// PropertyChanged runs only when the format really changes.
			if (Elrevia.Delphi.System.Unit.bgv(FDisplayFormat, Value) != 0)
			{
				FDisplayFormat = Value;
				PropertyChanged(false);
			}
		}

		internal void SetEditFormat([In] string Value)
		{
			if (Elrevia.Delphi.System.Unit.bgv(FEditFormat, Value) != 0)
			{
				FEditFormat = Value;
				PropertyChanged(false);
			}
		}

		[Browsable(true)]
		public string DisplayFormat
		{
			get => FDisplayFormat;
			set => SetDisplayFormat(value);
		}

		[Browsable(true)]
		public string EditFormat
		{
			get => FEditFormat;
			set => SetEditFormat(value);
		}

		static TNumericField()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		[CLSCompliant(false)]
		[ComVisible(false)]
		public class NumericFieldFactory
			: TField.TFieldClass
		{
			public static NumericFieldFactory bad;

			public NumericFieldFactory() : base()
			{
				FInstanceTypeHandle = typeof(TNumericField).TypeHandle;
				FClassParent = TField.TFieldClass.Instance;
			}

			static NumericFieldFactory()
			{
				bad = new NumericFieldFactory();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TNumericField).TypeHandle);
			}

			public override object CreateInstance(Component AOwner) => new TNumericField(AOwner);
		}
	}
}
