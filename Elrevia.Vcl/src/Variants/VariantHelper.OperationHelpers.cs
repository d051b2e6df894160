/*
 * Converts text and variant operands to fixed types and carries out the arithmetic, bitwise and
 * comparison work of variant operators, one static method per operation and target type. Each
 * method first converts both operands through the class's To... helpers, then computes in that
 * type. Integer sums, differences, products and quotients are taken wider or checked, so a result
 * that leaves its type comes back in a wider type instead of wrapping. Generic subtraction,
 * multiplication, division and modulus run on Doubles in DoubleOp, which reports a failure through
 * UnhandledOperationException under the operation's name; the Decimal forms run in DecimalOp,
 * which falls back to DoubleOp. TVariantValue and op_Implicit put off conversion until the value
 * is assigned to a typed target, and every comparison reduces to one three-way compare in the
 * chosen type.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.Variants
{
    /// <summary>
    /// The operation helpers that the operators of the other parts hand their work to. A name
    /// reads Operation__left__right__type: both operands are converted to the type after the last
    /// "__" ("any": Double, or text when both sides are text) and the operation is done in it.
    /// Integer results that leave their type widen (Int32 to Int64, Int64 to Decimal) as variant
    /// arithmetic does.
    /// </summary>
    public partial class VariantHelper
    {
        public const int varNull = 1;
        public const int varCurrency = 6;
        public const int varDate = 7;

        //-- the conversion of a variant to a typed value ---------------------------------------

        /// <summary>
        /// The result of converting a variant: it converts implicitly to whichever type the
        /// caller assigns it to, through the matching ImplicitTo... method.
        /// </summary>
        public struct TVariantValue
        {
            /// <summary>
            /// The raw variant as handed to op_Implicit; nothing is converted until one of the
            /// operators below runs.
            /// </summary>
            public object FValue;

            public TVariantValue(object AValue) { FValue = AValue; }

            /// <summary>
            /// A value that already is a DBNull is returned as it is; anything else goes through
            /// ImplicitToDBNull.
            /// </summary>
            public static implicit operator System.DBNull(TVariantValue V) => V.FValue as System.DBNull ?? ImplicitToDBNull(V.FValue);
            /// <summary>
            /// Each operator hands FValue to its ImplicitTo... method, so a failed conversion shows
            /// at the assignment, not where the TVariantValue was made.
            /// </summary>
            public static implicit operator short(TVariantValue V) => ImplicitToInt16(V.FValue);
            public static implicit operator int(TVariantValue V) => ImplicitToInt32(V.FValue);
            public static implicit operator float(TVariantValue V) => ImplicitToSingle(V.FValue);
            public static implicit operator double(TVariantValue V) => ImplicitToDouble(V.FValue);
            public static implicit operator DateTime(TVariantValue V) => ImplicitToDateTime(V.FValue);
            public static implicit operator string(TVariantValue V) => ImplicitToString(V.FValue);
            public static implicit operator bool(TVariantValue V) => ImplicitToBoolean(V.FValue);
            public static implicit operator decimal(TVariantValue V) => ImplicitToDecimal(V.FValue);
            public static implicit operator sbyte(TVariantValue V) => ImplicitToSByte(V.FValue);
            public static implicit operator byte(TVariantValue V) => ImplicitToByte(V.FValue);
            public static implicit operator ushort(TVariantValue V) => ImplicitToUInt16(V.FValue);
            public static implicit operator uint(TVariantValue V) => ImplicitToUInt32(V.FValue);
            public static implicit operator long(TVariantValue V) => ImplicitToInt64(V.FValue);
            public static implicit operator ulong(TVariantValue V) => ImplicitToUInt64(V.FValue);
            public static implicit operator char(TVariantValue V) => ImplicitToChar(V.FValue);
            public static implicit operator Currency(TVariantValue V) => ImplicitToCurrency(V.FValue);
            public static implicit operator TDateTime(TVariantValue V) => ImplicitToTDateTime(V.FValue);
            public static implicit operator byte[](TVariantValue V) => ImplicitToBytes(V.FValue);
            public static implicit operator AnsiString(TVariantValue V) => ImplicitToAnsiString(V.FValue);
            public static implicit operator WordBool(TVariantValue V) => ImplicitToWordBool(V.FValue);
            public static implicit operator LongBool(TVariantValue V) => ImplicitToLongBool(V.FValue);

            /// <summary>
            /// Without this override a TVariantValue would format as its struct name; here it shows
            /// the wrapped value's text.
            /// </summary>
            public override string ToString() => VariantHelper.ToString(FValue);
        }

        /// <summary>
        /// Variant to any typed value: the result converts to the type it is assigned to.
        /// </summary>
        public static TVariantValue op_Implicit([In][Variant] object AValue) => new TVariantValue(AValue);

        //-- text to values ----------------------------------------------------------------------

        public static double StrToFloat(string S) => Elrevia.Vcl.SysUtils.Unit.StrToFloat(S);

        /// <summary>
        /// Pass-throughs to the SysUtils parsers; the accepted text and the errors are theirs.
        /// </summary>
        public static long StrToInt64(string S) => Elrevia.Vcl.SysUtils.Unit.StrToInt64(S);

        public static ulong StrToUInt64(string S) => Elrevia.Vcl.SysUtils.Unit.StrToUInt64(S);

        public static int StringToInt32(string S) => Elrevia.Vcl.SysUtils.Unit.StrToInt(S);

        public static TDateTime StrToDateTime(string S) => Elrevia.Vcl.SysUtils.Unit.StrToDateTime(S);

        /// <summary>
        /// Whole numbers from 0 to 4294967295; a larger number raises a range error.
        /// </summary>
        public static uint StrToUInt(string S)
        {
            // Parsed as UInt64 first, so a value from 4294967296 up to the UInt64 limit reaches
            // the range check below instead of failing inside the parser.
            ulong V = Elrevia.Vcl.SysUtils.Unit.StrToUInt64(S);
            if (V > uint.MaxValue) throw Elrevia.Delphi.System.Unit.CreateRangeError();
            return (uint)V;
        }

        /// <summary>
        /// "True"/"False" in any case, or a number (zero is false).
        /// </summary>
        public static bool StrToBool(string S)
        {
            // On failure the message formats the SInvalidBoolean resource text with the input S.
            if (!Elrevia.Vcl.SysUtils.Unit.TryStrToBool(S, out bool Value))
                throw new EConvertError(Elrevia.Vcl.SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SysConst.Unit), Elrevia.Vcl.SysConst.Unit.SInvalidBoolean), new object[] { S }));
            return Value;
        }

        /// <summary>
        /// A number written with the unit's decimal separator, read exactly.
        /// </summary>
        public static decimal StrToDecimal(string S)
        {
            // Surrounding spaces are cut here because the parse styles below allow no leading or
            // trailing white space.
            string T = Elrevia.Vcl.SysUtils.Unit.Trim(S);
            // With no separator set, a period is used.
            string Sep = Elrevia.Vcl.SysUtils.Unit.DecimalSeparator ?? ".";
            // With separator ',' the text '1,5' becomes '1.5' and gives 1.5, while '1.5' is
            // refused because it holds a period that is not the separator; with separator '.' the
            // Replace changes nothing. No thousands separators are allowed, and an exponent such
            // as '1e3' reads as 1000.
            if ((Sep == "." || T.IndexOf('.') < 0) && decimal.TryParse(T.Replace(Sep, "."), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out decimal Value))
                return Value;
            // Empty, malformed or out-of-range text ends here, with the SInvalidFloat message
            // holding the input.
            throw new EConvertError(Elrevia.Vcl.SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SysConst.Unit), Elrevia.Vcl.SysConst.Unit.SInvalidFloat), new object[] { S }));
        }

        /// <summary>
        /// Goes through StrToDecimal, so it takes the same separator rules and errors.
        /// </summary>
        public static Currency StrToCurr(string S) => (Currency)StrToDecimal(S);

        /// <summary>
        /// A Double rounded (halves to even) to UInt64; outside its range an overflow error.
        /// </summary>
        public static ulong CheckToUint64(double D)
        {
            // Math.Round halves to even: 2.5 gives 2 and 3.5 gives 4; -0.4 and -0.5 round to
            // negative zero, which passes the R < 0 test and returns 0.
            double R = global::System.Math.Round(D);
            // 18446744073709551616.0 is 2 to the 64th, exact as a Double, so >= rejects it and
            // everything above UInt64.MaxValue; NaN fails every comparison and needs its own test.
            if (double.IsNaN(R) || R < 0 || R >= 18446744073709551616.0) throw Elrevia.Delphi.System.Unit.CreateOverflowError();
            return (ulong)R;
        }

        /// <summary>
        /// The second attempt of CopyAsSystemType: through Double, then through text.
        /// </summary>
        [return: Variant]
        public static object zm([In][Variant] object AValue, [In] Type ASystemType) => CopyViaDouble(AValue, ASystemType);

        //-- negation ----------------------------------------------------------------------------

        [return: Variant]
        public static object Negative_any__any([In][Variant] object AValue) => NegateVariant(AValue);

        /// <summary>
        /// Unsigned operands go to NegateVariantInteger instead of NegateVariant.
        /// </summary>
        [return: Variant]
        public static object Negative__ulong__any(ulong AValue) => NegateVariantInteger(AValue);

        //-- arithmetic --------------------------------------------------------------------------

        /// <summary>
        /// A whole number as Int32 when it fits, else as Int64.
        /// </summary>
        static object FitInt32(long V) => V >= int.MinValue && V <= int.MaxValue ? (object)(int)V : V;

        /// <summary>
        /// Returns UInt32 only for 0 to uint.MaxValue; anything else, negative values included,
        /// stays Int64.
        /// </summary>
        static object FitUInt32(long V) => V >= 0 && V <= uint.MaxValue ? (object)(uint)V : V;

        /// <summary>
        /// A Double result; NaN or an infinity is an overflow.
        /// </summary>
        static object Finite(double V) => double.IsNaN(V) || double.IsInfinity(V) ? throw new OverflowException() : (object)V;

        /// <summary>
        /// Runs a Double operation; a failure is reported as the failed operation.
        /// </summary>
        static object DoubleOp(string AOperation, object ALeft, object ARight, Func<double, double, double> Op)
        {
            // Both operands become Double before Op runs; Finite turns a NaN or infinite result
            // into OverflowException, so e.g. 1e308 * 10 is reported as a failed Multiply instead
            // of being returned as infinity.
            try { return Finite(Op(ToDouble(ALeft), ToDouble(ARight))); }
            catch (Exception E)
            {
                // CurrentException holds E only while UnhandledOperationException runs and is
                // reset afterwards.
                Elrevia.Delphi.System.Unit.CurrentException = E;
                UnhandledOperationException(E, AOperation, ALeft, ARight);
                Elrevia.Delphi.System.Unit.CurrentException = null;
                // When the report returns normally, the operation's result is Unassigned().
                return Unassigned();
            }
        }

        /// <summary>
        /// Runs a Decimal operation; a value that does not fit a Decimal is retried as Double.
        /// Division by zero is not retried.
        /// </summary>
        static object DecimalOp(string AOperation, object ALeft, object ARight, Func<decimal, decimal, decimal> Op, Func<double, double, double> DoubleVersion)
        {
            // The conversions run inside the try, so a failed conversion to Decimal also falls
            // back to Double. The DivideByZeroException clause must stay above the general one, or
            // a zero divisor would be retried as Double.
            try { return Op(ToDecimal(ALeft), ToDecimal(ARight)); }
            catch (DivideByZeroException) { throw; }
            catch (Exception E)
            {
                // CurrentException holds E while the Double retry runs: 1e20m * 1e20m overflows
                // Decimal and is recomputed as the Double 1e40; a failure of the retry is reported
                // by DoubleOp under the same operation name.
                Elrevia.Delphi.System.Unit.CurrentException = E;
                object Result = DoubleOp(AOperation, ALeft, ARight, DoubleVersion);
                Elrevia.Delphi.System.Unit.CurrentException = null;
                return Result;
            }
        }

        /// <summary>
        /// Exact sum (Sign &gt; 0) or difference (otherwise) of two Int64 values in Decimal, used
        /// once the checked Int64 form overflowed; long.MaxValue + 1 gives 9223372036854775808m.
        /// </summary>
        static decimal WideSum(long A, long B, int Sign) => Sign > 0 ? (decimal)A + B : (decimal)A - B;

        /// <summary>
        /// The generic, text and Decimal additions are handed to AddVariants, AddAsStrings and
        /// AddDecimalVariants.
        /// </summary>
        [return: Variant] public static object Add__any__any__any([In][Variant] object ALeft, [In][Variant] object ARight) => AddVariants(ALeft, ARight);
        [return: Variant] public static object Add__any__any__string([In][Variant] object ALeft, [In][Variant] object ARight) => AddAsStrings(ALeft, ARight);
        [return: Variant] public static object Add__any__any__decimal([In][Variant] object ALeft, [In][Variant] object ARight) => AddDecimalVariants(ALeft, ARight);
        /// <summary>
        /// The Int32 sum is taken in Int64, where it cannot overflow, and FitInt32 keeps Int64 only
        /// when needed: 2147483647 + 1 gives Int64 2147483648, while 2 + 3 stays Int32 5.
        /// </summary>
        [return: Variant] public static object Add__any__any__int([In][Variant] object ALeft, [In][Variant] object ARight) => FitInt32((long)ToInt32(ALeft) + ToInt32(ARight));
        /// <summary>
        /// Two UInt32 values sum to at most 8589934590, well inside Int64, so FitUInt32 can choose
        /// the type afterwards.
        /// </summary>
        [return: Variant] public static object Add__any__any__uint([In][Variant] object ALeft, [In][Variant] object ARight) => FitUInt32((long)ToUInt32(ALeft) + ToUInt32(ARight));
        [return: Variant]
        public static object Add__any__any__long([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            long A = ToInt64(ALeft), B = ToInt64(ARight);
            // checked makes the overflow visible; the catch redoes the sum exactly in Decimal.
            try { return checked(A + B); } catch (OverflowException) { return WideSum(A, B, 1); }
        }
        [return: Variant]
        public static object Add__any__any__ulong([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            ulong A = ToUInt64(ALeft), B = ToUInt64(ARight);
            // An overflowing UInt64 sum comes back as Decimal: 18446744073709551615 + 1 gives
            // 18446744073709551616m.
            try { return checked(A + B); } catch (OverflowException) { return (decimal)A + B; }
        }

        /// <summary>
        /// The string names the operation that UnhandledOperationException reports when the Double
        /// subtraction fails.
        /// </summary>
        [return: Variant] public static object Subtract__any__any__any([In][Variant] object ALeft, [In][Variant] object ARight) => DoubleOp("Subtract", ALeft, ARight, (A, B) => A - B);
        /// <summary>
        /// The second lambda is the same subtraction on Doubles, used only by DecimalOp's retry.
        /// </summary>
        [return: Variant] public static object Subtract__any__any__decimal([In][Variant] object ALeft, [In][Variant] object ARight) => DecimalOp("Subtract", ALeft, ARight, (A, B) => A - B, (A, B) => A - B);
        /// <summary>
        /// As for Int32 addition, the difference is taken in Int64 and narrowed by FitInt32.
        /// </summary>
        [return: Variant] public static object Subtract__any__any__int([In][Variant] object ALeft, [In][Variant] object ARight) => FitInt32((long)ToInt32(ALeft) - ToInt32(ARight));
        /// <summary>
        /// Taken in Int64 so that 1 - 2 gives Int64 -1 instead of wrapping to 4294967295.
        /// </summary>
        [return: Variant] public static object Subtract__any__any__uint([In][Variant] object ALeft, [In][Variant] object ARight) => FitUInt32((long)ToUInt32(ALeft) - ToUInt32(ARight));
        [return: Variant]
        public static object Subtract__any__any__long([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            long A = ToInt64(ALeft), B = ToInt64(ARight);
            // An overflow such as long.MinValue - 1 is redone in Decimal, giving
            // -9223372036854775809m.
            try { return checked(A - B); } catch (OverflowException) { return WideSum(A, B, -1); }
        }
        [return: Variant]
        public static object Subtract__any__any__ulong([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            ulong A = ToUInt64(ALeft), B = ToUInt64(ARight);
            // With A >= B there is no borrow, so the UInt64 difference is exact.
            if (A >= B) return A - B;
            // A negative difference is exact in Decimal and becomes Int64 when it is no lower than
            // long.MinValue: 3 - 5 gives Int64 -2, while 0 - 18446744073709551615 stays Decimal.
            decimal D = (decimal)A - B;
            return D >= long.MinValue ? (object)(long)D : D;
        }

        /// <summary>
        /// Multiplication of generic operands on Doubles; an infinite product is reported as a
        /// failed Multiply.
        /// </summary>
        [return: Variant] public static object Multiply__any__any__any([In][Variant] object ALeft, [In][Variant] object ARight) => DoubleOp("Multiply", ALeft, ARight, (A, B) => A * B);
        [return: Variant] public static object Multiply__any__any__decimal([In][Variant] object ALeft, [In][Variant] object ARight) => DecimalOp("Multiply", ALeft, ARight, (A, B) => A * B, (A, B) => A * B);
        /// <summary>
        /// Two Int32 factors multiply to at most 2 to the 62nd in size, so the Int64 product is
        /// exact before FitInt32 picks the type; 65536 * 65536 gives Int64 4294967296.
        /// </summary>
        [return: Variant] public static object Multiply__any__any__int([In][Variant] object ALeft, [In][Variant] object ARight) => FitInt32((long)ToInt32(ALeft) * ToInt32(ARight));
        [return: Variant]
        public static object Multiply__any__any__uint([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            // Casting one factor to UInt64 makes the multiply 64-bit; (2^32 - 1) squared still
            // fits, so no check is needed, and a product above uint.MaxValue stays UInt64.
            ulong P = (ulong)ToUInt32(ALeft) * ToUInt32(ARight);
            return P <= uint.MaxValue ? (object)(uint)P : P;
        }
        [return: Variant]
        public static object Multiply__any__any__long([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            long A = ToInt64(ALeft), B = ToInt64(ARight);
            // The Decimal product is exact up to Decimal's limit of about 7.9e28; larger products,
            // such as long.MaxValue * long.MaxValue, raise OverflowException from the Decimal
            // multiply itself.
            try { return checked(A * B); } catch (OverflowException) { return (decimal)A * B; }
        }
        [return: Variant]
        public static object Multiply__any__any__ulong([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            ulong A = ToUInt64(ALeft), B = ToUInt64(ARight);
            // Same fallback as Int64: 4294967296 * 4294967296 overflows UInt64 and gives
            // 18446744073709551616m.
            try { return checked(A * B); } catch (OverflowException) { return (decimal)A * B; }
        }

        /// <summary>
        /// Division (/) always gives a Double, but for Decimal operands; a zero divisor raises
        /// the divide-by-zero error.
        /// </summary>
        [return: Variant]
        public static object Divide__any__any__any([In][Variant] object ALeft, [In][Variant] object ARight)
            => DoubleOp("Divide", ALeft, ARight, (A, B) => B == 0 ? throw new DivideByZeroException(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SysConst.Unit), Elrevia.Vcl.SysConst.Unit.SDivByZero)) : A / B);
        /// <summary>
        /// Decimal division by zero raises DivideByZeroException, which DecimalOp passes on
        /// unchanged; an overflowing quotient is retried as Double.
        /// </summary>
        [return: Variant] public static object Divide__any__any__decimal([In][Variant] object ALeft, [In][Variant] object ARight) => DecimalOp("Divide", ALeft, ARight, (A, B) => A / B, (A, B) => A / B);
        /// <summary>
        /// Integer operands of / are widened to Double by DivideWhole, so 7 / 2 gives 3.5, not 3.
        /// </summary>
        [return: Variant] public static object Divide__any__any__int([In][Variant] object ALeft, [In][Variant] object ARight) => DivideWhole(ToInt32(ALeft), ToInt32(ARight));
        [return: Variant] public static object Divide__any__any__uint([In][Variant] object ALeft, [In][Variant] object ARight) => DivideWhole(ToUInt32(ALeft), ToUInt32(ARight));
        [return: Variant] public static object Divide__any__any__long([In][Variant] object ALeft, [In][Variant] object ARight) => DivideWhole(ToInt64(ALeft), ToInt64(ARight));
        /// <summary>
        /// Int64 and UInt64 operands beyond 2 to the 53rd lose low bits on the way to Double.
        /// </summary>
        [return: Variant] public static object Divide__any__any__ulong([In][Variant] object ALeft, [In][Variant] object ARight) => DivideWhole(ToUInt64(ALeft), ToUInt64(ARight));

        /// <summary>
        /// Shared by the four integer divisions; each integer type converts to Double implicitly on
        /// the call.
        /// </summary>
        static object DivideWhole(double A, double B)
        {
            // The zero divisor goes to VarDivideByZeroError before the Double division runs.
            if (B == 0) VarDivideByZeroError();
            return A / B;
        }

        /// <summary>
        /// Integer division (div): the quotient truncated toward zero.
        /// </summary>
        [return: Variant] public static object IntDivide__any__any__any([In][Variant] object ALeft, [In][Variant] object ARight) => IntDivide__any__any__long(ALeft, ARight);
        [return: Variant]
        public static object IntDivide__any__any__decimal([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            decimal A = ToDecimal(ALeft), B = ToDecimal(ARight);
            // A zero divisor is sent to VarDivideByZeroError before Decimal division runs.
            if (B == 0) VarDivideByZeroError();
            // decimal.Truncate cuts toward zero: -7 div 2 is -3.5, truncated to -3.
            return decimal.Truncate(A / B);
        }
        [return: Variant]
        public static object IntDivide__any__any__int([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            // Read into Int64 so that int.MinValue div -1 gives 2147483648, which FitInt32 returns
            // as Int64 instead of overflowing.
            long A = ToInt32(ALeft), B = ToInt32(ARight);
            if (B == 0) VarDivideByZeroError();
            return FitInt32(A / B);
        }
        [return: Variant]
        public static object IntDivide__any__any__uint([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            uint A = ToUInt32(ALeft), B = ToUInt32(ARight);
            if (B == 0) VarDivideByZeroError();
            // UInt32 division cannot overflow, so the quotient keeps the operand type.
            return A / B;
        }
        [return: Variant]
        public static object IntDivide__any__any__long([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            long A = ToInt64(ALeft), B = ToInt64(ARight);
            if (B == 0) VarDivideByZeroError();
            // long.MinValue / -1 would overflow Int64, where the runtime raises OverflowException,
            // so its exact value 9223372036854775808 is given as Decimal.
            if (B == -1 && A == long.MinValue) return -(decimal)A;
            return A / B;
        }
        [return: Variant]
        public static object IntDivide__any__any__ulong([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            ulong A = ToUInt64(ALeft), B = ToUInt64(ARight);
            if (B == 0) VarDivideByZeroError();
            return A / B;
        }

        /// <summary>
        /// The remainder as the runtime's % operator gives it (the sign of the dividend).
        /// </summary>
        [return: Variant]
        public static object CLRModulus__any__any__any([In][Variant] object ALeft, [In][Variant] object ARight)
            => DoubleOp("Modulus", ALeft, ARight, (A, B) => B == 0 ? throw new DivideByZeroException(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SysConst.Unit), Elrevia.Vcl.SysConst.Unit.SDivByZero)) : A % B);
        /// <summary>
        /// As with the Double remainder, the Decimal one keeps the dividend's sign: -7.5 mod 2
        /// gives -1.5.
        /// </summary>
        [return: Variant]
        public static object CLRModulus__any__any__decimal([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            decimal A = ToDecimal(ALeft), B = ToDecimal(ARight);
            if (B == 0) VarDivideByZeroError();
            return A % B;
        }
        [return: Variant]
        public static object CLRModulus__any__any__int([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            int A = ToInt32(ALeft), B = ToInt32(ARight);
            if (B == 0) VarDivideByZeroError();
            // Any value mod -1 is 0, and int.MinValue % -1 raises OverflowException in the
            // runtime, so -1 is answered directly.
            return B == -1 ? 0 : A % B;
        }
        [return: Variant]
        public static object CLRModulus__any__any__uint([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            uint A = ToUInt32(ALeft), B = ToUInt32(ARight);
            if (B == 0) VarDivideByZeroError();
            return A % B;
        }
        [return: Variant]
        public static object CLRModulus__any__any__long([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            long A = ToInt64(ALeft), B = ToInt64(ARight);
            if (B == 0) VarDivideByZeroError();
            // The same short cut as for Int32, here avoiding the overflow of long.MinValue % -1.
            return B == -1 ? 0L : A % B;
        }
        [return: Variant]
        public static object CLRModulus__any__any__ulong([In][Variant] object ALeft, [In][Variant] object ARight)
        {
            ulong A = ToUInt64(ALeft), B = ToUInt64(ARight);
            if (B == 0) VarDivideByZeroError();
            return A % B;
        }

        //-- logical and bitwise operations ----------------------------------------------------------

        [return: Variant] public static object LogicalNot__bool__any([In][Variant] object AValue) => !ToBoolean(AValue);

        /// <summary>
        /// The complement keeps the operand's own width: SType 2 (SmallInt) and 16 (ShortInt)
        /// stay that size, any other type is complemented as Int32.
        /// </summary>
        [return: Variant]
        public static object LogicalNot__int__any([In][Variant] object AValue, int SType)
        {
            switch (SType)
            {
                // ~ on a short yields an Int32 and the cast brings it back to 16 bits: 5 gives the
                // SmallInt -6.
                case 2: return (short)~ToInt16(AValue);
                // The same narrowing for ShortInt: 5 gives the ShortInt -6.
                case 16: return (sbyte)~ToSByte(AValue);
                default: return ~ToInt32(AValue);
            }
        }

        /// <summary>
        /// As LogicalNot__int__any for the unsigned types: 17 (Byte) and 18 (Word) keep their size.
        /// </summary>
        [return: Variant]
        public static object LogicalNot__uint__any([In][Variant] object AValue, int SType)
        {
            switch (SType)
            {
                // Without the cast ~ would give an Int32: byte 15 would become -16, with it the
                // result is the Byte 240.
                case 17: return (byte)~ToByte(AValue);
                case 18: return (ushort)~ToUInt16(AValue);
                // Every other code complements as UInt32, so 0 gives 4294967295.
                default: return ~ToUInt32(AValue);
            }
        }

        /// <summary>
        /// Int64 and UInt64 complements keep their width with no cast, since ~ is defined on those
        /// types.
        /// </summary>
        [return: Variant] public static object LogicalNot__long__any([In][Variant] object AValue) => ~ToInt64(AValue);
        [return: Variant] public static object LogicalNot__ulong__any([In][Variant] object AValue) => ~ToUInt64(AValue);

        /// <summary>
        /// The non-short-circuit &amp; converts both operands even when the left one is false, so a
        /// failing conversion on the right still raises.
        /// </summary>
        [return: Variant] public static object LogicalAnd__any__any__bool([In][Variant] object ALeft, [In][Variant] object ARight) => ToBoolean(ALeft) & ToBoolean(ARight);
        /// <summary>
        /// On integers the operation is bitwise: 12 and 10 gives 8.
        /// </summary>
        [return: Variant] public static object LogicalAnd__any__any__int([In][Variant] object ALeft, [In][Variant] object ARight) => ToInt32(ALeft) & ToInt32(ARight);
        [return: Variant] public static object LogicalAnd__any__any__uint([In][Variant] object ALeft, [In][Variant] object ARight) => ToUInt32(ALeft) & ToUInt32(ARight);
        [return: Variant] public static object LogicalAnd__any__any__long([In][Variant] object ALeft, [In][Variant] object ARight) => ToInt64(ALeft) & ToInt64(ARight);
        [return: Variant] public static object LogicalAnd__any__any__ulong([In][Variant] object ALeft, [In][Variant] object ARight) => ToUInt64(ALeft) & ToUInt64(ARight);

        /// <summary>
        /// Like the And above, | converts both sides even when the left one is true.
        /// </summary>
        [return: Variant] public static object LogicalOr__any__any__bool([In][Variant] object ALeft, [In][Variant] object ARight) => ToBoolean(ALeft) | ToBoolean(ARight);
        /// <summary>
        /// 12 or 10 gives 14.
        /// </summary>
        [return: Variant] public static object LogicalOr__any__any__int([In][Variant] object ALeft, [In][Variant] object ARight) => ToInt32(ALeft) | ToInt32(ARight);
        [return: Variant] public static object LogicalOr__any__any__uint([In][Variant] object ALeft, [In][Variant] object ARight) => ToUInt32(ALeft) | ToUInt32(ARight);
        [return: Variant] public static object LogicalOr__any__any__long([In][Variant] object ALeft, [In][Variant] object ARight) => ToInt64(ALeft) | ToInt64(ARight);
        [return: Variant] public static object LogicalOr__any__any__ulong([In][Variant] object ALeft, [In][Variant] object ARight) => ToUInt64(ALeft) | ToUInt64(ARight);

        [return: Variant] public static object LogicalExclusiveOr__any__any__bool([In][Variant] object ALeft, [In][Variant] object ARight) => ToBoolean(ALeft) ^ ToBoolean(ARight);
        /// <summary>
        /// 12 xor 10 gives 6.
        /// </summary>
        [return: Variant] public static object LogicalExclusiveOr__any__any__int([In][Variant] object ALeft, [In][Variant] object ARight) => ToInt32(ALeft) ^ ToInt32(ARight);
        [return: Variant] public static object LogicalExclusiveOr__any__any__uint([In][Variant] object ALeft, [In][Variant] object ARight) => ToUInt32(ALeft) ^ ToUInt32(ARight);
        [return: Variant] public static object LogicalExclusiveOr__any__any__long([In][Variant] object ALeft, [In][Variant] object ARight) => ToInt64(ALeft) ^ ToInt64(ARight);
        [return: Variant] public static object LogicalExclusiveOr__any__any__ulong([In][Variant] object ALeft, [In][Variant] object ARight) => ToUInt64(ALeft) ^ ToUInt64(ARight);

        /// <summary>
        /// The runtime keeps only the low 5 bits of the count for Int32 and UInt32, so 1 shl 33
        /// gives 2; bits shifted out are lost, with no widening.
        /// </summary>
        [return: Variant] public static object LeftShift__any__any__int([In][Variant] object ALeft, [In][Variant] object ARight) => ToInt32(ALeft) << ToInt32(ARight);
        [return: Variant] public static object LeftShift__any__any__uint([In][Variant] object ALeft, [In][Variant] object ARight) => ToUInt32(ALeft) << ToInt32(ARight);
        /// <summary>
        /// Int64 and UInt64 shifts keep the low 6 bits of the count: 1 shl 65 gives 2.
        /// </summary>
        [return: Variant] public static object LeftShift__any__any__long([In][Variant] object ALeft, [In][Variant] object ARight) => ToInt64(ALeft) << ToInt32(ARight);
        [return: Variant] public static object LeftShift__any__any__ulong([In][Variant] object ALeft, [In][Variant] object ARight) => ToUInt64(ALeft) << ToInt32(ARight);

        /// <summary>
        /// A right shift of a signed value copies the sign bit: -8 shr 1 gives -4.
        /// </summary>
        [return: Variant] public static object RightShift__any__any__int([In][Variant] object ALeft, [In][Variant] object ARight) => ToInt32(ALeft) >> ToInt32(ARight);
        /// <summary>
        /// Unsigned right shifts fill with zeros: 4294967288 shr 1 gives 2147483644.
        /// </summary>
        [return: Variant] public static object RightShift__any__any__uint([In][Variant] object ALeft, [In][Variant] object ARight) => ToUInt32(ALeft) >> ToInt32(ARight);
        [return: Variant] public static object RightShift__any__any__long([In][Variant] object ALeft, [In][Variant] object ARight) => ToInt64(ALeft) >> ToInt32(ARight);
        [return: Variant] public static object RightShift__any__any__ulong([In][Variant] object ALeft, [In][Variant] object ARight) => ToUInt64(ALeft) >> ToInt32(ARight);

        //-- comparisons ----------------------------------------------------------------------------

        /// <summary>
        /// Below zero, zero or above zero: as text (ordinal) when the pair's common type is text,
        /// else as Double.
        /// </summary>
        static int CompareVariants(object ALeft, object ARight)
        {
            // FindSimpleType decides the common type of the pair; only a text result picks the
            // ordinal compare, which orders by UTF-16 code units and is case sensitive, so 'a'
            // sorts after 'B'.
            if (FindSimpleType(ALeft, ARight, out int LType, out int RType) == TSimpleType.stStr)
                return string.CompareOrdinal(ToString(ALeft), ToString(ARight));
            // Double.CompareTo treats NaN as equal to NaN and below every number, so two NaN
            // operands compare equal here.
            return ToDouble(ALeft).CompareTo(ToDouble(ARight));
        }

        /// <summary>
        /// Each typed compare converts both operands to its type first, so values that convert to
        /// the same Int32 compare equal whatever their Double forms were.
        /// </summary>
        static int CompareInt32(object ALeft, object ARight) => ToInt32(ALeft).CompareTo(ToInt32(ARight));
        static int CompareUInt32(object ALeft, object ARight) => ToUInt32(ALeft).CompareTo(ToUInt32(ARight));
        static int CompareInt64(object ALeft, object ARight) => ToInt64(ALeft).CompareTo(ToInt64(ARight));
        static int CompareUInt64(object ALeft, object ARight) => ToUInt64(ALeft).CompareTo(ToUInt64(ARight));
        /// <summary>
        /// Decimal compares ignore trailing zeros: 1.0m and 1.00m are equal.
        /// </summary>
        static int CompareDecimal(object ALeft, object ARight) => ToDecimal(ALeft).CompareTo(ToDecimal(ARight));

        /// <summary>
        /// All tests below read the sign of one three-way compare, so changing a Compare helper
        /// changes all six tests of its type at once.
        /// </summary>
        public static bool Equal__any__any__any([In][Variant] object ALeft, [In][Variant] object ARight) => CompareVariants(ALeft, ARight) == 0;
        public static bool Equal__any__any__int([In][Variant] object ALeft, [In][Variant] object ARight) => CompareInt32(ALeft, ARight) == 0;
        public static bool Equal__any__any__uint([In][Variant] object ALeft, [In][Variant] object ARight) => CompareUInt32(ALeft, ARight) == 0;
        public static bool Equal__any__any__long([In][Variant] object ALeft, [In][Variant] object ARight) => CompareInt64(ALeft, ARight) == 0;
        public static bool Equal__any__any__ulong([In][Variant] object ALeft, [In][Variant] object ARight) => CompareUInt64(ALeft, ARight) == 0;
        public static bool Equal__any__any__decimal([In][Variant] object ALeft, [In][Variant] object ARight) => CompareDecimal(ALeft, ARight) == 0;

        /// <summary>
        /// The exact negation of Equal__any__any__any, NaN pairs included.
        /// </summary>
        public static bool NotEqualVariant([In][Variant] object ALeft, [In][Variant] object ARight) => CompareVariants(ALeft, ARight) != 0;
        public static bool NotEqualInt32([In][Variant] object ALeft, [In][Variant] object ARight) => CompareInt32(ALeft, ARight) != 0;
        public static bool NotEqualUInt32([In][Variant] object ALeft, [In][Variant] object ARight) => CompareUInt32(ALeft, ARight) != 0;
        public static bool NotEqualInt64([In][Variant] object ALeft, [In][Variant] object ARight) => CompareInt64(ALeft, ARight) != 0;
        public static bool NotEqualUInt64([In][Variant] object ALeft, [In][Variant] object ARight) => CompareUInt64(ALeft, ARight) != 0;
        public static bool NotEqualDecimal([In][Variant] object ALeft, [In][Variant] object ARight) => CompareDecimal(ALeft, ARight) != 0;

        /// <summary>
        /// Mixed text and numbers are ordered as Double unless FindSimpleType settles on text.
        /// </summary>
        public static bool LessThanVariant([In][Variant] object ALeft, [In][Variant] object ARight) => CompareVariants(ALeft, ARight) < 0;
        public static bool LessThanInt32([In][Variant] object ALeft, [In][Variant] object ARight) => CompareInt32(ALeft, ARight) < 0;
        public static bool LessThanUInt32([In][Variant] object ALeft, [In][Variant] object ARight) => CompareUInt32(ALeft, ARight) < 0;
        public static bool LessThanInt64([In][Variant] object ALeft, [In][Variant] object ARight) => CompareInt64(ALeft, ARight) < 0;
        public static bool LessThanUInt64([In][Variant] object ALeft, [In][Variant] object ARight) => CompareUInt64(ALeft, ARight) < 0;
        public static bool LessThanDecimal([In][Variant] object ALeft, [In][Variant] object ARight) => CompareDecimal(ALeft, ARight) < 0;

        public static bool LessThanOrEqualVariant([In][Variant] object ALeft, [In][Variant] object ARight) => CompareVariants(ALeft, ARight) <= 0;
        public static bool LessThanOrEqualInt32([In][Variant] object ALeft, [In][Variant] object ARight) => CompareInt32(ALeft, ARight) <= 0;
        public static bool LessThanOrEqualUInt32([In][Variant] object ALeft, [In][Variant] object ARight) => CompareUInt32(ALeft, ARight) <= 0;
        public static bool LessThanOrEqualInt64([In][Variant] object ALeft, [In][Variant] object ARight) => CompareInt64(ALeft, ARight) <= 0;
        public static bool LessThanOrEqualUInt64([In][Variant] object ALeft, [In][Variant] object ARight) => CompareUInt64(ALeft, ARight) <= 0;
        public static bool LessThanOrEqualDecimal([In][Variant] object ALeft, [In][Variant] object ARight) => CompareDecimal(ALeft, ARight) <= 0;

        public static bool GreaterThanVariant([In][Variant] object ALeft, [In][Variant] object ARight) => CompareVariants(ALeft, ARight) > 0;
        public static bool GreaterThanInt32([In][Variant] object ALeft, [In][Variant] object ARight) => CompareInt32(ALeft, ARight) > 0;
        public static bool GreaterThanUInt32([In][Variant] object ALeft, [In][Variant] object ARight) => CompareUInt32(ALeft, ARight) > 0;
        public static bool GreaterThanInt64([In][Variant] object ALeft, [In][Variant] object ARight) => CompareInt64(ALeft, ARight) > 0;
        public static bool GreaterThanUInt64([In][Variant] object ALeft, [In][Variant] object ARight) => CompareUInt64(ALeft, ARight) > 0;
        public static bool GreaterThanDecimal([In][Variant] object ALeft, [In][Variant] object ARight) => CompareDecimal(ALeft, ARight) > 0;

        /// <summary>
        /// Read as compare &gt;= 0, so under CompareVariants NaN &gt;= NaN is true while NaN &gt;=
        /// 1 is false.
        /// </summary>
        public static bool GreaterThanOrEqualVariant([In][Variant] object ALeft, [In][Variant] object ARight) => CompareVariants(ALeft, ARight) >= 0;
        public static bool GreaterThanOrEqualInt32([In][Variant] object ALeft, [In][Variant] object ARight) => CompareInt32(ALeft, ARight) >= 0;
        public static bool GreaterThanOrEqualUInt32([In][Variant] object ALeft, [In][Variant] object ARight) => CompareUInt32(ALeft, ARight) >= 0;
        public static bool GreaterThanOrEqualInt64([In][Variant] object ALeft, [In][Variant] object ARight) => CompareInt64(ALeft, ARight) >= 0;
        public static bool GreaterThanOrEqualUInt64([In][Variant] object ALeft, [In][Variant] object ARight) => CompareUInt64(ALeft, ARight) >= 0;
        public static bool GreaterThanOrEqualDecimal([In][Variant] object ALeft, [In][Variant] object ARight) => CompareDecimal(ALeft, ARight) >= 0;
    }
}
