using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Vcl.FMTBcd;

namespace Elrevia.Vcl.Db
{
	public partial class TFMTBCDField
	{
		/// <summary>
		/// Scale 8 and precision 15 until the definition says otherwise.
		/// </summary>
		public TFMTBCDField(Component AOwner) : base(AOwner)
		{
			SetDataType(TFieldType.ftFMTBcd);
			FSize = 8;
			FPrecision = 15;
			FMinValue = "";
			FMaxValue = "";
		}

		/// <summary>
		/// Reads the 34-byte record; false for a null field.
		/// </summary>
		protected internal bool GetValue(ref TBcd Value)
		{
			IntPtr Buffer = Marshal.AllocHGlobal(34);
			try
			{
				bool Result = GetData(Buffer, true);
				if (Result)
				{
					byte[] Bytes = new byte[34];
					Marshal.Copy(Buffer, Bytes, 0, 34);
					Value = TBcd.FromBytes(Bytes);
				}
				return Result;
			}
			finally
			{
				Marshal.FreeHGlobal(Buffer);
			}
		}
	}
}
