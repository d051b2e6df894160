namespace Elrevia.Vcl.WinUtils {
    using System.Runtime.InteropServices;
    using Elrevia.Delphi.System;

    internal partial class ESafeArrayError {

        /// <summary>
        /// The error for a failed safe-array call: ErrorCode (and HResult) keep the result code,
        /// and a nonzero help context is kept in Data["HelpContext"] as ExceptionHelper does.
        /// </summary>
        public ESafeArrayError([Elrevia.Vcl.Windows.HRESULT] int AResult, [In][DefaultParameterValue("")] string AMessage, [In][DefaultParameterValue((xp)0)] xp AHelpContext) : base(AMessage) {
            FErrorCode = AResult;
            HResult = AResult;
            if (AHelpContext != 0) Data["HelpContext"] = (int)AHelpContext;
        }
    }
}
