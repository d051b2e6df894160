/*
 * Holds helpers for grid controls. It does rectangle math over cell coordinates with inclusive
 * edges and splits two overlapping rectangles into the strips covered by only one of them. It also
 * maintains size arrays whose slot 0 holds the count of entries that follow. ModifyExtents does
 * all resizing and throws through InvalidOp on a bad index or size; UpdateExtents builds on it,
 * and MoveExtent and CompareExtents use the same layout. KillMessage checks for one pending
 * message type.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Windows;
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;
using WinBase = System.Object;

namespace Elrevia.Vcl.Grids
{
    public class Unit
    {
        /// <summary>
        /// Set once in the static constructor; readonly protects only the array references, not
        /// their bytes.
        /// </summary>
        internal static readonly byte[] SPAIndexMask;
        internal static readonly byte[] SPASecShift;
        static Unit()
        {
            byte[] a = new byte[2];
            a[0] = 15;
            a[1] = 255;
            SPAIndexMask = a;
            byte[] b = new byte[2];
            b[0] = 4;
            b[1] = 8;
            SPASecShift = b;
            InitializeModule();
        }
        public static void InitializeModule()
        {
        }

        internal static void InvalidOp([In] string id) => throw new EInvalidGridOperation(id);

        /// <summary>
        /// Orders two cell coordinates into a rectangle: (5,2) and (1,7) give Left 1, Top 2, Right
        /// 5, Bottom 7.
        /// </summary>
        internal static TRect GridRect(TGridCoord Coord1, TGridCoord Coord2)
{
            var Result = new TRect();
            Result.Left = Coord2.X;
            if (Coord1.X < Coord2.X) Result.Left = Coord1.X;
            Result.Right = Coord1.X;
            if (Coord1.X < Coord2.X) Result.Right = Coord2.X;
            Result.Top = Coord2.Y;
            if (Coord1.Y < Coord2.Y) Result.Top = Coord1.Y;
            Result.Bottom = Coord1.Y;
            if (Coord1.Y < Coord2.Y) Result.Bottom = Coord2.Y;
            return Result;
        }

        /// <summary>
        /// All four edges are inclusive, so a rectangle with Right 5 contains column 5.
        /// </summary>
        internal static bool PointInGridRect(int Col, int Row, [In] TRect Rect) {
            var Result = false;
            Result = (Col >= Rect.Left) && (Col <= Rect.Right) && (Row >= Rect.Top) && (Row <= Rect.Bottom);;
            return Result;
        }

        internal static bool PointInRect(int X, int Y, [In] TRect Rect) {
            var Result = false;
            Result = (X >= Rect.Left) && (X <= Rect.Right) && (Y >= Rect.Top) && (Y <= Rect.Bottom);;
            return Result;
        }

        /// <summary>
        /// The result depends only on P1, tested inclusively against Rects.R1 and Rects.R2.
        /// </summary>
        internal static bool IsPointInAnyRect([In] ref dp Rects, [In] TPoint P1, TPoint P2) {
            var Result = false;
            Result = PointInRect(P1.X, P1.Y, Rects.R1) || PointInRect(P1.X, P1.Y, Rects.R2);;
            return Result;
        }

        /// <summary>
        /// If P1 lies in either rectangle, R starts at P1 and ends at P3 when P3 is also inside,
        /// otherwise at P2. Failing that, if P2 lies inside, R spans P2 to P3. With neither, R is
        /// left untouched and false is returned.
        /// </summary>
        internal static bool ClipRectToPoints([In] ref dp Rects, ref TRect R, [In] TPoint P1, [In] TPoint P2, [In] TPoint P3) {
            var Result = true;
            if (IsPointInAnyRect(ref Rects, P1, R.TopLeft)) {
                R.Left = P1.X;
                R.Top = P1.Y;
                if (IsPointInAnyRect(ref Rects, P3, R.BottomRight)) {
                    R.Right = P3.X;
                    R.Bottom = P3.Y;
                }
                else {
                    R.Right = P2.X;
                    R.Bottom = P2.Y;
                }
            }
            else if (IsPointInAnyRect(ref Rects, P2, R.TopLeft)) {
                R.Left = P2.X;
                R.Top = P2.Y;
                R.Bottom = P3.Y;
                R.Right = P3.X;
            }
            else Result = false;
            return Result;
        }

        /// <summary>
        /// XorRects must have at least four slots. Rectangles that do not overlap go to slots 0 and
        /// 1 and slots 2 and 3 are left alone. For overlapping rectangles, each slot is a left,
        /// top, right or bottom strip; a slot whose clip fails keeps its previous contents.
        /// </summary>
        internal static void XorRects([In] TRect R1, [In] TRect R2, ref TRect[] XorRects) {
            var Rects = new dp();
            Rects.R2 = R2;
            Rects.R1 = R1;
            var Intersect = new TRect();
            if (!Elrevia.Vcl.Types.Unit.IntersectRect(out Intersect, Rects.R1, Rects.R2))
{
                XorRects[0] = Rects.R1;
                XorRects[1] = Rects.R2;
            }
            else
{
                var Union = new TRect();
                Elrevia.Vcl.Types.Unit.UnionRect(out Union, Rects.R1, Rects.R2);
                // Example: R1 (0,0,10,10) and R2 (5,5,15,15) give Intersect (5,5,10,10). Points
                // (0,0) and (0,10) both lie in R1, so slot 0 becomes (0,0,0,10), and its Right is
                // then trimmed to 5, giving (0,0,5,10).
                if (ClipRectToPoints(ref Rects, ref XorRects[0], Elrevia.Vcl.Types.Unit.Point(Union.Left, Union.Top), Elrevia.Vcl.Types.Unit.Point(Union.Left, Intersect.Top), Elrevia.Vcl.Types.Unit.Point(Union.Left, Intersect.Bottom))) XorRects[0].Right = Intersect.Left;
                if (ClipRectToPoints(ref Rects, ref XorRects[1], Elrevia.Vcl.Types.Unit.Point(Intersect.Left, Union.Top), Elrevia.Vcl.Types.Unit.Point(Intersect.Right, Union.Top), Elrevia.Vcl.Types.Unit.Point(Union.Right, Union.Top))) XorRects[1].Bottom = Intersect.Top;
                if (ClipRectToPoints(ref Rects, ref XorRects[2], Elrevia.Vcl.Types.Unit.Point(Union.Right, Intersect.Top), Elrevia.Vcl.Types.Unit.Point(Union.Right, Intersect.Bottom), Elrevia.Vcl.Types.Unit.Point(Union.Right, Union.Bottom))) XorRects[2].Left = Intersect.Right;
                if (ClipRectToPoints(ref Rects, ref XorRects[3], Elrevia.Vcl.Types.Unit.Point(Union.Left, Union.Bottom), Elrevia.Vcl.Types.Unit.Point(Intersect.Left, Union.Bottom), Elrevia.Vcl.Types.Unit.Point(Intersect.Right, Union.Bottom))) XorRects[3].Top = Intersect.Bottom;
            }
        }

        /// <summary>
        /// Slot 0 holds the count N and slots 1..N hold sizes; Amount 0 does nothing. Index must be
        /// 0..N, and the new count must be at least 0 and below 134217726, else InvalidOp throws.
        /// </summary>
        internal static void ModifyExtents(ref int[] Extents, int Index, int Amount, int Default) {
            var i = 0;
            var OldSize = 0;
            var NewSize = 0;
            var ArrayLength = 0;
            if (Amount != 0)
{
                if ((Extents == null) || (Extents.Length == 0)) OldSize = 0; else OldSize = Extents[0];
                if ((Index < 0) || (OldSize < Index)) InvalidOp(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SIndexOutOfRange"));
                NewSize = OldSize + Amount;
                if (NewSize < 0) InvalidOp(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:STooManyDeleted")); else if (NewSize >= 134217726) InvalidOp(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SGridTooLarge"));
                ArrayLength = NewSize;
                // A count of zero gives an empty array with no count slot; otherwise the length is
                // count plus one.
                if (ArrayLength > 0) ArrayLength++;
                var Resized = Extents;
                System.Array.Resize(ref Resized, ArrayLength);
                Extents = Resized;
                if ((Extents != null) && (Extents.Length != 0))
{
                    // Every slot after Index is reset to Default, including old ones: [3,10,20,30]
                    // with Index 1, Amount 1 and Default 5 gives [4,10,5,5,5].
                    i = Index + 1;
                    if (i < ArrayLength) do {
                        Extents[i] = Default;
                        i++;
                    } while (i < ArrayLength);
                    Extents[0] = ArrayLength - 1;
                }
            }
        }

        /// <summary>
        /// Passes the current count as Index, so existing sizes are kept and only added slots get
        /// Default: count 3 to 5 fills slots 4 and 5.
        /// </summary>
        internal static void UpdateExtents(ref int[] Extents, int NewSize, int Default) {
            var i = 0;
            if ((Extents != null) && (Extents.Length != 0)) i = Extents[0];
            ModifyExtents(ref Extents, i, NewSize - i, Default);
        }

        /// <summary>
        /// Indexes are raw array positions, and the entries between are shifted to close the gap:
        /// [3,10,20,30] from 1 to 3 gives [3,20,30,10].
        /// </summary>
        internal static void MoveExtent(ref int[] Extents, int FromIndex, int ToIndex) {
            if ((Extents != null) && (Extents.Length != 0))
{
                var Extent = Extents[FromIndex];
                if (FromIndex < ToIndex)
{
                    for (var i = FromIndex + 1; i <= ToIndex; i++)
                        Extents[i - 1] = Extents[i];
                }
                else if (FromIndex > ToIndex)
{
                    for (var i = FromIndex - 1; i >= ToIndex; i--)
                        Extents[i + 1] = Extents[i];
                }

                Extents[ToIndex] = Extent;
            }
        }

        /// <summary>
        /// Slot 0 is compared first, so different counts fail at once. Two null or empty arrays are
        /// equal, and one empty array against a non-empty one is not.
        /// </summary>
        internal static bool CompareExtents(int[] E1, int[] E2) {
            var Result = false;
            if ((E1 != null) && (E1.Length != 0))
{
                if ((E2 != null) && (E2.Length != 0))
{
                    for (var i = 0; i <= E1[0]; i++)
                        if (E1[i] != E2[i]) return Result;
                    Result = true;
                }
            }
            else Result = (E2 == null) || (E2.Length == 0);
            return Result;
        }

        /// <summary>
        /// Same check as the DBGrids helper: a pending Msg for Wnd with code 18 leads to
        /// PostQuitMessage with its wParam.
        /// </summary>
        internal static void KillMessage([Elrevia.Vcl.Windows.HWND] uint Wnd, int Msg) {
            var AMsg = new Elrevia.Vcl.Windows.tagMSG();
            AMsg.message = 0;
            if (((int)Elrevia.Vcl.Windows.Unit.PeekMessage(out AMsg, Wnd, (uint)Msg, (uint)Msg, 1) != 0) && (AMsg.message == 18)) Elrevia.Vcl.Windows.Unit.PostQuitMessage(AMsg.wParam);
        }
    }
}
