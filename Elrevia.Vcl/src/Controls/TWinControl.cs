/*
 * Wraps a native window for a control. CreateWnd takes a description from CreateParams, registers
 * the window class with InitWndProc as its procedure, and makes the window while CreationControl
 * names the control, so a message arriving during creation binds the handle to that control in the
 * shared Windows_ map. Every message then passes through MainWndProc into FWindowProc, and what no
 * handler takes reaches DefaultHandler, which calls the class's own procedure kept in FDefWndProc.
 * Children are kept in FControls in z-order, and windowed ones also in FWinControls and FTabList;
 * painting, mouse routing, tabbing and alignment all walk these lists. TCustomControl adds a
 * canvas that holds the device context only while Paint runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Windows;
using WinApi = Elrevia.Vcl.Windows.Unit;

namespace Elrevia.Vcl.Controls
{
    /// <summary>
    /// A control with a window of the operating system (the stand-in's window). The window class is
    /// registered under the control's class name with one procedure for all such windows; it finds
    /// the control by handle (the control being made is CreationControl until its handle is known)
    /// and passes each message on to WindowProc. Children are kept in z-order; the aligned ones are
    /// placed by AlignControls whenever the client area or an aligned child changes.
    /// </summary>
    public partial class TWinControl : TControl, IWinControl
    {
        /// <summary>
        /// 0 means no window exists; most of the painting, bounds, focus and showing code checks
        /// this before calling the window API.
        /// </summary>
        internal uint FHandle;
        /// <summary>
        /// Starts as DefWindowProc. CreateWnd replaces it with whatever CreateParams left in
        /// WindowClass.lpfnWndProc, and does so before that slot is overwritten with InitProc.
        /// </summary>
        internal WNDPROC FDefWndProc;
        /// <summary>
        /// All children, bottom of the z-order first. ControlAtPos searches from the end and
        /// PaintControls paints from the start, so a later entry is both drawn over and hit before
        /// earlier ones.
        /// </summary>
        internal List<TControl> FControls = new List<TControl>();
        /// <summary>
        /// Only the windowed children, in insertion order. It is a subset of FControls that
        /// InsertControl and RemoveControl keep in step.
        /// </summary>
        internal List<TWinControl> FWinControls = new List<TWinControl>();
        /// <summary>
        /// Windowed children in insertion order. GetTabOrderList walks it depth first to build the
        /// tab sequence.
        /// </summary>
        internal List<TWinControl> FTabList = new List<TWinControl>();
        /// <summary>
        /// FShowing records what was last passed to ShowWindow. FAligning makes any nested Realign
        /// return at once while AlignControls is moving children.
        /// </summary>
        internal bool FShowing, FTabStop, FCtl3D = true, FParentCtl3D = true, FParentBackground, FAligning, FUseDockManager, FDockSite;
        /// <summary>
        /// FTabOrder stays -1 until it is set. FAlignLevel counts outstanding DisableAlign calls.
        /// </summary>
        internal int FTabOrder = -1, FAlignLevel;
        internal TBorderWidth FBorderWidth;
        internal TBrush FBrush;
        internal TImeMode FImeMode = TImeMode.imDontCare;
        internal string FImeName = "";
        internal IDockManager FDockManager;
        internal TNotifyEvent FOnEnter, FOnExit;
        internal TKeyEvent FOnKeyDown, FOnKeyUp;
        internal TKeyPressEvent FOnKeyPress;
        internal TAlignInsertBeforeEvent FOnAlignInsertBefore;
        internal TAlignPositionEvent FOnAlignPosition;
        internal TDockDropEvent FOnDockDrop;
        internal TDockOverEvent FOnDockOver;
        internal TGetSiteInfoEvent FOnGetSiteInfo;
        internal TUnDockEvent FOnUnDock;

        // Window styles and the last mouse message, which the stand-in's constants do not name.
        internal const uint WS_CLIPSIBLINGS = 0x04000000, WS_CLIPCHILDREN = 0x02000000, WS_SYSMENU = 0x00080000, WS_MINIMIZEBOX = 0x00020000,
            WS_MAXIMIZEBOX = 0x00010000, WS_OVERLAPPEDWINDOW = 0x00CF0000;
        internal const uint WM_MOUSELAST = 0x20E;

        /// <summary>
        /// Handle-to-control map shared by every window of the library. The dictionary object is
        /// also the lock that guards both the map and CreationControl.
        /// </summary>
        static readonly Dictionary<uint, TWinControl> Windows_ = new Dictionary<uint, TWinControl>();
        /// <summary>
        /// The control whose window is being made. InitWndProc binds it to the first handle it does
        /// not know, then clears it.
        /// </summary>
        internal static TWinControl CreationControl;
        /// <summary>
        /// A single delegate held in a static field, so it stays reachable while windows use it.
        /// CreateWnd compares against it to tell whether a registered class already uses this
        /// procedure.
        /// </summary>
        static readonly WNDPROC InitProc = InitWndProc;
        /// <summary>
        /// Lets other code take the same lock that InitWndProc and CreateWnd use.
        /// </summary>
        internal static object Windows_Lock => Windows_;
        /// <summary>
        /// Returns null for any handle no control has bound, which includes 0 and handles already
        /// removed by ClearHandle.
        /// </summary>
        internal static TWinControl Lookup(uint H) { TWinControl C; return Windows_.TryGetValue(H, out C) ? C : null; }

        static TWinControl()
        {
            // Forces the static constructor of the Unit class to run before any TWinControl is
            // used.
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TWinControl(Component AOwner) : base(AOwner)
        {
            // The brush starts with the control's current colour; WMEraseBkgnd and CMColorChanged
            // refresh it from FColor later.
            FBrush = new TBrush();
            FBrush.Color = FColor;
            // DefaultHandler can call this even before CreateWnd has chosen the class's own
            // procedure.
            FDefWndProc = WinApi.DefWindowProc;
        }

        public override void Dispose()
        {
            // Disposed_ is set before any other step, so a reentrant Dispose returns at once.
            if (Disposed_) return;
            Disposed_ = true;
            // Marks the component as being destroyed, unless that is already under way.
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) == 0) TComponentHelper.Destroying(this);
            // Walks backwards because RemoveControl deletes from FControls. Children with an owner
            // are only detached here, while those without one are freed.
            for (int I = FControls.Count - 1; I >= 0; I--)
            {
                TControl C = FControls[I];
                RemoveControl(C);
                if (TComponentHelper.get_Owner(C) == null) C.Free();
            }
            // The children's windows are already gone through RemoveControl, so only this
            // control's own window is left to destroy.
            DestroyHandle();
            base.Dispose();
        }

        /// <summary>The one procedure of every window the library makes: it finds the control and lets it handle the message.</summary>
        static int InitWndProc(uint hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
        {
            TWinControl C;
            lock (Windows_)
            {
                // A handle missing from the map while CreationControl is set is taken to be the
                // window CreateWnd is making. The first message sent for it binds the handle,
                // before CreateWindowEx has even returned it.
                if (!Windows_.TryGetValue(hWnd, out C) && CreationControl != null)
                {
                    C = CreationControl;
                    CreationControl = null;
                    C.FHandle = hWnd;
                    Windows_[hWnd] = C;
                }
            }
            // With no control bound, for example after ClearHandle, the message gets default
            // processing.
            if (C == null) return WinApi.DefWindowProc(hWnd, Msg, wParam, lParam);
            return C.MainWndProc(Msg, wParam, lParam);
        }

        internal int MainWndProc(uint Msg, IntPtr wParam, IntPtr lParam)
        {
            // wParam is narrowed to int through long, so only its low 32 bits reach the handlers.
            TMessage Message = new TMessage(Msg, (int)(long)wParam, lParam);
            // An exception in any handler is reported to the application and does not escape into
            // the window procedure's caller. Result keeps whatever value it had before the throw.
            try
            {
                FWindowProc(ref Message);
            }
            catch (Exception E)
            {
                Forms.Unit.Application.HandleException(E);
            }
            return Message.Result;
        }

        //-- the window ------------------------------------------------------------------------

        [Browsable(false)]
        public uint Handle { [return: HWND] get { HandleNeeded(); return FHandle; } }

        /// <summary>
        /// Unlike Handle, this never makes the window.
        /// </summary>
        public bool HandleAllocated() => FHandle != 0;

        public void HandleNeeded()
        {
            if (FHandle != 0) return;
            // The parent's window is made first, because CreateParams passes the parent's handle
            // as WndParent.
            if (FParent != null) FParent.HandleNeeded();
            CreateHandle();
        }

        /// <summary>Makes the window, then the windows of the child controls.</summary>
        protected internal virtual void CreateHandle()
        {
            // A second call does nothing once a window exists.
            if (FHandle != 0) return;
            CreateWnd();
            // Only visible windowed children get windows now; hidden ones wait until UpdateShowing
            // or Handle asks for them. The loop iterates over a copy of the list.
            foreach (TWinControl C in FWinControls.ToArray())
                if (C.FVisible) C.HandleNeeded();
            // UpdateBounds reads back the position the window really got, and Realign then places
            // the aligned children in the new client area.
            UpdateBounds();
            Realign();
        }

        protected internal virtual void CreateParams(ref TCreateParams Params)
        {
            // The description is rebuilt from scratch, so an override that calls the base starts
            // from these defaults.
            Params = new TCreateParams();
            Params.Caption = FText;
            Params.Style = Const.WS_CHILD | WS_CLIPSIBLINGS;
            if ((FControlStyle & TControlStyle.csAcceptsControls) != 0) Params.Style |= WS_CLIPCHILDREN;
            if (!FEnabled) Params.Style |= Const.WS_DISABLED;
            // Only a child gets WS_VISIBLE at creation; a window without a parent stays hidden
            // until UpdateShowing shows it.
            if (FVisible && FParent != null) Params.Style |= Const.WS_VISIBLE;
            Params.X = FLeft; Params.Y = FTop; Params.Width = FWidth; Params.Height = FHeight;
            if (FParent != null) Params.WndParent = FParent.Handle;
            Params.WindowClass.style = 0;
            Params.WindowClass.lpfnWndProc = WinApi.DefWindowProc;
            Params.WindowClass.hbrBackground = 0;
            // The class name is the type's short name, so two types with the same short name in
            // different namespaces share one window class.
            Params.WinClassName = GetType().Name;
        }

        /// <summary>
        /// Registers the window class under WinClassName (with the procedure of all the library's
        /// windows; the class's own procedure, EDIT's for one, becomes DefWndProc) and makes the window.
        /// </summary>
        protected internal virtual void CreateWnd()
        {
            TCreateParams Params = new TCreateParams();
            CreateParams(ref Params);
            // A class description without a procedure falls back to DefWindowProc.
            FDefWndProc = Params.WindowClass.lpfnWndProc ?? WinApi.DefWindowProc;
            tagWNDCLASS Existing;
            bool Registered = WinApi.GetClassInfo(0, Params.WinClassName, out Existing);
            // A class that is missing, or registered with another procedure, is registered again
            // with InitProc so that its windows reach InitWndProc. An existing registration is
            // removed first.
            if (!Registered || Existing.lpfnWndProc != InitProc)
            {
                if (Registered) WinApi.UnregisterClass(Params.WinClassName, 0);
                Params.WindowClass.lpfnWndProc = InitProc;
                Params.WindowClass.lpszClassName = Params.WinClassName;
                WinApi.RegisterClass(Params.WindowClass);
            }
            // CreateWindowHandle sets CreationControl again itself, so an override of it that
            // calls the base still binds the handle.
            lock (Windows_) CreationControl = this;
            CreateWindowHandle(Params);
            // Clears CreationControl if no message consumed it, and makes sure the map entry
            // exists however the handle was bound.
            lock (Windows_) { if (CreationControl == this) CreationControl = null; if (FHandle != 0) Windows_[FHandle] = this; }
            // A failed creation leaves FHandle at 0 and raises EOutOfResources with the library's
            // message.
            if (FHandle == 0) throw new EOutOfResources(Elrevia.Delphi.System.Unit.bft(typeof(Consts.Unit), "Elrevia.Vcl.Consts:SWindowDCError"));
            // Sends the control's font to the new window with the redraw flag 0; font changes
            // later send 1.
            WinApi.SendMessage(FHandle, (uint)Messages.Unit.WM_SETFONT, (int)FFont.Handle, 0);
        }

        protected internal virtual void CreateWindowHandle([In] TCreateParams Params)
        {
            lock (Windows_) CreationControl = this;
            uint H;
            try
            {
                H = WinApi.CreateWindowEx(Params.ExStyle, Params.WinClassName, Params.Caption, Params.Style,
                    Params.X, Params.Y, Params.Width, Params.Height, Params.WndParent, 0, 0, Params.Param);
            }
            finally { lock (Windows_) if (CreationControl == this) CreationControl = null; }
            // If no message arrived during creation, InitWndProc never bound the handle, so it is
            // bound here. Otherwise FHandle already equals H.
            if (H != 0 && FHandle == 0) { lock (Windows_) Windows_[H] = this; }
            FHandle = H;
        }

        /// <summary>A control built on a predefined window class (EDIT, LISTBOX, BUTTON) takes that class's description.</summary>
        protected internal void CreateSubClass(ref TCreateParams Params, string ControlClassName)
        {
            // A null name, or a class GetClassInfo does not know, leaves Params unchanged. A known
            // class replaces the whole description, procedure included, and CreateWnd then keeps
            // that procedure as DefWndProc.
            if (ControlClassName == null) return;
            tagWNDCLASS C;
            if (WinApi.GetClassInfo(0, ControlClassName, out C)) Params.WindowClass = C;
        }

        /// <summary>The window's own procedure, which DefaultHandler hands messages to.</summary>
        [Browsable(false)]
        public WNDPROC DefWndProc { get { return FDefWndProc; } set { FDefWndProc = value; } }

        /// <summary>The handle, without making the window.</summary>
        [Browsable(false)]
        public uint WindowHandle { [return: HWND] get { return FHandle; } set { FHandle = value; } }

        /// <summary>
        /// Only destroys the window. The map entry and FHandle are cleared afterwards by
        /// ClearHandle.
        /// </summary>
        protected internal virtual void DestroyWnd()
        {
            uint H = FHandle;
            if (H == 0) return;
            WinApi.DestroyWindow(H);
        }

        internal void DestroyHandle()
        {
            if (FHandle == 0) return;
            // The children's windows are destroyed first, depth first, before their parent's
            // window.
            foreach (TWinControl C in FWinControls) C.DestroyHandle();
            DestroyWnd();
            ClearHandle();
        }

        void ClearHandle()
        {
            // Removes the entry under the same lock InitWndProc uses. FShowing is reset so a later
            // UpdateShowing calls ShowWindow again.
            lock (Windows_) Windows_.Remove(FHandle);
            FHandle = 0;
            FShowing = false;
        }

        public void RecreateWnd()
        {
            // Does nothing without a window. Otherwise the window is rebuilt from the current
            // CreateParams and shown again if the control is showing.
            if (FHandle == 0) return;
            DestroyHandle();
            HandleNeeded();
            UpdateShowing();
        }

        public void WMNCDestroy(ref TWMNoParams Message)
        {
            // Default processing runs first. Children whose handles IsWindow no longer accepts
            // were destroyed along with this window, so their handles are cleared without a
            // DestroyWindow call.
            DefaultHandler(ref Message.OriginalMessage);
            foreach (TWinControl C in FWinControls) if (C.FHandle != 0 && WinApi.IsWindow(C.FHandle) == 0) C.ClearHandle();
            ClearHandle();
        }

        /// <summary>
        /// Adapter that lets typed handlers reach the object overload below.
        /// </summary>
        void DefaultHandler(ref TMessage Message) { object O = Message; DefaultHandler(ref O); }

        /// <summary>What the window's own procedure does with a message no handler took.</summary>
        public override void DefaultHandler(ref object Message)
        {
            TMessage M = Messages.Unit.UnwrapMessage(Message);
            if (M == null) return;
            // Without a window, the inherited handler applies.
            if (FHandle == 0) { base.DefaultHandler(ref Message); return; }
            // FText is taken from the string in lParam before the class procedure sees it, and
            // becomes "" when PtrToStringAuto returns null.
            if (M.Msg == Messages.Unit.WM_SETTEXT) FText = Marshal.PtrToStringAuto(M.LParam) ?? "";
            M.Result = WinApi.CallWindowProc(FDefWndProc, FHandle, M.Msg, (IntPtr)M.WParam, M.LParam);
            // CM_TEXTCHANGED follows only after the window has taken the text, so CMTextChanged
            // sees the two already equal.
            if (M.Msg == Messages.Unit.WM_SETTEXT) Perform((uint)Unit.CM_TEXTCHANGED, 0, 0);
        }


        /// <summary>Mouse messages over a child control without a window go to that control.</summary>
        protected internal override void WndProc(ref TMessage Message)
        {
            uint Msg = Message.Msg;
            // The range runs from WM_MOUSEMOVE to WM_MOUSELAST, but the wheel is left out and
            // stays with this window. A message that IsControlMouseMsg hands to a child without a
            // window never reaches the base handler.
            if (Msg >= Messages.Unit.WM_MOUSEMOVE && Msg <= WM_MOUSELAST && Msg != Messages.Unit.WM_MOUSEWHEEL && IsControlMouseMsg(Message)) return;
            if (Msg == Messages.Unit.WM_SETFOCUS)
            {
                // The form learns of the focus here, before the control's own handler; a control
                // that takes WM_SETFOCUS in its own WndProc (the grid's editor) reports itself.
                Forms.TCustomForm F = Forms.Unit.GetParentForm(this);
                // When the form refuses the focus change, the message stops here.
                if (F != null && F != this && !F.SetFocusedControl(this)) return;
            }
            base.WndProc(ref Message);
        }

        internal bool IsControlMouseMsg(TMessage Message)
        {
            // The control holding the capture is used only when it is a direct child of this
            // control. Otherwise the child under the point is used.
            TControl Target = Unit.GetCaptureControl();
            if (Target != null && Target.FParent != this) Target = null;
            // Each half of lParam is read as a signed 16-bit value. For 0x00140032, X is 50 and Y
            // is 20.
            int X = (short)(long)Message.LParam, Y = (short)((long)Message.LParam >> 16);
            if (Target == null)
                Target = ControlAtPos(TPoint.Create(X, Y), false, false);
            // A windowed child gets its own window's message, so false lets normal processing
            // continue.
            if (Target == null || Target is TWinControl) return false;
            // Converts to the child's coordinates and repacks the result as 16-bit halves. With X
            // 50 and Left 30 the child gets 20; with X 10 it gets -20, stored as 0xFFEC, which the
            // same short cast reads back as -20.
            IntPtr P = (IntPtr)(((ushort)(X - Target.FLeft)) | ((ushort)(Y - Target.FTop) << 16));
            TMessage M = new TMessage(Message.Msg, Message.WParam, P);
            Target.FWindowProc(ref M);
            Message.Result = M.Result;
            return true;
        }

        /// <summary>The topmost visible child control at the point (client coordinates).</summary>
        public TControl ControlAtPos(TPoint Pos, bool AllowDisabled, bool AllowWinControls)
        {
            // Searches from the top of the z-order. A child's bounds are half-open, so a point at
            // Left + Width is already outside it.
            for (int I = FControls.Count - 1; I >= 0; I--)
            {
                TControl C = FControls[I];
                if (!AllowWinControls && C is TWinControl) continue;
                if (!C.FVisible || (!C.FEnabled && !AllowDisabled)) continue;
                if (Pos.X >= C.FLeft && Pos.X < C.FLeft + C.FWidth && Pos.Y >= C.FTop && Pos.Y < C.FTop + C.FHeight) return C;
            }
            return null;
        }

        //-- notifications reflected to the child control (CN_ = CN_BASE + the WM_ number) ---------

        /// <summary>Hands the message to the control of the window as its CN_ message; false when no control of the library owns it.</summary>
        internal bool DoControlMsg(uint ControlHandle, TMessage Message)
        {
            // Nothing is reflected when no control owns the handle, or when the notification names
            // this control itself.
            TWinControl C = Unit.FindControl(ControlHandle);
            if (C == null || C == this) return false;
            // The reflected number is the original message plus CN_BASE, and the child's result is
            // copied back.
            TMessage M = new TMessage(Message.Msg + (uint)Unit.CN_BASE, Message.WParam, Message.LParam);
            C.FWindowProc(ref M);
            Message.Result = M.Result;
            return true;
        }

        public void WMCommand(ref TWMCommand Message)
        {
            // WM_COMMAND names the sending control in Ctl; when no control takes it, the class
            // procedure handles it.
            if (!DoControlMsg(Message.Ctl, Message.OriginalMessage)) DefaultHandler(ref Message.OriginalMessage);
        }

        public void WMDrawItem(ref TWMDrawItem Message)
        {
            // WM_DRAWITEM names the item's window in hwndItem.
            if (!DoControlMsg(Message.DrawItemStruct.hwndItem, Message.OriginalMessage)) DefaultHandler(ref Message.OriginalMessage);
        }

        public void WMHScroll(ref TWMScroll Message)
        {
            // For scroll messages, lParam holds the scroll bar's handle.
            if (!DoControlMsg((uint)(long)Message.LParam, Message.OriginalMessage)) DefaultHandler(ref Message.OriginalMessage);
        }

        public void WMVScroll(ref TWMScroll Message)
        {
            if (!DoControlMsg((uint)(long)Message.LParam, Message.OriginalMessage)) DefaultHandler(ref Message.OriginalMessage);
        }

        //-- painting ----------------------------------------------------------------------------

        public void WMPaint(ref TWMPaint Message)
        {
            // A DC supplied with the message is painted into directly. Otherwise BeginPaint and
            // EndPaint bracket the painting, and DC is reset to 0 in the finally block.
            if (Message.DC != 0) { PaintHandler(Message); return; }
            tagPAINTSTRUCT PS;
            uint DC = WinApi.BeginPaint(FHandle, out PS);
            try
            {
                Message.DC = DC;
                PaintHandler(Message);
            }
            finally
            {
                Message.DC = 0;
                WinApi.EndPaint(FHandle, ref PS);
            }
        }

        public void PaintHandler(TWMPaint Message)
        {
            uint DC = Message.DC;
            // The window's own content is painted first, then the children without windows on top
            // of it.
            PaintWindow(DC);
            PaintControls(DC, null);
        }

        protected internal virtual void PaintWindow([HDC] uint DC)
        {
            // The base lets the class's own procedure paint, with the DC passed in wParam.
            TMessage M = new TMessage((uint)Messages.Unit.WM_PAINT, (int)DC, IntPtr.Zero);
            DefaultHandler(ref M);
        }

        /// <summary>Paints the visible child controls without a window, from First on, each at its place.</summary>
        public void PaintControls([HDC] uint DC, TControl First)
        {
            // If First is not a child, IndexOf gives -1, which Max turns into 0, so every child is
            // painted.
            int Start = First == null ? 0 : global::System.Math.Max(0, FControls.IndexOf(First));
            for (int I = Start; I < FControls.Count; I++)
            {
                TControl C = FControls[I];
                if (C is TWinControl || !C.FVisible) continue;
                // Saving and restoring the DC keeps one child's origin shift and clip region from
                // carrying over to the next.
                int Saved = WinApi.SaveDC(DC);
                try
                {
                    // The child paints in its own coordinates: the origin moves to its Left and
                    // Top, and drawing is clipped to its width and height.
                    Unit.MoveWindowOrg(DC, C.FLeft, C.FTop);
                    WinApi.IntersectClipRect(DC, 0, 0, C.FWidth, C.FHeight);
                    TMessage M = new TMessage((uint)Messages.Unit.WM_PAINT, (int)DC, IntPtr.Zero);
                    C.FWindowProc(ref M);
                }
                finally { WinApi.RestoreDC(DC, Saved); }
            }
        }

        public void WMEraseBkgnd(ref TMessage Message)
        {
            TRect R = ClientRect;
            // The brush colour is refreshed from FColor first, and a result of 1 reports the
            // background as erased.
            FBrush.Color = FColor;
            WinApi.FillRect((uint)Message.WParam, ref R, FBrush.Handle);
            Message.Result = 1;
        }

        public override void Invalidate()
        {
            // Does nothing without a window; the whole client area is invalidated and marked for
            // erasing.
            if (FHandle != 0) WinApi.InvalidateRect(FHandle, IntPtr.Zero, true);
        }

        public override void Update()
        {
            if (FHandle != 0) WinApi.UpdateWindow(FHandle);
        }

        [Browsable(false)]
        public TBrush Brush => FBrush;

        //-- children ----------------------------------------------------------------------------

        [Browsable(false)]
        public int ControlCount => FControls.Count;

        /// <summary>
        /// An index outside 0 to ControlCount - 1 throws, because it goes straight to the list
        /// indexer.
        /// </summary>
        public TControl get_Controls(int Index) => FControls[Index];

        public bool ContainsControl(TControl Control)
        {
            // Walks up the parent chain, so the result is true for this control itself and for any
            // depth of descendant.
            for (; Control != null; Control = Control.FParent) if (Control == this) return true;
            return false;
        }

        public virtual void InsertControl(TControl AControl)
        {
            AControl.FParent = this;
            // A new child goes on top of the z-order and at the end of the tab list.
            FControls.Add(AControl);
            if (AControl is TWinControl W) { FWinControls.Add(W); FTabList.Add(W); }
            AControl.ParentChanged();
            if (AControl is TWinControl W1 && W1.FHandle != 0 && WinApi.GetParent(W1.FHandle) == 0) W1.DestroyHandle(); // made without a parent (TCustomGroupBox measures its caption in its constructor): made again as a child
            // The child's window is made now only if this control already has one and the child is
            // visible; otherwise CreateHandle makes it later.
            if (AControl is TWinControl W2 && FHandle != 0 && W2.FVisible) W2.HandleNeeded();
            AControl.InvalidateControl(AControl.FVisible);
            Realign();
        }

        public virtual void RemoveControl(TControl AControl)
        {
            // A control that is not a child of this one is ignored.
            if (AControl.FParent != this) return;
            // Invalidated before it is unlinked, so the area it covered gets repainted.
            AControl.InvalidateControl(AControl.FVisible);
            if (AControl is TWinControl W)
            {
                W.DestroyHandle();
                FWinControls.Remove(W);
                FTabList.Remove(W);
            }
            FControls.Remove(AControl);
            AControl.FParent = null;
            Realign();
        }

        internal void ShowControl(TControl AControl) { if (FParent != null) FParent.ShowControl(this); }

        internal void SetZOrder(TControl C, bool TopMost)
        {
            // A control that is not a child is ignored. TopMost moves it to the end of the list,
            // where it is drawn last and hit first; otherwise it moves to index 0.
            if (!FControls.Remove(C)) return;
            if (TopMost) FControls.Add(C); else FControls.Insert(0, C);
            // The window order is changed too, with SWP_NOMOVE and SWP_NOSIZE keeping its position
            // and size.
            if (C is TWinControl W && W.FHandle != 0)
                WinApi.SetWindowPos(W.FHandle, TopMost ? 0u : 1u, 0, 0, 0, 0, WinApi.SWP_NOMOVE | WinApi.SWP_NOSIZE);
            C.InvalidateControl(C.FVisible);
        }

        protected internal override void GetChildren(TGetChildProc Proc, Component Root)
        {
            // Yields only the children owned by Root, in z-order, iterating over a copy so Proc
            // may change the list.
            foreach (TControl C in FControls.ToArray()) if (TComponentHelper.get_Owner(C) == Root) Proc(C);
        }

        protected internal override void SetChildOrder(Component Child, int Order)
        {
            // The position is taken after the removal and clamped to the end. With three children,
            // two remain after removal, so an Order of 5 puts the child at index 2, the top.
            if (Child is TControl C && FControls.Remove(C)) FControls.Insert(global::System.Math.Min(Order, FControls.Count), C);
        }

        //-- alignment ---------------------------------------------------------------------------

        internal void AlignControl(TControl AControl)
        {
            // While loading with no window, alignment is skipped; CreateHandle realigns once the
            // window exists.
            if ((ComponentState & TComponentState.csLoading) != 0 && FHandle == 0) return;
            Realign();
        }

        public void DisableAlign() { FAlignLevel++; }
        /// <summary>
        /// Only the EnableAlign that matches the outermost DisableAlign realigns.
        /// </summary>
        public void EnableAlign() { if (--FAlignLevel == 0) Realign(); }

        public void Realign()
        {
            // Alignment is skipped while it is disabled or already running.
            if (FAlignLevel > 0 || FAligning) return;
            TRect R = ClientRect;
            AdjustClientRect(ref R);
            FAligning = true;
            try { AlignControls(null, ref R); }
            finally { FAligning = false; }
        }

        protected internal virtual void AdjustClientRect(ref TRect Rect)
        {
            // Insets every side by BorderWidth. A client rect of 0,0,200,100 with a border of 4
            // becomes 4,4,196,96.
            int B = (int)FBorderWidth;
            Rect = TRect.Create(Rect.Left + B, Rect.Top + B, Rect.Right - B, Rect.Bottom - B);
        }

        /// <summary>Places the aligned children: top, bottom, left and right ones at the edges in turn, the client one in what is left.</summary>
        protected internal virtual void AlignControls(TControl AControl, ref TRect Rect)
        {
            // Each pass uses the rect left over from the previous pass, in z-order within the
            // pass. With 0,0,200,100, a top child 20 high gets 0,0,200,20; a left child 50 wide
            // then gets 0,20,50,80; a client child gets 50,20,150,80. Hidden children take no
            // space, and every client child gets the same remaining rect.
            TAlign[] Order = { TAlign.alTop, TAlign.alBottom, TAlign.alLeft, TAlign.alRight, TAlign.alClient };
            foreach (TAlign A in Order)
                foreach (TControl C in FControls.ToArray())
                {
                    if (C.FAlign != A || !C.FVisible) continue;
                    int W = Rect.Right - Rect.Left, H = Rect.Bottom - Rect.Top;
                    switch (A)
                    {
                        case TAlign.alTop: C.SetBounds(Rect.Left, Rect.Top, W, C.FHeight); Rect.Top += C.FHeight; break;
                        case TAlign.alBottom: C.SetBounds(Rect.Left, Rect.Bottom - C.FHeight, W, C.FHeight); Rect.Bottom -= C.FHeight; break;
                        case TAlign.alLeft: C.SetBounds(Rect.Left, Rect.Top, C.FWidth, H); Rect.Left += C.FWidth; break;
                        case TAlign.alRight: C.SetBounds(Rect.Right - C.FWidth, Rect.Top, C.FWidth, H); Rect.Right -= C.FWidth; break;
                        case TAlign.alClient: C.SetBounds(Rect.Left, Rect.Top, W, H); break;
                    }
                }
        }

        //-- bounds and showing -----------------------------------------------------------------

        public override void SetBounds(int ALeft, int ATop, int AWidth, int AHeight)
        {
            // Same bounds: nothing happens.
            if (FLeft == ALeft && FTop == ATop && FWidth == AWidth && FHeight == AHeight) return;
            bool Sized = FWidth != AWidth || FHeight != AHeight;
            FLeft = ALeft; FTop = ATop; FWidth = AWidth; FHeight = AHeight;
            // A window is moved without changing its z-order or activating it.
            if (FHandle != 0) WinApi.SetWindowPos(FHandle, 0, ALeft, ATop, AWidth, AHeight, WinApi.SWP_NOZORDER | WinApi.SWP_NOACTIVATE);
            // RequestAlign runs on every change, while this control's own children are realigned
            // only when its size changed; Resize is skipped while loading.
            RequestAlign();
            if (Sized) Realign();
            if ((ComponentState & TComponentState.csLoading) == 0) Resize();
        }

        protected internal override TRect GetClientRect()
        {
            // Without a window the base computes the rect; with one it comes from the window.
            if (FHandle == 0) return base.GetClientRect();
            TRect R;
            WinApi.GetClientRect(FHandle, out R);
            return R;
        }

        [Browsable(false)]
        public new TPoint ClientOrigin
        {
            get
            {
                // With a window, the screen position of the client area's top-left corner.
                if (FHandle == 0) return base.ClientOrigin;
                TPoint P = new TPoint();
                WinApi.ClientToScreen(FHandle, ref P);
                return P;
            }
        }

        /// <summary>The bounds after the window moved or was sized by someone else (the user, the stand-in).</summary>
        internal void UpdateBounds()
        {
            if (FHandle == 0) return;
            TRect R;
            // The window rect comes in screen coordinates. When the parent has a window, the
            // parent's client origin is subtracted: a window at 310,220 under an origin of 300,200
            // gets Left 10 and Top 20.
            WinApi.GetWindowRect(FHandle, out R);
            if (FParent != null && FParent.FHandle != 0)
            {
                TPoint P = new TPoint();
                WinApi.ClientToScreen(FParent.FHandle, ref P);
                R = TRect.Create(R.Left - P.X, R.Top - P.Y, R.Right - P.X, R.Bottom - P.Y);
            }
            bool Sized = FWidth != R.Right - R.Left || FHeight != R.Bottom - R.Top;
            FLeft = R.Left; FTop = R.Top; FWidth = R.Right - R.Left; FHeight = R.Bottom - R.Top;
            // Children are realigned and Resize is raised only when the size changed, not on a
            // move alone.
            if (Sized) { Realign(); Resize(); }
        }

        /// <summary>
        /// The bounds are read back from the window whenever it is sized or moved.
        /// </summary>
        public void WMSize(ref TWMSize Message) { UpdateBounds(); DefaultHandler(ref Message.OriginalMessage); }
        public void WMMove(ref TMessage Message) { UpdateBounds(); }
        public void WMWindowPosChanging(ref TWMWindowPosMsg Message) { DefaultHandler(ref Message.OriginalMessage); }
        public void WMWindowPosChanged(ref TWMWindowPosMsg Message) { DefaultHandler(ref Message.OriginalMessage); }

        /// <summary>Shows or hides the window as Showing (the control and all its parents visible) says.</summary>
        internal void UpdateShowing()
        {
            // Showing requires the control to be visible and its parent to be showing; a control
            // without a parent depends only on its own visibility.
            bool Show = FVisible && (FParent == null || FParent.FShowing);
            // A control about to show gets its window on demand.
            if (Show && FHandle == 0) HandleNeeded();
            if (FHandle == 0) return;
            // Nothing changes if the state is unchanged, so the children are only revisited when
            // this control's own state flips.
            if (FShowing == Show) return;
            FShowing = Show;
            WinApi.ShowWindow(FHandle, Show ? ShowCommand() : Const.SW_HIDE);
            foreach (TWinControl C in FWinControls.ToArray()) C.UpdateShowing();
            Perform((uint)Unit.CM_SHOWINGCHANGED, 0, 0);
        }

        /// <summary>
        /// Override point for the command ShowWindow uses when showing.
        /// </summary>
        internal virtual int ShowCommand() => Const.SW_SHOWNORMAL;

        public void CMShowingChanged(ref TMessage Message) { }

        public new void CMVisibleChanged(ref TMessage Message)
        {
            // Acts only when there is no parent, the parent has a window, or this control has one;
            // otherwise the change waits for CreateHandle.
            if (FParent == null || FParent.FHandle != 0 || FHandle != 0) UpdateShowing();
        }

        public new void CMEnabledChanged(ref TMessage Message)
        {
            // Keeps the window's enabled state in step with FEnabled.
            if (FHandle != 0) WinApi.EnableWindow(FHandle, FEnabled);
            Invalidate();
        }

        public new void CMColorChanged(ref TMessage Message)
        {
            FBrush.Color = FColor;
            // Every child is told the parent's colour changed.
            foreach (TControl C in FControls.ToArray()) C.Perform((uint)Unit.CM_PARENTCOLORCHANGED, 0, 0);
            Invalidate();
        }

        public new void CMFontChanged(ref TMessage Message)
        {
            // Resends the font with the redraw flag 1, then tells every child.
            if (FHandle != 0) WinApi.SendMessage(FHandle, (uint)Messages.Unit.WM_SETFONT, (int)FFont.Handle, 1);
            foreach (TControl C in FControls.ToArray()) C.Perform((uint)Unit.CM_PARENTFONTCHANGED, 0, 0);
            Invalidate();
        }

        public new void CMParentFontChanged(ref TCMParentFontChanged Message)
        {
            // Only a control that follows its parent's font reacts, and then passes the change on
            // to its own children.
            if (!FParentFont) return;
            ParentChanged();
            if (FHandle != 0) WinApi.SendMessage(FHandle, (uint)Messages.Unit.WM_SETFONT, (int)FFont.Handle, 1);
            foreach (TControl C in FControls.ToArray()) C.Perform((uint)Unit.CM_PARENTFONTCHANGED, 0, 0);
            Invalidate();
        }

        public new void CMTextChanged(ref TMessage Message)
        {
            // The text is written only when it differs from the window's, so the CM_TEXTCHANGED
            // that DefaultHandler sends after WM_SETTEXT does not start another round.
            if (FHandle != 0 && WinApi.Find(FHandle)?.Ctl.Text != FText) WinApi.SetWindowText(FHandle, FText);
            Invalidate();
        }

        public void CMCtl3DChanged(ref TMessage Message) { Invalidate(); }

        //-- focus and keys ----------------------------------------------------------------------

        public virtual bool CanFocus()
        {
            // The control and every ancestor must be visible and enabled.
            for (TControl C = this; C != null; C = C.FParent) if (!C.FVisible || !C.FEnabled) return false;
            return true;
        }

        /// <summary>
        /// False without a window.
        /// </summary>
        public bool Focused() => FHandle != 0 && WinApi.GetFocus() == FHandle;

        public virtual void SetFocus()
        {
            // A form decides which control gets the focus. Without one, the window is focused
            // directly, and Handle makes it if needed.
            Forms.TCustomForm F = Forms.Unit.GetParentForm(this);
            if (F != null) F.FocusControl(this);
            else if (CanFocus()) WinApi.SetFocus(Handle);
        }

        public void SelectNext(TWinControl CurControl, bool GoForward, bool CheckTabStop)
        {
            List<TWinControl> L = new List<TWinControl>();
            GetTabOrderList(L);
            if (L.Count == 0) return;
            int I = L.IndexOf(CurControl);
            for (int N = 0; N < L.Count; N++)
            {
                I = GoForward ? (I + 1) % L.Count : (I <= 0 ? L.Count - 1 : I - 1);
                TWinControl C = L[I];
                if (C != CurControl && C.CanFocus() && (!CheckTabStop || C.FTabStop)) { C.SetFocus(); return; }
            }
        }

        public void GetTabOrderList(List<TWinControl> List)
        {
            // Depth first: each child comes before its own children.
            foreach (TWinControl C in FTabList) { List.Add(C); C.GetTabOrderList(List); }
        }

        void IWinControl.CreateParams(ref TCreateParams Params) => CreateParams(ref Params);
        void IWinControl.FocusChanged(TWinControl NewFocusControl) { }

        public void WMSetFocus(ref TWMSetFocus Message)
        {
            DefaultHandler(ref Message.OriginalMessage);
        }

        public void WMKillFocus(ref TWMKillFocus Message) { DefaultHandler(ref Message.OriginalMessage); }

        public void CMEnter(ref TWMNoParams Message) { DoEnter(); }
        public void CMExit(ref TWMNoParams Message) { DoExit(); }
        protected internal virtual void DoEnter() { FOnEnter?.Invoke(this); }
        protected internal virtual void DoExit() { FOnExit?.Invoke(this); }

        protected internal virtual void KeyDown(ref ushort Key, TShiftState Shift) { FOnKeyDown?.Invoke(this, ref Key, Shift); }
        protected internal virtual void KeyUp(ref ushort Key, TShiftState Shift) { FOnKeyUp?.Invoke(this, ref Key, Shift); }
        protected internal virtual void KeyPress(ref char Key) { FOnKeyPress?.Invoke(this, ref Key); }

        public void WMKeyDown(ref TWMKey Message)
        {
            // The handler may change Key or zero it. A zeroed key stops the message, and the new
            // value is written back for later handlers.
            ushort Key = Message.CharCode;
            KeyDown(ref Key, Forms.Unit.KeyDataToShiftState(Message.KeyData));
            Message.CharCode = Key;
            if (Key == 0) return;
            DefaultHandler(ref Message.OriginalMessage);
        }

        public void WMKeyUp(ref TWMKey Message)
        {
            ushort Key = Message.CharCode;
            KeyUp(ref Key, Forms.Unit.KeyDataToShiftState(Message.KeyData));
            Message.CharCode = Key;
            if (Key != 0) DefaultHandler(ref Message.OriginalMessage);
        }

        public void WMChar(ref TWMKey Message)
        {
            // KeyPress may replace the character; '\0' keeps it from the class procedure.
            char Ch = (char)Message.CharCode;
            KeyPress(ref Ch);
            Message.CharCode = Ch;
            if (Ch != '\0') DefaultHandler(ref Message.OriginalMessage);
        }

        public void WMGetDlgCode(ref TWMNoParams Message) { DefaultHandler(ref Message.OriginalMessage); }
        public void WMSetCursor(ref TWMSetCursor Message) { DefaultHandler(ref Message.OriginalMessage); }
        public void CMDialogChar(ref TWMKey Message) { }
        public void CMWantSpecialKey(ref TMessage Message) { }

        //-- properties descendants publish -----------------------------------------------------

        protected internal bool TabStop { get { return FTabStop; } set { FTabStop = value; } }
        protected internal TTabOrder TabOrder { get { return (TTabOrder)FTabOrder; } set { FTabOrder = (int)value; } }
        /// <summary>
        /// An explicit value stops following the parent, so stored_Ctl3D then reports it as worth
        /// storing.
        /// </summary>
        protected internal bool Ctl3D { get { return FCtl3D; } set { FCtl3D = value; FParentCtl3D = false; Perform((uint)Unit.CM_CTL3DCHANGED, 0, 0); } }
        protected internal bool stored_Ctl3D() => !FParentCtl3D;
        protected internal bool ParentCtl3D { get { return FParentCtl3D; } set { FParentCtl3D = value; } }
        protected internal bool ParentBackground { get { return FParentBackground; } set { FParentBackground = value; } }
        protected internal bool stored_ParentBackground() => FParentBackground;
        /// <summary>
        /// A new width changes the client rect AdjustClientRect gives, so children are realigned
        /// and the control repainted.
        /// </summary>
        protected internal TBorderWidth BorderWidth { get { return FBorderWidth; } set { FBorderWidth = value; Realign(); Invalidate(); } }
        protected internal TImeMode ImeMode { get { return FImeMode; } set { FImeMode = value; } }
        /// <summary>
        /// null is stored as "".
        /// </summary>
        [TImeName] protected internal string ImeName { get { return FImeName; } set { FImeName = value ?? ""; } }
        /// <summary>
        /// Every edge is on by default.
        /// </summary>
        internal TBevelEdges FBevelEdges = TBevelEdges.beLeft | TBevelEdges.beTop | TBevelEdges.beRight | TBevelEdges.beBottom;
        internal TBevelKind FBevelKind;
        protected internal TBevelEdges BevelEdges { get { return FBevelEdges; } set { FBevelEdges = value; Invalidate(); } }
        protected internal TBevelKind BevelKind { get { return FBevelKind; } set { FBevelKind = value; Invalidate(); } }
        protected internal IDockManager DockManager { get { return FDockManager; } set { FDockManager = value; } }
        protected internal bool UseDockManager { get { return FUseDockManager; } set { FUseDockManager = value; } }
        protected internal bool DockSite { get { return FDockSite; } set { FDockSite = value; } }

        /// <summary>
        /// Each event and its get_ and set_ pair share one field; set_ replaces the whole delegate
        /// list, while add and remove change one handler.
        /// </summary>
        protected internal event TNotifyEvent OnEnter { add { FOnEnter += value; } remove { FOnEnter -= value; } }
        protected internal TNotifyEvent get_OnEnter() => FOnEnter;
        protected internal void set_OnEnter(TNotifyEvent Value) { FOnEnter = Value; }
        protected internal event TNotifyEvent OnExit { add { FOnExit += value; } remove { FOnExit -= value; } }
        protected internal TNotifyEvent get_OnExit() => FOnExit;
        protected internal void set_OnExit(TNotifyEvent Value) { FOnExit = Value; }
        protected internal event TKeyEvent OnKeyDown { add { FOnKeyDown += value; } remove { FOnKeyDown -= value; } }
        protected internal TKeyEvent get_OnKeyDown() => FOnKeyDown;
        protected internal void set_OnKeyDown(TKeyEvent Value) { FOnKeyDown = Value; }
        protected internal event TKeyEvent OnKeyUp { add { FOnKeyUp += value; } remove { FOnKeyUp -= value; } }
        protected internal TKeyEvent get_OnKeyUp() => FOnKeyUp;
        protected internal void set_OnKeyUp(TKeyEvent Value) { FOnKeyUp = Value; }
        protected internal event TKeyPressEvent OnKeyPress { add { FOnKeyPress += value; } remove { FOnKeyPress -= value; } }
        protected internal TKeyPressEvent get_OnKeyPress() => FOnKeyPress;
        protected internal void set_OnKeyPress(TKeyPressEvent Value) { FOnKeyPress = Value; }
        protected internal event TAlignInsertBeforeEvent OnAlignInsertBefore { add { FOnAlignInsertBefore += value; } remove { FOnAlignInsertBefore -= value; } }
        protected internal TAlignInsertBeforeEvent get_OnAlignInsertBefore() => FOnAlignInsertBefore;
        protected internal void set_OnAlignInsertBefore(TAlignInsertBeforeEvent Value) { FOnAlignInsertBefore = Value; }
        protected internal event TAlignPositionEvent OnAlignPosition { add { FOnAlignPosition += value; } remove { FOnAlignPosition -= value; } }
        protected internal TAlignPositionEvent get_OnAlignPosition() => FOnAlignPosition;
        protected internal void set_OnAlignPosition(TAlignPositionEvent Value) { FOnAlignPosition = Value; }
        protected internal event TDockDropEvent OnDockDrop { add { FOnDockDrop += value; } remove { FOnDockDrop -= value; } }
        protected internal TDockDropEvent get_OnDockDrop() => FOnDockDrop;
        protected internal void set_OnDockDrop(TDockDropEvent Value) { FOnDockDrop = Value; }
        protected internal event TDockOverEvent OnDockOver { add { FOnDockOver += value; } remove { FOnDockOver -= value; } }
        protected internal TDockOverEvent get_OnDockOver() => FOnDockOver;
        protected internal void set_OnDockOver(TDockOverEvent Value) { FOnDockOver = Value; }
        protected internal event TGetSiteInfoEvent OnGetSiteInfo { add { FOnGetSiteInfo += value; } remove { FOnGetSiteInfo -= value; } }
        protected internal TGetSiteInfoEvent get_OnGetSiteInfo() => FOnGetSiteInfo;
        protected internal void set_OnGetSiteInfo(TGetSiteInfoEvent Value) { FOnGetSiteInfo = Value; }
        protected internal event TUnDockEvent OnUnDock { add { FOnUnDock += value; } remove { FOnUnDock -= value; } }
        protected internal TUnDockEvent get_OnUnDock() => FOnUnDock;
        protected internal void set_OnUnDock(TUnDockEvent Value) { FOnUnDock = Value; }

        //-- metaclass ---------------------------------------------------------------------------

        [CLSCompliant(false), ComVisible(false)]
        public class jw : TControl.ControlClassInfo
        {
            /// <summary>
            /// The single instance, made by the static constructor.
            /// </summary>
            public static jw asg;

            /// <summary>
            /// Records TWinControl's type handle and takes ControlClassInfo.ash as its parent.
            /// </summary>
            public jw() { FInstanceTypeHandle = typeof(TWinControl).TypeHandle; FClassParent = ControlClassInfo.ash; }

            static jw()
            {
                asg = new jw();
                // Forces TWinControl's static constructor to run as well.
                RuntimeHelpers.RunClassConstructor(typeof(TWinControl).TypeHandle);
            }

            /// <summary>
            /// Makes a plain TWinControl owned by AOwner.
            /// </summary>
            public override object CreateInstance(Component AOwner) => new TWinControl(AOwner);
        }
    }

    /// <summary>A window control that paints itself on its canvas (Paint).</summary>
    public partial class TCustomControl : TWinControl
    {
        /// <summary>
        /// A TControlCanvas tied to this control; PaintWindow gives it a DC only while Paint runs.
        /// </summary>
        internal TCanvas FCanvas;

        static TCustomControl()
        {
            // Forces the static constructor of the Unit class to run before any TCustomControl is
            // used.
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TCustomControl(Component AOwner) : base(AOwner)
        {
            TControlCanvas C = new TControlCanvas();
            C.Control = this;
            FCanvas = C;
        }

        public override void Dispose()
        {
            // The canvas is freed only on the first Dispose, because the base sets Disposed_ after
            // this check.
            if (!Disposed_) FCanvas.Free();
            base.Dispose();
        }

        [Browsable(false)]
        public TCanvas Canvas => FCanvas;

        /// <summary>
        /// Empty hook; a descendant draws here on Canvas.
        /// </summary>
        protected internal virtual void Paint() { }

        protected internal override void PaintWindow([HDC] uint DC)
        {
            // The canvas is locked for the whole paint. Its handle is reset to 0 even when Paint
            // throws, so it never keeps a DC that EndPaint has released.
            FCanvas.Lock();
            try
            {
                FCanvas.Handle = DC;
                try { Paint(); }
                finally { FCanvas.Handle = 0; }
            }
            finally { FCanvas.Unlock(); }
        }

        [CLSCompliant(false), ComVisible(false)]
        public class CustomControlClassFactory : TWinControl.jw
        {
            /// <summary>
            /// Instance and atx refer to the same object.
            /// </summary>
            public static CustomControlClassFactory Instance;
            public static CustomControlClassFactory atx;

            /// <summary>
            /// Records TCustomControl's type handle and takes TWinControl's class info as its
            /// parent.
            /// </summary>
            public CustomControlClassFactory() { FInstanceTypeHandle = typeof(TCustomControl).TypeHandle; FClassParent = TWinControl.jw.asg; }

            static CustomControlClassFactory()
            {
                Instance = atx = new CustomControlClassFactory();
                RuntimeHelpers.RunClassConstructor(typeof(TCustomControl).TypeHandle);
            }

            /// <summary>
            /// Makes a plain TCustomControl owned by AOwner.
            /// </summary>
            public override object CreateInstance(Component AOwner) => new TCustomControl(AOwner);
        }
    }
}
