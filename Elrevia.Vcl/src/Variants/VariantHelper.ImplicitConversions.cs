using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Delphi.System.Assemblies;
using Elrevia.Vcl;

using Microsoft.CSharp;
using Microsoft.Win32;
using SF = System.String;
using Unit = Elrevia.Delphi.System.Unit;
using Variant = System.Object;
namespace Elrevia.Vcl
{
namespace Variants
{
/// <summary>VariantHelper implements support for Variant records and several user-accessible support routines.</summary>
/// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/class[@name="VariantHelper"]/*'/>
public partial class VariantHelper : TClassHelperBase {

    /// <summary> Is ALeft variant inequal ARight variant </summary>

    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_NotEqual"]/*'/>
    public static bool op_Inequality([In(), Variant()] Variant ALeft, [In(), Variant()] Variant ARight)
    {
        // The switch dispatches on the class FindSimpleType picks for the pair, and st1 and st2
        // receive a code for each operand. Branches that call an error routine still set Result to
        // false, and that is returned if the routine returns.
        bool Result = false;

        int st1 = 0;
        int st2 = 0;
        switch (FindSimpleType(ALeft, ARight, out st1, out st2))
        {
            case TSimpleType.stErr:
            {
                VarInvalidOpError("NotEqual", st1, st2);
                Result = false;
                break;
            }
            case TSimpleType.stEmp:
            {
                // In this branch code 0 ranks below every other code and equals only another 0.
                // For example, st1 = 0 with st2 = 3 is unequal, while st1 = st2 = 0 is equal.
                Result = (st1 != 0 || st2 != 0) ? true : false;
                break;
            }
            case TSimpleType.stNul:
            {
                Result = false;
                // Under ncrError the break is skipped and VarInvalidNullOpError runs. Under
                // ncrLoose, code 1 ranks below every other code. Under any other rule, every
                // comparison in this branch is false, NotEqual included.
                if (NullEqualityRule != TNullCompareRule.ncrError)
                {
                    if (NullEqualityRule == TNullCompareRule.ncrLoose)
                    {
                        // Under the loose rule, code 1 equals only another 1, so st1 = 1 with st2
                        // = 3 is unequal.
                        Result = (st1 != 1 || st2 != 1) ? true : false;
                    }
                    break;
                }
                VarInvalidNullOpError("NotEqual");
                break;
            }
            case TSimpleType.stBoo:
            {
                try
                {
                    Result = ! (ToBoolean(ALeft) == ToBoolean(ARight));
                }
                catch (Exception InnerException1)
                {
                    // A thrown object that does not derive from Exception reaches this catch
                    // wrapped in RuntimeWrappedException. Unwrapping it keeps
                    // Elrevia.Delphi.System.Unit.CurrentException equal to what was actually thrown while the fallback
                    // runs.
                    object deferredException1027 = InnerException1 is RuntimeWrappedException ? ((RuntimeWrappedException)InnerException1).WrappedException : InnerException1;
                    Elrevia.Delphi.System.Unit.CurrentException = deferredException1027;
                    // If ToBoolean fails on either side, the pair is compared as Int32 instead.
                    // Elrevia.Delphi.System.Unit.CurrentException holds the caught object only for the duration of that
                    // call.
                    Result = NotEqualInt32(ALeft, ARight);
                    Elrevia.Delphi.System.Unit.CurrentException = null;
                }
                break;
            }
            case TSimpleType.stI32:
            {
                Result = NotEqualInt32(ALeft, ARight);
                break;
            }
            case TSimpleType.stU32:
            {
                Result = NotEqualUInt32(ALeft, ARight);
                break;
            }
            case TSimpleType.stI64:
            {
                Result = NotEqualInt64(ALeft, ARight);
                break;
            }
            case TSimpleType.stU64:
            {
                Result = NotEqualUInt64(ALeft, ARight);
                break;
            }
            case TSimpleType.stDec:
            {
                Result = NotEqualDecimal(ALeft, ARight);
                break;
            }
            case TSimpleType.stDtm:
            {
                try
                {
                    // Dates compare as DateTime. If either side fails to convert, NotEqualVariant
                    // decides instead.
                    Result = ToDateTime(ALeft) != ToDateTime(ARight);
                }
                catch (Exception InnerException2)
                {
                    object deferredException1028 = InnerException2 is RuntimeWrappedException ? ((RuntimeWrappedException)InnerException2).WrappedException : InnerException2;
                    Elrevia.Delphi.System.Unit.CurrentException = deferredException1028;
                    Result = NotEqualVariant(ALeft, ARight);
                    Elrevia.Delphi.System.Unit.CurrentException = null;
                }
                break;
            }
            case TSimpleType.stDbl:
            case TSimpleType.stStr:
            {
                Result = NotEqualVariant(ALeft, ARight);
                break;
            }
            case TSimpleType.stObj:
            {
                TVariantRelationship rel = default;
                // The order matters here. A unified comparison wins first, then a type's own
                // op_Inequality found by FindBinaryMethodInvoke, then the generic NotEqualVariant,
                // and finally the negated op_Equality.
                if (FindUnifiedCompare(ALeft, ARight, out rel))
                {
                    // Any relationship other than vrEqual counts as unequal.
                    Result = rel != TVariantRelationship.vrEqual;
                }
                else
                {
                    if (!FindBinaryMethodInvoke(ALeft, ARight, new string[] {"op_Inequality"}, out Result))
                    {
                        try
                        {
                            Result = NotEqualVariant(ALeft, ARight);
                        }
                        catch (Exception InnerException3)
                        {
                            object deferredException1029 = InnerException3 is RuntimeWrappedException ? ((RuntimeWrappedException)InnerException3).WrappedException : InnerException3;
                            Elrevia.Delphi.System.Unit.CurrentException = deferredException1029;
                            try
                            {
                                // The last resort negates op_Equality, which runs its own full
                                // dispatch. If that also throws, UnhandledOperationException
                                // receives this second exception rather than the first, and the
                                // result is false when it returns.
                                Result = !op_Equality(ALeft, ARight);
                            }
                            catch (Exception InnerException4)
                            {
                                Elrevia.Delphi.System.Unit.CurrentException = InnerException4;
                                Exception E = InnerException4;
                                UnhandledOperationException(E, "NotEqual", ALeft, ARight);
                                Result = false;
                                Elrevia.Delphi.System.Unit.CurrentException = null;
                            }
                            Elrevia.Delphi.System.Unit.CurrentException = null;
                        }
                    }
                }
                break;
            }
        }
        return Result;
    }

    /// <summary> Is ALeft variant less than ARight variant </summary>

    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_LessThan"]/*'/>
    public static bool op_LessThan([In(), Variant()] Variant ALeft, [In(), Variant()] Variant ARight)
    {
        // Unlike the or-equal forms, the last branch has no catch around LessThanVariant, so its
        // failures reach the caller. op_LessThanOrEqual relies on this when it calls this method
        // inside its own catch.
        bool Result = false;

        int st1 = 0;
        int st2 = 0;
        switch (FindSimpleType(ALeft, ARight, out st1, out st2))
        {
            case TSimpleType.stErr:
            {
                VarInvalidOpError("LessThan", st1, st2);
                Result = false;
                break;
            }
            case TSimpleType.stEmp:
            {
                // Code 0 sorts first: st1 = 0 with st2 = 3 gives true, and two 0 codes give false.
                Result = (st1 == 0 && st2 != 0) ? true : false;
                break;
            }
            case TSimpleType.stNul:
            {
                Result = false;
                if (NullEqualityRule != TNullCompareRule.ncrError)
                {
                    if (NullEqualityRule == TNullCompareRule.ncrLoose)
                    {
                        // Under the loose rule, code 1 sorts first in the same way: st1 = 1 with
                        // st2 = 3 gives true.
                        Result = (st1 == 1 && st2 != 1) ? true : false;
                    }
                    break;
                }
                VarInvalidNullOpError("LessThan");
                break;
            }
            case TSimpleType.stBoo:
            {
                try
                {
                    // Booleans compare as 0 and 1, so false is less than true.
                    Result = (int)(ToBoolean(ALeft) ? 1 : 0) < (int)(ToBoolean(ARight) ? 1 : 0);
                }
                catch (Exception InnerException1)
                {
                    object deferredException1030 = InnerException1 is RuntimeWrappedException ? ((RuntimeWrappedException)InnerException1).WrappedException : InnerException1;
                    Elrevia.Delphi.System.Unit.CurrentException = deferredException1030;
                    Result = LessThanInt32(ALeft, ARight);
                    Elrevia.Delphi.System.Unit.CurrentException = null;
                }
                break;
            }
            case TSimpleType.stI32:
            {
                Result = LessThanInt32(ALeft, ARight);
                break;
            }
            case TSimpleType.stU32:
            {
                Result = LessThanUInt32(ALeft, ARight);
                break;
            }
            case TSimpleType.stI64:
            {
                Result = LessThanInt64(ALeft, ARight);
                break;
            }
            case TSimpleType.stU64:
            {
                Result = LessThanUInt64(ALeft, ARight);
                break;
            }
            case TSimpleType.stDec:
            {
                Result = LessThanDecimal(ALeft, ARight);
                break;
            }
            case TSimpleType.stDtm:
            {
                try
                {
                    Result = ToDateTime(ALeft) < ToDateTime(ARight);
                }
                catch (Exception InnerException2)
                {
                    object deferredException1031 = InnerException2 is RuntimeWrappedException ? ((RuntimeWrappedException)InnerException2).WrappedException : InnerException2;
                    Elrevia.Delphi.System.Unit.CurrentException = deferredException1031;
                    Result = LessThanVariant(ALeft, ARight);
                    Elrevia.Delphi.System.Unit.CurrentException = null;
                }
                break;
            }
            case TSimpleType.stDbl:
            case TSimpleType.stStr:
            {
                Result = LessThanVariant(ALeft, ARight);
                break;
            }
            case TSimpleType.stObj:
            {
                TVariantRelationship rel = default;
                if (FindUnifiedCompare(ALeft, ARight, out rel))
                {
                    // Only vrLessThan gives true; vrEqual and every other relationship give false.
                    Result = rel == TVariantRelationship.vrLessThan;
                }
                else
                {
                    if (!FindBinaryMethodInvoke(ALeft, ARight, new string[] {"op_LessThan"}, out Result))
                    {
                        Result = LessThanVariant(ALeft, ARight);
                    }
                }
                break;
            }
        }
        return Result;
    }

    /// <summary> Is ALeft variant less than or equal ARight variant </summary>

    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_LessThanOrEqual"]/*'/>
    public static bool op_LessThanOrEqual([In(), Variant()] Variant ALeft, [In(), Variant()] Variant ARight)
    {
        bool Result = false;

        int st1 = 0;
        int st2 = 0;
        switch (FindSimpleType(ALeft, ARight, out st1, out st2))
        {
            case TSimpleType.stErr:
            {
                VarInvalidOpError("LessThanOrEqual", st1, st2);
                Result = false;
                break;
            }
            case TSimpleType.stEmp:
            {
                // The result is true whenever the left code is 0, including when both codes are 0.
                Result = st1 == 0;
                break;
            }
            case TSimpleType.stNul:
            {
                Result = false;
                if (NullEqualityRule != TNullCompareRule.ncrError)
                {
                    if (NullEqualityRule == TNullCompareRule.ncrLoose)
                    {
                        // Under the loose rule the result is true whenever the left code is 1,
                        // including when both codes are 1.
                        Result = st1 == 1;
                    }
                    break;
                }
                VarInvalidNullOpError("LessThanOrEqual");
                break;
            }
            case TSimpleType.stBoo:
            {
                try
                {
                    Result = (int)(ToBoolean(ALeft) ? 1 : 0) <= (int)(ToBoolean(ARight) ? 1 : 0);
                }
                catch (Exception InnerException1)
                {
                    object deferredException1032 = InnerException1 is RuntimeWrappedException ? ((RuntimeWrappedException)InnerException1).WrappedException : InnerException1;
                    Elrevia.Delphi.System.Unit.CurrentException = deferredException1032;
                    Result = LessThanOrEqualInt32(ALeft, ARight);
                    Elrevia.Delphi.System.Unit.CurrentException = null;
                }
                break;
            }
            case TSimpleType.stI32:
            {
                Result = LessThanOrEqualInt32(ALeft, ARight);
                break;
            }
            case TSimpleType.stU32:
            {
                Result = LessThanOrEqualUInt32(ALeft, ARight);
                break;
            }
            case TSimpleType.stI64:
            {
                Result = LessThanOrEqualInt64(ALeft, ARight);
                break;
            }
            case TSimpleType.stU64:
            {
                Result = LessThanOrEqualUInt64(ALeft, ARight);
                break;
            }
            case TSimpleType.stDec:
            {
                Result = LessThanOrEqualDecimal(ALeft, ARight);
                break;
            }
            case TSimpleType.stDtm:
            {
                try
                {
                    Result = ToDateTime(ALeft) <= ToDateTime(ARight);
                }
                catch (Exception InnerException2)
                {
                    object deferredException1033 = InnerException2 is RuntimeWrappedException ? ((RuntimeWrappedException)InnerException2).WrappedException : InnerException2;
                    Elrevia.Delphi.System.Unit.CurrentException = deferredException1033;
                    Result = LessThanOrEqualVariant(ALeft, ARight);
                    Elrevia.Delphi.System.Unit.CurrentException = null;
                }
                break;
            }
            case TSimpleType.stDbl:
            case TSimpleType.stStr:
            {
                Result = LessThanOrEqualVariant(ALeft, ARight);
                break;
            }
            case TSimpleType.stObj:
            {
                TVariantRelationship rel = default;
                if (FindUnifiedCompare(ALeft, ARight, out rel))
                {
                    // Both vrEqual and vrLessThan count, and anything else gives false.
                    Result = rel == TVariantRelationship.vrEqual || rel == TVariantRelationship.vrLessThan;
                }
                else
                {
                    if (!FindBinaryMethodInvoke(ALeft, ARight, new string[] {"op_LessThanOrEqual"}, out Result))
                    {
                        try
                        {
                            Result = LessThanOrEqualVariant(ALeft, ARight);
                        }
                        catch (Exception InnerException3)
                        {
                            object deferredException1034 = InnerException3 is RuntimeWrappedException ? ((RuntimeWrappedException)InnerException3).WrappedException : InnerException3;
                            Elrevia.Delphi.System.Unit.CurrentException = deferredException1034;
                            try
                            {
                                // The result is composed from op_LessThan and op_Equality, each
                                // re-running the full dispatch. op_Equality runs only when
                                // op_LessThan returns false.
                                Result = op_LessThan(ALeft, ARight) || op_Equality(ALeft, ARight);
                            }
                            catch (Exception InnerException4)
                            {
                                Elrevia.Delphi.System.Unit.CurrentException = InnerException4;
                                Exception E = InnerException4;
                                // UnhandledOperationException receives the exception from the
                                // composed attempt, not the one from LessThanOrEqualVariant.
                                UnhandledOperationException(E, "LessThanOrEqual", ALeft, ARight);
                                Result = false;
                                Elrevia.Delphi.System.Unit.CurrentException = null;
                            }
                            Elrevia.Delphi.System.Unit.CurrentException = null;
                        }
                    }
                }
                break;
            }
        }
        return Result;
    }

    /// <summary> Is ALeft variant greater than ARight variant </summary>

    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_GreaterThan"]/*'/>
    public static bool op_GreaterThan([In(), Variant()] Variant ALeft, [In(), Variant()] Variant ARight)
    {
        bool Result = false;

        int st1 = 0;
        int st2 = 0;
        switch (FindSimpleType(ALeft, ARight, out st1, out st2))
        {
            case TSimpleType.stErr:
            {
                VarInvalidOpError("GreaterThan", st1, st2);
                Result = false;
                break;
            }
            case TSimpleType.stEmp:
            {
                // Any code other than 0 is greater than code 0: st1 = 3 with st2 = 0 gives true,
                // and two 0 codes give false.
                Result = (st1 != 0 && st2 == 0) ? true : false;
                break;
            }
            case TSimpleType.stNul:
            {
                Result = false;
                if (NullEqualityRule != TNullCompareRule.ncrError)
                {
                    if (NullEqualityRule == TNullCompareRule.ncrLoose)
                    {
                        // Under the loose rule, any code other than 1 is greater than code 1.
                        Result = (st1 != 1 && st2 == 1) ? true : false;
                    }
                    break;
                }
                VarInvalidNullOpError("GreaterThan");
                break;
            }
            case TSimpleType.stBoo:
            {
                try
                {
                    // Booleans compare as 0 and 1, so true is greater than false.
                    Result = (int)(ToBoolean(ALeft) ? 1 : 0) > (int)(ToBoolean(ARight) ? 1 : 0);
                }
                catch (Exception InnerException1)
                {
                    object deferredException1035 = InnerException1 is RuntimeWrappedException ? ((RuntimeWrappedException)InnerException1).WrappedException : InnerException1;
                    Elrevia.Delphi.System.Unit.CurrentException = deferredException1035;
                    Result = GreaterThanInt32(ALeft, ARight);
                    Elrevia.Delphi.System.Unit.CurrentException = null;
                }
                break;
            }
            case TSimpleType.stI32:
            {
                Result = GreaterThanInt32(ALeft, ARight);
                break;
            }
            case TSimpleType.stU32:
            {
                Result = GreaterThanUInt32(ALeft, ARight);
                break;
            }
            case TSimpleType.stI64:
            {
                Result = GreaterThanInt64(ALeft, ARight);
                break;
            }
            case TSimpleType.stU64:
            {
                Result = GreaterThanUInt64(ALeft, ARight);
                break;
            }
            case TSimpleType.stDec:
            {
                Result = GreaterThanDecimal(ALeft, ARight);
                break;
            }
            case TSimpleType.stDtm:
            {
                try
                {
                    Result = ToDateTime(ALeft) > ToDateTime(ARight);
                }
                catch (Exception InnerException2)
                {
                    object deferredException1036 = InnerException2 is RuntimeWrappedException ? ((RuntimeWrappedException)InnerException2).WrappedException : InnerException2;
                    Elrevia.Delphi.System.Unit.CurrentException = deferredException1036;
                    Result = GreaterThanVariant(ALeft, ARight);
                    Elrevia.Delphi.System.Unit.CurrentException = null;
                }
                break;
            }
            case TSimpleType.stDbl:
            case TSimpleType.stStr:
            {
                Result = GreaterThanVariant(ALeft, ARight);
                break;
            }
            case TSimpleType.stObj:
            {
                TVariantRelationship rel = default;
                if (FindUnifiedCompare(ALeft, ARight, out rel))
                {
                    // Only vrGreaterThan gives true.
                    Result = rel == TVariantRelationship.vrGreaterThan;
                }
                else
                {
                    if (!FindBinaryMethodInvoke(ALeft, ARight, new string[] {"op_GreaterThan"}, out Result))
                    {
                        // There is no catch here, so a failure in GreaterThanVariant reaches the
                        // caller. op_GreaterThanOrEqual calls this method inside its own catch.
                        Result = GreaterThanVariant(ALeft, ARight);
                    }
                }
                break;
            }
        }
        return Result;
    }

    /// <summary> Is ALeft variant greater than or equal ARight variant </summary>

    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_GreaterThanOrEqual"]/*'/>
    public static bool op_GreaterThanOrEqual([In(), Variant()] Variant ALeft, [In(), Variant()] Variant ARight)
    {
        bool Result = false;

        int st1 = 0;
        int st2 = 0;
        switch (FindSimpleType(ALeft, ARight, out st1, out st2))
        {
            case TSimpleType.stErr:
            {
                VarInvalidOpError("GreaterThanOrEqual", st1, st2);
                Result = false;
                break;
            }
            case TSimpleType.stEmp:
            {
                // The result is true whenever the right code is 0, including when both codes are
                // 0.
                Result = st2 == 0;
                break;
            }
            case TSimpleType.stNul:
            {
                Result = false;
                if (NullEqualityRule != TNullCompareRule.ncrError)
                {
                    if (NullEqualityRule == TNullCompareRule.ncrLoose)
                    {
                        // Under the loose rule the result is true whenever the right code is 1.
                        Result = st2 == 1;
                    }
                    break;
                }
                VarInvalidNullOpError("GreaterThanOrEqual");
                break;
            }
            case TSimpleType.stBoo:
            {
                try
                {
                    Result = (int)(ToBoolean(ALeft) ? 1 : 0) >= (int)(ToBoolean(ARight) ? 1 : 0);
                }
                catch (Exception InnerException1)
                {
                    object deferredException1037 = InnerException1 is RuntimeWrappedException ? ((RuntimeWrappedException)InnerException1).WrappedException : InnerException1;
                    Elrevia.Delphi.System.Unit.CurrentException = deferredException1037;
                    Result = GreaterThanOrEqualInt32(ALeft, ARight);
                    Elrevia.Delphi.System.Unit.CurrentException = null;
                }
                break;
            }
            case TSimpleType.stI32:
            {
                Result = GreaterThanOrEqualInt32(ALeft, ARight);
                break;
            }
            case TSimpleType.stU32:
            {
                Result = GreaterThanOrEqualUInt32(ALeft, ARight);
                break;
            }
            case TSimpleType.stI64:
            {
                Result = GreaterThanOrEqualInt64(ALeft, ARight);
                break;
            }
            case TSimpleType.stU64:
            {
                Result = GreaterThanOrEqualUInt64(ALeft, ARight);
                break;
            }
            case TSimpleType.stDec:
            {
                Result = GreaterThanOrEqualDecimal(ALeft, ARight);
                break;
            }
            case TSimpleType.stDtm:
            {
                try
                {
                    Result = ToDateTime(ALeft) >= ToDateTime(ARight);
                }
                catch (Exception InnerException2)
                {
                    object deferredException1038 = InnerException2 is RuntimeWrappedException ? ((RuntimeWrappedException)InnerException2).WrappedException : InnerException2;
                    Elrevia.Delphi.System.Unit.CurrentException = deferredException1038;
                    Result = GreaterThanOrEqualVariant(ALeft, ARight);
                    Elrevia.Delphi.System.Unit.CurrentException = null;
                }
                break;
            }
            case TSimpleType.stDbl:
            case TSimpleType.stStr:
            {
                Result = GreaterThanOrEqualVariant(ALeft, ARight);
                break;
            }
            case TSimpleType.stObj:
            {
                TVariantRelationship rel = default;
                if (FindUnifiedCompare(ALeft, ARight, out rel))
                {
                    // vrEqual and vrGreaterThan give true; every other relationship gives false.
                    switch (rel)
                    {
                        case TVariantRelationship.vrEqual:
                        case TVariantRelationship.vrGreaterThan:
                            Result = true;
                            break;
                        default:
                            Result = false;
                            break;
                    }
                }
                else
                {
                    if (!FindBinaryMethodInvoke(ALeft, ARight, new string[] {"op_GreaterThanOrEqual"}, out Result))
                    {
                        try
                        {
                            Result = GreaterThanOrEqualVariant(ALeft, ARight);
                        }
                        catch (Exception InnerException3)
                        {
                            object deferredException1039 = InnerException3 is RuntimeWrappedException ? ((RuntimeWrappedException)InnerException3).WrappedException : InnerException3;
                            Elrevia.Delphi.System.Unit.CurrentException = deferredException1039;
                            try
                            {
                                // The result is composed from op_GreaterThan and op_Equality, each
                                // re-running the full dispatch. op_Equality runs only when
                                // op_GreaterThan returns false.
                                Result = op_GreaterThan(ALeft, ARight) || op_Equality(ALeft, ARight);
                            }
                            catch (Exception InnerException4)
                            {
                                Elrevia.Delphi.System.Unit.CurrentException = InnerException4;
                                Exception E = InnerException4;
                                // UnhandledOperationException receives the exception from the
                                // composed attempt, not the one from GreaterThanOrEqualVariant.
                                UnhandledOperationException(E, "GreaterThanOrEqual", ALeft, ARight);
                                Result = false;
                                Elrevia.Delphi.System.Unit.CurrentException = null;
                            }
                            Elrevia.Delphi.System.Unit.CurrentException = null;
                        }
                    }
                }
                break;
            }
        }
        return Result;
    }


    // Implicit conversion methods

    /// <summary>Defines an implicit conversion from DBNull to Variant</summary>
    /// <param name="AValue">DBNull type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_DBNull_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.DBNull AValue) => AValue;

    /// <summary>Defines an implicit conversion from Int16 type to Variant</summary>
    /// <param name="AValue">Int16 type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Int16_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.Int16 AValue) => AValue;

    /// <summary>Defines an implicit conversion from Int32 type to Variant</summary>
    /// <param name="AValue">Int32 type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Int32_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.Int32 AValue) => AValue;

    /// <summary>Defines an implicit conversion from Single type to Variant</summary>
    /// <param name="AValue">Single type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Single_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.Single AValue) => AValue;

    /// <summary>Defines an implicit conversion from Double type to Variant</summary>
    /// <param name="AValue">Double type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Double_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.Double AValue) => AValue;

    /// <summary>Defines an implicit conversion from DateTime type to Variant</summary>
    /// <param name="AValue">DateTime type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_DateTime_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.DateTime AValue) => AValue;

    /// <summary>Defines an implicit conversion from string type to Variant</summary>
    /// <param name="AValue">string type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_string_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] SF AValue) => AValue;

    /// <summary>Defines an implicit conversion from Boolean type to Variant</summary>
    /// <param name="AValue">Boolean type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Boolean_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.Boolean AValue) => AValue;

    /// <summary>Defines an implicit conversion from Decimal type to Variant</summary>
    /// <param name="AValue">Decimal type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Decimal_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.Decimal AValue) => AValue;

    /// <summary>Defines an implicit conversion from SByte type to Variant</summary>
    /// <param name="AValue">SByte type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_SByte_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.SByte AValue) => AValue;

    /// <summary>Defines an implicit conversion from Byte type to Variant</summary>
    /// <param name="AValue">Byte type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Byte_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.Byte AValue) => AValue;

    /// <summary>Defines an implicit conversion from UInt16 type to Variant</summary>
    /// <param name="AValue">UInt16 type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_UInt16_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.UInt16 AValue) => AValue;

    /// <summary>Defines an implicit conversion from UInt32 type to Variant</summary>
    /// <param name="AValue">UInt32 type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_UInt32_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.UInt32 AValue) => AValue;

    /// <summary>Defines an implicit conversion from Int64 type to Variant</summary>
    /// <param name="AValue">Int64 type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Int64_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.Int64 AValue) => AValue;

    /// <summary>Defines an implicit conversion from UInt64 type to Variant</summary>
    /// <param name="AValue">UInt64 type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_UInt64_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.UInt64 AValue) => AValue;

    /// <summary>Defines an implicit conversion from Char type to Variant</summary>
    /// <param name="AValue">Char type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Char_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.Char AValue) => AValue;

    /// <summary>Defines an implicit conversion from Currency type to Variant</summary>
    /// <param name="AValue">Currency type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Change_Currency_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] Elrevia.Delphi.System.Currency AValue) => AValue;

    /// <summary>Defines an implicit conversion from TDateTime type to Variant</summary>
    /// <param name="AValue">TDateTime type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Change_TDateTime_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] Elrevia.Delphi.System.TDateTime AValue) => AValue;

    /// <summary>Defines an implicit conversion from Extended type to Variant</summary>
    /// <param name="AValue">Extended type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_TDoubleSingleRecord_To_Variant"]/*'/>
    [return: Variant]
    public static Variant ImplicitFromExtended([In(), Extended()] double AValue) => AValue;

    /// <summary>Defines an implicit conversion from array[] of Byte type to Variant</summary>
    /// <param name="AValue">array[] of Byte type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_ByteArray_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] System.Byte[] AValue) => AValue;

    /// <summary>Defines an implicit conversion from AnsiString type to Variant</summary>
    /// <param name="AValue">AnsiString type value</param>
    /// <returns>Variant type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_AnsiString_To_Variant"]/*'/>
    [return: Variant]
    public static Variant op_Implicit([In()] AnsiString AValue)
    {
        // The Ansi bytes are decoded into a string, so the Variant holds a string. Converting back
        // to AnsiString re-encodes it with StringToAnsiBytes.
        Variant Result = op_Implicit(Elrevia.Delphi.System.Unit.bhi(AValue.Data));
        return Result;
    }

    /// <summary>Defines an implicit conversion from Variant to DBNull type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>DBNull type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_DBNull"]/*'/>
    public static System.DBNull ImplicitToDBNull([In(), Variant()] Variant AValue) => ToDBNull(AValue);

    /// <summary>Defines an implicit conversion from Variant to Int16 type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>Int16 type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_Int16"]/*'/>
    public static System.Int16 ImplicitToInt16([In(), Variant()] Variant AValue) => ToInt16(AValue);

    /// <summary>Defines an implicit conversion from Variant to Int32 type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>Int32 type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_Int32"]/*'/>
    public static System.Int32 ImplicitToInt32([In(), Variant()] Variant AValue) => ToInt32(AValue);

    /// <summary>Defines an implicit conversion from Variant to Single type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>Single type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_Single"]/*'/>
    public static System.Single ImplicitToSingle([In(), Variant()] Variant AValue) => ToSingle(AValue);

    /// <summary>Defines an implicit conversion from Variant to Double type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>Double type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_Double"]/*'/>
    public static System.Double ImplicitToDouble([In(), Variant()] Variant AValue) => ToDouble(AValue);

    /// <summary>Defines an implicit conversion from Variant to DateTime type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>DateTime type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_DateTime"]/*'/>
    public static System.DateTime ImplicitToDateTime([In(), Variant()] Variant AValue) => ToDateTime(AValue);

    /// <summary>Defines an implicit conversion from Variant to string type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>string type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_string"]/*'/>
    public static SF ImplicitToString([In(), Variant()] Variant AValue) => ToString(AValue);

    /// <summary>Defines an implicit conversion from Variant to Boolean type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>Boolean type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_Boolean"]/*'/>
    public static System.Boolean ImplicitToBoolean([In(), Variant()] Variant AValue) => ToBoolean(AValue);

    /// <summary>Defines an implicit conversion from Variant to Decimal type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>Decimal type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_Decimal"]/*'/>
    public static System.Decimal ImplicitToDecimal([In(), Variant()] Variant AValue) => ToDecimal(AValue);

    /// <summary>Defines an implicit conversion from Variant to SByte type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>SByte type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_SByte"]/*'/>
    public static System.SByte ImplicitToSByte([In(), Variant()] Variant AValue) => ToSByte(AValue);

    /// <summary>Defines an implicit conversion from Variant to Byte type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>Byte type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_Byte"]/*'/>
    public static System.Byte ImplicitToByte([In(), Variant()] Variant AValue) => ToByte(AValue);

    /// <summary>Defines an implicit conversion from Variant to UInt16 type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>UInt16 type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_UInt16"]/*'/>
    public static System.UInt16 ImplicitToUInt16([In(), Variant()] Variant AValue) => ToUInt16(AValue);

    /// <summary>Defines an implicit conversion from Variant to UInt32 type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>UInt32 type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_UInt32"]/*'/>
    public static System.UInt32 ImplicitToUInt32([In(), Variant()] Variant AValue) => ToUInt32(AValue);

    /// <summary>Defines an implicit conversion from Variant to Int64 type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>Int64 type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_Int64"]/*'/>
    public static System.Int64 ImplicitToInt64([In(), Variant()] Variant AValue) => ToInt64(AValue);

    /// <summary>Defines an implicit conversion from Variant to UInt64 type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>UInt64 type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_UInt64"]/*'/>
    public static System.UInt64 ImplicitToUInt64([In(), Variant()] Variant AValue) => ToUInt64(AValue);

    /// <summary>Defines an implicit conversion from Variant to Char type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>Char type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_Char"]/*'/>
    public static System.Char ImplicitToChar([In(), Variant()] Variant AValue) => ToChar(AValue);

    /// <summary>Defines an implicit conversion from Variant to Currency type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>Currency type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_Currency"]/*'/>
    public static Elrevia.Delphi.System.Currency ImplicitToCurrency([In(), Variant()] Variant AValue) => ToCurrency(AValue);

    /// <summary>Defines an implicit conversion from Variant to TDateTime type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>TDateTime type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_TDateTime"]/*'/>
    public static Elrevia.Delphi.System.TDateTime ImplicitToTDateTime([In(), Variant()] Variant AValue) => ToTDateTime(AValue);

    /// <summary>Defines an implicit conversion from Variant to Extended type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>Extended type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_TDoubleSingleRecord"]/*'/>
    [return: Extended()]
    public static double ImplicitToExtended([In(), Variant()] Variant AValue) => ToDouble(AValue);

    /// <summary>Defines an implicit conversion from Variant to array[] of Byte type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>array[] of Byte type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_ByteArray"]/*'/>
    public static System.Byte[] ImplicitToBytes([In(), Variant()] Variant AValue) => ToBytes(AValue);

    /// <summary>Defines an implicit conversion from Variant to AnsiString type</summary>
    /// <param name="AValue">Variant type value</param>
    /// <returns>AnsiString type value</returns>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_AnsiString"]/*'/>
    public static AnsiString ImplicitToAnsiString([In(), Variant()] Variant AValue)
    {
        AnsiString Result = new AnsiString();
        // The Variant is first turned into text, so any value ToString accepts can become an
        // AnsiString. A failed text conversion is handled inside ToString.
        Result.Data = Elrevia.Delphi.System.Unit.bhh(ToString(AValue));
        return Result;
    }

    /// <summary>Defines implicit converstion from Variant to WordBool datatype.</summary>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_WordBool"]/*'/>
    public static Elrevia.Delphi.System.WordBool ImplicitToWordBool([In(), Variant()] Variant AValue) => (Elrevia.Delphi.System.WordBool)(short)(-(ToBoolean(AValue) ? 1 : 0));

    /// <summary>Defines implicit converstion from Variant to LongBool datatype.</summary>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Operator_Implicit_Variant_To_LongBool"]/*'/>
    public static Elrevia.Delphi.System.LongBool ImplicitToLongBool([In(), Variant()] Variant AValue) => (Elrevia.Delphi.System.LongBool)(-(ToBoolean(AValue) ? 1 : 0));

    /// <summary>Converts AValue to a DBNull type.</summary>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Method_ToDBNull_Variant"]/*'/>
    public static System.DBNull ToDBNull([In(), Variant()] Variant AValue)
    {
        System.DBNull Result;
        if (AValue is System.DBNull)
        {
            Result = op_Implicit(Null());
        }
        else
        {
            // Both branches take their result from Null(). The only difference is that a value
            // other than DBNull raises VarTypeNullCastError when NullStrictConvert is set.
            Result = op_Implicit(Null());
            if (NullStrictConvert)
            {
                VarTypeNullCastError(5);
            }
        }
        return Result;
    }

    /// <summary>Converts AValue to a Int16 type.</summary>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Method_ToInt16_Variant"]/*'/>
    public static System.Int16 ToInt16([In(), Variant()] Variant AValue)
    {
        System.Int16 Result = default;

        try
        {
            // ToInt32 handles its own failures and reports them with target code 3. When that
            // handler returns, this method receives 0 and carries on without a second report. Only
            // an Int32 outside the Int16 range is reported here, with code 2.
            int v = ToInt32(AValue);
            // Subtracting Int16.MinValue shifts the valid range -32768..32767 onto 0..65535, so
            // one unsigned compare checks both ends. For example, 40000 becomes 72768 and fails,
            // and -32769 becomes -1, which as uint is 4294967295 and also fails.
            if ((uint)((v - System.Int16.MinValue)) > 65535u)
                throw Elrevia.Delphi.System.Unit.CreateRangeError();
            Result = (System.Int16)v;
        }
        catch (Exception InnerException1)
        {
            Elrevia.Delphi.System.Unit.CurrentException = InnerException1;
            Exception E = InnerException1;
            UnhandledConversionException(E, AValue, 2);
            // Result falls back to 0 whenever UnhandledConversionException returns.
            Result = 0;
            Elrevia.Delphi.System.Unit.CurrentException = null;
        }
        return Result;
    }

    /// <summary>Converts AValue to a Int32 type.</summary>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Method_ToInt32_Variant"]/*'/>
    public static System.Int32 ToInt32([In(), Variant()] Variant AValue)
    {
        int Result = 0;

        try
        {
            // Each case unboxes to one exact type, as its cast shows: 2 as Int16, 3 as Int32, 4 as
            // Single, 5 as Double, 14 as Decimal, 19 as UInt32, 20 as Int64. VarType must return
            // the code that matches the boxed type. A mismatch throws InvalidCastException and
            // ends in the catch.
            switch (VarType(AValue))
            {
                case 1:
                {
                    // This code yields 0 unless NullStrictConvert is set. When it is set,
                    // VarTypeNullCastError receives 3, the same target code this method passes to
                    // UnhandledConversionException.
                    if (NullStrictConvert)
                    {
                        VarTypeNullCastError(3);
                    }
                    break;
                }
                case 2:
                {
                    Result = (int)(System.Int16)AValue;
                    break;
                }
                case 3:
                {
                    Result = (int)AValue;
                    break;
                }
                case 4:
                {
                    // Math.Round without a MidpointRounding argument rounds halves to the even
                    // neighbour, so 2.5 gives 2 and 3.5 gives 4. The checked cast makes NaN,
                    // infinities and values beyond the long range throw OverflowException instead
                    // of wrapping, and the catch below reports it.
                    long I0 = checked((long)System.Math.Round((double)(float)AValue));
                    // This uses the same shift for Int32. Adding 2147483648 maps
                    // -2147483648..2147483647 onto 0..4294967295 as ulong. So 2147483648 becomes
                    // 4294967296 and raises the range error, while -1 becomes 2147483647 and
                    // passes.
                    if ((ulong)(I0 - System.Int32.MinValue) > 4294967295ul)
                        throw Elrevia.Delphi.System.Unit.CreateRangeError();
                    Result = (System.Int32)I0;
                    break;
                }
                case 5:
                {
                    long I1 = checked((long)System.Math.Round((double)AValue));
                    if ((ulong)(I1 - System.Int32.MinValue) > 4294967295ul)
                        throw Elrevia.Delphi.System.Unit.CreateRangeError();
                    Result = (System.Int32)I1;
                    break;
                }
                case 6:
                {
                    // Currency is rounded by its own op_Round into a long before the Int32 range
                    // check.
                    long I2 = Elrevia.Delphi.System.Currency.op_Round((Elrevia.Delphi.System.Currency)AValue);
                    if ((ulong)(I2 - System.Int32.MinValue) > 4294967295ul)
                        throw Elrevia.Delphi.System.Unit.CreateRangeError();
                    Result = (System.Int32)I2;
                    break;
                }
                case 7:
                {
                    // TDateTime is rounded the same way, through its own op_Round, before the
                    // range check.
                    long I3 = Elrevia.Delphi.System.TDateTime.op_Round((Elrevia.Delphi.System.TDateTime)AValue);
                    if ((ulong)(I3 - System.Int32.MinValue) > 4294967295ul)
                        throw Elrevia.Delphi.System.Unit.CreateRangeError();
                    Result = (System.Int32)I3;
                    break;
                }
                case 8:
                {
                    Result = StringToInt32(AValue.ToString());
                    break;
                }
                case 11:
                {
                    Result = BooleanAsInteger((System.Boolean)AValue);
                    break;
                }
                case 12:
                {
                    Result = System.Convert.ToInt32(AValue);
                    break;
                }
                case 14:
                {
                    // Unlike the floating-point cases, the decimal cast truncates toward zero:
                    // 2.7m gives 2, where a Double 2.7 gives 3. A decimal outside the Int32 range
                    // throws OverflowException.
                    Result = (System.Int32)(System.Decimal)AValue;
                    break;
                }
                case 16:
                {
                    Result = (int)(System.SByte)AValue;
                    break;
                }
                case 17:
                {
                    Result = (int)(System.Byte)AValue;
                    break;
                }
                case 18:
                {
                    Result = (int)(System.UInt16)AValue;
                    break;
                }
                case 19:
                {
                    uint v = (uint)AValue;
                    // Reading the UInt32 as Int32 turns anything above 2147483647 negative, so the
                    // sign test is the upper-bound check. For example, 2147483648u reads as
                    // -2147483648 and is rejected.
                    if ((int)v < 0)
                        throw Elrevia.Delphi.System.Unit.CreateRangeError();
                    Result = (System.Int32)v;
                    break;
                }
                case 20:
                {
                    long v = (long)AValue;
                    if ((ulong)(v - System.Int32.MinValue) > 4294967295ul)
                        throw Elrevia.Delphi.System.Unit.CreateRangeError();
                    Result = (System.Int32)v;
                    break;
                }
                case 21:
                {
                    // A value above Int32.MaxValue fails here with OverflowException from Convert
                    // rather than Elrevia.Delphi.System.Unit.CreateRangeError. Both end in the same catch.
                    Result = System.Convert.ToInt32(System.Convert.ToUInt64(AValue));
                    break;
                }
                case 22:
                {
                    // The character is parsed as one-character text, not taken as its numeric
                    // code.
                    Result = StringToInt32(Elrevia.Delphi.System.Unit.CharToStr((char)AValue));
                    break;
                }
                case 23:
                {
                    System.DateTime dateValue;
                    dateValue = (System.DateTime)AValue;
                    // ToOADate gives whole days plus a fraction for the time of day. Rounding then
                    // gives the nearest whole day, with halves going to the even day: 2.5 gives 2
                    // and 3.5 gives 4.
                    long I4 = checked((long)System.Math.Round(dateValue.ToOADate()));
                    if ((ulong)(I4 - System.Int32.MinValue) > 4294967295ul)
                        throw Elrevia.Delphi.System.Unit.CreateRangeError();
                    Result = (System.Int32)I4;
                    break;
                }
                // Code 0 returns 0 with no error, whatever NullStrictConvert says.
                case 0:
                {
                    break;
                }
                default:
                {
                    // Any other code goes through Convert.ToInt32. It throws InvalidCastException
                    // for a value that does not implement IConvertible and OverflowException for
                    // one out of range. Both are reported by the catch.
                    Result = System.Convert.ToInt32(AValue);
                    break;
                }
            }
        }
        catch (Exception InnerException1)
        {
            // Every case assigns Result only after its own checks pass. So when
            // UnhandledConversionException returns, a failed conversion yields 0.
            Elrevia.Delphi.System.Unit.CurrentException = InnerException1;
            Exception E = InnerException1;
            UnhandledConversionException(E, AValue, 3);
            Elrevia.Delphi.System.Unit.CurrentException = null;
        }
        return Result;
    }

    /// <summary>Converts AValue to a Single type.</summary>
    /// <include file='Include\Elrevia.Vcl.Variants.VariantHelper.xml' path='doc/member[@name="Method_ToSingle_Variant"]/*'/>
    public static System.Single ToSingle([In(), Variant()] Variant AValue)
    {
        float Result;

        try
        {
            double v = ToDouble(AValue);
            // A double beyond the Single range becomes positive or negative infinity when cast, so
            // testing the cast value for finiteness is the overflow check. For example, 1e39
            // becomes infinity and is rejected. A NaN or an infinite source value is rejected too.
            if (!float.IsInfinity((float)v) && !float.IsNaN((float)v))
                Result = (float)v;
            else
                throw new OverflowException();
        }
        catch (Exception InnerException1)
        {
            Elrevia.Delphi.System.Unit.CurrentException = InnerException1;
            Exception E = InnerException1;
            UnhandledConversionException(E, AValue, 4);
            Result = 0f;
            Elrevia.Delphi.System.Unit.CurrentException = null;
        }
        return Result;
    }
}
}
}
