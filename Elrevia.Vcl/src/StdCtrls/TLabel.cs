/*
 * Draws a caption straight onto the parent's surface and, with AutoSize, resizes the control to
 * fit it. ShownText strips accelerator marks for both Paint and AdjustBounds, so the measured text
 * and the drawn text match. AdjustBounds runs after loading, after a text change and after
 * AutoSize is switched. TLabel adds no behaviour: its members forward to the inherited ones to
 * make them public.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Types;

namespace Elrevia.Vcl.StdCtrls
{
    /// <summary>
    /// A caption without a window: painted on its parent (its colour behind it unless Transparent),
    /// placed by Alignment; AutoSize fits the bounds to the text once the parent has a window.
    /// </summary>
    public class TCustomLabel : TGraphicControl
    {
        internal TAlignment FAlignment = TAlignment.taLeftJustify;
        /// <summary>
        /// On this line only FShowAccelChar gets an initialiser; FTransparent and FWordWrap start
        /// false, so a new label paints its background.
        /// </summary>
        internal bool FTransparent, FWordWrap, FShowAccelChar = true;
        internal TWinControl FFocusControl;

        public TCustomLabel(Component AOwner) : base(AOwner)
        {
            FControlStyle |= TControlStyle.csReplicatable;
            // The fields are set directly, not through SetAutoSize, so no fitting happens here; 65
            // by 17 stays until a parent with a window exists.
            FWidth = 65; FHeight = 17;
            FAutoSize = true;
        }

        /// <summary>
        /// These setters repaint but never call AdjustBounds, so changing ShowAccelChar leaves an
        /// auto-sized label's bounds as they were until AdjustBounds next runs.
        /// </summary>
        protected internal TAlignment Alignment { get { return FAlignment; } set { FAlignment = value; Invalidate(); } }
        protected internal bool Transparent { get { return FTransparent; } set { FTransparent = value; Invalidate(); } }
        protected internal bool WordWrap { get { return FWordWrap; } set { FWordWrap = value; Invalidate(); } }
        protected internal bool ShowAccelChar { get { return FShowAccelChar; } set { FShowAccelChar = value; Invalidate(); } }
        protected internal TWinControl FocusControl { get { return FFocusControl; } set { FFocusControl = value; } }

        /// <summary>The caption as shown: a single &amp; marks the accelerator and is not drawn.</summary>
        internal string ShownText()
        {
            string S = FText;
            return FShowAccelChar ? S.Replace("&&", "\u0001").Replace("&", "").Replace("\u0001", "&") : S;
        }

        protected internal override void Paint()
        {
            TRect R = ClientRect;
            if (!FTransparent)
            {
                Canvas.Brush.Color = FColor;
                Canvas.Brush.Style = TBrushStyle.bsSolid;
                Canvas.FillRect(R);
            }
            // The brush is cleared after the optional fill so TextRect draws only the glyphs,
            // leaving the fill or the parent's pixels around them.
            Canvas.Brush.Style = TBrushStyle.bsClear;
            Canvas.Font = FFont;
            string S = ShownText();
            int TW = Canvas.TextWidth(S);
            // Text is always top-aligned; with a client width of 65 and text 41 wide, X is 24 for
            // right and 12 for centre.
            int X = FAlignment == TAlignment.taRightJustify ? R.Right - TW : FAlignment == TAlignment.taCenter ? (R.Right - TW) / 2 : 0;
            Canvas.TextRect(R, X, 0, S);
        }

        protected internal override void Loaded()
        {
            base.Loaded();
            // AdjustBounds does nothing while csLoading is set, so this call is where a streamed
            // label is first fitted.
            AdjustBounds();
        }

        /// <summary>With AutoSize, the size of the text on the parent's canvas (once the parent has a window).</summary>
        internal void AdjustBounds()
        {
            if (!FAutoSize || FParent == null || !FParent.HandleAllocated() || (ComponentState & TComponentState.csLoading) != 0) return;
            TControlCanvas C = (TControlCanvas)Canvas;
            C.Font = FFont;
            string S = ShownText();
            // An empty caption is measured as one space, so the label keeps a line's height
            // instead of collapsing.
            int W = C.TextWidth(S == "" ? " " : S), H = C.TextHeight(S == "" ? " " : S);
            C.FreeHandle();
            // Right-justified labels keep their right edge: left 100, width 65 and a new width of
            // 40 give left 125, still ending at 165.
            int L = FAlignment == TAlignment.taRightJustify ? FLeft + FWidth - W : FLeft;
            SetBounds(L, FTop, W, H);
        }

        /// <summary>
        /// The base setter runs first so AdjustBounds sees the new value; SetText below follows the
        /// same order.
        /// </summary>
        protected internal override void SetAutoSize(bool Value) { base.SetAutoSize(Value); AdjustBounds(); }

        protected internal override void SetText(string Value)
        {
            base.SetText(Value);
            AdjustBounds();
        }
    }

    /// <summary>TCustomLabel with its properties published.</summary>
    public class TLabel : TCustomLabel
    {
        public TLabel(Component AOwner) : base(AOwner) { }

        /// <summary>
        /// Each member hides the inherited one with new and forwards to it; Caption is exposed as
        /// get_ and set_ methods carrying TCaption attributes.
        /// </summary>
        public new TAlign Align { get { return base.Align; } set { base.Align = value; } }
        public new TAlignment Alignment { get { return base.Alignment; } set { base.Alignment = value; } }
        public new TAnchors Anchors { get { return base.Anchors; } set { base.Anchors = value; } }
        public new bool AutoSize { get { return base.AutoSize; } set { base.AutoSize = value; } }
        [return: TCaption] public string get_Caption() => base.Caption;
        public void set_Caption([In][TCaption] string Value) { base.Caption = Value; }
        public new TColor Color { get { return base.Color; } set { base.Color = value; } }
        public new TFont Font { get { return base.Font; } set { base.Font = value; } }
        public new bool ParentColor { get { return base.ParentColor; } set { base.ParentColor = value; } }
        public new bool ParentFont { get { return base.ParentFont; } set { base.ParentFont = value; } }
        public new TWinControl FocusControl { get { return base.FocusControl; } set { base.FocusControl = value; } }
        public new bool ShowAccelChar { get { return base.ShowAccelChar; } set { base.ShowAccelChar = value; } }
        public new bool Transparent { get { return base.Transparent; } set { base.Transparent = value; } }
        public new bool WordWrap { get { return base.WordWrap; } set { base.WordWrap = value; } }
        public new bool Visible { get { return base.Visible; } set { base.Visible = value; } }
        public new bool Enabled { get { return base.Enabled; } set { base.Enabled = value; } }
        public new string Hint { get { return base.Hint; } set { base.Hint = value; } }
        public new TNotifyEvent get_OnClick() => base.get_OnClick();
        public new void set_OnClick(TNotifyEvent Value) { base.set_OnClick(Value); }
        public new TNotifyEvent get_OnDblClick() => base.get_OnDblClick();
        public new void set_OnDblClick(TNotifyEvent Value) { base.set_OnDblClick(Value); }
    }
}
