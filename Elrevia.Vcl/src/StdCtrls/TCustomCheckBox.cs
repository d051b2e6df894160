/*
 * Implements a tri-state check box on top of a native button window. FState is the single source
 * of truth: SetState stores it, pushes it to the window when one exists and fires Click. CreateWnd
 * re-sends it whenever the window is rebuilt, as happens after alignment or Ctl3D changes. User
 * input arrives as CNCommand or accelerator handling in CMDialogChar, and both go through Toggle
 * and so back into SetState.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Forms;
namespace Elrevia.Vcl.StdCtrls
{
    public class TCustomCheckBox : TButtonControl
    {
        [ComVisible(false)]
        [CLSCompliant(false)]
        public class CustomCheckBoxClassInfo : TButtonControl.te
        {
            public CustomCheckBoxClassInfo()
            {
                this.FInstanceTypeHandle = typeof(TCustomCheckBox).TypeHandle;
                this.FClassParent = TButtonControl.te.bbi;
            }
            static CustomCheckBoxClassInfo()
            {
                Instance = new TCustomCheckBox.CustomCheckBoxClassInfo();
                global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TCustomCheckBox).TypeHandle);
            }
            public static TCustomCheckBox.CustomCheckBoxClassInfo Instance;
            public override Object CreateInstance(global::System.ComponentModel.Component AOwner)
            {
                return new TCustomCheckBox(AOwner);
            }
        }
        static TCustomCheckBox()
        {
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Elrevia.Vcl.StdCtrls.Unit).TypeHandle);
        }
        /// <summary>
        /// Backing fields; FState holds the value, and the window only mirrors it.
        /// </summary>
        internal TLeftRight FAlignment;
        internal bool FAllowGrayed;
        internal TCheckBoxState FState;
        /// <summary>
        /// Only a real change recreates the window, since alignment is baked into the style bits
        /// chosen in CreateParams.
        /// </summary>
        internal void SetAlignment(TLeftRight Value)
        {
            if (this.FAlignment != Value)
            {
                this.FAlignment = Value;
                RecreateWnd();
            }
        }
        /// <summary>
        /// Same-value writes return early, so no message is sent and no Click fires.
        /// </summary>
        internal void SetState(TCheckBoxState Value)
        {
            if (this.FState != Value)
            {
                this.FState = Value;
                // Without a handle the value is only stored; CreateWnd sends it once the window
                // exists.
                if (HandleAllocated())
                    global::Elrevia.Vcl.Windows.Unit.SendMessage(Handle, 241u, (byte)FState, 0);
                if (!ClicksDisabled)
                    Click();
            }
        }
        /// <summary>
        /// Repaints after the base size handling so the box and caption are redrawn at the new
        /// size.
        /// </summary>
        public virtual void WMSize(ref TWMSize Message)
        {
            base.WMSize(ref Message);
            Invalidate();
        }
        public virtual void CMCtl3DChanged(ref TMessage Message)
        {
            RecreateWnd();
        }
        /// <summary>
        /// On a matching accelerator it toggles only if focus actually landed here, then sets
        /// Result to 1 to mark the key handled; otherwise the base handles it.
        /// </summary>
        public virtual void CMDialogChar(ref TWMKey Message)
        {
            if (global::Elrevia.Vcl.Forms.Unit.IsAccel(Message.CharCode, Caption) == true && CanFocus() == true)
            {
                SetFocus();
                if (Focused() == true)
                    Toggle();
                Message.Result = 1;
            }
            else
                base.CMDialogChar(ref Message);
        }
        /// <summary>
        /// Only notify code 0 toggles; other notifications are ignored.
        /// </summary>
        public virtual void CNCommand(ref TWMCommand Message)
        {
            if (Message.NotifyCode == 0)
                Toggle();
        }
        /// <summary>
        /// Cycle: cbUnchecked goes to cbGrayed if AllowGrayed, else cbChecked; cbChecked goes to
        /// cbUnchecked; cbGrayed goes to cbChecked.
        /// </summary>
        protected internal virtual void Toggle()
        {
            switch (this.State)
            {
                case TCheckBoxState.cbUnchecked: 
                    if (this.AllowGrayed == true)
                        State = TCheckBoxState.cbGrayed;
                    else
                        State = TCheckBoxState.cbChecked;
                    break;
                case TCheckBoxState.cbChecked: 
                    State = TCheckBoxState.cbUnchecked;
                    break;
                case TCheckBoxState.cbGrayed: 
                    State = TCheckBoxState.cbChecked;
                    break;
            }
        }
        /// <summary>
        /// Changed runs before the base Click, so it comes before the click handlers.
        /// </summary>
        protected internal override void Click()
        {
            Changed();
            base.Click();
        }
        protected internal override void CreateParams(ref TCreateParams Params)
        {
            base.CreateParams(ref Params);
            CreateSubClass(ref Params, "BUTTON");
            // The row is 1 under right-to-left alignment and 0 otherwise, and the column is the
            // alignment value.
            Params.Style = Params.Style | 5u | Unit.CheckBoxAlignments[UseRightToLeftAlignment() == true ? 1 : 0, (int)(byte)this.FAlignment];
            // Clears the two lowest bits of the window class style.
            Params.WindowClass.style = Params.WindowClass.style & ~3u;
        }
        protected internal override void CreateWnd()
        {
            base.CreateWnd();
            // Restores the stored state into every newly created window.
            global::Elrevia.Vcl.Windows.Unit.SendMessage(Handle, 241u, (byte)FState, 0);
        }
        /// <summary>
        /// cbGrayed counts as not checked.
        /// </summary>
        protected internal override bool GetChecked()
        {
            return FState == TCheckBoxState.cbChecked;
        }
        protected internal override void SetChecked(bool Value)
        {
            if (Value == true)
                State = TCheckBoxState.cbChecked;
            else
                State = TCheckBoxState.cbUnchecked;
        }
        protected internal TLeftRight Alignment
        {
            get
            {
                return FAlignment;
            }
            set
            {
                SetAlignment(value);
            }
        }
        protected internal bool AllowGrayed
        {
            get
            {
                return FAllowGrayed;
            }
            set
            {
                FAllowGrayed = value;
            }
        }
        protected internal TCheckBoxState State
        {
            get
            {
                return FState;
            }
            set
            {
                SetState(value);
            }
        }
        /// <summary>
        /// Defaults: 97 by 17 pixels, tab stop on, alignment TLeftRight.MaxValue.
        /// </summary>
        public TCustomCheckBox(global::System.ComponentModel.Component AOwner) : base(AOwner)
        {
            this.Width = 97;
            this.Height = 17;
            this.TabStop = true;
            this.ControlStyle = TControlStyle.csSetCaption | TControlStyle.csDoubleClicks;
            this.FAlignment = TLeftRight.MaxValue;
        }
        /// <summary>
        /// Outside right-to-left mode this is always taRightJustify; in right-to-left mode,
        /// MaxValue alignment gives taLeftJustify.
        /// </summary>
        public override TAlignment GetControlsAlignment()
        {
            if (UseRightToLeftAlignment() == false)
                return TAlignment.taRightJustify;
            else
            {
                if (FAlignment == TLeftRight.MaxValue)
                    return TAlignment.taLeftJustify;
                else
                    return TAlignment.taRightJustify;
            }
        }
        [global::System.ComponentModel.Browsable(true)]
        [global::System.ComponentModel.DefaultValue((short) -1)]
        public new bool TabStop
        {
            get
            {
                return base.TabStop;
            }
            set
            {
                base.TabStop = value;
            }
        }
    }
}
