/*
 * Declares enums for button options: glyph layout relative to the caption, button state, stock
 * bit-button kinds, and a glyph count limited to a range.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.ActnList;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.ExtCtrls;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.ImgList;
using Elrevia.Vcl.StdCtrls;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Windows;
using static Elrevia.Vcl.Buttons.Unit;

namespace Elrevia.Vcl.Buttons
{
    internal enum GlyphFlags : byte { Default = 0 }
    /// <summary>
    /// Only the bounds are named, so the glyph count runs from 1 to 4 and the values between have
    /// no member names.
    /// </summary>
    [TSubrange]
    public enum TNumGlyphs : byte { MinValue = 1, MaxValue = 4 }
    public enum TButtonLayout : byte { blGlyphLeft = 0, blGlyphRight = 1, blGlyphTop = 2, blGlyphBottom = 3 }
    public enum TButtonState : byte { bsUp = 0, bsDisabled = 1, bsDown = 2, bsExclusive = 3 }
    public enum TBitBtnKind : byte { bkCustom = 0, bkOK = 1, bkCancel = 2, bkHelp = 3, bkYes = 4, bkNo = 5, bkClose = 6, bkAbort = 7, bkRetry = 8, bkIgnore = 9, bkAll = 10 }
}
