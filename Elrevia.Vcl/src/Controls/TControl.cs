/*
 * Implements the base control: a component with bounds, text, colour, font, visibility and mouse
 * handling, whose messages all pass through the delegate in FWindowProc. Perform packs a message
 * and calls that delegate, which starts as WndProc; WndProc boxes it for Dispatch, which routes it
 * to a handler method by message number, and DefaultHandler answers the text messages. Property
 * setters store the field and then Perform a CM_* notification, so the matching CM* handler can
 * invalidate or pass the change on. The parent link goes through the parent's RemoveControl and
 * InsertControl, and ParentChanged copies colour, font, hint and bidi mode down while the matching
 * Parent* flags are set.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Menus;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Types;
using WinApi = Elrevia.Vcl.Windows.Unit;

namespace Elrevia.Vcl.Controls
{
    /// <summary>
    /// The base of all controls: bounds and alignment, caption, colour and font (with the Parent*
    /// flags that take them from the parent), visibility, the mouse and click events, and message
    /// handling: Perform sends a message straight to WindowProc, WndProc dispatches it by number to
    /// the handler named after its constant, and DefaultHandler gets what no handler takes.
    /// </summary>
    public partial class TControl : Component, IDisposable, IComponentService, IControl
    {
        /// <summary>
        /// The window control that contains this one. SetParent does not assign it directly; it
        /// calls the parent's RemoveControl and InsertControl. Painting, alignment, coordinate and
        /// Showing code all read it.
        /// </summary>
        internal TWinControl FParent;
        /// <summary>
        /// Bounds in the parent's client coordinates. In this class only SetBounds writes them
        /// after construction; Left, Top, Width, Height, BoundsRect and SetClientSize all go
        /// through it.
        /// </summary>
        internal int FLeft, FTop, FWidth, FHeight;
        internal TAlign FAlign;
        /// <summary>
        /// Default anchors are left and top. The Align setter replaces this value from
        /// Unit.AnchorAlign, and stored_Anchors streams it only when it differs from this default.
        /// </summary>
        internal TAnchors FAnchors = TAnchors.akLeft | TAnchors.akTop;
        internal TSizeConstraints FConstraints;
        /// <summary>
        /// Starts empty, and every setter shown turns null into "", so GetTextLen and
        /// WM_GETTEXTLENGTH can use Length without a null check.
        /// </summary>
        internal string FText = "";
        internal TColor FColor = TColor.clWindow;
        /// <summary>
        /// The Parent* flags start true, so a new control takes its parent's colour, font, hint and
        /// bidi mode in ParentChanged. Setting Color, ShowHint or BiDiMode, or any font change that
        /// reaches FontChanged, clears the matching flag.
        /// </summary>
        internal bool FParentColor = true, FParentFont = true, FParentShowHint = true, FParentBiDiMode = true;
        internal TFont FFont;
        internal bool FVisible = true, FEnabled = true, FShowHint, FAutoSize, FIsControl;
        internal TCursor FCursor;
        internal string FHint = "";
        internal TPopupMenu FPopupMenu;
        internal TBiDiMode FBiDiMode;
        /// <summary>
        /// Default style bits are tested by the mouse handlers: csCaptureMouse makes a left press
        /// take the capture, and csClickEvents makes it set csClicked so the release can fire
        /// Click.
        /// </summary>
        internal TControlStyle FControlStyle = TControlStyle.csCaptureMouse | TControlStyle.csClickEvents | TControlStyle.csSetCaption | TControlStyle.csDoubleClicks;
        internal TControlState FControlState;
        internal TCursor FDragCursor = (TCursor)(-12);
        internal TDragKind FDragKind;
        internal TDragMode FDragMode;
        /// <summary>
        /// The delegate Perform calls for every message. It starts as WndProc, can be replaced
        /// through WindowProc, and IControl.RestoreWndProc sets it back to WndProc.
        /// </summary>
        internal TWndMethod FWindowProc;
        internal TNotifyEvent FOnClick, FOnDblClick, FOnResize;
        internal TMouseEvent FOnMouseDown, FOnMouseUp;
        internal TMouseMoveEvent FOnMouseMove;
        internal TContextPopupEvent FOnContextPopup;
        internal TDragDropEvent FOnDragDrop;
        internal TDragOverEvent FOnDragOver;
        internal TEndDragEvent FOnEndDock, FOnEndDrag;
        internal TStartDockEvent FOnStartDock;
        internal TStartDragEvent FOnStartDrag;
        internal TCanResizeEvent FOnCanResize;
        internal TConstrainedResizeEvent FOnConstrainedResize;
        protected internal bool Disposed_;

        static TControl()
        {
            // Runs the Controls unit's class constructor first, so the unit-level members this
            // class reads, such as CaptureControl and AnchorAlign, are set up before any control
            // exists.
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TControl(Component AOwner)
        {
            // Registers the control with its owner before any other field is set.
            TComponentHelper.Create(this, AOwner);
            // Must be set before the first Perform: Perform calls FWindowProc with no null check,
            // so a control without it would throw on its first message.
            FWindowProc = WndProc;
            FWidth = 0; FHeight = 0;
            FConstraints = new TSizeConstraints(this);
            FFont = new TFont();
            // Hooks font changes to FontChanged, so any later change to the font clears ParentFont
            // and sends CM_FONTCHANGED. ParentChanged unhooks this while it copies the parent's
            // font.
            FFont.OnChange = FontChanged;
        }

        /// <summary>Frees the control: it leaves its parent first, then the component part runs.</summary>
        public new virtual void Dispose()
        {
            // Marks the component as destroying unless that is already under way, so the steps
            // below and the base part see csDestroying.
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) == 0) TComponentHelper.Destroying(this);
            // Releases the mouse capture if this control holds it, so the unit does not keep a
            // reference to a freed control.
            if (Unit.CaptureControl == this) Unit.SetCaptureControl(null);
            // Leaves the parent before the component part runs, so the parent's control list no
            // longer holds this control.
            if (FParent != null) FParent.RemoveControl(this);
            base.Dispose();
        }

        public void Free() { TObjectHelper.Free(this); }

        //-- message handling ------------------------------------------------------------------

        [Browsable(false)]
        public TWndMethod WindowProc { get { return FWindowProc; } set { FWindowProc = value; } }

        /// <summary>
        /// Widens an int LParam to IntPtr and goes through the same path as the IntPtr overload.
        /// </summary>
        public int Perform(uint Msg, int WParam, int LParam) => Perform(Msg, WParam, (IntPtr)LParam);

        /// <summary>
        /// Sends synchronously: the message is built, run through FWindowProc (WndProc unless
        /// replaced), and whatever Result a handler stored is returned.
        /// </summary>
        public int Perform(uint Msg, int WParam, IntPtr LParam)
        {
            TMessage Message = new TMessage(Msg, WParam, LParam);
            FWindowProc(ref Message);
            return Message.Result;
        }

        /// <summary>A message whose LParam points to the text (zero-terminated, in the system's characters).</summary>
        public int Perform(uint Msg, int WParam, string LParam)
        {
            // Copies the text into unmanaged memory for the call only; null is sent as "". The
            // finally frees it, so a handler must copy the text during the call, as the WM_SETTEXT
            // branch of DefaultHandler does with PtrToStringAuto.
            IntPtr P = Marshal.StringToHGlobalAuto(LParam ?? "");
            try { return Perform(Msg, WParam, P); }
            finally { Marshal.FreeHGlobal(P); }
        }

        /// <summary>
        /// Routes a boxed message to the handler method for its number through
        /// TObjectHelper.Dispatch.
        /// </summary>
        public virtual void Dispatch(ref object Message) { TObjectHelper.Dispatch(this, ref Message); }

        public virtual void DefaultHandler(ref object Message)
        {
            // Takes the TMessage out of the boxed object; when the object is not a message,
            // nothing is done.
            TMessage M = Messages.Unit.UnwrapMessage(Message);
            if (M == null) return;
            switch ((int)M.Msg)
            {
                case Messages.Unit.WM_GETTEXT:
                    // Writes FText into the caller's buffer at LParam, with WParam as its size,
                    // and returns what PutText reports.
                    M.Result = WinApi.PutText(M.LParam, M.WParam, FText, true);
                    break;
                // Counts FText directly, not GetText.
                case Messages.Unit.WM_GETTEXTLENGTH: M.Result = FText.Length; break;
                case Messages.Unit.WM_SETTEXT:
                    // Reads the zero-terminated text at LParam and announces it with
                    // CM_TEXTCHANGED, which CMTextChanged turns into a repaint. Unlike SetText, it
                    // does not compare with the old text, so every WM_SETTEXT notifies.
                    FText = Marshal.PtrToStringAuto(M.LParam) ?? "";
                    Perform((uint)Unit.CM_TEXTCHANGED, 0, 0);
                    break;
            }
        }

        /// <summary>Mouse messages of a control under capture go on to the capture control; then dispatch.</summary>
        protected internal virtual void WndProc(ref TMessage Message)
        {
            uint Msg = Message.Msg;
            // With csNoStdEvents, every message from WM_MOUSEMOVE to TWinControl.WM_MOUSELAST is
            // dropped here: no handler and no DefaultHandler sees it. All other messages go on to
            // Dispatch.
            if (Msg >= Messages.Unit.WM_MOUSEMOVE && Msg <= TWinControl.WM_MOUSELAST && (FControlStyle & TControlStyle.csNoStdEvents) != 0) return;
            // Boxed because Dispatch and the handlers it finds take the message as a ref object.
            object O = Message;
            Dispatch(ref O);
        }

        /// <summary>
        /// Explicit IControl members: WndProc and GetFont forward, the delegate hooks do nothing,
        /// and RestoreWndProc puts WndProc back as the message delegate.
        /// </summary>
        void IControl.WndProc(ref TMessage Msg) => WndProc(ref Msg);
        void IControl.HookDelegate(string EventName, MulticastDelegate Handler) { }
        void IControl.UnhookDelegate(string EventName, MulticastDelegate Handler) { }
        void IControl.RestoreWndProc() { FWindowProc = WndProc; }
        TFont IControl.GetFont() => FFont;

        //-- component part ----------------------------------------------------------------------

        [Browsable(false)]
        public TComponentState ComponentState => TComponentHelper.get_ComponentState(this);

        /// <summary>
        /// Name access goes through TComponentHelper, which keeps the component's name.
        /// </summary>
        public string get_Name() => TComponentHelper.get_Name(this);
        public void set_Name([TComponentName] string Value) => TComponentHelper.SetName(this, Value);
        [Browsable(false)]
        public Component Owner => TComponentHelper.get_Owner(this);

        /// <summary>The parent of a control read from a stream is the component that reads it as a child.</summary>
        protected internal virtual void ReadState(TReader Reader)
        {
            // Saves the whole control state and sets csReadingState for the read. The finally
            // restores the saved value even if reading throws, so any state bit changed during the
            // read is undone as well.
            TControlState Old = FControlState;
            FControlState |= TControlState.csReadingState;
            try
            {
                // Takes the reader's parent only when the control has none yet, so a parent set
                // before streaming is kept.
                if (Reader.Parent is TWinControl P && FParent == null) Parent = P;
                TComponentHelper.ReadState(this, Reader);
            }
            finally { FControlState = Old; }
        }

        protected internal virtual void Loaded()
        {
            TComponentHelper.Loaded(this);
            // After loading, an aligned control asks its parent to realign. The Align setter skips
            // RequestAlign while loading without a parent, and this catches up once loading is
            // done.
            if (FParent != null && FAlign != TAlign.alNone) FParent.Realign();
        }

        protected internal virtual void Notification(Component AComponent, TOperation Operation)
        {
            TComponentHelper.Notification(this, AComponent, Operation);
            // Drops references to a popup menu or action being removed. This pairs with the
            // FreeNotification calls in the PopupMenu and Action setters, which register the
            // control for these opRemove calls.
            if (Operation == TOperation.opRemove && AComponent == FPopupMenu) FPopupMenu = null;
            if (Operation == TOperation.opRemove && AComponent == FAction) FAction = null;
        }

        protected internal virtual void DefineProperties(TFiler Filer) { TComponentHelper.DefineProperties(this, Filer); }

        /// <summary>
        /// A plain control streams no children.
        /// </summary>
        protected internal virtual void GetChildren(TGetChildProc Proc, Component Root) { }

        protected internal virtual void SetParentComponent(Component Value)
        {
            // Only a TWinControl can become the parent; any other component passed in is ignored.
            if (Value is TWinControl P) Parent = P;
        }

        /// <summary>
        /// Always true, so streaming treats every control as a child of its parent component.
        /// </summary>
        public virtual bool HasParent() => true;

        public virtual Component GetParentComponent() => FParent;

        /// <summary>
        /// The explicit IComponentService members forward to this class's virtual members where
        /// there is one, so overrides in descendants apply; the rest go to TComponentHelper.
        /// </summary>
        void IComponentService.set_Name(string NewName) => TComponentHelper.SetName(this, NewName);
        bool IComponentService.UpdateAction(TBasicAction Action) => UpdateAction(Action);
        void IComponentService.SetParentComponent(Component Value) => SetParentComponent(Value);
        bool IComponentService.HasParent() => HasParent();
        Component IComponentService.GetParentComponent() => GetParentComponent();
        bool IComponentService.ExecuteAction(TBasicAction Action) => ExecuteAction(Action);
        void IComponentService.WriteState(TWriter Writer) => TComponentHelper.WriteState(this, Writer);
        void IComponentService.ValidateInsert(Component AComponent) => TComponentHelper.ValidateInsert(this, AComponent);
        void IComponentService.ValidateContainer(Component AComponent) => TComponentHelper.ValidateContainer(this, AComponent);
        void IComponentService.ValidateRename(Component AComponent, string CurName, string NewName) => TComponentHelper.ValidateRename(this, AComponent, CurName, NewName);
        void IComponentService.Updated() => TComponentHelper.Updated(this);
        void IComponentService.Updating() => TComponentHelper.Updating(this);
        void IComponentService.SetChildOrder(Component Child, int Order) => SetChildOrder(Child, Order);
        void IComponentService.SetName(string NewName) => TComponentHelper.SetName(this, NewName);
        void IComponentService.ReadState(TReader Reader) => ReadState(Reader);
        void IComponentService.PaletteCreated() => TComponentHelper.PaletteCreated(this);
        void IComponentService.Notification(Component AComponent, TOperation Operation) => Notification(AComponent, Operation);
        void IComponentService.Loaded() => Loaded();
        Component IComponentService.GetChildParent() => GetChildParent();
        Component IComponentService.GetChildOwner() => GetChildOwner();
        void IComponentService.GetChildren(TGetChildProc Proc, Component Root) => GetChildren(Proc, Root);

        /// <summary>
        /// Children read from a stream are parented to this control, and GetChildOwner returns
        /// null.
        /// </summary>
        protected internal virtual Component GetChildParent() => this;
        protected internal virtual Component GetChildOwner() => null;
        protected internal virtual void SetChildOrder(Component Child, int Order) { }

        //-- parent ------------------------------------------------------------------------------

        [Browsable(false)]
        public TWinControl Parent { get { return FParent; } set { SetParent(value); } }

        protected internal virtual void SetParent(TWinControl AParent)
        {
            // Setting the same parent again does nothing. Making a control its own parent throws
            // EInvalidOperation before any change is made.
            if (FParent == AParent) return;
            if (AParent == this) throw new EInvalidOperation(Elrevia.Delphi.System.Unit.bft(typeof(Consts.Unit), "Elrevia.Vcl.Consts:SControlParentSetToSelf"));
            // Leaves the old parent before joining the new one; a null AParent just detaches the
            // control.
            if (FParent != null) FParent.RemoveControl(this);
            if (AParent != null) AParent.InsertControl(this);
        }

        /// <summary>The colour and font come from the parent while the Parent* flags are set.</summary>
        internal void ParentChanged()
        {
            // Without a parent there is nothing to copy. Each property is copied only while its
            // own Parent* flag is set.
            if (FParent == null) return;
            if (FParentColor) FColor = FParent.FColor;
            // OnChange is unhooked during the copy because FontChanged would clear FParentFont and
            // send CM_FONTCHANGED; the hook is put back afterwards.
            if (FParentFont) { FFont.OnChange = null; FFont.Assign(FParent.FFont); FFont.OnChange = FontChanged; }
            if (FParentShowHint) FShowHint = FParent.FShowHint;
            if (FParentBiDiMode) FBiDiMode = FParent.FBiDiMode;
        }

        //-- bounds ------------------------------------------------------------------------------

        public int Left { get { return FLeft; } set { SetBounds(value, FTop, FWidth, FHeight); } }
        /// <summary>
        /// Each bounds setter passes the other three values unchanged into SetBounds, so one path
        /// handles moving, sizing, alignment and OnResize.
        /// </summary>
        public int Top { get { return FTop; } set { SetBounds(FLeft, value, FWidth, FHeight); } }
        public int Width { get { return FWidth; } set { SetBounds(FLeft, FTop, value, FHeight); } }
        public int Height { get { return FHeight; } set { SetBounds(FLeft, FTop, FWidth, value); } }

        [Browsable(false)]
        public TRect BoundsRect
        {
            // Right and Bottom are exclusive edges: Left 10 with Width 50 gives Right 60, and the
            // setter turns Right minus Left back into the width.
            get { return TRect.Create(FLeft, FTop, FLeft + FWidth, FTop + FHeight); }
            set { SetBounds(value.Left, value.Top, value.Right - value.Left, value.Bottom - value.Top); }
        }

        public virtual void SetBounds(int ALeft, int ATop, int AWidth, int AHeight)
        {
            // No change means no repaint, no alignment request and no OnResize.
            if (FLeft == ALeft && FTop == ATop && FWidth == AWidth && FHeight == AHeight) return;
            // Invalidates the old area before the fields change and the new area after, so both
            // the place the control leaves and the place it moves to are repainted, e.g. moving
            // from (0,0,50,20) to (30,0,80,20).
            InvalidateControl(FVisible);
            FLeft = ALeft; FTop = ATop; FWidth = AWidth; FHeight = AHeight;
            UpdateAnchorRules();
            InvalidateControl(FVisible);
            // Lets the parent reposition aligned siblings; OnResize is skipped while the component
            // is loading. Constraints and CanResize are not consulted on this path.
            RequestAlign();
            if ((ComponentState & TComponentState.csLoading) == 0) Resize();
        }

        internal virtual void InvalidateControl(bool IsVisible)
        {
            // Invalidates only a visible control whose parent already has a window handle; the
            // rectangle is the control's bounds in the parent's client area, with background
            // erase.
            if (IsVisible && FParent != null && FParent.HandleAllocated())
            {
                TRect R = BoundsRect;
                WinApi.InvalidateRect(FParent.FHandle, ref R, true);
            }
        }

        internal void UpdateAnchorRules() { }

        protected internal virtual void RequestAlign()
        {
            // Alignment is the parent's job; a control without a parent is not aligned.
            if (FParent != null) FParent.AlignControl(this);
        }

        protected internal virtual void Resize() { FOnResize?.Invoke(this); }

        /// <summary>
        /// Starts from true; an OnCanResize handler may change the proposed size through the refs
        /// or set the result to false.
        /// </summary>
        protected internal virtual bool CanResize(ref int NewWidth, ref int NewHeight)
        {
            bool Result = true;
            FOnCanResize?.Invoke(this, ref NewWidth, ref NewHeight, ref Result);
            return Result;
        }

        /// <summary>
        /// The whole control from the origin; descendants with borders can override this to make
        /// the client area smaller.
        /// </summary>
        protected internal virtual TRect GetClientRect() => TRect.Create(0, 0, FWidth, FHeight);

        [Browsable(false)]
        public TRect ClientRect => GetClientRect();

        [Browsable(false)]
        public TPoint ClientOrigin
        {
            get
            {
                // Adds Left and Top up the parent chain; a control without a parent uses its own
                // position. With a parent origin of (100,50) and Left 10, Top 5, the result is
                // (110,55).
                if (FParent == null) return TPoint.Create(FLeft, FTop);
                TPoint P = FParent.ClientOrigin;
                return TPoint.Create(P.X + FLeft, P.Y + FTop);
            }
        }

        protected internal virtual void SetClientSize(TPoint Value)
        {
            TRect R = GetClientRect();
            // Keeps the border size: with Width 100 and a client width of 90, asking for a client
            // width of 120 sets Width to 130.
            SetBounds(FLeft, FTop, FWidth - (R.Right - R.Left) + Value.X, FHeight - (R.Bottom - R.Top) + Value.Y);
        }

        public int ClientWidth
        {
            get { TRect R = GetClientRect(); return R.Right - R.Left; }
            // Changing one client dimension keeps the current value of the other.
            set { SetClientSize(TPoint.Create(value, ClientHeight)); }
        }

        public int ClientHeight
        {
            get { TRect R = GetClientRect(); return R.Bottom - R.Top; }
            set { SetClientSize(TPoint.Create(ClientWidth, value)); }
        }

        /// <summary>
        /// Both conversions use ClientOrigin: with an origin of (110,55), the screen point (120,60)
        /// becomes (10,5), and back again.
        /// </summary>
        public TPoint ClientToScreen(TPoint Point) { TPoint O = ClientOrigin; return TPoint.Create(Point.X + O.X, Point.Y + O.Y); }
        public TPoint ScreenToClient(TPoint Point) { TPoint O = ClientOrigin; return TPoint.Create(Point.X - O.X, Point.Y - O.Y); }

        protected internal TAlign Align
        {
            get { return FAlign; }
            set
            {
                if (FAlign == value) return;
                FAlign = value;
                // Replaces the anchors with the table entry for the new alignment, so any anchors
                // set before are lost.
                FAnchors = Unit.AnchorAlign[(int)value];
                // Requests alignment unless loading with no parent yet; Loaded realigns in that
                // case.
                if ((ComponentState & TComponentState.csLoading) == 0 || FParent != null) RequestAlign();
            }
        }

        protected internal TAnchors Anchors { get { return FAnchors; } set { FAnchors = value; } }
        protected internal bool stored_Anchors() => FAnchors != (TAnchors.akLeft | TAnchors.akTop);

        /// <summary>
        /// Copies the values into the control's own constraints object, which is never replaced.
        /// </summary>
        protected internal TSizeConstraints Constraints { get { return FConstraints; } set { FConstraints.Assign(value); } }

        protected internal bool AutoSize { get { return FAutoSize; } set { SetAutoSize(value); } }
        /// <summary>
        /// Only stores the flag; sizing to content is up to descendants that override this.
        /// </summary>
        protected internal virtual void SetAutoSize(bool Value) { FAutoSize = Value; }

        //-- caption, colour, font ---------------------------------------------------------------

        protected internal string Caption { get { return GetText(); } set { SetText(value); } }
        protected internal string Text { get { return GetText(); } set { SetText(value); } }
        protected internal bool stored_Caption() => true;

        /// <summary>
        /// TWinControl overrides this to read the text from an edit window.
        /// </summary>
        protected internal virtual string GetText() => FText;

        protected internal virtual void SetText(string Value)
        {
            // Compares with GetText, which may read the window, so no CM_TEXTCHANGED is sent when
            // the text is the same; null counts as "".
            if ((Value ?? "") == GetText()) return;
            FText = Value ?? "";
            Perform((uint)Unit.CM_TEXTCHANGED, 0, 0);
        }

        protected internal TColor Color
        {
            get { return FColor; }
            set
            {
                // Setting the colour always detaches it from the parent, even when it is the same
                // value; only a real change sends CM_COLORCHANGED.
                if (FColor == value) { FParentColor = false; return; }
                FColor = value;
                FParentColor = false;
                Perform((uint)Unit.CM_COLORCHANGED, 0, 0);
            }
        }
        /// <summary>
        /// The colour is streamed only when it is not taken from the parent.
        /// </summary>
        protected internal bool stored_Color() => !FParentColor;

        protected internal bool ParentColor
        {
            get { return FParentColor; }
            // Turning the flag on copies the parent's colour at once and repaints; turning it off
            // keeps the current colour.
            set { if (FParentColor != value) { FParentColor = value; if (value && FParent != null) { FColor = FParent.FColor; Invalidate(); } } }
        }

        /// <summary>
        /// Copies into the existing font object, which keeps its OnChange hook to FontChanged.
        /// </summary>
        protected internal TFont Font { get { return FFont; } set { FFont.Assign(value); } }
        protected internal bool stored_Font() => !FParentFont;

        internal void FontChanged(object Sender)
        {
            // Any change to the font object clears ParentFont first, then CM_FONTCHANGED makes
            // CMFontChanged repaint.
            FParentFont = false;
            Perform((uint)Unit.CM_FONTCHANGED, 0, 0);
        }

        protected internal bool ParentFont
        {
            get { return FParentFont; }
            // Turning the flag on runs ParentChanged, which also re-copies colour, hint and bidi
            // mode where their flags are set; the control repaints on any change of the flag.
            set { if (FParentFont != value) { FParentFont = value; if (value) ParentChanged(); Invalidate(); } }
        }

        /// <summary>
        /// Setting the mode detaches it from the parent but sends no message.
        /// </summary>
        protected internal TBiDiMode BiDiMode { get { return FBiDiMode; } set { FBiDiMode = value; FParentBiDiMode = false; } }
        protected internal bool stored_BiDiMode() => !FParentBiDiMode;
        protected internal bool ParentBiDiMode { get { return FParentBiDiMode; } set { FParentBiDiMode = value; if (value) ParentChanged(); } }
        /// <summary>
        /// Right-to-left layout and reading always answer false here.
        /// </summary>
        public virtual bool UseRightToLeftAlignment() => false;
        public bool UseRightToLeftReading() => false;
        public bool IsRightToLeft() => false;

        /// <summary>
        /// The CM_* change handlers repaint; the parent-change ones act only while the control
        /// still takes that property from its parent.
        /// </summary>
        public void CMTextChanged(ref TMessage Message) { Invalidate(); }
        public void CMColorChanged(ref TMessage Message) { Invalidate(); }
        public void CMFontChanged(ref TMessage Message) { Invalidate(); }
        public void CMParentColorChanged(ref TMessage Message) { if (FParentColor && FParent != null) { FColor = FParent.FColor; Invalidate(); } }
        public void CMParentFontChanged(ref TCMParentFontChanged Message) { if (FParentFont) { ParentChanged(); Invalidate(); } }
        public void CMBiDiModeChanged(ref TMessage Message) { }
        public void CMSysColorChange(ref TMessage Message) { }
        public void CMParentShowHintChanged(ref TMessage Message) { if (FParentShowHint && FParent != null) FShowHint = FParent.FShowHint; }
        public void CMEnabledChanged(ref TMessage Message) { Invalidate(); }
        /// <summary>
        /// Passes true rather than FVisible, so the area is repainted even after the control has
        /// just been hidden.
        /// </summary>
        public void CMVisibleChanged(ref TMessage Message) { InvalidateControl(true); }
        /// <summary>
        /// CMHitTest reports every point as a hit (1); CMDesignHitTest reports 0.
        /// </summary>
        public void CMHitTest(ref TMessage Message) { Message.Result = 1; }
        public void CMDesignHitTest(ref TWMMouse Message) { Message.Result = 0; }
        /// <summary>
        /// Enter and leave are passed to the parent, which passes them on in turn when its handler
        /// is this one, so each ancestor hears of them up to the top.
        /// </summary>
        public void CMMouseEnter(ref TMessage Message) { if (FParent != null) FParent.Perform((uint)Unit.CM_MOUSEENTER, 0, IntPtr.Zero); }
        public void CMMouseLeave(ref TMessage Message) { if (FParent != null) FParent.Perform((uint)Unit.CM_MOUSELEAVE, 0, IntPtr.Zero); }

        //-- visibility, enabling, hints, cursor ------------------------------------------------

        protected internal bool Visible { get { return FVisible; } set { SetVisible(value); } }
        protected internal bool stored_Visible() => true;

        /// <summary>
        /// Stores the flag, announces it with WParam 1 or 0, then asks the parent to realign so the
        /// layout allows for the control's new visibility.
        /// </summary>
        protected internal virtual void SetVisible(bool Value)
        {
            if (FVisible == Value) return;
            FVisible = Value;
            Perform((uint)Unit.CM_VISIBLECHANGED, Value ? 1 : 0, 0);
            RequestAlign();
        }

        /// <summary>
        /// The parent's ShowControl runs before the control becomes visible.
        /// </summary>
        public void Show() { if (FParent != null) FParent.ShowControl(this); SetVisible(true); }
        public void Hide() { SetVisible(false); }

        protected internal bool Enabled { get { return GetEnabled(); } set { SetEnabled(value); } }
        protected internal bool stored_Enabled() => true;
        protected internal virtual bool GetEnabled() => FEnabled;
        protected internal virtual void SetEnabled(bool Value)
        {
            // No CM_ENABLEDCHANGED when the value does not change.
            if (FEnabled == Value) return;
            FEnabled = Value;
            Perform((uint)Unit.CM_ENABLEDCHANGED, 0, 0);
        }

        /// <summary>
        /// True only when the control and every ancestor are visible and the top of the chain is a
        /// TWinControl with FShowing set; a parentless control that is not a TWinControl never
        /// counts as showing.
        /// </summary>
        [Browsable(false)]
        public bool Showing => FVisible && (FParent == null ? this is TWinControl W && W.FShowing : FParent.Showing);

        protected internal TCursor Cursor { get { return FCursor; } set { FCursor = value; } }
        protected internal string Hint { get { return FHint; } set { FHint = value ?? ""; } }
        protected internal bool ShowHint { get { return FShowHint; } set { FShowHint = value; FParentShowHint = false; } }
        protected internal bool stored_ShowHint() => !FParentShowHint;
        protected internal bool ParentShowHint { get { return FParentShowHint; } set { FParentShowHint = value; if (value) ParentChanged(); } }

        protected internal TPopupMenu PopupMenu
        {
            get { return FPopupMenu; }
            // Registers for a free notification, so Notification clears FPopupMenu when the menu
            // is removed.
            set { FPopupMenu = value; if (value != null) TComponentHelper.FreeNotification(value, this); }
        }

        protected internal TCursor DragCursor { get { return FDragCursor; } set { FDragCursor = value; } }
        protected internal TDragKind DragKind { get { return FDragKind; } set { FDragKind = value; } }
        protected internal TDragMode DragMode { get { return FDragMode; } set { FDragMode = value; } }
        TDragMode IControl.DragMode { get { return FDragMode; } set { FDragMode = value; } }

        [Browsable(false)]
        public TControlStyle ControlStyle { get { return FControlStyle; } set { FControlStyle = value; } }
        [Browsable(false)]
        public TControlState ControlState { get { return FControlState; } set { FControlState = value; } }

        [Browsable(false)]
        public bool IsControl { get { return FIsControl; } set { FIsControl = value; } }

        /// <summary>
        /// Z-order is kept by the parent: true brings the control to the top, false sends it to the
        /// bottom; without a parent nothing happens.
        /// </summary>
        public virtual void BringToFront() { if (FParent != null) FParent.SetZOrder(this, true); }
        public virtual void SendToBack() { if (FParent != null) FParent.SetZOrder(this, false); }

        //-- painting ----------------------------------------------------------------------------

        public virtual void Invalidate() { InvalidateControl(FVisible); }

        /// <summary>
        /// Paints pending areas now, through the parent.
        /// </summary>
        public virtual void Update() { if (FParent != null) FParent.Update(); }

        /// <summary>
        /// Invalidate then Update, so the control is painted at once rather than on a later paint
        /// message.
        /// </summary>
        public virtual void Repaint()
        {
            Invalidate();
            Update();
        }

        public virtual void Refresh() { Repaint(); }

        //-- mouse -------------------------------------------------------------------------------

        [Browsable(false)]
        public bool MouseCapture
        {
            // The capture belongs to the unit; this control has it when the unit's capture control
            // is this control.
            get { return Unit.GetCaptureControl() == this; }
            // Calls SetCaptureControl only on a real change; false passes null, which releases the
            // capture.
            set { if (MouseCapture != value) Unit.SetCaptureControl(value ? this : null); }
        }

        /// <summary>
        /// These virtual hooks fire the matching events; descendants override them to add behaviour
        /// before or after.
        /// </summary>
        protected internal virtual void Click() { FOnClick?.Invoke(this); }
        protected internal virtual void DblClick() { FOnDblClick?.Invoke(this); }
        protected internal virtual void MouseDown(TMouseButton Button, TShiftState Shift, int X, int Y) { FOnMouseDown?.Invoke(this, Button, Shift, X, Y); }
        protected internal virtual void MouseMove(TShiftState Shift, int X, int Y) { FOnMouseMove?.Invoke(this, Shift, X, Y); }
        protected internal virtual void MouseUp(TMouseButton Button, TShiftState Shift, int X, int Y) { FOnMouseUp?.Invoke(this, Button, Shift, X, Y); }
        protected internal virtual void DragCanceled() { }
        protected internal virtual void ActionChange(object Sender, bool CheckDefaults) { }

        /// <summary>
        /// Combines the keys held during the message with the extra Shift, such as ssDouble from a
        /// double click; nothing is raised with csNoStdEvents.
        /// </summary>
        void DoMouseDown(TWMMouse Message, TMouseButton Button, TShiftState Shift)
        {
            if ((FControlStyle & TControlStyle.csNoStdEvents) == 0)
                MouseDown(Button, Forms.Unit.KeysToShiftState((ushort)Message.Keys) | Shift, Message.XPos, Message.YPos);
        }

        void DoMouseUp(TWMMouse Message, TMouseButton Button)
        {
            if ((FControlStyle & TControlStyle.csNoStdEvents) == 0)
                MouseUp(Button, Forms.Unit.KeysToShiftState((ushort)Message.Keys), Message.XPos, Message.YPos);
        }

        public void WMLButtonDown(ref TWMMouse Message)
        {
            { object O = Message.OriginalMessage; DefaultHandler(ref O); }
            // Taking the capture lets the release arrive here even when the mouse leaves the
            // control; csClicked marks the press for WMLButtonUp.
            if ((FControlStyle & TControlStyle.csCaptureMouse) != 0) MouseCapture = true;
            if ((FControlStyle & TControlStyle.csClickEvents) != 0) FControlState |= TControlState.csClicked;
            DoMouseDown(Message, TMouseButton.mbLeft, 0);
        }

        public void WMLButtonDblClk(ref TWMMouse Message)
        {
            { object O = Message.OriginalMessage; DefaultHandler(ref O); }
            // A double click fires DblClick and then a MouseDown with ssDouble. It does not set
            // csClicked, so the release that follows does not fire Click.
            if ((FControlStyle & TControlStyle.csCaptureMouse) != 0) MouseCapture = true;
            if ((FControlStyle & TControlStyle.csClickEvents) != 0) DblClick();
            DoMouseDown(Message, TMouseButton.mbLeft, TShiftState.ssDouble);
        }

        /// <summary>A click is a button release over the control after a press on it.</summary>
        public void WMLButtonUp(ref TWMMouse Message)
        {
            { object O = Message.OriginalMessage; DefaultHandler(ref O); }
            // Releases the capture whether or not a click follows.
            if ((FControlStyle & TControlStyle.csCaptureMouse) != 0) MouseCapture = false;
            if ((FControlState & TControlState.csClicked) != 0)
            {
                // The press flag is cleared in either case, so one press gives at most one Click.
                FControlState &= ~TControlState.csClicked;
                TRect R = ClientRect;
                // The test is half-open: on a control 50 wide, a release at X 49 clicks and at X
                // 50 does not. Click fires before OnMouseUp.
                if (Message.XPos >= R.Left && Message.XPos < R.Right && Message.YPos >= R.Top && Message.YPos < R.Bottom) Click();
            }
            DoMouseUp(Message, TMouseButton.mbLeft);
        }

        /// <summary>
        /// Right buttons only raise MouseDown and MouseUp: no DefaultHandler, capture or click.
        /// </summary>
        public void WMRButtonDown(ref TWMMouse Message) { DoMouseDown(Message, TMouseButton.mbRight, 0); }
        public void WMRButtonUp(ref TWMMouse Message) { DoMouseUp(Message, TMouseButton.mbRight); }

        public void WMMouseMove(ref TWMMouse Message)
        {
            { object O = Message.OriginalMessage; DefaultHandler(ref O); }
            // With csNoStdEvents, DefaultHandler still runs but OnMouseMove does not.
            if ((FControlStyle & TControlStyle.csNoStdEvents) == 0)
                MouseMove(Forms.Unit.KeysToShiftState((ushort)Message.Keys), Message.XPos, Message.YPos);
        }

        /// <summary>
        /// Only a control that holds the capture acts: it releases it and drops a pending click, so
        /// the next release fires no Click.
        /// </summary>
        public void WMCancelMode(ref TWMNoParams Message) { if (MouseCapture) { MouseCapture = false; FControlState &= ~TControlState.csClicked; } }
        /// <summary>
        /// Every control except the one starting the new mode cancels its own mode through
        /// WM_CANCELMODE.
        /// </summary>
        public void CMCancelMode(ref TCMCancelMode Message) { if (Message.Sender != this) Perform((uint)Messages.Unit.WM_CANCELMODE, 0, 0); }

        public void WMContextMenu(ref TWMContextMenu Message)
        {
            bool Handled = false;
            // The handler gets the point in client coordinates and sets Handled when it showed a
            // menu itself; Result is 1 only then.
            FOnContextPopup?.Invoke(this, ScreenToClient(TPoint.Create(Message.XPos, Message.YPos)), ref Handled);
            if (Handled) Message.Result = 1;
        }

        internal TBasicAction FAction;

        /// <summary>The action the control is linked to (the link's updating belongs to the actions' own code).</summary>
        protected internal TBasicAction Action
        {
            get { return FAction; }
            // Registers for a free notification, so Notification clears FAction when the action is
            // removed.
            set { FAction = value; if (value != null) TComponentHelper.FreeNotification(value, this); }
        }

        /// <summary>
        /// Every control shares one factory, which builds a TControlActionLink for the given
        /// client.
        /// </summary>
        protected internal virtual TControlActionLink.ActionLinkFactory GetActionLinkClass() => TControlActionLink.ActionLinkFactory.SharedInstance;

        /// <summary>The palette the control draws with (0: none).</summary>
        [return: Elrevia.Vcl.Windows.HPALETTE]
        protected internal virtual uint GetPalette() => 0;

        /// <summary>
        /// Action execution and updating go to TComponentHelper.
        /// </summary>
        public virtual bool ExecuteAction(TBasicAction Action) => TComponentHelper.ExecuteAction(this, Action);
        public virtual bool UpdateAction(TBasicAction Action) => TComponentHelper.UpdateAction(this, Action);

        public virtual TAlignment GetControlsAlignment() => TAlignment.taLeftJustify;

        internal TMouseWheelEvent FOnMouseWheel;
        internal TMouseWheelUpDownEvent FOnMouseWheelDown, FOnMouseWheelUp;

        /// <summary>The wheel turned: OnMouseWheel first, then DoMouseWheelDown or DoMouseWheelUp; true when handled.</summary>
        protected internal virtual bool DoMouseWheel(TShiftState Shift, int WheelDelta, TPoint MousePos)
        {
            // OnMouseWheel gets the first chance; when it leaves the result false, a negative
            // delta goes to DoMouseWheelDown and a zero or positive one to DoMouseWheelUp. A delta
            // of -120 calls DoMouseWheelDown.
            bool Result = false;
            FOnMouseWheel?.Invoke(this, Shift, WheelDelta, MousePos, ref Result);
            if (!Result) Result = WheelDelta < 0 ? DoMouseWheelDown(Shift, MousePos) : DoMouseWheelUp(Shift, MousePos);
            return Result;
        }

        protected internal virtual bool DoMouseWheelDown(TShiftState Shift, TPoint MousePos)
        {
            // False unless an OnMouseWheelDown handler sets it.
            bool Result = false;
            FOnMouseWheelDown?.Invoke(this, Shift, MousePos, ref Result);
            return Result;
        }

        protected internal virtual bool DoMouseWheelUp(TShiftState Shift, TPoint MousePos)
        {
            // False unless an OnMouseWheelUp handler sets it.
            bool Result = false;
            FOnMouseWheelUp?.Invoke(this, Shift, MousePos, ref Result);
            return Result;
        }

        /// <summary>WM_MOUSEWHEEL: the delta in the high word of WParam, the screen position in LParam.</summary>
        public void WMMouseWheel(ref TMessage Message)
        {
            // X is the low 16 bits of LParam and Y the next 16, each as a signed short, so points
            // left of or above the origin come out negative: LParam 0xFFF60014 gives (20,-10).
            TPoint P = TPoint.Create((short)(long)Message.LParam, (short)((long)Message.LParam >> 16));
            // The low word of WParam gives the keys and the high word, signed, the delta:
            // 0xFF880000 gives -120. When nothing handles it, the same message goes to the parent
            // and its result is returned, so the wheel bubbles up the chain.
            if (DoMouseWheel(Forms.Unit.KeysToShiftState((ushort)Message.WParam), (short)(Message.WParam >> 16), P)) Message.Result = 1;
            else if (FParent != null) Message.Result = FParent.Perform(Message.Msg, Message.WParam, Message.LParam);
        }

        //-- events (the get_/set_ pairs are what descendants publish) ---------------------------

        protected internal event TNotifyEvent OnClick { add { FOnClick += value; } remove { FOnClick -= value; } }
        /// <summary>
        /// The events add and remove handlers, while each set_ replaces the whole delegate with one
        /// value and get_ returns the combined delegate.
        /// </summary>
        protected internal TNotifyEvent get_OnClick() => FOnClick;
        protected internal void set_OnClick(TNotifyEvent Value) { FOnClick = Value; }
        /// <summary>
        /// Always stored, whatever the value.
        /// </summary>
        protected internal bool stored_OnClick() => true;
        protected internal event TNotifyEvent OnDblClick { add { FOnDblClick += value; } remove { FOnDblClick -= value; } }
        protected internal TNotifyEvent get_OnDblClick() => FOnDblClick;
        protected internal void set_OnDblClick(TNotifyEvent Value) { FOnDblClick = Value; }
        protected internal event TNotifyEvent OnResize { add { FOnResize += value; } remove { FOnResize -= value; } }
        protected internal TNotifyEvent get_OnResize() => FOnResize;
        protected internal void set_OnResize(TNotifyEvent Value) { FOnResize = Value; }
        protected internal event TMouseEvent OnMouseDown { add { FOnMouseDown += value; } remove { FOnMouseDown -= value; } }
        protected internal TMouseEvent get_OnMouseDown() => FOnMouseDown;
        protected internal void set_OnMouseDown(TMouseEvent Value) { FOnMouseDown = Value; }
        protected internal event TMouseEvent OnMouseUp { add { FOnMouseUp += value; } remove { FOnMouseUp -= value; } }
        protected internal TMouseEvent get_OnMouseUp() => FOnMouseUp;
        protected internal void set_OnMouseUp(TMouseEvent Value) { FOnMouseUp = Value; }
        protected internal event TMouseMoveEvent OnMouseMove { add { FOnMouseMove += value; } remove { FOnMouseMove -= value; } }
        protected internal TMouseMoveEvent get_OnMouseMove() => FOnMouseMove;
        protected internal void set_OnMouseMove(TMouseMoveEvent Value) { FOnMouseMove = Value; }
        protected internal event TContextPopupEvent OnContextPopup { add { FOnContextPopup += value; } remove { FOnContextPopup -= value; } }
        protected internal TContextPopupEvent get_OnContextPopup() => FOnContextPopup;
        protected internal void set_OnContextPopup(TContextPopupEvent Value) { FOnContextPopup = Value; }
        protected internal event TDragDropEvent OnDragDrop { add { FOnDragDrop += value; } remove { FOnDragDrop -= value; } }
        protected internal TDragDropEvent get_OnDragDrop() => FOnDragDrop;
        protected internal void set_OnDragDrop(TDragDropEvent Value) { FOnDragDrop = Value; }
        protected internal event TDragOverEvent OnDragOver { add { FOnDragOver += value; } remove { FOnDragOver -= value; } }
        protected internal TDragOverEvent get_OnDragOver() => FOnDragOver;
        protected internal void set_OnDragOver(TDragOverEvent Value) { FOnDragOver = Value; }
        protected internal event TEndDragEvent OnEndDock { add { FOnEndDock += value; } remove { FOnEndDock -= value; } }
        protected internal TEndDragEvent get_OnEndDock() => FOnEndDock;
        protected internal void set_OnEndDock(TEndDragEvent Value) { FOnEndDock = Value; }
        protected internal event TEndDragEvent OnEndDrag { add { FOnEndDrag += value; } remove { FOnEndDrag -= value; } }
        protected internal TEndDragEvent get_OnEndDrag() => FOnEndDrag;
        protected internal void set_OnEndDrag(TEndDragEvent Value) { FOnEndDrag = Value; }
        protected internal event TStartDockEvent OnStartDock { add { FOnStartDock += value; } remove { FOnStartDock -= value; } }
        protected internal TStartDockEvent get_OnStartDock() => FOnStartDock;
        protected internal void set_OnStartDock(TStartDockEvent Value) { FOnStartDock = Value; }
        protected internal event TStartDragEvent OnStartDrag { add { FOnStartDrag += value; } remove { FOnStartDrag -= value; } }
        protected internal TStartDragEvent get_OnStartDrag() => FOnStartDrag;
        protected internal void set_OnStartDrag(TStartDragEvent Value) { FOnStartDrag = Value; }
        protected internal event TCanResizeEvent OnCanResize { add { FOnCanResize += value; } remove { FOnCanResize -= value; } }
        protected internal TCanResizeEvent get_OnCanResize() => FOnCanResize;
        protected internal void set_OnCanResize(TCanResizeEvent Value) { FOnCanResize = Value; }
        protected internal event TConstrainedResizeEvent OnConstrainedResize { add { FOnConstrainedResize += value; } remove { FOnConstrainedResize -= value; } }
        protected internal TConstrainedResizeEvent get_OnConstrainedResize() => FOnConstrainedResize;
        protected internal void set_OnConstrainedResize(TConstrainedResizeEvent Value) { FOnConstrainedResize = Value; }

        //-- metaclass ---------------------------------------------------------------------------

        [CLSCompliant(false), ComVisible(false)]
        public class ControlClassInfo : DelphiClass
        {
            /// <summary>
            /// The single shared class reference, created by the static constructor.
            /// </summary>
            public static ControlClassInfo ash;

            /// <summary>
            /// Describes TControl as the instance type of this class reference.
            /// </summary>
            public ControlClassInfo() { FInstanceTypeHandle = typeof(TControl).TypeHandle; }

            static ControlClassInfo()
            {
                ash = new ControlClassInfo();
                // Runs TControl's class constructor, and so the Controls unit's, before the class
                // reference is used to create controls.
                RuntimeHelpers.RunClassConstructor(typeof(TControl).TypeHandle);
            }

            /// <summary>
            /// Creates a plain TControl owned by AOwner.
            /// </summary>
            public virtual object CreateInstance(Component AOwner) => new TControl(AOwner);
        }
    }

    /// <summary>A method that takes a message by reference: TControl.WindowProc.</summary>
    public delegate void TWndMethod(ref TMessage Message);
}
