// Stands in for the Windows API (gdi32 and the drawing part of user32: device contexts, pens,
// brushes, fonts, bitmaps, text and frame drawing). A device context is a number in the table
// below that maps to a System.Drawing.Graphics with the GDI state (selected objects, colours,
// current position); a GDI object is a number that maps to a System.Drawing pen, brush, font or
// bitmap. Colours are Windows COLORREF values (0x00BBGGRR).
namespace Elrevia.Vcl.Windows
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Windows.Forms;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl.Types;
    using DRect = System.Drawing.Rectangle;

    public partial class Unit
    {
        internal sealed class DcRec
        {
            internal Graphics G;
            internal bool Owned;
            internal uint Hwnd, Pen, Brush, Font, Bitmap, TextColor, BkColor = 0xFFFFFF;
            internal int BkMode = Const.OPAQUE;
            internal Point Pos;
            internal Stack<object[]> Saved = new Stack<object[]>();
        }

        /// <summary>A pen or brush that draws nothing (PS_NULL, BS_NULL).</summary>
        sealed class Hollow { internal bool IsPen; }

        static readonly Dictionary<uint, object> Gdi = new Dictionary<uint, object>();
        static readonly HashSet<uint> Stock = new HashSet<uint>();
        const uint StockBase = 0x80, SysBrushBase = 0xC0;

        internal static uint AddGdiObject(object O) { lock (Wnds) { uint H = NextHandle++; Gdi[H] = O; return H; } }

        /// <summary>The System.Drawing object (pen, brush, font, bitmap) or DC behind a handle.</summary>
        internal static object GdiObject(uint H)
        {
            object O;
            lock (Wnds) if (Gdi.TryGetValue(H, out O)) return O;
            if (H >= StockBase && H < StockBase + 20) return GdiObject(GetStockObject((int)(H - StockBase)));
            return null;
        }

        static DcRec DcOf(uint H) => GdiObject(H) as DcRec;

        /// <summary>The Graphics of a device context.</summary>
        internal static Graphics DcGraphics(uint hDC) => DcOf(hDC)?.G;

        internal static uint NewDC(Graphics G, uint Hwnd, bool Owned)
        {
            DcRec D = new DcRec { G = G, Owned = Owned, Hwnd = Hwnd, Pen = GetStockObject(7), Brush = GetStockObject(0), Font = GetStockObject(13) };
            Wnd W = Find(Hwnd);
            // The window's own font is selected into the new DC here, whereas a DC from Windows
            // GetDC starts with the system font whatever font the window was given.
            if (W != null && W.Font != 0) D.Font = W.Font;
            G.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            return AddGdiObject(D);
        }

        static Color ToColor(uint C) => Color.FromArgb((int)(C & 0xFF), (int)(C >> 8 & 0xFF), (int)(C >> 16 & 0xFF));

        static uint ToColorRef(Color C) => (uint)(C.R | C.G << 8 | C.B << 16);

        static Rectangle ToRect(TRect R) => DRect.FromLTRB(R.Left, R.Top, R.Right, R.Bottom);

        [return: HDC]
        public static uint GetDC([HWND] uint hWnd)
        {
            Wnd W = Find(hWnd);
            if (hWnd != 0 && W == null) return 0;
            return NewDC(W == null ? Graphics.FromImage(new Bitmap(1, 1)) : W.Ctl.CreateGraphics(), hWnd, true);
        }

        [return: HDC]
        public static uint GetDCEx([HWND] uint hWnd, uint hrgnClip, uint flags) => GetDC(hWnd);

        public static int ReleaseDC([HWND] uint hWnd, [HDC] uint hDC) => DeleteDC(hDC) ? 1 : 0;

        [return: HDC]
        public static uint CreateCompatibleDC([HDC] uint hdc)
        {
            // The memory DC starts with a 1x1 colour bitmap and ignores hdc, whereas Windows
            // starts it with a 1x1 monochrome bitmap.
            uint B = AddGdiObject(new Bitmap(1, 1));
            uint D = NewDC(Graphics.FromImage((Bitmap)GdiObject(B)), 0, true);
            DcOf(D).Bitmap = B;
            return D;
        }

        public static LongBool DeleteDC([HDC] uint hdc)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return false;
            if (D.Owned) D.G.Dispose();
            lock (Wnds) Gdi.Remove(hdc);
            return true;
        }

        public static uint GetStockObject(int i)
        {
            uint H = StockBase + (uint)i;
            lock (Wnds)
            {
                if (Gdi.ContainsKey(H)) return H;
                object O;
                switch (i)
                {
                    case 0: case 1: case 2: case 3: case 4:
                        O = new SolidBrush(new[] { Color.White, Color.FromArgb(192, 192, 192), Color.Gray, Color.FromArgb(64, 64, 64), Color.Black }[i]); break;
                    case 5: O = new Hollow(); break;
                    case 6: O = new Pen(Color.White); break;
                    case 7: O = new Pen(Color.Black); break;
                    case 8: O = new Hollow { IsPen = true }; break;
                    case 10: case 11: case 16: O = new Font(FontFamily.GenericMonospace, 13, GraphicsUnit.Pixel); break;
                    case 12: case 13: case 14: case 17: O = new Font(FontFamily.GenericSansSerif, 11, GraphicsUnit.Pixel); break;
                    // Indices without a case, DEFAULT_PALETTE, DC_BRUSH and DC_PEN among them,
                    // give 0 here though Windows has those stock objects; the stock fonts are
                    // generic families at fixed pixel sizes, not the real system fonts.
                    default: return 0;
                }
                Gdi[H] = O;
                Stock.Add(H);
                return H;
            }
        }

        public static uint SelectObject([HDC] uint hdc, uint h)
        {
            DcRec D = DcOf(hdc);
            object O = GdiObject(h);
            if (D == null || O == null) return 0;
            uint Old;
            if (O is Pen || O is Hollow && ((Hollow)O).IsPen) { Old = D.Pen; D.Pen = h; }
            else if (O is Brush || O is Hollow) { Old = D.Brush; D.Brush = h; }
            else if (O is Font) { Old = D.Font; D.Font = h; }
            else if (O is Bitmap)
            {
                // Any DC takes the bitmap and draws on it from here on, whereas Windows accepts a
                // bitmap only in a memory DC.
                Old = D.Bitmap;
                D.Bitmap = h;
                if (D.Owned) D.G.Dispose();
                D.G = Graphics.FromImage((Bitmap)O);
                D.Owned = true;
            }
            else return 0;
            return Old;
        }

        public static LongBool DeleteObject(uint ho)
        {
            object O = GdiObject(ho);
            if (O == null || O is DcRec || Stock.Contains(ho)) return O != null && !(O is DcRec);
            lock (Wnds) Gdi.Remove(ho);
            (O as IDisposable)?.Dispose();
            return true;
        }

        public static uint CreatePen(int iStyle, int cWidth, uint color)
        {
            if (iStyle == 5) return AddGdiObject(new Hollow { IsPen = true });
            Pen P = new Pen(ToColor(color), global::System.Math.Max(1, cWidth));
            // Dash styles are kept at any width here, whereas Windows makes a solid pen when a
            // dotted or dashed style is asked for with a width above one pixel.
            if (iStyle >= 1 && iStyle <= 4) P.DashStyle = (DashStyle)iStyle;
            if (iStyle == 6) P.Alignment = PenAlignment.Inset;
            return AddGdiObject(P);
        }

        public static uint CreateSolidBrush(uint color) => AddGdiObject(new SolidBrush(ToColor(color)));

        /// <summary>Solid (BS_SOLID), hollow (BS_NULL) and hatched (BS_HATCHED) brushes.</summary>
        public static uint CreateBrushIndirect(ref tagLOGBRUSH plbrush)
        {
            if (plbrush.lbStyle == 1) return AddGdiObject(new Hollow());
            if (plbrush.lbStyle == 2)
            {
                HatchStyle[] Styles = { HatchStyle.Horizontal, HatchStyle.Vertical, HatchStyle.ForwardDiagonal, HatchStyle.BackwardDiagonal, HatchStyle.Cross, HatchStyle.DiagonalCross };
                // The gaps between hatch lines are always transparent, whereas Windows fills them
                // with the DC background colour when the background mode is OPAQUE.
                return AddGdiObject(new HatchBrush(Styles[plbrush.lbHatch % 6], ToColor(plbrush.lbColor), Color.Transparent));
            }
            // Pattern and DIB pattern brush styles fall through to a solid brush of lbColor,
            // whereas Windows builds them from the pattern.
            return CreateSolidBrush(plbrush.lbColor);
        }

        public static uint CreatePatternBrush(uint hbm)
        {
            Bitmap B = GdiObject(hbm) as Bitmap;
            return B == null ? 0 : AddGdiObject(new TextureBrush(B));
        }

        /// <summary>
        /// A negative height is the character height in pixels, a positive one the cell height; the
        /// face name goes to the font system (unknown names give its default face).
        /// </summary>
        public static uint CreateFontIndirect(ref tagLOGFONT lplf)
        {
            FontStyle S = (lplf.lfWeight >= 600 ? FontStyle.Bold : 0) | (lplf.lfItalic != 0 ? FontStyle.Italic : 0)
                | (lplf.lfUnderline != 0 ? FontStyle.Underline : 0) | (lplf.lfStrikeOut != 0 ? FontStyle.Strikeout : 0);
            // Only height, weight, italic, underline, strike-out and face name are used; width,
            // escapement, character set and quality are ignored, and a positive cell height
            // becomes four fifths of itself (20 gives 16) rather than being taken from the font's
            // internal leading.
            int H = lplf.lfHeight == 0 ? 11 : global::System.Math.Abs(lplf.lfHeight);
            if (lplf.lfHeight > 0) H = global::System.Math.Max(1, H * 4 / 5);
            return AddGdiObject(new Font(string.IsNullOrEmpty(lplf.lfFaceName) ? FontFamily.GenericSansSerif.Name : lplf.lfFaceName, H, S, GraphicsUnit.Pixel));
        }

        public static uint CreateCompatibleBitmap([HDC] uint hdc, int cx, int cy) =>
            AddGdiObject(new Bitmap(global::System.Math.Max(cx, 1), global::System.Math.Max(cy, 1)));

        static readonly KnownColor[] SysColors = { KnownColor.ScrollBar, KnownColor.Desktop, KnownColor.ActiveCaption, KnownColor.InactiveCaption,
            KnownColor.Menu, KnownColor.Window, KnownColor.WindowFrame, KnownColor.MenuText, KnownColor.WindowText, KnownColor.ActiveCaptionText,
            KnownColor.ActiveBorder, KnownColor.InactiveBorder, KnownColor.AppWorkspace, KnownColor.Highlight, KnownColor.HighlightText,
            KnownColor.Control, KnownColor.ControlDark, KnownColor.GrayText, KnownColor.ControlText, KnownColor.InactiveCaptionText,
            KnownColor.ControlLightLight, KnownColor.ControlDarkDark, KnownColor.ControlLight, KnownColor.InfoText, KnownColor.Info,
            KnownColor.Control, KnownColor.HotTrack, KnownColor.GradientActiveCaption, KnownColor.GradientInactiveCaption,
            KnownColor.MenuHighlight, KnownColor.MenuBar };

        public static uint GetSysColor(int nIndex) => nIndex >= 0 && nIndex < SysColors.Length ? ToColorRef(Color.FromKnownColor(SysColors[nIndex])) : 0;

        public static uint GetSysColorBrush(int nIndex)
        {
            uint H = SysBrushBase + (uint)nIndex;
            // Any index gets a brush, black when it is out of range, whereas Windows returns NULL
            // for an index it does not support.
            lock (Wnds) if (!Gdi.ContainsKey(H)) { Gdi[H] = new SolidBrush(ToColor(GetSysColor(nIndex))); Stock.Add(H); }
            return H;
        }

        public static uint SetTextColor([HDC] uint hdc, uint color) { DcRec D = DcOf(hdc); if (D == null) return 0xFFFFFFFF; uint O = D.TextColor; D.TextColor = color; return O; }

        public static uint SetBkColor([HDC] uint hdc, uint color) { DcRec D = DcOf(hdc); if (D == null) return 0xFFFFFFFF; uint O = D.BkColor; D.BkColor = color; return O; }

        public static int SetBkMode([HDC] uint hdc, int mode) { DcRec D = DcOf(hdc); if (D == null) return 0; int O = D.BkMode; D.BkMode = mode; return O; }

        // True colour everywhere: every colour is its own nearest.
        public static uint GetNearestColor([HDC] uint hdc, uint color) => color;

        public static int GetDeviceCaps([HDC] uint hdc, int index)
        {
            switch (index)
            {
                // hdc is ignored, so memory and printer DCs report the primary screen too; DPI is
                // fixed at 96, and indices not listed give 0 where Windows gives the real value.
                case Const.LOGPIXELSX: case Const.LOGPIXELSY: return 96;
                case 8: return Screen.PrimaryScreen.Bounds.Width;    // HORZRES
                case 10: return Screen.PrimaryScreen.Bounds.Height;  // VERTRES
                case 12: return 32;                                  // BITSPIXEL
                case 14: return 1;                                   // PLANES
                case 24: return -1;                                  // NUMCOLORS
            }
            return 0;
        }

        public static int SaveDC([HDC] uint hdc)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return 0;
            D.Saved.Push(new object[] { D.G.Save(), D.Pen, D.Brush, D.Font, D.TextColor, D.BkColor, D.BkMode, D.Pos });
            return D.Saved.Count;
        }

        public static LongBool RestoreDC([HDC] uint hdc, int nSavedDC)
        {
            DcRec D = DcOf(hdc);
            if (D == null || D.Saved.Count == 0) return false;
            int Level = nSavedDC < 0 ? D.Saved.Count + 1 + nSavedDC : nSavedDC;
            object[] S = null;
            while (D.Saved.Count >= Level && D.Saved.Count > 0) S = D.Saved.Pop();
            if (S == null) return false;
            D.G.Restore((GraphicsState)S[0]);
            D.Pen = (uint)S[1]; D.Brush = (uint)S[2]; D.Font = (uint)S[3]; D.TextColor = (uint)S[4]; D.BkColor = (uint)S[5]; D.BkMode = (int)S[6]; D.Pos = (Point)S[7];
            return true;
        }

        static int ClipKind(DcRec D) => D.G.IsClipEmpty ? 1 : 2;

        public static int IntersectClipRect([HDC] uint hdc, int left, int top, int right, int bottom)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return 0;
            D.G.IntersectClip(DRect.FromLTRB(left, top, right, bottom));
            return ClipKind(D);
        }

        public static int ExcludeClipRect([HDC] uint hdc, int left, int top, int right, int bottom)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return 0;
            D.G.ExcludeClip(DRect.FromLTRB(left, top, right, bottom));
            // This always reports COMPLEXREGION, whereas Windows reports the actual type of the
            // remaining region.
            return 3;
        }

        /// <summary>Only region 0 (no clipping) is known here.</summary>
        public static int SelectClipRgn([HDC] uint hdc, uint hrgn)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return 0;
            D.G.ResetClip();
            return 2;
        }

        public static int GetClipBox([HDC] uint hdc, out TRect lprect)
        {
            lprect = default(TRect);
            DcRec D = DcOf(hdc);
            if (D == null) return 0;
            RectangleF R = D.G.VisibleClipBounds;
            lprect = TRect.Create((int)R.Left, (int)R.Top, (int)global::System.Math.Ceiling(R.Right), (int)global::System.Math.Ceiling(R.Bottom));
            return ClipKind(D);
        }

        // ---- drawing ----

        static Pen PenOf(DcRec D) => GdiObject(D.Pen) as Pen;

        static Brush BrushOf(DcRec D) => GdiObject(D.Brush) as Brush;

        static Font FontOf(DcRec D) => GdiObject(D.Font) as Font ?? (Font)GdiObject(GetStockObject(13));

        public static LongBool MoveToEx([HDC] uint hdc, int x, int y, IntPtr lppt)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return false;
            // lppt is ignored, whereas Windows writes the previous position there when it is not
            // null.
            D.Pos = new Point(x, y);
            return true;
        }

        /// <summary>A line from the current position up to (not including) the end point.</summary>
        public static LongBool LineTo([HDC] uint hdc, int x, int y)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return false;
            Pen P = PenOf(D);
            if (P != null)
            {
                if (P.Width <= 1 && (D.Pos.X == x || D.Pos.Y == y))
                {
                    // GDI leaves out the last pixel; a straight thin line is filled so that it does too.
                    Rectangle R = DRect.FromLTRB(global::System.Math.Min(D.Pos.X, x), global::System.Math.Min(D.Pos.Y, y),
                        global::System.Math.Max(D.Pos.X, x), global::System.Math.Max(D.Pos.Y, y));
                    if (D.Pos.X == x) R.Width = 1; else R.Height = 1;
                    if (D.Pos.X == x && y < D.Pos.Y || D.Pos.Y == y && x < D.Pos.X) R.Offset(D.Pos.X == x ? 0 : 1, D.Pos.Y == y ? 0 : 1);
                    using (SolidBrush B = new SolidBrush(P.Color)) D.G.FillRectangle(B, R);
                }
                else D.G.DrawLine(P, D.Pos.X, D.Pos.Y, x, y);
            }
            D.Pos = new Point(x, y);
            return true;
        }

        /// <summary>Filled with the brush and outlined with the pen; right and bottom lie outside.</summary>
        public static LongBool Rectangle([HDC] uint hdc, int left, int top, int right, int bottom)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return false;
            Brush B = BrushOf(D);
            Pen P = PenOf(D);
            if (B != null) D.G.FillRectangle(B, DRect.FromLTRB(left, top, right, bottom));
            if (P != null && right - left > 0 && bottom - top > 0)
            {
                int W = (int)P.Width, H = W / 2;
                D.G.DrawRectangle(P, left + H, top + H, right - left - W, bottom - top - W);
            }
            return true;
        }

        public static int FillRect([HDC] uint hDC, ref TRect lprc, uint hbr)
        {
            DcRec D = DcOf(hDC);
            Brush B = GdiObject(hbr <= 31 && hbr > 0 ? GetSysColorBrush((int)hbr - 1) : hbr) as Brush;
            if (D == null || B == null) return 0;
            D.G.FillRectangle(B, ToRect(lprc));
            return 1;
        }

        public static int FrameRect([HDC] uint hDC, ref TRect lprc, uint hbr)
        {
            DcRec D = DcOf(hDC);
            Brush B = GdiObject(hbr) as Brush;
            if (D == null || B == null || lprc.IsEmpty()) return 0;
            Rectangle R = ToRect(lprc);
            D.G.FillRectangle(B, R.Left, R.Top, R.Width, 1);
            D.G.FillRectangle(B, R.Left, R.Bottom - 1, R.Width, 1);
            D.G.FillRectangle(B, R.Left, R.Top, 1, R.Height);
            D.G.FillRectangle(B, R.Right - 1, R.Top, 1, R.Height);
            return 1;
        }

        public static LongBool DrawFocusRect([HDC] uint hDC, ref TRect lprc)
        {
            DcRec D = DcOf(hDC);
            if (D == null) return false;
            // The rectangle is drawn as a plain dotted rectangle, not XORed as Windows does, so a
            // second call on the same rectangle does not erase the first.
            ControlPaint.DrawFocusRectangle(D.G, ToRect(lprc));
            return true;
        }

        /// <summary>
        /// Fills with the brush (PATCOPY, and PATINVERT, which cannot invert here), black or white;
        /// DSTINVERT fills with the inverse of the brush colour.
        /// </summary>
        public static LongBool PatBlt([HDC] uint hdc, int x, int y, int w, int h, uint rop)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return false;
            Brush B = rop == Const.BLACKNESS ? Brushes.Black : rop == Const.WHITENESS ? Brushes.White : BrushOf(D);
            SolidBrush S = B as SolidBrush;
            if (rop == Const.DSTINVERT && S != null) B = new SolidBrush(Color.FromArgb(255 - S.Color.R, 255 - S.Color.G, 255 - S.Color.B));
            if (B != null) D.G.FillRectangle(B, x, y, w, h);
            return true;
        }

        /// <summary>Copies from a memory DC (a selected bitmap); other sources cannot be read here.</summary>
        public static LongBool BitBlt([HDC] uint hdc, int x, int y, int cx, int cy, [HDC] uint hdcSrc, int x1, int y1, uint rop) =>
            StretchBlt(hdc, x, y, cx, cy, hdcSrc, x1, y1, cx, cy, rop);

        public static LongBool StretchBlt([HDC] uint hdcDest, int xDest, int yDest, int wDest, int hDest, [HDC] uint hdcSrc,
            int xSrc, int ySrc, int wSrc, int hSrc, uint rop)
        {
            DcRec D = DcOf(hdcDest), S = DcOf(hdcSrc);
            if (D == null) return false;
            Bitmap B = S != null ? GdiObject(S.Bitmap) as Bitmap : null;
            if (B == null) return PatBlt(hdcDest, xDest, yDest, wDest, hDest, rop);
            CompositingMode M = D.G.CompositingMode;
            D.G.CompositingMode = CompositingMode.SourceCopy;
            // The raster operation is ignored whenever there is a source bitmap, so every rop
            // copies as SRCCOPY, whereas Windows combines source and destination by it.
            D.G.DrawImage(B, new Rectangle(xDest, yDest, wDest, hDest), xSrc, ySrc, wSrc, hSrc, GraphicsUnit.Pixel);
            D.G.CompositingMode = M;
            return true;
        }

        // ---- text ----

        static StringFormat Typographic()
        {
            StringFormat F = (StringFormat)StringFormat.GenericTypographic.Clone();
            F.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            return F;
        }

        static Size Measure(DcRec D, string S)
        {
            Font F = FontOf(D);
            using (StringFormat T = Typographic())
            {
                SizeF Z = string.IsNullOrEmpty(S) ? SizeF.Empty : D.G.MeasureString(S, F, PointF.Empty, T);
                return new Size((int)global::System.Math.Ceiling(Z.Width), (int)global::System.Math.Ceiling(F.GetHeight(96)));
            }
        }

        static void Text(DcRec D, int X, int Y, string S)
        {
            Size Z = Measure(D, S);
            if (D.BkMode == Const.OPAQUE)
                using (SolidBrush B = new SolidBrush(ToColor(D.BkColor))) D.G.FillRectangle(B, X, Y, Z.Width, Z.Height);
            using (SolidBrush B = new SolidBrush(ToColor(D.TextColor)))
            using (StringFormat T = Typographic())
                D.G.DrawString(S, FontOf(D), B, X, Y, T);
        }

        public static LongBool TextOut([HDC] uint hdc, int x, int y, string lpString, int c)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return false;
            Text(D, x, y, (lpString ?? "").Substring(0, global::System.Math.Min(c, (lpString ?? "").Length)));
            return true;
        }

        /// <summary>ETO_OPAQUE fills the rectangle with the background colour, ETO_CLIPPED clips to it; lpDx is not used.</summary>
        public static LongBool ExtTextOut([HDC] uint hdc, int x, int y, uint options, ref TRect lprect, string lpString, uint c, IntPtr lpDx)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return false;
            GraphicsState State = D.G.Save();
            if ((options & Const.ETO_OPAQUE) != 0)
                using (SolidBrush B = new SolidBrush(ToColor(D.BkColor))) D.G.FillRectangle(B, ToRect(lprect));
            if ((options & Const.ETO_CLIPPED) != 0) D.G.IntersectClip(ToRect(lprect));
            int Mode = D.BkMode;
            if ((options & Const.ETO_OPAQUE) != 0) D.BkMode = Const.TRANSPARENT;
            Text(D, x, y, (lpString ?? "").Substring(0, (int)global::System.Math.Min(c, (uint)(lpString ?? "").Length)));
            D.BkMode = Mode;
            D.G.Restore(State);
            return true;
        }

        public static LongBool GetTextExtentPoint32([HDC] uint hdc, string lpString, int c, out TSize psizl)
        {
            psizl = default(TSize);
            DcRec D = DcOf(hdc);
            if (D == null) return false;
            Size Z = Measure(D, (lpString ?? "").Substring(0, global::System.Math.Min(c, (lpString ?? "").Length)));
            psizl.cx = Z.Width;
            psizl.cy = Z.Height;
            return true;
        }

        public static LongBool GetTextMetrics([HDC] uint hdc, out tagTEXTMETRIC lptm)
        {
            lptm = default(tagTEXTMETRIC);
            DcRec D = DcOf(hdc);
            if (D == null) return false;
            Font F = FontOf(D);
            FontFamily Fam = F.FontFamily;
            float Em = Fam.GetEmHeight(F.Style), Px = F.Size;
            lptm.tmAscent = (int)global::System.Math.Ceiling(Fam.GetCellAscent(F.Style) * Px / Em);
            lptm.tmDescent = (int)global::System.Math.Ceiling(Fam.GetCellDescent(F.Style) * Px / Em);
            lptm.tmHeight = lptm.tmAscent + lptm.tmDescent;
            lptm.tmInternalLeading = global::System.Math.Max(0, lptm.tmHeight - (int)global::System.Math.Round(Px));
            lptm.tmExternalLeading = global::System.Math.Max(0, (int)global::System.Math.Ceiling(Fam.GetLineSpacing(F.Style) * Px / Em) - lptm.tmHeight);
            lptm.tmAveCharWidth = global::System.Math.Max(1, Measure(D, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ").Width / 52);
            lptm.tmMaxCharWidth = Measure(D, "W").Width;
            lptm.tmWeight = F.Bold ? 700 : 400;
            // Aspect, character range, default and break characters are fixed values, not the
            // font's own as Windows reports them; pitch, family and character set stay 0.
            lptm.tmDigitizedAspectX = lptm.tmDigitizedAspectY = 96;
            lptm.tmFirstChar = ' '; lptm.tmLastChar = '\uFFFD'; lptm.tmDefaultChar = '?'; lptm.tmBreakChar = ' ';
            lptm.tmItalic = (byte)(F.Italic ? 1 : 0);
            lptm.tmUnderlined = (byte)(F.Underline ? 1 : 0);
            lptm.tmStruckOut = (byte)(F.Strikeout ? 1 : 0);
            return true;
        }

        /// <summary>
        /// Text in a rectangle: alignment (DT_CENTER, DT_RIGHT, DT_VCENTER, DT_BOTTOM), one line or
        /// word-wrapped, '&amp;' prefixes unless DT_NOPREFIX, ellipsis; DT_CALCRECT only measures and
        /// sets the rectangle. Gives the text height.
        /// </summary>
        public static int DrawText([HDC] uint hdc, string lpchText, int cchText, ref TRect lprc, uint format)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return 0;
            string S = lpchText ?? "";
            if (cchText >= 0 && cchText < S.Length) S = S.Substring(0, cchText);
            using (StringFormat F = Typographic())
            {
                bool Single = (format & Const.DT_SINGLELINE) != 0;
                if ((format & Const.DT_WORDBREAK) != 0 && !Single) F.FormatFlags &= ~StringFormatFlags.NoWrap;
                F.Alignment = (format & Const.DT_CENTER) != 0 ? StringAlignment.Center : (format & Const.DT_RIGHT) != 0 ? StringAlignment.Far : StringAlignment.Near;
                if (Single) F.LineAlignment = (format & Const.DT_VCENTER) != 0 ? StringAlignment.Center : (format & Const.DT_BOTTOM) != 0 ? StringAlignment.Far : StringAlignment.Near;
                F.HotkeyPrefix = (format & Const.DT_NOPREFIX) != 0 ? HotkeyPrefix.None : HotkeyPrefix.Show;
                if ((format & Const.DT_END_ELLIPSIS) != 0) F.Trimming = StringTrimming.EllipsisCharacter;
                Font Fn = FontOf(D);
                Rectangle R = ToRect(lprc);
                SizeF Z = D.G.MeasureString(S.Length == 0 ? " " : S, Fn, (F.FormatFlags & StringFormatFlags.NoWrap) != 0 ? 100000 : global::System.Math.Max(R.Width, 1), F);
                int H = (int)global::System.Math.Ceiling(Z.Height);
                if ((format & Const.DT_CALCRECT) != 0)
                {
                    lprc.Right = lprc.Left + (S.Length == 0 ? 0 : (int)global::System.Math.Ceiling(Z.Width));
                    lprc.Bottom = lprc.Top + H;
                    return H;
                }
                if (D.BkMode == Const.OPAQUE)
                    using (SolidBrush B = new SolidBrush(ToColor(D.BkColor))) D.G.FillRectangle(B, R);
                using (SolidBrush B = new SolidBrush(ToColor(D.TextColor)))
                    D.G.DrawString(S, Fn, B, new RectangleF(R.X, R.Y, R.Width, R.Height), F);
                // With DT_VCENTER or DT_BOTTOM this still returns the text height, whereas Windows
                // returns the offset from the top of the rectangle to the bottom of the drawn
                // text.
                return H;
            }
        }

        /// <summary>Raised, sunken, etched or bumped edges on the sides in flags; BF_MIDDLE fills, BF_ADJUST shrinks the rectangle.</summary>
        public static LongBool DrawEdge([HDC] uint hdc, ref TRect qrc, uint edge, uint grfFlags)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return false;
            Rectangle R = ToRect(qrc);
            // outer ring, then inner ring: top-left colour and bottom-right colour (system colour numbers)
            int[][] Rings = { (edge & 1) != 0 ? new[] { 22, 21 } : (edge & 2) != 0 ? new[] { 16, 20 } : null,
                              (edge & 4) != 0 ? new[] { 20, 16 } : (edge & 8) != 0 ? new[] { 21, 22 } : null };
            // BF_FLAT, BF_SOFT and BF_DIAGONAL are ignored here, so a flat edge is still drawn
            // raised or sunken and a diagonal one is drawn as its sides.
            if ((grfFlags & 0x8000) != 0) Rings = new[] { Rings[0] != null || Rings[1] != null ? new[] { 6, 6 } : null, (int[])null };
            foreach (int[] C in Rings)
            {
                if (C == null || R.Width <= 0 || R.Height <= 0) continue;
                using (SolidBrush TL = new SolidBrush(ToColor(GetSysColor(C[0])))) using (SolidBrush BR = new SolidBrush(ToColor(GetSysColor(C[1]))))
                {
                    if ((grfFlags & 1) != 0) D.G.FillRectangle(TL, R.Left, R.Top, 1, R.Height);
                    if ((grfFlags & 2) != 0) D.G.FillRectangle(TL, R.Left, R.Top, R.Width, 1);
                    if ((grfFlags & 4) != 0) D.G.FillRectangle(BR, R.Right - 1, R.Top, 1, R.Height);
                    if ((grfFlags & 8) != 0) D.G.FillRectangle(BR, R.Left, R.Bottom - 1, R.Width, 1);
                }
                R = DRect.FromLTRB(R.Left + ((grfFlags & 1) != 0 ? 1 : 0), R.Top + ((grfFlags & 2) != 0 ? 1 : 0),
                    R.Right - ((grfFlags & 4) != 0 ? 1 : 0), R.Bottom - ((grfFlags & 8) != 0 ? 1 : 0));
            }
            if ((grfFlags & 0x800) != 0 && R.Width > 0 && R.Height > 0) D.G.FillRectangle(SystemBrushes.Control, R);
            if ((grfFlags & 0x2000) != 0) qrc = TRect.Create(R.Left, R.Top, R.Right, R.Bottom);
            return true;
        }

        /// <summary>Push buttons and check boxes (DFC_BUTTON), scroll and combo arrows (DFC_SCROLL).</summary>
        public static LongBool DrawFrameControl([HDC] uint hdc, ref TRect lprc, uint uType, uint uState)
        {
            DcRec D = DcOf(hdc);
            if (D == null) return false;
            Rectangle R = ToRect(lprc);
            ButtonState S = ((uState & 0x200) != 0 ? ButtonState.Pushed : 0) | ((uState & 0x400) != 0 ? ButtonState.Checked : 0)
                | ((uState & 0x100) != 0 ? ButtonState.Inactive : 0) | ((uState & 0x4000) != 0 ? ButtonState.Flat : 0);
            // Only DFC_BUTTON and DFC_SCROLL draw anything; caption and menu glyphs draw nothing
            // yet return true, radio buttons come out as check boxes, and any other scroll part,
            // the size grip among them, is drawn as a right arrow.
            if (uType == 4)
            {
                if ((uState & 0x10) != 0) ControlPaint.DrawButton(D.G, R, S); else ControlPaint.DrawCheckBox(D.G, R, S);
            }
            else if (uType == 3)
            {
                uint Kind = uState & 0xF;
                if (Kind == 5) ControlPaint.DrawComboButton(D.G, R, S);
                else ControlPaint.DrawScrollButton(D.G, R, Kind == 0 ? ScrollButton.Up : Kind == 1 ? ScrollButton.Down : Kind == 2 ? ScrollButton.Left : ScrollButton.Right, S);
            }
            return true;
        }
    }
}
