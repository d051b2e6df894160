/*
 * Publishes the edit, memo, group box and button controls by re-exposing inherited members with
 * new. TCustomButton builds its window on the native BUTTON class, picking the push-button style
 * from Default. It routes the click notification from CNCommand to Click, which also passes its
 * ModalResult to the parent form. ButtonClassFactory creates TCustomButton instances and links to
 * TButtonControl's factory as its parent, mirroring the class hierarchy.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Graphics;

namespace Elrevia.Vcl.StdCtrls
{
    /// <summary>TCustomEdit with its properties published.</summary>
    public class TEdit : TCustomEdit
    {
        /// <summary>
        /// Only forwards to TCustomEdit; defaults come from the base.
        /// </summary>
        public TEdit(Component AOwner) : base(AOwner) { }

        public new TAlign Align { get { return base.Align; } set { base.Align = value; } }
        public new TAnchors Anchors { get { return base.Anchors; } set { base.Anchors = value; } }
        public new bool AutoSelect { get { return base.AutoSelect; } set { base.AutoSelect = value; } }
        public new bool AutoSize { get { return base.AutoSize; } set { base.AutoSize = value; } }
        public new Elrevia.Vcl.Forms.TBorderStyle BorderStyle { get { return base.BorderStyle; } set { base.BorderStyle = value; } }
        public new TEditCharCase CharCase { get { return base.CharCase; } set { base.CharCase = value; } }
        public new TColor Color { get { return base.Color; } set { base.Color = value; } }
        public new TFont Font { get { return base.Font; } set { base.Font = value; } }
        public new bool HideSelection { get { return base.HideSelection; } set { base.HideSelection = value; } }
        public new int MaxLength { get { return base.MaxLength; } set { base.MaxLength = value; } }
        public new bool ParentColor { get { return base.ParentColor; } set { base.ParentColor = value; } }
        public new bool ParentFont { get { return base.ParentFont; } set { base.ParentFont = value; } }
        public new char PasswordChar { get { return base.PasswordChar; } set { base.PasswordChar = value; } }
        public new bool ReadOnly { get { return base.ReadOnly; } set { base.ReadOnly = value; } }
        public new TTabOrder TabOrder { get { return base.TabOrder; } set { base.TabOrder = value; } }
        public new bool Visible { get { return base.Visible; } set { base.Visible = value; } }
        public new bool Enabled { get { return base.Enabled; } set { base.Enabled = value; } }
        public new string Hint { get { return base.Hint; } set { base.Hint = value; } }
        /// <summary>
        /// OnChange is reachable both through this get/set pair and through the event below; both
        /// use the base handler.
        /// </summary>
        public new TNotifyEvent get_OnChange() => base.get_OnChange();
        public new void set_OnChange(TNotifyEvent Value) { base.set_OnChange(Value); }
        public new event TNotifyEvent OnChange { add { base.OnChange += value; } remove { base.OnChange -= value; } }
        /// <summary>
        /// OnClick is published only as a get/set pair, with no event wrapper in this class.
        /// </summary>
        public new TNotifyEvent get_OnClick() => base.get_OnClick();
        public new void set_OnClick(TNotifyEvent Value) { base.set_OnClick(Value); }
    }

    /// <summary>TCustomMemo with its properties published.</summary>
    public class TMemo : TCustomMemo
    {
        /// <summary>
        /// Only forwards to TCustomMemo; defaults come from the base.
        /// </summary>
        public TMemo(Component AOwner) : base(AOwner) { }

        public new TAlign Align { get { return base.Align; } set { base.Align = value; } }
        public new TAlignment Alignment { get { return base.Alignment; } set { base.Alignment = value; } }
        public new TAnchors Anchors { get { return base.Anchors; } set { base.Anchors = value; } }
        public new Elrevia.Vcl.Forms.TBorderStyle BorderStyle { get { return base.BorderStyle; } set { base.BorderStyle = value; } }
        public new TColor Color { get { return base.Color; } set { base.Color = value; } }
        public new TFont Font { get { return base.Font; } set { base.Font = value; } }
        public new int MaxLength { get { return base.MaxLength; } set { base.MaxLength = value; } }
        public new bool ParentColor { get { return base.ParentColor; } set { base.ParentColor = value; } }
        public new bool ParentFont { get { return base.ParentFont; } set { base.ParentFont = value; } }
        public new bool ReadOnly { get { return base.ReadOnly; } set { base.ReadOnly = value; } }
        public new TScrollStyle ScrollBars { get { return base.ScrollBars; } set { base.ScrollBars = value; } }
        public new TTabOrder TabOrder { get { return base.TabOrder; } set { base.TabOrder = value; } }
        public new bool Visible { get { return base.Visible; } set { base.Visible = value; } }
        public new bool WantReturns { get { return base.WantReturns; } set { base.WantReturns = value; } }
        public new bool WantTabs { get { return base.WantTabs; } set { base.WantTabs = value; } }
        /// <summary>
        /// Hides the inherited WordWrap with a public property over the base value.
        /// </summary>
        public new bool WordWrap { get { return base.WordWrap; } set { base.WordWrap = value; } }
        public new TNotifyEvent get_OnChange() => base.get_OnChange();
        public new void set_OnChange(TNotifyEvent Value) { base.set_OnChange(Value); }
        public new event TNotifyEvent OnChange { add { base.OnChange += value; } remove { base.OnChange -= value; } }
    }

    /// <summary>TCustomGroupBox with its properties published.</summary>
    public class TGroupBox : TCustomGroupBox
    {
        /// <summary>
        /// Only forwards to TCustomGroupBox.
        /// </summary>
        public TGroupBox(Component AOwner) : base(AOwner) { }

        public new TAlign Align { get { return base.Align; } set { base.Align = value; } }
        public new TAnchors Anchors { get { return base.Anchors; } set { base.Anchors = value; } }
        /// <summary>
        /// Caption is exposed as a method pair carrying the TCaption attribute, not as a property.
        /// </summary>
        [return: TCaption] public string get_Caption() => base.Caption;
        public void set_Caption([In][TCaption] string Value) { base.Caption = Value; }
        public new TColor Color { get { return base.Color; } set { base.Color = value; } }
        public new TFont Font { get { return base.Font; } set { base.Font = value; } }
        public new bool ParentColor { get { return base.ParentColor; } set { base.ParentColor = value; } }
        public new bool ParentFont { get { return base.ParentFont; } set { base.ParentFont = value; } }
        public new TTabOrder TabOrder { get { return base.TabOrder; } set { base.TabOrder = value; } }
        public new bool Visible { get { return base.Visible; } set { base.Visible = value; } }
    }

    /// <summary>
    /// A push button over the native BUTTON class. A click (BN_CLICKED, reflected as CN_COMMAND)
    /// runs Click; a button with a ModalResult sets its form's ModalResult.
    /// </summary>
    public class TCustomButton : TButtonControl
    {
        internal bool FDefault, FCancel;
        internal TModalResult FModalResult;

        public TCustomButton(Component AOwner) : base(AOwner)
        {
            // Assigns the style set outright, replacing any flags the base constructors set.
            ControlStyle = TControlStyle.csSetCaption | TControlStyle.csDoubleClicks;
            // Default size in pixels: 75 wide and 25 high.
            Width = 75; Height = 25;
            TabStop = true;
        }

        /// <summary>
        /// The setter only stores the value. CreateParams reads it, so a change made after the
        /// window exists shows up only when the window is created again.
        /// </summary>
        protected internal bool Default { get { return FDefault; } set { FDefault = value; } }
        /// <summary>
        /// Stored only; nothing in this class reads it.
        /// </summary>
        protected internal bool Cancel { get { return FCancel; } set { FCancel = value; } }
        protected internal TModalResult ModalResult { get { return FModalResult; } set { FModalResult = value; } }

        protected internal override void CreateParams(ref TCreateParams Params)
        {
            base.CreateParams(ref Params);
            CreateSubClass(ref Params, "BUTTON");
            // Ors in the style bit chosen by FDefault.
            Params.Style |= FDefault ? 1u : 0u; // BS_DEFPUSHBUTTON, else BS_PUSHBUTTON
        }

        protected internal override void Click()
        {
            Elrevia.Vcl.Forms.TCustomForm Form = Elrevia.Vcl.Forms.Unit.GetParentForm(this);
            // A ModalResult of 0 means none, so such a button only runs the inherited Click.
            if (Form != null && FModalResult != 0)
            {
                // The TModalResult value is stored on the form as an int.
                Form.ModalResult = (int)FModalResult;
                // A null message wakes a modal loop that waits for the next message.
                if (Form.HandleAllocated()) Elrevia.Vcl.Windows.Unit.PostMessage(Form.Handle, 0, 0, 0);
            }
            // Runs after the form's ModalResult is set, so click handlers already see it.
            base.Click();
        }

        public virtual void CNCommand(ref Elrevia.Vcl.Messages.TWMCommand Message)
        {
            // Notify code 0 is the click notification; any other code is ignored.
            if (Message.NotifyCode == 0) Click();
        }

        [CLSCompliant(false), ComVisible(false)]
        public class ButtonClassFactory : TButtonControl.te
        {
            public static ButtonClassFactory Instance;
            /// <summary>
            /// The parent link points at TButtonControl's shared factory instance.
            /// </summary>
            public ButtonClassFactory() { FInstanceTypeHandle = typeof(TCustomButton).TypeHandle; FClassParent = TButtonControl.te.bbi; }
            /// <summary>
            /// Creates the single shared factory when the class is first used.
            /// </summary>
            static ButtonClassFactory() { Instance = new ButtonClassFactory(); }
            public override object CreateInstance(Component AOwner) => new TCustomButton(AOwner);
        }
    }

    /// <summary>TCustomButton with its properties published.</summary>
    public class TButton : TCustomButton
    {
        /// <summary>
        /// Only forwards to TCustomButton, which sets size, style and tab stop.
        /// </summary>
        public TButton(Component AOwner) : base(AOwner) { }

        public new TAlign Align { get { return base.Align; } set { base.Align = value; } }
        public new TAnchors Anchors { get { return base.Anchors; } set { base.Anchors = value; } }
        public new bool Cancel { get { return base.Cancel; } set { base.Cancel = value; } }
        [return: TCaption] public string get_Caption() => base.Caption;
        public void set_Caption([In][TCaption] string Value) { base.Caption = Value; }
        /// <summary>
        /// Re-exposes Default; a change reaches the window style only through CreateParams.
        /// </summary>
        public new bool Default { get { return base.Default; } set { base.Default = value; } }
        public new TFont Font { get { return base.Font; } set { base.Font = value; } }
        /// <summary>
        /// Publishes the value that Click hands to the parent form.
        /// </summary>
        public new TModalResult ModalResult { get { return base.ModalResult; } set { base.ModalResult = value; } }
        public new bool ParentFont { get { return base.ParentFont; } set { base.ParentFont = value; } }
        public new TTabOrder TabOrder { get { return base.TabOrder; } set { base.TabOrder = value; } }
        public new bool Visible { get { return base.Visible; } set { base.Visible = value; } }
        public new bool Enabled { get { return base.Enabled; } set { base.Enabled = value; } }
        public new TNotifyEvent get_OnClick() => base.get_OnClick();
        public new void set_OnClick(TNotifyEvent Value) { base.set_OnClick(Value); }
    }
}
