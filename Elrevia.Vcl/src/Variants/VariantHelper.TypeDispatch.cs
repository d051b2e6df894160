/*
 * Classifies variant values by type and dispatches operations on them through reflection.
 * FindSimpleType turns a value's TypeCode into a var type and a simple type by table lookup, and
 * its two-value overload joins two simple types through a coercion matrix. The Find*Invoke methods
 * try a list of candidate method names in order, matching exact argument types first and, for
 * binary calls, then trying a conversion of one operand. FindUnifiedType converts one value to the
 * other's type so that FindUnifiedCompare can use IComparable. HandleExceptionTranslation turns
 * .NET conversion exceptions into the throwing cast-error helpers.
 */
using Elrevia.Delphi;
using Elrevia.Vcl.SysUtils;
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Variants
{
    [ComVisible(false)]
    [CLSCompliant(false)]
    [DefaultMemberAttribute("Items")]
    public partial class VariantHelper : Elrevia.Delphi.System.TClassHelperBase
    {
        /// <summary>
        /// Starts at -1 before any value is assigned to it.
        /// </summary>
        internal static int /*TVarType*/ LastCustomVarType = -1;

        internal static Type[] CustomVarTypes;

        internal static TMultiReadExclusiveWriteSynchronizer CustomVarTypeLocker =
            new TMultiReadExclusiveWriteSynchronizer();

        /// <summary>
        /// These public static settings are shared process-wide, so changing one affects every
        /// later caller in the process.
        /// </summary>
        public static bool NullStrictOperations = false;

        public static TNullCompareRule NullEqualityRule = TNullCompareRule.ncrLoose;

        public static TNullCompareRule NullMagnitudeRule = TNullCompareRule.ncrLoose;

        public static string NullAsStringValue = "";

        public static bool NullStrictConvert = true;

        public static TBooleanToStringRule BooleanToStringRule = TBooleanToStringRule.bsrAsIs;

        /// <summary>
        /// Ordinal that BooleanAsInteger returns for true; with the default, true maps to -1 and
        /// false to 0.
        /// </summary>
        public static int BooleanTrueAsOrdinalValue = -1;

        /// <summary>
        /// Returns the type code of a value; a null value yields Empty.
        /// </summary>
        internal static System.TypeCode FindTypeCode([In][Variant] object AValue)
        {
            // The null check gives null its own Empty code. Convert.GetTypeCode returns Object for
            // any value that does not implement IConvertible.
            if (AValue == null)
            {
                return TypeCode.Empty;
            }
            return Convert.GetTypeCode(AValue);
        }

        /// <summary>
        /// Determines the simple type which a value's real type converts to when used in an
        /// automatic conversion context. <para></para>
        /// 
        /// AVarType receives the normal VarType value of AValue.
        /// </summary>
        internal static TSimpleType FindSimpleType([In][Variant] object AValue, out int /*TVarType*/ AVarType)
        {
            // The TypeCode's numeric value indexes this table directly, so the table must have an
            // entry for every TypeCode value, Empty included.
            int[] TypeCodeToVarType = Unit.CTypeCodeToVarTypeArray;
            AVarType = TypeCodeToVarType[(int)FindTypeCode(AValue)];
            // A mapped var type of 12 is refined to varCurrency or varDate when the value is one
            // of those two types. Any other object keeps 12 and takes whatever simple type the
            // second table gives it.
            if (AVarType == 12)
            {
                if ((AValue) is Elrevia.Delphi.System.Currency) AVarType = varCurrency;
                else if ((AValue is Elrevia.Delphi.System.TDateTime)) AVarType = varDate;
                // else unexpected objects slip through to caller:
            }
            TSimpleType[] VarTypeToSimpleType = Unit.CVarTypeToSimpleTypeArray;
            return VarTypeToSimpleType[AVarType];
        }

        /// <summary>
        /// Finds the shared SimpleType which the two values ALeft and ARight derive when their 
        /// types are combined.
        /// 
        /// LeftVarType and RightVarType receive the type ids of ALeft and ARight.
        /// </summary>
        internal static TSimpleType FindSimpleType([In][Variant] object ALeft, [In][Variant] object ARight, out int /*TVarType*/ LeftVarType, out int /*TVarType*/ RightVarType)
        {
            // C# evaluates the indexers left to right, so LeftVarType is filled before
            // RightVarType. The matrix is indexed [left, right], so swapping the operands may give
            // a different result.
            return (Unit.CCoercionMatrix
                [(int)FindSimpleType(ALeft, out LeftVarType),
                 (int)FindSimpleType(ARight, out RightVarType)]);
        }

        /// <summary>
        /// A null instance is reported as typeof(object), so reflection lookups treat a null
        /// argument as an object-typed one instead of failing.
        /// </summary>
        internal static Type SafeGetType([In] object AInstance)
        {
            if (AInstance == null)
            {
                return typeof(object);
            }
            else
            {
                return AInstance.GetType();
            }
        }

        /// <summary>
        /// Inspects an exception and filters out bad parameter exceptions and maps them to a VCL
        /// exception.
        /// </summary>

        internal static bool HandleExceptionTranslation(Exception E, [In] int /*TVarType*/ AType)
        {
            bool result = true;
            // DivideByZeroException and OverflowException both derive from ArithmeticException,
            // and ArgumentOutOfRangeException derives from ArgumentException. They are tested
            // before the broader branches, so division by zero passes through unchanged and
            // overflow-like cases reach the overflow error rather than the general cast error.
            if ((E) is DivideByZeroException) throw E;
            else if ((E) is OverflowException || (E) is Elrevia.Delphi.System.ERangeError || (E) is ArgumentOutOfRangeException ||
                (E) is global::Elrevia.Vcl.Variants.EVariantTypeCastOverflowError) VarTypeCastOverflowError(AType); else if ((E) is System.FormatException ||
                (E) is ArithmeticException || (E) is InvalidCastException || (E) is Elrevia.Delphi.System.EConvertError || (E) is ArgumentException ||
                (E) is global::Elrevia.Vcl.Variants.EVariantTypeCastError) VarTypeCastError(AType); else if ((E) is System.Reflection.TargetInvocationException)
                result = HandleExceptionTranslation(((E as System.Reflection.TargetInvocationException).InnerException), AType);
            // Every mapped branch ends in a helper that throws, so reaching this line means E
            // matched none of the listed types. A TargetInvocationException is unwrapped
            // recursively until its inner exception is classified.
            return result;
        }

        /// <summary>
        /// Same classification as the one-type overload. The two var types are passed on so the
        /// error message can name both the source and the destination.
        /// </summary>
        internal static bool HandleExceptionTranslation(Exception E, [In] int AFirstType, [In] int ASecondType)
        {
            bool result = true;
            if ((E) is DivideByZeroException) throw E;
            else if ((E) is OverflowException || (E) is Elrevia.Delphi.System.ERangeError || (E) is ArgumentOutOfRangeException ||
                (E) is global::Elrevia.Vcl.Variants.EVariantTypeCastOverflowError) VarTypeCastOverflowError(AFirstType, ASecondType); else if ((E) is System.FormatException ||
                (E) is ArithmeticException || (E) is InvalidCastException || (E) is Elrevia.Delphi.System.EConvertError ||
                (E) is ArgumentException || (E) is
                    global::Elrevia.Vcl.Variants.EVariantTypeCastError)
                VarTypeCastError(AFirstType, ASecondType);
            else if ((E) is System.Reflection.TargetInvocationException) result = HandleExceptionTranslation(((E as System.Reflection.TargetInvocationException).InnerException), AFirstType, ASecondType);
            return result;
        }   
    
        /// <summary>
        /// Invokes a method of a specific type by name, supplying parameters. If no method is found,
        /// result is ignored and the function returns FALSE.
        /// </summary>
        internal static bool FindTypeInvoke([In] System.Type AType, [In][Variant] object AValue, [In] string[] ANames, [In] object[] AParams, [Variant] out object AResult)
        {
            MethodInfo Method;
            int I;
            bool result = false;
            AResult = null;
            // A null AParams is treated as an empty argument list. In that case only
            // zero-parameter methods can match.
            int ACount = (AParams != null ? AParams.Length : 0);
            object[] Params = new object[ACount];
            Type[] ParamTypes = new Type[ACount];
            for (I = 0; I < ACount; I++)
            {
                Params[I] = AParams[I];
                // The lookup signature comes from the runtime types of the arguments. For example,
                // arguments (5, "x") give {Int32, String}, and a null argument counts as object.
                ParamTypes[I] = SafeGetType(Params[I]);
            }
            Method = null;
            // Names are tried in order and the first exact-signature match wins, so earlier names
            // take priority over later ones.
            for (I = 0; I < (ANames != null ? ANames.Length : 0); I++)
            {
                Method = AType.GetMethod(ANames[I], ParamTypes);
                if (Method != null) break;
            }
            if (Method != null)
            {
                try
                {
                    AResult = Method.Invoke(AValue, Params);
                    result = true;
                }
                catch (System.Exception E)
                {
                    // With arguments, the failure goes to UnhandledInvokeException together with
                    // the first argument, and the instance too when it is non-null. With no
                    // arguments, the original exception is rethrown.
                    if (ACount > 0)
                    {
                        if ((AValue) != null) UnhandledInvokeException(E, Method.Name, AValue, AParams[0]);
                        else UnhandledInvokeException(E, Method.Name, AParams[0]);
                    }
                    else throw;
                }
            }
            // Stays false when no name matched a method. In that case AResult is left null.
            return result;
        }

        /// <summary>
        /// Looks up a method with the supplied names which takes parameters compatible with AParams and either
        /// invokes it or fails with a FALSE return result.
        /// </summary>
        internal static bool FindAndInvoke([In][Variant] object AReference, [In][Variant] object AValue, [In] string[] ANames, [In] object[] AParams, [Variant] out object AResult) => FindTypeInvoke(SafeGetType(AReference), AValue, ANames, AParams, out AResult);

        /// <summary>
        /// Looks up a method with the supplied names on a given class, supplying the AParam parameter
        /// list and fetching a result into AResult. If the method fails, FALSE is returned instead.
        /// </summary>
        internal static bool FindClassInvoke([In][Variant] object AReference, [In] string[] ANames, [In] object[] AParams, [Variant] out object AResult) => FindAndInvoke(AReference, Unassigned(), ANames, AParams, out AResult);

        /// <summary>
        /// Unboxes the invoked result as bool. A successful call whose method returns anything
        /// other than a boxed bool makes this cast throw.
        /// </summary>
        internal static bool FindClassInvoke([In][Variant] object AReference, [In] string[] ANames, [In] object[] AParams, out bool AResult)
        {
            bool result;
            object Res;
            AResult = false;
            // The method is looked up on AReference's type, but Unassigned() is passed as the
            // invocation target instead of AReference itself.
            result = FindAndInvoke(AReference, Unassigned(), ANames, AParams, out Res);
            if (result) AResult = (bool)Res;
            return result;
        }

        /// <summary>
        /// Looks up the method on AValue's own runtime type and invokes it on AValue.
        /// </summary>
        internal static bool FindObjectInvoke([In][Variant] object AValue, [In] string[] ANames, [In] object[] AParams, [Variant] out object AResult) => FindAndInvoke(AValue, AValue, ANames, AParams, out AResult);

        internal static bool FindObjectInvoke([In][Variant] object AValue, [In] string[] ANames, [In] object[] AParams, out bool AResult)
        {
            bool result;
            object Res;
            AResult = false;
            // Same bool unboxing rule as the FindClassInvoke bool overload, but the call runs on
            // AValue.
            result = FindAndInvoke(AValue, AValue, ANames, AParams, out Res);
            if (result) AResult = (bool)Res;
            return result;
        }

        /// <summary>
        /// Used to find a unified type for two CLI objects. This is a simplistic version of the VarType
        /// coercion operations.
        /// </summary>
        internal static bool FindUnifiedType([In][Variant] object ALeft, [In][Variant] object ARight, out Type AUnifiedType, [Variant] out object ANewLeft, [Variant] out object ANewRight)
        {
            object TempLeft;
            object TempRight;
            Type LeftType;
            Type RightType;
            ANewLeft = null;
            ANewRight = null;
            TempLeft = ALeft;
            TempRight = ARight;
            LeftType = SafeGetType(TempLeft);
            RightType = SafeGetType(TempRight);
            // Equal runtime types need no conversion. Two nulls both report typeof(object), so
            // they unify as object and keep their null values.
            if (LeftType.Equals(RightType)) AUnifiedType = LeftType;
            else
            {
                try
                {
                    // The right value is converted to the left type first, and the left value to
                    // the right type only if that fails. For example, 5 and "7" unify as Int32
                    // with right = 7, while 5 and "abc" fail the first attempt and unify as String
                    // with left = "5".
                    TempRight = System.Convert.ChangeType(TempRight, LeftType);
                    AUnifiedType = LeftType;
                }
                catch (System.Exception)
                {
                    try
                    {
                        TempLeft = System.Convert.ChangeType(TempLeft, RightType);
                        AUnifiedType = RightType;
                    }
                    catch (System.Exception)
                    {
                        TempLeft = null;
                        TempRight = null;
                        AUnifiedType = null;
                    }
                }
            }
            // Only on success are the converted values copied out. On failure, ANewLeft and
            // ANewRight stay null.
            bool result = (AUnifiedType != null);
            if (result)
            {
                ANewLeft = TempLeft;
                ANewRight = TempRight;
            }
            return result;
        }

        /// <summary>
        /// Tries to find a unified compare relationship between two exemplars.
        /// </summary>
        internal static bool FindUnifiedCompare([In][Variant] object ALeft, [In][Variant] object ARight, out TVariantRelationship ARelationship)
        {
            bool result;
            int i;
            Type DummyResult;
            object NewLeft;
            object NewRight;
            ARelationship = TVariantRelationship.vrNotEqual;
            // Fails when no common type is found or when the converted left value does not
            // implement IComparable. A null left value never passes the check. For example, 3 and
            // "10" become 3 and 10, CompareTo returns a negative number, and the result is
            // vrLessThan.
            if (FindUnifiedType(ALeft, ARight, out DummyResult, out NewLeft, out NewRight) && (NewLeft) is System.IComparable)
            {
                try
                {
                    i = (NewLeft as System.IComparable).CompareTo(NewRight);
                    if (i < 0) ARelationship = TVariantRelationship.vrLessThan;
                    else if (i > 0) ARelationship = TVariantRelationship.vrGreaterThan;
                    else ARelationship = TVariantRelationship.vrEqual;
                    result = true;
                }
                catch (System.Exception)
                {
                    // A CompareTo that throws is reported as false, and ARelationship stays
                    // vrNotEqual.
                    result = false;
                }
            }
            else result = false;
            return result;
        }

        /// <summary>
        /// Scans the public methods of one operand's type for a name match compared with SameText,
        /// taking only methods with two parameters. The operand selected by AUseLeft must already
        /// fit its parameter as it is, and the other operand is converted with CopyAsSystemType to
        /// the other parameter's type. The first method whose conversion succeeds is returned, with
        /// the converted operand in AResult. Otherwise the method returns null.
        /// </summary>
        internal static System.Reflection.MethodInfo FindBinaryMethodCast([In][Variant] object ALeft, [In][Variant] object ARight, bool AUseLeft, [In] string[] ANames, [Variant] out object AResult)
        {
            int I;
            int I1;
            MethodInfo Method;
            AResult = null;
            MethodInfo[] Methods = (AUseLeft ? SafeGetType(ALeft) : SafeGetType(ARight)).GetMethods();
            for (I1 = 0; I1 < (Methods != null ? Methods.Length : 0); I1++)
            {
                Method = Methods[I1];
                for (I = 0; I < (ANames != null ? ANames.Length : 0); I++)
                {
                    if (Elrevia.Vcl.SysUtils.Unit.SameText(Method.Name, ANames[I]))
                    {
                        ParameterInfo[] prams = Method.GetParameters();
                        if ((prams != null ? prams.Length : 0) == 2)
                        {
                            if (AUseLeft)
                            {
                                // IsInstanceOfType returns false for null, so a null fixed operand
                                // never matches here.
                                if (prams[0].ParameterType.IsInstanceOfType(ALeft))
                                {
                                    try
                                    {
                                        AResult = CopyAsSystemType(ARight, prams[1].ParameterType, true);
                                        // A conversion exception is swallowed so that scanning
                                        // moves on to the next candidate method.
                                        return Method;
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }
                            }
                            else
                            {
                                if (prams[1].ParameterType.IsInstanceOfType(ARight))
                                {
                                    try
                                    {
                                        AResult = CopyAsSystemType(ALeft, prams[0].ParameterType, true);
                                        return Method;
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        internal static bool FindBinaryMethodInvoke([In][Variant] object ALeft, [In][Variant] object ARight, [In] string[] ANames, [Variant] out object AResult)
        {
            int I;
            MethodInfo Method;
            object Target;
            object Converted;
            bool result = false;
            AResult = null;
            Method = null;
            object[] Params = new object[] { ALeft, ARight };
            Target = ALeft;
            Type[] ParamTypes = new Type[] { SafeGetType(Params[0]), SafeGetType(Params[1]) };
            // For each name, the left type is searched before the right type. When the method
            // comes from the right type, ARight becomes the invocation target.
            for (I = 0; I < (ANames != null ? ANames.Length : 0); I++)
            {
                Method = SafeGetType(ALeft).GetMethod(ANames[I], ParamTypes);
                if (Method != null) break;
                Method = SafeGetType(ARight).GetMethod(ANames[I], ParamTypes);
                if (Method != null)
                {
                    Target = ARight;
                    break;
                }
            }
            // Fallback when no exact signature exists. The method first tries keeping ALeft and
            // converting ARight, then keeping ARight and converting ALeft, and the converted value
            // replaces the matching argument.
            if (Method == null)
            {
                Method = FindBinaryMethodCast(ALeft, ARight, true, ANames, out Converted);
                if (Method != null)
                {
                    Params[1] = Converted;
                }
                else
                {
                    Method = FindBinaryMethodCast(ALeft, ARight, false, ANames, out Converted);
                    if (Method != null)
                    {
                        Target = ARight;
                        Params[0] = Converted;
                    }
                }
            }
            if (Method != null)
            {
                try
                {
                    AResult = Method.Invoke(Target, Params);
                    result = true;
                }
                catch (System.Exception E)
                {
                    // Invocation failures go to UnhandledInvokeException. If that call returns,
                    // the result stays false.
                    UnhandledInvokeException(E, Method.Name, ALeft, ARight);
                }
            }
            return result;
        }

        internal static bool FindBinaryMethodInvoke([In][Variant] object ALeft, [In][Variant] object ARight, [In] string[] ANames, out bool AResult)
        {
            bool result;
            object Res;
            AResult = false;
            result = FindBinaryMethodInvoke(ALeft, ARight, ANames, out Res);
            // Unboxes the result as bool, so a successful call returning anything else makes this
            // cast throw.
            if (result) AResult = (bool)Res;
            return result;
        }

        internal static int BooleanAsInteger([In] bool Value)
        {
            if (Value) return BooleanTrueAsOrdinalValue; else return 0;
        }
        
    }
}
