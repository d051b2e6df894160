/*
 * Exposes Delphi-style variant routines as static methods that pass their arguments to
 * VariantHelper, apart from InitializeVariants, whose body is empty. It also holds lookup tables
 * keyed by variant type number. The simple-type, .NET class and display-name tables each have 24
 * entries for numbers 0 through 23, so position 8 gives stStr, String and "String" together.
 * CTypeCodeToVarTypeArray maps type-code ordinals onto those numbers, and CCoercionMatrix gives
 * the common simple type for a pair of operands. The static constructor initializes the system,
 * SysUtils and SysConst units in that order and then calls InitializeVariants. The class keeps no
 * mutable state; the shared conversion settings are VariantHelper members.
 */
namespace Elrevia.Vcl.Variants {
    public class Unit {
        /// <summary>
        /// Maps a type-code ordinal to a variant type number; -1 marks codes with no variant type.
        /// Entry i answers for code i, so reordering either enumeration shifts every lookup after
        /// the change.
        /// </summary>
        internal readonly static int[] CTypeCodeToVarTypeArray = {
            0, 12, 1, 11, 22, 16, 17, 2, 18, 3, 19, 20, 21, 4, 5, 14, 23, -1, 8, -1, -1};
        /// <summary>
        /// Indexed by variant type number, so each position must stay aligned with CVarTypeToClass
        /// and CVarTypeAsText; the entries at 9, 13 and 15 are the gaps where those tables hold
        /// null or an empty name.
        /// </summary>
        internal readonly static global::Elrevia.Vcl.Variants.TSimpleType[] CVarTypeToSimpleTypeArray = {
            global::Elrevia.Vcl.Variants.TSimpleType.stEmp, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stI32, global::Elrevia.Vcl.Variants.TSimpleType.stI32, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stStr, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stBoo, global::Elrevia.Vcl.Variants.TSimpleType.stObj, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stI32, global::Elrevia.Vcl.Variants.TSimpleType.stU32, global::Elrevia.Vcl.Variants.TSimpleType.stU32, global::Elrevia.Vcl.Variants.TSimpleType.stU32, global::Elrevia.Vcl.Variants.TSimpleType.stI64, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stStr, global::Elrevia.Vcl.Variants.TSimpleType.stDtm};
        /// <summary>
        /// Square 13 by 13 table: row and column are simple-type ordinals of the two operands, and
        /// the cell is the common type both are coerced to. Row 0 and column 0 are all stErr, so an
        /// error operand never coerces.
        /// </summary>
        internal readonly static global::Elrevia.Vcl.Variants.TSimpleType[,] CCoercionMatrix = {
            {
                global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stErr}, {
                global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stEmp, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stBoo, global::Elrevia.Vcl.Variants.TSimpleType.stI32, global::Elrevia.Vcl.Variants.TSimpleType.stU32, global::Elrevia.Vcl.Variants.TSimpleType.stI64, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stStr, global::Elrevia.Vcl.Variants.TSimpleType.stObj}, {
                global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stNul}, {
                global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stBoo, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stBoo, global::Elrevia.Vcl.Variants.TSimpleType.stI32, global::Elrevia.Vcl.Variants.TSimpleType.stU32, global::Elrevia.Vcl.Variants.TSimpleType.stI64, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stBoo, global::Elrevia.Vcl.Variants.TSimpleType.stObj}, {
                global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stI32, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stI32, global::Elrevia.Vcl.Variants.TSimpleType.stI32, global::Elrevia.Vcl.Variants.TSimpleType.stU32, global::Elrevia.Vcl.Variants.TSimpleType.stI64, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stI32, global::Elrevia.Vcl.Variants.TSimpleType.stObj}, {
                global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stU32, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stU32, global::Elrevia.Vcl.Variants.TSimpleType.stU32, global::Elrevia.Vcl.Variants.TSimpleType.stU32, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stU32, global::Elrevia.Vcl.Variants.TSimpleType.stObj}, {
                global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stI64, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stI64, global::Elrevia.Vcl.Variants.TSimpleType.stI64, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stI64, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stI64, global::Elrevia.Vcl.Variants.TSimpleType.stObj}, {
                global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stObj}, {
                global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stObj}, {
                global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stObj}, {
                global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stObj}, {
                global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stStr, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stBoo, global::Elrevia.Vcl.Variants.TSimpleType.stI32, global::Elrevia.Vcl.Variants.TSimpleType.stU32, global::Elrevia.Vcl.Variants.TSimpleType.stI64, global::Elrevia.Vcl.Variants.TSimpleType.stU64, global::Elrevia.Vcl.Variants.TSimpleType.stDec, global::Elrevia.Vcl.Variants.TSimpleType.stDtm, global::Elrevia.Vcl.Variants.TSimpleType.stDbl, global::Elrevia.Vcl.Variants.TSimpleType.stStr, global::Elrevia.Vcl.Variants.TSimpleType.stObj}, {
                global::Elrevia.Vcl.Variants.TSimpleType.stErr, global::Elrevia.Vcl.Variants.TSimpleType.stObj, global::Elrevia.Vcl.Variants.TSimpleType.stNul, global::Elrevia.Vcl.Variants.TSimpleType.stObj, global::Elrevia.Vcl.Variants.TSimpleType.stObj, global::Elrevia.Vcl.Variants.TSimpleType.stObj, global::Elrevia.Vcl.Variants.TSimpleType.stObj, global::Elrevia.Vcl.Variants.TSimpleType.stObj, global::Elrevia.Vcl.Variants.TSimpleType.stObj, global::Elrevia.Vcl.Variants.TSimpleType.stObj, global::Elrevia.Vcl.Variants.TSimpleType.stObj, global::Elrevia.Vcl.Variants.TSimpleType.stObj, global::Elrevia.Vcl.Variants.TSimpleType.stObj}
        };
        /// <summary>
        /// Positions 0, 9, 13 and 15 are null, so callers must handle a missing class before using
        /// the result.
        /// </summary>
        internal readonly static global::System.Type[] CVarTypeToClass = {
            null, typeof(global::System.DBNull), typeof(global::System.Int16), typeof(global::System.Int32), typeof(global::System.Single), typeof(global::System.Double), typeof(global::Elrevia.Delphi.System.Currency), typeof(global::Elrevia.Delphi.System.TDateTime), typeof(global::System.String), null, typeof(global::System.Exception), typeof(global::System.Boolean), typeof(object), null, typeof(global::System.Decimal), null, typeof(global::System.SByte), typeof(global::System.Byte), typeof(global::System.UInt16), typeof(global::System.UInt32), typeof(global::System.Int64), typeof(global::System.UInt64), typeof(global::System.Char), typeof(global::System.DateTime)};
        /// <summary>
        /// Parallel to CVarTypeToClass; empty names sit at exactly the positions where that table
        /// holds null.
        /// </summary>
        internal readonly static string[] CVarTypeAsText = {
            "Empty", "Null", "SmallInt", "Integer", "Single", "Double", "Currency", "TDateTime", "String", "", "Error", "Boolean", "Object", "", "Decimal", "", "ShortInt", "Byte", "Word", "LongWord", "Int64", "UInt64", "Char", "DateTime"};
        /// <summary>
        /// Runs the static setup of the system, SysUtils and SysConst units first, so the helpers
        /// and message keys used later are ready.
        /// </summary>
        static Unit() {
            // RunClassConstructor runs a type's static constructor only if it has not run yet, so
            // these calls cost nothing when the units are already initialized and fix the order
            // when they are not.
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Elrevia.Delphi.System.Unit).TypeHandle);
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Elrevia.Vcl.SysUtils.Unit).TypeHandle);
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Elrevia.Vcl.SysConst.Unit).TypeHandle);
            // InitializeVariants runs only after the three units above, though its body is empty,
            // so the call currently has no effect.
            InitializeVariants();
        }

        /// <summary>
        /// The number returned is the code the VariantHelper converters switch on, and it lines up
        /// with the positions in CVarTypeAsText, CVarTypeToClass and CVarTypeToSimpleTypeArray. For
        /// example, 3 is Integer, Int32 and stI32, while 22 is Char with System.Char but stStr.
        /// </summary>
        public static int VarType([global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object AValue) {
            return global::Elrevia.Vcl.Variants.VariantHelper.VarType(AValue);
        }

        public static bool VarIsEmpty([global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object AValue) {
            return global::Elrevia.Vcl.Variants.VariantHelper.IsEmpty(AValue);
        }

        /// <summary>
        /// Null is code 1, the DBNull slot in CVarTypeToClass. Converters return their default for
        /// it unless NullStrictConvert is set, in which case they report a null cast error with
        /// their own target code.
        /// </summary>
        public static bool VarIsNull([global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object AValue) {
            return global::Elrevia.Vcl.Variants.VariantHelper.IsNull(AValue);
        }

        public static bool VarIsClear([global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object AValue) {
            return global::Elrevia.Vcl.Variants.VariantHelper.IsClear(AValue);
        }

        /// <summary>
        /// VariantHelper.ToString, by contrast, takes no replacement text and yields an empty
        /// string for Null unless NullStrictConvert is set, so the two routes can differ for the
        /// same Null value.
        /// </summary>
        public static string VarToStr([global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object AValue) {
            // Null is converted using the shared NullAsStringValue setting, so changing that
            // setting changes the result for every caller.
            return global::Elrevia.Vcl.Variants.VariantHelper.ToStr(AValue, global::Elrevia.Vcl.Variants.VariantHelper.NullAsStringValue);
        }

        /// <summary>
        /// Both operands go to the helper unchanged and in the order given.
        /// </summary>
        public static bool VarSameValue([global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object ALeft, [global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object ARight) {
            return global::Elrevia.Vcl.Variants.VariantHelper.SameValue(ALeft, ARight);
        }

        /// <summary>
        /// The helper's TVariantRelationship result is returned as is, with the operands in the
        /// order given.
        /// </summary>
        public static global::Elrevia.Vcl.Variants.TVariantRelationship VarCompareValue([global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object ALeft, [global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object ARight) {
            return global::Elrevia.Vcl.Variants.VariantHelper.CompareValue(ALeft, ARight);
        }

        /// <summary>
        /// Array type codes lie outside the lookup tables here. ToBytes, for instance, tests for
        /// 0x2011, which is far beyond the last table index of 23, so such a code must never be
        /// used to index CVarTypeAsText or its parallel tables.
        /// </summary>
        public static bool VarIsArray([global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object AValue) {
            return global::Elrevia.Vcl.Variants.VariantHelper.IsArray(AValue);
        }

        /// <summary>
        /// This uses the one-argument helper form, which returns only the element type.
        /// VarArrayElementsIsType below uses the form with an out value and a success flag.
        /// </summary>
        public static int VarArrayElementsType([global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object AValue) {
            return global::Elrevia.Vcl.Variants.VariantHelper.ArrayElementsType(AValue);
        }

        /// <summary>
        /// This is false both when AValue is not an array the helper can type and when the element
        /// type differs from AVarType.
        /// </summary>
        public static bool VarArrayElementsIsType([global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object AValue, int AVarType) {
            // vt gets its value only through the out argument of the helper call.
            int vt;
            // The && short-circuits, so vt is compared with AVarType only after the helper reports
            // success. A failed lookup therefore gives false and never compares a meaningless vt.
            return global::Elrevia.Vcl.Variants.VariantHelper.ArrayElementsType(AValue, out vt) && vt == AVarType;
        }

        [return: global::Elrevia.Vcl.Variants.Variant()]
        public static object VarArrayCreate([global::System.Runtime.InteropServices.In()] int[] ABounds, int AVarType) {
            // ABounds and AVarType are passed to the helper unchanged, and the variant the helper
            // builds is returned as is.
            return global::Elrevia.Vcl.Variants.VariantHelper.ArrayCreate(ABounds, AVarType);
        }

        [return: global::Elrevia.Vcl.Variants.Variant()]
        public static object VarArrayOf([global::System.Runtime.InteropServices.In()] params object[] AValues) {
            // Because AValues is a params array, VarArrayOf(1, "a") arrives as a two-element
            // object array. A single object[] argument becomes the params array itself rather than
            // one element.
            return global::Elrevia.Vcl.Variants.VariantHelper.ArrayOf(AValues);
        }

        public static int VarArrayDimCount([global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object AValue) {
            // The value and the count are passed through unchanged, with no check of whether
            // AValue is an array; VarIsArray is the separate test.
            return global::Elrevia.Vcl.Variants.VariantHelper.ArrayDimCount(AValue);
        }

        /// <summary>
        /// ADim is the dimension number passed through unchanged to the helper.
        /// </summary>
        public static int VarArrayLowBound([global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object AValue, int ADim) {
            return global::Elrevia.Vcl.Variants.VariantHelper.ArrayLowBound(AValue, ADim);
        }

        /// <summary>
        /// ADim has the same meaning as in VarArrayLowBound, so a loop from the low bound to this
        /// high bound, inclusive, covers one dimension.
        /// </summary>
        public static int VarArrayHighBound([global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object AValue, int ADim) {
            return global::Elrevia.Vcl.Variants.VariantHelper.ArrayHighBound(AValue, ADim);
        }

        [return: global::Elrevia.Vcl.Variants.Variant()]
        public static object Unassigned() {
            // This is the same value the VariantHelper copy and arithmetic routines return after
            // reporting a failure that the handler does not rethrow, for example in AddVariants or
            // CopyViaString.
            return global::Elrevia.Vcl.Variants.VariantHelper.Unassigned();
        }

        [return: global::Elrevia.Vcl.Variants.Variant()]
        public static object Null() {
            // The value created here is one the converters classify as code 1. Its conversion
            // result therefore depends on NullStrictConvert, and VarToStr renders it with
            // NullAsStringValue.
            return global::Elrevia.Vcl.Variants.VariantHelper.Null();
        }

        /// <summary>
        /// Destination is overwritten with a new value built from Source; when the cast fails the
        /// exception comes from the helper and Destination keeps its old value.
        /// </summary>
        public static void VarCast([global::Elrevia.Vcl.Variants.Variant()] ref object Destination, [global::System.Runtime.InteropServices.In()] [global::Elrevia.Vcl.Variants.Variant()] object Source, [global::System.Runtime.InteropServices.In()] int AVarType) {
            // The helper result is assigned in a single step. Destination therefore changes only
            // after CopyAsVarType returns and is never left half-built.
            Destination = global::Elrevia.Vcl.Variants.VariantHelper.CopyAsVarType(Source, AVarType);
        }

        public static int RegisterCustomVariantType([global::System.Runtime.InteropServices.In()] global::System.Type ASystemType) {
            // The type is registered by the helper, and the int it returns is passed back to the
            // caller unchanged.
            return global::Elrevia.Vcl.Variants.VariantHelper.RegisterCustomVariantType(ASystemType);
        }

        /// <summary>
        /// The body is empty, so the call from the static constructor and any later direct call do
        /// nothing.
        /// </summary>
        public static void InitializeVariants() {
        }
    }
}
