/*
 * A panel that holds child controls and paints a filled face, an optional outer bevel, a gap of
 * BorderWidth, an optional inner bevel and then its caption. Frame draws each bevel and shrinks
 * the shared rectangle as it goes, so each later step lands inside the earlier ones. Setters for
 * bevel settings realign the children, because AdjustClientRect subtracts the bevel widths.
 * BorderStyle instead recreates the window, because CreateParams reads it. The nested factory
 * builds panels through an overridable method.
 */
namespace Elrevia.Vcl.ExtCtrls
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl.Classes;
    using Elrevia.Vcl.Controls;
    using Elrevia.Vcl.Graphics;
    using Elrevia.Vcl.Types;
    using WinApi = Elrevia.Vcl.Windows.Unit;

    /// <summary>
    /// A panel: a control that holds others, drawn as a face with an outer and an inner bevel and
    /// its caption in the middle (Alignment and VerticalAlignment place it).
    /// </summary>
    public class TCustomPanel : TCustomControl
    {
        internal TBevelCut FBevelInner = TBevelCut.bvNone, FBevelOuter = TBevelCut.bvRaised;
        internal TBevelWidth FBevelWidth = (TBevelWidth)1;
        internal Forms.TBorderStyle FBorderStyle;
        internal TAlignment FAlignment = TAlignment.taCenter;
        internal TVerticalAlignment FVerticalAlignment = TVerticalAlignment.taVerticalCenter;
        internal bool FFullRepaint = true, FLocked;

        static TCustomPanel()
        {
            // Forces the static constructor of Unit to run before any panel is created.
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TCustomPanel(Component AOwner) : base(AOwner)
        {
            // csAcceptsControls lets children be dropped onto the panel. csOpaque matches Paint,
            // which fills the whole client rectangle before drawing anything else.
            FControlStyle = TControlStyle.csAcceptsControls | TControlStyle.csCaptureMouse | TControlStyle.csClickEvents | TControlStyle.csSetCaption
                | TControlStyle.csOpaque | TControlStyle.csDoubleClicks | TControlStyle.csReplicatable;
            FWidth = 185; FHeight = 41;
            FColor = TColor.clBtnFace;
            FParentColor = false;
            // The brush colour is kept equal to FColor, which is btnFace by default.
            FBrush.Color = FColor;
            FUseDockManager = true;
        }

        protected internal TAlignment Alignment { get { return FAlignment; } set { FAlignment = value; Invalidate(); } }
        protected internal TVerticalAlignment VerticalAlignment { get { return FVerticalAlignment; } set { FVerticalAlignment = value; Invalidate(); } }
        /// <summary>
        /// Realign is needed because AdjustClientRect depends on the bevel settings, and the
        /// children would otherwise keep their old positions.
        /// </summary>
        protected internal TBevelCut BevelInner { get { return FBevelInner; } set { FBevelInner = value; Realign(); Invalidate(); } }
        protected internal TBevelCut BevelOuter { get { return FBevelOuter; } set { FBevelOuter = value; Realign(); Invalidate(); } }
        protected internal TBevelWidth BevelWidth { get { return FBevelWidth; } set { FBevelWidth = value; Realign(); Invalidate(); } }
        /// <summary>
        /// The border is applied as a window style in CreateParams, so the window must be recreated
        /// rather than merely repainted.
        /// </summary>
        protected internal Forms.TBorderStyle BorderStyle { get { return FBorderStyle; } set { FBorderStyle = value; RecreateWnd(); } }
        /// <summary>
        /// FullRepaint and Locked only store their values; Resize is the one place here that reads
        /// FullRepaint.
        /// </summary>
        protected internal bool FullRepaint { get { return FFullRepaint; } set { FFullRepaint = value; } }
        protected internal bool Locked { get { return FLocked; } set { FLocked = value; } }

        /// <summary>The bevels take their width off the client area the children are aligned in.</summary>
        protected internal override void AdjustClientRect(ref TRect Rect)
        {
            base.AdjustClientRect(ref Rect);
            int B = (int)FBorderWidth;
            // Each bevel that is present takes one BevelWidth. For example, a raised outer bevel,
            // no inner bevel and width 1 inset the rectangle by 1 on every side.
            int W = (FBevelOuter != TBevelCut.bvNone ? (int)FBevelWidth : 0) + (FBevelInner != TBevelCut.bvNone ? (int)FBevelWidth : 0);
            Rect = TRect.Create(Rect.Left + W, Rect.Top + W, Rect.Right - W, Rect.Bottom - W);
        }

        /// <summary>With FullRepaint the whole panel is painted again after a size change (the caption and bevels move).</summary>
        protected internal override void Resize()
        {
            // The invalidate comes before the inherited Resize, so the repaint is queued whatever
            // the base class does.
            if (FFullRepaint) Invalidate();
            base.Resize();
        }

        protected internal override void CreateParams(ref TCreateParams Params)
        {
            base.CreateParams(ref Params);
            if (FBorderStyle == Forms.TBorderStyle.MaxValue) Params.Style |= Elrevia.Vcl.Windows.Const.WS_BORDER;
        }

        protected internal override void Paint()
        {
            TRect R = ClientRect;
            Canvas.Brush.Color = FColor;
            Canvas.Brush.Style = TBrushStyle.bsSolid;
            Canvas.FillRect(R);
            if (FBevelOuter != TBevelCut.bvNone) Frame(ref R, FBevelOuter);
            R = TRect.Create(R.Left + (int)FBorderWidth, R.Top + (int)FBorderWidth, R.Right - (int)FBorderWidth, R.Bottom - (int)FBorderWidth);
            if (FBevelInner != TBevelCut.bvNone) Frame(ref R, FBevelInner);
            if (FText == "") return;
            Canvas.Font = FFont;
            Canvas.Brush.Style = TBrushStyle.bsClear;
            int TW = Canvas.TextWidth(FText), TH = Canvas.TextHeight(FText);
            // The caption gets a 2-pixel margin when it is left- or right-justified, and is
            // otherwise centred. For example, with R from 1 to 184 and a text width of 40, X is
            // (1+184-40)/2 = 72; Y is worked out the same way.
            int X = FAlignment == TAlignment.taLeftJustify ? R.Left + 2 : FAlignment == TAlignment.taRightJustify ? R.Right - TW - 2 : (R.Left + R.Right - TW) / 2;
            int Y = FVerticalAlignment == TVerticalAlignment.taAlignTop ? R.Top + 2 : FVerticalAlignment == TVerticalAlignment.taAlignBottom ? R.Bottom - TH - 2 : (R.Top + R.Bottom - TH) / 2;
            // TextRect clips the caption to R, the rectangle inside both bevels.
            Canvas.TextRect(R, X, Y, FText);
        }

        /// <summary>A raised or lowered bevel of BevelWidth lines: light and dark edges swap between the two.</summary>
        void Frame(ref TRect R, TBevelCut Cut)
        {
            TColor TopColor = Cut == TBevelCut.bvLowered ? TColor.clBtnShadow : TColor.clBtnHighlight;
            TColor BottomColor = Cut == TBevelCut.bvLowered ? TColor.clBtnHighlight : TColor.clBtnShadow;
            // Each pass draws one ring and then insets R by a pixel. Because R is passed by
            // reference, Paint receives it already inset by BevelWidth. For example, width 2 turns
            // (0,0,185,41) into (2,2,183,39).
            for (int I = 0; I < (int)FBevelWidth; I++)
            {
                Canvas.Pen.Color = TopColor;
                Canvas.MoveTo(R.Left, R.Bottom - 1); Canvas.LineTo(R.Left, R.Top); Canvas.LineTo(R.Right - 1, R.Top);
                Canvas.Pen.Color = BottomColor;
                Canvas.MoveTo(R.Right - 1, R.Top); Canvas.LineTo(R.Right - 1, R.Bottom - 1); Canvas.LineTo(R.Left - 1, R.Bottom - 1);
                R = TRect.Create(R.Left + 1, R.Top + 1, R.Right - 1, R.Bottom - 1);
            }
        }

        /// <summary>
        /// Creates panels for the class-factory mechanism; it is registered under bbd, and atx is
        /// its parent factory.
        /// </summary>
        [CLSCompliant(false), ComVisible(false)]
        public class PanelFactoryBase : TCustomControl.CustomControlClassFactory
        {
            public static PanelFactoryBase bbd;

            public PanelFactoryBase() { FInstanceTypeHandle = typeof(TCustomPanel).TypeHandle; FClassParent = TCustomControl.CustomControlClassFactory.atx; }

            static PanelFactoryBase()
            {
                bbd = new PanelFactoryBase();
                RuntimeHelpers.RunClassConstructor(typeof(TCustomPanel).TypeHandle);
            }

            /// <summary>
            /// CreateInstance forwards to the virtual CreatePanel, so a derived factory can produce
            /// a different panel class by overriding only that method.
            /// </summary>
            public override object CreateInstance(Component AOwner) => CreatePanel(AOwner);

            public virtual object CreatePanel(Component AOwner) => new TCustomPanel(AOwner);
        }
    }
}
