/*
 * Maps Delphi-style run-time type information onto .NET reflection. GetPropInfo and GetPropList
 * find published properties by walking the class chain through IsPublished, and KindOf classifies
 * a property's type so lookups can be filtered by kind. The value accessors read and write through
 * the property's getter and setter via Invoke, which rethrows the target's own exception rather
 * than the reflection wrapper. OrdToValue and GetOrdProp convert between a long and the property's
 * own ordinal type so that integers, enums, sets, chars and booleans share one code path.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.TypInfo
{
    /// <summary>
    /// The kinds of a property's type, as bits (an empty set means any kind).
    /// </summary>
    [Serializable, Flags]
    public enum TTypeKinds : uint
    {
        /// <summary>
        /// Each kind is its own bit so a filter can combine several; KindOf always returns exactly
        /// one of them.
        /// </summary>
        tkUnknown = 1 << 0,
        tkInteger = 1 << 1,
        tkChar = 1 << 2,
        tkEnumeration = 1 << 3,
        tkFloat = 1 << 4,
        tkString = 1 << 5,
        tkSet = 1 << 6,
        tkClass = 1 << 7,
        tkMethod = 1 << 8,
        tkWChar = 1 << 9,
        tkLString = 1 << 10,
        tkWString = 1 << 11,
        tkVariant = 1 << 12,
        tkArray = 1 << 13,
        tkRecord = 1 << 14,
        tkInterface = 1 << 15,
        tkInt64 = 1 << 16,
        tkDynArray = 1 << 17
    }

    /// <summary>
    /// Run-time type information over .NET reflection: a published property is a public,
    /// readable, non-indexed instance property of the object's class that is not marked
    /// Browsable(false); its stored_X method, when there is one, says whether it is stored.
    /// </summary>
    public class Unit
    {
        /// <summary>
        /// Makes sure the static initialization of Elrevia.Delphi.System.Unit has run before any
        /// member here is used.
        /// </summary>
        static Unit()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
        }

        internal static bool IsPublished(PropertyInfo P)
        {
            // GetGetMethod() without arguments returns only a public getter, so write-only
            // properties, properties with a non-public getter, indexers and static getters are all
            // excluded.
            if (!P.CanRead || P.GetIndexParameters().Length != 0 || P.GetGetMethod() == null || P.GetGetMethod().IsStatic) return false;
            string Ns = P.DeclaringType.Namespace ?? "";
            // Properties declared by framework types in System namespaces are never published; the
            // ordinal prefix test still lets a namespace such as "SystemX" through.
            if (Ns == "System" || Ns.StartsWith("System.", StringComparison.Ordinal)) return false;
            // Inherited attributes are looked up as well, and a property with no Browsable
            // attribute counts as published.
            BrowsableAttribute B = (BrowsableAttribute)Attribute.GetCustomAttribute(P, typeof(BrowsableAttribute), true);
            return B == null || B.Browsable;
        }

        /// <summary>
        /// The kind of a property type.
        /// </summary>
        public static TTypeKinds KindOf(Type T)
        {
            // Types up to 32 bits, uint included, are tkInteger; only long and ulong are tkInt64.
            if (T == typeof(int) || T == typeof(short) || T == typeof(sbyte) || T == typeof(byte) || T == typeof(ushort) || T == typeof(uint)) return TTypeKinds.tkInteger;
            if (T == typeof(long) || T == typeof(ulong)) return TTypeKinds.tkInt64;
            if (T == typeof(char)) return TTypeKinds.tkWChar;
            // Booleans count as an enumeration, matching the 0/1 mapping in OrdToValue and
            // GetOrdProp.
            if (T == typeof(bool)) return TTypeKinds.tkEnumeration;
            if (T == typeof(double) || T == typeof(float) || T == typeof(decimal) || T == typeof(TDateTime) || T == typeof(Currency)) return TTypeKinds.tkFloat;
            if (T == typeof(string)) return TTypeKinds.tkWString;
            // Flags enums are sets, and subrange enums are integers: TSoundexLength, marked
            // TSubrange, gives tkInteger.
            if (T.IsEnum) return T.IsDefined(typeof(FlagsAttribute), false) ? TTypeKinds.tkSet
                : T.IsDefined(typeof(TSubrangeAttribute), false) ? TTypeKinds.tkInteger : TTypeKinds.tkEnumeration;
            // Delegates and arrays are tested before IsClass because both are classes; structs not
            // matched earlier become records.
            if (typeof(Delegate).IsAssignableFrom(T)) return TTypeKinds.tkMethod;
            if (T == typeof(object)) return TTypeKinds.tkVariant;
            if (T.IsArray) return TTypeKinds.tkDynArray;
            if (T.IsInterface) return TTypeKinds.tkInterface;
            if (T.IsValueType) return TTypeKinds.tkRecord;
            if (T.IsClass) return TTypeKinds.tkClass;
            return TTypeKinds.tkUnknown;
        }

        /// <summary>
        /// The published property of the class (any letter case), or null.
        /// </summary>
        public static MemberInfo GetPropInfo(Type TypeInfo, [In] string PropName)
        {
            if (TypeInfo == null || string.IsNullOrEmpty(PropName)) return null;
            // Walks from the class toward its bases, so the most derived match wins; if that
            // declaration is not published, a base declaration with the same name can still be
            // returned.
            for (Type T = TypeInfo; T != null; T = T.BaseType)
                foreach (PropertyInfo P in T.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (string.Equals(P.Name, PropName, StringComparison.OrdinalIgnoreCase) && IsPublished(P)) return P;
            return null;
        }

        public static MemberInfo GetPropInfo(Type TypeInfo, [In] string PropName, TTypeKinds AKinds)
        {
            MemberInfo Result = GetPropInfo(TypeInfo, PropName);
            // An AKinds of 0 skips the filter; asking for tkInteger on a string property gives
            // null.
            if (Result != null && AKinds != 0 && (KindOf(((PropertyInfo)Result).PropertyType) & AKinds) == 0) return null;
            return Result;
        }

        public static MemberInfo GetPropInfo(object Instance, [In] string PropName, TTypeKinds AKinds) =>
            Instance == null ? null : GetPropInfo(Instance.GetType(), PropName, AKinds);

        public static MemberInfo GetPropInfo(DelphiClass AClass, [In] string PropName, TTypeKinds AKinds) =>
            AClass == null ? null : GetPropInfo(AClass.InstanceType, PropName, AKinds);

        /// <summary>
        /// The published properties of the class, base class first.
        /// </summary>
        public static PropertyInfo[] GetPropList(Type TypeInfo)
        {
            System.Collections.Generic.List<PropertyInfo> Result = new System.Collections.Generic.List<PropertyInfo>();
            System.Collections.Generic.List<Type> Chain = new System.Collections.Generic.List<Type>();
            // Inserting at the front builds the chain root class first.
            for (Type T = TypeInfo; T != null; T = T.BaseType) Chain.Insert(0, T);
            foreach (Type T in Chain)
                foreach (PropertyInfo P in T.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (!IsPublished(P)) continue;
                    // A derived declaration replaces the base entry in place, keeping the base
                    // position; names that differ only in case collapse into one entry.
                    int Same = Result.FindIndex(X => string.Equals(X.Name, P.Name, StringComparison.OrdinalIgnoreCase));
                    if (Same >= 0) Result[Same] = P; else Result.Add(P);
                }
            return Result.ToArray();
        }

        static object Invoke(MethodInfo M, object Instance, object[] Args)
        {
            // Reflection wraps the target's exception in TargetInvocationException; rethrowing the
            // inner one keeps its original stack trace.
            try { return M.Invoke(Instance, Args); }
            catch (TargetInvocationException E) when (E.InnerException != null)
            {
                global::System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(E.InnerException).Throw();
                // Never reached; the compiler needs a return after Throw.
                return null;
            }
        }

        /// <summary>
        /// The stored_X method of the property's class decides; without one the property is
        /// stored.
        /// </summary>
        public static bool IsStoredProp(object Instance, MemberInfo PropInfo)
        {
            // A null instance or property counts as not stored.
            if (Instance == null || PropInfo == null) return false;
            MethodInfo M = Instance.GetType().GetMethod("stored_" + PropInfo.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            // A method of that name that does not return bool is ignored, and the property is
            // treated as stored.
            if (M == null || M.ReturnType != typeof(bool)) return true;
            return (bool)Invoke(M, Instance, null);
        }

        public static object GetPropValue(object Instance, MemberInfo PropInfo)
        {
            // PropInfo must be a PropertyInfo, or the cast throws; the true argument also accepts
            // a non-public getter.
            return Invoke(((PropertyInfo)PropInfo).GetGetMethod(true), Instance, null);
        }

        public static void SetPropValue(object Instance, MemberInfo PropInfo, object Value)
        {
            MethodInfo Setter = ((PropertyInfo)PropInfo).GetSetMethod(true);
            // A property without a setter raises EFilerError naming the property instead of
            // failing inside reflection.
            if (Setter == null)
                throw new Classes.EFilerError(SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SReadOnlyProperty), new object[] { PropInfo.Name }));
            Invoke(Setter, Instance, new[] { Value });
        }

        public static object GetObjectProp(object Instance, MemberInfo PropInfo, DelphiClass MinClass)
        {
            object Result = GetPropValue(Instance, PropInfo);
            // A value that is not a MinClass instance gives null rather than an error; a null
            // value passes through unchanged.
            if (MinClass != null && Result != null && !MinClass.InstanceType.IsInstanceOfType(Result)) return null;
            return Result;
        }

        public static object GetObjectProp(object Instance, MemberInfo PropInfo) => GetObjectProp(Instance, PropInfo, null);

        public static void SetObjectProp(object Instance, MemberInfo PropInfo, object Value) => SetPropValue(Instance, PropInfo, Value);

        /// <summary>
        /// An ordinal value (integer, enumeration, set, char or boolean) converted to the
        /// property's type.
        /// </summary>
        public static object OrdToValue(Type T, long Value)
        {
            // Enum.ToObject accepts values with no named member, so flag combinations for sets
            // come through.
            if (T.IsEnum) return Enum.ToObject(T, Value);
            if (T == typeof(bool)) return Value != 0;
            if (T == typeof(char)) return (char)Value;
            // The unchecked casts let negatives wrap, so -1 becomes 4294967295 for a uint; other
            // types go through Convert.ChangeType, which throws on overflow, for example 300 into
            // a byte.
            return Convert.ChangeType(unchecked(T == typeof(uint) ? (object)(uint)Value : T == typeof(ulong) ? (object)(ulong)Value : Value), T);
        }

        public static long GetOrdProp(object Instance, MemberInfo PropInfo)
        {
            object V = GetPropValue(Instance, PropInfo);
            // True gives 1, a char gives its code, null gives 0, and enums give their underlying
            // value.
            if (V is bool B) return B ? 1 : 0;
            if (V is char C) return C;
            return V == null ? 0 : Convert.ToInt64(V);
        }

        public static void SetOrdProp(object Instance, MemberInfo PropInfo, long Value)
        {
            // Converts the long to the property's type first, so the setter gets an argument of
            // its own type.
            SetPropValue(Instance, PropInfo, OrdToValue(((PropertyInfo)PropInfo).PropertyType, Value));
        }
    }
}
