/*
 * Wraps a native "EDIT" window class. Settings are kept in fields while no window handle exists
 * and are pushed to the window once one does. Border style, char case, hide selection and OEM
 * convert are built into the window style in CreateParams, so changing them calls RecreateWnd. Max
 * length, password char and read-only are sent to the window by message when a handle exists.
 * CreateWnd and DestroyWnd carry the modified flag across window recreation, and AdjustHeight and
 * UpdateHeight size the control from font metrics. Text changes reach Change, and through it the
 * OnChange handler, by way of CNCommand or CMTextChanged.
 */
namespace Elrevia.Vcl.StdCtrls {
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl.Classes;
    using Elrevia.Vcl.Controls;
    using Elrevia.Vcl.Messages;

    public class TCustomEdit : TWinControl {
        
        /// <summary>
        /// Kept even when there is no handle. It is applied in CreateWnd, and applied at once by
        /// SetMaxLength when a handle exists.
        /// </summary>
        internal int FMaxLength;
        internal Elrevia.Vcl.Forms.TBorderStyle FBorderStyle;
        internal char FPasswordChar;
        internal bool FReadOnly;
        internal bool FAutoSize;
        internal bool FAutoSelect;
        internal bool FHideSelection;
        internal bool FOEMConvert;
        internal TEditCharCase FCharCase;
        /// <summary>
        /// True only while base.CreateWnd runs, so CNCommand ignores change notifications raised
        /// during creation.
        /// </summary>
        internal bool FCreating;
        /// <summary>
        /// Holds the modified state only while no handle exists. With a handle, the window itself
        /// is the source, read by GetModified and written by SetModified.
        /// </summary>
        internal bool FModified;
        /// <summary>
        /// A single handler slot: adding to OnChange replaces it, and removing clears it only when
        /// the same delegate is given.
        /// </summary>
        internal TNotifyEvent FOnChange;
        
        internal void AdjustHeight() {
            uint DC = Elrevia.Vcl.Windows.Unit.GetDC(0);
            int Height;
            Elrevia.Vcl.Windows.tagTEXTMETRIC SaveMetric;
            Elrevia.Vcl.Windows.Unit.GetTextMetrics(DC, out SaveMetric);
            uint SaveFont = Elrevia.Vcl.Windows.Unit.SelectObject(DC, this.Font.Handle);
            Elrevia.Vcl.Windows.tagTEXTMETRIC I;
            Elrevia.Vcl.Windows.Unit.GetTextMetrics(DC, out I);
            Elrevia.Vcl.Windows.Unit.SelectObject(DC, SaveFont);
            Elrevia.Vcl.Windows.Unit.ReleaseDC(0, DC);
            if (Elrevia.Vcl.Controls.Unit.NewStyleControls) {
                if (this.Ctl3D) {
                    Height = 8;
                } else {
                    Height = 6;
                }
                Height *= Elrevia.Vcl.Windows.Unit.GetSystemMetrics(6);
            } else {
                Height = SaveMetric.tmHeight;
                if (Height > I.tmHeight) {
                    Height = I.tmHeight;
                }
                Height = Height / 4 + (Elrevia.Vcl.Windows.Unit.GetSystemMetrics(6) << 2);
            }
            this.Height = I.tmHeight + Height;
        }
        
        /// <summary>
        /// With no handle, returns the cached FModified. Otherwise any nonzero reply to message 184
        /// counts as modified.
        /// </summary>
        internal bool GetModified() {
            bool Result = this.FModified;
            if (this.HandleAllocated()) {
                Result = Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 184, 0, 0) != 0;
            }
            return Result;
        }
        
        /// <summary>
        /// With no handle the result is false, not a cached value.
        /// </summary>
        internal bool GetCanUndo() {
            bool Result = false;
            if (this.HandleAllocated()) {
                Result = Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 198, 0, 0) != 0;
            }
            return Result;
        }
        
        /// <summary>
        /// UpdateHeight runs before RecreateWnd because the height rule depends on the border
        /// style. That style is also part of the window style built in CreateParams.
        /// </summary>
        internal void SetBorderStyle(Elrevia.Vcl.Forms.TBorderStyle Value) {
            if (this.FBorderStyle != Value) {
                this.FBorderStyle = Value;
                this.UpdateHeight();
                this.RecreateWnd();
            }
        }
        
        /// <summary>
        /// CharCase, HideSelection and OEMConvert have no live message here, so the window is
        /// rebuilt to apply them through CreateParams.
        /// </summary>
        internal void SetCharCase(TEditCharCase Value) {
            if (this.FCharCase != Value) {
                this.FCharCase = Value;
                this.RecreateWnd();
            }
        }
        
        internal void SetHideSelection(bool Value) {
            if (this.FHideSelection != Value) {
                this.FHideSelection = Value;
                this.RecreateWnd();
            }
        }
        
        /// <summary>
        /// With no handle only the field changes, and CreateWnd applies it later through
        /// DoSetMaxLength.
        /// </summary>
        internal void SetMaxLength(int Value) {
            if (this.FMaxLength != Value) {
                this.FMaxLength = Value;
                if (this.HandleAllocated()) {
                    this.DoSetMaxLength(Value);
                }
            }
        }
        
        /// <summary>
        /// Unlike the other setters there is no equality check. With a handle, the value goes only
        /// to the window and FModified is left unchanged.
        /// </summary>
        internal void SetModified(bool Value) {
            if (this.HandleAllocated()) {
                Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 185, (Value) ? 1 : 0, 0);
            } else {
                this.FModified = Value;
            }
        }
        
        internal void SetOEMConvert(bool Value) {
            if (this.FOEMConvert != Value) {
                this.FOEMConvert = Value;
                this.RecreateWnd();
            }
        }
        
        /// <summary>
        /// Stored for CreateParams. With a handle, the character is also sent as message 204, and
        /// the text is set again through SetTextBuf after that.
        /// </summary>
        internal void SetPasswordChar(char Value) {
            if (this.FPasswordChar != Value) {
                this.FPasswordChar = Value;
                if (this.HandleAllocated()) {
                    Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 204, this.FPasswordChar, 0);
                    this.SetTextBuf(this.Text);
                }
            }
        }
        
        /// <summary>
        /// Stored for CreateParams, and also sent as message 207 with 1 or 0 when a handle exists.
        /// </summary>
        internal void SetReadOnly(bool Value) {
            if (this.FReadOnly != Value) {
                this.FReadOnly = Value;
                if (this.HandleAllocated()) {
                    Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 207, (Value) ? 1 : 0, 0);
                }
            }
        }
        
        /// <summary>
        /// csFixedHeight follows auto-size. It is set and the height recomputed only when FAutoSize
        /// is on and the border is bsSingle. In every other case the flag is removed and the height
        /// is left as it is.
        /// </summary>
        internal void UpdateHeight() {
            if (this.FAutoSize && (this.BorderStyle == Elrevia.Vcl.Forms.TBorderStyle.bsSingle)) {
                this.ControlStyle |= TControlStyle.csFixedHeight;
                this.AdjustHeight();
            } else {
                this.ControlStyle = this.ControlStyle & ~TControlStyle.csFixedHeight;
            }
        }
        
        /// <summary>
        /// DefaultHandler applies the font first, with the TWMSetFont boxed into an object for that
        /// call and cast back afterwards. Message 211 with 3 is then sent only under
        /// NewStyleControls and when bit 4 of the style long at index -16 is clear, the same test
        /// CMEnter and CMTextChanged make.
        /// </summary>
        public virtual void WMSetFont(ref TWMSetFont Message) {
            object Msg = Message;
            this.DefaultHandler(ref Msg);
            Message = Msg as TWMSetFont;
            if (Elrevia.Vcl.Controls.Unit.NewStyleControls && ((Elrevia.Vcl.Windows.Unit.GetWindowLong(this.Handle, -16) & 4) == 0)) {
                Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 211, 3, 0);
            }
        }
        
        public virtual void CMCtl3DChanged(ref TMessage Message) {
            // Ctl3D changes the created style only under NewStyleControls with a bsSingle border
            // (see CreateParams), so only then is the height updated and the window rebuilt.
            if (Elrevia.Vcl.Controls.Unit.NewStyleControls && (this.FBorderStyle == Elrevia.Vcl.Forms.TBorderStyle.bsSingle)) {
                this.UpdateHeight();
                this.RecreateWnd();
            }
            base.CMCtl3DChanged(ref Message);
        }
        
        public virtual void CMEnter(ref TWMNoParams Message) {
            // Select-all on entry is skipped when AutoSelect is off, when csLButtonDown is set in
            // ControlState, or when style bit 4 is set.
            if (this.FAutoSelect && ((this.ControlState & TControlState.csLButtonDown) == 0) 
                        && ((Elrevia.Vcl.Windows.Unit.GetWindowLong(this.Handle, -16) & 4) == 0)) {
                this.SelectAll();
            }
            base.CMEnter(ref Message);
        }
        
        public virtual void CMFontChanged(ref TMessage Message) {
            // The base handler runs first so the new font is in place before AdjustHeight measures
            // it.
            base.CMFontChanged(ref Message);
            if ((this.ControlStyle & TControlStyle.csFixedHeight) != 0) {
                // The height is recomputed for fixed-height controls unless the component is both
                // designing and loading.
                if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) 
                            || ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)) {
                    this.AdjustHeight();
                }
            }
        }
        
        public virtual void CNCommand(ref TWMCommand Message) {
            // Notification code 768 triggers Change except while FCreating is set. Other codes are
            // ignored.
            if ((Message.NotifyCode == 768) && !this.FCreating) {
                this.Change();
            }
        }
        
        public virtual void CMTextChanged(ref TMessage Message) {
            base.CMTextChanged(ref Message);
            // Change is called here only when there is no handle or style bit 4 is set. In the
            // remaining case this method leaves Change to CNCommand.
            if (!this.HandleAllocated() || ((Elrevia.Vcl.Windows.Unit.GetWindowLong(this.Handle, -16) & 4) != 0)) {
                this.Change();
            }
        }
        
        public virtual void WMContextMenu(ref TWMContextMenu Message) {
            // Focus moves to the edit before the base context-menu handling runs.
            this.SetFocus();
            base.WMContextMenu(ref Message);
        }
        
        public TCustomEdit(Component AOwner) : 
                base(AOwner) {
            // Both branches include csFixedHeight, and only the older style adds csFramed. Fields
            // below are set directly, not through setters, so construction triggers no RecreateWnd
            // or window message. AdjustHeight then replaces the default height of 25 with a value
            // from the current font.
            if (Elrevia.Vcl.Controls.Unit.NewStyleControls) {
                ControlStyle = ((TControlStyle.csClickEvents | TControlStyle.csSetCaption) 
                            | TControlStyle.csDoubleClicks) 
                            | TControlStyle.csFixedHeight;
            } else {
                ControlStyle = (((TControlStyle.csClickEvents | TControlStyle.csFramed) 
                            | TControlStyle.csSetCaption) 
                            | TControlStyle.csDoubleClicks) 
                            | TControlStyle.csFixedHeight;
            }
            this.Width = 121;
            this.Height = 25;
            this.TabStop = true;
            this.ParentColor = false;
            this.FBorderStyle = Elrevia.Vcl.Forms.TBorderStyle.bsSingle;
            this.FAutoSize = true;
            this.FAutoSelect = true;
            this.FHideSelection = true;
            this.AdjustHeight();
        }
        
        public virtual void Clear() {
            // Uses Handle directly and, unlike the setters, does not test HandleAllocated first.
            Elrevia.Vcl.Windows.Unit.SetWindowText(this.Handle, "");
        }
        
        public void ClearSelection() {
            Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 771, 0, 0);
        }
        
        public void CopyToClipboard() {
            Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 769, 0, 0);
        }
        
        public void CutToClipboard() {
            Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 768, 0, 0);
        }
        
        public override void DefaultHandler(ref object Message) {
            TMessage LMessage = Elrevia.Vcl.Messages.Unit.UnwrapMessage(Message);
            // For message 7 on platform value 1, the FocusedWnd of a TWMSetFocus built from the
            // unwrapped message is zeroed when IsWindow returns 0. Every message then goes to the
            // base handler.
            if ((LMessage.Msg == 7) && (Elrevia.Vcl.SysUtils.Unit.Win32Platform == 1)) {
                TWMSetFocus SetFocus = new TWMSetFocus(LMessage);
                if (Elrevia.Vcl.Windows.Unit.IsWindow(SetFocus.FocusedWnd) == 0) {
                    SetFocus.FocusedWnd = 0;
                }
            }
            base.DefaultHandler(ref Message);
        }
        
        public void PasteFromClipboard() {
            Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 770, 0, 0);
        }
        
        public void Undo() {
            Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 772, 0, 0);
        }
        
        public void ClearUndo() {
            Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 205, 0, 0);
        }
        
        public void SelectAll() {
            // Sends the same message as SetSelStart, with 0 and -1 as its two positions.
            Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 177, 0, -1);
        }
        
        public void SetSelText([In] String Value) {
            // A null Value is sent as the empty string, so SendTextMessage never receives null
            // from here.
            if (Value != null) {
                Elrevia.Vcl.Messages.Unit.SendTextMessage(this.Handle, 194, 0, ((String)(Value)));
            } else {
                Elrevia.Vcl.Messages.Unit.SendTextMessage(this.Handle, 194, 0, "");
            }
        }
        
        [Browsable(false)]
        public bool CanUndo {
            get {
                return GetCanUndo();
            }
        }
        
        /// <summary>
        /// Both directions go through GetModified and SetModified, so the window answers whenever a
        /// handle exists.
        /// </summary>
        [Browsable(false)]
        public bool Modified {
            get {
                return GetModified();
            }
            set {
                SetModified(value);
            }
        }
        
        [Browsable(false)]
        public int SelLength {
            get {
                return GetSelLength();
            }
            set {
                SetSelLength(value);
            }
        }
        
        [Browsable(false)]
        public int SelStart {
            get {
                return GetSelStart();
            }
            set {
                SetSelStart(value);
            }
        }
        
        [Browsable(false)]
        public String SelText {
            get {
                return GetSelText();
            }
            set {
                SetSelText(value);
            }
        }
        
        [Browsable(false)]
        public String Text {
            [return: TCaption()]
            get {
                return base.Text;
            }
            set {
                base.Text = value;
            }
        }
        
        [DefaultValue((short)(-1)), Browsable(true)]
        public bool TabStop {
            get {
                return base.TabStop;
            }
            set {
                base.TabStop = value;
            }
        }
        
        /// <summary>
        /// Only stores the flag, which CMEnter reads on the next entry.
        /// </summary>
        protected internal bool AutoSelect {
            get {
                return this.FAutoSelect;
            }
            set {
                this.FAutoSelect = value;
            }
        }
        
        /// <summary>
        /// Setting goes through the overridden SetAutoSize, which re-runs UpdateHeight.
        /// </summary>
        protected internal bool AutoSize {
            get {
                return this.FAutoSize;
            }
            set {
                this.SetAutoSize(value);
            }
        }
        
        protected internal Elrevia.Vcl.Forms.TBorderStyle BorderStyle {
            get {
                return this.FBorderStyle;
            }
            set {
                this.SetBorderStyle(value);
            }
        }
        
        protected internal TEditCharCase CharCase {
            get {
                return this.FCharCase;
            }
            set {
                this.SetCharCase(value);
            }
        }
        
        protected internal bool HideSelection {
            get {
                return this.FHideSelection;
            }
            set {
                this.SetHideSelection(value);
            }
        }
        
        protected internal int MaxLength {
            get {
                return this.FMaxLength;
            }
            set {
                this.SetMaxLength(value);
            }
        }
        
        protected internal bool OEMConvert {
            get {
                return this.FOEMConvert;
            }
            set {
                this.SetOEMConvert(value);
            }
        }
        
        protected internal char PasswordChar {
            get {
                return this.FPasswordChar;
            }
            set {
                this.SetPasswordChar(value);
            }
        }
        
        protected internal bool ParentColor {
            get {
                return base.ParentColor;
            }
            set {
                base.ParentColor = value;
            }
        }
        
        protected internal bool ReadOnly {
            get {
                return this.FReadOnly;
            }
            set {
                this.SetReadOnly(value);
            }
        }
        
        /// <summary>
        /// Each selection getter makes its own SendGetSel call, so reading SelStart and then
        /// SelLength queries the window twice.
        /// </summary>
        protected internal virtual int GetSelLength() {
            int SelStart = 0;
            int SelEnd = 0;
            this.SendGetSel(ref SelStart, ref SelEnd);
            return SelEnd - SelStart;
        }
        
        protected internal virtual int GetSelStart() {
            int SelStart = 0;
            int SelEnd = 0;
            this.SendGetSel(ref SelStart, ref SelEnd);
            return SelStart;
        }
        
        protected internal virtual String GetSelText() {
            int SelStart = 0;
            int SelEnd = 0;
            this.SendGetSel(ref SelStart, ref SelEnd);
            // Shifts to the 1-based start that bha takes: SelStart 2 and SelEnd 5 read bha(Text,
            // 3, 3).
            return Elrevia.Delphi.System.Unit.bha(this.Text, SelStart + 1, SelEnd - SelStart);
        }
        
        /// <summary>
        /// Keeps the current start and moves only the end: start 4 and Value 3 send the range 4 to
        /// 7. Message 183 is sent after the range is set.
        /// </summary>
        protected internal virtual void SetSelLength(int Value) {
            int SelStart = 0;
            int SelEnd = 0;
            this.SendGetSel(ref SelStart, ref SelEnd);
            SelEnd = SelStart + Value;
            Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 177, SelStart, SelEnd);
            Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 183, 0, 0);
        }
        
        protected internal virtual void SetSelStart(int Value) {
            // Passes Value as both ends, so the range sent has zero length.
            Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 177, Value, Value);
        }
        
        /// <summary>
        /// These accessors are synchronized on the instance, as are the event's add and remove.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal TNotifyEvent get_OnChange() {
            return this.FOnChange;
        }
        
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected internal void set_OnChange(TNotifyEvent Value) {
            this.FOnChange = Value;
        }
        
        /// <summary>
        /// Add does not combine delegates, so a second handler replaces the first. Remove clears
        /// the slot only when it holds exactly the given delegate.
        /// </summary>
        [Browsable(false)]
        protected internal event TNotifyEvent OnChange {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                this.set_OnChange(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                if (this.get_OnChange() == value) {
                    this.set_OnChange(null);
                }
            }
        }
        
        /// <summary>
        /// Both positions come from one message. The end is read back from the 4-byte unmanaged
        /// buffer, which finally frees even if SendMessage throws.
        /// </summary>
        protected internal void SendGetSel(ref int SelStart, ref int SelEnd) {
            AnsiString Buffer;
            IntPtr SelStartPtr = Marshal.AllocHGlobal(4);
            try {
                IntPtr SelEndPtr = Marshal.AllocHGlobal(4);
                try {
                    // WParam is an int on its way through the window procedure, so only LParam carries a pointer; the start comes back in the low word.
                    SelStart = Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 176, IntPtr.Zero, SelEndPtr) & 0xFFFF;
                    SelEnd = Marshal.ReadInt32(SelEndPtr);
                } finally {
                    Marshal.FreeHGlobal(SelEndPtr);
                }
            } finally {
                Marshal.FreeHGlobal(SelStartPtr);
            }
            // Under a FarEast locale with a one-byte system character size, the positions are
            // recounted. bgz takes the first SelStart units of bhh's result, bhi turns them back,
            // and that string's length becomes SelStart. SelEnd is recounted the same way, and a
            // null result counts as 0.
            if (Elrevia.Vcl.SysUtils.Unit.SysLocale.FarEast && (Marshal.SystemDefaultCharSize == 1)) {
                Buffer.Data = Elrevia.Delphi.System.Unit.bhh(this.Text);
                String StartPart = Elrevia.Delphi.System.Unit.bhi(Elrevia.Delphi.System.Unit.bgz(Buffer.Data, 1, SelStart));
                SelStart = (StartPart != null) ? StartPart.Length : 0;
                String EndPart = Elrevia.Delphi.System.Unit.bhi(Elrevia.Delphi.System.Unit.bgz(Buffer.Data, 1, SelEnd));
                SelEnd = (EndPart != null) ? EndPart.Length : 0;
            }
        }
        
        protected internal virtual void Change() {
            // Changed runs before the handler. The handler is read through the synchronized getter
            // both for the test and for the call.
            this.Changed();
            if (this.get_OnChange() != null) {
                this.get_OnChange()(this);
            }
        }
        
        protected internal override void CreateParams(ref TCreateParams Params) {
            base.CreateParams(ref Params);
            this.CreateSubClass(ref Params, "EDIT");
            // Each flag is looked up in a Unit table indexed by the field's value, so every one of
            // these settings shapes the window only at creation.
            Params.Style = Params.Style | ((uint)192) | Unit.BorderStyles[(uint)this.FBorderStyle] 
                | Unit.Passwords[(this.FPasswordChar != 0) ? 1 : 0] | Unit.ReadOnlys[(this.FReadOnly) ? 1 : 0] 
                | Unit.EditCharCases[(uint)this.FCharCase] | Unit.HideSelections[(this.FHideSelection) ? 1 : 0] 
                | Unit.OEMConverts[(this.FOEMConvert) ? 1 : 0];
            // Only under NewStyleControls, Ctl3D and bsSingle: bit 8388608 is removed from Style
            // and 512 is added to ExStyle.
            if (Elrevia.Vcl.Controls.Unit.NewStyleControls && this.Ctl3D && (this.FBorderStyle == Elrevia.Vcl.Forms.TBorderStyle.bsSingle)) {
                Params.Style = Params.Style & ~((uint)8388608);
                Params.ExStyle = Params.ExStyle | ((uint)512);
            }
        }
        
        protected internal override void CreateWindowHandle([In] TCreateParams Params) {
            // Under FarEast on a platform other than 2, a style with bit 2048 is created from a
            // copy without that bit. If a handle results, message 207 is then sent with 1, the
            // same message SetReadOnly sends for true.
            if (Elrevia.Vcl.SysUtils.Unit.SysLocale.FarEast && (Elrevia.Vcl.SysUtils.Unit.Win32Platform != 2) 
                        && ((Params.Style & ((uint)2048)) != 0)) {
                TCreateParams PM = Params;
                PM.Style = PM.Style & ~((uint)2048);
                base.CreateWindowHandle(PM);
                if (this.WindowHandle != 0) {
                    Elrevia.Vcl.Windows.Unit.SendMessage(this.WindowHandle, 207, 1, 0);
                }
            } else {
                base.CreateWindowHandle(Params);
            }
        }
        
        protected internal override void CreateWnd() {
            // FCreating is reset in finally, so a failed creation does not leave CNCommand muted.
            this.FCreating = true;
            try {
                base.CreateWnd();
            } finally {
                this.FCreating = false;
            }
            // Once the handle exists, the cached max length, modified flag and any nonzero
            // password char are pushed to the window, and the height is refreshed.
            this.DoSetMaxLength(this.FMaxLength);
            // Assigning through the property reaches SetModified, which now sends the value to the
            // window because a handle is allocated.
            this.Modified = this.FModified;
            if (this.FPasswordChar != 0) {
                Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 204, this.FPasswordChar, 0);
            }
            this.UpdateHeight();
        }
        
        protected internal override void DestroyWnd() {
            // Copies the window's modified state into FModified before the handle goes, so
            // CreateWnd can restore it when the window is recreated.
            this.FModified = this.Modified;
            base.DestroyWnd();
        }
        
        /// <summary>
        /// Virtual hook, called by SetMaxLength and CreateWnd only while a handle exists.
        /// </summary>
        protected internal virtual void DoSetMaxLength(int Value) {
            Elrevia.Vcl.Windows.Unit.SendMessage(this.Handle, 197, Value, 0);
        }
        
        protected internal override void SetAutoSize(bool Value) {
            // An unchanged value does nothing. Otherwise UpdateHeight sets or clears csFixedHeight
            // and may resize the control.
            if (this.FAutoSize != Value) {
                this.FAutoSize = Value;
                this.UpdateHeight();
            }
        }
        #region Nested Types
        [CLSCompliant(false), ComVisible(false)]
        public class TCustomEditFactory : Elrevia.Vcl.Controls.TWinControl.jw
        {
            
            public static TCustomEdit.TCustomEditFactory Instance;
            
            public TCustomEditFactory() {
                // Records TCustomEdit's type handle and sets TWinControl.jw.asg as the class
                // parent. Only the owner-taking constructor is exposed.
                this.FInstanceTypeHandle = typeof(TCustomEdit).TypeHandle;
                this.FClassParent = Elrevia.Vcl.Controls.TWinControl.jw.asg;
            }
            
            public override object CreateInstance(Component AOwner) {
                return new TCustomEdit(AOwner);
            }
            static TCustomEditFactory()
            {
                // Instance is created once, on first use of the factory type, and TCustomEdit's
                // class constructor is forced to run.
                TCustomEdit.TCustomEditFactory.Instance = new TCustomEdit.TCustomEditFactory();
                RuntimeHelpers.RunClassConstructor(typeof(TCustomEdit).TypeHandle);
            }
        }
        #endregion
    }
}
