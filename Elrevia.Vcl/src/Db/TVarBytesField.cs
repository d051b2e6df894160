using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.FMTBcd;

namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// Bytes of varying length, at most Size; the record keeps a 2-byte length before them and the
	/// field the length of the last value read or written in FActualSize.
	/// </summary>
	public class TVarBytesField
		: TField
	{
		internal int FActualSize;

		public TVarBytesField(Component AOwner) : base(AOwner)
		{
			SetDataType(TFieldType.ftVarBytes);
			FSize = 16;
		}

		/// <summary>
		/// Two bytes more than Size, for the length kept before the bytes.
		/// </summary>
		protected internal override int GetDataSize() => Size + 2;

		protected internal override byte[] GetAsByteArray()
		{
			IntPtr Buffer = Marshal.AllocHGlobal(Size + 2);
			try
			{
				if (!GetData(Buffer, false)) return new byte[0];
				// At most Size bytes are returned, however large FActualSize is.
				byte[] Result = new byte[global::System.Math.Min(FActualSize, Size)];
				Marshal.Copy(Buffer, Result, 0, Result.Length);
				return Result;
			}
			finally
			{
				Marshal.FreeHGlobal(Buffer);
			}
		}

		/// <summary>
		/// More than Size bytes raise.
		/// </summary>
		protected internal override void SetAsByteArray(byte[] Value)
		{
			// A null array counts as zero bytes.
			int Len = Value != null ? Value.Length : 0;
			// The length is checked before anything is written.
			if (Len > Size)
				Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldValueError"), new object[] { DisplayName }, null);
			IntPtr Buffer = Marshal.AllocHGlobal(Size + 2);
			try
			{
				if (Len > 0) Marshal.Copy(Value, 0, Buffer, Len);
				// The length is recorded before SetData, so it already holds the new value while
				// SetData runs.
				FActualSize = Len;
				SetData(Buffer, false);
			}
			finally
			{
				Marshal.FreeHGlobal(Buffer);
			}
		}

		protected internal override object GetAsVariant()
		{
			// A null field reads as Null, not as an empty array.
			if (IsNull) return Elrevia.Vcl.Variants.Unit.Null();
			return GetAsByteArray();
		}

		protected internal override void SetVarValue([In] object Value)
		{
			// Byte arrays are stored as they are; any other value is stored as the bytes of its
			// text.
			if (Value is byte[] B) SetAsByteArray(B);
			else SetAsByteArray(Elrevia.Delphi.System.Unit.BytesOf(Elrevia.Vcl.Variants.Unit.VarToStr(Value)));
		}

		protected internal override string GetAsString() => Elrevia.Delphi.System.Unit.StringOf(GetAsByteArray());

		protected internal override void SetAsString([In] string Value) => SetAsByteArray(Elrevia.Delphi.System.Unit.BytesOf(Value));

		static TVarBytesField()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		[CLSCompliant(false)]
		[ComVisible(false)]
		public class VarBytesFieldFactory : TField.TFieldClass
		{
			public static VarBytesFieldFactory VarBytesFactory;

			public VarBytesFieldFactory() : base()
			{
				FInstanceTypeHandle = typeof(TVarBytesField).TypeHandle;
				FClassParent = TField.TFieldClass.Instance;
			}

			static VarBytesFieldFactory()
			{
				VarBytesFactory = new VarBytesFieldFactory();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TVarBytesField).TypeHandle);
			}

			protected internal override void CheckTypeSize(int Value)
			{
				if (Value < 0)
					Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidFieldSize"), null);
			}

			public override object CreateInstance(Component AOwner) => new TVarBytesField(AOwner);
		}
	}
}
