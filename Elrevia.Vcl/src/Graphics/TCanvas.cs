using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Windows;

namespace Elrevia.Vcl.Graphics
{
    /// <summary>
    /// Drawing on a device context with the canvas's font, pen and brush. Before each drawing call
    /// they are selected into the DC with their colours and background mode. A canvas without a
    /// handle asks CreateHandle for one (a bitmap's canvas makes a memory DC).
    /// </summary>
    public class TCanvas : MarshalByRefObject, IDisposable
    {
        internal uint FHandle;
        internal TFont FFont;
        internal TPen FPen;
        internal TBrush FBrush;
        internal TPoint FPenPos;
        internal int FLockCount;
        public uint CopyMode = Const.SRCCOPY;
        protected internal bool Disposed_;

        static TCanvas() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }

        public TCanvas()
        {
            FFont = new TFont();
            FPen = new TPen();
            FBrush = new TBrush();
        }

        [HDC]
        public uint Handle
        {
            get { RequiredState(); return FHandle; }
            set { SetHandle(value); }
        }

        protected internal virtual void SetHandle(uint Value)
        {
            if (FHandle == Value) return;
            if (FHandle != 0) DeselectHandles();
            FHandle = Value;
        }

        /// <summary>Puts the stock objects back into the DC, so that the canvas's own can be deleted.</summary>
        internal void DeselectHandles()
        {
            Elrevia.Vcl.Windows.Unit.SelectObject(FHandle, Elrevia.Vcl.Windows.Unit.GetStockObject(7));
            Elrevia.Vcl.Windows.Unit.SelectObject(FHandle, Elrevia.Vcl.Windows.Unit.GetStockObject(0));
            Elrevia.Vcl.Windows.Unit.SelectObject(FHandle, Elrevia.Vcl.Windows.Unit.GetStockObject(13));
        }

        protected internal virtual void CreateHandle() { }

        public bool HandleAllocated() { return FHandle != 0; }

        internal void RequiredState()
        {
            if (FHandle == 0) CreateHandle();
            if (FHandle == 0)
                throw new Elrevia.Vcl.Classes.EInvalidOperation(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SNoCanvasHandle"));
        }

        /// <summary>The DC with the font, pen and brush selected and the text colours set.</summary>
        internal uint Prepared()
        {
            uint DC = Handle;
            Elrevia.Vcl.Windows.Unit.SelectObject(DC, FFont.Handle);
            Elrevia.Vcl.Windows.Unit.SelectObject(DC, FPen.Handle);
            Elrevia.Vcl.Windows.Unit.SelectObject(DC, FBrush.Handle);
            Elrevia.Vcl.Windows.Unit.SetTextColor(DC, (uint)Unit.ColorToRGB(FFont.Color));
            Elrevia.Vcl.Windows.Unit.SetBkColor(DC, (uint)Unit.ColorToRGB(FBrush.Color));
            Elrevia.Vcl.Windows.Unit.SetBkMode(DC, FBrush.Style == TBrushStyle.bsSolid ? Const.OPAQUE : Const.TRANSPARENT);
            return DC;
        }

        public TFont Font { get { return FFont; } set { FFont.Assign(value); } }
        public TPen Pen { get { return FPen; } set { FPen.Assign(value); } }
        public TBrush Brush { get { return FBrush; } set { FBrush.Assign(value); } }
        public TPoint PenPos { get { return FPenPos; } set { MoveTo(value.X, value.Y); } }

        /// <summary>The stand-in's device contexts have no mirrored (right-to-left) layout.</summary>
        public TCanvasOrientation CanvasOrientation { get { return TCanvasOrientation.coLeftToRight; } }

        public void Lock() { Monitor.Enter(this); FLockCount++; }
        public void Unlock() { FLockCount--; Monitor.Exit(this); }
        public int LockCount { get { return FLockCount; } }

        public void FillRect(TRect Rect)
        {
            uint DC = Prepared();
            Elrevia.Vcl.Windows.Unit.FillRect(DC, ref Rect, FBrush.Handle);
        }

        public void FrameRect(TRect Rect)
        {
            uint DC = Prepared();
            Elrevia.Vcl.Windows.Unit.FrameRect(DC, ref Rect, FBrush.Handle);
        }

        /// <summary>Filled with the brush, outlined with the pen; right and bottom lie outside.</summary>
        public void Rectangle(int X1, int Y1, int X2, int Y2)
        {
            Elrevia.Vcl.Windows.Unit.Rectangle(Prepared(), X1, Y1, X2, Y2);
        }

        public void Rectangle(TRect Rect) { Rectangle(Rect.Left, Rect.Top, Rect.Right, Rect.Bottom); }

        public void MoveTo(int X, int Y)
        {
            Elrevia.Vcl.Windows.Unit.MoveToEx(Handle, X, Y, IntPtr.Zero);
            FPenPos = TPoint.Create(X, Y);
        }

        public void LineTo(int X, int Y)
        {
            Elrevia.Vcl.Windows.Unit.LineTo(Prepared(), X, Y);
            FPenPos = TPoint.Create(X, Y);
        }

        public void DrawFocusRect(TRect Rect)
        {
            Elrevia.Vcl.Windows.Unit.DrawFocusRect(Prepared(), ref Rect);
        }

        public TSize TextExtent(string Text)
        {
            TSize Result;
            Elrevia.Vcl.Windows.Unit.GetTextExtentPoint32(Prepared(), Text ?? "", (Text ?? "").Length, out Result);
            return Result;
        }

        public int TextWidth(string Text) { return TextExtent(Text).cx; }

        public int TextHeight(string Text) { return TextExtent(Text).cy; }

        /// <summary>Writes the text at (X, Y) and leaves the pen position after it.</summary>
        public void TextOut(int X, int Y, string Text)
        {
            Text = Text ?? "";
            Elrevia.Vcl.Windows.Unit.TextOut(Prepared(), X, Y, Text, Text.Length);
            MoveTo(X + TextWidth(Text), Y);
        }

        /// <summary>Writes the text at (X, Y) clipped to the rectangle, which a solid brush fills first.</summary>
        public void TextRect(TRect Rect, int X, int Y, string Text)
        {
            Text = Text ?? "";
            uint Options = Const.ETO_CLIPPED;
            if (FBrush.Style != TBrushStyle.bsClear) Options |= Const.ETO_OPAQUE;
            Elrevia.Vcl.Windows.Unit.ExtTextOut(Prepared(), X, Y, Options, ref Rect, Text, (uint)Text.Length, IntPtr.Zero);
        }

        /// <summary>Copies (stretching) a rectangle of another canvas into Dest with CopyMode.</summary>
        public void CopyRect(TRect Dest, TCanvas Canvas, TRect Source)
        {
            Elrevia.Vcl.Windows.Unit.StretchBlt(Prepared(), Dest.Left, Dest.Top, Dest.Right - Dest.Left, Dest.Bottom - Dest.Top,
                Canvas.Handle, Source.Left, Source.Top, Source.Right - Source.Left, Source.Bottom - Source.Top, CopyMode);
        }

        public virtual void Dispose()
        {
            if (Disposed_) return;
            Disposed_ = true;
            SetHandle(0);
            FFont.Free();
            FPen.Free();
            FBrush.Free();
        }

        public void Free() { TObjectHelper.Free(this); }
    }
}
