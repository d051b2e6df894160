/*
 * Sets up a field of type ftLargeint; all else comes from the base constructor.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Vcl.FMTBcd;

namespace Elrevia.Vcl.Db
{
	public partial class TLargeintField
	{
		public TLargeintField(Component AOwner) : base(AOwner)
		{
			SetDataType(TFieldType.ftLargeint);
		}
	}
}
