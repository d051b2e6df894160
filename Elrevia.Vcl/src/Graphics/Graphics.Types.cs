using System;

namespace Elrevia.Vcl.Graphics
{
    /// <summary>
    /// A colour: 0x00BBGGRR, or a system colour (0xFF000000 plus the COLOR_ index), or clNone /
    /// clDefault.
    /// </summary>
    public enum TColor : int
    {
        clBlack = 0x000000, clMaroon = 0x000080, clGreen = 0x008000, clOlive = 0x008080, clNavy = 0x800000,
        clPurple = 0x800080, clTeal = 0x808000, clGray = 0x808080, clSilver = 0xC0C0C0, clRed = 0x0000FF,
        clLime = 0x00FF00, clYellow = 0x00FFFF, clBlue = 0xFF0000, clFuchsia = 0xFF00FF, clAqua = 0xFFFF00,
        clWhite = 0xFFFFFF, clNone = 0x1FFFFFFF, clDefault = 0x20000000,
        clScrollBar = -16777216, clBackground = -16777215, clActiveCaption = -16777214, clInactiveCaption = -16777213,
        clMenu = -16777212, clWindow = -16777211, clWindowFrame = -16777210, clMenuText = -16777209,
        clWindowText = -16777208, clCaptionText = -16777207, clActiveBorder = -16777206, clInactiveBorder = -16777205,
        clAppWorkSpace = -16777204, clHighlight = -16777203, clHighlightText = -16777202, clBtnFace = -16777201,
        clBtnShadow = -16777200, clGrayText = -16777199, clBtnText = -16777198, clInactiveCaptionText = -16777197,
        clBtnHighlight = -16777196, cl3DDkShadow = -16777195, cl3DLight = -16777194, clInfoText = -16777193,
        clInfoBk = -16777192
    }

    public enum TFontStyle : byte { fsBold = 0, fsItalic = 1, fsUnderline = 2, fsStrikeOut = 3 }

    [Flags]
    public enum TFontStyles : byte { fsBold = 1, fsItalic = 2, fsUnderline = 4, fsStrikeOut = 8 }

    /// <summary>The Windows pen styles PS_SOLID .. PS_INSIDEFRAME.</summary>
    public enum TPenStyle : byte { psSolid = 0, psDash = 1, psDot = 2, psDashDot = 3, psDashDotDot = 4, psClear = 5, psInsideFrame = 6 }

    /// <summary>
    /// The raster operations of a pen. The stand-in's device contexts draw with the pen colour in
    /// every mode (they have no raster operations).
    /// </summary>
    public enum TPenMode : byte
    {
        pmBlack = 0, pmWhite = 1, pmNop = 2, pmNot = 3, pmCopy = 4, pmNotCopy = 5, pmMergePenNot = 6, pmMaskPenNot = 7,
        pmMergeNotPen = 8, pmMaskNotPen = 9, pmMerge = 10, pmNotMerge = 11, pmMask = 12, pmNotMask = 13, pmXor = 14, pmNotXor = 15
    }

    public enum TBrushStyle : byte
    {
        bsSolid = 0, bsClear = 1, bsHorizontal = 2, bsVertical = 3, bsFDiagonal = 4, bsBDiagonal = 5, bsCross = 6, bsDiagCross = 7
    }

    public enum TCanvasOrientation : byte { coLeftToRight = 0, coRightToLeft = 1 }
}
