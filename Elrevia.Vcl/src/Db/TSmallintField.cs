/*
 * Stores integer field values in two bytes, reusing TIntegerField's range rules and text handling
 * and overriding only the size, the write path and the read path. The constructor narrows the type
 * limits to the 16-bit range, so every inherited check uses those limits.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.Db
{
	public class TSmallintField
		: TIntegerField
	{
		protected internal override int GetDataSize()
		{
			return 2;
		}
		
		protected internal override void SetAsInteger(int Value)
		{
			if (FMinValue != 0 || FMaxValue != 0)
			{
				CheckRange(Value, FMinValue, FMaxValue);
			}
			else
			{
				CheckRange(Value, FMinRange, FMaxRange);
			}

			// CheckRange runs first, so a value such as 40000 is passed to RangeError before the
			// short cast is reached.
			IntPtr buffer = Marshal.AllocHGlobal(2);
			try
			{
				Marshal.WriteInt16(buffer, (short)Value);
				SetData(buffer, true);
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}
		
		protected internal override bool GetValue(ref int Value)
		{
			bool result;
			IntPtr buffer = Marshal.AllocHGlobal(4);
			try
			{
				result = GetData(buffer, true);
				if (result)
				{
					// ReadInt16 sign-extends into the int, so stored bytes for -5 read back as -5,
					// not 65531.
					Value = Marshal.ReadInt16(buffer);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
			return result;
		}

		public TSmallintField(Component AOwner)
			: base(AOwner)
		{
			SetDataType(TFieldType.ftSmallint);
			FMinRange = -32768;
			FMaxRange = 32767;
		}

		public class SmallintFieldFactory : TIntegerField.IntegerFieldFactory
		{
			public static SmallintFieldFactory Instance8;

			public SmallintFieldFactory()
			{
				FInstanceTypeHandle = typeof(TSmallintField).TypeHandle;
				FClassParent = TIntegerField.IntegerFieldFactory.Instance;
			}

			static SmallintFieldFactory()
			{
				Instance8 = new SmallintFieldFactory();
			}
			
			public override object CreateInstance(Component AOwner)
			{
				return new TSmallintField(AOwner);
			}
		}
	}
}
