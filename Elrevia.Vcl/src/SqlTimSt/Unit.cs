/*
 * Registers a custom variant type for SQL timestamps and wraps timestamp values in objects. It
 * also keeps two-entry step and adjustment tables for months, hours, minutes and seconds. The
 * static constructor fills those tables, runs the class constructors of the units this code
 * depends on, and finally registers the variant type. It stores the returned type code in
 * FVarType, which VarSQLTimeStamp then reports.
 */
namespace Elrevia.Vcl.SqlTimSt
{
    using Elrevia.Delphi;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl;
    using Elrevia.Vcl.Classes;
    using Elrevia.Vcl.DateUtils;
    using Elrevia.Vcl.Math;
    using Elrevia.Vcl.SysUtils;
    using Elrevia.Vcl.Types;
    using Elrevia.Vcl.TypInfo;
    using Elrevia.Vcl.Variants;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public class Unit
    {
        internal static readonly int[] IncrementAmount;

        internal static readonly int[] AdjustMonthAmt;

        internal static readonly int[] AdjustHoursAmt;

        internal static readonly int[] AdjustMinutesAmt;

        internal static readonly int[] AdjustSecondsAmt;

        /// <summary>
        /// Set once by RegisterSqlTimeStampVariant; it keeps its default of 0 until that call has
        /// run.
        /// </summary>
        internal static  int FVarType;

        static Unit()
        {
            // A forward step of 1 and a backward step of -1.
            int[]  TempArray50 = new int[] { 1, -1 };
            IncrementAmount = ((int[]) TempArray50.Clone());
            // Each adjustment table holds the negative and the positive size of one unit, such as
            // 12 months or 24 hours.
            int[]  TempArray51 = new int[] { -12, 12 };
            AdjustMonthAmt = ((int[]) TempArray51.Clone());
            int[]  TempArray52 = new int[] { -24, 24 };
            AdjustHoursAmt = ((int[]) TempArray52.Clone());
            int[]  TempArray53 = new int[] { -60, 60 };
            AdjustMinutesAmt = ((int[]) TempArray53.Clone());
            int[]  TempArray54 = new int[] { -60, 60 };
            AdjustSecondsAmt = ((int[]) TempArray54.Clone());
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Variants.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBConsts.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysUtils.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DateUtils.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Math.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.TypInfo.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Types.Unit).TypeHandle);
            // Runs after the Variants unit's class constructor above, so that unit has finished
            // its own setup before the registration call.
            RegisterSqlTimeStampVariant();
        }

        /// <summary>
        /// Overwrites whatever aDest held with the timestamp.
        /// </summary>
        public static  void VarSQLTimeStampCreate([Elrevia.Vcl.Variants.Variant] ref object aDest, [In] TSQLTimeStamp ASQLTimeStamp)
        {
            aDest = ASQLTimeStamp;
        }

        [return: Elrevia.Vcl.Variants.Variant]
        public static object VarSQLTimeStampCreate([In] TSQLTimeStamp ASQLTimeStamp)
        {
            // Starts as null and is replaced by the ref overload before it is returned.
            object  Result = default(object);

            VarSQLTimeStampCreate(ref Result, ASQLTimeStamp);
            return Result;
        }

        public static int VarSQLTimeStamp()
        {
            return FVarType;
        }

        public static void RegisterSqlTimeStampVariant()
        {
            // Keeps the code returned for TSQLTimeStamp so that later calls to VarSQLTimeStamp can
            // return it without registering the type again.
            FVarType = Elrevia.Vcl.Variants.Unit.RegisterCustomVariantType(typeof(TSQLTimeStamp));
        }
    }
}
