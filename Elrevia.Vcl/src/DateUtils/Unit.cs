/*
 * Supplies date constants: the lengths of a normal and a leap year, average month and year
 * lengths, a seven-entry day map and the Julian-to-modified-Julian offset, along with a
 * days-in-month lookup. The static constructor sets these values, runs the class constructors of
 * the units this code depends on, and then calls an empty hook.
 */
namespace Elrevia.Vcl.DateUtils
{
    using Elrevia.Delphi;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl;
    using Elrevia.Vcl.Math;
    using Elrevia.Vcl.RTLConsts;
    using Elrevia.Vcl.SysConst;
    using Elrevia.Vcl.SysUtils;
    using Elrevia.Vcl.Types;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public class Unit
    {
        public static readonly ushort[] DaysPerYear;

        public static double ApproxDaysPerMonth;

        public static double ApproxDaysPerYear;

        internal static readonly ushort[] CDayMap;

        internal static TDateTime CJDToMJDOffset;

        static Unit()
        {
            ushort[]  TempArray92 = new ushort[] { 365, 366 };
            DaysPerYear = ((ushort[]) TempArray92.Clone());
            // 365.25 days a year divided by 12 months gives 30.4375.
            ApproxDaysPerMonth = 30.4375D;
            ApproxDaysPerYear = 365.25D;
            // Position 0 maps to 7 and positions 1 to 6 map to themselves.
            ushort[]  TempArray93 = new ushort[] { 7, 1, 2, 3, 4, 5, 6 };
            CDayMap = ((ushort[]) TempArray93.Clone());
            // Subtracting this from a Julian date gives a modified Julian date.
            CJDToMJDOffset = (TDateTime) 2400000.5D;
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysUtils.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Types.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Math.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysConst.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.RTLConsts.Unit).TypeHandle);
            EmptyDateInit();
        }

        /// <summary>
        /// Picks row 1 only for February in a leap year and row 0 otherwise, then column AMonth -
        /// 1, so AMonth must be 1 to 12. For example, 2024 and 2 read row 1, index 1, and for any
        /// other month IsLeapYear is never called.
        /// </summary>
        public static ushort DaysInAMonth([In] ushort AYear, [In] ushort AMonth)
        {
            return Elrevia.Vcl.SysUtils.Unit.MonthDays[(AMonth == 2 && Elrevia.Vcl.SysUtils.Unit.IsLeapYear(AYear)) ? 1 : 0][AMonth - 1];
        }

        /// <summary>
        /// Has no body and is the last step of the static constructor.
        /// </summary>
        public static  void EmptyDateInit()
        {
        }
    }
}
