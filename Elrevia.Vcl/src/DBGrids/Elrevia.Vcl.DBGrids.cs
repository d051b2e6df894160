/*
 * Holds shared helpers for data-aware grids: raising grid errors, checking for a pending window
 * message, drawing cell text with alignment and bidirectional handling, and deciding whether a
 * field is read-only. WriteText draws straight onto the canvas when the device shows the brush
 * color exactly. Otherwise it renders into a shared off-screen bitmap and copies that over.
 * UsesBitmap and ReleaseBitmap reference-count the bitmap, so they must bracket any WriteText call
 * that can take the bitmap path.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBConsts;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Grids;
using Elrevia.Vcl.Math;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.StdCtrls;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Windows;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using WinBase = System.Object;

namespace Elrevia.Vcl.DBGrids
{
    public class Unit
    {
        /// <summary>
        /// Shared by every WriteText call; it exists only while UserCount is above zero.
        /// </summary>
        internal static Elrevia.Vcl.Graphics.TBitmap DrawBitmap;
        internal static int UserCount;
        /// <summary>
        /// Three entries, indexed by the TAlignment ordinal and ORed into the DrawText format in
        /// WriteText.
        /// </summary>
        internal static readonly int[] AlignFlags;
        /// <summary>
        /// Indexed by ARightToLeft as 0 or 1; entry 0 adds no flag, and entry 1 adds one for
        /// right-to-left text.
        /// </summary>
        internal static readonly int[] RTL;
        static Unit()
        {
            int[] a = new int[3];
            a[0] = 2128;
            a[1] = 2130;
            a[2] = 2129;
            AlignFlags = a;
            int[] b = new int[2];
            b[0] = 0;
            b[1] = 131072;
            RTL = b;
            InitializeModule();
        }
        public static void InitializeModule()
        {
        }

        internal static void RaiseGridError([In] string S) => throw new EInvalidGridOperation(S);

        internal static void KillMessage([Elrevia.Vcl.Windows.HWND] uint Wnd, int Msg) {
            var AMsg = new Elrevia.Vcl.Windows.tagMSG();
            AMsg.message = 0;
            // Only messages of type Msg for Wnd are asked for; if one is found with code 18,
            // PostQuitMessage is called with that message's wParam.
            if (((int)Elrevia.Vcl.Windows.Unit.PeekMessage(out AMsg, Wnd, (uint)Msg, (uint)Msg, 1) != 0) && (AMsg.message == 18)) Elrevia.Vcl.Windows.Unit.PostQuitMessage(AMsg.wParam);
        }

        /// <summary>
        /// The first caller creates DrawBitmap and later callers only raise the count; each call
        /// needs a matching ReleaseBitmap.
        /// </summary>
        internal static void UsesBitmap() {
            if (UserCount == 0) DrawBitmap = new Elrevia.Vcl.Graphics.TBitmap();
            UserCount++;
        }

        /// <summary>
        /// Frees DrawBitmap when the count drops back to zero, so the next UsesBitmap makes a fresh
        /// one.
        /// </summary>
        internal static void ReleaseBitmap() {
            UserCount--;
            if (UserCount == 0)
{
                // FreeAndNil takes a ref to an object variable, so the bitmap goes through a local
                // and the result is read back into DrawBitmap.
                object Bitmap = DrawBitmap;
                Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref Bitmap);
                DrawBitmap = Bitmap as Elrevia.Vcl.Graphics.TBitmap;
            }
        }

        /// <summary>
        /// Draws Text in ARect, offset by DX and DY from its left and top. ARect is a value copy,
        /// so the left/right swap below never reaches the caller.
        /// </summary>
        internal static void WriteText(Elrevia.Vcl.Graphics.TCanvas ACanvas, TRect ARect, int DX, int DY, [In] string Text, TAlignment Alignment, bool ARightToLeft) {
            uint SaveBrushColor = (uint)Elrevia.Vcl.Graphics.Unit.ColorToRGB(ACanvas.Brush.Color);
            // The direct path is used only when GetNearestColor returns the brush color unchanged.
            if (Elrevia.Vcl.Windows.Unit.GetNearestColor(ACanvas.Handle, SaveBrushColor) == SaveBrushColor)
{
                // On a right-to-left canvas the alignment is mirrored, unless the text itself is
                // marked right-to-left.
                if ((ACanvas.CanvasOrientation == TCanvasOrientation.coRightToLeft) && !ARightToLeft) Elrevia.Vcl.Controls.Unit.ChangeBiDiModeAlignment(ref Alignment);
                int X = new int();
                switch (Alignment)
{
                    case TAlignment.taLeftJustify: X = ARect.Left + DX; break;
                    case TAlignment.taRightJustify: X = ARect.Right - ACanvas.TextWidth(Text) - 3; break;
                    // Centering halves both widths with unsigned shifts: Left 10, Right 110 and
                    // text width 40 give X = 10 + 50 - 20 = 40.
                    default: X = ARect.Left + (int)((uint)(ARect.Right - ARect.Left) >> 1) - (int)((uint)ACanvas.TextWidth(Text) >> 1); break;
                }

                ACanvas.TextRect(ARect, X, ARect.Top + DY, Text);
            }
            else
{
                // Requires a prior UsesBitmap call, or DrawBitmap is null. The lock on the shared
                // canvas is always released in the finally block.
                DrawBitmap.Canvas.Lock();
                try {
                    // The bitmap only grows to fit the largest cell so far.
                    DrawBitmap.Width = Elrevia.Vcl.Math.Unit.Max(DrawBitmap.Width, ARect.Right - ARect.Left);
                    DrawBitmap.Height = Elrevia.Vcl.Math.Unit.Max(DrawBitmap.Height, ARect.Bottom - ARect.Top);
                    var BitmapRect = new Elrevia.Vcl.Types.TRect();
                    Elrevia.Vcl.Types.TRect SaveRect = Elrevia.Vcl.Types.Unit.Rect(DX, DY, ARect.Right - ARect.Left - 1, ARect.Bottom - ARect.Top - 1);
                    BitmapRect = Elrevia.Vcl.Types.Unit.Rect(0, 0, ARect.Right - ARect.Left, ARect.Bottom - ARect.Top);
                    var BitmapCanvas = DrawBitmap.Canvas;
                    BitmapCanvas.Font = ACanvas.Font;
                    BitmapCanvas.Font.Color = ACanvas.Font.Color;
                    BitmapCanvas.Brush = ACanvas.Brush;
                    BitmapCanvas.Brush.Style = Elrevia.Vcl.Graphics.TBrushStyle.bsSolid;
                    BitmapCanvas.FillRect(BitmapRect);
                    Elrevia.Vcl.Windows.Unit.SetBkMode(BitmapCanvas.Handle, 1);
                    // Unlike the direct path, this mirrors the alignment on any right-to-left
                    // canvas, whatever ARightToLeft is.
                    if (ACanvas.CanvasOrientation == TCanvasOrientation.coRightToLeft) Elrevia.Vcl.Controls.Unit.ChangeBiDiModeAlignment(ref Alignment);
                    // A null Text is passed with length 0.
                    Elrevia.Vcl.Windows.Unit.DrawText(BitmapCanvas.Handle, Text, (Text != null ? Text.Length : 0), ref SaveRect, (uint)(AlignFlags[(int)Alignment] | RTL[ARightToLeft ? 1 : 0]));
                    if (ACanvas.CanvasOrientation == TCanvasOrientation.coRightToLeft)
{
                        var Temp = new int();
                        Temp = ARect.Left;
                        ARect.Left = ARect.Right;
                        ARect.Right = Temp;
                    }

                    ACanvas.CopyRect(ARect, DrawBitmap.Canvas, BitmapRect);
                } finally {
                    DrawBitmap.Canvas.Unlock();
                }
            }
        }

        /// <summary>
        /// A field is read-only if its own ReadOnly is set. A lookup field is otherwise read-only
        /// unless its data set finds a field named by KeyFields, and then that field's ReadOnly
        /// decides. A lookup field with no data set is therefore read-only.
        /// </summary>
        internal static bool ReadOnlyField(TField Field) {
            var Result = Field.ReadOnly;
            if (!Result && (Field.FieldKind == TFieldKind.fkLookup))
{
                Result = true;
                if (Field.DataSet != null)
{
                    var Lookup = Field.DataSet.FindField(Field.KeyFields);
                    if (Lookup != null) Result = Lookup.ReadOnly;
                }
            }

            return Result;
        }
    }
}
