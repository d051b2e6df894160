/*
 * A framed container control whose caption sits in the top edge of its border. Paint uses theme
 * services when themes are enabled and otherwise draws a plain or etched frame itself.
 * AdjustClientRect shrinks the area given to child controls by the caption height and the frame
 * width, so children stay inside the border. Caption, 3D and size changes invalidate the control,
 * and caption and 3D changes also realign children.
 */
namespace Elrevia.Vcl.StdCtrls;

public class TCustomGroupBox : Elrevia.Vcl.Controls.TCustomControl
{
    private const uint CS_VREDRAW = 0x0001;
    private const uint CS_HREDRAW = 0x0002;
    private const int DT_SINGLELINE = 0x0020;
    private const int DT_CALCRECT = 0x0400;

    /// <summary>
    /// Class reference that creates TCustomGroupBox instances with an owner.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.CLSCompliantAttribute(false)]
    public class GroupBoxClassFactory : Elrevia.Vcl.Controls.TCustomControl.CustomControlClassFactory
    {
        public static TCustomGroupBox.GroupBoxClassFactory Shared;

        public GroupBoxClassFactory()
        {
            FInstanceTypeHandle = typeof(TCustomGroupBox).TypeHandle;
            FClassParent = Elrevia.Vcl.Controls.TCustomControl.CustomControlClassFactory.atx;
        }

        static GroupBoxClassFactory()
        {
            Shared = new TCustomGroupBox.GroupBoxClassFactory();
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor( typeof(TCustomGroupBox).TypeHandle );
        }
        
        public override object CreateInstance(System.ComponentModel.Component AOwner) => new TCustomGroupBox(AOwner);
    }
    
    /// <summary>
    /// When the pressed key matches the caption's accelerator and the box can take focus, focus
    /// moves to its first child and Result = 1 marks the key as handled.
    /// </summary>
    public virtual void CMDialogChar(ref Elrevia.Vcl.Messages.TWMKey Message)
    {
        if (Elrevia.Vcl.Forms.Unit.IsAccel(Message.CharCode, Caption) && CanFocus()) {
            SelectFirst();
            Message.Result = 1;
        } else
            base.CMDialogChar(ref Message);
    }
    
    public virtual void CMTextChanged(ref Elrevia.Vcl.Messages.TMessage Message)
    {
        Invalidate();
        Realign();
    }
    
    /// <summary>
    /// Ctl3D changes the frame inset in AdjustClientRect, so children are realigned after
    /// repainting.
    /// </summary>
    public virtual void CMCtl3DChanged(ref Elrevia.Vcl.Messages.TMessage Message)
    {
        base.CMCtl3DChanged(ref Message);
        Invalidate();
        Realign();
    }
    
    /// <summary>
    /// The whole control is invalidated because CreateParams removes the class redraw-on-resize
    /// styles.
    /// </summary>
    public virtual void WMSize(ref Elrevia.Vcl.Messages.TWMSize Message)
    {
        base.WMSize(ref Message);
        Invalidate();
    }
    
    /// <summary>
    /// Example with a text height of 13 and client rect (0,0,185,105): Top becomes 13, the first
    /// inset gives (1,14,184,104), and Ctl3D gives (2,15,183,103).
    /// </summary>
    protected internal override void AdjustClientRect(ref Elrevia.Vcl.Types.TRect Rect)
    {
        base.AdjustClientRect(ref Rect);
        Canvas.Font = Font;
        Rect.Top = Rect.Top + Canvas.TextHeight("0");
        Elrevia.Vcl.Windows.Unit.InflateRect(ref Rect, -1, -1);
        if (Ctl3D != false)
            Elrevia.Vcl.Windows.Unit.InflateRect(ref Rect, -1, -1);
    }

    
    /// <summary>
    /// Clearing CS_VREDRAW and CS_HREDRAW stops the window class from repainting everything on
    /// resize; WMSize invalidates instead.
    /// </summary>
    protected internal override void CreateParams(ref Elrevia.Vcl.Controls.TCreateParams Params)
    {
        base.CreateParams(ref Params);
        Params.WindowClass.style = Params.WindowClass.style & ~(CS_VREDRAW | CS_HREDRAW);
    }
    
    /// <summary>
    /// Themed path: the caption rect is clipped out before the box is drawn so the frame line does
    /// not run through the text, then clipping is reset and the caption drawn. Non-themed path: the
    /// frame and caption are drawn by hand.
    /// </summary>
    protected internal override void Paint()
    {
        Elrevia.Vcl.Graphics.TCanvas canvas = Canvas;
        canvas.Font = Font;
        if (Elrevia.Vcl.Themes.Unit.ThemeServices().ThemesEnabled)
        {
            Elrevia.Vcl.Types.TRect captionRect;
            if (!string.IsNullOrEmpty(Text))
            {
                Elrevia.Vcl.Types.TSize size;
                Elrevia.Vcl.Windows.Unit.GetTextExtentPoint32(canvas.Handle, Text, Text is null ? 0 : Text.Length, out size);
                captionRect = Elrevia.Vcl.Types.Unit.Rect(0, 0, size.cx, size.cy);
                // The caption starts 8 pixels in from the leading edge. In right-to-left layout
                // with Width 185 and a caption 40 wide, it spans 137 to 177.
                if (!UseRightToLeftAlignment())
                    Elrevia.Vcl.Types.Unit.OffsetRect(ref captionRect, 8, 0);
                else
                    Elrevia.Vcl.Types.Unit.OffsetRect(ref captionRect, Width - 8 - captionRect.Right, 0);
            }
            else
                captionRect = Elrevia.Vcl.Types.Unit.Rect(0, 0, 0, 0);
            Elrevia.Vcl.Types.TRect boxRect = ClientRect;
            // Starting the box at half the caption height puts the top line through the caption's
            // middle, e.g. 8 for a 16-pixel caption.
            boxRect.Top = (captionRect.Bottom - captionRect.Top) / 2;
            Elrevia.Vcl.Windows.Unit.ExcludeClipRect(canvas.Handle, captionRect.Left, captionRect.Top, captionRect.Right, captionRect.Bottom);
            Elrevia.Vcl.Themes.TThemedButton box;
            if (Enabled)
                box = Elrevia.Vcl.Themes.TThemedButton.tbGroupBoxNormal;
            else
                box = Elrevia.Vcl.Themes.TThemedButton.tbGroupBoxDisabled;
            Elrevia.Vcl.Themes.TThemedElementDetails details = Elrevia.Vcl.Themes.Unit.ThemeServices().GetElementDetails(box);
            Elrevia.Vcl.Themes.Unit.ThemeServices().DrawElement(canvas.Handle, details, boxRect);
            Elrevia.Vcl.Windows.Unit.SelectClipRgn(canvas.Handle, 0);
            if (!string.IsNullOrEmpty(Text))
                Elrevia.Vcl.Themes.Unit.ThemeServices().DrawText(canvas.Handle, details, Text, captionRect, 0, 0);
        }
        else
        {
            int tyStart1 = canvas.TextHeight("0");
            // The frame top sits one pixel above half the text height.
            Elrevia.Vcl.Types.TRect rect = Elrevia.Vcl.Types.Unit.Rect(0, tyStart1 / 2 - 1, Width, Height);
            // Etched look: a highlight frame shifted one pixel down and right, then a shadow frame
            // at the original position.
            if (Ctl3D != false)
            {
                rect.Left = rect.Left + 1;
                rect.Top = rect.Top + 1;
                canvas.Brush.Color = Elrevia.Vcl.Graphics.Unit.clBtnHighlight;
                canvas.FrameRect(rect);
                Elrevia.Vcl.Types.Unit.OffsetRect(ref rect, -1, -1);
                canvas.Brush.Color = Elrevia.Vcl.Graphics.Unit.clBtnShadow;
            }
            else
                canvas.Brush.Color = Elrevia.Vcl.Graphics.Unit.clWindowFrame;
            canvas.FrameRect(rect);
            if (!string.IsNullOrEmpty(Text))
            {
                if (!UseRightToLeftAlignment())
                    rect = Elrevia.Vcl.Types.Unit.Rect(8, 0, 0, tyStart1);
                else
                    rect = Elrevia.Vcl.Types.Unit.Rect(rect.Right - Canvas.TextWidth(Text) - 8, 0, 0, tyStart1);
                // The first DrawText only measures, filling in the rect's right edge, which starts
                // at 0; the second draws the caption with the control's Color as brush color.
                int bp = DrawTextBiDiModeFlags(DT_SINGLELINE);
                Elrevia.Vcl.Windows.Unit.DrawText(canvas.Handle, Text, Text is null ? 0 : Text.Length, ref rect, (System.UInt32)(bp | DT_CALCRECT));
                canvas.Brush.Color = Color;
                Elrevia.Vcl.Windows.Unit.DrawText(canvas.Handle, Text, Text is null ? 0 : Text.Length, ref rect, (System.UInt32)bp);
            }
        }
    }

    /// <summary>
    /// Defaults to 185 by 105 and accepts child controls.
    /// </summary>
    public TCustomGroupBox(System.ComponentModel.Component AOwner) : base(AOwner)
    {
        ControlStyle = Elrevia.Vcl.Controls.TControlStyle.csAcceptsControls | Elrevia.Vcl.Controls.TControlStyle.csCaptureMouse | Elrevia.Vcl.Controls.TControlStyle.csClickEvents | Elrevia.Vcl.Controls.TControlStyle.csSetCaption | Elrevia.Vcl.Controls.TControlStyle.csDoubleClicks | Elrevia.Vcl.Controls.TControlStyle.csReplicatable | Elrevia.Vcl.Controls.TControlStyle.csParentBackground;
        Width = 185;
        Height = 105;
    }

    static TCustomGroupBox() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor( typeof(Unit).TypeHandle ); }
    
}
