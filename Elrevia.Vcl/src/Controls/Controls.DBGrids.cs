using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Types;

namespace Elrevia.Vcl.Controls
{
    public partial class TControl
    {
        internal TWinControl.jw FFloatingDockSiteClass;

        /// <summary>The help topic number of the control.</summary>
        public THelpContext HelpContext { get; set; }

        public DelphiClass ClassType() { return TObjectHelper.ClassType(this); }

        /// <summary>The class of window the control floats in (ManualFloat).</summary>
        public TWinControl.jw FloatingDockSiteClass { get { return FFloatingDockSiteClass; } set { FFloatingDockSiteClass = value; } }

        /// <summary>
        /// Floats the control: a window of FloatingDockSiteClass is made at ScreenPos, owned by the
        /// control, and becomes its parent. False when there is no floating class.
        /// </summary>
        public bool ManualFloat(TRect ScreenPos)
        {
            if (FFloatingDockSiteClass == null) return false;
            TWinControl Host = FFloatingDockSiteClass.CreateInstance(this) as TWinControl;
            if (Host == null) return false;
            Host.SetBounds(ScreenPos.Left, ScreenPos.Top, ScreenPos.Right - ScreenPos.Left, ScreenPos.Bottom - ScreenPos.Top);
            Parent = Host;
            Host.Visible = true;
            return true;
        }

        /// <summary>Tells the control that has a mode (a drop-down, a drag) on the way to the top that Sender starts a new one.</summary>
        public void SendCancelMode(TControl Sender)
        {
            for (TControl C = this; C != null; C = C.Parent)
                if (C is Elrevia.Vcl.Forms.TCustomForm && ((Elrevia.Vcl.Forms.TCustomForm)C).FActiveControl != null)
                {
                    ((Elrevia.Vcl.Forms.TCustomForm)C).FActiveControl.Perform(Unit.CM_CANCELMODE, 0, 0);
                    return;
                }
        }
    }

    public partial class TWinControl
    {
        internal TBevelCut FBevelInner = TBevelCut.bvRaised, FBevelOuter = TBevelCut.bvLowered;
        internal TBevelWidth FBevelWidth = (TBevelWidth)1;

        /// <summary>Kept only: the stand-in's windows are painted straight to the screen either way.</summary>
        public bool DoubleBuffered { get; set; }

        protected internal TBevelCut BevelInner { get { return FBevelInner; } set { FBevelInner = value; Invalidate(); } }
        protected internal TBevelCut BevelOuter { get { return FBevelOuter; } set { FBevelOuter = value; Invalidate(); } }
        protected internal TBevelWidth BevelWidth { get { return FBevelWidth; } set { FBevelWidth = value; Invalidate(); } }

        /// <summary>Left-to-right only (UseRightToLeftAlignment is false), so no extended style is added.</summary>
        protected internal void AddBiDiModeExStyle(ref uint ExStyle)
        {
            if (UseRightToLeftAlignment()) ExStyle |= 0x1000; // WS_EX_RIGHT
        }

        /// <summary>WM_IME_STARTCOMPOSITION: no input method here; the default handling.</summary>
        public virtual void WMIMEStartComp(ref Elrevia.Vcl.Messages.TMessage Message)
        {
            object O = Message;
            DefaultHandler(ref O);
        }
    }

    public partial class TCustomImageList
    {
        /// <summary>The colour behind the images.</summary>
        public TColor BkColor { get; set; } = TColor.clNone;
    }

    public partial class Unit
    {
        /// <summary>There is no input method editor on this platform: nothing to place.</summary>
        public static void SetImeCompositionWindow(TFont Font, int XPos, int YPos) { }
    }
}
