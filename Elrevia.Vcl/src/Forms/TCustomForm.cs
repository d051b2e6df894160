/*
 * Builds top-level windows and drives their life on the Application's message loop. The
 * one-argument constructor first runs the no-resource constructor for the defaults and the Screen
 * entry. It then lets InitInheritedComponent walk the class chain, with FindFormResource turning
 * each class's text resource into binary for TReader, and only then fires OnCreate. CreateParams
 * turns BorderStyle and Position into window styles, and CreateHandle applies a client size that
 * was asked for before the handle existed. ShowModal loops on ModalResult, with Close and
 * CloseModal deciding when it stops. The nested kc and kp references create forms by class.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Windows;
using WinApi = Elrevia.Vcl.Windows.Unit;

namespace Elrevia.Vcl.Forms
{
    /// <summary>
    /// A top-level window with its layout from a form resource. The constructor (AOwner) reads the
    /// resource named after each class from TForm's descendants down to the form's own (a text
    /// form file "ClassName.dfm" embedded in the class's assembly, or one already in the binary
    /// format): the components are made, their properties set, references and events bound by
    /// name, Loaded called; then OnCreate fires. The constructor (AOwner, Dummy, Options) makes the
    /// form without reading anything.
    /// </summary>
    public partial class TCustomForm : TWinControl
    {
        /// <summary>
        /// FActiveControl is what ActiveControl reports. FFocusedControl is the control
        /// SetFocusedControl last recorded, and it gets CM_EXIT when the focus moves on.
        /// </summary>
        internal TWinControl FActiveControl, FFocusedControl;
        /// <summary>
        /// Stays 0 while a modal form is open; ShowModal's loop ends once it is nonzero.
        /// </summary>
        internal int FModalResult;
        internal TFormBorderStyle FBorderStyle = TFormBorderStyle.bsSizeable;
        internal TPosition FPosition = TPosition.poDesigned;
        internal TWindowState FWindowState;
        /// <summary>
        /// fsCreating is set while resources load, and fsModal while ShowModal runs.
        /// </summary>
        internal TFormState FFormState;
        internal IDesignerNotify FDesigner;
        internal bool FKeyPreview;
        internal TNotifyEvent FOnCreate, FOnDestroy, FOnShow, FOnHide, FOnActivate, FOnDeactivate, FOnPaint;
        internal TCloseEvent FOnClose;
        internal TCloseQueryEvent FOnCloseQuery;

        /// <summary>
        /// Makes sure the Forms unit's static initialisation has run before any form is made.
        /// </summary>
        static TCustomForm()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        /// <summary>
        /// Chaining to the three-argument constructor sets the defaults and adds the form to Screen
        /// before any resource is read, so resource values override those defaults.
        /// </summary>
        public TCustomForm(Component AOwner) : this(AOwner, 0, xl.__n010c8ec51f9f497990a784cda4f941b6)
        {
            // fsCreating is cleared even if loading throws.
            FFormState |= TFormState.fsCreating;
            try
            {
                // Only TForm and TCustomForm themselves may have no resource. Any other class
                // raises EResNotFound naming the class unless at least one class in its chain has
                // one. For example, a TMyForm without TMyForm.dfm fails.
                if (!InitInheritedComponent(this, typeof(TForm)) && GetType() != typeof(TForm) && GetType() != typeof(TCustomForm))
                    throw new EResNotFound(SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SResNotFound), new object[] { GetType().Name }));
            }
            finally { FFormState &= ~TFormState.fsCreating; }
            // OnCreate runs after loading, so handlers see the components made from the resource.
            // It is skipped when loading throws.
            DoCreate();
        }

        /// <summary>A form without its layout read (CreateNew).</summary>
        public TCustomForm(Component AOwner, [DefaultParameterValue(0)] int Dummy, [In][DefaultParameterValue(xl.__n010c8ec51f9f497990a784cda4f941b6)] xl Options) : base(AOwner)
        {
            FControlStyle = TControlStyle.csAcceptsControls | TControlStyle.csCaptureMouse | TControlStyle.csClickEvents | TControlStyle.csSetCaption | TControlStyle.csDoubleClicks;
            // The default is 320x240 at the origin, hidden until shown; a resource can override
            // these.
            FLeft = 0; FTop = 0; FWidth = 320; FHeight = 240;
            FVisible = false;
            FParentColor = false; FParentFont = false;
            FColor = TColor.clBtnFace;
            // The brush takes the form colour set just above.
            FBrush.Color = FColor;
            // Every form is listed in Screen, whether it was loaded or not; Dispose removes it
            // again.
            Forms.Unit.Screen.AddForm(this);
        }

        /// <summary>
        /// Reads the form resources of the class chain from RootAncestor down to the instance's own
        /// class into the instance; true when at least one was found.
        /// </summary>
        public static bool InitInheritedComponent(Component Instance, Type RootAncestor)
        {
            System.Collections.Generic.List<Type> Chain = new System.Collections.Generic.List<Type>();
            // Walks from the instance's class up through its bases, stopping before RootAncestor
            // or Component, and inserts each at the front so the list runs ancestor first. For
            // example, TMyForm2 : TMyForm : TForm gives [TMyForm, TMyForm2], so the descendant's
            // resource is applied last. A class not derived from RootAncestor is walked all the
            // way up to Component.
            for (Type T = Instance.GetType(); T != null && T != RootAncestor && T != typeof(Component); T = T.BaseType) Chain.Insert(0, T);
            bool Result = false;
            foreach (Type T in Chain)
            {
                TMemoryStream Binary = FindFormResource(T);
                // A class without a resource is skipped without making the result false.
                if (Binary == null) continue;
                try
                {
                    // The reader and the stream are freed even if ReadRootComponent throws. The
                    // exception then leaves the loop, so later classes are not read.
                    TReader Reader = new TReader(Binary, 4096);
                    try { Reader.ReadRootComponent(Instance); }
                    finally { Reader.Free(); }
                }
                finally { Binary.Free(); }
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// The resource "ClassName.dfm" of the class's assembly (its manifest name may carry a
        /// namespace or folder prefix before the class name) in the binary format, converting text.
        /// </summary>
        internal static TMemoryStream FindFormResource(Type T)
        {
            Assembly Asm = T.Assembly;
            string Wanted = T.Name + ".dfm", Found = null;
            foreach (string N in Asm.GetManifestResourceNames())
                if (string.Equals(N, Wanted, StringComparison.OrdinalIgnoreCase) || N.EndsWith("." + Wanted, StringComparison.OrdinalIgnoreCase)) { Found = N; break; }
            if (Found == null) return null;
            byte[] Data;
            // The whole resource is copied into a byte array so its first bytes can be checked.
            using (Stream S = Asm.GetManifestResourceStream(Found))
            using (MemoryStream M = new MemoryStream())
            {
                S.CopyTo(M);
                Data = M.ToArray();
            }
            TMemoryStream Result = new TMemoryStream();
            // Data starting with the 'TPF0' signature is already binary and is copied as is;
            // anything else is taken as text and converted.
            if (Data.Length >= 4 && Data[0] == 'T' && Data[1] == 'P' && Data[2] == 'F' && Data[3] == '0')
                Result.WriteBuffer(Data, Data.Length);
            else
            {
                TMemoryStream Text = new TMemoryStream();
                try
                {
                    Text.WriteBuffer(Data, Data.Length);
                    // Rewound so the converter reads the text from its start.
                    Text.Position = 0;
                    Classes.Unit.ObjectTextToBinary(Text, Result);
                }
                finally { Text.Free(); }
            }
            // Rewound so TReader reads from the start.
            Result.Position = 0;
            return Result;
        }

        public override void Dispose()
        {
            // A second Dispose does nothing, so OnDestroy fires only once.
            if (Disposed_) return;
            // The Application stops referring to a freed main form, so its Handle falls back to
            // its own field.
            if (Forms.Unit.Application.FMainForm == this) Forms.Unit.Application.FMainForm = null;
            // OnDestroy runs while the form is still in Screen and before the base class tears the
            // form down.
            FOnDestroy?.Invoke(this);
            Forms.Unit.Screen.RemoveForm(this);
            base.Dispose();
        }

        protected internal virtual void DoCreate() { FOnCreate?.Invoke(this); }

        protected internal override void Loaded()
        {
            base.Loaded();
            // One Realign after the resource has set every bound and alignment lays out the
            // children.
            Realign();
        }

        //-- the window --------------------------------------------------------------------------

        protected internal override void CreateParams(ref TCreateParams Params)
        {
            base.CreateParams(ref Params);
            // The style from the base call is replaced, not added to, so only WS_CLIPCHILDREN and
            // the border bits below remain.
            Params.Style = WS_CLIPCHILDREN;
            // bsSizeable and bsSizeToolWin take the default branch and get an overlapped window.
            // bsSingle and bsToolWindow share the fixed caption with a minimize box.
            switch (FBorderStyle)
            {
                case TFormBorderStyle.bsNone: Params.Style |= Const.WS_POPUP; break;
                case TFormBorderStyle.bsSingle:
                case TFormBorderStyle.bsToolWindow: Params.Style |= Const.WS_CAPTION | WS_SYSMENU | WS_MINIMIZEBOX; break;
                case TFormBorderStyle.bsDialog: Params.Style |= Const.WS_CAPTION | WS_SYSMENU; break;
                default: Params.Style |= WS_OVERLAPPEDWINDOW; break;
            }
            if (FBorderStyle == TFormBorderStyle.bsToolWindow || FBorderStyle == TFormBorderStyle.bsSizeToolWin) Params.ExStyle |= Const.WS_EX_TOOLWINDOW;
            // No parent window, so every form is top level.
            Params.WndParent = 0;
            // All four centring positions centre on the screen. For example, a 320x240 form on a
            // 1920x1080 screen starts at (800, 420). Other positions than these and the two
            // default ones keep the X and Y from the base call.
            if (FPosition == TPosition.poScreenCenter || FPosition == TPosition.poDesktopCenter || FPosition == TPosition.poMainFormCenter || FPosition == TPosition.poOwnerFormCenter)
            {
                Params.X = (Forms.Unit.Screen.Width - FWidth) / 2;
                Params.Y = (Forms.Unit.Screen.Height - FHeight) / 2;
            }
            else if (FPosition == TPosition.poDefault || FPosition == TPosition.poDefaultPosOnly) { Params.X = Const.CW_USEDEFAULT; Params.Y = Const.CW_USEDEFAULT; }
        }

        /// <summary>
        /// Maps WindowState to the ShowWindow command used when the window is shown.
        /// </summary>
        internal override int ShowCommand() =>
            FWindowState == TWindowState.wsMaximized ? Const.SW_SHOWMAXIMIZED : FWindowState == TWindowState.wsMinimized ? Const.SW_SHOWMINIMIZED : Const.SW_SHOWNORMAL;

        /// <summary>The client size asked for before the window exists is made good once it does (the frame adds to Width and Height).</summary>
        protected internal override void CreateHandle()
        {
            int CW = FWidth, CH = FHeight;
            // Read before base.CreateHandle, because SetClientSize records the request only while
            // there is no handle.
            bool Client = FClientSizeSet;
            base.CreateHandle();
            if (Client)
            {
                TRect R = ClientRect;
                // The window grows by the frame, which is the gap between the window size and the
                // real client size. For example, with Width 400, Height 300, an asked client of
                // 400x300 and a real client of 384x261, the new size is 416x339.
                if (R.Right != FClientWidth || R.Bottom != FClientHeight) SetBounds(FLeft, FTop, FWidth + FClientWidth - R.Right, FHeight + FClientHeight - R.Bottom);
            }
        }

        /// <summary>
        /// The client size asked for while no handle existed; CreateHandle applies it.
        /// </summary>
        internal bool FClientSizeSet;
        internal int FClientWidth, FClientHeight;

        protected internal override void SetClientSize(TPoint Value)
        {
            // Without a handle the frame size is unknown, so the request is kept for CreateHandle.
            // The base call still runs.
            if (!HandleAllocated()) { FClientSizeSet = true; FClientWidth = Value.X; FClientHeight = Value.Y; }
            base.SetClientSize(Value);
        }

        public new int ClientWidth { get { return base.ClientWidth; } set { base.ClientWidth = value; } }
        public new int ClientHeight { get { return base.ClientHeight; } set { base.ClientHeight = value; } }

        //-- showing, closing --------------------------------------------------------------------

        protected internal override void SetVisible(bool Value)
        {
            // OnShow and OnHide fire only on a real change, and before the base class shows or
            // hides the window.
            if (FVisible == Value) return;
            if (Value) FOnShow?.Invoke(this); else FOnHide?.Invoke(this);
            base.SetVisible(Value);
        }

        public new void Show()
        {
            Visible = true;
            BringToFront();
        }

        public override void BringToFront()
        {
            // Inserting after 0 (HWND_TOP) only raises the window in the z-order, without moving,
            // sizing or activating it. Nothing happens before the handle exists.
            if (HandleAllocated()) WinApi.SetWindowPos(FHandle, 0, 0, 0, 0, 0, WinApi.SWP_NOMOVE | WinApi.SWP_NOSIZE | WinApi.SWP_NOACTIVATE);
        }

        /// <summary>Shows the form and runs the message loop until ModalResult is set; the form is hidden again.</summary>
        public virtual int ShowModal()
        {
            // A form that is already visible or already modal raises EInvalidOperation.
            if (FVisible || (FFormState & TFormState.fsModal) != 0)
                throw new EInvalidOperation(Elrevia.Delphi.System.Unit.bft(typeof(Consts.Unit), "Elrevia.Vcl.Consts:SCannotShowModal"));
            FFormState |= TFormState.fsModal;
            // Reset so a result left from an earlier run doesn't end this one at once.
            FModalResult = 0;
            try
            {
                Show();
                TApplication App = Forms.Unit.Application;
                // Each pass handles one message or waits. A handler such as Close sets ModalResult
                // inside that message, and CloseModal may veto by setting it back to 0, which
                // keeps the loop going. Termination breaks out with ModalResult still 0.
                while (FModalResult == 0)
                {
                    App.HandleMessage();
                    if (App.Terminated) break;
                    if (FModalResult != 0) CloseModal();
                }
                // Hide runs on every normal exit. If a handler throws, the form stays shown but
                // fsModal is still cleared.
                Hide();
                return FModalResult;
            }
            finally { FFormState &= ~TFormState.fsModal; }
        }

        internal void CloseModal()
        {
            // CloseQuery can refuse, and otherwise OnClose can set caNone. Either refusal puts
            // ModalResult back to 0. Other actions only let the loop end; ShowModal then hides the
            // form.
            TCloseAction Action = CloseQuery() ? TCloseAction.caHide : TCloseAction.caNone;
            if (Action != TCloseAction.caNone) FOnClose?.Invoke(this, ref Action);
            if (Action == TCloseAction.caNone) FModalResult = 0;
        }

        public virtual bool CloseQuery()
        {
            // With no OnCloseQuery handler the answer is true.
            bool Result = true;
            FOnCloseQuery?.Invoke(this, ref Result);
            return Result;
        }

        /// <summary>
        /// Closes the form: a modal one ends with mrCancel; the main form ends the application;
        /// another is hidden (or freed, or left open, as OnClose's Action says).
        /// </summary>
        public void Close()
        {
            // A modal form only gets mrCancel here; CloseQuery and OnClose run later, in
            // CloseModal from the ShowModal loop.
            if ((FFormState & TFormState.fsModal) != 0) { FModalResult = Controls.Unit.mrCancel; return; }
            if (!CloseQuery()) return;
            // The main form starts with caFree and other forms with caHide; OnClose may change it.
            TCloseAction Action = Forms.Unit.Application.FMainForm == this ? TCloseAction.caFree : TCloseAction.caHide;
            FOnClose?.Invoke(this, ref Action);
            if (Action == TCloseAction.caNone) return;
            // For the main form, any action but caNone ends the application and hides the form,
            // which is not freed here. For other forms, caFree and any unlisted action go to
            // Release.
            if (Forms.Unit.Application.FMainForm == this) { Forms.Unit.Application.Terminate(); Hide(); }
            else if (Action == TCloseAction.caHide) Hide();
            else if (Action == TCloseAction.caMinimize) WindowState = TWindowState.wsMinimized;
            else Release();
        }

        /// <summary>Frees the form once the messages now waiting are handled.</summary>
        public void Release() { WinApi.PostMessage(Handle, (uint)Controls.Unit.CM_RELEASE, 0, 0); }

        /// <summary>
        /// Handles the CM_RELEASE that Release posted, so the form is freed only after the code
        /// that asked for it has returned.
        /// </summary>
        public void CMRelease(ref TMessage Message) { Free(); }

        /// <summary>
        /// A close request from the window goes through Close, so CloseQuery and OnClose apply.
        /// </summary>
        public void WMClose(ref TMessage Message) { Close(); }

        /// <summary>
        /// Setting a nonzero value on a modal form ends ShowModal after the current message.
        /// </summary>
        public int ModalResult { get { return FModalResult; } set { FModalResult = value; } }

        //-- focus -------------------------------------------------------------------------------

        public TWinControl ActiveControl
        {
            get { return FActiveControl; }
            set
            {
                if (FActiveControl == value) return;
                FActiveControl = value;
                // Focus moves at once only when not loading, with the form visible and a control
                // that can take it. Otherwise only the field changes, as when a resource sets
                // ActiveControl.
                if ((ComponentState & TComponentState.csLoading) == 0 && value != null && FVisible && value.CanFocus()) value.SetFocus();
            }
        }

        /// <summary>Records the control that got the focus: it becomes the active one, and leaving and entering are told.</summary>
        public virtual bool SetFocusedControl(TWinControl Control)
        {
            // Recording the same control again sends no messages.
            if (FFocusedControl == Control) return true;
            TWinControl Old = FFocusedControl;
            FFocusedControl = Control;
            FActiveControl = Control;
            // Both fields change before any message is sent. CM_EXIT goes to the old control only
            // if it has not been disposed.
            if (Old != null && !Old.Disposed_) Old.Perform((uint)Controls.Unit.CM_EXIT, 0, 0);
            if (Control != null) Control.Perform((uint)Controls.Unit.CM_ENTER, 0, 0);
            return true;
        }

        public void FocusControl(TWinControl Control)
        {
            FActiveControl = Control;
            // Focus is set only when the control has a handle or the form is visible; otherwise
            // only ActiveControl changes.
            if (Control.HandleAllocated() || FVisible) WinApi.SetFocus(Control.Handle);
        }

        public IDesignerNotify Designer { get { return FDesigner; } set { FDesigner = value; } }

        public TWindowState WindowState
        {
            get { return FWindowState; }
            // Only a visible form with a handle changes at once; otherwise the stored state is
            // what ShowCommand reports later.
            set { FWindowState = value; if (HandleAllocated() && FVisible) WinApi.ShowWindow(FHandle, ShowCommand()); }
        }

        public new string Caption { get { return base.Caption; } set { base.Caption = value; } }

        //-- metaclass ---------------------------------------------------------------------------

        [CLSCompliant(false), ComVisible(false)]
        public class kc : TWinControl.jw
        {
            /// <summary>
            /// asy is the one shared kc, made by the static constructor. TForm's and
            /// TCustomDockForm's references name it as their parent.
            /// </summary>
            public static kc asy;
            public kc() { FInstanceTypeHandle = typeof(TCustomForm).TypeHandle; FClassParent = TWinControl.jw.asg; }
            static kc()
            {
                asy = new kc();
                RuntimeHelpers.RunClassConstructor(typeof(TCustomForm).TypeHandle);
            }
            /// <summary>
            /// CreateInstance uses the one-argument constructor, so the resources are read and
            /// OnCreate fires.
            /// </summary>
            public override object CreateInstance(Component AOwner) => new TCustomForm(AOwner);
            public virtual object CreateInstanceWithArgs(Component AOwner, [DefaultParameterValue(0)] int Dummy, [In][DefaultParameterValue(xl.__n010c8ec51f9f497990a784cda4f941b6)] xl a) => new TCustomForm(AOwner, Dummy, a);
            /// <summary>
            /// Forwards to the virtual CreateInstanceWithArgs, so an override such as kp's decides
            /// which class is made.
            /// </summary>
            public virtual object CreateInstanceWithOptions(Component AOwner, int Dummy, xl a) => CreateInstanceWithArgs(AOwner, Dummy, a);
        }
    }

    /// <summary>The form class programs derive from: TCustomForm with its properties published.</summary>
    public class TForm : TCustomForm
    {
        static TForm()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TForm(Component AOwner) : base(AOwner) { }

        public TForm(Component AOwner, [DefaultParameterValue(0)] int Dummy, [In][DefaultParameterValue(xl.__n010c8ec51f9f497990a784cda4f941b6)] xl a) : base(AOwner, Dummy, a) { }

        public new TAlign Align { get { return base.Align; } set { base.Align = value; } }
        /// <summary>
        /// Every set, even of the same value, calls RecreateWnd; the style bits come from
        /// CreateParams.
        /// </summary>
        public TFormBorderStyle BorderStyle { get { return FBorderStyle; } set { FBorderStyle = value; RecreateWnd(); } }
        public new TColor Color { get { return base.Color; } set { base.Color = value; } }
        public new TFont Font { get { return base.Font; } set { base.Font = value; } }
        public new bool ParentFont { get { return base.ParentFont; } set { base.ParentFont = value; } }
        public new bool Visible { get { return base.Visible; } set { base.Visible = value; } }
        public new bool Enabled { get { return base.Enabled; } set { base.Enabled = value; } }
        public new bool ShowHint { get { return base.ShowHint; } set { base.ShowHint = value; } }
        public new string Hint { get { return base.Hint; } set { base.Hint = value; } }
        public new bool Ctl3D { get { return base.Ctl3D; } set { base.Ctl3D = value; } }
        /// <summary>
        /// Position is read only in CreateParams, so it counts when the window is made.
        /// </summary>
        public TPosition Position { get { return FPosition; } set { FPosition = value; } }
        public bool KeyPreview { get { return FKeyPreview; } set { FKeyPreview = value; } }
        /// <summary>
        /// These four return fixed answers and their setters discard the value, so a form resource
        /// may carry them without effect.
        /// </summary>
        public int PixelsPerInch { get { return 96; } set { } }
        public int TextHeight { get { return 13; } set { } }
        public bool OldCreateOrder { get { return false; } set { } }
        public bool Scaled { get { return true; } set { } }

        public TNotifyEvent OnCreate { get { return FOnCreate; } set { FOnCreate = value; } }
        public TNotifyEvent OnDestroy { get { return FOnDestroy; } set { FOnDestroy = value; } }
        public TNotifyEvent OnShow { get { return FOnShow; } set { FOnShow = value; } }
        public TNotifyEvent OnHide { get { return FOnHide; } set { FOnHide = value; } }
        public TNotifyEvent OnActivate { get { return FOnActivate; } set { FOnActivate = value; } }
        public TNotifyEvent OnDeactivate { get { return FOnDeactivate; } set { FOnDeactivate = value; } }
        public TCloseEvent OnClose { get { return FOnClose; } set { FOnClose = value; } }
        public TCloseQueryEvent OnCloseQuery { get { return FOnCloseQuery; } set { FOnCloseQuery = value; } }
        public new TNotifyEvent OnClick { get { return FOnClick; } set { FOnClick = value; } }
        public new TNotifyEvent OnResize { get { return FOnResize; } set { FOnResize = value; } }
        public new TKeyEvent OnKeyDown { get { return FOnKeyDown; } set { FOnKeyDown = value; } }
        public new TKeyPressEvent OnKeyPress { get { return FOnKeyPress; } set { FOnKeyPress = value; } }

        /// <summary>
        /// TForm's class reference. CreateInstance reads TForm's resources, and the WithArgs
        /// override makes a TForm without reading, so CreateInstanceWithOptions through kp also
        /// yields a TForm.
        /// </summary>
        [CLSCompliant(false), ComVisible(false)]
        public class kp : TCustomForm.kc
        {
            public static kp asz;
            public kp() { FInstanceTypeHandle = typeof(TForm).TypeHandle; FClassParent = TCustomForm.kc.asy; }
            static kp()
            {
                asz = new kp();
                RuntimeHelpers.RunClassConstructor(typeof(TForm).TypeHandle);
            }
            public override object CreateInstance(Component AOwner) => new TForm(AOwner);
            public override object CreateInstanceWithArgs(Component AOwner, [DefaultParameterValue(0)] int Dummy, [In][DefaultParameterValue(xl.__n010c8ec51f9f497990a784cda4f941b6)] xl a) => new TForm(AOwner, Dummy, a);
        }
    }

    /// <summary>The form a control floats in when it is undocked (docking itself is not done here).</summary>
    public partial class TCustomDockForm : TCustomForm
    {
        /// <summary>
        /// Uses the no-resource constructor, so no form file is looked for and OnCreate never
        /// fires. Only the border style differs from the defaults, giving an overlapped window with
        /// the tool-window extended style.
        /// </summary>
        public TCustomDockForm(Component AOwner) : base(AOwner, 0, xl.__n010c8ec51f9f497990a784cda4f941b6)
        {
            FBorderStyle = TFormBorderStyle.bsSizeToolWin;
        }
    }
}
