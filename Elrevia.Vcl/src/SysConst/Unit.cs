/*
 * Declares resource keys for error messages on number, date, time and boolean conversion, division
 * by zero, aborted operations, variant arrays and operations, OS errors and type conversion. Each
 * key is a public const string marked with TResourceKeyString, and none holds message text itself.
 * The static constructor first runs the class constructor of Elrevia.Delphi.System.Unit and then
 * calls InitializeResources.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.Types;
using System.Runtime.CompilerServices;

namespace Elrevia.Vcl.SysConst {
    /// <summary>
    /// Holds resource keys, not message text. Each value is "Elrevia.Vcl.SysConst:" plus the
    /// constant's own name, so a renamed constant must keep its value or its lookup no longer
    /// matches.
    /// </summary>
    public class Unit {
        /// <summary>
        /// As a const, this value is copied into every assembly that uses it at compile time, so a
        /// changed key reaches other assemblies only once they are rebuilt.
        /// </summary>
        [TResourceKeyString]
        public const System.String SInvalidInteger = "Elrevia.Vcl.SysConst:SInvalidInteger";
        [TResourceKeyString]
        public const System.String SInvalidFloat = "Elrevia.Vcl.SysConst:SInvalidFloat";
        [TResourceKeyString]
        public const System.String SInvalidDate = "Elrevia.Vcl.SysConst:SInvalidDate";
        [TResourceKeyString]
        public const System.String SInvalidTime = "Elrevia.Vcl.SysConst:SInvalidTime";
        [TResourceKeyString]
        public const System.String SInvalidDateTime = "Elrevia.Vcl.SysConst:SInvalidDateTime";
        [TResourceKeyString]
        public const System.String SInvalidTimeStamp = "Elrevia.Vcl.SysConst:SInvalidTimeStamp";
        [TResourceKeyString]
        public const System.String SInvalidBoolean = "Elrevia.Vcl.SysConst:SInvalidBoolean";
        /// <summary>
        /// The text after the colon is the constant's own name, so two constants can never share a
        /// key unless one value is edited to match the other.
        /// </summary>
        [TResourceKeyString]
        public const System.String SDivByZero = "Elrevia.Vcl.SysConst:SDivByZero";
        [TResourceKeyString]
        public const System.String SOperationAborted = "Elrevia.Vcl.SysConst:SOperationAborted";
        [TResourceKeyString]
        public const System.String SException = "Elrevia.Vcl.SysConst:SException";
        [TResourceKeyString]
        public const System.String SExceptTitle = "Elrevia.Vcl.SysConst:SExceptTitle";
        [TResourceKeyString]
        public const System.String SVarArrayBounds = "Elrevia.Vcl.SysConst:SVarArrayBounds";
        [TResourceKeyString]
        public const System.String SVarArrayLocked = "Elrevia.Vcl.SysConst:SVarArrayLocked";
        [TResourceKeyString]
        public const System.String SVarArrayWithHResult = "Elrevia.Vcl.SysConst:SVarArrayWithHResult";
        /// <summary>
        /// Keys that differ only in a trailing 1 or 2 (the InvalidOpOn, InvalidOpXOn and
        /// ConvertOverflow pairs) are separate entries, each needing its own resource text.
        /// </summary>
        [TResourceKeyString]
        public const System.String SVariantInvalidOpOn1 = "Elrevia.Vcl.SysConst:SVariantInvalidOpOn1";
        [TResourceKeyString]
        public const System.String SVariantInvalidOpOn2 = "Elrevia.Vcl.SysConst:SVariantInvalidOpOn2";
        [TResourceKeyString]
        public const System.String SVariantInvalidOpXOn1 = "Elrevia.Vcl.SysConst:SVariantInvalidOpXOn1";
        [TResourceKeyString]
        public const System.String SVariantInvalidOpXOn2 = "Elrevia.Vcl.SysConst:SVariantInvalidOpXOn2";
        [TResourceKeyString]
        public const System.String SVariantInvalidInvoke = "Elrevia.Vcl.SysConst:SVariantInvalidInvoke";
        [TResourceKeyString]
        public const System.String SVariantInvalidVarType = "Elrevia.Vcl.SysConst:SVariantInvalidVarType";
        [TResourceKeyString]
        public const System.String SVariantTypeCastOn = "Elrevia.Vcl.SysConst:SVariantTypeCastOn";
        [TResourceKeyString]
        public const System.String SVariantTypeCastTo = "Elrevia.Vcl.SysConst:SVariantTypeCastTo";
        [TResourceKeyString]
        public const System.String SVariantArrayCreateErrorIllegalBounds = "Elrevia.Vcl.SysConst:SVariantArrayCreateErrorIllegalBounds";
        [TResourceKeyString]
        public const System.String SVariantArrayInvalidDim = "Elrevia.Vcl.SysConst:SVariantArrayInvalidDim";
        [TResourceKeyString]
        public const System.String SInvalidVarCast = "Elrevia.Vcl.SysConst:SInvalidVarCast";
        [TResourceKeyString]
        public const System.String SInvalidVarOp = "Elrevia.Vcl.SysConst:SInvalidVarOp";
        [TResourceKeyString]
        public const System.String SInvalidVarNullOp = "Elrevia.Vcl.SysConst:SInvalidVarNullOp";
        [TResourceKeyString]
        public const System.String SVarTypeTooManyCustomTypes = "Elrevia.Vcl.SysConst:SVarTypeTooManyCustomTypes";
        [TResourceKeyString]
        public const System.String SVarTypeConvertOverflow1 = "Elrevia.Vcl.SysConst:SVarTypeConvertOverflow1";
        [TResourceKeyString]
        public const System.String SVarTypeConvertOverflow2 = "Elrevia.Vcl.SysConst:SVarTypeConvertOverflow2";
        [TResourceKeyString]
        public const System.String SVarInvalid = "Elrevia.Vcl.SysConst:SVarInvalid";
        [TResourceKeyString]
        public const System.String SVarIsEmpty = "Elrevia.Vcl.SysConst:SVarIsEmpty";
        /// <summary>
        /// SOSError and SUnkOSError are distinct keys; code choosing between them picks the key,
        /// and the text is resolved later from the key string.
        /// </summary>
        [TResourceKeyString]
        public const System.String SOSError = "Elrevia.Vcl.SysConst:SOSError";
        [TResourceKeyString]
        public const System.String SUnkOSError = "Elrevia.Vcl.SysConst:SUnkOSError";
        [TResourceKeyString]
        public const System.String SThreadingModel = "Elrevia.Vcl.SysConst:SThreadingModel";
        [TResourceKeyString]
        public const System.String SNonstandardException = "Elrevia.Vcl.SysConst:SNonstandardException";
        [TResourceKeyString]
        public const System.String SInvalidTypeConversion = "Elrevia.Vcl.SysConst:SInvalidTypeConversion";

        /// <summary>
        /// Called from the static constructor; with an empty body, loading this class does no work
        /// beyond running the System unit's class constructor.
        /// </summary>
        public static void InitializeResources() {
        }


        /// <summary>
        /// RunClassConstructor runs the System unit's static constructor if it has not run yet, so
        /// that unit's static state is set up before InitializeResources, whatever order the
        /// runtime would otherwise pick for touching the two classes.
        /// </summary>
        static Unit() {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);

            InitializeResources();
        }

    }
}
