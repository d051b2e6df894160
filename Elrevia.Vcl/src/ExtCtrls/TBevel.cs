/*
 * Draws a windowless bevel (a box, an etched frame or a single edge line) with two system colours
 * chosen by Style, and leaves the area inside the lines unpainted. Paint picks the lines from
 * Shape. Changing Shape or Style invalidates the control so that Paint runs again.
 */
using System;
using System.ComponentModel;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Types;

namespace Elrevia.Vcl.ExtCtrls
{
    /// <summary>A sunken or raised line or box drawn on the parent (no window).</summary>
    public class TBevel : TGraphicControl
    {
        internal TBevelShape FShape = TBevelShape.bsBox;
        internal TBevelStyle FStyle = TBevelStyle.bsLowered;

        public TBevel(Component AOwner) : base(AOwner)
        {
            // Only the replicatable flag is added to the inherited control style, and the default
            // size is 50 by 50.
            FControlStyle |= TControlStyle.csReplicatable;
            FWidth = 50; FHeight = 50;
        }

        /// <summary>
        /// Both setters repaint only when the value actually changes, so assigning the current
        /// shape or style costs nothing.
        /// </summary>
        public TBevelShape Shape { get { return FShape; } set { if (FShape != value) { FShape = value; Invalidate(); } } }
        public TBevelStyle Style { get { return FStyle; } set { if (FStyle != value) { FStyle = value; Invalidate(); } } }
        public new TAlign Align { get { return base.Align; } set { base.Align = value; } }
        public new TAnchors Anchors { get { return base.Anchors; } set { base.Anchors = value; } }
        public new bool Visible { get { return base.Visible; } set { base.Visible = value; } }

        void Line(TColor C, int X1, int Y1, int X2, int Y2)
        {
            Canvas.Pen.Color = C;
            Canvas.MoveTo(X1, Y1);
            Canvas.LineTo(X2, Y2);
        }

        protected internal override void Paint()
        {
            // C1 paints the top and left edges and C2 the bottom and right edges. Lowered puts the
            // shadow on top and left; raised swaps the two colours.
            TColor C1 = FStyle == TBevelStyle.bsLowered ? TColor.clBtnShadow : TColor.clBtnHighlight;
            TColor C2 = FStyle == TBevelStyle.bsLowered ? TColor.clBtnHighlight : TColor.clBtnShadow;
            int W = FWidth, H = FHeight;
            switch (FShape)
            {
                case TBevelShape.bsBox:
                    Line(C1, 0, H - 1, 0, 0); Line(C1, 0, 0, W, 0);
                    Line(C2, W - 1, 0, W - 1, H); Line(C2, 0, H - 1, W, H - 1);
                    break;
                // Two rectangles one pixel apart. C1 draws the outer top and left edges plus the
                // inner right and bottom edges at W-2 and H-2. C2 draws the inner top and left
                // edges at 1 plus the outer right and bottom edges, which gives the etched look.
                case TBevelShape.bsFrame:
                    Line(C1, 0, 0, W - 1, 0); Line(C1, 0, 0, 0, H - 1); Line(C1, W - 2, 1, W - 2, H - 1); Line(C1, 1, H - 2, W - 1, H - 2);
                    Line(C2, 1, 1, W - 2, 1); Line(C2, 1, 1, 1, H - 2); Line(C2, W - 1, 0, W - 1, H); Line(C2, 0, H - 1, W, H - 1);
                    break;
                case TBevelShape.bsTopLine: Line(C1, 0, 0, W, 0); Line(C2, 0, 1, W, 1); break;
                case TBevelShape.bsBottomLine: Line(C1, 0, H - 2, W, H - 2); Line(C2, 0, H - 1, W, H - 1); break;
                case TBevelShape.bsLeftLine: Line(C1, 0, 0, 0, H); Line(C2, 1, 0, 1, H); break;
                case TBevelShape.bsRightLine: Line(C1, W - 2, 0, W - 2, H); Line(C2, W - 1, 0, W - 1, H); break;
            }
        }
    }
}
