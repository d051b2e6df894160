/*
 * Builds a field definition from its name, type, size, required flag and field number.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Db
{
	public partial class TFieldDef
	{
		protected internal bool Disposed_;

		public TFieldDef(TFieldDefs Owner, [In] string Name, TFieldType DataType, int Size, bool Required, int FieldNo) : base(Owner)
		{
			FName = Name;
			FDataType = DataType;
			FSize = Size;
			// Other attributes keep their defaults.
			if (Required) FAttributes |= TFieldAttributes.faRequired;
			FFieldNo = FieldNo;
		}

	}
}
