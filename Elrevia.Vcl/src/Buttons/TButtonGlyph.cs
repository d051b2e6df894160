/*
 * Draws a button's picture and caption: one bitmap holds NumGlyphs equal-width images in a row,
 * CreateButtonGlyph picks the image for a button state, and Draw places glyph and caption together
 * in a rect before copying the image slice and printing the text. Changes to the bitmap or to
 * NumGlyphs reach the owner through the single OnChange handler given to set_OnChange, with the
 * TButtonGlyph as sender.
 */
using System;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Types;

namespace Elrevia.Vcl.Buttons
{
    /// <summary>
    /// The picture and caption of a button: Glyph holds NumGlyphs images side by side (up, disabled,
    /// down, exclusive); Draw lays the image and the caption out in a rect as Layout, Margin and
    /// Spacing say.
    /// </summary>
    internal class TButtonGlyph
    {
        internal TBitmap FOriginal;
        internal TNumGlyphs FNumGlyphs = (TNumGlyphs)1;
        internal TNotifyEvent FOnChange;

        public TButtonGlyph()
        {
            FOriginal = new TBitmap();
            FOriginal.OnChange = GlyphChanged;
        }

        void GlyphChanged(object Sender) { FOnChange?.Invoke(this); }

        public TBitmap Glyph
        {
            get { return FOriginal; }
            // Assign fills the owned bitmap instead of swapping the reference, so the OnChange
            // hook set in the constructor stays attached.
            set { FOriginal.Assign(value); }
        }

        public TNumGlyphs NumGlyphs
        {
            get { return FNumGlyphs; }
            // Zero, negative and unchanged values are ignored; a real change fires OnChange.
            set { if (value != FNumGlyphs && (int)value > 0) { FNumGlyphs = value; GlyphChanged(this); } }
        }

        public void set_OnChange(TNotifyEvent Value) { FOnChange = Value; }

        /// <summary>Nothing is cached: each state is cut from the glyph when it is drawn.</summary>
        public void Invalidate() { }

        /// <summary>The index of the image that shows the state (the up image when there is no other).</summary>
        public int CreateButtonGlyph(TButtonState State)
        {
            int Index = (int)State;
            // Exclusive falls back to down when the bitmap has fewer than four images; any index
            // still at or beyond the image count becomes 0, so with one image every state draws
            // image 0.
            if (Index == (int)TButtonState.bsExclusive && (int)FNumGlyphs < 4) Index = (int)TButtonState.bsDown;
            if (Index >= (int)FNumGlyphs) Index = 0;
            return Index;
        }

        public TRect Draw(TCanvas Canvas, TRect Client, TPoint Offset, string Caption, TButtonLayout Layout,
            int Margin, int Spacing, TButtonState State, bool Transparent, int BiDiFlags)
        {
            // Each image is the bitmap width divided by NumGlyphs (at least 1); an empty bitmap
            // gives 0 by 0, and the glyph is then not drawn.
            int GW = FOriginal.Empty ? 0 : FOriginal.Width / global::System.Math.Max(1, (int)FNumGlyphs), GH = FOriginal.Empty ? 0 : FOriginal.Height;
            TSize TS = string.IsNullOrEmpty(Caption) ? new TSize() : Canvas.TextExtent(Caption);
            int CW = Client.Right - Client.Left, CH = Client.Bottom - Client.Top;
            bool Horz = Layout == TButtonLayout.blGlyphLeft || Layout == TButtonLayout.blGlyphRight;
            // The gap is used only when both a glyph and a caption are present; a negative Spacing
            // means 4.
            int Gap = GW == 0 || TS.cx == 0 ? 0 : (Spacing < 0 ? 4 : Spacing);
            int TotalW = Horz ? GW + Gap + TS.cx : global::System.Math.Max(GW, TS.cx), TotalH = Horz ? global::System.Math.Max(GH, TS.cy) : GH + Gap + TS.cy;
            // Worked case: Client 0,0,100,30, a 64 by 16 bitmap of 4 images, caption 40 by 13,
            // glyph left, Margin and Spacing -1, Offset 0: GW 16, Gap 4, TotalW 60, TotalH 16, X
            // 20, Y 7, so the glyph goes at 20,7, the text at 40,8, and the result is 40,8,80,21.
            int X = Client.Left + Offset.X + (Margin < 0 ? (CW - TotalW) / 2 : Margin), Y = Client.Top + Offset.Y + (CH - TotalH) / 2;
            // For top and bottom layouts the block is centred across, and a Margin that is not
            // negative is measured from the top edge instead of the left.
            if (!Horz) { X = Client.Left + Offset.X + (CW - TotalW) / 2; Y = Client.Top + Offset.Y + (Margin < 0 ? (CH - TotalH) / 2 : Margin); }
            int GX, GY, TX, TY;
            switch (Layout)
            {
                case TButtonLayout.blGlyphRight: TX = X; GX = X + TS.cx + Gap; GY = Y + (TotalH - GH) / 2; TY = Y + (TotalH - TS.cy) / 2; break;
                case TButtonLayout.blGlyphTop: GX = X + (TotalW - GW) / 2; GY = Y; TX = X + (TotalW - TS.cx) / 2; TY = Y + GH + Gap; break;
                case TButtonLayout.blGlyphBottom: TX = X + (TotalW - TS.cx) / 2; TY = Y; GX = X + (TotalW - GW) / 2; GY = Y + TS.cy + Gap; break;
                default: GX = X; TX = X + GW + Gap; GY = Y + (TotalH - GH) / 2; TY = Y + (TotalH - TS.cy) / 2; break;
            }
            if (GW > 0)
            {
                int I = CreateButtonGlyph(State);
                Canvas.CopyRect(TRect.Create(GX, GY, GX + GW, GY + GH), FOriginal.Canvas, TRect.Create(I * GW, 0, (I + 1) * GW, GH));
            }
            if (TS.cx > 0)
            {
                Canvas.Brush.Style = TBrushStyle.bsClear;
                if (State == TButtonState.bsDisabled) Canvas.Font.Color = TColor.clGrayText;
                Canvas.TextOut(TX, TY, Caption);
            }
            return TRect.Create(TX, TY, TX + TS.cx, TY + TS.cy);
        }

        public void Free() { FOriginal.Free(); }
    }

    /// <summary>The link between a speed button and its action (GroupIndex and Checked follow the action).</summary>
    public class TSpeedButtonActionLink : TControlActionLink
    {
        public TSpeedButtonActionLink(TControl AClient) : base(AClient) { }

        public class SpeedButtonActionLinkFactory : TControlActionLink.ActionLinkFactory
        {
            public static new SpeedButtonActionLinkFactory SharedInstance = new SpeedButtonActionLinkFactory();
            public SpeedButtonActionLinkFactory() { FInstanceTypeHandle = typeof(TSpeedButtonActionLink).TypeHandle; }
            public override object CreateInstance(TControl AClient) => new TSpeedButtonActionLink(AClient);
        }
    }
}
