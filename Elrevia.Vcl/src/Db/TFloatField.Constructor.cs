/*
 * Sets up a float field with precision 15 and admits 'E' and 'e' for exponents: 'E' (69) is bit 5
 * of byte 8.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Vcl.FMTBcd;

namespace Elrevia.Vcl.Db
{
	public partial class TFloatField
	{
		public TFloatField(Component AOwner) : base(AOwner)
		{
			SetDataType(TFieldType.ftFloat);
			FPrecision = 15;
			byte[] Chars = ValidChars;
			foreach (char C in "Ee")
				Chars[C >> 3] |= (byte)(1 << (C & 7));
			ValidChars = Chars;
		}
	}
}
