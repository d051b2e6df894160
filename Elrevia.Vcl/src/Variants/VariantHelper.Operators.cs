/*
 * Implements the variant operators as static op_ methods. Each one classifies its operand or
 * operand pair with FindSimpleType and switches on the returned TSimpleType to pick a typed
 * helper, such as the int, long or decimal form of an operation, or the generic any form. When the
 * classification is an error, VarInvalidOpError is reported. Null operands either raise
 * VarInvalidNullOpError or pass Null through, depending on NullStrictOperations; op_Equality uses
 * NullEqualityRule for this instead. Object operands are first offered to a user-defined operator
 * found by FindClassInvoke or FindBinaryMethodInvoke, then mostly fall back to a generic helper.
 * Date and boolean paths that throw are retried through a helper while
 * Elrevia.Delphi.System.Unit.bfr holds the caught object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
namespace Elrevia.Vcl.Variants
{
	public partial class VariantHelper : TClassHelperBase
	{
		/// <summary>
		/// Rounds a variant to a whole number. Integer-like, boolean and Empty values are kept as
		/// they are. Decimals stay decimal, while double, date and string inputs become a long;
		/// both numeric paths use Math.Round's default rule, which rounds halves to even.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_Round([In] [Variant] object AValue)
		{
			object Result = default(object);
			int SType = default(int);
			// FindSimpleType also outputs SType, the operand's raw type code, which this method
			// only uses to build the error for an invalid operand.
			switch (FindSimpleType(AValue, out SType))
			{
				case TSimpleType.stErr:
					// The Unassigned assignment below takes effect only if VarInvalidOpError
					// returns instead of throwing; the same pattern follows every error call in
					// this file.
					VarInvalidOpError("Round", SType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
				case TSimpleType.stBoo:
				case TSimpleType.stI32:
				case TSimpleType.stU32:
				case TSimpleType.stI64:
				case TSimpleType.stU64:
					Result = AValue;
					break;
				case TSimpleType.stNul:
					// With NullStrictOperations off, rounding Null yields the Null operand itself.
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("Round");
						Result = Unassigned();
					}
					else
					{
						Result = AValue;
					}
					break;
				case TSimpleType.stDec:
					// Decimal rounding with zero digits rounds halves to even, so 2.5m gives 2m
					// and 3.5m gives 4m; the result stays a decimal.
					Result = global::System.Math.Round(ToDecimal(AValue), 0);
					break;
				case TSimpleType.stDtm:
				case TSimpleType.stDbl:
				case TSimpleType.stStr:
					// The value is rounded as a double and then cast to long in a checked context,
					// so NaN or a magnitude outside the long range throws OverflowException. For
					// example, a value converting to 2.5 rounds to 2.0 and yields the long 2.
					Result = checked((long)global::System.Math.Round(ToDouble(AValue)));
					break;
				case TSimpleType.stObj:
					// An object is asked to round itself through a Round method that takes itself
					// as the only argument; if none is found, the invalid-invoke error is raised
					// with the operand's VarType.
					if (!FindClassInvoke(AValue, new[] { "Round" }, new[] { AValue }, out Result))
					{
						VarInvalidInvokeError("Round", VarType(AValue));
						Result = Unassigned();
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Negates a variant. An unsigned input is widened so its negative fits, and a signed input
		/// that cannot be negated raises OverflowException.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_UnaryNegation([In] [Variant] object AValue)
		{
			object Result = default(object);
			int SType = default(int);
			double DValue = default(double);
			switch (FindSimpleType(AValue, out SType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("Negative", SType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					// Empty negates to the byte 0, not to Unassigned.
					Result = (byte)0;
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("Negative");
						Result = Unassigned();
					}
					else
					{
						Result = Null();
					}
					break;
				case TSimpleType.stBoo:
					// Only the negation sits inside checked; the conversion of its result to byte
					// follows the surrounding default overflow context.
					Result = (byte)checked(-BooleanAsInteger(ToBoolean(AValue)));
					break;
				case TSimpleType.stI32:
					// Because of checked, negating int.MinValue throws OverflowException instead
					// of wrapping back to int.MinValue.
					Result = checked(-ToInt32(AValue));
					break;
				case TSimpleType.stU32:
					// The uint is widened to long before the subtraction, so every input fits:
					// 4294967295 becomes the long -4294967295.
					Result = checked(0L - (long)ToUInt32(AValue));
					break;
				case TSimpleType.stI64:
					// long.MinValue has no positive counterpart, so the checked negation throws
					// OverflowException for it.
					Result = checked(-ToInt64(AValue));
					break;
				case TSimpleType.stU64:
					// Unsigned 64-bit values need their own helper, because the negative of a
					// large one such as ulong.MaxValue lies below long.MinValue.
					Result = Negative__ulong__any(ToUInt64(AValue));
					break;
				case TSimpleType.stDec:
					Result = (-ToDecimal(AValue));
					break;
				case TSimpleType.stDtm:
				case TSimpleType.stDbl:
					Result = (double.IsNaN(DValue = -ToDouble(AValue)) || double.IsInfinity(DValue)) ? throw new OverflowException() : DValue;
					break;
				case TSimpleType.stStr:
					// Strings are not converted here; the generic Negative_any__any helper handles
					// them.
					Result = Negative_any__any(AValue);
					break;
				case TSimpleType.stObj:
					// For an object, a user-defined op_UnaryNegation is tried first, then the same
					// generic helper that strings use.
					if (!FindClassInvoke(AValue, new[] { "op_UnaryNegation" }, new[] { AValue }, out Result))
					{
						Result = Negative_any__any(AValue);
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Unary plus returns the operand unchanged for every simple type; only error, Empty, Null
		/// and object operands get other handling.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_UnaryPlus([In] [Variant] object AValue)
		{
			object Result = default(object);
			int SType = default(int);
			switch (FindSimpleType(AValue, out SType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("Positive", SType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					// As with negation, Empty becomes the byte 0.
					Result = (byte)0;
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("Positive");
						Result = Unassigned();
					}
					else
					{
						Result = Null();
					}
					break;
				case TSimpleType.stBoo:
				case TSimpleType.stI32:
				case TSimpleType.stU32:
				case TSimpleType.stI64:
				case TSimpleType.stU64:
				case TSimpleType.stDec:
				case TSimpleType.stDtm:
				case TSimpleType.stDbl:
				case TSimpleType.stStr:
					Result = AValue;
					break;
				case TSimpleType.stObj:
					// An object with no op_UnaryPlus is returned as it is.
					if (!FindClassInvoke(AValue, new[] { "op_UnaryPlus" }, new[] { AValue }, out Result))
					{
						Result = AValue;
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Adds two variants. FindSimpleType picks one category for the pair, and its outputs LType
		/// and RType keep each operand's own raw type code for error reports and the string test.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_Addition([In] [Variant] object ALeft, [In] [Variant] object ARight)
		{
			object Result = default(object);
			int LType = default(int);
			int RType = default(int);
			DateTime DTemp = default(DateTime);
			object ExceptObject = default(object);
			switch (FindSimpleType(ALeft, ARight, out LType, out RType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("Add", LType, RType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					// When the pair is classified as Empty, the sum is Unassigned rather than a
					// zero.
					Result = Unassigned();
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("Add");
						Result = Unassigned();
					}
					else
					{
						Result = Null();
					}
					break;
				case TSimpleType.stBoo:
				// Boolean and double pairs have no typed helper and share the generic one.
				case TSimpleType.stDbl:
					Result = Add__any__any__any(ALeft, ARight);
					break;
				case TSimpleType.stI32:
					Result = Add__any__any__int(ALeft, ARight);
					break;
				case TSimpleType.stU32:
					Result = Add__any__any__uint(ALeft, ARight);
					break;
				case TSimpleType.stI64:
					Result = Add__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stU64:
					Result = Add__any__any__ulong(ALeft, ARight);
					break;
				case TSimpleType.stDec:
					Result = Add__any__any__decimal(ALeft, ARight);
					break;
				case TSimpleType.stDtm:
					try
					{
						// The left operand is read as the date and the right one as a possibly
						// fractional number of days: a right operand converting to 1.5 moves the
						// date forward 36 hours. DateTime.AddDays throws when the result is out of
						// range, which sends control to the fallback below.
						DTemp = ToDateTime(ALeft);
						Result = DTemp.AddDays(ToDouble(ARight));
					}
					catch (Exception E)
					{
						// A non-Exception throw arrives wrapped in RuntimeWrappedException. It is
						// unwrapped so Elrevia.Delphi.System.Unit.bfr holds the thrown object itself. Elrevia.Delphi.System.Unit.bfr is set
						// only while the fallback runs and cleared right after, but only if the
						// fallback returns normally.
						ExceptObject = ((!(E is RuntimeWrappedException)) ? ((object)E) : ((RuntimeWrappedException)E).WrappedException);
						Elrevia.Delphi.System.Unit.bfr = ExceptObject;
						Result = Add__any__any__any(ALeft, ARight);
						Elrevia.Delphi.System.Unit.bfr = null;
					}
					break;
				case TSimpleType.stStr:
					// The typed string helper is used only when both LType and RType are 8 or 22;
					// any other mix within the string category goes through the generic helper.
					Result = ((LType != 8 && LType != 22) || (RType != 8 && RType != 22)) ? Add__any__any__any(ALeft, ARight) : Add__any__any__string(ALeft, ARight);
					break;
				case TSimpleType.stObj:
					// Both operands go to FindBinaryMethodInvoke with the op_Addition name; if no
					// such operator applies, the generic helper adds them.
					if (!FindBinaryMethodInvoke(ALeft, ARight, new[] { "op_Addition" }, out Result))
					{
						Result = Add__any__any__any(ALeft, ARight);
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Subtracts two variants with the same category dispatch as op_Addition, plus a date path
		/// that yields either a day count or a shifted date.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_Subtraction([In] [Variant] object ALeft, [In] [Variant] object ARight)
		{
			object Result = default(object);
			int LType = default(int);
			int RType = default(int);
			TimeSpan STemp = default(TimeSpan);
			DateTime DTemp = default(DateTime);
			double tempDouble = default(double);
			object ExceptObject = default(object);
			switch (FindSimpleType(ALeft, ARight, out LType, out RType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("Subtract", LType, RType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					Result = Unassigned();
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("Subtract");
						Result = Unassigned();
					}
					else
					{
						Result = Null();
					}
					break;
				case TSimpleType.stBoo:
				case TSimpleType.stDbl:
				// Unlike addition, which has a typed string path, strings here join booleans and
				// doubles on the generic helper.
				case TSimpleType.stStr:
					Result = Subtract__any__any__any(ALeft, ARight);
					break;
				case TSimpleType.stI32:
					Result = Subtract__any__any__int(ALeft, ARight);
					break;
				case TSimpleType.stU32:
					Result = Subtract__any__any__uint(ALeft, ARight);
					break;
				case TSimpleType.stI64:
					Result = Subtract__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stU64:
					Result = Subtract__any__any__ulong(ALeft, ARight);
					break;
				case TSimpleType.stDec:
					Result = Subtract__any__any__decimal(ALeft, ARight);
					break;
				case TSimpleType.stDtm:
					switch (RType)
					{
						// When RType is 23, both sides are read as DateTime and the result is
						// their difference in fractional days, as a double. Dates 36 hours apart
						// give 1.5, and the result is negative when the right date is later.
						case 23:
							STemp = ToDateTime(ALeft) - ToDateTime(ARight);
							Result = STemp.TotalDays;
							break;
						default:
							try
							{
								DTemp = ToDateTime(ALeft);
								// Otherwise the right operand is negated and added as days. A NaN
								// or infinite negation throws OverflowException, and the catch
								// below turns it into the generic fallback like any other failure.
								Result = DTemp.AddDays((double.IsNaN(tempDouble = -ToDouble(ARight)) || double.IsInfinity(tempDouble)) ? throw new OverflowException() : tempDouble);
							}
							catch (Exception E)
							{
								ExceptObject = ((!(E is RuntimeWrappedException)) ? ((object)E) : ((RuntimeWrappedException)E).WrappedException);
								Elrevia.Delphi.System.Unit.bfr = ExceptObject;
								// The fallback is retried with the original operands, not with the
								// partly converted values.
								Result = Subtract__any__any__any(ALeft, ARight);
								Elrevia.Delphi.System.Unit.bfr = null;
							}
							break;
					}
					break;
				case TSimpleType.stObj:
					if (!FindBinaryMethodInvoke(ALeft, ARight, new[] { "op_Subtraction" }, out Result))
					{
						Result = Subtract__any__any__any(ALeft, ARight);
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Multiplies two variants. Integer and decimal categories have typed helpers, while
		/// boolean, date, double and string pairs use the generic helper.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_Multiply([In] [Variant] object ALeft, [In] [Variant] object ARight)
		{
			object Result = default(object);
			int LType = default(int);
			int RType = default(int);
			switch (FindSimpleType(ALeft, ARight, out LType, out RType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("Multiply", LType, RType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					Result = Unassigned();
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("Multiply");
						Result = Unassigned();
					}
					else
					{
						Result = Null();
					}
					break;
				case TSimpleType.stI32:
					Result = Multiply__any__any__int(ALeft, ARight);
					break;
				case TSimpleType.stU32:
					Result = Multiply__any__any__uint(ALeft, ARight);
					break;
				case TSimpleType.stI64:
					Result = Multiply__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stU64:
					Result = Multiply__any__any__ulong(ALeft, ARight);
					break;
				case TSimpleType.stDec:
					Result = Multiply__any__any__decimal(ALeft, ARight);
					break;
				case TSimpleType.stBoo:
				case TSimpleType.stDtm:
				case TSimpleType.stDbl:
				case TSimpleType.stStr:
					Result = Multiply__any__any__any(ALeft, ARight);
					break;
				case TSimpleType.stObj:
					// Without a user-defined op_Multiply, object pairs are multiplied by the same
					// generic helper as doubles.
					if (!FindBinaryMethodInvoke(ALeft, ARight, new[] { "op_Multiply" }, out Result))
					{
						Result = Multiply__any__any__any(ALeft, ARight);
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Divides two variants with the same typed dispatch as op_Multiply.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_Division([In] [Variant] object ALeft, [In] [Variant] object ARight)
		{
			object Result = default(object);
			int LType = default(int);
			int RType = default(int);
			switch (FindSimpleType(ALeft, ARight, out LType, out RType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("Divide", LType, RType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					// An Empty pair is reported as division by zero through VarDivideByZeroError,
					// instead of quietly yielding Unassigned as addition and multiplication do.
					VarDivideByZeroError();
					Result = Unassigned();
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("Divide");
						Result = Unassigned();
					}
					else
					{
						Result = Null();
					}
					break;
				case TSimpleType.stI32:
					Result = Divide__any__any__int(ALeft, ARight);
					break;
				case TSimpleType.stU32:
					Result = Divide__any__any__uint(ALeft, ARight);
					break;
				case TSimpleType.stI64:
					Result = Divide__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stU64:
					Result = Divide__any__any__ulong(ALeft, ARight);
					break;
				case TSimpleType.stDec:
					Result = Divide__any__any__decimal(ALeft, ARight);
					break;
				case TSimpleType.stBoo:
				case TSimpleType.stDtm:
				case TSimpleType.stDbl:
				case TSimpleType.stStr:
					// Booleans, dates, doubles and strings have no typed division helper and use
					// the generic one.
					Result = Divide__any__any__any(ALeft, ARight);
					break;
				case TSimpleType.stObj:
					if (!FindBinaryMethodInvoke(ALeft, ARight, new[] { "op_Division" }, out Result))
					{
						Result = Divide__any__any__any(ALeft, ARight);
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Integer division of two variants, with the same dispatch as op_Division except for
		/// booleans and the object fallback.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_IntDivide([In] [Variant] object ALeft, [In] [Variant] object ARight)
		{
			object Result = default(object);
			int LType = default(int);
			int RType = default(int);
			switch (FindSimpleType(ALeft, ARight, out LType, out RType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("IntDivide", LType, RType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					VarDivideByZeroError();
					Result = Unassigned();
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("IntDivide");
						Result = Unassigned();
					}
					else
					{
						Result = Null();
					}
					break;
				case TSimpleType.stBoo:
				case TSimpleType.stI32:
					// Boolean pairs are divided with the 32-bit integer helper.
					Result = IntDivide__any__any__int(ALeft, ARight);
					break;
				case TSimpleType.stU32:
					Result = IntDivide__any__any__uint(ALeft, ARight);
					break;
				case TSimpleType.stI64:
					Result = IntDivide__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stU64:
					Result = IntDivide__any__any__ulong(ALeft, ARight);
					break;
				case TSimpleType.stDec:
					Result = IntDivide__any__any__decimal(ALeft, ARight);
					break;
				case TSimpleType.stDtm:
				case TSimpleType.stDbl:
				case TSimpleType.stStr:
					Result = IntDivide__any__any__any(ALeft, ARight);
					break;
				case TSimpleType.stObj:
					if (!FindBinaryMethodInvoke(ALeft, ARight, new[] { "op_IntDivide" }, out Result))
					{
						// Without a user-defined op_IntDivide, the objects are divided through
						// op_Division, whose own object fallback is the generic divide, and the
						// quotient is passed to op_Trunc.
						Result = op_Trunc(op_Division(ALeft, ARight));
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Remainder of two variants, computed by the CLRModulus helpers chosen by category.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_Modulus([In] [Variant] object ALeft, [In] [Variant] object ARight)
		{
			object Result = default(object);
			int LType = default(int);
			int RType = default(int);
			switch (FindSimpleType(ALeft, ARight, out LType, out RType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("Modulus", LType, RType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					VarDivideByZeroError();
					Result = Unassigned();
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("Modulus");
						Result = Unassigned();
					}
					else
					{
						Result = Null();
					}
					break;
				case TSimpleType.stBoo:
				case TSimpleType.stI32:
					// Boolean pairs use the int remainder helper, as they do for op_IntDivide.
					Result = CLRModulus__any__any__int(ALeft, ARight);
					break;
				case TSimpleType.stU32:
					Result = CLRModulus__any__any__uint(ALeft, ARight);
					break;
				case TSimpleType.stI64:
					Result = CLRModulus__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stU64:
					Result = CLRModulus__any__any__ulong(ALeft, ARight);
					break;
				case TSimpleType.stDec:
					Result = CLRModulus__any__any__decimal(ALeft, ARight);
					break;
				case TSimpleType.stDtm:
				case TSimpleType.stDbl:
				case TSimpleType.stStr:
					Result = CLRModulus__any__any__any(ALeft, ARight);
					break;
				case TSimpleType.stObj:
					if (!FindBinaryMethodInvoke(ALeft, ARight, new[] { "op_Modulus" }, out Result))
					{
						// The object fallback uses the decimal remainder helper, not the generic
						// helper that the other operators fall back to.
						Result = CLRModulus__any__any__decimal(ALeft, ARight);
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Complements a variant, bitwise for numbers.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_LogicalNot([In] [Variant] object AValue)
		{
			object Result = default(object);
			int SType = default(int);
			switch (FindSimpleType(AValue, out SType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("LogicalNot", SType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					// Empty yields the byte 255, a byte with every bit set.
					Result = (byte)255;
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("LogicalNot");
						Result = Unassigned();
					}
					else
					{
						Result = Null();
					}
					break;
				case TSimpleType.stBoo:
					Result = LogicalNot__bool__any(AValue);
					break;
				case TSimpleType.stI32:
					// The int and uint helpers also receive SType, the raw type code; the long and
					// ulong helpers do not.
					Result = LogicalNot__int__any(AValue, SType);
					break;
				case TSimpleType.stU32:
					Result = LogicalNot__uint__any(AValue, SType);
					break;
				case TSimpleType.stI64:
					Result = LogicalNot__long__any(AValue);
					break;
				case TSimpleType.stU64:
					Result = LogicalNot__ulong__any(AValue);
					break;
				case TSimpleType.stDec:
				case TSimpleType.stDtm:
				case TSimpleType.stDbl:
				case TSimpleType.stStr:
					// Decimal, date, double and string operands are all complemented through the
					// 64-bit helper.
					Result = LogicalNot__long__any(AValue);
					break;
				case TSimpleType.stObj:
					// Both op_OnesComplement and op_LogicalNot are offered to FindClassInvoke, so
					// a type that defines either one can supply the result.
					if (!FindClassInvoke(AValue, new[] { "op_OnesComplement", "op_LogicalNot" }, new[] { AValue }, out Result))
					{
						Result = LogicalNot__long__any(AValue);
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// ANDs two variants. In non-strict Null mode, a false operand decides the result even when
		/// the other operand is Null.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_LogicalAnd([In] [Variant] object ALeft, [In] [Variant] object ARight)
		{
			object Result = default(object);
			int LType = default(int);
			int RType = default(int);
			switch (FindSimpleType(ALeft, ARight, out LType, out RType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("LogicalAnd", LType, RType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					Result = Unassigned();
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("LogicalAnd");
						Result = Unassigned();
					}
					else if (LType == 1)
					{
						// When LType is 1, the result is Null if RType is also 1 or the right
						// operand converts to true; otherwise the right operand itself is
						// returned.
						Result = ((RType == 1 || ToBoolean(ARight)) ? Null() : ARight);
					}
					else
					{
						// Otherwise the left operand is converted to boolean. It is returned
						// unless it is true and RType is 1, which gives Null.
						Result = ((ToBoolean(ALeft) && RType == 1) ? Null() : ALeft);
					}
					break;
				case TSimpleType.stBoo:
					Result = LogicalAnd__any__any__bool(ALeft, ARight);
					break;
				case TSimpleType.stI32:
					Result = LogicalAnd__any__any__int(ALeft, ARight);
					break;
				case TSimpleType.stU32:
					Result = LogicalAnd__any__any__uint(ALeft, ARight);
					break;
				case TSimpleType.stI64:
					Result = LogicalAnd__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stU64:
					Result = LogicalAnd__any__any__ulong(ALeft, ARight);
					break;
				case TSimpleType.stDec:
				case TSimpleType.stDtm:
				case TSimpleType.stDbl:
				case TSimpleType.stStr:
					Result = LogicalAnd__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stObj:
					// op_BitwiseAnd and op_LogicalAnd are both offered; if neither applies, the
					// pair is combined as 64-bit values.
					if (!FindBinaryMethodInvoke(ALeft, ARight, new[] { "op_BitwiseAnd", "op_LogicalAnd" }, out Result))
					{
						Result = LogicalAnd__any__any__long(ALeft, ARight);
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// ORs two variants. In non-strict Null mode, a true operand decides the result even when
		/// the other operand is Null.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_LogicalOr([In] [Variant] object ALeft, [In] [Variant] object ARight)
		{
			object Result = default(object);
			int LType = default(int);
			int RType = default(int);
			switch (FindSimpleType(ALeft, ARight, out LType, out RType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("LogicalOr", LType, RType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					Result = Unassigned();
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("LogicalOr");
						Result = Unassigned();
					}
					else if (LType == 1)
					{
						// When LType is 1, the result is Null if RType is also 1 or the right
						// operand converts to false; a true right operand is returned as it is.
						Result = ((RType == 1 || !ToBoolean(ARight)) ? Null() : ARight);
					}
					else
					{
						// The left operand is returned unless it is false and RType is 1, in which
						// case the result is Null.
						Result = ((!ToBoolean(ALeft) && RType == 1) ? Null() : ALeft);
					}
					break;
				case TSimpleType.stBoo:
					Result = LogicalOr__any__any__bool(ALeft, ARight);
					break;
				case TSimpleType.stI32:
					Result = LogicalOr__any__any__int(ALeft, ARight);
					break;
				case TSimpleType.stU32:
					Result = LogicalOr__any__any__uint(ALeft, ARight);
					break;
				case TSimpleType.stI64:
					Result = LogicalOr__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stU64:
					Result = LogicalOr__any__any__ulong(ALeft, ARight);
					break;
				case TSimpleType.stDec:
				case TSimpleType.stDtm:
				case TSimpleType.stDbl:
				case TSimpleType.stStr:
					Result = LogicalOr__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stObj:
					if (!FindBinaryMethodInvoke(ALeft, ARight, new[] { "op_BitwiseOr", "op_LogicalOr" }, out Result))
					{
						Result = LogicalOr__any__any__long(ALeft, ARight);
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Exclusive OR of two variants. It has no Null shortcut like AND and OR, so in non-strict
		/// mode a Null pair always gives Null.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_ExclusiveOr([In] [Variant] object ALeft, [In] [Variant] object ARight)
		{
			object Result = default(object);
			int LType = default(int);
			int RType = default(int);
			switch (FindSimpleType(ALeft, ARight, out LType, out RType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("LogicalXor", LType, RType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					Result = Unassigned();
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("LogicalXor");
						Result = Unassigned();
					}
					else
					{
						Result = Null();
					}
					break;
				case TSimpleType.stBoo:
					Result = LogicalExclusiveOr__any__any__bool(ALeft, ARight);
					break;
				case TSimpleType.stI32:
					Result = LogicalExclusiveOr__any__any__int(ALeft, ARight);
					break;
				case TSimpleType.stU32:
					Result = LogicalExclusiveOr__any__any__uint(ALeft, ARight);
					break;
				case TSimpleType.stI64:
					Result = LogicalExclusiveOr__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stU64:
					Result = LogicalExclusiveOr__any__any__ulong(ALeft, ARight);
					break;
				case TSimpleType.stDec:
				case TSimpleType.stDtm:
				case TSimpleType.stDbl:
				case TSimpleType.stStr:
					// Decimal, date, double and string pairs are combined as 64-bit values.
					Result = LogicalExclusiveOr__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stObj:
					if (!FindBinaryMethodInvoke(ALeft, ARight, new[] { "op_ExclusiveOr" }, out Result))
					{
						Result = LogicalExclusiveOr__any__any__long(ALeft, ARight);
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Shifts left. Boolean pairs use the int helper; decimal, date, double and string pairs
		/// use the long helper.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_LeftShift([In] [Variant] object ALeft, [In] [Variant] object ARight)
		{
			object Result = default(object);
			int LType = default(int);
			int RType = default(int);
			switch (FindSimpleType(ALeft, ARight, out LType, out RType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("LeftShift", LType, RType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					Result = Unassigned();
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("LeftShift");
						Result = Unassigned();
					}
					else
					{
						Result = Null();
					}
					break;
				case TSimpleType.stBoo:
				case TSimpleType.stI32:
					Result = LeftShift__any__any__int(ALeft, ARight);
					break;
				case TSimpleType.stU32:
					Result = LeftShift__any__any__uint(ALeft, ARight);
					break;
				case TSimpleType.stI64:
					Result = LeftShift__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stU64:
					Result = LeftShift__any__any__ulong(ALeft, ARight);
					break;
				case TSimpleType.stDec:
				case TSimpleType.stDtm:
				case TSimpleType.stDbl:
				case TSimpleType.stStr:
					Result = LeftShift__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stObj:
					// Objects may supply either op_LeftShift or op_SignedLeftShift; if neither
					// applies, the long helper shifts them.
					if (!FindBinaryMethodInvoke(ALeft, ARight, new[] { "op_LeftShift", "op_SignedLeftShift" }, out Result))
					{
						Result = LeftShift__any__any__long(ALeft, ARight);
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Shifts right, with the same type routing as op_LeftShift.
		/// </summary>
		[SpecialName]
		[return: Variant]
		public static object op_RightShift([In] [Variant] object ALeft, [In] [Variant] object ARight)
		{
			object Result = default(object);
			int LType = default(int);
			int RType = default(int);
			switch (FindSimpleType(ALeft, ARight, out LType, out RType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("RightShift", LType, RType);
					Result = Unassigned();
					break;
				case TSimpleType.stEmp:
					Result = Unassigned();
					break;
				case TSimpleType.stNul:
					if (NullStrictOperations)
					{
						VarInvalidNullOpError("RightShift");
						Result = Unassigned();
					}
					else
					{
						Result = Null();
					}
					break;
				case TSimpleType.stBoo:
				case TSimpleType.stI32:
					Result = RightShift__any__any__int(ALeft, ARight);
					break;
				case TSimpleType.stU32:
					Result = RightShift__any__any__uint(ALeft, ARight);
					break;
				case TSimpleType.stI64:
					Result = RightShift__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stU64:
					Result = RightShift__any__any__ulong(ALeft, ARight);
					break;
				case TSimpleType.stDec:
				case TSimpleType.stDtm:
				case TSimpleType.stDbl:
				case TSimpleType.stStr:
					Result = RightShift__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stObj:
					// Objects may supply either op_RightShift or op_SignedRightShift before the
					// long fallback.
					if (!FindBinaryMethodInvoke(ALeft, ARight, new[] { "op_RightShift", "op_SignedRightShift" }, out Result))
					{
						Result = RightShift__any__any__long(ALeft, ARight);
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Tests equality and returns a plain bool rather than a variant, so after an error report
		/// that returns, the answer is false instead of Unassigned.
		/// </summary>
		[SpecialName]
		public static bool op_Equality([In] [Variant] object ALeft, [In] [Variant] object ARight)
		{
			bool Result = default(bool);
			int LType = default(int);
			int RType = default(int);
			TVariantRelationship R = default(TVariantRelationship);
			Exception OpError = default(Exception);
			switch (FindSimpleType(ALeft, ARight, out LType, out RType))
			{
				case TSimpleType.stErr:
					VarInvalidOpError("Equal", LType, RType);
					Result = false;
					break;
				case TSimpleType.stEmp:
					// An Empty pair counts as equal only when both LType and RType are 0.
					Result = (((LType == 0 && RType == 0) ? 1 : 0) == 1);
					break;
				case TSimpleType.stNul:
					Result = false;
					// NullEqualityRule takes the place of NullStrictOperations here. ncrError
					// reports through VarInvalidNullOpError; ncrLoose gives true only when both
					// LType and RType are 1; any other rule gives false.
					if (NullEqualityRule == TNullCompareRule.ncrError)
					{
						VarInvalidNullOpError("Equal");
					}
					else if (NullEqualityRule == TNullCompareRule.ncrLoose)
					{
						Result = (((LType == 1 && RType == 1) ? 1 : 0) == 1);
					}
					break;
				case TSimpleType.stBoo:
					try
					{
						// If either side cannot be converted to a boolean, the pair is compared
						// again with the int helper.
						Result = ToBoolean(ALeft) == ToBoolean(ARight);
					}
					catch (Exception E)
					{
						object ExceptObject = ((!(E is RuntimeWrappedException)) ? ((object)E) : ((RuntimeWrappedException)E).WrappedException);
						Elrevia.Delphi.System.Unit.bfr = ExceptObject;
						Result = Equal__any__any__int(ALeft, ARight);
						Elrevia.Delphi.System.Unit.bfr = null;
					}
					break;
				case TSimpleType.stI32:
					Result = Equal__any__any__int(ALeft, ARight);
					break;
				case TSimpleType.stU32:
					Result = Equal__any__any__uint(ALeft, ARight);
					break;
				case TSimpleType.stI64:
					Result = Equal__any__any__long(ALeft, ARight);
					break;
				case TSimpleType.stU64:
					Result = Equal__any__any__ulong(ALeft, ARight);
					break;
				case TSimpleType.stDec:
					Result = Equal__any__any__decimal(ALeft, ARight);
					break;
				case TSimpleType.stDtm:
					try
					{
						// DateTime equality compares ticks only, so two values that differ only in
						// DateTimeKind count as equal.
						Result = ToDateTime(ALeft) == ToDateTime(ARight);
					}
					catch (Exception E)
					{
						object ExceptObject = ((!(E is RuntimeWrappedException)) ? ((object)E) : ((RuntimeWrappedException)E).WrappedException);
						Elrevia.Delphi.System.Unit.bfr = ExceptObject;
						Result = Equal__any__any__any(ALeft, ARight);
						Elrevia.Delphi.System.Unit.bfr = null;
					}
					break;
				case TSimpleType.stDbl:
				case TSimpleType.stStr:
					Result = Equal__any__any__any(ALeft, ARight);
					break;
				case TSimpleType.stObj:
					// For objects, a unified comparison is tried first, and only vrEqual counts as
					// equal. After that come a user-defined op_Equality, the generic helper and
					// finally object.Equals.
					if (FindUnifiedCompare(ALeft, ARight, out R))
					{
						Result = (R == TVariantRelationship.vrEqual);
					}
					else if (!FindBinaryMethodInvoke(ALeft, ARight, new[] { "op_Equality" }, out Result))
					{
						try
						{
							Result = Equal__any__any__any(ALeft, ARight);
						}
						catch (Exception E)
						{
							object ExceptObject = ((!(E is RuntimeWrappedException)) ? ((object)E) : ((RuntimeWrappedException)E).WrappedException);
							Elrevia.Delphi.System.Unit.bfr = ExceptObject;
							try
							{
								// object.Equals gives true for two nulls and otherwise defers to
								// ALeft.Equals(ARight) when neither side is null.
								Result = object.Equals(ALeft, ARight);
							}
							catch (Exception InnerE)
							{
								// Elrevia.Delphi.System.Unit.bfr now holds the inner exception, replacing the one from
								// the first attempt, until the handler returns. It is cleared here
								// and again on line 1018, so neither path leaves it set.
								Elrevia.Delphi.System.Unit.bfr = InnerE;
								OpError = InnerE;
								// UnhandledOperationException receives the inner exception, the
								// operation name and both operands; if it returns, the comparison
								// counts as false.
								UnhandledOperationException(OpError, "Equal", ALeft, ARight);
								Result = false;
								Elrevia.Delphi.System.Unit.bfr = null;
							}
							Elrevia.Delphi.System.Unit.bfr = null;
						}
					}
					break;
			}
			return Result;
		}
	}
}
