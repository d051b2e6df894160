using System;
using System.Globalization;
using System.Text;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.SysUtils
{
    public partial class Unit
    {
        //-- Format --------------------------------------------------------------------------------

        /// <summary>
        /// Formats Args by the specifiers in Fmt, each "%" [index ":"] ["-"] [width] ["." prec]
        /// type, where width and prec may be "*" (taken from the next argument) and type is one of
        /// d u e f g n m p s x; "%%" is a percent sign. For d, u and x the precision is the least
        /// number of digits, for e/g the significant digits, for f/n/m the decimals and for s the
        /// most characters. An unknown type, a missing argument or one of the wrong kind raises
        /// EConvertError carrying the format.
        /// </summary>
        public static string Format(string Fmt, params object[] Args)
        {
            if (Fmt == null) return "";
            if (Args == null) Args = new object[0];
            StringBuilder Result = new StringBuilder();
            int ArgIndex = 0;
            int I = 0;
            while (I < Fmt.Length)
            {
                char C = Fmt[I];
                if (C != '%') { Result.Append(C); I++; continue; }
                I++;
                if (I >= Fmt.Length) throw FormatError(Fmt);
                if (Fmt[I] == '%') { Result.Append('%'); I++; continue; }
                int Index = ReadNumber(Fmt, ref I, Args, ref ArgIndex);
                if (Index >= 0 && I < Fmt.Length && Fmt[I] == ':') { ArgIndex = Index; I++; Index = -1; }
                bool Left = false;
                if (I < Fmt.Length && Fmt[I] == '-') { Left = true; I++; }
                int Width = Index >= 0 ? Index : ReadNumber(Fmt, ref I, Args, ref ArgIndex);
                int Prec = -1;
                if (I < Fmt.Length && Fmt[I] == '.')
                {
                    I++;
                    Prec = ReadNumber(Fmt, ref I, Args, ref ArgIndex);
                    if (Prec < 0) Prec = 0;
                }
                if (I >= Fmt.Length) throw FormatError(Fmt);
                char Kind = char.ToLowerInvariant(Fmt[I]);
                I++;
                if (ArgIndex >= Args.Length) throw FormatError(Fmt);
                string Text = FormatArg(Fmt, Kind, Args[ArgIndex++], Prec);
                if (Width > Text.Length) Text = Left ? Text.PadRight(Width) : Text.PadLeft(Width);
                Result.Append(Text);
            }
            return Result.ToString();
        }

        public static void FmtStr(ref string Result, string Fmt, params object[] Args) => Result = Format(Fmt, Args);

        static global::System.Exception FormatError(string Fmt) => new EConvertError(Fmt);

        static int ReadNumber(string Fmt, ref int I, object[] Args, ref int ArgIndex)
        {
            if (I < Fmt.Length && Fmt[I] == '*')
            {
                I++;
                if (ArgIndex >= Args.Length || !IsInteger(Args[ArgIndex])) throw FormatError(Fmt);
                return Convert.ToInt32(Args[ArgIndex++]);
            }
            int Start = I, N = 0;
            while (I < Fmt.Length && Fmt[I] >= '0' && Fmt[I] <= '9') { N = N * 10 + (Fmt[I] - '0'); I++; }
            return I == Start ? -1 : N;
        }

        static bool IsInteger(object V) => V is int || V is long || V is short || V is byte || V is sbyte || V is ushort || V is uint || V is ulong;

        static bool IsFloat(object V) => V is double || V is float || V is decimal || V is Currency || V is TDateTime;

        static double ToDouble(object V) => V is Currency C ? (double)C : V is TDateTime D ? D.Value : Convert.ToDouble(V, CultureInfo.InvariantCulture);

        static string FormatArg(string Fmt, char Kind, object Arg, int Prec)
        {
            switch (Kind)
            {
                case 'd':
                case 'u':
                {
                    if (!IsInteger(Arg)) throw FormatError(Fmt);
                    string S;
                    bool Neg = false;
                    if (Arg is ulong UL) S = UL.ToString(CultureInfo.InvariantCulture);
                    else
                    {
                        long L = Convert.ToInt64(Arg);
                        if (Kind == 'u' && L < 0) L = Arg is long ? L : (long)(uint)(int)L;
                        Neg = L < 0;
                        S = Neg ? (L == long.MinValue ? "9223372036854775808" : (-L).ToString(CultureInfo.InvariantCulture)) : L.ToString(CultureInfo.InvariantCulture);
                    }
                    if (Prec > S.Length) S = S.PadLeft(Prec, '0');
                    return Neg ? "-" + S : S;
                }
                case 'x':
                {
                    if (!IsInteger(Arg)) throw FormatError(Fmt);
                    string S = Arg is long L ? L.ToString("X") : Arg is ulong U ? U.ToString("X") : ((uint)Convert.ToInt64(Arg)).ToString("X");
                    return Prec > S.Length ? S.PadLeft(Prec, '0') : S;
                }
                case 'e':
                    if (!IsFloat(Arg)) throw FormatError(Fmt);
                    return FloatToStrF(ToDouble(Arg), TFloatFormat.ffExponent, Prec < 0 ? 15 : Prec, 3);
                case 'f':
                    if (!IsFloat(Arg)) throw FormatError(Fmt);
                    return FloatToStrF(ToDouble(Arg), TFloatFormat.ffFixed, 18, Prec < 0 ? 2 : Prec);
                case 'g':
                    if (!IsFloat(Arg)) throw FormatError(Fmt);
                    return FloatToStrF(ToDouble(Arg), TFloatFormat.ffGeneral, Prec < 0 ? 15 : Prec, 3);
                case 'n':
                    if (!IsFloat(Arg)) throw FormatError(Fmt);
                    return FloatToStrF(ToDouble(Arg), TFloatFormat.ffNumber, 18, Prec < 0 ? 2 : Prec);
                case 'm':
                    if (!IsFloat(Arg)) throw FormatError(Fmt);
                    return FloatToStrF(ToDouble(Arg), TFloatFormat.ffCurrency, 18, Prec < 0 ? CurrencyDecimals : Prec);
                case 'p':
                    return (Arg is IntPtr P ? P.ToInt64() : Arg == null ? 0 : Convert.ToInt64(Arg)).ToString("X8");
                case 's':
                {
                    string S = Arg is string Str ? Str : Arg is char Ch ? Ch.ToString() : Arg == null ? "" : Arg.ToString();
                    return Prec >= 0 && Prec < S.Length ? S.Substring(0, Prec) : S;
                }
            }
            throw FormatError(Fmt);
        }

        //-- floating point --------------------------------------------------------------------------

        /// <summary>
        /// Number format with this unit's separators.
        /// </summary>
        static NumberFormatInfo Separators()
        {
            NumberFormatInfo N = (NumberFormatInfo)NumberFormatInfo.InvariantInfo.Clone();
            N.NumberDecimalSeparator = DecimalSeparator;
            N.NumberGroupSeparator = ThousandSeparator;
            N.CurrencyDecimalSeparator = N.NumberDecimalSeparator;
            N.CurrencyGroupSeparator = N.NumberGroupSeparator;
            return N;
        }

        /// <summary>
        /// "E" with a sign only when negative (Always adds "+"), at least Digits exponent digits.
        /// </summary>
        static string Exponent(int Exp, int Digits, bool Always)
        {
            string S = global::System.Math.Abs(Exp).ToString(CultureInfo.InvariantCulture);
            if (S.Length < Digits) S = S.PadLeft(Digits, '0');
            return "E" + (Exp < 0 ? "-" : Always ? "+" : "") + S;
        }

        /// <summary>
        /// Mantissa digits and decimal exponent of Value rounded to Precision significant digits.
        /// </summary>
        static void Decompose(double Value, int Precision, out string Digits, out int Exp)
        {
            string E = global::System.Math.Abs(Value).ToString("E" + (Precision - 1), CultureInfo.InvariantCulture);
            int At = E.IndexOf('E');
            Digits = E.Substring(0, At).Replace(".", "");
            Exp = int.Parse(E.Substring(At + 1), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Formats Value to Precision significant digits (at most 15, at least 2): ffGeneral gives
        /// the shortest form, in scientific notation when the exponent is below -5 or at least
        /// Precision; ffExponent gives d.ddd "E" sign and at least Digits exponent digits; ffFixed,
        /// ffNumber (thousands grouped) and ffCurrency (the currency settings) give Digits decimals,
        /// falling back to ffExponent when the value has more than Precision whole digits.
        /// </summary>
        public static string FloatToStrF(double Value, TFloatFormat Format, int Precision, int Digits)
        {
            if (double.IsNaN(Value)) return "NAN";
            if (double.IsPositiveInfinity(Value)) return "INF";
            if (double.IsNegativeInfinity(Value)) return "-INF";
            if (Precision > 15) Precision = 15;
            if (Precision < 2) Precision = 2;
            if (Digits < 0) Digits = 0;
            NumberFormatInfo N = Separators();
            string Sign = Value < 0 ? "-" : "";
            Decompose(Value, Precision, out string Mant, out int Exp);
            if (Value == 0) { Sign = ""; Exp = 0; }
            switch (Format)
            {
                case TFloatFormat.ffGeneral:
                {
                    if (Value == 0) return "0";
                    string M = Mant.TrimEnd('0');
                    if (M.Length == 0) M = "0";
                    if (Exp < -5 || Exp >= Precision)
                        return Sign + M.Substring(0, 1) + (M.Length > 1 ? N.NumberDecimalSeparator + M.Substring(1) : "") + Exponent(Exp, Digits > 4 ? 4 : Digits, false);
                    if (Exp < 0) return Sign + "0" + N.NumberDecimalSeparator + new string('0', -Exp - 1) + M;
                    if (M.Length <= Exp + 1) return Sign + M + new string('0', Exp + 1 - M.Length);
                    return Sign + M.Substring(0, Exp + 1) + N.NumberDecimalSeparator + M.Substring(Exp + 1);
                }
                case TFloatFormat.ffExponent:
                    return Sign + Mant.Substring(0, 1) + N.NumberDecimalSeparator + Mant.Substring(1) + Exponent(Exp, Digits > 4 ? 4 : Digits, true);
                default:
                {
                    if (Exp >= Precision) return FloatToStrF(Value, TFloatFormat.ffExponent, Precision, 0);
                    double Rounded = double.Parse(Mant.Substring(0, 1) + "." + Mant.Substring(1) + "E" + Exp, CultureInfo.InvariantCulture);
                    if (Digits > 18) Digits = 18;
                    string Body = Rounded.ToString((Format == TFloatFormat.ffFixed ? "F" : "N") + Digits, N);
                    if (Body.Trim('0', '.', ',', N.NumberDecimalSeparator[0], N.NumberGroupSeparator[0]).Length == 0) Sign = "";
                    if (Format != TFloatFormat.ffCurrency) return Sign + Body;
                    return Sign.Length == 0 ? AddCurrencySymbol(Body, CurrencyString, CurrencyFormat) : AddNegCurrencySymbol(Body, CurrencyString, NegCurrFormat);
                }
            }
        }

        /// <summary>
        /// Places the symbol by a positive currency format: 0 "$1", 1 "1$", 2 "$ 1", 3 "1 $".
        /// </summary>
        public static string AddCurrencySymbol(string Body, string CurrencyString, byte CurrencyFormat)
        {
            switch (CurrencyFormat)
            {
                case 1: return Body + CurrencyString;
                case 2: return CurrencyString + " " + Body;
                case 3: return Body + " " + CurrencyString;
                default: return CurrencyString + Body;
            }
        }

        /// <summary>
        /// Places the symbol and the minus sign (or brackets) around the unsigned Body by a
        /// negative currency format 0..15: 0 "($1)", 1 "-$1", 2 "$-1", 3 "$1-", 4 "(1$)", 5 "-1$",
        /// 6 "1-$", 7 "1$-", 8 "-1 $", 9 "-$ 1", 10 "1 $-", 11 "$ 1-", 12 "$ -1", 13 "1- $", 14
        /// "($ 1)", 15 "(1 $)".
        /// </summary>
        public static string AddNegCurrencySymbol(string Body, string CurrencyString, byte NegCurrFormat)
        {
            string C = CurrencyString;
            switch (NegCurrFormat)
            {
                case 0: return "(" + C + Body + ")";
                case 1: return "-" + C + Body;
                case 2: return C + "-" + Body;
                case 3: return C + Body + "-";
                case 4: return "(" + Body + C + ")";
                case 5: return "-" + Body + C;
                case 6: return Body + "-" + C;
                case 7: return Body + C + "-";
                case 8: return "-" + Body + " " + C;
                case 9: return "-" + C + " " + Body;
                case 10: return Body + " " + C + "-";
                case 11: return C + " " + Body + "-";
                case 12: return C + " -" + Body;
                case 13: return Body + "- " + C;
                case 14: return "(" + C + " " + Body + ")";
                default: return "(" + Body + " " + C + ")";
            }
        }

        /// <summary>
        /// The shortest general form with 15 significant digits.
        /// </summary>
        public static string FloatToStr(double Value) => FloatToStrF(Value, TFloatFormat.ffGeneral, 15, 0);

        public static string CurrToStr(Currency Value) => FloatToStrF((double)Value, TFloatFormat.ffGeneral, 15, 0);

        /// <summary>
        /// Formats by a picture of 0 (digit), # (optional digit), . (decimal point), , (thousands),
        /// E+ / E- (exponent), quoted literals and up to three ';' sections (positive, negative,
        /// zero). The value is first rounded to 15 significant digits; an empty format gives the
        /// general form.
        /// </summary>
        public static string FormatFloat(string Format, double Value)
        {
            if (string.IsNullOrEmpty(Format)) return FloatToStr(Value);
            if (double.IsNaN(Value) || double.IsInfinity(Value)) return FloatToStr(Value);
            if (Value != 0) Value = double.Parse(Value.ToString("E14", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            // A comma anywhere asks for grouping: it is moved in front of the first digit
            // placeholder (a comma just before the point would scale the value by 1000 otherwise).
            StringBuilder Net = new StringBuilder();
            foreach (string Section in SplitSections(Format))
            {
                if (Net.Length > 0) Net.Append(';');
                string S = Section;
                bool Group = false;
                StringBuilder B = new StringBuilder();
                char Quote = '\0';
                foreach (char Ch in S)
                {
                    if (Quote != '\0') { B.Append(Ch); if (Ch == Quote) Quote = '\0'; continue; }
                    if (Ch == '\'' || Ch == '"') { Quote = Ch; B.Append(Ch); continue; }
                    if (Ch == ',') { Group = true; continue; }
                    if (Ch == '\\') { B.Append("\\\\"); continue; }
                    if (Ch == '%' || Ch == '\u2030') { B.Append('\\').Append(Ch); continue; }
                    B.Append(Ch);
                }
                string T = B.ToString();
                if (Group)
                {
                    int First = T.IndexOfAny(new[] { '0', '#' });
                    if (First >= 0) T = T.Insert(First, "#,");
                }
                Net.Append(T);
            }
            return Value.ToString(Net.ToString(), Separators());
        }

        static string[] SplitSections(string Format)
        {
            System.Collections.Generic.List<string> Result = new System.Collections.Generic.List<string>();
            StringBuilder B = new StringBuilder();
            char Quote = '\0';
            foreach (char Ch in Format)
            {
                if (Quote != '\0') { if (Ch == Quote) Quote = '\0'; B.Append(Ch); continue; }
                if (Ch == '\'' || Ch == '"') { Quote = Ch; B.Append(Ch); continue; }
                if (Ch == ';') { Result.Add(B.ToString()); B.Clear(); continue; }
                B.Append(Ch);
            }
            Result.Add(B.ToString());
            return Result.ToArray();
        }

        /// <summary>
        /// Text with this unit's decimal separator, an optional sign and exponent and spaces
        /// around; no thousands separators.
        /// </summary>
        public static bool TryStrToFloat(string S, out double Value)
        {
            Value = 0;
            string T = Trim(S);
            if (T.Length == 0) return false;
            if (DecimalSeparator != "." && T.IndexOf('.') >= 0) return false;
            return double.TryParse(T, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, Separators(), out Value);
        }

        public static double StrToFloat(string S)
        {
            if (!TryStrToFloat(S, out double Value))
                throw new EConvertError(Format(Elrevia.Delphi.System.Unit.bft(typeof(SysConst.Unit), SysConst.Unit.SInvalidFloat), new object[] { S }));
            return Value;
        }
    }
}
