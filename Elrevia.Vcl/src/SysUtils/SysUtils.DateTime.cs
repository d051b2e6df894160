/*
 * Converts between TDateTime serial values, time stamps and text, using the unit's date and time
 * settings. DateTimeToTimeStamp splits a serial value into a day count and milliseconds, DayOfWeek
 * builds on it, and TimeStampToDateTime reverses it. Formatting walks a picture in AppendDateTime,
 * which recurses into ShortDateFormat, LongDateFormat or the time formats for c, ddddd, dddddd and
 * t. Parsing moves one cursor through the text: ScanDate and ScanTime, built on ScanNumber,
 * ScanChar and ScanAmPm, advance the caller's Pos only on success, and the Try functions then
 * allow only trailing spaces.
 */
using System;
using System.Globalization;
using System.Text;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.SysUtils
{
    public partial class Unit
    {
        //-- calendar ------------------------------------------------------------------------------

        public static bool IsLeapYear(int Year) => (Year % 4 == 0) && ((Year % 100 != 0) || (Year % 400 == 0));

        /// <summary>
        /// 1 for Sunday to 7 for Saturday.
        /// </summary>
        public static int DayOfWeek(TDateTime DateTime)
        {
            int D = DateTimeToTimeStamp(DateTime).Date;
            // Day 1 is a Monday, so it maps to 2 and day 7 maps to 1 (Sunday); adding 7 before the
            // second modulo keeps a negative day count in range.
            return (D % 7 + 7) % 7 + 1;
        }

        static bool TryEncodeDate(int Year, int Month, int Day, out TDateTime Date)
        {
            Date = 0;
            // The year bounds match those of System.DateTime, and the day limit comes from
            // MonthDays's leap-year row, so 29 February passes only in leap years.
            if (Year < 1 || Year > 9999 || Month < 1 || Month > 12 || Day < 1 || Day > MonthDays[IsLeapYear(Year) ? 1 : 0][Month - 1]) return false;
            // Uses the OLE Automation day serial from ToOADate.
            Date = new DateTime(Year, Month, Day).ToOADate();
            return true;
        }

        static bool TryEncodeTime(int Hour, int Min, int Sec, int MSec, out TDateTime Time)
        {
            Time = 0;
            if (Hour < 0 || Hour > 23 || Min < 0 || Min > 59 || Sec < 0 || Sec > 59 || MSec < 0 || MSec > 999) return false;
            // A fraction of a day: 12:00:00.000 gives 43200000 / 86400000 = 0.5.
            Time = (Hour * 3600000.0 + Min * 60000.0 + Sec * 1000.0 + MSec) / MSecsPerDay;
            return true;
        }

        //-- time stamps ---------------------------------------------------------------------------

        /// <summary>
        /// Date becomes the day count from 1 January 0001 (day 1) and Time the milliseconds since
        /// midnight, rounded.
        /// </summary>
        public static TTimeStamp DateTimeToTimeStamp(TDateTime DateTime)
        {
            double V = DateTime.Value;
            // The time is taken from the absolute fraction, so -1.25 gives 6:00 (21600000 ms) just
            // as 1.25 does; rounding away from zero can reach a full day.
            long MSecs = (long)global::System.Math.Round(global::System.Math.Abs(V - global::System.Math.Truncate(V)) * MSecsPerDay, MidpointRounding.AwayFromZero);
            long Days = (long)global::System.Math.Truncate(V);
            // That full day is carried into Days in the direction of the sign, keeping Time below
            // MSecsPerDay.
            if (MSecs >= MSecsPerDay) { MSecs -= MSecsPerDay; Days += V < 0 ? -1 : 1; }
            return new TTimeStamp { Time = (int)MSecs, Date = (int)(DateDelta + Days) };
        }

        /// <summary>
        /// The reverse of DateTimeToTimeStamp; a time outside a day or a date below 1 raises
        /// EConvertError.
        /// </summary>
        public static TDateTime TimeStampToDateTime(TTimeStamp TimeStamp)
        {
            ValidateTimeStamp(TimeStamp);
            double Days = TimeStamp.Date - DateDelta;
            double Frac = (double)TimeStamp.Time / MSecsPerDay;
            // A negative day count takes the fraction away to mirror the split above: Days -1 with
            // 6:00 gives -1.25.
            return Days < 0 ? Days - Frac : Days + Frac;
        }

        static void ValidateTimeStamp(TTimeStamp TimeStamp)
        {
            if (TimeStamp.Time < 0 || TimeStamp.Time >= MSecsPerDay || TimeStamp.Date <= 0)
                throw new EConvertError(Format(Elrevia.Delphi.System.Unit.bft(typeof(SysConst.Unit), SysConst.Unit.SInvalidTimeStamp), new object[] { TimeStamp.Date, TimeStamp.Time }));
        }

        /// <summary>
        /// Milliseconds since the start of 1 January 0001 less one day (day 1 starts at
        /// 86400000).
        /// </summary>
        public static double TimeStampToMSecs(TTimeStamp TimeStamp)
        {
            ValidateTimeStamp(TimeStamp);
            // Computed in double, since Date times 86400000 overflows int for any Date of 25 or
            // more.
            return (double)TimeStamp.Date * MSecsPerDay + TimeStamp.Time;
        }

        public static TTimeStamp MSecsToTimeStamp(double MSecs)
        {
            // Floor rather than truncation keeps Time within 0..MSecsPerDay-1 for negative input:
            // -1 gives Date -1 and Time 86399999. Nothing is validated here.
            double Days = global::System.Math.Floor(MSecs / MSecsPerDay);
            return new TTimeStamp { Date = (int)Days, Time = (int)(MSecs - Days * MSecsPerDay) };
        }

        //-- date and time to text ---------------------------------------------------------------------

        /// <summary>
        /// Formats by the picture letters: c (short date and, when not midnight, long time), d dd
        /// ddd dddd ddddd dddddd, m mm mmm mmmm (minutes right after an hour), yy yyyy, h hh (12
        /// hours when the picture has an am/pm part), n nn, s ss, z zzz, t tt, am/pm a/p ampm,
        /// / and : (the separators) and quoted literals; anything else is copied.
        /// </summary>
        public static void DateTimeToString(ref string Result, string Format, TDateTime DateTime)
        {
            StringBuilder B = new StringBuilder();
            // A null or empty picture means "c"; depth starts at 0 for the recursion limit.
            AppendDateTime(B, string.IsNullOrEmpty(Format) ? "c" : Format, DateTime, 0);
            Result = B.ToString();
        }

        public static string FormatDateTime(string Format, TDateTime DateTime)
        {
            string Result = null;
            DateTimeToString(ref Result, Format, DateTime);
            return Result;
        }

        static bool HasAmPm(string F)
        {
            string L = F.ToLowerInvariant();
            // The whole picture is searched once, so an am/pm part anywhere, before or after the
            // h, switches every h to 12-hour.
            return L.Contains("am/pm") || L.Contains("a/p") || L.Contains("ampm");
        }

        static int Run(string F, int I, char C)
        {
            // C must be lower case because the text is lowered before comparing: "dDdD" counts 4.
            int N = 0;
            while (I + N < F.Length && char.ToLowerInvariant(F[I + N]) == C) N++;
            return N;
        }

        static void AppendDateTime(StringBuilder B, string F, TDateTime DT, int Depth)
        {
            // Beyond two nested levels nothing is appended, which ends the recursion when a
            // setting such as ShortDateFormat itself holds c or ddddd.
            if (Depth > 2) return;
            DateTime D;
            // A value outside DateTime's range still formats: its fields read from
            // DateTime.MinValue, while c, ddddd, dddddd and t recurse with the original DT.
            try { D = DT.ToDateTime(); } catch (ArgumentException) { D = global::System.DateTime.MinValue; }
            bool Twelve = HasAmPm(F);
            bool AfterHour = false;
            int I = 0;
            while (I < F.Length)
            {
                char C = F[I];
                char L = char.ToLowerInvariant(C);
                if (C == '"' || C == '\'')
                {
                    // Text between matching quotes is copied without them; an unterminated quote
                    // runs to the end of the picture.
                    int End = F.IndexOf(C, I + 1);
                    if (End < 0) End = F.Length;
                    B.Append(F, I + 1, End - I - 1);
                    I = End + 1;
                    continue;
                }
                switch (L)
                {
                    case 'c':
                        AppendDateTime(B, ShortDateFormat, DT, Depth + 1);
                        // The time part is added only when the value has a fraction, so exact
                        // midnight prints the date alone.
                        if (DT.Value - global::System.Math.Truncate(DT.Value) != 0) { B.Append(' '); AppendDateTime(B, LongTimeFormat, DT, Depth + 1); }
                        I++;
                        continue;
                    case 'd':
                    {
                        int N = Run(F, I, 'd');
                        // Runs of 1 to 6 give the day, the padded day, the short and long day
                        // names (indexed by System.DayOfWeek, Sunday 0), the short date and the
                        // long date.
                        if (N == 1) B.Append(D.Day);
                        else if (N == 2) B.Append(D.Day.ToString("00"));
                        else if (N == 3) B.Append(ShortDayNames[(int)D.DayOfWeek]);
                        else if (N == 4) B.Append(LongDayNames[(int)D.DayOfWeek]);
                        else if (N == 5) AppendDateTime(B, ShortDateFormat, DT, Depth + 1);
                        else AppendDateTime(B, LongDateFormat, DT, Depth + 1);
                        // A longer run consumes only 6, so "ddddddd" gives the long date and then
                        // a day number.
                        I += N > 6 ? 6 : N;
                        continue;
                    }
                    case 'm':
                    {
                        int N = Run(F, I, 'm');
                        // The run is capped at 4, so "mmmmm" is the long month name followed by a
                        // one-digit month.
                        if (N > 4) N = 4;
                        // Right after an h, m and mm mean minutes, while mmm and mmmm stay month
                        // names; the flag is cleared only by an m run, so letters such as n
                        // between h and m do not cancel it.
                        if (AfterHour && N <= 2) B.Append(N == 1 ? D.Minute.ToString() : D.Minute.ToString("00"));
                        else if (N == 1) B.Append(D.Month);
                        else if (N == 2) B.Append(D.Month.ToString("00"));
                        else if (N == 3) B.Append(ShortMonthNames[D.Month - 1]);
                        else B.Append(LongMonthNames[D.Month - 1]);
                        AfterHour = false;
                        I += N;
                        continue;
                    }
                    case 'y':
                    {
                        int N = Run(F, I, 'y');
                        // One or two y give the year modulo 100; three or more give four digits
                        // and are consumed whole, so 2024 prints "24" or "2024".
                        B.Append(N <= 2 ? (D.Year % 100).ToString("00") : D.Year.ToString("0000"));
                        I += N;
                        continue;
                    }
                    case 'h':
                    {
                        int N = Run(F, I, 'h');
                        int H = D.Hour;
                        // In 12-hour mode, hour 0 becomes 12 and hour 15 becomes 3.
                        if (Twelve) { H %= 12; if (H == 0) H = 12; }
                        B.Append(N == 1 ? H.ToString() : H.ToString("00"));
                        AfterHour = true;
                        I += N > 2 ? 2 : N;
                        continue;
                    }
                    case 'n':
                    {
                        int N = Run(F, I, 'n');
                        B.Append(N == 1 ? D.Minute.ToString() : D.Minute.ToString("00"));
                        I += N > 2 ? 2 : N;
                        continue;
                    }
                    case 's':
                    {
                        int N = Run(F, I, 's');
                        B.Append(N == 1 ? D.Second.ToString() : D.Second.ToString("00"));
                        I += N > 2 ? 2 : N;
                        continue;
                    }
                    case 'z':
                    {
                        int N = Run(F, I, 'z');
                        // One or two z give the unpadded milliseconds but consume a single z, so
                        // with 7 ms "z" is "7", "zz" is "77" and "zzz" is "007".
                        B.Append(N >= 3 ? D.Millisecond.ToString("000") : D.Millisecond.ToString());
                        I += N >= 3 ? 3 : 1;
                        continue;
                    }
                    case 't':
                    {
                        int N = Run(F, I, 't');
                        // A single t is ShortTimeFormat; tt and longer runs are LongTimeFormat.
                        AppendDateTime(B, N == 1 ? ShortTimeFormat : LongTimeFormat, DT, Depth + 1);
                        I += N > 2 ? 2 : N;
                        continue;
                    }
                    case 'a':
                    {
                        string Rest = F.Substring(I);
                        if (Rest.StartsWith("am/pm", StringComparison.OrdinalIgnoreCase))
                        {
                            string S = D.Hour < 12 ? "am" : "pm";
                            // Only the case of the first letter counts: "Am/pm" writes "AM" or
                            // "PM".
                            B.Append(char.IsUpper(Rest[0]) ? S.ToUpperInvariant() : S);
                            I += 5;
                            continue;
                        }
                        if (Rest.StartsWith("a/p", StringComparison.OrdinalIgnoreCase))
                        {
                            string S = D.Hour < 12 ? "a" : "p";
                            B.Append(char.IsUpper(Rest[0]) ? S.ToUpperInvariant() : S);
                            I += 3;
                            continue;
                        }
                        if (Rest.StartsWith("ampm", StringComparison.OrdinalIgnoreCase))
                        {
                            // ampm writes TimeAMString or TimePMString unchanged.
                            B.Append(D.Hour < 12 ? TimeAMString : TimePMString);
                            I += 4;
                            continue;
                        }
                        // An a that starts none of the three markers falls through and is copied
                        // as is.
                        break;
                    }
                    case '/': B.Append(DateSeparator); I++; continue;
                    case ':': B.Append(TimeSeparator); I++; continue;
                }
                B.Append(C);
                I++;
            }
        }

        public static string DateTimeToStr(TDateTime DateTime) => FormatDateTime("c", DateTime);

        /// <summary>
        /// The provider is not consulted: the unit's own settings apply.
        /// </summary>
        public static string DateTimeToStr(TDateTime DateTime, IFormatProvider Provider) => DateTimeToStr(DateTime);

        public static string DateToStr(TDateTime Date) => FormatDateTime("ddddd", Date);

        public static string TimeToStr(TDateTime Time) => FormatDateTime("tt", Time);

        //-- text to date and time -----------------------------------------------------------------------

        /// <summary>
        /// The order of day, month and year in ShortDateFormat.
        /// </summary>
        static TDateOrder GetDateOrder()
        {
            // The first of d, y or m decides, so "dd.mm.yyyy" gives day-month-year and
            // "yyyy/mm/dd" gives year-month-day; an empty or null setting falls back to
            // month-day-year.
            foreach (char C in (ShortDateFormat ?? "").ToLowerInvariant())
            {
                if (C == 'd') return TDateOrder.doDMY;
                if (C == 'y') return TDateOrder.doYMD;
                if (C == 'm') return TDateOrder.doMDY;
            }
            return TDateOrder.doMDY;
        }

        static bool ScanNumber(string S, ref int Pos, out int Value, out int Digits)
        {
            Value = 0; Digits = 0;
            while (Pos < S.Length && S[Pos] == ' ') Pos++;
            // Leading spaces are skipped. At most 9 digits are read so the value fits in an int,
            // and any tenth digit is left unread.
            while (Pos < S.Length && S[Pos] >= '0' && S[Pos] <= '9' && Digits < 9) { Value = Value * 10 + (S[Pos] - '0'); Pos++; Digits++; }
            return Digits > 0;
        }

        static bool ScanChar(string S, ref int Pos, string C)
        {
            // An empty separator never matches. Only its first character is compared, and spaces
            // before it are skipped unless it is itself a space.
            if (string.IsNullOrEmpty(C)) return false;
            while (Pos < S.Length && S[Pos] == ' ' && C[0] != ' ') Pos++;
            if (Pos < S.Length && S[Pos] == C[0]) { Pos++; return true; }
            return false;
        }

        /// <summary>
        /// Two or three numbers split by DateSeparator in ShortDateFormat's order; two numbers take
        /// the current year, and a year of one or two digits is placed in the century window.
        /// </summary>
        static bool ScanDate(string S, ref int Pos, out TDateTime Date)
        {
            Date = 0;
            // All scanning is on the copy P; Pos is written only once the date has been encoded.
            int P = Pos;
            if (!ScanNumber(S, ref P, out int N1, out _)) return false;
            if (!ScanChar(S, ref P, DateSeparator)) return false;
            if (!ScanNumber(S, ref P, out int N2, out _)) return false;
            int N3 = 0, YDigits = 0;
            bool Three = false;
            // ScanChar moves past spaces even when it fails, so P is restored when no third
            // separator follows, leaving those spaces for whatever is scanned next.
            int Save = P;
            if (ScanChar(S, ref P, DateSeparator))
            {
                if (!ScanNumber(S, ref P, out N3, out YDigits)) return false;
                Three = true;
            }
            else P = Save;
            int Y, M, D;
            int CurrentYear = global::System.DateTime.Now.Year;
            TDateOrder Order = GetDateOrder();
            if (!Three)
            {
                Y = CurrentYear;
                // With two numbers the current year is used, and year-month-day reads like
                // month-day-year: "3/4" is month 3, day 4 under both.
                if (Order == TDateOrder.doDMY) { D = N1; M = N2; } else { M = N1; D = N2; }
            }
            else
            {
                switch (Order)
                {
                    case TDateOrder.doDMY: D = N1; M = N2; Y = N3; break;
                    // A leading year is always taken as written, so "24/5/6" means the year 24.
                    case TDateOrder.doYMD: Y = N1; M = N2; D = N3; YDigits = 4; break;
                    default: M = N1; D = N2; Y = N3; break;
                }
                // With a window of 50 in 2024, Century is 1974: "30" becomes 1930, which is below
                // it and moves to 2030, while "80" stays 1980. A window of 0 simply uses the
                // current century.
                if (YDigits <= 2)
                {
                    int Century = CurrentYear - TwoDigitYearCenturyWindow;
                    Y += Century / 100 * 100;
                    if (TwoDigitYearCenturyWindow > 0 && Y < Century) Y += 100;
                }
            }
            // One trailing separator is accepted, but only after a third number: "5/6/" fails
            // because a third number is then required.
            ScanChar(S, ref P, DateSeparator);
            if (!TryEncodeDate(Y, M, D, out Date)) return false;
            Pos = P;
            return true;
        }

        static bool ScanAmPm(string S, ref int Pos, out int Half)
        {
            Half = -1;
            int P = Pos;
            while (P < S.Length && S[P] == ' ') P++;
            string Rest = S.Substring(P);
            // Within each half the setting comes first, then the fixed marks, so "AM" is consumed
            // whole before "A" could match; the AM half is tried before PM.
            string[][] Marks = { new[] { TimeAMString, "AM", "A" }, new[] { TimePMString, "PM", "P" } };
            for (int H = 0; H < 2; H++)
                foreach (string Mark in Marks[H])
                    if (!string.IsNullOrEmpty(Mark) && Rest.StartsWith(Mark, StringComparison.OrdinalIgnoreCase))
                    {
                        Half = H;
                        // Pos moves only on a match, and then also past the spaces before the
                        // mark.
                        Pos = P + Mark.Length;
                        return true;
                    }
            return false;
        }

        /// <summary>
        /// Hours, then optional minutes, seconds and milliseconds split by TimeSeparator (and '.'
        /// before the milliseconds), with an optional AM/PM mark before or after.
        /// </summary>
        static bool ScanTime(string S, ref int Pos, out TDateTime Time)
        {
            Time = 0;
            int P = Pos;
            // A mark may lead, as in "PM 3:15"; if it does, none is looked for after the time.
            bool PreMark = ScanAmPm(S, ref P, out int Half);
            // Only the hour is required: "3" alone parses as 3:00.
            if (!ScanNumber(S, ref P, out int H, out _)) return false;
            int N = 0, Sec = 0, MSec = 0;
            if (ScanChar(S, ref P, TimeSeparator))
            {
                if (!ScanNumber(S, ref P, out N, out _)) return false;
                if (ScanChar(S, ref P, TimeSeparator))
                {
                    if (!ScanNumber(S, ref P, out Sec, out _)) return false;
                    // The fraction is read as a whole count of milliseconds, so ".5" gives 5 ms
                    // and ".500" gives 500.
                    if (ScanChar(S, ref P, DecimalSeparator) || ScanChar(S, ref P, "."))
                        if (!ScanNumber(S, ref P, out MSec, out _)) return false;
                }
            }
            if (!PreMark) ScanAmPm(S, ref P, out Half);
            if (Half >= 0)
            {
                // With a mark the hour must be 1..12; 12 AM becomes 0, 12 PM stays 12 and 3 PM
                // becomes 15.
                if (H == 0 || H > 12) return false;
                if (H == 12) H = 0;
                if (Half == 1) H += 12;
            }
            // Range checks for minutes, seconds and milliseconds happen only here, so "3:75" is
            // read fully and then rejected.
            if (!TryEncodeTime(H, N, Sec, MSec, out Time)) return false;
            Pos = P;
            return true;
        }

        static bool AtEnd(string S, int Pos)
        {
            while (Pos < S.Length && S[Pos] == ' ') Pos++;
            return Pos >= S.Length;
        }

        public static bool TryStrToDate(string S, out TDateTime Value)
        {
            int Pos = 0;
            S = S ?? "";
            return ScanDate(S, ref Pos, out Value) && AtEnd(S, Pos);
        }

        public static bool TryStrToTime(string S, out TDateTime Value)
        {
            int Pos = 0;
            S = S ?? "";
            return ScanTime(S, ref Pos, out Value) && AtEnd(S, Pos);
        }

        /// <summary>
        /// A date, a time, or a date followed by a time.
        /// </summary>
        public static bool TryStrToDateTime(string S, out TDateTime Value)
        {
            S = S ?? "";
            int Pos = 0;
            Value = 0;
            if (ScanDate(S, ref Pos, out TDateTime Date))
            {
                if (AtEnd(S, Pos)) { Value = Date; return true; }
                // A date followed by anything but a valid time fails outright; the time-only
                // attempt below is made only when no date could be read.
                if (!ScanTime(S, ref Pos, out TDateTime Time) || !AtEnd(S, Pos)) return false;
                // For a negative date the time is subtracted, matching DateTimeToTimeStamp: -1
                // with 6:00 gives -1.25.
                Value = Date.Value < 0 ? Date.Value - Time.Value : Date.Value + Time.Value;
                return true;
            }
            Pos = 0;
            return ScanTime(S, ref Pos, out Value) && AtEnd(S, Pos);
        }

        static EConvertError DateError(string Key, string S) => new EConvertError(Format(Elrevia.Delphi.System.Unit.bft(typeof(SysConst.Unit), Key), new object[] { S }));

        /// <summary>
        /// The Str forms raise EConvertError with the failing text whenever their Try form returns
        /// false.
        /// </summary>
        public static TDateTime StrToDate(string S) => TryStrToDate(S, out TDateTime V) ? V : throw DateError(SysConst.Unit.SInvalidDate, S);

        public static TDateTime StrToTime(string S) => TryStrToTime(S, out TDateTime V) ? V : throw DateError(SysConst.Unit.SInvalidTime, S);

        public static TDateTime StrToDateTime(string S) => TryStrToDateTime(S, out TDateTime V) ? V : throw DateError(SysConst.Unit.SInvalidDateTime, S);
    }
}
