// Stands in for the rest of the Windows API that the grids call (user32 scroll-bar shortcuts,
// ScrollWindow, MulDiv; gdi32 mapping modes, ExtCreatePen, PolyPolyline, RectVisible).
// The scroll-bar shortcuts go through GetScrollInfo/SetScrollInfo. Mapping modes are not kept:
// a device context always maps one logical unit to one pixel.
namespace Elrevia.Vcl.Windows
{
    using System;
    using System.Drawing;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl.Types;

    public partial class Unit
    {
        /// <summary>Number * Numerator / Denominator, rounded, without overflow; -1 when Denominator is 0.</summary>
        public static int MulDiv(int nNumber, int nNumerator, int nDenominator)
        {
            if (nDenominator == 0) return -1;
            return (int)global::System.Math.Round((double)((long)nNumber * nNumerator) / nDenominator, MidpointRounding.AwayFromZero);
        }

        public static int GetScrollPos([HWND] uint hWnd, int nBar)
        {
            tagSCROLLINFO S = new tagSCROLLINFO { fMask = Const.SIF_POS };
            return GetScrollInfo(hWnd, nBar, ref S) ? S.nPos : 0;
        }

        public static int SetScrollPos([HWND] uint hWnd, int nBar, int nPos, LongBool bRedraw)
        {
            int Old = GetScrollPos(hWnd, nBar);
            tagSCROLLINFO S = new tagSCROLLINFO { fMask = Const.SIF_POS, nPos = nPos };
            SetScrollInfo(hWnd, nBar, ref S, bRedraw);
            return Old;
        }

        public static LongBool GetScrollRange([HWND] uint hWnd, int nBar, out int lpMinPos, out int lpMaxPos)
        {
            tagSCROLLINFO S = new tagSCROLLINFO { fMask = Const.SIF_RANGE };
            LongBool Ok = GetScrollInfo(hWnd, nBar, ref S);
            lpMinPos = S.nMin;
            lpMaxPos = S.nMax;
            return Ok;
        }

        public static LongBool SetScrollRange([HWND] uint hWnd, int nBar, int nMinPos, int nMaxPos, LongBool bRedraw)
        {
            tagSCROLLINFO S = new tagSCROLLINFO { fMask = Const.SIF_RANGE, nMin = nMinPos, nMax = nMaxPos };
            SetScrollInfo(hWnd, nBar, ref S, bRedraw);
            return true;
        }

        /// <summary>As ScrollWindowEx: the clip rectangle is painted anew.</summary>
        public static LongBool ScrollWindow([HWND] uint hWnd, int XAmount, int YAmount, ref TRect lpRect, ref TRect lpClipRect)
        {
            InvalidateRect(hWnd, ref lpClipRect, true);
            return true;
        }

        /// <summary>Only MM_TEXT is kept; the previous mode is always MM_TEXT (1).</summary>
        public static int SetMapMode([HDC] uint hdc, int iMode) => DcOf(hdc) == null ? 0 : 1;

        public static LongBool SetWindowOrgEx([HDC] uint hdc, int x, int y, IntPtr lppt) => DcOf(hdc) != null;

        public static LongBool SetViewportExtEx([HDC] uint hdc, int x, int y, IntPtr lpsz) => DcOf(hdc) != null;

        public static LongBool SetWindowExtEx([HDC] uint hdc, int x, int y, IntPtr lpsz) => DcOf(hdc) != null;

        /// <summary>A solid pen of the brush's colour and the given width.</summary>
        public static uint ExtCreatePen(uint iPenStyle, uint cWidth, ref tagLOGBRUSH plbrush, uint cStyle, IntPtr pstyle) =>
            CreatePen(0, (int)cWidth, plbrush.lbColor);

        /// <summary>nCount polylines; apt[] holds their points one after another, asz[i] points each.</summary>
        public static LongBool PolyPolyline([HDC] uint hdc, TPoint[] apt, uint[] asz, uint csz)
        {
            if (DcOf(hdc) == null) return false;
            int P = 0;
            for (int I = 0; I < csz; I++)
            {
                for (int J = 0; J < asz[I]; J++, P++)
                    if (J == 0) MoveToEx(hdc, apt[P].X, apt[P].Y, IntPtr.Zero);
                    else LineTo(hdc, apt[P].X, apt[P].Y);
            }
            return true;
        }

        public static LongBool RectVisible([HDC] uint hdc, ref TRect lprect)
        {
            DcRec D = DcOf(hdc);
            return D != null && D.G.IsVisible(global::System.Drawing.Rectangle.FromLTRB(lprect.Left, lprect.Top, lprect.Right, lprect.Bottom));
        }
    }
}
