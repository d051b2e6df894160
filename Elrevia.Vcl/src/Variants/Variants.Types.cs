/*
 * Declares the shared vocabulary of the Variant support: marker attributes for object slots
 * holding a Variant or OleVariant, enums that classify values and set the comparison and
 * Boolean-to-text rules, a table from a Boolean outcome to a relationship, the native layout of an
 * array-carrying variant, and the EVariantError family. OleVariant members only hand values on or
 * forward to VariantHelper, so an OleVariant and a Variant share one representation. Most error
 * classes nest a kind object that stands for the class itself. Each kind records which exception
 * type it builds, and each derived kind links to VariantErrorKind.Instance as its parent.
 * EVariantError.CreateFmt takes such a kind to raise a formatted error of that type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Variants
{
    /// <summary>
    /// Marks an object parameter, field or result that holds a Variant ([Variant], also written
    /// Elrevia.Vcl.Variants.Variant).
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class VariantAttribute : Attribute { }

    /// <summary>
    /// Marks an object that holds an OleVariant.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class OleVariantAttribute : Attribute { }

    /// <summary>
    /// The kinds a value is sorted into for operations; the order is that of the rows and
    /// columns of Unit.CCoercionMatrix.
    /// </summary>
    public enum TSimpleType
    {
        /// <summary>
        /// The values run without gaps from 0 to 12, giving thirteen kinds that can index thirteen
        /// rows and columns directly. Inserting or reordering a member shifts every later index, so
        /// each lookup would land on another kind's cell.
        /// </summary>
        stErr = 0, stEmp = 1, stNul = 2, stBoo = 3, stI32 = 4, stU32 = 5, stI64 = 6, stU64 = 7,
        stDec = 8, stDtm = 9, stDbl = 10, stStr = 11, stObj = 12
    }

    /// <summary>
    /// The numbers are explicit, so code that stores or compares the ordinal keeps working.
    /// CBooleanToRelationship only ever yields vrEqual or vrNotEqual; vrLessThan and vrGreaterThan
    /// need an ordered comparison.
    /// </summary>
    public enum TVariantRelationship { vrEqual = 0, vrLessThan = 1, vrGreaterThan = 2, vrNotEqual = 3 }

    /// <summary>
    /// How Null takes part in comparisons: raise an error, never compare (false), or compare as
    /// the lowest value that equals only Null.
    /// </summary>
    public enum TNullCompareRule { ncrError = 0, ncrStrict = 1, ncrLoose = 2 }

    /// <summary>
    /// The letter case of a Boolean turned into text.
    /// </summary>
    public enum TBooleanToStringRule { bsrAsIs = 0, bsrLower = 1, bsrUpper = 2 }

    /// <summary>
    /// CBooleanToRelationship: the relationship for a comparison's outcome, indexed by the
    /// Boolean's ordinal (0 not equal, 1 equal).
    /// </summary>
    public class v
    {
        /// <summary>
        /// Index 0 (false) gives vrNotEqual and index 1 (true) gives vrEqual. For example, an
        /// equality test that comes out true indexes 1 and yields vrEqual. There are only two
        /// entries, so any index other than 0 or 1 throws IndexOutOfRangeException.
        /// </summary>
        public static readonly TVariantRelationship[] CBooleanToRelationship = { TVariantRelationship.vrNotEqual, TVariantRelationship.vrEqual };
    }

    /// <summary>
    /// A variant that carries a safe array: its type code and the array's pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TVarArrayData
    {
        /// <summary>
        /// With sequential layout the type code sits at offset 0 as a 16-bit value.
        /// </summary>
        public ushort VType;
        /// <summary>
        /// The three reserved words fill bytes 2 to 7, so VArray starts at offset 8 on both 32-bit
        /// and 64-bit processes, matching the OLE VARIANT layout of type word, three reserved words
        /// and then the value. Removing them would move the pointer to offset 4 in a 32-bit
        /// process.
        /// </summary>
        public ushort Reserved1;
        public ushort Reserved2;
        public ushort Reserved3;
        /// <summary>
        /// Its size follows the process: the whole struct is 12 bytes in a 32-bit process and 16
        /// bytes in a 64-bit one.
        /// </summary>
        public IntPtr VArray;
    }

    /// <summary>
    /// OleVariant and Variant hold the same values here: the conversions hand the value on.
    /// </summary>
    public class OleVariantHelper : TClassHelperBase
    {
        /// <summary>
        /// Returns the very same object reference, so the conversion copies nothing and changes no
        /// type.
        /// </summary>
        [return: OleVariant]
        public static object op_Implicit([In][Variant] object AValue) => AValue;

        /// <summary>
        /// SpecialName lets this pair act as the accessors of an indexed property. Reads go
        /// straight to VariantHelper.get_Items with the same object and indices, so OleVariant
        /// indexing behaves exactly like Variant indexing.
        /// </summary>
        [SpecialName]
        [return: OleVariant]
        public static object get_Items([OleVariant] object Self, params int[] AIndices) => VariantHelper.get_Items(Self, AIndices);

        /// <summary>
        /// Indices come in as a plain array here, unlike the params form of the getter, and the
        /// call forwards with the value unchanged.
        /// </summary>
        [SpecialName]
        public static void set_Items([OleVariant] object Self, int[] AIndices, [In][OleVariant] object AValue) => VariantHelper.set_Items(Self, AIndices, AValue);
    }

    //-- errors ------------------------------------------------------------------------------

    public class EVariantError : global::System.Exception
    {
        /// <summary>
        /// CreateInstance(string) builds the type through Activator with a message, so every
        /// exception type named by a kind must keep a public constructor taking a single string.
        /// </summary>
        public EVariantError() { }
        public EVariantError(string message) : base(message) { }
        public EVariantError(string message, global::System.Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Builds the error of the class reference's type with the formatted message.
        /// </summary>
        public static global::System.Exception CreateFmt(VariantErrorKind Self, [In] string Msg, [In] params object[] Args) => ExceptionHelper.CreateFmt(Self, Msg, Args);

        /// <summary>
        /// Acts as a class reference for EVariantError. Its constructor points FInstanceTypeHandle
        /// at the exception type, and CreateInstance asks Activator for a new InstanceType, either
        /// with no arguments or with the message.
        /// </summary>
        [ComVisible(false)]
        public class VariantErrorKind : DelphiClass
        {
            /// <summary>
            /// Each derived kind reads this field as its FClassParent. Touching it from a derived
            /// constructor runs this class's static set-up first, so the parent already exists when
            /// a derived kind is built.
            /// </summary>
            public static VariantErrorKind Instance = new VariantErrorKind();
            public VariantErrorKind() { FInstanceTypeHandle = typeof(EVariantError).TypeHandle; }
            public override object CreateInstance() => Activator.CreateInstance(InstanceType);
            /// <summary>
            /// Virtual, so a kind whose exception type needs other constructor arguments can
            /// override it.
            /// </summary>
            public virtual object CreateInstance(string message) => Activator.CreateInstance(InstanceType, message);
        }
    }

    public class EVariantInvalidOpError : EVariantError
    {
        public EVariantInvalidOpError() { }
        public EVariantInvalidOpError(string message) : base(message) { }
        public EVariantInvalidOpError(string message, global::System.Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Same pattern in every nested kind below: set the exception type it builds and take
        /// VariantErrorKind.Instance as its parent. Passing the singleton apf to CreateFmt
        /// therefore yields an EVariantInvalidOpError.
        /// </summary>
        [ComVisible(false)]
        public class VariantInvalidOpErrorKind : VariantErrorKind
        {
            public static VariantInvalidOpErrorKind apf = new VariantInvalidOpErrorKind();
            public VariantInvalidOpErrorKind() { FInstanceTypeHandle = typeof(EVariantInvalidOpError).TypeHandle; FClassParent = Instance; }
        }
    }

    public class EVariantInvalidNullOpError : EVariantError
    {
        public EVariantInvalidNullOpError() { }
        public EVariantInvalidNullOpError(string message) : base(message) { }
        public EVariantInvalidNullOpError(string message, global::System.Exception innerException) : base(message, innerException) { }

        [ComVisible(false)]
        public class VariantInvalidNullOpErrorKind : VariantErrorKind
        {
            public static VariantInvalidNullOpErrorKind apg = new VariantInvalidNullOpErrorKind();
            public VariantInvalidNullOpErrorKind() { FInstanceTypeHandle = typeof(EVariantInvalidNullOpError).TypeHandle; FClassParent = Instance; }
        }
    }

    public class EVariantInvalidInvokeError : EVariantError
    {
        public EVariantInvalidInvokeError() { }
        public EVariantInvalidInvokeError(string message) : base(message) { }
        public EVariantInvalidInvokeError(string message, global::System.Exception innerException) : base(message, innerException) { }

        [ComVisible(false)]
        public class VariantInvalidInvokeErrorKind : VariantErrorKind
        {
            public static VariantInvalidInvokeErrorKind aph = new VariantInvalidInvokeErrorKind();
            public VariantInvalidInvokeErrorKind() { FInstanceTypeHandle = typeof(EVariantInvalidInvokeError).TypeHandle; FClassParent = Instance; }
        }
    }

    public class EVariantInvalidVarTypeError : EVariantError
    {
        public EVariantInvalidVarTypeError() { }
        public EVariantInvalidVarTypeError(string message) : base(message) { }
        public EVariantInvalidVarTypeError(string message, global::System.Exception innerException) : base(message, innerException) { }

        [ComVisible(false)]
        public class VariantInvalidVarTypeErrorKind : VariantErrorKind
        {
            public static VariantInvalidVarTypeErrorKind apj = new VariantInvalidVarTypeErrorKind();
            public VariantInvalidVarTypeErrorKind() { FInstanceTypeHandle = typeof(EVariantInvalidVarTypeError).TypeHandle; FClassParent = Instance; }
        }
    }

    public class EVariantTypeCastError : EVariantError
    {
        public EVariantTypeCastError() { }
        public EVariantTypeCastError(string message) : base(message) { }
        public EVariantTypeCastError(string message, global::System.Exception innerException) : base(message, innerException) { }

        [ComVisible(false)]
        public class VariantTypeCastErrorKind : VariantErrorKind
        {
            public static VariantTypeCastErrorKind apd = new VariantTypeCastErrorKind();
            public VariantTypeCastErrorKind() { FInstanceTypeHandle = typeof(EVariantTypeCastError).TypeHandle; FClassParent = Instance; }
        }
    }

    public class EVariantTypeNullCastError : EVariantError
    {
        public EVariantTypeNullCastError() { }
        public EVariantTypeNullCastError(string message) : base(message) { }
        public EVariantTypeNullCastError(string message, global::System.Exception innerException) : base(message, innerException) { }

        [ComVisible(false)]
        public class VariantTypeNullCastErrorKind : VariantErrorKind
        {
            public static VariantTypeNullCastErrorKind apk = new VariantTypeNullCastErrorKind();
            public VariantTypeNullCastErrorKind() { FInstanceTypeHandle = typeof(EVariantTypeNullCastError).TypeHandle; FClassParent = Instance; }
        }
    }

    public class EVariantTypeCastOverflowError : EVariantError
    {
        public EVariantTypeCastOverflowError() { }
        public EVariantTypeCastOverflowError(string message) : base(message) { }
        public EVariantTypeCastOverflowError(string message, global::System.Exception innerException) : base(message, innerException) { }

        [ComVisible(false)]
        public class VariantTypeCastOverflowErrorKind : VariantErrorKind
        {
            public static VariantTypeCastOverflowErrorKind apc = new VariantTypeCastOverflowErrorKind();
            public VariantTypeCastOverflowErrorKind() { FInstanceTypeHandle = typeof(EVariantTypeCastOverflowError).TypeHandle; FClassParent = Instance; }
        }
    }

    /// <summary>
    /// Its kind follows the same pattern; the singleton apq builds EVariantArrayInvalidDim.
    /// </summary>
    public class EVariantArrayInvalidDim : EVariantError
    {
        public EVariantArrayInvalidDim() { }
        public EVariantArrayInvalidDim(string message) : base(message) { }
        public EVariantArrayInvalidDim(string message, global::System.Exception innerException) : base(message, innerException) { }

        [ComVisible(false)]
        public class hb : VariantErrorKind
        {
            public static hb apq = new hb();
            public hb() { FInstanceTypeHandle = typeof(EVariantArrayInvalidDim).TypeHandle; FClassParent = Instance; }
        }
    }

    /// <summary>
    /// Unlike the errors above, this one and the ones after it declare no nested kind; they are
    /// created through their constructors.
    /// </summary>
    public class EVariantInvalidArgError : EVariantError
    {
        public EVariantInvalidArgError() { }
        public EVariantInvalidArgError(string message) : base(message) { }
        public EVariantInvalidArgError(string message, global::System.Exception innerException) : base(message, innerException) { }
    }

    public class EVariantIsEmptyError : EVariantError
    {
        public EVariantIsEmptyError() { }
        public EVariantIsEmptyError(string message) : base(message) { }
        public EVariantIsEmptyError(string message, global::System.Exception innerException) : base(message, innerException) { }
    }

    public class EVariantNotAnArrayError : EVariantError
    {
        public EVariantNotAnArrayError() { }
        public EVariantNotAnArrayError(string message) : base(message) { }
        public EVariantNotAnArrayError(string message, global::System.Exception innerException) : base(message, innerException) { }
    }

    public class EVariantIsAnArrayError : EVariantError
    {
        public EVariantIsAnArrayError() { }
        public EVariantIsAnArrayError(string message) : base(message) { }
        public EVariantIsAnArrayError(string message, global::System.Exception innerException) : base(message, innerException) { }
    }

    public class EVariantArrayCreateError : EVariantError
    {
        public EVariantArrayCreateError() { }
        public EVariantArrayCreateError(string message) : base(message) { }
        public EVariantArrayCreateError(string message, global::System.Exception innerException) : base(message, innerException) { }
    }

    public class EVariantTooManyCustomTypes : EVariantError
    {
        public EVariantTooManyCustomTypes() { }
        public EVariantTooManyCustomTypes(string message) : base(message) { }
        public EVariantTooManyCustomTypes(string message, global::System.Exception innerException) : base(message, innerException) { }
    }
}
