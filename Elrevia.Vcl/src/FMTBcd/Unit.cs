namespace Elrevia.Vcl.FMTBcd {
	using System;
	using System.Runtime.CompilerServices;
	using Elrevia.Delphi.System;

	/// <summary>
	/// Format sections in the order ';' separates them.
	/// </summary>
	public enum TFormatSection : byte {
		sectionPositive = 0,
		sectionNegative = 1,
		sectionZero = 2
	}

	/// <summary>
	/// A literal taken out of a format: its text and the position it stood at.
	/// </summary>
	internal class TLiteralInfo {
		public string Value;
		public int Position;
		public TLiteralInfo(string AValue, int APosition) {
			Value = AValue;
			Position = APosition;
		}
		public void Free() { TObjectHelper.Free(this); }
	}

	public class EBcdException : Exception {
		public EBcdException() { }
		public EBcdException(string message) : base(message) { }
		public EBcdException(string message, Exception innerException) : base(message, innerException) { }
	}

	public class EBcdOverflowException : EBcdException {
		public EBcdOverflowException() { }
		public EBcdOverflowException(string message) : base(message) { }
		public EBcdOverflowException(string message, Exception innerException) : base(message, innerException) { }
	}

	public class EBcdDivByZero : EBcdException {
		public EBcdDivByZero() { }
		public EBcdDivByZero(string message) : base(message) { }
		public EBcdDivByZero(string message, Exception innerException) : base(message, innerException) { }
	}

	public class Unit {
		/// <summary>
		/// Powers of ten as Currency by digit position, position 1 being the units digit:
		/// DValue[Digit + 10] is 10^(Digit - 1) for Digit -3..15 (0.0001 up to 10^14, the range a
		/// Currency holds) and 0 elsewhere (-10..-4 and 16..20).
		/// </summary>
		internal static readonly Currency[] DValue;

		internal static int FVarType;

		static Unit() {
			DValue = new Currency[31];
			long Power = 1;
			for (int Digit = -3; Digit <= 15; Digit++, Power *= 10)
				DValue[Digit + 10] = Currency.FromOACurrency(Power);
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysUtils.Unit).TypeHandle);
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Variants.Unit).TypeHandle);
			FVarType = Elrevia.Vcl.Variants.Unit.RegisterCustomVariantType(typeof(TBcd));
		}

		/// <summary>
		/// The variant type code of TBcd values, set when this unit starts.
		/// </summary>
		public static int VarFMTBcd() {
			return FVarType;
		}

		/// <summary>
		/// A variant holding the value (the boxed TBcd).
		/// </summary>
		[return: Elrevia.Vcl.Variants.Variant]
		public static object VarFMTBcdCreate([System.Runtime.InteropServices.In] TBcd Value) {
			return Value;
		}

		/// <summary>
		/// A variant holding the value brought to the given precision and scale.
		/// </summary>
		[return: Elrevia.Vcl.Variants.Variant]
		public static object VarFMTBcdCreate([System.Runtime.InteropServices.In] TBcd ABcd, ushort Precision, ushort Scale) {
			return ABcd.Normalize(Precision, Scale);
		}
	}
}

namespace Elrevia.Vcl.FMTBcd {
	/// <summary>
	/// Format text facts: Separator splits the positive, negative and zero sections.
	/// </summary>
	internal static class ci {
		internal const char Separator = ';';
	}
}
