/*
 * Sets up a 32-bit integer field whose range starts as the whole int span.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Vcl.FMTBcd;

namespace Elrevia.Vcl.Db
{
	public partial class TIntegerField
	{
		public TIntegerField(Component AOwner) : base(AOwner)
		{
			SetDataType(TFieldType.ftInteger);
			FMinRange = int.MinValue;
			FMaxRange = int.MaxValue;
		}
	}
}
