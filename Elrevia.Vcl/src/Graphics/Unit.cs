/*
 * Supplies colour helpers for the graphics layer: constants that re-expose the TColor members,
 * conversion of a colour to a plain RGB integer, and an 8x8 two-colour checkerboard bitmap. The
 * static constructor forces the System and Windows unit class constructors to run first, so their
 * state is ready before any member here is used.
 */
using System;
using System.Runtime.CompilerServices;

namespace Elrevia.Vcl.Graphics
{
    public class Unit
    {
        public const TColor clBlack = TColor.clBlack, clMaroon = TColor.clMaroon, clGreen = TColor.clGreen, clOlive = TColor.clOlive,
            clNavy = TColor.clNavy, clPurple = TColor.clPurple, clTeal = TColor.clTeal, clGray = TColor.clGray, clSilver = TColor.clSilver,
            clRed = TColor.clRed, clLime = TColor.clLime, clYellow = TColor.clYellow, clBlue = TColor.clBlue, clFuchsia = TColor.clFuchsia,
            clAqua = TColor.clAqua, clWhite = TColor.clWhite, clNone = TColor.clNone, clDefault = TColor.clDefault,
            clScrollBar = TColor.clScrollBar, clBackground = TColor.clBackground, clActiveCaption = TColor.clActiveCaption,
            clInactiveCaption = TColor.clInactiveCaption, clMenu = TColor.clMenu, clWindow = TColor.clWindow,
            clWindowFrame = TColor.clWindowFrame, clMenuText = TColor.clMenuText, clWindowText = TColor.clWindowText,
            clCaptionText = TColor.clCaptionText, clActiveBorder = TColor.clActiveBorder, clInactiveBorder = TColor.clInactiveBorder,
            clAppWorkSpace = TColor.clAppWorkSpace, clHighlight = TColor.clHighlight, clHighlightText = TColor.clHighlightText,
            clBtnFace = TColor.clBtnFace, clBtnShadow = TColor.clBtnShadow, clGrayText = TColor.clGrayText, clBtnText = TColor.clBtnText,
            clInactiveCaptionText = TColor.clInactiveCaptionText, clBtnHighlight = TColor.clBtnHighlight,
            cl3DDkShadow = TColor.cl3DDkShadow, cl3DLight = TColor.cl3DLight, clInfoText = TColor.clInfoText, clInfoBk = TColor.clInfoBk;

        /// <summary>The RGB value of a colour: a system colour is looked up, others keep their low three bytes.</summary>
        public static int ColorToRGB(TColor Color)
        {
            // A negative value marks a system colour, so only its low byte is passed to
            // GetSysColor as the index.
            if ((int)Color < 0) return (int)Elrevia.Vcl.Windows.Unit.GetSysColor((int)Color & 0xFF);
            // Non-system colours drop the high byte. For example, 0x02FF8040 gives 0xFF8040.
            return (int)Color & 0xFFFFFF;
        }

        /// <summary>
        /// An 8x8 checkerboard of the two colours, for dithered brushes (a bitmap the caller owns).
        /// </summary>
        public static TBitmap AllocPatternBitmap(TColor BkColor, TColor FgColor)
        {
            TBitmap Result = new TBitmap();
            Result.Width = 8;
            Result.Height = 8;
            TCanvas C = Result.Canvas;
            C.Brush.Style = TBrushStyle.bsSolid;
            C.Brush.Color = BkColor;
            // The whole 8x8 area is filled with the background first, and the foreground pixels
            // are painted over it.
            C.FillRect(Elrevia.Vcl.Types.TRect.Create(0, 0, 8, 8));
            C.Brush.Color = FgColor;
            // Each row starts at column Y & 1. Even rows fill columns 0, 2, 4 and 6, and odd rows
            // fill 1, 3, 5 and 7, so 32 of the 64 pixels take FgColor.
            for (int Y = 0; Y < 8; Y++)
                for (int X = (Y & 1); X < 8; X += 2)
                    C.FillRect(Elrevia.Vcl.Types.TRect.Create(X, Y, X + 1, Y + 1));
            return Result;
        }

        static Unit()
        {
            // The System unit is initialised before the Windows unit.
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Windows.Unit).TypeHandle);
        }
    }
}
