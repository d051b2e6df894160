/*
 * Supplies SysUtils-style helpers on top of .NET, for string, integer, boolean, GUID, file-name
 * and OS-error work, plus a set of locale globals. The static constructor calls GetFormatSettings
 * once to fill those public static fields from the current culture; they are plain writable
 * statics that later code can read, change or reload. Most string helpers treat null as an empty
 * string. The integer and GUID parsers trim their input and report bad text with EConvertError,
 * whose message comes from a SysConst resource fetched through bft and filled in by Format.
 * ExceptionHelper builds exceptions from a DelphiClass reference by reflection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.SysUtils
{
    /// <summary>
    /// A date as days since 1 January 0001 (day 1) and a time as milliseconds since midnight.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TTimeStamp
    {
        /// <summary>
        /// Time comes before Date, and sequential layout makes this the memory order, so swapping
        /// the fields changes any marshalled form; Time runs from 0 to MSecsPerDay - 1.
        /// </summary>
        public int Time;
        public int Date;
    }

    /// <summary>
    /// The locale facts the library asks about.
    /// </summary>
    public struct TSysLocale
    {
        /// <summary>
        /// Copied from CultureInfo.LCID by GetFormatSettings.
        /// </summary>
        public int DefaultLCID;
        /// <summary>
        /// The low 10 bits of the LCID; for LCID 0x0409 this is 0x09.
        /// </summary>
        public int PriLangID;
        /// <summary>
        /// The LCID shifted right by 10, so any bits above the sublanguage stay in the value; for
        /// 0x0409 this gives 1.
        /// </summary>
        public int SubLangID;
        /// <summary>
        /// Set from the two-letter language alone: ja, zh or ko.
        /// </summary>
        public bool FarEast;
        /// <summary>
        /// Set from the two-letter language alone: ar, he or fa.
        /// </summary>
        public bool MiddleEast;
    }

    /// <summary>
    /// Many readers or one writer at a time.
    /// </summary>
    public class TMultiReadExclusiveWriteSynchronizer : IReadWriteSync
    {
        /// <summary>
        /// Recursion lets a thread that already holds the lock enter it again, but
        /// ReaderWriterLockSlim still refuses to turn a held read lock into a write lock and throws
        /// LockRecursionException; each Begin must be matched by its End on the same thread.
        /// </summary>
        readonly ReaderWriterLockSlim FLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public void BeginRead() => FLock.EnterReadLock();
        public void EndRead() => FLock.ExitReadLock();
        /// <summary>
        /// Always true: no other writer got in between, since the lock is taken at once.
        /// </summary>
        public bool BeginWrite() { FLock.EnterWriteLock(); return true; }
        public void EndWrite() => FLock.ExitWriteLock();
        /// <summary>
        /// After Free the lock is disposed and no Begin or End call may follow.
        /// </summary>
        public void Free() => FLock.Dispose();
    }

    /// <summary>
    /// Exception constructors that take a class reference: the exception is made by the class
    /// reference's CreateInstance(message) when it has one, else by the class's (string)
    /// constructor.
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// The type falls back to System.Exception when Self is null. A public
        /// CreateInstance(string) on Self's runtime type wins when it returns an Exception;
        /// otherwise Activator needs a public (string) constructor on T and throws
        /// MissingMethodException without one.
        /// </summary>
        static global::System.Exception Make(DelphiClass Self, string Msg)
        {
            global::System.Type T = Self?.InstanceType ?? typeof(global::System.Exception);
            if (Self != null)
            {
                global::System.Reflection.MethodInfo M = Self.GetType().GetMethod("CreateInstance", new[] { typeof(string) });
                // Reflection wraps any exception thrown inside CreateInstance in a
                // TargetInvocationException.
                if (M != null && M.Invoke(Self, new object[] { Msg }) is global::System.Exception E) return E;
            }
            return (global::System.Exception)Activator.CreateInstance(T, Msg);
        }

        /// <summary>
        /// A writable int HelpContext property receives the number; without one it goes into
        /// Exception.Data under "HelpContext", so readers must check both places.
        /// </summary>
        static global::System.Exception SetHelp(global::System.Exception E, int AHelpContext)
        {
            global::System.Reflection.PropertyInfo P = E.GetType().GetProperty("HelpContext");
            if (P != null && P.CanWrite && P.PropertyType == typeof(int)) P.SetValue(E, AHelpContext, null);
            else E.Data["HelpContext"] = AHelpContext;
            return E;
        }

        /// <summary>
        /// The message is formatted before the exception is made, so a bad format string fails
        /// here, not in Make.
        /// </summary>
        public static global::System.Exception CreateFmt(DelphiClass Self, string Msg, params object[] Args) => Make(Self, Unit.Format(Msg, Args));
        public static global::System.Exception CreateHelp(DelphiClass Self, string Msg, int AHelpContext) => SetHelp(Make(Self, Msg), AHelpContext);
        public static global::System.Exception CreateFmtHelp(DelphiClass Self, string Msg, object[] Args, int AHelpContext) => SetHelp(Make(Self, Unit.Format(Msg, Args)), AHelpContext);
    }

    /// <summary>
    /// Raised by Abort: a silent exception that the application's handler does not report.
    /// </summary>
    public class EAbort : global::System.Exception
    {
        public EAbort() { }
        public EAbort(string message) : base(message) { }
    }

    public class EOSError : global::System.Exception
    {
        /// <summary>
        /// Left at 0 by the constructor; RaiseLastOSError assigns it after construction.
        /// </summary>
        public int ErrorCode;
        public EOSError(string message) : base(message) { }
    }

    public partial class Unit
    {
        //-- locale settings ----------------------------------------------------------------------

        public static string DecimalSeparator;
        /// <summary>
        /// Each separator is cut to one character by FirstChar, and GetFormatSettings overwrites
        /// all of these fields on each call.
        /// </summary>
        public static string ThousandSeparator;
        public static string DateSeparator;
        public static string TimeSeparator;
        public static string ListSeparator;
        public static string CurrencyString;
        /// <summary>
        /// CurrencyFormat and NegCurrFormat hold the .NET pattern numbers (0..3 and 0..16) cast to
        /// byte, not a separate numbering.
        /// </summary>
        public static byte CurrencyFormat;
        public static byte NegCurrFormat;
        public static byte CurrencyDecimals;
        public static string ShortDateFormat;
        public static string LongDateFormat;
        public static string ShortTimeFormat;
        public static string LongTimeFormat;
        public static string TimeAMString;
        public static string TimePMString;
        /// <summary>
        /// Month arrays run from index 0 (January) to 11 (December); the day-name arrays start at 0
        /// with Sunday.
        /// </summary>
        public static string[] ShortMonthNames;
        public static string[] LongMonthNames;
        public static string[] ShortDayNames;
        public static string[] LongDayNames;
        public static ushort TwoDigitYearCenturyWindow = 50;
        public static string HexDisplayPrefix = "$";
        public static TSysLocale SysLocale;
        /// <summary>
        /// 2 (VER_PLATFORM_WIN32_NT): the platform reports itself as an NT system.
        /// </summary>
        public static int Win32Platform = 2;

        public const ushort fmOpenRead = 0;
        public const ushort fmOpenWrite = 1;
        public const ushort fmOpenReadWrite = 2;

        /// <summary>
        /// Days from 1 January 0001 (day 1) to 30 December 1899, where TDateTime counts from.
        /// </summary>
        public const int DateDelta = 693594;
        /// <summary>
        /// 24 × 60 × 60 × 1000 = 86,400,000.
        /// </summary>
        public const int MSecsPerDay = 86400000;

        /// <summary>
        /// Days per month, row 0 for a common year and row 1 for a leap year.
        /// </summary>
        public static readonly ushort[][] MonthDays = {
            new ushort[] { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 },
            new ushort[] { 31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 } };

        /// <summary>
        /// Runs once, before the first use of Unit, so the fields reflect the culture of the thread
        /// that first touches the class; a later culture change needs a new GetFormatSettings call.
        /// </summary>
        static Unit()
        {
            GetFormatSettings();
        }

        /// <summary>
        /// Takes the settings from the current culture, its patterns turned into this unit's
        /// format letters (n for minutes, m for months, AMPM for the day half).
        /// </summary>
        public static void GetFormatSettings()
        {
            // CurrentCulture is the calling thread's culture, so two threads with different
            // cultures can load different settings.
            CultureInfo C = CultureInfo.CurrentCulture;
            NumberFormatInfo N = C.NumberFormat;
            DateTimeFormatInfo D = C.DateTimeFormat;
            // A separator longer than one character is cut to its first, e.g. "٫x" gives "٫"; an
            // empty or null one takes the fallback.
            DecimalSeparator = FirstChar(N.NumberDecimalSeparator, ".");
            ThousandSeparator = FirstChar(N.NumberGroupSeparator, ",");
            DateSeparator = FirstChar(D.DateSeparator, "/");
            TimeSeparator = FirstChar(D.TimeSeparator, ":");
            ListSeparator = FirstChar(C.TextInfo.ListSeparator, ",");
            CurrencyString = N.CurrencySymbol;
            CurrencyFormat = (byte)N.CurrencyPositivePattern;
            NegCurrFormat = (byte)N.CurrencyNegativePattern;
            CurrencyDecimals = (byte)N.CurrencyDecimalDigits;
            // For example "M/d/yyyy" becomes "m/d/yyyy".
            ShortDateFormat = DatePattern(D.ShortDatePattern);
            LongDateFormat = DatePattern(D.LongDatePattern);
            ShortTimeFormat = TimePattern(D.ShortTimePattern);
            LongTimeFormat = TimePattern(D.LongTimePattern);
            TimeAMString = D.AMDesignator;
            TimePMString = D.PMDesignator;
            // .NET month-name arrays have 13 entries, the last empty, so only the first 12 are
            // copied.
            ShortMonthNames = new string[12]; LongMonthNames = new string[12];
            for (int I = 0; I < 12; I++) { ShortMonthNames[I] = D.AbbreviatedMonthNames[I]; LongMonthNames[I] = D.MonthNames[I]; }
            ShortDayNames = (string[])D.AbbreviatedDayNames.Clone();
            LongDayNames = (string[])D.DayNames.Clone();
            SysLocale.DefaultLCID = C.LCID;
            SysLocale.PriLangID = C.LCID & 0x3FF;
            SysLocale.SubLangID = C.LCID >> 10;
            string Lang = C.TwoLetterISOLanguageName;
            // Matching on the language alone makes every regional variant of these languages
            // count.
            SysLocale.FarEast = Lang == "ja" || Lang == "zh" || Lang == "ko";
            SysLocale.MiddleEast = Lang == "ar" || Lang == "he" || Lang == "fa";
        }

        /// <summary>
        /// The first character of a separator (separators are one character long).
        /// </summary>
        static string FirstChar(string S, string Default) => string.IsNullOrEmpty(S) ? Default : S.Substring(0, 1);

        /// <summary>
        /// Every upper-case M becomes m, so "MMMM d, yyyy" turns into "mmmm d, yyyy"; single quotes
        /// around literal text become double quotes.
        /// </summary>
        static string DatePattern(string P) => P.Replace("M", "m").Replace("'", "\"");

        /// <summary>
        /// "mm" becomes "nn" before anything else. H becomes h, so "HH:mm:ss" turns into
        /// "hh:nn:ss". "tt" is tested before "t" so it yields one AMPM, not two: "h:mm tt" becomes
        /// "h:nn AMPM". Trim removes spaces left at the ends.
        /// </summary>
        static string TimePattern(string P)
        {
            P = P.Replace("mm", "nn").Replace("H", "h").Replace("'", "\"");
            if (P.Contains("tt")) P = P.Replace("tt", "AMPM");
            else if (P.Contains("t")) P = P.Replace("t", "AMPM");
            return P.Trim();
        }

        //-- objects -----------------------------------------------------------------------------

        /// <summary>
        /// Frees the object and clears the variable; the variable is cleared first.
        /// </summary>
        public static void FreeAndNil<T>(ref T Obj) where T : class
        {
            // The variable is cleared before Free runs, so it is already null if Free throws or if
            // code reached during Free reads it again.
            T Temp = Obj;
            Obj = null;
            TObjectHelper.Free(Temp);
        }

        /// <summary>
        /// Thrown without a message, so Message is the default Exception text.
        /// </summary>
        public static void Abort() => throw new EAbort();

        /// <summary>
        /// The bool from TrySetApartmentState is not checked, so callers get no signal whether the
        /// apartment changed.
        /// </summary>
        public static void CheckThreadingModel(ApartmentState Model)
        {
            // The apartment can only be set before the thread runs; a running thread keeps its own.
            try { Thread.CurrentThread.TrySetApartmentState(Model); } catch (ThreadStateException) { } // Mono throws for a running thread
        }

        //-- strings -------------------------------------------------------------------------------

        /// <summary>
        /// Removes leading and trailing spaces and control characters (all at or below ' ').
        /// </summary>
        public static string Trim(string S)
        {
            if (S == null) return "";
            int L = 0, R = S.Length - 1;
            while (L <= R && S[L] <= ' ') L++;
            while (R >= L && S[R] <= ' ') R--;
            // For "  ab\t", L stops at 2 and R at 3, giving "ab"; for an all-blank string L passes
            // R and the length R - L + 1 is 0, giving "".
            return S.Substring(L, R - L + 1);
        }

        public static string TrimLeft(string S)
        {
            if (S == null) return "";
            int L = 0;
            while (L < S.Length && S[L] <= ' ') L++;
            // When every character is blank, L reaches Length and the result is "".
            return S.Substring(L);
        }

        public static string TrimRight(string S)
        {
            if (S == null) return "";
            int R = S.Length - 1;
            while (R >= 0 && S[R] <= ' ') R--;
            // When every character is blank, R ends at -1 and the result is "".
            return S.Substring(0, R + 1);
        }

        /// <summary>
        /// Changes only 'a'..'z' / 'A'..'Z'.
        /// </summary>
        public static string UpperCase(string S)
        {
            if (S == null) return "";
            char[] C = S.ToCharArray();
            // Subtracting 32 maps 'a'..'z' to 'A'..'Z'; other letters stay as they are, e.g.
            // "straße" gives "STRAßE", whatever the culture.
            for (int I = 0; I < C.Length; I++) if (C[I] >= 'a' && C[I] <= 'z') C[I] = (char)(C[I] - 32);
            return new string(C);
        }

        public static string LowerCase(string S)
        {
            if (S == null) return "";
            char[] C = S.ToCharArray();
            for (int I = 0; I < C.Length; I++) if (C[I] >= 'A' && C[I] <= 'Z') C[I] = (char)(C[I] + 32);
            return new string(C);
        }

        /// <summary>
        /// Uses the current culture's casing rules, unlike UpperCase, so non-ASCII letters change
        /// too.
        /// </summary>
        public static string WideUpperCase(string S) => (S ?? "").ToUpper(CultureInfo.CurrentCulture);

        /// <summary>
        /// Ordinal comparison with 'a'..'z' folded to upper case.
        /// </summary>
        public static int CompareText(string S1, string S2) => string.CompareOrdinal(UpperCase(S1), UpperCase(S2));

        /// <summary>
        /// null and "" compare equal, since UpperCase turns null into "".
        /// </summary>
        public static bool SameText(string S1, string S2) => CompareText(S1, S2) == 0;

        /// <summary>
        /// CompareOrdinal returns a character difference, not just -1, 0 or 1, so callers should
        /// test only the sign.
        /// </summary>
        public static int CompareStr(string S1, string S2) => string.CompareOrdinal(S1 ?? "", S2 ?? "");

        /// <summary>
        /// Culture-aware and case-insensitive for all letters, unlike CompareText, which folds only
        /// ASCII.
        /// </summary>
        public static int AnsiCompareText(string S1, string S2) => string.Compare(S1 ?? "", S2 ?? "", CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);

        public static int AnsiCompareStr(string S1, string S2) => string.Compare(S1 ?? "", S2 ?? "", CultureInfo.CurrentCulture, CompareOptions.None);

        public static int WideCompareText(string S1, string S2) => AnsiCompareText(S1, S2);

        public static string StringReplace(string S, string OldPattern, string NewPattern, TReplaceFlags Flags)
        {
            // An empty OldPattern returns S unchanged; IndexOf finds "" at every position, so the
            // loop would never advance.
            if (string.IsNullOrEmpty(S) || string.IsNullOrEmpty(OldPattern)) return S ?? "";
            StringComparison Cmp = (Flags & TReplaceFlags.rfIgnoreCase) != 0 ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            StringBuilder Result = new StringBuilder();
            int From = 0;
            while (true)
            {
                // Searching resumes after the last match in S, so inserted text is never scanned
                // again: "aaa" with "a" → "aa" and rfReplaceAll gives "aaaaaa".
                int At = S.IndexOf(OldPattern, From, Cmp);
                if (At < 0) break;
                Result.Append(S, From, At - From).Append(NewPattern);
                // Matches do not overlap: "aaaa" with "aa" → "x" and rfReplaceAll gives "xx".
                From = At + OldPattern.Length;
                if ((Flags & TReplaceFlags.rfReplaceAll) == 0) break;
            }
            // Appends what follows the last match, or the whole of S when nothing matched.
            return Result.Append(S, From, S.Length - From).ToString();
        }

        /// <summary>
        /// Removes the surrounding quote characters and undoubles the quotes inside; text that does
        /// not start with the quote comes back unchanged.
        /// </summary>
        public static string DequotedStr(string S, char AQuote)
        {
            // For "'it''s'" the result is "it's"; text after the closing quote is dropped, so
            // "'ab'cd" gives "ab", and a missing closing quote keeps the rest: "'ab" gives "ab".
            if (string.IsNullOrEmpty(S) || S[0] != AQuote) return S ?? "";
            StringBuilder Result = new StringBuilder();
            int I = 1;
            while (I < S.Length)
            {
                if (S[I] == AQuote)
                {
                    // Only a doubled quote stands for a literal quote; a lone one ends the text.
                    if (I + 1 < S.Length && S[I + 1] == AQuote) { Result.Append(AQuote); I += 2; continue; }
                    break;
                }
                Result.Append(S[I]);
                I++;
            }
            return Result.ToString();
        }

        public static string AdjustLineBreaks(string S, TTextLineBreakStyle Style)
        {
            if (S == null) return "";
            // CRLF is replaced before lone CR so each CRLF becomes one break, not two: "a\r\nb\rc"
            // becomes "a\nb\nc".
            string Unified = S.Replace("\r\n", "\n").Replace('\r', '\n');
            // Only tlbsCRLF turns breaks into CRLF; every other style keeps LF.
            return Style == TTextLineBreakStyle.tlbsCRLF ? Unified.Replace("\n", "\r\n") : Unified;
        }

        //-- integers ------------------------------------------------------------------------------

        public static string IntToStr(int Value) => Value.ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// The invariant culture gives plain digits with no group separators and an ASCII minus
        /// sign.
        /// </summary>
        public static string IntToStr(long Value) => Value.ToString(CultureInfo.InvariantCulture);
        public static string IntToStr(ulong Value) => Value.ToString(CultureInfo.InvariantCulture);
        public static string UIntToStr(uint Value) => Value.ToString(CultureInfo.InvariantCulture);
        public static string UIntToStr(ulong Value) => Value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Digits is a minimum width: IntToHex(255, 4) gives "00FF". Negative values show as two's
        /// complement, IntToHex(-1, 2) giving "FFFFFFFF"; a negative Digits counts as 0.
        /// </summary>
        public static string IntToHex(int Value, int Digits) => Value.ToString("X" + (Digits < 0 ? 0 : Digits), CultureInfo.InvariantCulture);
        public static string IntToHex(long Value, int Digits) => Value.ToString("X" + (Digits < 0 ? 0 : Digits), CultureInfo.InvariantCulture);

        /// <summary>
        /// Decimal or hexadecimal ($ or 0x) text, with spaces around allowed.
        /// </summary>
        public static bool TryStrToInt(string S, out int Value)
        {
            int Code = 0;
            // Trim first removes the spaces and control characters around the number; a nonzero
            // Code from bfw means the text was rejected.
            Value = Elrevia.Delphi.System.Unit.bfw(Trim(S), ref Code);
            // On failure the out value is set to 0, not left as whatever bfw returned.
            if (Code != 0) Value = 0;
            return Code == 0;
        }

        public static int StrToInt(string S)
        {
            if (!TryStrToInt(S, out int Value))
                throw new EConvertError(Format(Elrevia.Delphi.System.Unit.bft(typeof(SysConst.Unit), SysConst.Unit.SInvalidInteger), new object[] { S }));
            return Value;
        }

        public static long StrToInt64(string S)
        {
            int Code = 0;
            long Value = Elrevia.Delphi.System.Unit.bfy(Trim(S), ref Code);
            // The same check as StrToInt, but on the 64-bit result of bfy.
            if (Code != 0) throw new EConvertError(Format(Elrevia.Delphi.System.Unit.bft(typeof(SysConst.Unit), SysConst.Unit.SInvalidInteger), new object[] { S }));
            return Value;
        }

        public static ulong StrToUInt64(string S)
        {
            int Code = 0;
            ulong Value = Elrevia.Delphi.System.Unit.ValUInt64Cvt(Trim(S), ref Code, ulong.MaxValue);
            if (Code != 0) throw new EConvertError(Format(Elrevia.Delphi.System.Unit.bft(typeof(SysConst.Unit), SysConst.Unit.SInvalidInteger), new object[] { S }));
            return Value;
        }

        /// <summary>
        /// Never throws for bad text; the default takes the place of any rejected value.
        /// </summary>
        public static int StrToIntDef(string S, int Default) => TryStrToInt(S, out int Value) ? Value : Default;

        public static bool TryStrToBool(string S, out bool Value, bool UseBoolStrs = true)
        {
            string T = Trim(S);
            // ASCII case is ignored, so "TRUE" and "true" both match.
            if (SameText(T, "True") || SameText(T, BoolToStr(true, true))) { Value = true; return true; }
            if (SameText(T, "False") || SameText(T, BoolToStr(false, true))) { Value = false; return true; }
            // Any number TryStrToFloat accepts counts: "0" gives false, "-1" or "2.5" gives true.
            if (TryStrToFloat(T, out double D)) { Value = D != 0; return true; }
            Value = false;
            return false;
        }

        /// <summary>
        /// "True"/"False" with UseBoolStrs, else "-1"/"0".
        /// </summary>
        public static string BoolToStr(bool B, bool UseBoolStrs = false) => UseBoolStrs ? (B ? "True" : "False") : (B ? "-1" : "0");

        //-- files and the system --------------------------------------------------------------------

        public static bool FileExists(string FileName) => !string.IsNullOrEmpty(FileName) && File.Exists(FileName);

        public static string ExtractFileDir(string FileName)
        {
            if (string.IsNullOrEmpty(FileName)) return "";
            int I = FileName.LastIndexOfAny(new[] { '\\', '/', ':' });
            if (I < 0) return "";
            // The trailing separator is dropped unless it follows a drive colon or another
            // separator: "C:\dir\f.txt" gives "C:\dir" but "C:\f.txt" gives "C:\".
            if (I > 0 && (FileName[I] == '\\' || FileName[I] == '/') && FileName[I - 1] != ':' && FileName[I - 1] != '\\' && FileName[I - 1] != '/') return FileName.Substring(0, I);
            return FileName.Substring(0, I + 1);
        }

        public static string ExtractFileExt(string FileName)
        {
            if (string.IsNullOrEmpty(FileName)) return "";
            int I = FileName.LastIndexOfAny(new[] { '.', '\\', '/', ':' });
            // A dot counts only after the last separator: "a.tar.gz" gives ".gz", "dir.d\file"
            // gives "", and "file." gives ".".
            return I >= 0 && FileName[I] == '.' ? FileName.Substring(I) : "";
        }

        /// <summary>
        /// The system's text for an error code.
        /// </summary>
        public static string SysErrorMessage(int ErrorCode) => new global::System.ComponentModel.Win32Exception(ErrorCode).Message;

        public static void RaiseLastOSError()
        {
            // This reads the error kept from the last P/Invoke call marked SetLastError, so no
            // other such call may come before it.
            int Code = Marshal.GetLastWin32Error();
            // A code of 0 still throws, with the system's text for 0.
            EOSError E = new EOSError(Format(Elrevia.Delphi.System.Unit.bft(typeof(SysConst.Unit), SysConst.Unit.SOSError), new object[] { Code, SysErrorMessage(Code) }));
            E.ErrorCode = Code;
            throw E;
        }

        //-- GUIDs ---------------------------------------------------------------------------------

        public static Guid StringToGUID(string S)
        {
            // TryParse takes the D, N, B, P and X forms and returns false for null, so null also
            // ends in EConvertError.
            if (!Guid.TryParse(S, out Guid Result))
                throw new EConvertError(Format(Elrevia.Delphi.System.Unit.bft(typeof(SysConst.Unit), SysConst.Unit.SInvalidTypeConversion), new object[] { S }));
            return Result;
        }

        /// <summary>
        /// Braces and upper-case hex, e.g. "{0F8FAD5B-D9CB-469F-A165-70867728950E}".
        /// </summary>
        public static string GUIDToString(Guid G) => G.ToString("B").ToUpperInvariant();

        public static bool IsEqualGUID(Guid A, Guid B) => A == B;
    }
}

namespace Elrevia.Vcl.SysUtils
{
    /// <summary>
    /// Code page facts (the operating system's CPINFO), as CodePageState holds them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct _cpinfo
    {
        /// <summary>
        /// The most bytes one character can take in the code page.
        /// </summary>
        public uint MaxCharSize;
        /// <summary>
        /// Exactly 2 bytes when marshalled, the bytes of the default character.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] DefaultChar;
        /// <summary>
        /// Exactly 12 bytes when marshalled: lead-byte ranges as start and end pairs, closed by two
        /// zero bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)] public byte[] LeadByte;
    }
}
