/*
 * Converts Variant-marked objects into concrete .NET and Delphi-style types, and builds Variant
 * copy, negation and addition helpers on top of those conversions. Most To* converters switch on
 * the value's VarType code and then cast, widen or parse according to the source type. Their
 * exceptions go through one catch pattern: the exception is published in CurrentException, passed
 * with the value and the target's type code to UnhandledConversionException, and then cleared. The
 * narrow integer converters reuse the wider ones and add range checks, while ToDateTime and ToChar
 * reuse ToTDateTime and ToString. The arithmetic helpers try a numeric route first and fall back
 * to another route when that one throws.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Variants
{
    public partial class VariantHelper : TClassHelperBase
    {
        /// <summary>
        /// Each case assigns Result only as its final step, so when a conversion throws and
        /// UnhandledConversionException returns, the caller gets the 0.0 set at the top. Empty also
        /// yields 0.0, and so does Null unless NullStrictConvert is set.
        /// </summary>
        public static Double ToDouble([In, Variant] System.Object AValue)
        {
            Double Result = default(Double);
            try
            {
                switch (VarType(AValue))
                {
                    case 0: // Empty
                    break;

                    case 1: // Null
                    // With NullStrictConvert set, Null is reported as a cast error to code 5, the
                    // same number as this method's Double case label. Otherwise Null quietly gives
                    // 0.0.
                    if (NullStrictConvert) VarTypeNullCastError(5);
                    break;

                    case 2: // Smallint
                    Result = Convert.ToDouble((System.Int16)AValue);
                    break;

                    case 3: // Integer
                    Result = Convert.ToDouble((System.Int32)AValue);
                    break;

                    case 4: // Single
                    Result = Convert.ToDouble((Single)AValue);
                    break;

                    case 5: // Double
                    Result = Convert.ToDouble((Double)AValue);
                    break;

                    case 6: // Currency
                    // Currency and TDateTime reach Double through the explicit conversion
                    // operators defined on those types, not through Convert.
                    Result = (Double)(Currency)AValue;
                    break;

                    case 7: // Type_DATETIME
                    Result = (Double)(Elrevia.Delphi.System.TDateTime)AValue;
                    break;

                    case 8: // UnicodeString
                    // Strings are parsed with StrToFloat. A string that fails to parse throws into
                    // the catch block below, and the method then returns 0.0 if the handler
                    // returns.
                    Result = StrToFloat(AValue.ToString());
                    break;

                    case 11: // Boolean
                    // The numeric value of a Boolean is whatever BooleanAsInteger returns for it,
                    // widened implicitly to Double.
                    Result = BooleanAsInteger((Boolean)AValue);
                    break;

                    case 12: // Variant
                    Result = Convert.ToDouble(AValue);
                    break;

                    case 14: // Decimal
                    Result = Decimal.ToDouble((System.Decimal)AValue);
                    break;

                    case 16: // Shortint
                    Result = Convert.ToDouble((System.SByte)AValue);
                    break;

                    case 17: // Byte
                    Result = Convert.ToDouble((System.Byte)AValue);
                    break;

                    case 18: // Word
                    Result = Convert.ToDouble((System.UInt16)AValue);
                    break;

                    case 19: // Dword
                    Result = Convert.ToDouble((System.UInt32)AValue);
                    break;

                    case 20: // Int64
                    {
                        var Converted = Convert.ToDouble((long)AValue);
                        // A non-finite result is turned into an OverflowException, so it takes the
                        // same catch path as any other failure and is reported with type code 5.
                        if (!Double.IsNaN(Converted) && !Double.IsInfinity(Converted)) Result = Converted; else throw new OverflowException();
                        break;
                    }

                    case 21: // UInt64
                    {
                        var Converted = Convert.ToDouble((ulong)AValue);
                        if (!Double.IsNaN(Converted) && !Double.IsInfinity(Converted)) Result = Converted; else throw new OverflowException();
                        break;
                    }

                    case 22: // Char
                    // A Char is first made into a one-character string and then parsed like a
                    // UnicodeString, so '7' is read as the text "7".
                    Result = StrToFloat(Elrevia.Delphi.System.Unit.CharToStr((Char)AValue));
                    break;

                    case 23: // DateTime
                    {
                        System.DateTime d = (System.DateTime)AValue;
                        // ToOADate gives days counted from the OLE Automation epoch, with the time
                        // of day as the fractional part, so any instant at noon ends in .5.
                        Result = d.ToOADate();
                        break;
                    }

                    default:
                    Result = Convert.ToDouble(AValue);
                    break;
                }
            }
            catch (System.Exception E)
            {
                // E stays in CurrentException only while UnhandledConversionException runs and is
                // cleared right after, so the exception does not remain visible to unrelated later
                // code.
                Elrevia.Delphi.System.Unit.CurrentException = E;
                UnhandledConversionException(E, AValue, 5);
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }
            return Result;
        }

        /// <summary>
        /// A System.DateTime is returned unchanged. Anything else goes through ToTDateTime and then
        /// TDateTime's conversion to System.DateTime, so failures are reported there under type
        /// code 7, not under a code of this method.
        /// </summary>
        public static System.DateTime ToDateTime([In, Variant] System.Object AValue)
        {
            return (AValue is System.DateTime) ? ((System.DateTime)AValue) : ((System.DateTime)ToTDateTime(AValue));
        }

        /// <summary>
        /// Result starts as the empty string, so Empty, Null without NullStrictConvert, and any
        /// failure that UnhandledConversionException returns from all produce "".
        /// </summary>
        public static System.String ToString([In, Variant] System.Object AValue)
        {
            System.String Result = "";
            try
            {
                switch (VarType(AValue))
                {
                    case 0: // Empty
                    break;

                    case 1: // Null
                    // Code 8 is the same number as the UnicodeString case label, which is the
                    // target of this method.
                    if (NullStrictConvert) VarTypeNullCastError(8);
                    break;

                    case 2: // Smallint
                    // Signed small types are widened to Int32 for IntToStr, and the unsigned Byte,
                    // Word and Dword are widened to UInt32 for UIntToStr, so no value changes sign
                    // on the way to text.
                    Result = Elrevia.Vcl.SysUtils.Unit.IntToStr((Int32)(Int16)AValue);
                    break;

                    case 3: // Integer
                    Result = Elrevia.Vcl.SysUtils.Unit.IntToStr((Int32)AValue);
                    break;

                    case 4: // Single
                    Result = Elrevia.Vcl.SysUtils.Unit.FloatToStr((Single)AValue);
                    break;

                    case 5: // Double
                    Result = Elrevia.Vcl.SysUtils.Unit.FloatToStr((Double)AValue);
                    break;

                    case 6: // Currency
                    Result = Elrevia.Vcl.SysUtils.Unit.CurrToStr((Currency)AValue);
                    break;

                    case 7: // Type_DATETIME
                    Result = Elrevia.Vcl.SysUtils.Unit.DateTimeToStr((Elrevia.Delphi.System.TDateTime)AValue);
                    break;

                    case 8: // UnicodeString
                    Result = AValue.ToString();
                    break;

                    case 11: // Boolean
                    // BoolToStr is called with true as its second argument, and its text is then
                    // recased by BooleanToStringRule: bsrUpper uppercases it, bsrLower lowercases
                    // it, and any other rule value leaves the text as BoolToStr produced it.
                    Result = Elrevia.Vcl.SysUtils.Unit.BoolToStr((Boolean)AValue, true);
                    if (BooleanToStringRule != TBooleanToStringRule.bsrUpper)
                    {
                        if (BooleanToStringRule == TBooleanToStringRule.bsrLower)
                        {
                            Result = Elrevia.Vcl.SysUtils.Unit.LowerCase(Result);
                        }
                    }
                    else
                    {
                        Result = Elrevia.Vcl.SysUtils.Unit.UpperCase(Result);
                    }break;

                    case 12: // Variant
                    Result = Convert.ToString(AValue);
                    break;

                    case 14: // Decimal
                    // Decimal uses its own ToString, which formats with the current culture rather
                    // than through the SysUtils helpers used by the other numeric cases.
                    Result = ((Decimal)AValue).ToString();
                    break;

                    case 16: // Shortint
                    Result = Elrevia.Vcl.SysUtils.Unit.IntToStr((Int32)(SByte)AValue);
                    break;

                    case 17: // Byte
                    Result = Elrevia.Vcl.SysUtils.Unit.UIntToStr((UInt32)(Byte)AValue);
                    break;

                    case 18: // Word
                    Result = Elrevia.Vcl.SysUtils.Unit.UIntToStr((UInt32)(UInt16)AValue);
                    break;

                    case 19: // Dword
                    Result = Elrevia.Vcl.SysUtils.Unit.UIntToStr((UInt32)AValue);
                    break;

                    case 20: // Int64
                    Result = Elrevia.Vcl.SysUtils.Unit.IntToStr((Int64)AValue);
                    break;

                    case 21: // UInt64
                    Result = Elrevia.Vcl.SysUtils.Unit.UIntToStr((UInt64)AValue);
                    break;

                    case 22: // Char
                    Result = Elrevia.Delphi.System.Unit.CharToStr((Char)AValue);
                    break;

                    case 23: // DateTime
                    // A System.DateTime is converted to TDateTime first, so both kinds of date are
                    // formatted by the same DateTimeToStr.
                    Result = Elrevia.Vcl.SysUtils.Unit.DateTimeToStr((Elrevia.Delphi.System.TDateTime)(System.DateTime)AValue);
                    break;

                    default:
                    Result = Convert.ToString(AValue);
                    break;
                }
            }
            catch (System.Exception E)
            {
                Elrevia.Delphi.System.Unit.CurrentException = E;
                UnhandledConversionException(E, AValue, 8);
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }
            return Result;
        }

        /// <summary>
        /// Numeric sources map to true when nonzero, so 0.0 gives false while -0.5 and 2 give true.
        /// Strings and Chars are parsed with StrToBool. Empty, Null without NullStrictConvert and
        /// handled failures give false.
        /// </summary>
        public static Boolean ToBoolean([In, Variant] System.Object AValue)
        {
            Boolean Result = default(Boolean);
            try
            {
                switch (VarType(AValue))
                {
                    case 0: // Empty
                    break;

                    case 1: // Null
                    if (NullStrictConvert) VarTypeNullCastError(11);
                    break;

                    case 2: // Smallint
                    Result = (Int16)AValue != 0;
                    break;

                    case 3: // Integer
                    Result = (Int32)AValue != 0;
                    break;

                    case 4: // Single
                    Result = (Single)AValue != 0;
                    break;

                    case 5: // Double
                    Result = (Double)AValue != 0;
                    break;

                    case 6: // Currency
                    // Currency and TDateTime are compared with a zero cast into their own type, so
                    // the comparison uses those types' operators.
                    Result = (Currency)AValue != (Currency)0;
                    break;

                    case 7: // Type_DATETIME
                    Result = (Elrevia.Delphi.System.TDateTime)AValue != (Elrevia.Delphi.System.TDateTime)0;
                    break;

                    case 8: // UnicodeString
                    Result = StrToBool(AValue.ToString());
                    break;

                    case 11: // Boolean
                    Result = (Boolean)AValue;
                    break;

                    case 12: // Variant
                    Result = Convert.ToBoolean(AValue);
                    break;

                    case 14: // Decimal
                    Result = (Decimal)AValue != 0;
                    break;

                    case 16: // Shortint
                    Result = (SByte)AValue != 0;
                    break;

                    case 17: // Byte
                    Result = (Byte)AValue != 0;
                    break;

                    case 18: // Word
                    Result = (UInt16)AValue != 0;
                    break;

                    case 19: // Dword
                    Result = (UInt32)AValue != 0;
                    break;

                    case 20: // Int64
                    Result = (Int64)AValue != 0;
                    break;

                    case 21: // UInt64
                    Result = (UInt64)AValue != 0;
                    break;

                    case 22: // Char
                    // A Char is parsed as a one-character string through StrToBool, the same
                    // parser used for UnicodeString values.
                    Result = StrToBool(Elrevia.Delphi.System.Unit.CharToStr((Char)AValue));
                    break;

                    case 23: // DateTime
                    {
                        System.DateTime d = (System.DateTime)AValue;
                        // Only an instant whose OLE Automation date is exactly 0, that is midnight
                        // at the epoch, converts to false.
                        Result = d.ToOADate() != 0;
                        break;
                    }

                    default:
                    Result = Convert.ToBoolean(AValue);
                    break;
                }
            }
            catch (System.Exception E)
            {
                Elrevia.Delphi.System.Unit.CurrentException = E;
                UnhandledConversionException(E, AValue, 11);
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }
            return Result;
        }

        public static Decimal ToDecimal([In, Variant] System.Object AValue)

        {
            Decimal Result = default(Decimal);
            try
            {
                switch (VarType(AValue))
                {
                    case 0: // Empty
                    break;

                    case 1: // Null
                    if (NullStrictConvert) VarTypeNullCastError(14);
                    break;

                    case 2: // Smallint
                    Result = new decimal((System.Int16)AValue);
                    break;

                    case 3: // Integer
                    Result = new decimal((System.Int32)AValue);
                    break;

                    case 4: // Single
                    // new decimal(Single) keeps at most 7 significant digits and new
                    // decimal(Double) at most 15, so 0.1f becomes exactly 0.1m. NaN, infinity or
                    // magnitudes outside Decimal's range throw OverflowException into the catch
                    // block.
                    Result = new decimal((Single)AValue);
                    break;

                    case 5: // Double
                    Result = new decimal((Double)AValue);
                    break;

                    case 6: // Currency
                    Result = (Decimal)(Currency)AValue;
                    break;

                    case 7: // Type_DATETIME
                    // TDateTime has no direct route into Decimal here, so it is cast to Double
                    // first and then to Decimal, with the same 15-digit limit.
                    Result = new decimal((Double)((Elrevia.Delphi.System.TDateTime)AValue));
                    break;

                    case 8: // UnicodeString
                    // Strings and Chars are parsed with StrToDecimal, so text such as "1.5" never
                    // passes through Double on its way to Decimal.
                    Result = StrToDecimal(AValue.ToString());
                    break;

                    case 11: // Boolean
                    // The Int32 from BooleanAsInteger widens implicitly to Decimal.
                    Result = BooleanAsInteger((Boolean)AValue);
                    break;

                    case 12: // Variant
                    Result = Convert.ToDecimal(AValue);
                    break;

                    case 14: // Decimal
                    Result = (System.Decimal)AValue;
                    break;

                    case 16: // Shortint
                    Result = new decimal((System.SByte)AValue);
                    break;

                    case 17: // Byte
                    Result = new decimal((System.Byte)AValue);
                    break;

                    case 18: // Word
                    Result = new decimal((System.UInt16)AValue);
                    break;

                    case 19: // Dword
                    Result = new decimal((System.UInt32)AValue);
                    break;

                    case 20: // Int64
                    Result = new decimal((Int64)AValue);
                    break;

                    case 21: // UInt64
                    Result = new decimal((UInt64)AValue);
                    break;

                    case 22: // Char
                    Result = StrToDecimal(Elrevia.Delphi.System.Unit.CharToStr((Char)AValue));
                    break;

                    case 23: // DateTime
                    {
                        System.DateTime d = (System.DateTime)AValue;
                        Result = new decimal(d.ToOADate());
                        break;
                    }

                    default:
                    Result = Convert.ToDecimal(AValue);
                    break;
                }
            }
            catch (System.Exception E)
            {
                Elrevia.Delphi.System.Unit.CurrentException = E;
                UnhandledConversionException(E, AValue, 14);
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }
            return Result;
        }

        /// <summary>
        /// Gets an Int32 through ToInt32 and then narrows it. Result has no initial value, so the
        /// catch block must assign 0, both to satisfy definite assignment and to return 0 after a
        /// handled failure.
        /// </summary>
        public static System.SByte ToSByte([In, Variant] System.Object AValue)
        {
            System.SByte Result;
            try
            {
                Int32 i = ToInt32(AValue);
                // Subtracting SByte.MinValue maps -128..127 onto 0..255, and the uint cast turns
                // anything below -128 into a huge value, so one unsigned comparison checks both
                // ends. For example, -128 maps to 0 and 127 to 255, which pass, while 128 maps to
                // 256 and -129 to 4294967295, which fail.
                if ((uint)(i - SByte.MinValue) > (int)Byte.MaxValue) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                Result = (System.SByte)i;
            }
            catch (System.Exception E)
            {
                Elrevia.Delphi.System.Unit.CurrentException = E;
                // Code 16 is the Shortint case label, so the failure is reported against the
                // narrow target even when the overflow was found here rather than inside ToInt32.
                UnhandledConversionException(E, AValue, 16);
                Result = (System.SByte)0;
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }

            return Result;
        }

        public static System.Byte ToByte([In, Variant] System.Object AValue)
        {
            System.Byte Result;
            try
            {
                UInt32 I = ToUInt32(AValue);
                // ToUInt32 already rejects negative values, so only the upper bound is checked
                // here: 255 passes and 256 raises the overflow error.
                if (I > (uint)Byte.MaxValue) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                Result = (Byte)I;
            }
            catch (System.Exception E)
            {
                Elrevia.Delphi.System.Unit.CurrentException = E;
                UnhandledConversionException(E, AValue, 17);
                Result = (Byte)0;
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }
            return Result;
        }

        public static System.UInt16 ToUInt16([In, Variant] System.Object AValue)
        {
            UInt16 Result;
            try
            {
                UInt32 U = ToUInt32(AValue);
                // As in ToByte, negatives are already rejected by ToUInt32, so 65535 passes and
                // 65536 raises the overflow error, which the catch block below reports under code
                // 18 before returning 0.
                if (U > (uint)(UInt16)65535) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                Result = (UInt16)U;
            }
            catch (System.Exception E)
            {
                Elrevia.Delphi.System.Unit.CurrentException = E;
                UnhandledConversionException(E, AValue, 18);
                Result = (System.UInt16)0;
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }
            return Result;
        }

        /// <summary>
        /// Signed sources are checked for negatives and wider ones for values above 4294967295. The
        /// exception from CreateOverflowError lands in this method's own catch block and is
        /// reported with code 19, after which 0 is returned.
        /// </summary>
        public static System.UInt32 ToUInt32([In, Variant] System.Object AValue)
        {
            UInt32 Result = 0;
            try
            {
                switch (VarType(AValue))
                {
                    case 0: // Empty
                    break;

                    case 1: // Null
                    if (NullStrictConvert) VarTypeNullCastError(19);
                    break;

                    case 2: // Smallint
                    {
                        Int16 I = (Int16)AValue;
                        if (I < 0) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                        Result = (UInt32)I;
                        break;
                    }

                    case 3: // Integer
                    {
                        Int32 I = (Int32)AValue;
                        if (I < 0) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                        Result = (UInt32)I;
                        break;
                    }

                    case 4: // Single
                    {
                        // Math.Round uses banker's rounding by default, so 2.5 gives 2 and 3.5
                        // gives 4. The checked cast throws OverflowException for NaN or for values
                        // outside Int64.
                        Int64 I = checked((Int64)System.Math.Round((Double)((Single)AValue)));
                        // The ulong cast makes every negative Int64 larger than the limit, so one
                        // comparison rejects both ends: -1 becomes 18446744073709551615 and fails,
                        // as does 4294967296.
                        if ((ulong)I > (ulong)4294967295u) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                        Result = (UInt32)I;
                        break;
                    }

                    case 5: // Double
                    {
                        Int64 I = checked((Int64)System.Math.Round((Double)AValue));
                        if ((ulong)I > (ulong)4294967295u) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                        Result = (UInt32)I;
                        break;
                    }

                    case 6: // Currency
                    {
                        // Currency and TDateTime are rounded by their own op_Round, and the Int64
                        // it returns then faces the same unsigned bound test.
                        Int64 I = Currency.op_Round((Currency)AValue);
                        if ((ulong)I > (ulong)4294967295u) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                        Result = (UInt32)I;
                        break;
                    }

                    case 7: // Type_DATETIME
                    {
                        Int64 I = Elrevia.Delphi.System.TDateTime.op_Round((Elrevia.Delphi.System.TDateTime)AValue);
                        if ((ulong)I > (ulong)4294967295u) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                        Result = (UInt32)I;
                        break;
                    }

                    case 8: // UnicodeString
                    {
                        // Strings and Chars are parsed by StrToUInt, so range checking for text
                        // input is left to that parser.
                        Result = StrToUInt(AValue.ToString());
                        break;
                    }

                    case 11: // Boolean
                    {
                        // The magnitude of BooleanAsInteger's result is used, so a Boolean always
                        // converts to a non-negative number here.
                        Int32 I = System.Math.Abs(BooleanAsInteger((Boolean)AValue));
                        if (I < 0) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                        Result = (UInt32)I;
                        break;
                    }

                    case 12: // Variant
                    Result = Convert.ToUInt32(AValue);
                    break;

                    case 14: // Decimal
                    // Decimal.ToUInt32 truncates toward zero, so 3.9m gives 3, and it throws
                    // OverflowException when the truncated value is outside the UInt32 range.
                    Result = Decimal.ToUInt32((Decimal)AValue);
                    break;

                    case 16: // Shortint
                    {
                        SByte I = (SByte)AValue;
                        if (I < 0) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                        Result = (UInt32)I;
                        break;
                    }

                    case 17: // Byte
                    // Byte, Word and Dword are unsigned and no wider than the target, so they
                    // widen without any check.
                    Result = (Byte)AValue;
                    break;

                    case 18: // Word
                    Result = (UInt16)AValue;
                    break;

                    case 19: // Dword
                    Result = (UInt32)AValue;
                    break;

                    case 20: // Int64
                    {
                        Int64 I = (Int64)AValue;
                        // Int64 gets the same ulong comparison as the rounded cases, which rejects
                        // negatives and values above 4294967295 alike.
                        if ((ulong)I > (ulong)4294967295u) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                        Result = (UInt32)I;
                        break;
                    }

                    case 21: // UInt64
                    // Convert.ToUInt32 throws OverflowException for a UInt64 above
                    // UInt32.MaxValue, and that exception ends in the catch block.
                    Result = Convert.ToUInt32((ulong)AValue);
                    break;

                    case 22: // Char
                    Result = StrToUInt(Elrevia.Delphi.System.Unit.CharToStr((Char)AValue));
                    break;

                    case 23: // DateTime
                    {
                        System.DateTime d = (System.DateTime)AValue;
                        // A DateTime is rounded from its OLE Automation date, using the same
                        // banker's rounding, checked cast and bound test as Double.
                        Int64 i = checked((Int64)global::System.Math.Round(d.ToOADate()));
                        if ((ulong)i > (ulong)4294967295u) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                        Result = (uint)i;
                        break;
                    }

                    default:
                    Result = Convert.ToUInt32(AValue);
                    break;
                }
            }
            catch (System.Exception E)
            {
                Elrevia.Delphi.System.Unit.CurrentException = E;
                UnhandledConversionException(E, AValue, 19);
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }

            return Result;
        }

        /// <summary>
        /// Returns 0 for Empty, for Null without NullStrictConvert and for handled failures.
        /// Floating sources are rounded rather than truncated, while Decimal is truncated.
        /// </summary>
        public static System.Int64 ToInt64([In, Variant] System.Object AValue)
        {
            Int64 Result = default(Int64);
            try
            {
                switch (VarType(AValue))
                {
                    case 0: // Empty
                    break;

                    case 1: // Null
                    if (NullStrictConvert) VarTypeNullCastError(20);
                    break;

                    case 2: // Smallint
                    Result = (Int16)AValue;
                    break;

                    case 3: // Integer
                    Result = (Int32)AValue;
                    break;

                    case 4: // Single
                    // Banker's rounding applies, so -2.5 gives -2. The checked cast sends NaN or
                    // values beyond Int64, such as 1e19, to the catch block as OverflowException.
                    Result = checked((Int64)System.Math.Round((Double)((Single)AValue)));
                    break;

                    case 5: // Double
                    Result = checked((Int64)System.Math.Round((Double)AValue));
                    break;

                    case 6: // Currency
                    Result = (Int64)Currency.op_Round((Currency)AValue);
                    break;

                    case 7: // Type_DATETIME
                    Result = (Int64)Elrevia.Delphi.System.TDateTime.op_Round((Elrevia.Delphi.System.TDateTime)AValue);
                    break;

                    case 8: // UnicodeString
                    // Strings and Chars are parsed with StrToInt64, so text like "2.5" is not
                    // rounded the way a Double would be.
                    Result = (Int64)StrToInt64(AValue.ToString());
                    break;

                    case 11: // Boolean
                    Result = BooleanAsInteger((Boolean)AValue);
                    break;

                    case 12: // Variant
                    Result = Convert.ToInt64(AValue);
                    break;

                    case 14: // Decimal
                    // Decimal.ToInt64 truncates toward zero, so -2.7m gives -2, unlike the Double
                    // case, which would round it to -3.
                    Result = Decimal.ToInt64((Decimal)AValue);
                    break;

                    case 16: // Shortint
                    Result = (SByte)AValue;
                    break;

                    case 17: // Byte
                    // Byte and Word pass through Int32, and Dword widens directly from UInt32, so
                    // no unsigned value can turn negative.
                    Result = (Int32)(Byte)AValue;
                    break;

                    case 18: // Word
                    Result = (Int32)(UInt16)AValue;
                    break;

                    case 19: // Dword
                    Result = (UInt32)AValue;
                    break;

                    case 20: // Int64
                    Result = (Int64)AValue;
                    break;

                    case 21: // UInt64
                    // Convert.ToInt64 throws OverflowException for a UInt64 above long.MaxValue,
                    // so 9223372036854775808 ends in the catch block rather than wrapping to a
                    // negative number.
                    Result = Convert.ToInt64(Convert.ToUInt64(AValue));
                    break;

                    case 22: // Char
                    Result = StrToInt64(Elrevia.Delphi.System.Unit.CharToStr((Char)AValue));
                    break;

                    case 23: // DateTime
                    {
                        System.DateTime d = (System.DateTime)AValue;
                        Result = checked((Int64)global::System.Math.Round(d.ToOADate()));
                        break;
                    }

                    default:
                    Result = Convert.ToInt64(AValue);
                    break;
                }
            }
            catch (System.Exception E)
            {
                Elrevia.Delphi.System.Unit.CurrentException = E;
                UnhandledConversionException(E, AValue, 20);
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }
            return Result;
        }

        /// <summary>
        /// Returns 0 for Empty, for Null without NullStrictConvert and for handled failures.
        /// Negative signed inputs are failures here rather than wrapping.
        /// </summary>
        public static System.UInt64 ToUInt64([In, Variant] System.Object AValue)
        {
            UInt64 Result = default(UInt64);
            try
            {
                switch (VarType(AValue))
                {
                    case 0: // Empty
                    break;

                    case 1: // Null
                    if (NullStrictConvert) VarTypeNullCastError(21);
                    break;

                    case 2: // Smallint
                    // Convert.ToUInt64 throws OverflowException for a negative Int16, Int32, SByte
                    // or Int64, so -1 becomes a handled failure instead of 18446744073709551615.
                    Result = Convert.ToUInt64((Int16)AValue);
                    break;

                    case 3: // Integer
                    Result = Convert.ToUInt64((Int32)AValue);
                    break;

                    case 4: // Single
                    // Single, Double, Currency, TDateTime and DateTime all become Double and go
                    // through CheckToUint64, so they share its range and rounding rules.
                    Result = CheckToUint64((Single)AValue);
                    break;

                    case 5: // Double
                    Result = CheckToUint64((Double)AValue);
                    break;

                    case 6: // Currency
                    Result = CheckToUint64((Double)(Currency)AValue);
                    break;

                    case 7: // Type_DATETIME
                    Result = CheckToUint64((Double)(Elrevia.Delphi.System.TDateTime)AValue);
                    break;

                    case 8: // UnicodeString
                    Result = StrToUInt64(AValue.ToString());
                    break;

                    case 11: // Boolean
                    {
                        Int64 I = System.Math.Abs(BooleanAsInteger((Boolean)AValue));
                        // The Boolean's magnitude is compared with long.MaxValue before it is
                        // stored as UInt64.
                        if ((ulong)I > 0x7fffffffffffffff) throw (System.Exception)Elrevia.Delphi.System.Unit.CreateOverflowError();
                        Result = (UInt64)I;
                        break;
                    }

                    case 12: // Variant
                    Result = Convert.ToUInt64(AValue);
                    break;

                    case 14: // Decimal
                    // Decimal.ToUInt64 truncates toward zero and throws OverflowException when the
                    // truncated value does not fit in UInt64.
                    Result = Decimal.ToUInt64((Decimal)AValue);
                    break;

                    case 16: // Shortint
                    Result = Convert.ToUInt64((SByte)AValue);
                    break;

                    case 17: // Byte
                    Result = (UInt32)(Byte)AValue;
                    break;

                    case 18: // Word
                    Result = (UInt32)(UInt16)AValue;
                    break;

                    case 19: // Dword
                    Result = (UInt32)AValue;
                    break;

                    case 20: // Int64
                    Result = Convert.ToUInt64((Int64)AValue);
                    break;

                    case 21: // UInt64
                    Result = (UInt64)AValue;
                    break;

                    case 22: // Char
                    Result = StrToUInt64(Elrevia.Delphi.System.Unit.CharToStr((Char)AValue));
                    break;

                    case 23: // DateTime
                    {
                        System.DateTime d = (System.DateTime)AValue;
                        Result = CheckToUint64(d.ToOADate());
                        break;
                    }

                    default:
                    Result = Convert.ToUInt64(AValue);
                    break;
                }
            }
            catch (System.Exception E)
            {
                Elrevia.Delphi.System.Unit.CurrentException = E;
                UnhandledConversionException(E, AValue, 21);
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }
            return Result;
        }


        /// <summary>
        /// A Char is returned unchanged. Anything else is turned into text with ToString, and its
        /// first character (index 1 - 1 = 0) is returned, so 42 gives '4'. There is no try block
        /// here, so an exception from indexing the text, such as for the "" that ToString returns
        /// for Empty, reaches the caller.
        /// </summary>
        public static System.Char ToChar([In, Variant] System.Object AValue)
        {
            return (AValue is System.Char) ? ((System.Char)AValue) : ToString(AValue)[(1 - 1)];
        }

        /// <summary>
        /// Returns a zero Currency for Empty, for Null without NullStrictConvert and for handled
        /// failures. Most sources reach Currency through explicit operators on intermediate Double,
        /// Int32, Int64 or Decimal values.
        /// </summary>
        public static Currency ToCurrency([In, Variant] System.Object AValue)
        {
            Currency Result = default(Currency);
            try
            {
                switch (VarType(AValue))
                {
                    case 0: // Empty
                    break;

                    case 1: // Null
                    if (NullStrictConvert) VarTypeNullCastError(6);
                    break;

                    case 2: // Smallint
                    Result = (Currency)(Int16)AValue;
                    break;

                    case 3: // Integer
                    Result = (Currency)(Int32)AValue;
                    break;

                    case 4: // Single
                    // Single, TDateTime and DateTime reach Currency through Double, so they
                    // inherit Double's precision before Currency's own rounding applies.
                    Result = (Currency)(Double)(Single)AValue;
                    break;

                    case 5: // Double
                    Result = (Currency)(Double)AValue;
                    break;

                    case 6: // Currency
                    Result = (Currency)AValue;
                    break;

                    case 7: // Type_DATETIME
                    Result = (Currency)(Double)(Elrevia.Delphi.System.TDateTime)AValue;
                    break;

                    case 8: // UnicodeString
                    Result = StrToCurr(AValue.ToString());
                    break;

                    case 11: // Boolean
                    Result = (Currency)BooleanAsInteger((Boolean)AValue);
                    break;

                    case 12: // Variant
                    // The Variant and default branches go through Convert.ToDecimal and then
                    // Decimal's conversion to Currency.
                    Result = (Currency)Convert.ToDecimal(AValue);
                    break;

                    case 14: // Decimal
                    Result = (Currency)(Decimal)AValue;
                    break;

                    case 16: // Shortint
                    // Shortint, Byte and Word widen to Int32, and Dword widens to Int64, so Dword
                    // values above Int32.MaxValue stay positive.
                    Result = (Currency)(Int32)(SByte)AValue;
                    break;

                    case 17: // Byte
                    Result = (Currency)(Int32)(Byte)AValue;
                    break;

                    case 18: // Word
                    Result = (Currency)(Int32)(UInt16)AValue;
                    break;

                    case 19: // Dword
                    Result = (Currency)(Int64)(UInt32)AValue;
                    break;

                    case 20: // Int64
                    Result = (Currency)(Int64)AValue;
                    break;

                    case 21: // UInt64
                    {
                        // A UInt64 passes through Double, whose 53-bit mantissa drops low digits
                        // of values above 2^53 before they reach Currency. A non-finite result is
                        // sent to the catch block as OverflowException.
                        var Converted = (Double)(UInt64)AValue;
                        if (!Double.IsNaN(Converted) && !Double.IsInfinity(Converted)) Result = (Currency)Converted; else throw new OverflowException();
                        break;
                    }

                    case 22: // Char
                    Result = StrToCurr(Elrevia.Delphi.System.Unit.CharToStr((Char)AValue));
                    break;

                    case 23: // DateTime
                    {
                        System.DateTime d = (System.DateTime)AValue;
                        Result = (Currency)d.ToOADate();
                        break;
                    }

                    default:
                    Result = (Currency)Convert.ToDecimal(AValue);
                    break;
                }
            }
            catch (System.Exception E)
            {
                Elrevia.Delphi.System.Unit.CurrentException = E;
                UnhandledConversionException(E, AValue, 6);
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }
            return Result;
        }

        /// <summary>
        /// Numbers are cast into TDateTime through its conversion operators, and strings and Chars
        /// are parsed with StrToDateTime. Empty, Null without NullStrictConvert and handled
        /// failures return the default TDateTime.
        /// </summary>
        public static Elrevia.Delphi.System.TDateTime ToTDateTime([In, Variant] System.Object AValue)
        {
            Elrevia.Delphi.System.TDateTime Result = default(Elrevia.Delphi.System.TDateTime);
            try
            {
                switch (VarType(AValue))
                {
                    case 0: // Empty
                    break;

                    case 1: // Null
                    if (NullStrictConvert) VarTypeNullCastError(7);
                    break;

                    case 2: // Smallint
                    Result = (Elrevia.Delphi.System.TDateTime)(Int16)AValue;
                    break;

                    case 3: // Integer
                    Result = (Elrevia.Delphi.System.TDateTime)(Int32)AValue;
                    break;

                    case 4: // Single
                    Result = (Elrevia.Delphi.System.TDateTime)(Double)(Single)AValue;
                    break;

                    case 5: // Double
                    Result = (Elrevia.Delphi.System.TDateTime)(Double)AValue;
                    break;

                    case 6: // Currency
                    Result = (Elrevia.Delphi.System.TDateTime)(Double)(Currency)AValue;
                    break;

                    case 7: // Type_DATETIME
                    Result = (Elrevia.Delphi.System.TDateTime)AValue;
                    break;

                    case 8: // UnicodeString
                    Result = (Elrevia.Delphi.System.TDateTime)StrToDateTime(AValue.ToString());
                    break;

                    case 11: // Boolean
                    Result = (Elrevia.Delphi.System.TDateTime)BooleanAsInteger((Boolean)AValue);
                    break;

                    case 12: // Variant
                    // The Variant branch and the Decimal case both reach TDateTime through Double,
                    // while the default branch goes through Convert.ToDateTime instead.
                    Result = (Elrevia.Delphi.System.TDateTime)Convert.ToDouble(AValue);
                    break;

                    case 14: // Decimal
                    Result = (Elrevia.Delphi.System.TDateTime)Decimal.ToDouble((Decimal)AValue);
                    break;

                    case 16: // Shortint
                    Result = (Elrevia.Delphi.System.TDateTime)(Int32)(SByte)AValue;
                    break;

                    case 17: // Byte
                    Result = (Elrevia.Delphi.System.TDateTime)(Int32)(Byte)AValue;
                    break;

                    case 18: // Word
                    Result = (Elrevia.Delphi.System.TDateTime)(Int32)(UInt16)AValue;
                    break;

                    case 19: // Dword
                    // Dword is widened to Int64 before the cast, so values above Int32.MaxValue
                    // are not read as negative.
                    Result = (Elrevia.Delphi.System.TDateTime)(Int64)(UInt32)AValue;
                    break;

                    case 20: // Int64
                    Result = (Elrevia.Delphi.System.TDateTime)(Int64)AValue;
                    break;

                    case 21: // UInt64
                    {
                        var Converted = (Double)(UInt64)AValue;
                        // UInt64 passes through Double, and a non-finite result becomes an
                        // OverflowException for the catch block.
                        Result = !Double.IsNaN(Converted) && !Double.IsInfinity(Converted) ? (Elrevia.Delphi.System.TDateTime)Converted : throw new OverflowException();
                        break;
                    }

                    case 22: // Char
                    Result = (Elrevia.Delphi.System.TDateTime)StrToDateTime(Elrevia.Delphi.System.Unit.CharToStr((Char)AValue));
                    break;

                    case 23: // DateTime
                    Result = (Elrevia.Delphi.System.TDateTime)(System.DateTime)AValue;
                    break;

                    default:
                    Result = (Elrevia.Delphi.System.TDateTime)Convert.ToDateTime(AValue);
                    break;
                }
            }
            catch (System.Exception E)
            {
                Elrevia.Delphi.System.Unit.CurrentException = E;
                UnhandledConversionException(E, AValue, 7);
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }
            return Result;
        }

        public static byte[] ToBytes([In, Variant] object AValue)
        {
            byte[] Result = default;
            // Only VarType 0x2011 is accepted, and the as cast yields null if the value is not
            // actually a byte array. Any other type is reported as a cast from its own code to
            // 0x2011, and null is returned if VarTypeCastError returns.
            if (VarType(AValue) == 0x2011) Result = AValue as System.Byte[]; else VarTypeCastError(VarType(AValue), 0x2011);
            return Result;
        }

        /// <summary>
        /// Passes the index list and the value, together with this helper's FInstance, to
        /// set_Items. Unlike the static converters, this member needs a helper instance.
        /// </summary>
        internal void WriteItem(int[] AIndices, [In, Variant] object AValue) => set_Items(FInstance, AIndices, AValue);

        [return: Variant]
        internal object ReadItem(params int[] AIndices) => get_Items(FInstance, AIndices);

        /// <summary>
        /// Converts by way of a string: first to string, then from that string to ASystemType, with
        /// each step's output feeding the next. A value that already is a string has no
        /// intermediate step to try, so it is reported as a cast error from its own VarType code to
        /// the target type's code, and Unassigned is returned if that report returns.
        /// </summary>
        [return: Variant]
        private static object CopyViaString([In, Variant] System.Object AValue, [In] System.Type ASystemType)
        {
            System.Object Result;
            if ((AValue is string))
            {
                VarTypeCastError(VarType(AValue), VarType(ASystemType));
                Result = Unassigned();
            }
            else
            {
                Result = CopyAsSystemType(AValue, typeof(string), false);
                Result = CopyAsSystemType(Result, ASystemType, false);
            }return Result;
        }

        /// <summary>
        /// Tries the conversion through Double and retries through CopyViaString if either step
        /// throws. A value that already is a double skips the Double route and goes straight to the
        /// string route.
        /// </summary>
        [return: Variant]
        private static object CopyViaDouble([In, Variant] System.Object AValue, [In] System.Type ASystemType)
        {
            System.Object Result;
            if ((AValue is double)) Result = CopyViaString(AValue, ASystemType);
            else
            {
                try
                {
                    Result = CopyAsSystemType(AValue, typeof(double), false);
                    Result = CopyAsSystemType(Result, ASystemType, false);
                }
                catch (System.Exception E)
                {
                    // RuntimeWrappedException wraps thrown objects that do not derive from
                    // System.Exception. Unwrapping it puts the thrown object itself in
                    // CurrentException while the string route runs, and CurrentException is
                    // cleared afterwards.
                    object Inner = (E is System.Runtime.CompilerServices.RuntimeWrappedException) ? ((System.Runtime.CompilerServices.RuntimeWrappedException)E).WrappedException : E;
                    Elrevia.Delphi.System.Unit.CurrentException = Inner;
                    Result = CopyViaString(AValue, ASystemType);
                    Elrevia.Delphi.System.Unit.CurrentException = null;
                }
            }return Result;
        }

        [return: Variant]
        private static System.Object NegateVariant([In, Variant] System.Object AValue)

        {
            System.Object Result;
            try
            {
                var Negated = -ToDouble(AValue);
                Result = op_Implicit(!Double.IsNaN(Negated) && !Double.IsInfinity(Negated) ? Negated : throw new OverflowException());
            }
            catch (System.Exception E)
            {
                object Inner = (E is System.Runtime.CompilerServices.RuntimeWrappedException) ? ((System.Runtime.CompilerServices.RuntimeWrappedException)E).WrappedException : E;
                Elrevia.Delphi.System.Unit.CurrentException = Inner;
                try
                {
                    // As a fallback, the value is read as a Boolean, mapped through
                    // BooleanAsInteger, negated and stored as a Byte, so a negated Boolean comes
                    // back Byte-typed rather than Double.
                    Result = (System.Byte)(-BooleanAsInteger(ToBoolean(AValue)));
                }
                catch (System.Exception BooleanError)
                {
                    Elrevia.Delphi.System.Unit.CurrentException = BooleanError;
                    // If the Boolean route also throws, its error is reported under the "Negative"
                    // operation name with the original value, and Unassigned is the result.
                    UnhandledOperationException(BooleanError, "Negative", AValue);
                    Result = Unassigned();
                    Elrevia.Delphi.System.Unit.CurrentException = null;
                }
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }
            return Result;
        }

        /// <summary>
        /// Values above long.MaxValue, such as a UInt64 of 9223372036854775808, cannot be negated
        /// as Int64, so they are negated as Double, giving -9.223372036854776E18. Everything else
        /// goes through ToInt64. There is no catch here, so a non-finite Double and the checked
        /// negation of long.MinValue both throw OverflowException to the caller.
        /// </summary>
        [return: Variant]
        private static System.Object NegateVariantInteger([In, Variant] System.Object AValue)
        {
            System.Object Result;
            if (op_GreaterThan(AValue, op_Implicit(long.MaxValue)))
            {
                var Negated = -ToDouble(AValue);
                Result = op_Implicit(!Double.IsNaN(Negated) && !Double.IsInfinity(Negated) ? Negated : throw new OverflowException());
            }
            else
            {
                Result = checked(-ToInt64(AValue));
            }return Result;
        }

        /// <summary>
        /// Concatenates the ToString texts of both operands, so 1 and "a" give "1a". A failure is
        /// reported under "Add" with both operands, and Unassigned is returned.
        /// </summary>
        [return: Variant]
        private static System.Object AddAsStrings([In, Variant] System.Object ALeft, [In, Variant] System.Object ARight)
        {
            System.Object Result;
            try
            {
                Result = op_Implicit(ToString(ALeft) + ToString(ARight));
            }
            catch (System.Exception E)
            {
                Elrevia.Delphi.System.Unit.CurrentException = E;
                UnhandledOperationException(E, "Add", ALeft, ARight);
                Result = Unassigned();
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }return Result;
        }

        /// <summary>
        /// Numeric addition comes first: whenever both operands convert to Double, the result is
        /// their sum even if one of them holds text. A non-finite sum becomes an OverflowException
        /// and goes to the fallback below.
        /// </summary>
        [return: Variant]
        private static System.Object AddVariants([In, Variant] System.Object ALeft, [In, Variant] System.Object ARight)
        {
            System.Object Result;
            try
            {
                var Sum = ToDouble(ALeft) + ToDouble(ARight);
                Result = op_Implicit(!Double.IsNaN(Sum) && !Double.IsInfinity(Sum) ? Sum : throw new OverflowException());
            }
            catch (System.Exception E)
            {
                Elrevia.Delphi.System.Unit.CurrentException = E;
                // On failure the left operand's code is checked first and then the right one. If
                // either is 8 or 22, the UnicodeString and Char codes, the operands are
                // concatenated with AddAsStrings. Otherwise the failure is reported under "Add"
                // and Unassigned is returned.
                switch (VarType(ALeft))
                {
                    case 8:
                    case 22:
                    Result = AddAsStrings(ALeft, ARight);
                    break;

                    default:
                    switch (VarType(ARight))
                    {
                        case 8:
                        case 22:
                        Result = AddAsStrings(ALeft, ARight);
                        break;

                        default:
                        UnhandledOperationException(E, "Add", ALeft, ARight);
                        Result = Unassigned();
                        break;
                    }break;
                };
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }return Result;
        }

        /// <summary>
        /// Sums in Decimal. If converting either operand or the addition itself throws, for example
        /// decimal.MaxValue plus 1 raising OverflowException, it retries with AddVariants, the
        /// Double route with its string fallback. During that retry the unwrapped exception is held
        /// in CurrentException.
        /// </summary>
        [return: Variant]
        private static System.Object AddDecimalVariants([In, Variant] System.Object ALeft, [In, Variant] System.Object ARight)
        {
            System.Object Result;
            try
            {
                Result = op_Implicit(ToDecimal(ALeft) + ToDecimal(ARight));
            }
            catch (System.Exception E)
            {
                object Inner = (E is System.Runtime.CompilerServices.RuntimeWrappedException) ? ((System.Runtime.CompilerServices.RuntimeWrappedException)E).WrappedException : E;
                Elrevia.Delphi.System.Unit.CurrentException = Inner;
                Result = AddVariants(ALeft, ARight);
                Elrevia.Delphi.System.Unit.CurrentException = null;
            }return Result;
        }
    }

}
