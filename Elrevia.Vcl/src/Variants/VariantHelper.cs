/*
 * Raises the variant error family: every method here throws and none returns normally, which lets
 * callers such as HandleExceptionTranslation treat a call as the end of a branch. The
 * parameterless overloads construct a specific exception class with a fixed message. The other
 * overloads build the exception through EVariantError.CreateFmt with a kind value, a format string
 * and arguments, turning numeric var types into names with VarTypeAsText.
 */
using Elrevia.Delphi;
using Elrevia.Vcl.SysConst;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Variants
{
    public partial class VariantHelper
    {

        public static void VarInvalidOpError()
        {
            throw new EVariantInvalidOpError(global::Elrevia.Vcl.SysConst.Unit.SInvalidVarOp);
        }

        public static void VarInvalidOpError(int ASourceType)
        {
            // The format string takes one argument: the name of the source var type.
            throw EVariantError.CreateFmt(EVariantInvalidOpError.VariantInvalidOpErrorKind.apf, global::Elrevia.Vcl.SysConst.Unit.SVariantInvalidOpOn1,
              new object[] { VarTypeAsText(ASourceType) });
        }

        public static void VarInvalidOpError(int ASourceType, int ADestType)
        {
            // Two-type form. The argument order matches the format, with the source first and the
            // destination second.
            throw EVariantError.CreateFmt(EVariantInvalidOpError.VariantInvalidOpErrorKind.apf, global::Elrevia.Vcl.SysConst.Unit.SVariantInvalidOpOn2,
               new object[] { VarTypeAsText(ASourceType), VarTypeAsText(ADestType) });
        }

        public static void VarInvalidOpError(string AOperation, int ASourceType)
        {
            // AOperation comes first in the arguments, ahead of the var type name.
            throw EVariantError.CreateFmt(EVariantInvalidOpError.VariantInvalidOpErrorKind.apf, global::Elrevia.Vcl.SysConst.Unit.SVariantInvalidOpXOn1,
              new object[] { AOperation, VarTypeAsText(ASourceType) });
        }

        public static void VarInvalidOpError(string AOperation, int ASourceType, int ADestType)
        {
            throw EVariantError.CreateFmt(EVariantInvalidOpError.VariantInvalidOpErrorKind.apf, global::Elrevia.Vcl.SysConst.Unit.SVariantInvalidOpXOn2,
               new object[] { AOperation, VarTypeAsText(ASourceType), VarTypeAsText(ADestType) });
        }

        public static void VarInvalidNullOpError(string AOperation)
        {
            throw EVariantError.CreateFmt(EVariantInvalidNullOpError.VariantInvalidNullOpErrorKind.apg, global::Elrevia.Vcl.SysConst.Unit.SInvalidVarNullOp,
              new object[] { AOperation });
        }

        public static void VarInvalidInvokeError(string AMethod, int ASourceType)
        {
            // The invoked method's name is formatted together with the var type of the value it
            // was called on.
            throw EVariantError.CreateFmt(EVariantInvalidInvokeError.VariantInvalidInvokeErrorKind.aph, global::Elrevia.Vcl.SysConst.Unit.SVariantInvalidInvoke,
              new object[] { AMethod, VarTypeAsText(ASourceType) });
        }

        public static void VarInvalidInvokeError(string AMethod, int ASourceType, int ADestType)
        {
            // Uses the same format string as the single-type overload but passes a third argument,
            // the destination type name.
            throw EVariantError.CreateFmt(EVariantInvalidInvokeError.VariantInvalidInvokeErrorKind.aph, global::Elrevia.Vcl.SysConst.Unit.SVariantInvalidInvoke,
              new object[] { AMethod, VarTypeAsText(ASourceType), VarTypeAsText(ADestType) });
        }

        public static void VarInvalidArgError()
        {
            throw new EVariantInvalidArgError(global::Elrevia.Vcl.SysConst.Unit.SVarInvalid);
        }

        public static void VarInvalidVarTypeError(int ASourceType)
        {
            // The var type is passed as its raw number rather than through VarTypeAsText, so the
            // message shows the number itself.
            throw EVariantError.CreateFmt(EVariantInvalidVarTypeError.VariantInvalidVarTypeErrorKind.apj, global::Elrevia.Vcl.SysConst.Unit.SVariantInvalidVarType,
              new object[] { ASourceType });
        }

        public static void VarTypeCastError()
        {
            throw new EVariantTypeCastError(global::Elrevia.Vcl.SysConst.Unit.SInvalidVarCast);
        }

        public static void VarTypeCastError(int ASourceType)
        {
            throw EVariantError.CreateFmt(EVariantTypeCastError.VariantTypeCastErrorKind.apd, global::Elrevia.Vcl.SysConst.Unit.SVariantTypeCastOn,
              new object[] { VarTypeAsText(ASourceType) });
        }

        public static void VarTypeCastError(int ASourceType, int ADestType)
        {
            throw EVariantError.CreateFmt(EVariantTypeCastError.VariantTypeCastErrorKind.apd, global::Elrevia.Vcl.SysConst.Unit.SVariantTypeCastTo,
               new object[] { VarTypeAsText(ASourceType), VarTypeAsText(ADestType) });
        }

        public static void VarTypeNullCastError(int ASourceType)
        {
            // Reuses the two-type cast message and fills in varNull as the destination. Only the
            // exception kind tells it apart from an ordinary cast error.
            throw EVariantError.CreateFmt(EVariantTypeNullCastError.VariantTypeNullCastErrorKind.apk, global::Elrevia.Vcl.SysConst.Unit.SVariantTypeCastTo,
              new object[] { VarTypeAsText(ASourceType), VarTypeAsText(varNull) });
        }

        public static void VarTypeCastOverflowError(int ASourceType)
        {
            // Reached from HandleExceptionTranslation for overflow and range exceptions.
            throw EVariantError.CreateFmt(EVariantTypeCastOverflowError.VariantTypeCastOverflowErrorKind.apc, global::Elrevia.Vcl.SysConst.Unit.SVarTypeConvertOverflow1,
              new object[] { VarTypeAsText(ASourceType) });
        }

        public static void VarTypeCastOverflowError(int ASourceType, int ADestType)
        {
            throw EVariantError.CreateFmt(EVariantTypeCastOverflowError.VariantTypeCastOverflowErrorKind.apc, global::Elrevia.Vcl.SysConst.Unit.SVarTypeConvertOverflow2,
               new object[] { VarTypeAsText(ASourceType), VarTypeAsText(ADestType) });
        }

        public static void VarIsEmptyError()
        {
            throw new EVariantIsEmptyError(global::Elrevia.Vcl.SysConst.Unit.SVarIsEmpty);
        }

        public static void VarNotAnArrayError()
        {
            // Shares the SVarInvalid message with VarIsAnArrayError and VarInvalidArgError. Only
            // the exception class tells them apart.
            throw new EVariantNotAnArrayError(global::Elrevia.Vcl.SysConst.Unit.SVarInvalid);
        }

        public static void VarIsAnArrayError()
        {
            throw new EVariantIsAnArrayError(global::Elrevia.Vcl.SysConst.Unit.SVarInvalid);
        }
    }
}
