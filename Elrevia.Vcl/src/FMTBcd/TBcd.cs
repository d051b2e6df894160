/*
 * Stores fixed-point decimal values as packed BCD and does arithmetic, comparison, formatting and
 * conversion on them. A value has a digit count, a sign/scale byte and a 32-byte array that holds
 * two digits per byte. Addition, subtraction and comparison first align both operands with
 * NormalizeBcdPair and then work nibble by nibble. Multiplication and division convert both
 * operands to decimal strings with ToString, do digit-string arithmetic, and parse the result back
 * with Parse. Parsing, printing and formatting all read the shared DecimalSeparator, and most
 * helpers use 1-based string positions. Struct copies share the digit array, so CloneFraction is
 * called after assignments to keep values independent.
 */
namespace Elrevia.Vcl.FMTBcd {
	using System;
	using System.Runtime.InteropServices;
	using System.ComponentModel;
	using Elrevia.Vcl.Classes;
	using Elrevia.Vcl.SysUtils;
	using static global::Elrevia.Delphi.System.Unit;
	using static global::Elrevia.Vcl.SysUtils.Unit;
	using static global::Elrevia.Vcl.DBConsts.Unit;
	
	/// <summary>
	/// The value is the digits of FFraction, most significant first, read as an integer. The last
	/// Scale() of those digits fall after the decimal point, and bit 7 of FSignSpecialPlaces holds
	/// the sign. For example, parsing 12.5 gives the digits 0,1,2,5, so FPrecision is 4, the scale
	/// is 1, and the bytes are 0x01 and 0x25.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TBcd : IComparable, IConvertible {
		/// <summary>
		/// Number of digits in use, counted from the first nibble. ToString rejects 0 and values
		/// above 64, except for the empty value, which it handles earlier.
		/// </summary>
		internal byte FPrecision;
		/// <summary>
		/// Bit 7 (128) is the negative sign and bits 0-5 (mask 63) are the number of fractional
		/// digits. The sign setters and ReverseNegative clear bit 6.
		/// </summary>
		internal byte FSignSpecialPlaces;
		/// <summary>
		/// 32 bytes hold 64 nibbles: digit i is in byte i/2, in the high nibble when i is even.
		/// Because this is an array inside a struct, a copied TBcd shares it until CloneFraction
		/// runs.
		/// </summary>
		internal byte[] FFraction;

		/// <summary>
		/// Substring with 1-based positions and clamping. An Index below 1 becomes 1, and a Count
		/// that runs past the end is cut short, so Copy("abc", 2, 10) gives "bc". An Index past the
		/// end, a Count of zero or less, or a null S gives "".
		/// </summary>
		static string Copy(string S, int Index, int Count) {
			int Length = S?.Length ?? 0;
			if (Index < 1) {
				Index = 1;
			}
			if (Index > Length || Count <= 0) {
				return "";
			}
			if (Count > Length - Index + 1) {
				Count = Length - Index + 1;
			}
			return S.Substring(Index - 1, Count);
		}

		/// <summary>
		/// Inserts Source so that it starts at 1-based position Index, with Index clamped to the
		/// range 1 through S.Length+1. A null S becomes "" and a null Source inserts nothing.
		/// </summary>
		static void Insert(string Source, ref string S, int Index) {
			if (S == null) {
				S = "";
			}
			if (Index < 1) {
				Index = 1;
			}
			if (Index > S.Length + 1) {
				Index = S.Length + 1;
			}
			S = S.Insert(Index - 1, Source ?? "");
		}

		/// <summary>
		/// Adds two digit characters plus the incoming carry R, and returns one digit with the new
		/// carry written back to R. For example, '7' + '5' + 1 = 13 gives "3" and R = 1.
		/// </summary>
		static string AddChars(char V, char M, ref byte R) {
			string result = default;
			byte XX = (byte)(V - '0' + (M - '0') + R);
			if (XX > 9) {
				result = Convert.ToString((char) (XX - 10 + '0'));
				R = 1;
			} else {
				result = Convert.ToString((char) (XX + '0'));
				R = 0;
			}
			if (string.IsNullOrEmpty(result)) {
				result = "0";
			}
			return result;
		}
		
		/// <summary>
		/// CurrencyPos is a 1-based position. A value of 1 puts the symbol first, and a value at or
		/// past the output length appends it. Any other value inserts the symbol before that
		/// character: "12.50" with position 3 gives "12" + symbol + ".50".
		/// </summary>
		static void AddCurrency(ref string Output, [In] int CurrencyPos, [In] string MoneySymbol) {
			if (CurrencyPos == 1) {
				Output = MoneySymbol + Output;
			} else {
				if (CurrencyPos >= (Output?.Length ?? 0)) {
					Output = Output + MoneySymbol;
				} else {
					Output = Copy(Output, 1, CurrencyPos - 1) + MoneySymbol + Copy(Output, CurrencyPos, Output.Length);
				}
			}
		}
		
		/// <summary>
		/// Puts back each literal that ExtractLiterals recorded. Positions were measured against
		/// the format with the literals removed, so Start lines them up with the right end of the
		/// output. Each TLiteralInfo is freed after use, which empties the list's contents, so this
		/// can run only once per list.
		/// </summary>
		static void AddLiterals(TList LiteralList, ref string Output, [In] string Format) {
			TLiteralInfo Literal = default;
			int OutPos = default, I = default, Stop = default, Start = default;
			// Start is the output length + 1 minus the format length. For Output "1,234" and
			// Format "###0", Start is 2, so a literal recorded at position 5 maps to output
			// position 7. That is past the end, so the literal (for example " kg") is appended,
			// giving "1,234 kg".
			Start = (Output?.Length ?? 0) + 1 - (Format?.Length ?? 0);
			if (Start < 0) {
				Start = 0;
			}
			I = 0;
			Stop = LiteralList.Count - 1;
			if (Stop >= I) {
				Stop += 1;
				// Stop was raised by one, so the do-while visits indexes 0 through Count-1. The
				// enclosing if skips the loop when the list is empty.
				do {
					Literal = (TLiteralInfo) LiteralList[I];
					OutPos = Literal.Position;
					if (OutPos == 0) {
						Output = Literal.Value + Output;
					} else {
						if (OutPos + Start < (Output?.Length ?? 0)) {
							OutPos = OutPos + Start;
							Output = Copy(Output, 1, OutPos - 1) + Literal.Value + Copy(Output, OutPos, Output.Length - (OutPos - 1));
						} else {
							Output = Output + Literal.Value;
						}
					}
					Literal.Free();
					I = I + 1;
				} while (I != Stop);
			}
		}
		
		static void AddNormalizedFractions([In] TBcd BcdIn1, [In] TBcd BcdIn2, ref TBcd BcdOut) {
			AddSubtractNormalizedFractions(BcdIn1, BcdIn2, ref BcdOut, false);
		}
		
		/// <summary>
		/// Adds two unsigned digit strings from the rightmost digit leftward, treating missing
		/// digits as '0', and prepends a final carry as "1". The strings carry no decimal point, so
		/// callers must align them; InternalLongMultiply does this by appending zeros. For example,
		/// "95" + "7": 5+7 gives 2 carry 1, then 9+0+1 gives 0 carry 1, so the result is "102".
		/// </summary>
		static string AddStrings([In] string V, [In] string M) {
			string result = default;
			int Word1Size = default, Word2Size = default, Stop = default, N = default, Word1Index = default, Word2Index = default;
			string S = default;
			byte C = 0;
			if (string.IsNullOrEmpty(V) || (V == "0")) {
				result = M;
			} else {
				if (string.IsNullOrEmpty(M) || (M == "0")) {
					result = V;
				} else {
					Word1Size = V.Length;
					Word2Size = M.Length;
					Stop = global::System.Math.Max(Word1Size, Word2Size);
					result = "";
					N = 0;
					// Stop is lowered and then raised again so that the do-while runs exactly
					// Max(lengths) times and is skipped when that count is zero.
					Stop = Stop - 1;
					if (Stop >= N) {
						Stop += 1;
						do {
							Word1Index = Word1Size - N;
							Word2Index = Word2Size - N;
							char XX;
							if (N < Word1Size) {
								XX = V[Word1Index - 1];
							} else {
								XX = '0';
							}
							char YY;
							if (N < Word2Size) {
								YY = M[Word2Index - 1];
							} else {
								YY = '0';
							}
							S = AddChars(XX, YY, ref C);
							result = S + result;
							N = N + 1;
						} while (N != Stop);
					}
					if (C > 0) {
						result = "1" + result;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Adds or subtracts the digits of two operands that NormalizeBcdPair has already brought
		/// to the same precision and scale. It works from the last used byte toward byte 0, low
		/// nibble then high nibble, and passes the carry or borrow across all of them. For
		/// subtraction, the caller must pass the larger magnitude as BcdIn1. Any carry out of digit
		/// 0 is dropped, which is why operator + asks NormalizeBcdPair for one spare digit. The
		/// sign/scale byte of BcdOut is left to the caller.
		/// </summary>
		static void AddSubtractNormalizedFractions([In] TBcd BcdIn1, [In] TBcd BcdIn2, ref TBcd BcdOut, bool Subtract) {
			byte Nibble1 = default, Nibble2 = default;
			int MaxNibbles = default, NibbleIndex = default;
			byte Carry = default;
			sbyte Digit1 = default, Digit2 = default;
			uint Sum = default;
			BcdOut.FPrecision = BcdIn1.FPrecision;
			// MaxNibbles is the index of the byte holding the last digit. A precision of 4 gives
			// byte 1, and a precision of 5 gives byte 2, whose high nibble holds digit 4.
			if ((BcdIn1.FPrecision & 1) == 0) {
				MaxNibbles = (BcdIn1.FPrecision >> 1) - 1;
			} else {
				MaxNibbles = BcdIn1.FPrecision >> 1;
			}
			Carry = 0;
			NibbleIndex = MaxNibbles;
			while (NibbleIndex >= 0) {
				Nibble1 = (byte)(BcdIn1.FFraction[NibbleIndex] & 15u);
				Nibble2 = (byte)(BcdIn2.FFraction[NibbleIndex] & 15u);
				if (Subtract) {
					Digit1 = (sbyte)(Nibble1 - (Nibble2 + Carry));
					if (Digit1 < 0) {
						Carry = 1;
						Digit1 = (sbyte)(Digit1 + 10);
					} else {
						Carry = 0;
					}
				} else {
					Sum = (uint)(Nibble1 + Nibble2 + Carry);
					Digit1 = (sbyte)Sum;
					Carry = (byte)(Digit1 / 10);
					Digit1 = (sbyte)(Digit1 % 10);
				}
				Nibble1 = (byte)(BcdIn1.FFraction[NibbleIndex] >> 4);
				Nibble2 = (byte)(BcdIn2.FFraction[NibbleIndex] >> 4);
				if (Subtract) {
					Digit2 = (sbyte)(Nibble1 - (Nibble2 + Carry));
					if (Digit2 < 0) {
						Carry = 1;
						Digit2 = (sbyte)(Digit2 + 10);
					} else {
						Carry = 0;
					}
				} else {
					Sum = (uint)(Nibble1 + Nibble2 + Carry);
					Digit2 = (sbyte)Sum;
					Carry = (byte)(Digit2 / 10);
					Digit2 = (sbyte)(Digit2 % 10);
				}
				// Repacks the two result digits into one byte. For example, 012.5 + 007.5 aligned:
				// in byte 1, 5+5 gives 0 carry 1, then 2+7+1 gives 0 carry 1, so the byte is 0x00.
				// Byte 0 then becomes 0x02, and the result reads 020.0.
				Nibble1 = (byte)(Digit2 << 4);
				Nibble1 = (byte)(Nibble1 | Digit1 & 15);
				BcdOut.FFraction[NibbleIndex] = Nibble1;
				NibbleIndex -= 1;
			}
		}
		
		/// <summary>
		/// Places a decimal separator into a digit string after trimming its leading zeros. A
		/// DecPos of 0 or more puts the digits after "0" + separator with DecPos extra zeros, so
		/// ("25", 1) gives "0.025". A negative DecPos keeps -DecPos digits before the separator, so
		/// ("25", -1) gives "2.5". If the string is shorter than that, zeros are appended instead,
		/// so ("25", -3) gives "250".
		/// </summary>
		static string AdjustDecimalPosition([In] string Value, short DecPos) {
			string result = default;
			string DS = DecimalSeparator;
			result = LeftTrim(Value);
			if (DecPos == 0) {
				result = "0" + DS + result;
			} else if (DecPos > 0) {
				result = "0" + DS + StringOfChar('0', DecPos) + result;
			} else if (0 - DecPos >= (result?.Length ?? 0)) {
				result += StringOfChar('0', 0 - DecPos - (result?.Length ?? 0));
			} else if (0 - DecPos < (result?.Length ?? 0)) {
				result = Copy(result, 1, 0 - DecPos) + DS + Copy(result, 0 - DecPos + 1, result.Length);
			}
			return result;
		}

		static string BcdFixedOrNumberFormat([In] string Start, Elrevia.Vcl.SysUtils.TFloatFormat Format, [In] int Precision, [In] int Digits) {
			string result = default;
			int Data = default, I = default, Delimiter = default, Digit = default, Decimals = default, DSLen = default, Len = default;
			string S = DecimalSeparator;
			string ThSep = ThousandSeparator;
			Data = 0;
			result = Start;
			Len = Start?.Length ?? 0;
			I = 1;
			Decimals = -1;
			Delimiter = Pos(S, result);
			DSLen = S?.Length ?? 0;
			if (Format == TFloatFormat.ffNumber) {
				Digit = Delimiter;
				if (Digit > 0) {
					Digit -= 1;
				} else {
					Digit = result?.Length ?? 0;
				}
			} else {
				Digit = 0;
			}
			// A leading minus counts as an emitted character but not as an integer digit. Start
			// must not be empty.
			if (Start[0] == '-') {
				Data += 1;
				I += 1;
				if (Digit > 0) {
					Digit -= 1;
				}
			}
			if (I <= Len) {
				do {
					Data += 1;
					if ((I >= Delimiter) && (I < Delimiter + DSLen)) {
						Decimals = 0;
					} else {
						if (Decimals > -1) {
							Decimals += 1;
						}
					}
					I += 1;
					// For "1234567.5" with Digits 2, Digit starts at 7. It falls to 6 after the
					// first digit, so a separator is inserted there, and falls to 3 after the
					// fourth digit, so another is inserted. This gives "1,234,567.5". The fraction
					// is then padded to "1,234,567.50".
					if (Digit > 3) {
						Digit -= 1;
						if (Digit % 3 == 0) {
							Insert(ThSep, ref result, Data + 1);
							Data = Data + (ThSep?.Length ?? 0);
						}
					}
				} while (I <= Len);
			}
			// If there is no decimal separator and fractional digits are required, a separator is
			// added after the last emitted character and the zero padding below follows it.
			if (Decimals == -1) {
				if (Digits > 0) {
					Insert(S, ref result, Data + 1);
					Data = Data + DSLen;
				}
				Decimals = 0;
			}
			if (Decimals < Digits) {
				result = result + StringOfChar('0', Digits - Decimals);
			}
			// Removes a separator that has ended up as the very last character, with no digits
			// after it.
			if (Pos(S, result) == Data + 1 - DSLen) {
				int NewLength = Data - DSLen;
				if (result == null) {
					result = string.Empty;
				}
				result = (NewLength > result.Length) ? result.PadRight(NewLength) : result.Substring(0, NewLength);
			}
			// After the padding, RoundAt cuts any extra fractional digits back to Digits, rounding
			// half up.
			result = RoundAt(result, (short) Digits);
			return result;
		}
		
		/// <summary>
		/// Formats as ffNumber and then adds the currency symbol using the shared currency
		/// settings. For a negative value, the first character (the minus sign from ToString) is
		/// removed and the negative currency pattern is used instead.
		/// </summary>
		static string BcdCurrencyFormat([In] TBcd Bcd, [In] string Start, [In] int Precision, [In] int Digits) {
			string result = default;
			result = BcdFixedOrNumberFormat(Start, Elrevia.Vcl.SysUtils.TFloatFormat.ffNumber, Precision, Digits);
			if (Bcd.IsNegative()) {
				result = AddNegCurrencySymbol(Copy(result, 2, result?.Length ?? 0), CurrencyString, NegCurrFormat);
			} else {
				result = AddCurrencySymbol(result, CurrencyString, CurrencyFormat);
			}
			return result;
		}
		
		static void BcdDivZeroError() {
			throw new EBcdDivByZero(SDivByZero);
		}
		
		static void BcdError([In] string AMessage) {
			throw new EBcdException(AMessage);
		}
		
		static void BcdErrorFmt([In] string AMessage, [In] string BcdAsString) {
			throw new EBcdException(global::Elrevia.Vcl.SysUtils.Unit.Format(AMessage, new object[] { BcdAsString }));
		}

		/// <summary>
		/// Precision and Digits are ignored: the general format is the plain ToString output.
		/// </summary>
		static string BcdGeneralFormat([In] TBcd Bcd, [In] int Precision, [In] int Digits) {
			return Bcd.ToString();
		}

		/// <summary>
		/// Raises the invalid-format EBcdException, so ToString with ffExponent throws instead of
		/// returning a string.
		/// </summary>
		static string BcdScientificFormat([In] TBcd Bcd, [In] int Precision, [In] int Digits) {
			string result = default;
			BcdError(SInvalidFormatType);
			return result;
		}

		/// <summary>
		/// True when every character of S, other than the decimal separator, is '0'. This means the
		/// string is zero, as in "00.000". An empty or null string also gives true, while "0.01"
		/// gives false.
		/// </summary>
		static bool BlankArgument([In] string S) {
			bool result = default;
			int Index = default, Count = default, WSCount = default, I = default;
			string DSep = DecimalSeparator;
			result = true;
			Count = S?.Length ?? 0;
			Index = Pos(DSep, S);
			WSCount = DSep?.Length ?? 0;
			// With no separator, Index is moved below 1 so that the exempt range I >= Index and I
			// < Index + WSCount contains no real position.
			if (Index == 0) {
				Index -= WSCount;
			}
			for (I = 1; I <= Count; I += 1) {
				if (S[I - 1] != '0') {
					if (I < Index || (I >= Index + WSCount)) {
						result = false;
						break;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// On entry, Digits is the 1-based position of the decimal separator in HoldFormat, or 0.
		/// For "#0.00", Digits is 3, which gives ReqIntDigits 2, Precision 4 and Digits 2 (fraction
		/// places). For "###", with no separator, it gives Precision 3, ReqIntDigits 3 and Digits
		/// 0.
		/// </summary>
		static void CalcPrecisionAndDigits([In] string HoldFormat, ref int Precision, ref int Digits, ref int ReqIntDigits) {
			if (Digits > 0) {
				ReqIntDigits = Digits - 1;
				Precision = (HoldFormat?.Length ?? 0) - 1;
				Digits = (HoldFormat?.Length ?? 0) - Digits;
			} else {
				Precision = HoldFormat?.Length ?? 0;
				ReqIntDigits = Precision;
				Digits = 0;
			}
		}
		
		/// <summary>
		/// Compares unsigned digit strings by length first and then character by character. Only S1
		/// has its leading zeros trimmed, so a leading zero in S2 counts toward its length. For
		/// example, "0123" against "99" becomes "123" against "99", and returns 1.
		/// </summary>
		static int CompareDigits(string S1, string S2) {
			int result = default;
			S1 = LeftTrim(S1);
			if ((S1?.Length ?? 0) > (S2?.Length ?? 0)) {
				result = 1;
			} else if ((S2?.Length ?? 0) > (S1?.Length ?? 0)) {
				result = -1;
			} else {
				result = CompareStr(S1, S2);
			}
			return result;
		}
		
		/// <summary>
		/// Decides whether the product of A and B has few enough digits for InternalShortMultiply.
		/// It subtracts, one step at a time, the separator lengths and then the leading zeros,
		/// until the count is at most MaxDigits. The first checked cast throws OverflowException
		/// when the two lengths add up to more than 127.
		/// </summary>
		static bool CanUseShort(string A, string B, sbyte MaxDigits) {
			sbyte Digits = default, I = default;
			bool result = default;
			string S = default;
			Digits = checked((sbyte)(A.Length + B.Length));
			result = Digits <= MaxDigits;
			if (!result) {
				S = DecimalSeparator;
				if (Pos(S, A) > 0) {
					Digits = (sbyte)(Digits - (sbyte)S.Length);
				}
				if (Pos(S, B) > 0) {
					Digits = (sbyte)(Digits - (sbyte)S.Length);
				}
				result = Digits <= MaxDigits;
				if (!result) {
					I = 1;
					while ((Digits > 0) && (A[I - 1] == '0') && (I <= A.Length)) {
						I = (sbyte)(I + 1);
						Digits = (sbyte)(Digits - 1);
					}
					I = 1;
					while ((Digits > 0) && (B[I - 1] == '0') && (I <= B.Length)) {
						I = (sbyte)(I + 1);
						Digits = (sbyte)(Digits - 1);
					}
					result = Digits <= MaxDigits;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Returns a copy whose precision has dropped two digits for each whole zero byte at the
		/// front, stopping once it reaches MinSize. The scale and sign are kept. The remaining
		/// bytes are copied forward, with at most 32 bytes copied.
		/// </summary>
		static TBcd CompactBcd([In] TBcd ABcd, [In] int MinSize) {
			TBcd result = default;
			int LeadZeroLongs = default, I = default, PrecBigEnuf = default;
			result.__Initialize__();
			if (ABcd.FPrecision <= MinSize) {
				result = ABcd;
				result.CloneFraction();
			} else {
				result.FPrecision = ABcd.FPrecision;
				result.FSignSpecialPlaces = ABcd.FSignSpecialPlaces;
				ZeroBcd(ref result, true);
				LeadZeroLongs = 0;
				// For precision 40 with three leading zero bytes and MinSize 34, the loop steps 40
				// to 38 to 36 to 34 and stops, so copying starts at byte 3.
				while ((result.FPrecision > MinSize) && (ABcd.FFraction[LeadZeroLongs] == 0)) {
					result.FPrecision = checked((byte) (result.FPrecision - 2));
					LeadZeroLongs += 1;
				}
				PrecBigEnuf = (2 + (result.FPrecision + result.Scale())) >> 1;
				if (PrecBigEnuf > 32) {
					PrecBigEnuf = 32;
				}
				for (I = 0; I <= PrecBigEnuf - 1; I += 1) {
					result.FFraction[I] = ABcd.FFraction[LeadZeroLongs + I];
				}
			}
			return result;
		}
		
		/// <summary>
		/// Compares two aligned fractions by magnitude over the bytes both operands cover. The
		/// first byte that differs decides the result, using the high nibble and then the low
		/// nibble. The return value is the digit difference, not just -1 or 1: for example, 0x25
		/// against 0x27 gives -2. Callers use only its sign.
		/// </summary>
		static int CompareNormalizedFractions([In] TBcd BcdIn1, [In] TBcd BcdIn2, short Digits1, short Digits2) {
			short Index = default;
			int result = default;
			byte Nibble1 = default, Nibble2 = default;
			int SignifSize = global::System.Math.Min(Digits1, Digits2) / 2;
			short MaxSignifIndex = (short)SignifSize;
			for (Index = 0; Index <= MaxSignifIndex - 1; Index += 1) {
				if (BcdIn1.FFraction[Index] != BcdIn2.FFraction[Index]) {
					Nibble1 = (byte)(BcdIn1.FFraction[Index] >> 4);
					Nibble2 = (byte)(BcdIn2.FFraction[Index] >> 4);
					result = Nibble1 - Nibble2;
					if (result == 0) {
						Nibble1 = (byte)(BcdIn1.FFraction[Index] & 15u);
						Nibble2 = (byte)(BcdIn2.FFraction[Index] & 15u);
						result = Nibble1 - Nibble2;
					}
					return result;
				}
			}
			// With equal leading bytes, the longer operand is larger only if one of its extra
			// bytes is nonzero. In that case the result is the difference in digit counts;
			// otherwise the values are equal.
			result = Digits1 - Digits2;
			if (Digits1 > Digits2) {
				for (Index = MaxSignifIndex; Index <= Digits1 / 2 - 1; Index += 1) {
					if (BcdIn1.FFraction[Index] != 0) {
						return result;
					}
				}
			} else {
				for (Index = MaxSignifIndex; Index <= Digits2 / 2 - 1; Index += 1) {
					if (BcdIn2.FFraction[Index] != 0) {
						return result;
					}
				}
			}
			result = 0;
			return result;
		}
		
		/// <summary>
		/// Scans the format and records each run of characters other than '#', ',', '.' and '0' as
		/// a literal. A quote character switches quoted mode, in which format characters also count
		/// as literal text. A is the index just before the run, which is 0 for a leading literal.
		/// Afterwards every recorded literal text is removed from HoldFormat. For example, "#,##0
		/// kg" records " kg" at position 5 and leaves "#,##0".
		/// </summary>
		static void ExtractLiterals(TList LiteralList, ref string HoldFormat) {
			int Index = default;
			int A = default, Start = default;
			bool IsString = default;
			string Literal = default;
			char Letter = default;
			IsString = false;
			A = 0;
			Literal = "";
			Index = 1;
			while (Index <= (HoldFormat?.Length ?? 0)) {
				Letter = HoldFormat[Index - 1];
				if (Letter == '"' || Letter == '\'') {
					IsString = !IsString;
				} else if (Letter != '#' && Letter != ',' && Letter != '.' && Letter != '0') {
					// The inner loop extends the literal until it reaches a format character
					// (outside quotes), the next quote character, or the end of the string.
					A = Index - 1;
					Start = Index;
					while (true) {
						if (!IsString) {
							Letter = HoldFormat[Index - 1];
							if (Letter == '#' || Letter == ',' || Letter == '.' || Letter == '0') {
								break;
							}
						}
						Index += 1;
						if (Index > HoldFormat.Length || HoldFormat[Index - 1] == '"' || HoldFormat[Index - 1] == '\'') {
							IsString = false;
							break;
						}
					}
					Literal = Copy(HoldFormat, Start, Index - Start);
				}
				if ((!IsString) && !string.IsNullOrEmpty(Literal)) {
					LiteralList.Add(new TLiteralInfo(Literal, A));
					Literal = "";
				}
				Index += 1;
			}
			// This runs after the scan, so the positions stored in the list refer to the original
			// format string.
			for (Index = 0; Index <= LiteralList.Count - 1; Index += 1) {
				HoldFormat = StringReplace(HoldFormat, ((TLiteralInfo) LiteralList[Index]).Value, "", default(TReplaceFlags));
			}
		}
		
		/// <summary>
		/// CurrencyPos is the 1-based position of '$'. The symbol is widened to take in any spaces
		/// directly before and after it, and CurrencyPos moves left to the first of those spaces.
		/// That text is removed from HoldFormat, and it is returned with '$' replaced by
		/// CurrencyString. For example, "$ #0.00" leaves "#0.00" and returns CurrencyString + " ".
		/// </summary>
		static string ExtractMoneySymbol(ref int CurrencyPos, ref string HoldFormat) {
			string result = default;
			int EndOffset = default;
			EndOffset = CurrencyPos;
			result = "$";
			while ((CurrencyPos > 1) && (HoldFormat[CurrencyPos - 2] == ' ')) {
				CurrencyPos -= 1;
				result = " " + result;
			}
			while ((EndOffset < HoldFormat.Length) && (HoldFormat[EndOffset] == ' ')) {
				EndOffset += 1;
				result = result + " ";
			}
			HoldFormat = StringReplace(HoldFormat, result, "", default(TReplaceFlags));
			result = StringReplace(result, "$", CurrencyString, default(TReplaceFlags));
			return result;
		}
		
		/// <summary>
		/// Formats one section in this order: remove the money symbol, remove the literals, remove
		/// the commas, work out the digit counts, choose a float format, format the plain digits,
		/// then put the sign, symbol and literals back. The LiteralList, and through AddLiterals
		/// its items, is freed in the finally block.
		/// </summary>
		static string FormatOneBcd([In] string Format, TBcd Bcd) {
			Bcd.CloneFraction();
			string result = default;
			int I = default, CurrencyPos = default, C = 0, Digits = default, ReqIntDigits = 0;
			string DS = DecimalSeparator;
			TList LiteralList = default;
			bool FixedFormat = default, GeneralFormat = default, Thousands = default;
			TFloatFormat FloatFormat = default;
			string MoneySymbol = default;
			string Sign = "";
			LiteralList = new TList();
			try {
				string HoldFormat = Format;
				// The position is taken from the unmodified Format, which is why
				// ExtractMoneySymbol can adjust it before literals and commas are removed.
				CurrencyPos = Pos("$", Format);
				if (CurrencyPos > 0) {
					MoneySymbol = ExtractMoneySymbol(ref CurrencyPos, ref HoldFormat);
				}
				ExtractLiterals(LiteralList, ref HoldFormat);
				// Any comma in the format turns on thousand grouping (ffNumber), and the commas
				// are removed before the digits are counted.
				Thousands = Pos(",", HoldFormat) > 0;
				if (Thousands) {
					HoldFormat = StringReplace(HoldFormat, ",", "", default(TReplaceFlags));
				}
				Digits = Pos(DS, HoldFormat);
				CalcPrecisionAndDigits(HoldFormat, ref C, ref Digits, ref ReqIntDigits);
				I = Pos("0", HoldFormat);
				// FixedFormat means the format has a '0' inside the required integer positions, so
				// leading zeros must be shown. For "000.00" and the value 5, ReqIntDigits is 3, C
				// is 5 and Digits is 2. PadInputString makes "105", formatting gives "105.00", and
				// replacing the first character gives "005.00".
				FixedFormat = (I > 0) && (I < ReqIntDigits);
				// GeneralFormat is set when a '0' appears from the last required integer position
				// through the fraction. This forces ffFixed so that zero places are padded.
				I = Pos("0", Copy(HoldFormat, ReqIntDigits, Digits + 1));
				GeneralFormat = I > 0;
				if (Thousands) {
					FloatFormat = TFloatFormat.ffNumber;
				} else if (GeneralFormat || (Digits < Bcd.Scale())) {
					FloatFormat = TFloatFormat.ffFixed;
				} else {
					FloatFormat = TFloatFormat.ffGeneral;
				}
				result = BcdGeneralFormat(Bcd, C, Digits);
				// The sign is removed so that padding and grouping see only digits, and it is put
				// back in front at the end. CurrencyPos moves right by one to allow for it.
				if (Bcd.IsNegative()) {
					Sign = "-";
					result = StringReplace(result, Sign, "", default(TReplaceFlags));
					CurrencyPos += 1;
				}
				if (FixedFormat) {
					FixedFormat = PadInputString(ref result, ref C, ReqIntDigits);
				}
				if (FloatFormat != TFloatFormat.ffGeneral) {
					result = BcdFixedOrNumberFormat(result, FloatFormat, C, Digits);
				}
				// The "1" that PadInputString put in front kept the forced leading positions
				// through formatting; here it is turned back into "0".
				if (FixedFormat) {
					result = Sign + "0" + Copy(result, 2, (result?.Length ?? 0) - 1);
				} else {
					result = Sign + result;
				}
				if (!string.IsNullOrEmpty(MoneySymbol)) {
					AddCurrency(ref result, CurrencyPos, MoneySymbol);
				}
				AddLiterals(LiteralList, ref result, HoldFormat);
			} finally {
				LiteralList.Free();
			}
			return result;
		}
		
		/// <summary>
		/// Digit 0 is the most significant. Even digits are the high nibble of byte Digit/2, so a
		/// byte 0x12 holds digit 0 = 1 and digit 1 = 2.
		/// </summary>
		static byte GetBcdDigit([In] TBcd Bcd, int Digit) {
			byte result = default;
			if (Digit % 2 == 0) {
				result = (byte)(Bcd.FFraction[Digit / 2] >> 4);
			} else {
				result = (byte)(Bcd.FFraction[Digit / 2] & 15u);
			}
			return result;
		}
		
		/// <summary>
		/// Counts how many times the Unit.DValue entry for the digit position (index Digit+10) can
		/// be subtracted from V, and leaves the remainder in V for the next call. Positions outside
		/// -10..20, or a zero entry, give 0 and leave V unchanged.
		/// </summary>
		static byte GetCurrencyDigit(ref global::Elrevia.Delphi.System.Currency V, int Digit) {
			byte result = default;
			byte D = default;
			global::Elrevia.Delphi.System.Currency DPowerDigit = default;
			result = 0;
			if (Digit >= -10 && Digit <= 20) {
				DPowerDigit = Unit.DValue[Digit + 10];
				if (!(DPowerDigit == (global::Elrevia.Delphi.System.Currency)0)) {
					D = 0;
					while (V >= DPowerDigit) {
						V = V - DPowerDigit;
						D = (byte)(D + 1u);
					}
					result = D;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Returns one ';'-style section of Format, splitting at each unquoted occurrence of
		/// ci.Separator and counting sections from 0 by the numeric value of Section. If the
		/// requested section does not exist, the first section is returned. For example, "#0;(#0)"
		/// with section 1 gives "(#0)".
		/// </summary>
		static string GetFormat([In] string Format, TFormatSection Section) {
			string result = default;
			int Start = default, Stop = default, I = default, Current = default;
			bool IsString = default;
			string Last = default;
			if (Pos(Convert.ToString(ci.Separator), Format) == 0) {
				result = Format;
			} else {
				Start = 1;
				Current = 0;
				I = Start;
				IsString = false;
				Stop = Format?.Length ?? 0;
				if (I <= Stop) do {
					if (Format[I - 1] == '"' || Format[I - 1] == '\'') {
						IsString = !IsString;
					} else if (Format[I - 1] == ci.Separator && !IsString) {
						if ((int) Section == Current) {
							break;
						}
						if (Current == 0) {
							Last = Copy(Format, Start, I - Start);
						}
						Start = I + 1;
						Current = Current + 1;
					}
					I += 1;
				} while (I <= Stop);
				if (Current == (int) Section) {
					result = Copy(Format, Start, I - Start);
				} else {
					result = Last;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Picks which operand is the multiplicand V and which is the multiplier M, whose digits
		/// are iterated, and removes their separators. A becomes V only when CompareDigits(A, B) is
		/// greater than 1; otherwise B is V. DecPos becomes the total number of fractional digits
		/// in the product, or -255 when neither operand has a separator. For example, V "12.34" and
		/// M "1.5" give 2 + 1 = 3.
		/// </summary>
		static void GetValueAndMultiplyOrder(string A, string B, ref string V, ref string M, int LA, int LB, ref int Wid, ref int Len, ref int DecPos) {
			int DecA = default, DecB = default, DSSize = default;
			string DS = DecimalSeparator;
			DSSize = DS?.Length ?? 0;
			DecPos = 0;
			if (CompareDigits(A, B) > 1) {
				V = A;
				M = B;
				Wid = LA;
				Len = LB;
			} else {
				M = A;
				V = B;
				Wid = LB;
				Len = LA;
			}
			DecA = Pos(DS, V);
			DecB = Pos(DS, M);
			if ((DecA == 0) && (DecB == 0)) {
				DecPos = -255;
			} else {
				if (DecA > 0) {
					V = StringReplace(V, DS, "", default(TReplaceFlags));
					DecPos = Wid - DecA;
					Wid = Wid - DSSize;
				}
				if (DecB > 0) {
					M = StringReplace(M, DS, "", default(TReplaceFlags));
					DecPos = DecPos + (Len - DecB - DSSize + 1);
					Len = Len - DSSize;
				}
			}
		}
		
		/// <summary>
		/// Handles the easy divisors before doing long division. A zero divisor gives "0" for an
		/// empty or "0" dividend and throws EBcdDivByZero otherwise. A divisor of "1" returns A,
		/// "-1" returns A with a minus sign, and identical strings return "1". The operands are
		/// expected to have no sign, since StringDivide removes it.
		/// </summary>
		static string InternalDivide([In] string A, [In] string B) {
			string result = default;
			if (BlankArgument(B)) {
				if (string.IsNullOrEmpty(A) || (A == "0")) {
					result = "0";
				} else {
					BcdDivZeroError();
				}
			} else if (B == "1") {
				result = A;
			} else if (B == "-1") {
				result = "-" + A;
			} else if (CompareStr(A, B) == 0) {
				result = "1";
			} else {
				result = InternalLongDivide(A, B);
			}
			return result;
		}
		
		/// <summary>
		/// Divides by multiplying A by the reciprocal of B, which ValueOverOne computes to at most
		/// 64 digits. The result is then cut to 20 more fractional characters than the longer
		/// fraction among the inputs. The result is negative when exactly one input starts with
		/// '-'.
		/// </summary>
		static string InternalLongDivide(string A, string B) {
			string result = default;
			int DecPlace = default, L = default, AByte = default, BByte = default;
			bool NegResult = default;
			string DS = DecimalSeparator;
			DecPlace = (DS?.Length ?? 0) - 1;
			result = "0";
			NegResult = ((A[0] != B[0]) && (A[0] == '-' || B[0] == '-')) ? true : false;
			if (A[0] == '-') {
				A = Copy(A, 2, A.Length - 1);
			}
			if (B[0] == '-') {
				B = Copy(B, 2, B.Length - 1);
			}
			// Leading zeros are removed, so "0.5" becomes ".5", which ValueOverOne handles. The
			// loops rely on A and B not being all zeros, which the A != "0" check and
			// InternalDivide's BlankArgument test provide.
			if (A != "0") {
				while (A[0] == '0') {
					A = Copy(A, 2, A.Length - 1);
				}
				while (B[0] == '0') {
					B = Copy(B, 2, B.Length - 1);
				}
				result = ValueOverOne(B);
				result = InternalMultiply(A, result);
				// AByte is the number of characters after the separator, or the whole length when
				// there is no separator (Pos gives 0). DecPlace subtracts the extra characters of
				// a separator longer than one character.
				AByte = A.Length - Pos(DS, A) - DecPlace;
				if (B.Length - Pos(DS, B) - DecPlace > AByte) {
					AByte = B.Length - Pos(DS, B) - DecPlace;
				}
				BByte = Pos(DS, result);
				// For 1 divided by 3, BByte is 2 and AByte is 1, so a longer quotient is cut to 2
				// + 1 + 20 = 23 characters: "0." followed by 21 threes.
				if ((result?.Length ?? 0) - BByte - DecPlace > AByte + 20) {
					L = BByte + AByte + 20 + DecPlace;
					if (result == null) {
						result = string.Empty;
					}
					result = (L > result.Length) ? result.PadRight(L) : result.Substring(0, L);
				}
				if (NegResult) {
					result = "-" + result;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Schoolbook multiplication. For each digit of M from the right, V is multiplied by that
		/// digit and shifted left by appending the zeros collected so far. The partial products are
		/// added with AddStrings. For example, 1234 × 15 gives 6170 + 12340 = 18510, and DecPos 3
		/// makes "18.510".
		/// </summary>
		static string InternalLongMultiply([In] string A, [In] string B) {
			string result = default;
			string V = default, M = default, Zeros = default, Sum = default, Product = default;
			int I = default, DecPos = default, Wid = default, Len = default, Wid1 = default, Wid2 = default;
			string DS = DecimalSeparator;
			GetValueAndMultiplyOrder(A, B, ref V, ref M, A?.Length ?? 0, B?.Length ?? 0, ref Wid, ref Len, ref DecPos);
			Wid1 = V?.Length ?? 0;
			Wid2 = M?.Length ?? 0;
			Zeros = "";
			Sum = "";
			I = Len;
			if (I >= 1) {
				do {
					// Operands of up to 8 digits are multiplied through Int64 arithmetic. Longer
					// ones use the digit-string routine.
					if (Wid < 9) {
						Product = IntToStr((M[I - 1] - '0') * StrToInt64(V)) + Zeros;
					} else {
						Product = StringMultiplyByByte(V, (byte) (M[I - 1] - '0')) + Zeros;
					}
					Sum = AddStrings(Product, Sum);
					Zeros += "0";
					I -= 1;
				} while (I != 0);
			}
			result = LeftTrim(Sum);
			if (DecPos != -255) {
				I = (result?.Length ?? 0) - DecPos;
				if (I == 0) {
					result = "0" + DS + result;
				} else if (I > 0) {
					result = Copy(result, 1, I) + DS + Copy(result, I + 1, DecPos);
				} else if (I < 0) {
					result = DS + StringOfChar('0', 0 - I) + result;
				}
				// An empty string is returned when the two digit widths together exceed 1024
				// characters.
				if (Wid1 + Wid2 > 1024) {
					result = "";
				}
			}
			return result;
		}
		
		/// <summary>
		/// Zero operands short-circuit to "0". When CanUseShort allows at most 9 digits in total,
		/// the product is below 10^9 and fits the 32-bit arithmetic of InternalShortMultiply.
		/// </summary>
		static string InternalMultiply([In] string A, [In] string B) {
			string result = default;
			if (BlankArgument(A) || BlankArgument(B)) {
				result = "0";
			} else if (CanUseShort(A, B, 9)) {
				result = InternalShortMultiply(A, B);
			} else {
				result = InternalLongMultiply(A, B);
			}
			return result;
		}
		
		/// <summary>
		/// Builds the product as the sum of digit × V × 10^k over the digits of M, using uint
		/// arithmetic. It then places the separator in the same way as InternalLongMultiply.
		/// </summary>
		static string InternalShortMultiply([In] string A, [In] string B) {
			string result = default;
			int DecPos = default, Wid1 = default, Wid2 = default, I = default;
			uint Index = default, Number = default, Data = default;
			string V = default, M = default;
			string DS = DecimalSeparator;
			GetValueAndMultiplyOrder(A, B, ref V, ref M, A?.Length ?? 0, B?.Length ?? 0, ref Wid1, ref Wid2, ref DecPos);
			Index = 1;
			Number = 0;
			I = Wid2;
			if (I >= 1) {
				do {
					Data = (uint) (M[I - 1] - '0') * (uint) StrToInt64(V) * Index;
					Number = Number + Data;
					Index = Index * 10;
					I -= 1;
				} while (I != 0);
			}
			result = IntToStr((int) Number);
			if (DecPos != -255) {
				I = (result?.Length ?? 0) - DecPos;
				if (I == 0) {
					result = "0" + DS + result;
				} else if (I > 0) {
					result = Copy(result, 1, I) + DS + Copy(result, I + 1, DecPos);
				} else if (I < 0) {
					result = DS + StringOfChar('0', 0 - I) + result;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Returns true when some character is not a digit or '-' and does not lie inside the
		/// decimal separator. An empty or null string gives false, and so counts as valid.
		/// </summary>
		static bool InvalidBcdString(string Value) {
			int I = default, L = default, A = default, B = default;
			bool result = false;
			string S = DecimalSeparator;
			A = Pos(S, Value);
			// Without a separator, A = B = 0 leaves the exempt range empty.
			if (A == 0) {
				B = A;
			} else {
				B = A + (S?.Length ?? 0);
			}
			L = 1;
			I = Value?.Length ?? 0;
			if (I >= L) {
				I += 1;
				do {
					if (Value[L - 1] != '-') {
						if (Value[L - 1] < '0' || Value[L - 1] > '9') {
							if (L < A || L >= B) {
								result = true;
								break;
							}
						}
					}
					L += 1;
				} while (L != I);
			}
			return result;
		}
		
		/// <summary>
		/// Index is the 1-based position of the last character of a possible separator. For
		/// separators longer than one character, it steps back to the start of the separator and
		/// compares the whole text.
		/// </summary>
		static bool IsDecimalSeparator([In] string S, [In] string Dot, short Index) {
			bool result = default;
			if ((Dot?.Length ?? 0) == 1) {
				result = S[Index - 1] == Dot[0];
			} else {
				int DotLength = Dot?.Length ?? 0;
				Index = (short)(Index - (short)(DotLength - 1));
				result = Copy(S, Index, DotLength) == (Dot ?? "");
			}
			return result;
		}
		
		/// <summary>
		/// Checks the whole bytes covered by Precision, and for an odd precision also the high
		/// nibble of the next byte; digits past the precision are ignored. The sign is not checked,
		/// so a negative zero counts as zero. Precision 3 with bytes 0x00 0x05 is zero, because the
		/// 5 is digit 3.
		/// </summary>
		bool IsZero() {
			bool result = default;
			int i = default;
			result = true;
			i = 0;
			while (result && (i < Precision >> 1)) {
				if (FFraction[i] != 0) {
					result = false;
				}
				i += 1;
			}
			if (result && (Precision & 1) > 0) {
				if ((FFraction[i] >> 4) > 0) {
					result = false;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Removes leading '0' characters but always keeps one character. So "007" gives "7", "000"
		/// gives "0", and "0.5" gives ".5".
		/// </summary>
		static string LeftTrim([In] string Value) {
			string result = default;
			result = Value;
			while ((result != null) && (result.Length > 1) && (result[0] == '0')) {
				result = Copy(result, 2, result.Length - 1);
			}
			return result;
		}

		/// <summary>
		/// Shifts digits one nibble toward the less significant end and puts 0 at digit 0. Size is
		/// the number of digits handled, two per byte. Each output byte combines the previous input
		/// byte's low nibble with the current byte's high nibble. The code reads a byte before
		/// writing the same index, so In and Out may share one array, as they do in Normalize. For
		/// example, 0x12 0x34 becomes 0x01 0x23.
		/// </summary>
		static void MoveNibblesRight(ref TBcd BcdOut, [In] TBcd BcdIn, [In] byte Size) {
			byte N = default;
			int NOut = default, NIn = default, I = default;
			byte Nibble = default;
			NIn = 0;
			NOut = 0;
			I = 0;
			Nibble = 0;
			while (I < Size) {
				N = BcdIn.FFraction[NIn];
				BcdOut.FFraction[NOut] = (byte) ((Nibble & 15) << 4 | (byte) (N >> 4));
				Nibble = N;
				NOut += 1;
				NIn += 1;
				I += 2;
			}
		}
		
		/// <summary>
		/// One step of long division: subtracts D from V while the remainder is still at least D.
		/// It returns the count as a digit string and leaves the remainder in R. For example, V
		/// "25" and D "7" give "3" with R "4".
		/// </summary>
		static string NextDigit([In] string V, [In] string D, ref string R) {
			string result = default;
			result = "0";
			R = V;
			while (CompareDigits(R, D) >= 0) {
				result = Convert.ToString(StrToInt64(result) + 1);
				R = LeftTrim(SubtractStrings(R, D));
			}
			return result;
		}
		
		/// <summary>
		/// Brings both values to the same even precision and the same scale so their fractions can
		/// be compared or added byte by byte. Values over 32 digits are compacted first. The
		/// precision then grows two digits at a time, up to 64, until both integer parts fit with
		/// ExtraDigits to spare (the sum's carry).
		/// </summary>
		static void NormalizeBcdPair([In] TBcd BcdIn1, [In] TBcd BcdIn2, ref TBcd bcdOut1, ref TBcd bcdOut2, ushort ExtraDigits = 0) {
			ushort MaxIndex = default, MaxSignifSize = default, SignifIndex = default;
			TBcd Norm1 = default, Norm2 = default;
			Norm1.__Initialize__();
			Norm2.__Initialize__();
			Norm1 = PadToEvenPrecision(BcdIn1);
			Norm1.CloneFraction();
			Norm2 = PadToEvenPrecision(BcdIn2);
			Norm2.CloneFraction();
			if (Norm1.FPrecision > 32 || (Norm2.FPrecision > 32)) {
				SignifIndex = (ushort)global::System.Math.Max(NumberOfDigits(BcdIn1), NumberOfDigits(BcdIn2));
				if (SignifIndex < Norm1.FPrecision) {
					SignifIndex = Norm1.FPrecision;
				}
				if (SignifIndex < Norm2.FPrecision) {
					SignifIndex = Norm2.FPrecision;
				}
				Norm1 = CompactBcd(Norm1, SignifIndex);
				Norm1.CloneFraction();
				Norm2 = CompactBcd(Norm2, SignifIndex);
				Norm2.CloneFraction();
			}
			MaxSignifSize = (ushort)global::System.Math.Max(Norm1.FPrecision, Norm2.FPrecision);
			MaxIndex = (ushort)global::System.Math.Max(Norm1.Scale(), Norm2.Scale());
			// Grows the common precision in steps of 2 until both integer parts, plus ExtraDigits,
			// fit beside the largest scale. Take 12.5 (precision 4, scale 1) and 75 (precision 2,
			// scale 0) with ExtraDigits 1. The integer room 4-1 = 3 is less than 3+1, so the
			// precision grows to 6. Both values are then normalized to precision 6, scale 1.
			while ((MaxSignifSize < 64) && (MaxSignifSize - MaxIndex < Norm1.FPrecision - Norm1.Scale() + ExtraDigits || (MaxSignifSize - MaxIndex < Norm2.FPrecision - Norm2.Scale() + ExtraDigits))) {
				MaxSignifSize = (ushort)(MaxSignifSize + 2);
			}
			bcdOut1 = Norm1.Normalize(MaxSignifSize, MaxIndex);
			bcdOut1.CloneFraction();
			bcdOut2 = Norm2.Normalize(MaxSignifSize, MaxIndex);
			bcdOut2.CloneFraction();
		}
		
		/// <summary>
		/// Precision minus 2 for each leading zero byte. Precision 6 with bytes 00 01 25 gives 4;
		/// the zero high nibble of 0x01 is still counted.
		/// </summary>
		static int NumberOfDigits([In] TBcd ABcd) {
			int D = default;
			ushort Index = default;
			D = ABcd.FPrecision;
			Index = 0;
			while ((D > 1) && (ABcd.FFraction[Index] == 0)) {
				D -= 2;
				Index = (ushort)(Index + 1);
			}
			return D;
		}
		
		static void OverflowError([In] string AMessage) {
			throw new EBcdOverflowException(AMessage);
		}
		
		/// <summary>
		/// Counts the integer characters in InputString, that is, those before the separator or all
		/// of them. If there are fewer than ReqIntDigits, it puts "1" and enough zeros in front to
		/// reach that count, and raises Precision by one. It returns whether it padded.
		/// </summary>
		static bool PadInputString(ref string InputString, ref int Precision, [In] int ReqIntDigits) {
			int NumDigits = default;
			bool result = true;
			string DS = DecimalSeparator;
			NumDigits = Pos(DS, InputString);
			if (NumDigits == 0) {
				NumDigits = InputString?.Length ?? 0;
			} else {
				NumDigits -= 1;
			}
			NumDigits = ReqIntDigits - NumDigits;
			if (NumDigits > 0) {
				InputString = "1" + StringOfChar('0', NumDigits - 1) + InputString;
				Precision += 1;
			} else {
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Inverse of GetCurrencyDigit: the Unit.DValue entry for the position, multiplied by
		/// Value.
		/// </summary>
		static global::Elrevia.Delphi.System.Currency PutCurrencyDigit(byte Value, int Digit) {
			return Unit.DValue[Digit + 10] * (global::Elrevia.Delphi.System.Currency)(int)Value;
		}
		
		/// <summary>
		/// Digit is the index of the first (even) digit of the pair. Nibble1 goes to the high half
		/// and the low four bits of Nibble2 go to the low half of byte Digit/2.
		/// </summary>
		static void PutTwoBcdDigits([In] byte Nibble1, [In] byte Nibble2, ref TBcd Bcd, int Digit) {
			byte Nibble = default;
			Nibble = (byte)(Nibble1 << 4);
			Nibble = (byte)(Nibble | Nibble2 & 15u);
			Bcd.FFraction[Digit / 2] = Nibble;
		}
		
		/// <summary>
		/// Toggles the sign bit, clears bit 6 and keeps the scale, so 0x02 becomes 0x82 and 0x82
		/// becomes 0x02.
		/// </summary>
		static byte ReverseNegative(byte ASignSpecialPlaces) {
			byte result = default;
			if ((ASignSpecialPlaces & 128) != 0) {
				result = (byte)(ASignSpecialPlaces & 63u);
			} else {
				result = (byte)(ASignSpecialPlaces & 63u | 128u);
			}
			return result;
		}
		
		/// <summary>
		/// Counts integer digits after removing leading zeros: whole zero bytes, then a zero high
		/// nibble of the first nonzero byte.
		/// </summary>
		static ushort SignificantIntDigits([In] TBcd BcdIn, ushort Digits) {
			ushort result = default;
			int I = default, Count = default;
			byte Nibble = default;
			result = Digits;
			I = 0;
			while (result > 0) {
				Nibble = BcdIn.FFraction[I];
				if (Nibble != 0) {
					break;
				}
				Count = 2;
				do {
					if (result > 0) {
						result = (ushort)(result - 1);
					}
					Count -= 1;
				} while (Count != 0);
				if (result == 0) {
					break;
				}
				I += 1;
			}
			// For 00012.5 (bytes 00 01 25, 5 integer digits), the zero byte removes 2, leaving 3.
			// Byte 1 is nonzero, but its high nibble is 0, so the result is 2.
			if (result > 0 && (BcdIn.FFraction[I] >> 4) == 0) {
				result = (ushort)(result - 1);
			}
			return result;
		}

		/// <summary>
		/// Multiplies a digit string by a single digit B, from the right, carrying into the next
		/// digit. The largest accumulator value is 9×9+8 = 89, which fits a byte. For example, "47"
		/// × 6: 42 gives "2" carry 4, then 28 gives "8" carry 2, so the result is "282".
		/// </summary>
		static string StringMultiplyByByte([In] string Value, byte B) {
			string result = default;
			byte Accumulator = default, Carry = default;
			short I = default;
			Carry = 0;
			result = "";
			I = (short)(Value?.Length ?? 0);
			if (I >= 1) {
				do {
					Accumulator = (byte)((byte) (Value[I - 1] - '0') * B + Carry);
					Carry = (byte)(Accumulator / 10u);
					if (Carry > 0) {
						Accumulator = (byte) (Accumulator % 10u);
					}
					result = Convert.ToString((char) (48 + Accumulator)) + result;
					I -= 1;
				} while (I != 0);
			}
			if (Carry > 0) {
				result = Convert.ToString((char) (48 + Carry)) + result;
			}
			return result;
		}
		
		/// <summary>
		/// Subtracts one digit and the incoming borrow. A negative difference wraps in byte
		/// arithmetic to a value above 9, and adding 10 wraps it back to the correct digit. For
		/// example, '3' - '7' is -4, which wraps to 252; 10 + 252 wraps to 6, giving "6" with
		/// borrow 1.
		/// </summary>
		static string SubtractChars(char V, char M, ref byte R) {
			string result = default;
			byte XX = default;
			XX = (byte)((V - '0') - (M - '0' + R));
			if (XX > 9) {
				result = Convert.ToString((char) ((byte)(10 + XX) + '0'));
				R = 1;
			} else {
				result = Convert.ToString((char) (XX + '0'));
				R = 0;
			}
			return result;
		}
		
		/// <summary>
		/// Subtracts unsigned digit strings, taking the smaller operand (by CompareDigits) from the
		/// larger so the final borrow is zero. Leading zeros are kept, so "1000" - "7" gives
		/// "0993". NextDigit trims them.
		/// </summary>
		static string SubtractStrings([In] string Value, [In] string Minus) {
			string result = default;
			int Word1Size = default, Word2Size = default, Stop = default, N = default, Word1Index = default, Word2Index = default;
			string MaxS = default, MinS = default;
			string S = default;
			byte C = 0;
			if (CompareDigits(Value, Minus) >= 0) {
				MaxS = Value;
				MinS = Minus;
				result = "";
			} else {
				MinS = Value;
				MaxS = Minus;
				result = "-";
			}
			if (string.IsNullOrEmpty(MaxS) || string.IsNullOrEmpty(MinS)) {
				if (string.IsNullOrEmpty(MaxS)) {
					result = "-" + MinS;
				} else {
					result = MaxS;
				}
			}
			// A "0" operand short-circuits: subtracting "0" returns the other string unchanged,
			// and a "0" larger operand returns "0".
			if ((MaxS == "0") || (MinS == "0")) {
				if (MinS == "0") {
					result = MaxS;
				} else if (MaxS == "0") {
					result = "0";
				} else {
					result = MinS;
				}
			} else {
				Word1Size = MaxS?.Length ?? 0;
				Word2Size = MinS?.Length ?? 0;
				Stop = global::System.Math.Max(Word1Size, Word2Size);
				result = "";
				N = 0;
				Stop = Stop - 1;
				if (Stop >= N) {
					Stop += 1;
					do {
						Word1Index = Word1Size - N;
						Word2Index = Word2Size - N;
						char XX;
						if (N < Word1Size) {
							XX = MaxS[Word1Index - 1];
						} else {
							XX = '0';
						}
						char YY;
						if (N < Word2Size) {
							YY = MinS[Word2Index - 1];
						} else {
							YY = '0';
						}
						S = SubtractChars(XX, YY, ref C);
						result = S + result;
						N = N + 1;
					} while (N != Stop);
				}
				if (string.IsNullOrEmpty(result)) {
					result = "0";
				}
			}
			return result;
		}
		
		static void SubtractNormalizedFractions([In] TBcd BcdIn1, [In] TBcd BcdIn2, ref TBcd BcdOut) {
			AddSubtractNormalizedFractions(BcdIn1, BcdIn2, ref BcdOut, true);
		}
		
		/// <summary>
		/// Builds the decimal reciprocal of D as a string. Powers of ten are placed directly, and
		/// any other divisor goes through repeated NextDigit steps until the remainder is "0" or 64
		/// digits have been produced. For example, "8" gives digits 1, 2, 5 and then "0.125". "25"
		/// gives "04", trimmed to "4" and placed as "0.04".
		/// </summary>
		static string ValueOverOne(string D) {
			short DecPos = default, I = default;
			string result = default;
			string D1 = default, D2 = default;
			string DS = DecimalSeparator;
			DecPos = (short)Pos(DS, D);
			// A separator at position 1, as in ".05", takes the DecPos -1 branch. There each
			// leading zero removed adds a "0" to result and moves DecPos one place further, so
			// 1/.05 gives "2" shifted to "20".
			if (DecPos > 0) {
				result = "10";
				DecPos = (short)(DecPos - 2);
				if (DecPos == -1) {
					D = Copy(D, 2, (D?.Length ?? 0) - 1);
					while (D[0] == '0') {
						result += "0";
						D = Copy(D, 2, D.Length - 1);
						DecPos = (short)(DecPos - 1);
					}
				} else {
					D = StringReplace(D, DS, "", default(TReplaceFlags));
				}
			} else {
				DecPos = (short)((D?.Length ?? 0) - 1);
				result = "1";
			}
			// D is 1 or 1 followed by zeros. The reciprocal is "1" (or "10…") with only the
			// separator moved: "100" gives "0.01" and "1" gives "1".
			if ((D == "1") || (D == "1" + StringOfChar('0', (D?.Length ?? 0) - 1))) {
				result = AdjustDecimalPosition(result, (short)(DecPos - 1));
			} else {
				D1 = "1";
				D2 = D1;
				I = (short)(D1.Length - 1);
				D1 += StringOfChar('0', I);
				// The dividend starts at 10 when 1 is smaller than D in digit order, so the first
				// quotient digit is meaningful.
				if (CompareDigits(D1, D) < 0) {
					D1 += "0";
				}
				result = "";
				while ((D2 != "0") && (result.Length < 64 + I)) {
					result += NextDigit(D1, D, ref D2);
					D1 = D2 + "0";
				}
				result = AdjustDecimalPosition(result, DecPos);
			}
			return result;
		}
		
		/// <summary>
		/// Clears all 32 fraction bytes. Unless FractionOnly is set, it also sets the shape to
		/// precision 10, scale 2 and positive.
		/// </summary>
		static void ZeroBcd(ref TBcd Bcd, bool FractionOnly = false) {
			int i = default;
			if (!FractionOnly) {
				Bcd.FPrecision = 10;
				Bcd.FSignSpecialPlaces = 2;
			}
			i = 0;
			do {
				Bcd.FFraction[i] = 0;
				i += 1;
			} while (i != 32);
		}

		/// <summary>
		/// Increments the digit at 1-based position PrevChar. A '9' wraps to '0' and sets Carry;
		/// any other digit clears Carry. A non-digit character leaves both Num and Carry unchanged.
		/// </summary>
		static void IncrementDigit(ref string Num, short PrevChar, ref bool Carry) {
			char Digit = Num[PrevChar - 1];
			if (Digit >= '0' && Digit <= '9') {
				if (Digit == '9') {
					Num = Num.Substring(0, PrevChar - 1) + '0' + Num.Substring(PrevChar);
					Carry = true;
				} else {
					Num = Num.Substring(0, PrevChar - 1) + (char)(Digit + 1) + Num.Substring(PrevChar);
					Carry = false;
				}
			}
		}

		/// <summary>
		/// Makes the precision even by putting a leading zero digit in front, so precision 3 with
		/// digits 1,2,3 becomes 0x01 0x23. It then clears every byte beyond the precision, so that
		/// digits Normalize adds later are zeros.
		/// </summary>
		static TBcd PadToEvenPrecision(TBcd ABcd) {
			// The first clone detaches the parameter's array from the caller's, and the second
			// gives result its own array. This lets MoveNibblesRight read the unshifted digits
			// from ABcd while writing into result.
			ABcd.CloneFraction();
			TBcd result = default;
			int I = default;
			result.__Initialize__();
			result = ABcd;
			result.CloneFraction();
			if ((ABcd.FPrecision & 1) != 0) {
				result.FFraction[0] = 0;
				result.FPrecision = (byte)(ABcd.FPrecision + 1);
				MoveNibblesRight(ref result, ABcd, ABcd.FPrecision);
			}
			for (I = result.FPrecision >> 1; I <= 31; I += 1) {
				result.FFraction[I] = 0;
			}
			return result;
		}

		/// <summary>
		/// Parses AValue and then normalizes it to the requested precision and scale, copying the
		/// digits into this value's own new array.
		/// </summary>
		public TBcd([In] string AValue, ushort APrecision, ushort AScale) {
			FFraction = new byte[32];
			TBcd InBcd = default, OutBcd = default;
			InBcd.__Initialize__();
			OutBcd.__Initialize__();
			InBcd = Parse(AValue);
			InBcd.CloneFraction();
			OutBcd = InBcd.Normalize(APrecision, AScale);
			OutBcd.CloneFraction();
			FPrecision = OutBcd.FPrecision;
			FSignSpecialPlaces = OutBcd.FSignSpecialPlaces;
			Array.Copy(OutBcd.FFraction, FFraction, 32);
		}
		
		/// <summary>
		/// Converts a Currency by taking digits from its absolute value, most significant pair
		/// first, at the positions APrecision - (ADecimals + I). The sign bit is set afterwards for
		/// negative input. The checked casts throw OverflowException above 255. A zero value keeps
		/// all digits zero with the given precision and scale.
		/// </summary>
		public TBcd([In] global::Elrevia.Delphi.System.Currency AValue, int APrecision = 32, int ADecimals = 4) {
			FFraction = new byte[32];
			global::Elrevia.Delphi.System.Currency XX = default;
			byte D = default, D1 = default;
			int I = default;
			FPrecision = checked((byte)APrecision);
			FSignSpecialPlaces = checked((byte)ADecimals);
			I = 0;
			do {
				FFraction[I] = 0;
				I += 1;
			} while (I != 32);
			if (!(AValue == (global::Elrevia.Delphi.System.Currency)0)) {
				if (AValue < (global::Elrevia.Delphi.System.Currency)0) {
					XX = -AValue;
				} else {
					XX = AValue;
				}
				I = 0;
				// Precision reads FPrecision, which was already set from APrecision, so the loop
				// fills APrecision digits two at a time.
				while (I < Precision) {
					D = GetCurrencyDigit(ref XX, APrecision - (ADecimals + I));
					D1 = GetCurrencyDigit(ref XX, APrecision - (ADecimals + I + 1));
					PutTwoBcdDigits(D, D1, ref this, I);
					I += 2;
				}
				if (AValue < (global::Elrevia.Delphi.System.Currency)0) {
					FSignSpecialPlaces = (byte)(FSignSpecialPlaces & 63u | 128u);
				}
			}
		}

		/// <summary>
		/// The byte layout is byte 0 for precision, byte 1 for sign/scale, then 32 fraction bytes.
		/// Fewer than 34 bytes, or null, raises EConvertError; extra bytes are ignored. ToBytes
		/// writes the same layout.
		/// </summary>
		public static TBcd FromBytes([In] byte[] AValue) {
			TBcd result = default;
			result.__Initialize__();
			if ((AValue != null ? AValue.Length : 0) < 34) {
				throw new global::Elrevia.Delphi.System.EConvertError(SBufferNotBCD);
			}
			result.FPrecision = AValue[0];
			result.FSignSpecialPlaces = AValue[1];
			Array.Copy(AValue, 2, result.FFraction, 0, 32);
			return result;
		}
		
		public static byte[] ToBytes([In] TBcd Value) {
			int i = default;
			byte[] result = new byte[34];
			result[0] = Value.FPrecision;
			result[1] = Value.FSignSpecialPlaces;
			i = 0;
			do {
				result[i + 2] = Value.FFraction[i];
				i += 1;
			} while (i != 32);
			return result;
		}

		public static TBcd FromObject(object AObject) {
			TBcd result = default;
			result.__Initialize__();
			if (AObject == null) {
				result = Empty();
				result.CloneFraction();
			} else if (AObject is TBcd) {
				result = (TBcd) AObject;
				result.CloneFraction();
			} else if (AObject is DateTime) {
				result = ((DateTime) AObject).ToOADate();
				result.CloneFraction();
			} else {
				try {
					result = Parse(Convert.ToString(AObject));
					result.CloneFraction();
				} catch {
					result = Convert.ToDouble(AObject);
					result.CloneFraction();
				}
			}
			return result;
		}
		
		/// <summary>
		/// The sign is tested before zero, so a negative zero uses the negative section.
		/// </summary>
		public string Format([In] string Format) {
			string result = default;
			if (IsNegative()) {
				result = FormatOneBcd(GetFormat(Format, TFormatSection.sectionNegative), this);
			} else if (IsZero()) {
				result = FormatOneBcd(GetFormat(Format, TFormatSection.sectionZero), this);
			} else {
				result = FormatOneBcd(GetFormat(Format, TFormatSection.sectionPositive), this);
			}
			return result;
		}

		/// <summary>
		/// == compares values through Compare, so this is true for any non-negative zero, such as
		/// precision 10, scale 2 with all digits zero, and not only for Empty().
		/// </summary>
		public bool IsEmpty() {
			return this == Empty();
		}
		
		public static TBcd Empty() {
			TBcd result = default;
			result.__Initialize__();
			return result;
		}
		
		/// <summary>
		/// Reads only the sign bit, so a negative zero also counts as negative.
		/// </summary>
		public bool IsNegative() {
			return (FSignSpecialPlaces & 128) != 0;
		}
		
		/// <summary>
		/// Resizes to APrecision digits with AScale fractional digits. Shifting right adds leading
		/// zeros until the integer part fits. Adding ScaleOffset to the precision then appends
		/// trailing zeros, or, when the offset is negative, drops fractional digits without
		/// rounding. For example, 12.5 (precision 4, scale 1) to (6, 1) shifts twice to 00012.5.
		/// The same value to (4, 0) shifts once and then drops a digit, giving 12.
		/// </summary>
		public TBcd Normalize(ushort APrecision, ushort AScale) {
			TBcd result = default;
			bool IsNeg = default;
			short NativeScale = default, ScaleOffset = default;
			result.__Initialize__();
			if (FPrecision == APrecision && ((ushort) (FSignSpecialPlaces & 63) == AScale)) {
				result = this;
				result.CloneFraction();
			} else {
				IsNeg = (FSignSpecialPlaces & 128) != 0;
				NativeScale = (short)(FSignSpecialPlaces & 63);
				ScaleOffset = checked((short)(AScale - NativeScale));
				result.FPrecision = FPrecision;
				// The copy goes into the new array that __Initialize__ gave result, so the shifts
				// below do not touch this value's digits.
				Array.Copy(FFraction, result.FFraction, 32);
				result.FSignSpecialPlaces = checked((byte)AScale);
				// MoveNibblesRight works in place here, with result as both source and target,
				// over all 64 nibbles.
				while (result.FPrecision < APrecision - ScaleOffset) {
					MoveNibblesRight(ref result, result, 64);
					result.FPrecision = (byte) (result.FPrecision + 1u);
				}
				if (result.FPrecision < APrecision || ScaleOffset < 0) {
					result.FPrecision = (byte)(result.FPrecision + ScaleOffset);
				}
				if (IsNeg) {
					result.FSignSpecialPlaces = (byte) (result.FSignSpecialPlaces & 63u | 128u);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Rounds a decimal string to Position fractional digits, rounding half up on the
		/// magnitude, and then puts the sign back. Strings that already have Position or fewer
		/// fractional digits, or no separator, are returned unchanged. Value must not be empty.
		/// </summary>
		public static string RoundAt([In] string Value, short Position) {
			string Num = default;
			short PrevChar = default, ScaleOffset = default, DecSepPos = default, Index = default, LastIndex = default;
			char Ch = default;
			string Sign = default;
			bool Carry = default;
			string DS = DecimalSeparator;
			short DSLen = (short)(DS?.Length ?? 0);
			if (Value[0] == '-') {
				Num = Copy(Value, 2, int.MaxValue);
				Sign = "-";
			} else {
				Num = Value;
				Sign = "";
			}
			DecSepPos = (short)Pos(DS, Num);
			if (DecSepPos > 0) {
				ScaleOffset = (short)((Num?.Length ?? 0) - (DecSepPos + DSLen - 1));
			} else {
				ScaleOffset = 0;
			}
			if ((DecSepPos == 0) || (ScaleOffset <= Position)) {
				Num = Value;
			} else {
				// Num[DecSepPos + Position] (0-based) is the first digit to be dropped when the
				// separator is one character. "2.674" at 2 places finds '4' and is cut to "2.67".
				if (Num[DecSepPos + Position] < '5') {
					if (Position == 0) {
						Num = Sign + Copy(Num, DSLen, DecSepPos + Position - 1);
					} else {
						Num = Sign + Copy(Num, DSLen, DecSepPos + Position);
					}
				} else {
					// For "2.675" at 2 places, Index and LastIndex make the loop visit only the
					// '5'. That increments the '7' before it, and the string is cut to "2.68". Any
					// carry that remains moves further left in the while loop below, skipping the
					// separator.
					Carry = false;
					PrevChar = 1;
					Index = (short)(DecSepPos + ScaleOffset);
					LastIndex = (short)(DecSepPos + DSLen + Position);
					if (LastIndex <= Index) {
						LastIndex -= 1;
						do {
							Ch = Num[Index - 1];
							PrevChar = (short)(Index - 1);
							if (IsDecimalSeparator(Num, DS, PrevChar)) {
								PrevChar = (short)(PrevChar - DSLen);
								Position = (short)(Position - DSLen);
							}
							if (Ch >= '5' || Carry) {
								IncrementDigit(ref Num, PrevChar, ref Carry);
							}
							Index -= 1;
						} while (Index != LastIndex);
					}
					while (Carry) {
						if (PrevChar >= DecSepPos) {
							Position = (short)(Position - 1);
						}
						PrevChar = (short)(PrevChar - 1);
						if (PrevChar == 0) {
							break;
						}
						if (!IsDecimalSeparator(Num, DS, PrevChar)) {
							IncrementDigit(ref Num, PrevChar, ref Carry);
						}
					}
					if (Carry) {
						// A carry past the first digit puts a new leading "1" in front.
						Num = Sign + "1" + Copy(Num, 1, DecSepPos + Position);
					} else {
						Num = Sign + Copy(Num, 1, DecSepPos + Position);
					}
				}
			}
			return Num;
		}
		
		/// <summary>
		/// Low six bits of the sign/scale byte.
		/// </summary>
		public ushort Scale() {
			return (ushort)(FSignSpecialPlaces & 63);
		}
		
		/// <summary>
		/// Number of integer digits. The checked cast throws when the scale exceeds the precision.
		/// </summary>
		public ushort SignificantDigits() {
			return checked((ushort)(FPrecision - Scale()));
		}
		
		/// <summary>
		/// Removes the signs from both operands and counts them; an odd count makes the quotient
		/// negative. A divisor that is "0" or empty throws EBcdDivByZero here, and other zero forms
		/// such as "0.00" are caught inside InternalDivide.
		/// </summary>
		public static TBcd StringDivide([In] string Left, [In] string Right) {
			TBcd result = default;
			int LeftNeg = default;
			byte NewSize = default;
			string StrLeft = default, StrRight = default;
			result.__Initialize__();
			if ((Right == "0") || string.IsNullOrEmpty(Right)) {
				BcdDivZeroError();
			}
			LeftNeg = 0;
			// result has just been initialized with a zero sign/scale byte, so NewSize is 10 and
			// quotients are rounded to ten fractional digits. For example, 1/3 gives 0.3333333333.
			NewSize = (byte)((result.FSignSpecialPlaces & 63) + 10);
			if (Left[0] == '-') {
				LeftNeg += 1;
				StrLeft = Copy(Left, 2, Left.Length - 1);
			} else {
				StrLeft = Left;
			}
			if (Right[0] == '-') {
				LeftNeg += 1;
				StrRight = Copy(Right, 2, Right.Length - 1);
			} else {
				StrRight = Right;
			}
			result = Parse(RoundAt(InternalDivide(StrLeft, StrRight), NewSize));
			result.CloneFraction();
			if (LeftNeg % 2 != 0) {
				result.FSignSpecialPlaces = (byte) (result.FSignSpecialPlaces & 63u | 128u);
			}
			return result;
		}
		
		/// <summary>
		/// Handles signs the same way as StringDivide; the product string of the unsigned operands
		/// is parsed back.
		/// </summary>
		public static TBcd StringMultiply([In] string Left, [In] string Right) {
			TBcd result = default;
			int LeftNeg = default;
			string StrLeft = default, StrRight = default;
			result.__Initialize__();
			LeftNeg = 0;
			if (Left[0] == '-') {
				LeftNeg += 1;
				StrLeft = Copy(Left, 2, Left.Length - 1);
			} else {
				StrLeft = Left;
			}
			if (Right[0] == '-') {
				LeftNeg += 1;
				StrRight = Copy(Right, 2, Right.Length - 1);
			} else {
				StrRight = Right;
			}
			result = Parse(InternalMultiply(StrLeft, StrRight));
			result.CloneFraction();
			if (LeftNeg % 2 != 0) {
				result.FSignSpecialPlaces = (byte) (result.FSignSpecialPlaces & 63u | 128u);
			}
			return result;
		}
		
		/// <summary>
		/// With Truncate set and a fraction present, the fraction is removed by normalizing to
		/// scale 0, which cuts toward zero, so 12.5 gives 12. Otherwise the full decimal string,
		/// fraction included, goes to StrToInt64.
		/// </summary>
		public static long ToInt64([In] TBcd AValue, bool Truncate = false) {
			TBcd XX = default;
			XX.__Initialize__();
			if (Truncate && AValue.Scale() > 0) {
				XX = AValue.Normalize(AValue.FPrecision, 0);
				XX.CloneFraction();
			} else {
				XX = AValue;
				XX.CloneFraction();
			}
			return StrToInt64(XX.ToString());
		}
		
		/// <summary>
		/// Raw access to the packed fraction bytes, two digits per byte.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Fraction")]
		[Browsable(false)]
		public byte this[int Index] {
			get {
				return FFraction[Index];
			}
		}
		
		[Browsable(false)]
		public byte Precision { get {
			return FPrecision;
		} }
		
		[Browsable(false)]
		public byte SignSpecialPlaces { get {
			return FSignSpecialPlaces;
		} }
		
		/// <summary>
		/// The format provider is not used. Parsing always uses the shared DecimalSeparator.
		/// </summary>
		public static TBcd Parse([In] string AText) {
			TBcd result = default;
			result.__Initialize__();
			result = Parse(AText, null);
			result.CloneFraction();
			return result;
		}
		
		/// <summary>
		/// Invalid text raises EBcdException with the text inserted into SInvalidBcdValue.
		/// </summary>
		public static TBcd Parse([In] string AText, [In] IFormatProvider AProvider) {
			TBcd result = default;
			result.__Initialize__();
			if (!TryParse(AText, ref result)) {
				BcdErrorFmt(SInvalidBcdValue, AText);
			}
			return result;
		}
		
		/// <summary>
		/// Packs a decimal string into Bcd two digits per byte. DecPos ends up as the number of
		/// integer digits in the packed string, and the scale becomes N - DecPos. For example,
		/// "12.5" gives digits 0,1,2,5, precision 4, scale 1. "0.5" gives digits 0,5 with scale 1.
		/// </summary>
		public static bool TryParse([In] string AValue, ref TBcd Bcd) {
			bool result = default;
			ushort I = default, N = default;
			short DecPos = default;
			byte O = default, P = default;
			bool IsNegative = default;
			string S = default;
			string DS = DecimalSeparator;
			// Bcd is cleared first, so after a false return, or for "0" or empty input, it holds
			// zero with precision 10 and scale 2.
			ZeroBcd(ref Bcd, false);
			if (InvalidBcdString(AValue)) {
				result = false;
			} else if ((AValue == "0") || string.IsNullOrEmpty(AValue)) {
				result = true;
			} else {
				result = true;
				IsNegative = false;
				// 1-based separator position in the raw text, or -1 when there is none. The skip
				// loop below moves it left by one for each leading character skipped.
				DecPos = (short)Pos(DS, AValue);
				if (DecPos == 0) {
					DecPos = -1;
				}
				N = (ushort)AValue.Length;
				I = 1;
				// Skips a leading run of the listed control characters, spaces, signs and zeros. A
				// '-' anywhere in that run marks the value negative.
				while ((I <= N) && ((AValue[I - 1] == '\u0006') || (AValue[I - 1] == '\n') || (AValue[I - 1] >= '\r' && AValue[I - 1] < '\u000f') || (AValue[I - 1] == ' ') || (AValue[I - 1] == '+') || (AValue[I - 1] == '-') || (AValue[I - 1] == '0'))) {
					if (AValue[I - 1] == '-') {
						IsNegative = true;
					}
					I += 1;
					if (DecPos > 0) {
						DecPos -= 1;
					}
				}
				// S is what follows the skipped run. Trailing control characters and spaces are
				// then cut from its end.
				N = (ushort)(N + 1 - I);
				S = Copy(AValue, I, N);
				if ((N != 0) && (AValue != "0") && (AValue != "")) {
					I = N;
					while ((S[I - 1] == '\u0006') || (S[I - 1] == '\n') || (S[I - 1] >= '\r' && S[I - 1] < '\u000f') || (S[I - 1] == ' ')) {
						I -= 1;
					}
					if (I != N) {
						S = S.Substring(0, I);
						N = I;
					}
					// Text longer than 64 characters keeps its first 64 when the separator
					// position is within range. Otherwise it raises an overflow EBcdException.
					if (N > 64) {
						if (DecPos >= 0 && DecPos <= 64) {
							N = 64;
						} else {
							BcdError(SBcdOverflow);
						}
					}
					if (N > 0) {
						// The separator is removed, so S holds only digits, and DecPos is now the
						// integer digit count.
						if (DecPos > 0) {
							S = StringReplace(S, DS, "", default(TReplaceFlags));
							N = (ushort) (N - 1u);
							DecPos = (short)(DecPos - 1);
						}
						// An odd digit count gets a leading zero so the digits pack into whole
						// bytes. This adds one integer digit.
						if (S.Length % 2 == 1) {
							S = "0" + S;
							N += 1;
							if (DecPos >= 0) {
								DecPos += 1;
							}
						}
						// Each step reads S[I - 1] and S[I] as one byte, so N must be even here.
						I = 1;
						while (I <= N) {
							O = (byte)(S[I - 1] - '0');
							P = checked((byte)(S[I] - '0'));
							P = (byte)(P & 15);
							PutTwoBcdDigits(O, P, ref Bcd, I - 1);
							I += 2;
						}
						Bcd.FPrecision = checked((byte)N);
						if (DecPos >= 0) {
							Bcd.FSignSpecialPlaces = checked((byte)(N - DecPos));
						} else {
							Bcd.FSignSpecialPlaces = 0;
						}
					} else {
						Bcd.FPrecision = 10;
						Bcd.FSignSpecialPlaces = 2;
					}
					if (IsNegative) {
						Bcd.FSignSpecialPlaces = (byte) (Bcd.FSignSpecialPlaces & 63u | 128u);
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Delegates to ToString(IFormatProvider), which does not use the provider.
		/// </summary>
		public override string ToString() {
			return ToString((IFormatProvider)null);
		}
		
		/// <summary>
		/// The plain string is computed first. ffGeneral, and any format not listed, returns it
		/// unchanged.
		/// </summary>
		public string ToString(Elrevia.Vcl.SysUtils.TFloatFormat Format, [In] int APrecision, [In] int ADigits) {
			string result = default;
			result = BcdGeneralFormat(this, APrecision, ADigits);
			switch (Format) {
			case TFloatFormat.ffExponent: result = BcdScientificFormat(this, APrecision, ADigits); break;
			case TFloatFormat.ffCurrency: result = BcdCurrencyFormat(this, result, APrecision, ADigits); break;
			case TFloatFormat.ffFixed:
			case TFloatFormat.ffNumber: result = BcdFixedOrNumberFormat(result, Format, APrecision, ADigits); break;
			}
			return result;
		}
		
		/// <summary>
		/// Differing signs decide the result directly, so a negative zero compares below a positive
		/// zero. With equal signs, the number of significant integer digits is compared first, and
		/// only when those counts match are the fractions normalized and compared. For negative
		/// values the result is reversed. For example, 100 against 99.99 gives 3 digits against 2,
		/// so the result is 1.
		/// </summary>
		public static int Compare([In] TBcd Left, [In] TBcd Right) {
			int result = default;
			sbyte Digits1 = default, Digits2 = default;
			bool IsNeg = default;
			TBcd Norm1 = default, Norm2 = default;
			Norm1.__Initialize__();
			Norm2.__Initialize__();
			if ((Left.FSignSpecialPlaces & 128) != (Right.FSignSpecialPlaces & 128)) {
				if ((Left.FSignSpecialPlaces & 128) != 0) {
					result = -1;
				} else {
					result = 1;
				}
			} else {
				IsNeg = (Left.FSignSpecialPlaces & 128) != 0;
				Digits1 = (sbyte)SignificantIntDigits(Left, (ushort)(Left.FPrecision - (Left.FSignSpecialPlaces & 63)));
				Digits2 = (sbyte)SignificantIntDigits(Right, (ushort)(Right.FPrecision - (Right.FSignSpecialPlaces & 63)));
				if (Digits1 != Digits2) {
					if (Digits1 > Digits2) {
						result = 1;
					} else {
						result = -1;
					}
				} else {
					// ExtraDigits 0 is enough here, because nothing is added and no carry needs
					// room.
					NormalizeBcdPair(Left, Right, ref Norm1, ref Norm2, 0);
					result = CompareNormalizedFractions(Norm1, Norm2, Norm1.FPrecision, Norm2.FPrecision);
				}
				if (IsNeg) {
					result = 0 - result;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Value equality, so 1.50 (precision 3, scale 2) equals 1.5.
		/// </summary>
		public static bool Equals([In] TBcd Left, [In] TBcd Right) {
			return Left == Right;
		}
		
		public override bool Equals(object AValue) {
			return AValue is TBcd && (this == ((TBcd) AValue)) ? true : false;
		}

		/// <summary>
		/// Aligns both operands with one spare integer digit for the carry. Equal signs add the
		/// magnitudes. Differing signs subtract the smaller magnitude from the larger, and the
		/// result takes the sign of the larger one. For example, 12.5 + 7.5 gives 020.0 at
		/// precision 6, scale 1. Equal magnitudes with opposite signs give zero carrying Left's
		/// sign.
		/// </summary>
		public static TBcd operator + ([In] TBcd Left, [In] TBcd Right) {
			TBcd result = default;
			TBcd NormLeft = default, NormRight = default;
			ushort SignifSize = default;
			ushort MaxIndex = default;
			bool IsNegLeft = default, IsNegRight = default;
			NormLeft.__Initialize__();
			NormRight.__Initialize__();
			result.__Initialize__();
			NormalizeBcdPair(Left, Right, ref NormLeft, ref NormRight, 1);
			SignifSize = NormLeft.FPrecision;
			// MaxIndex is NormLeft's whole sign/scale byte, so the result starts with Left's sign
			// and the common scale.
			MaxIndex = NormLeft.FSignSpecialPlaces;
			IsNegLeft = (Left.FSignSpecialPlaces & 128) != 0;
			IsNegRight = (Right.FSignSpecialPlaces & 128) != 0;
			result.FPrecision = (byte)SignifSize;
			if ((IsNegLeft == IsNegRight) || ((uint) (NormLeft.FSignSpecialPlaces & 63) >= (uint) (NormRight.FSignSpecialPlaces & 63))) {
				result.FSignSpecialPlaces = (byte)MaxIndex;
			} else {
				result.FSignSpecialPlaces = ReverseNegative((byte)MaxIndex);
			}
			ZeroBcd(ref result, true);
			if (IsNegLeft == IsNegRight) {
				AddNormalizedFractions(NormLeft, NormRight, ref result);
			} else {
				// The count runs over the whole aligned number, leading zeros removed, so a larger
				// count means a larger magnitude. Equal counts fall through to a digit comparison.
				int LeftDigits = SignificantIntDigits(NormLeft, SignifSize);
				int RightDigits = SignificantIntDigits(NormRight, SignifSize);
				if (LeftDigits > RightDigits) {
					SubtractNormalizedFractions(NormLeft, NormRight, ref result);
				} else if (RightDigits > LeftDigits) {
					SubtractNormalizedFractions(NormRight, NormLeft, ref result);
					result.FSignSpecialPlaces = ReverseNegative(result.FSignSpecialPlaces);
				} else if (CompareNormalizedFractions(NormLeft, NormRight, (short)SignifSize, (short)SignifSize) >= 0) {
					SubtractNormalizedFractions(NormLeft, NormRight, ref result);
				} else {
					SubtractNormalizedFractions(NormRight, NormLeft, ref result);
					result.FSignSpecialPlaces = ReverseNegative(result.FSignSpecialPlaces);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Adds Right with its sign bit flipped. Only the copy's sign byte changes, and the clone
		/// keeps its array separate from Right.
		/// </summary>
		public static TBcd operator - ([In] TBcd Left, [In] TBcd Right) {
			TBcd result = default;
			TBcd Neg = default;
			result.__Initialize__();
			Neg.__Initialize__();
			Neg = Right;
			Neg.CloneFraction();
			Neg.FSignSpecialPlaces = ReverseNegative(Neg.FSignSpecialPlaces);
			result = Left + Neg;
			result.CloneFraction();
			return result;
		}
		
		/// <summary>
		/// Multiplies through decimal strings: the values are formatted, multiplied digit by digit,
		/// and parsed back.
		/// </summary>
		public static TBcd operator * ([In] TBcd Left, [In] TBcd Right) {
			TBcd result = default;
			result.__Initialize__();
			result = StringMultiply(Left.ToString(), Right.ToString());
			result.CloneFraction();
			return result;
		}
		
		public static TBcd operator * ([In] TBcd Left, double Right) {
			TBcd result = default;
			result.__Initialize__();
			result = StringMultiply(Left.ToString(), FloatToStr(Right));
			result.CloneFraction();
			return result;
		}
		
		public static TBcd operator * ([In] TBcd Left, string Right) {
			TBcd result = default;
			result.__Initialize__();
			result = StringMultiply(Left.ToString(), Right);
			result.CloneFraction();
			return result;
		}
		
		public static TBcd operator / ([In] TBcd Left, [In] TBcd Right) {
			TBcd result = default;
			result.__Initialize__();
			result = StringDivide(Left.ToString(), Right.ToString());
			result.CloneFraction();
			return result;
		}
		
		public static TBcd operator / ([In] TBcd Left, double Right) {
			TBcd result = default;
			result.__Initialize__();
			result = StringDivide(Left.ToString(), FloatToStr(Right));
			result.CloneFraction();
			return result;
		}
		
		public static TBcd operator / ([In] TBcd Left, string Right) {
			TBcd result = default;
			result.__Initialize__();
			result = StringDivide(Left.ToString(), Right);
			result.CloneFraction();
			return result;
		}
		
		/// <summary>
		/// The quotient, already rounded to ten fractional digits by StringDivide, goes to ToInt64
		/// without truncation. The checked cast throws OverflowException outside the int range.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public static int op_IntDivide([In] TBcd Left, [In] TBcd Right) {
			long Temp = ToInt64(Left / Right, false);
			return checked((int)Temp);
		}
		
		/// <summary>
		/// Flips only the sign bit, so negating zero produces a negative zero.
		/// </summary>
		public static TBcd operator - ([In] TBcd Value) {
			TBcd result = default;
			result.__Initialize__();
			result = Value;
			result.CloneFraction();
			result.FSignSpecialPlaces = ReverseNegative(result.FSignSpecialPlaces);
			return result;
		}
		
		/// <summary>
		/// Every comparison operator runs Compare, which may normalize both operands.
		/// </summary>
		public static bool operator == ([In] TBcd Left, [In] TBcd Right) => Compare(Left, Right) == 0;

		public static bool operator != ([In] TBcd Left, [In] TBcd Right) => Compare(Left, Right) != 0;

		public static bool operator < ([In] TBcd Left, [In] TBcd Right) => Compare(Left, Right) < 0;

		public static bool operator <= ([In] TBcd Left, [In] TBcd Right) => Compare(Left, Right) <= 0;

		public static bool operator > ([In] TBcd Left, [In] TBcd Right) => Compare(Left, Right) > 0;

		public static bool operator >= ([In] TBcd Left, [In] TBcd Right) => Compare(Left, Right) >= 0;
		
		/// <summary>
		/// Uses 32 digits with 4 decimal places.
		/// </summary>
		public static implicit operator TBcd([In] global::Elrevia.Delphi.System.Currency AValue) {
			TBcd result = default;
			result.__Initialize__();
			result = new TBcd(AValue, 32, 4);
			result.CloneFraction();
			return result;
		}
		
		/// <summary>
		/// Goes through the double's ToString text and Parse.
		/// </summary>
		public static implicit operator TBcd([In] double AValue) {
			TBcd result = default;
			result.__Initialize__();
			result = Parse(AValue.ToString());
			result.CloneFraction();
			return result;
		}

		public static implicit operator TBcd([In] int AValue) {
			TBcd result = default;
			result.__Initialize__();
			result = Parse(AValue.ToString());
			result.CloneFraction();
			return result;
		}

		public static implicit operator TBcd([In] long AValue) {
			TBcd result = default;
			result.__Initialize__();
			result = Parse(AValue.ToString());
			result.CloneFraction();
			return result;
		}
		
		public static implicit operator TBcd([In] ushort AValue) {
			TBcd result = default;
			result.__Initialize__();
			result = Parse(AValue.ToString());
			result.CloneFraction();
			return result;
		}
		
		public static implicit operator TBcd([In] uint AValue) {
			TBcd result = default;
			result.__Initialize__();
			result = Parse(AValue.ToString());
			result.CloneFraction();
			return result;
		}
		
		public static implicit operator TBcd([In] ulong AValue) {
			TBcd result = default;
			result.__Initialize__();
			result = Parse(AValue.ToString());
			result.CloneFraction();
			return result;
		}
		
		/// <summary>
		/// Unboxes a TBcd directly; any other value is parsed from its string form. Text that fails
		/// to parse throws InvalidCastException rather than EBcdException.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public static TBcd op_Implicit([In] [global::Elrevia.Vcl.Variants.Variant] object AValue) {
			TBcd result = default;
			result.__Initialize__();
			if (AValue is TBcd) {
				result = (TBcd) AValue;
				result.CloneFraction();
			} else if (!TryParse(Convert.ToString(AValue), ref result)) {
				throw new InvalidCastException();
			}
			return result;
		}

		/// <summary>
		/// Converts through the decimal string and StrToFloat.
		/// </summary>
		public static implicit operator double([In] TBcd AValue) => StrToFloat(AValue.ToString());

		/// <summary>
		/// Adds up the DValue contribution of each nonzero digit at its position. With more than
		/// four fractional digits, the fifth one decides whether to add 0.0001. A digit above 5
		/// rounds up. Exactly 5 rounds up only if a later digit is nonzero, so an exact half is not
		/// rounded up. For 1.23456, digit index 4 + 1 = 5 is the '6', so the value rounds up.
		/// </summary>
		public static implicit operator global::Elrevia.Delphi.System.Currency([In] TBcd AValue) {
			global::Elrevia.Delphi.System.Currency result = default;
			byte Digit = default;
			int I = default;
			bool NegRes = default;
			int Decs = default;
			result = (global::Elrevia.Delphi.System.Currency)0;
			NegRes = (AValue.FSignSpecialPlaces & 128) != 0;
			Decs = AValue.FSignSpecialPlaces & 63;
			for (I = 0; I <= AValue.FPrecision - 1; I += 1) {
				Digit = GetBcdDigit(AValue, I);
				if (Digit != 0) {
					result += PutCurrencyDigit(Digit, AValue.FPrecision - (Decs + I));
				}
			}
			if (Decs > 4) {
				Digit = GetBcdDigit(AValue, 4 + (AValue.FPrecision - Decs));
				if (Digit >= 5) {
					if (Digit > 5) {
						result += (global::Elrevia.Delphi.System.Currency)0.0001;
					} else {
						for (I = 5 + (AValue.FPrecision - Decs); I <= AValue.FPrecision - 1; I += 1) {
							if (GetBcdDigit(AValue, I) != 0) {
								result += (global::Elrevia.Delphi.System.Currency)0.0001;
								break;
							}
						}
					}
				}
			}
			if (NegRes) {
				result = -result;
			}
			return result;
		}
		
		/// <summary>
		/// A non-TBcd argument is converted with FromObject, so null compares as Empty(), which
		/// equals any non-negative zero.
		/// </summary>
		public int CompareTo(object Right) {
			TBcd Neg = default;
			Neg.__Initialize__();
			if (Right is TBcd) {
				Neg = (TBcd) Right;
				Neg.CloneFraction();
			} else {
				Neg = FromObject(Right);
				Neg.CloneFraction();
			}
			return Compare(this, Neg);
		}
		
		public TypeCode GetTypeCode() {
			return TypeCode.Object;
		}

		/// <summary>
		/// True for any nonzero value. IsZero ignores the sign, so a negative zero gives false.
		/// </summary>
		public bool ToBoolean(IFormatProvider AProvider) {
			return !IsZero();
		}

		/// <summary>
		/// All integer conversions go through ToInt64(IFormatProvider), which truncates the
		/// fraction. The checked casts then throw OverflowException outside the target range.
		/// </summary>
		public byte ToByte(IFormatProvider AProvider) {
			long Long = this.ToInt64(AProvider);
			return checked((byte)Long);
		}

		/// <summary>
		/// The first character of the decimal string, which is '-' for negative values.
		/// </summary>
		public char ToChar(IFormatProvider AProvider) {
			return ToString(AProvider)[0];
		}

		/// <summary>
		/// Interprets the value as an OLE Automation date.
		/// </summary>
		public DateTime ToDateTime(IFormatProvider AProvider) {
			return DateTime.FromOADate((double)this);
		}

		/// <summary>
		/// Parses the decimal string with decimal.Parse.
		/// </summary>
		public decimal ToDecimal(IFormatProvider AProvider) {
			return decimal.Parse(ToString(AProvider));
		}

		public double ToDouble(IFormatProvider AProvider) {
			return (double) this;
		}
		
		public short ToInt16(IFormatProvider AProvider) {
			long Long = this.ToInt64(AProvider);
			return checked((short)Long);
		}

		public int ToInt32(IFormatProvider AProvider) {
			long Long = this.ToInt64(AProvider);
			return checked((int)Long);
		}

		public long ToInt64(IFormatProvider AProvider) {
			return ToInt64(this, true);
		}

		public sbyte ToSByte(IFormatProvider AProvider) {
			long Long = this.ToInt64(AProvider);
			return checked((sbyte)Long);
		}
		
		/// <summary>
		/// A value that becomes infinite or NaN when narrowed to float throws OverflowException
		/// instead of being returned.
		/// </summary>
		public float ToSingle(IFormatProvider AProvider) {
			float D = (float)(double)this;
			if (float.IsInfinity(D) || float.IsNaN(D)) {
				throw new OverflowException();
			}
			return D;
		}

		/// <summary>
		/// Walks the digits and inserts the separator at digit index ScalePos, writing "0" +
		/// separator when no integer digit has been emitted. Integer digits are skipped while they
		/// are leading zeros. Trailing fractional zeros and a bare separator at the end are
		/// removed. For example, 1,2,5,0 with scale 2 gives "12.50", then "12.5". A negative zero
		/// at precision 10, scale 2 prints as "-0".
		/// </summary>
		public string ToString(IFormatProvider AProvider) {
			string result = default;
			int I = default;
			char C = default;
			short ScalePos = default;
			bool IsNeg = default;
			string DS = DecimalSeparator;
			// IsEmpty is true for every non-negative zero, so all of those print as "0" without
			// reaching the precision check below.
			if (IsEmpty()) {
				result = "0";
			} else if (FPrecision == 0 || (FPrecision > 64)) {
				OverflowError(SBcdOverflow);
			} else {
				IsNeg = (FSignSpecialPlaces & 128) != 0;
				ScalePos = (short)(FPrecision - (FSignSpecialPlaces & 63));
				result = "";
				I = 0;
				while (I <= FPrecision - 1) {
					if (I == ScalePos) {
						if (string.IsNullOrEmpty(result)) {
							result = "0" + DS;
						} else {
							result += DS;
						}
					}
					C = (char) (GetBcdDigit(this, I) + '0');
					// A digit is written once output has started, or once the digit is nonzero, or
					// once it is in the fraction.
					if (!string.IsNullOrEmpty(result) || (C != '0') || (I >= ScalePos)) {
						result += Convert.ToString(C);
					}
					I += 1;
				}
				if (ScalePos < FPrecision) {
					while (result[result.Length - 1] == '0') {
						result = Copy(result, 1, result.Length - 1);
					}
					if (IsDecimalSeparator(result, DS, (short)result.Length)) {
						result = Copy(result, 1, result.Length - (DS?.Length ?? 0));
					}
				}
				if (string.IsNullOrEmpty(result)) {
					result = "0";
				} else if (IsNeg) {
					result = "-" + result;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Dispatches on the type code of AType to the matching conversion. TypeCode.Empty gives
		/// null, and TypeCode.Object returns the boxed TBcd if AType can hold it, for example
		/// object or IComparable. Other codes, DBNull among them, throw InvalidCastException.
		/// </summary>
		public object ToType(Type AType, IFormatProvider AProvider) {
			object result = this;
			switch (Type.GetTypeCode(AType)) {
			case TypeCode.Boolean: result = ToBoolean(AProvider); break;
			case TypeCode.Byte: result = ToByte(AProvider); break;
			case TypeCode.Char: result = ToChar(AProvider); break;
			case TypeCode.DateTime: result = ToDateTime(AProvider); break;
			case TypeCode.Decimal: result = ToDecimal(AProvider); break;
			case TypeCode.Double: result = ToDouble(AProvider); break;
			case TypeCode.Empty: result = null; break;
			case TypeCode.Int16: result = ToInt16(AProvider); break;
			case TypeCode.Int32: result = ToInt32(AProvider); break;
			case TypeCode.Int64: result = this.ToInt64(AProvider); break;
			case TypeCode.SByte: result = ToSByte(AProvider); break;
			case TypeCode.Single: result = ToSingle(AProvider); break;
			case TypeCode.String: result = ToString(AProvider); break;
			case TypeCode.UInt16: result = ToUInt16(AProvider); break;
			case TypeCode.UInt32: result = ToUInt32(AProvider); break;
			case TypeCode.UInt64: result = ToUInt64(AProvider); break;
			case TypeCode.Object:
				if (!AType.IsInstanceOfType(this)) {
					throw new InvalidCastException();
				}
				break;
			default: throw new InvalidCastException();
			}
			return result;
		}
		
		/// <summary>
		/// Goes through the Int32 conversion, which is already range-checked, and then checks the
		/// range again for ushort.
		/// </summary>
		public ushort ToUInt16(IFormatProvider AProvider) {
			int Int = ToInt32(AProvider);
			return checked((ushort)Int);
		}
		
		public uint ToUInt32(IFormatProvider AProvider) {
			long Long = this.ToInt64(AProvider);
			return checked((uint)Long);
		}
		
		/// <summary>
		/// Works separately from ToInt64, removing the fraction and parsing with StrToUInt64, so
		/// values above the long range still convert.
		/// </summary>
		public ulong ToUInt64(IFormatProvider AProvider) {
			TBcd Neg = default;
			Neg.__Initialize__();
			if (Scale() > 0) {
				Neg = Normalize(FPrecision, 0);
				Neg.CloneFraction();
			} else {
				Neg = this;
				Neg.CloneFraction();
			}
			return StrToUInt64(Neg.ToString(AProvider));
		}
		
		/// <summary>
		/// Gives the value a new zeroed 32-byte array. default(TBcd) has a null FFraction, so this
		/// must run before digits are written. Precision and sign are not reset.
		/// </summary>
		public void __Initialize__() {
			FFraction = new byte[32];
		}

		/// <summary>
		/// Replaces the array with a copy, so this value no longer shares digits with the struct it
		/// was copied from. The call throws NullReferenceException when FFraction is null.
		/// </summary>
		public void CloneFraction() {
			FFraction = FFraction.Clone() as byte[];
		}
	}
}
