// Stands in for the Windows API (user32: windows, window classes, messages and the message queue,
// timers, focus, capture, cursor, scroll bars), which these machines do not have. Each window is a
// System.Windows.Forms control: a window handle is a number in the table below that maps to the
// control. Windows Forms (Mono) passes Win32-numbered messages to Control.WndProc; input and focus
// messages go on to the window procedure the library registered, and DefWindowProc gives such a
// message back to Windows Forms' own handling. WM_PAINT reaches the procedure from OnPaint, with
// BeginPaint handing out the Graphics of that paint. SendMessage calls the procedure at once;
// PostMessage queues the message for PeekMessage/GetMessage and DispatchMessage.
namespace Elrevia.Vcl.Windows
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl.Types;

    public partial class Unit
    {
        /// <summary>
        /// Keeps every window as an entry in one handle table that maps to a Windows Forms control,
        /// and carries messages through that table. Send calls a window's procedure at once, on the
        /// control's thread. PostMessage adds to one shared queue that PeekMessage and GetMessage
        /// drain, and timers are polled only when nothing queued matches. Route and Paint feed
        /// input, focus and paint from Windows Forms to the procedure, and DefWindowProc gives a
        /// message still in flight back to Windows Forms. Keys typed while posted messages wait are
        /// replayed by Pump afterwards.
        /// </summary>
        public const int VER_PLATFORM_WIN32_NT = 2;
        public const uint SWP_NOSIZE = 1, SWP_NOMOVE = 2, SWP_NOZORDER = 4, SWP_NOREDRAW = 8, SWP_NOACTIVATE = 0x10,
            SWP_SHOWWINDOW = 0x40, SWP_HIDEWINDOW = 0x80;
        public const int VK_TAB = 9, VK_RETURN = 13, VK_ESCAPE = 27, VK_SPACE = 32, VK_PRIOR = 33, VK_NEXT = 34, VK_END = 35,
            VK_HOME = 36, VK_LEFT = 37, VK_UP = 38, VK_RIGHT = 39, VK_DOWN = 40, VK_INSERT = 45, VK_DELETE = 46, VK_F2 = 113;
        public const int WM_KILLFOCUS = 8, WM_LBUTTONDOWN = 0x201, WM_LBUTTONDBLCLK = 0x203;
        public const int EM_SETRECTNP = 0xB4, EM_SCROLLCARET = 0xB7, EM_SETSEL = 0xB1, EM_CHARFROMPOS = 0xD7;
        public const uint ES_MULTILINE = 4;
        public const int DLGC_WANTTAB = 2;

        const uint WM_CREATE = 1, WM_DESTROY = 2, WM_MOVE = 3, WM_SIZE = 5, WM_SETFOCUS = 7, WM_SETREDRAW = 11,
            WM_SETTEXT = 12, WM_GETTEXT = 13, WM_GETTEXTLENGTH = 14, WM_PAINT = 15, WM_CLOSE = 0x10, WM_QUIT = 0x12,
            WM_ERASEBKGND = 0x14, WM_SETCURSOR = 0x20, WM_SETFONT = 0x30, WM_GETFONT = 0x31, WM_WINDOWPOSCHANGING = 0x46,
            WM_WINDOWPOSCHANGED = 0x47, WM_CONTEXTMENU = 0x7B, WM_NCCREATE = 0x81, WM_NCDESTROY = 0x82, WM_COMMAND = 0x111,
            WM_TIMER = 0x113, WM_HSCROLL = 0x114, WM_VSCROLL = 0x115, WM_CANCELMODE = 0x1F, WM_MOUSELEAVE = 0x2A3;

        /// <summary>One window: its control, class, procedure and state.</summary>
        internal sealed class Wnd
        {
            internal uint Handle, Parent, Style, ExStyle, Font, Background;
            internal int Id, UserData, Kind, Caret = -1;
            internal string ClassName;
            internal WNDPROC Proc;
            internal Control Ctl;
            internal Form Host;                 // a top-level frame around a predefined control
            internal Held Pending;              // the Windows Forms message being routed now
            internal PaintEventArgs Painting;
            internal bool Quiet;                // no notifications while the library changes it
            internal tagSCROLLINFO[] Scroll = new tagSCROLLINFO[2];
            internal ScrollBar[] Bars = new ScrollBar[2];
            internal Control Outer => (Control)Host ?? Ctl;
        }

        internal sealed class Held { internal Message M; internal bool Done; }

        sealed class TimerRec { internal uint Hwnd, Id, Elapse; internal int Due; internal TIMERPROC Proc; }

        static readonly Dictionary<uint, Wnd> Wnds = new Dictionary<uint, Wnd>();
        static readonly Dictionary<string, tagWNDCLASS> Classes = new Dictionary<string, tagWNDCLASS>(StringComparer.OrdinalIgnoreCase);
        static readonly List<tagMSG> Queue = new List<tagMSG>();
        // Keys typed while posted messages wait: Windows hands out a thread's posted messages before its later input.
        static readonly List<KeyValuePair<Wnd, Message>> Typed = new List<KeyValuePair<Wnd, Message>>();
        static bool Replaying;
        static readonly List<TimerRec> Timers = new List<TimerRec>();
        static uint NextHandle = 0x100;
        static uint FocusWnd, CaptureWnd;
        static int MessageTime;
        static uint LastError;

        static Unit()
        {
            AddClass("EDIT", 1, EditProc);
            AddClass("LISTBOX", 2, ListBoxProc);
            AddClass("BUTTON", 3, ButtonProc);
        }

        static void AddClass(string Name, int Kind, WNDPROC Proc) =>
            Classes[Name] = new tagWNDCLASS { lpszClassName = Name, Kind = Kind, lpfnWndProc = Proc, hbrBackground = 6 };

        internal static uint NewHandle() { lock (Wnds) return NextHandle++; }

        internal static Wnd Find(uint hWnd) { Wnd W; lock (Wnds) return Wnds.TryGetValue(hWnd, out W) ? W : null; }

        /// <summary>Windows Forms (and so the display) is needed only once there are windows.</summary>
        static bool AnyWindow() { lock (Wnds) return Wnds.Count > 0; }

        /// <summary>The window handle behind a Windows Forms handle (0 when it is none of ours).</summary>
        static uint HandleOf(IntPtr Native)
        {
            Control C = Native == IntPtr.Zero ? null : Control.FromChildHandle(Native);
            for (; C != null; C = C.Parent) if (C is IWnd) return ((IWnd)C).W.Handle;
            return 0;
        }

        /// <summary>The control of a window, for the library's own graphics code.</summary>
        internal static Control WindowControl(uint hWnd) => Find(hWnd)?.Ctl;

        // ---- window classes and windows ----

        public static ushort RegisterClass(tagWNDCLASS lpWndClass)
        {
            lock (Wnds)
            {
                if (string.IsNullOrEmpty(lpWndClass.lpszClassName) || Classes.ContainsKey(lpWndClass.lpszClassName)) { LastError = 1410; return 0; }
                Classes[lpWndClass.lpszClassName] = lpWndClass;
                return (ushort)(0xC000 + Classes.Count);
            }
        }

        /// <summary>
        /// The class is removed even while windows of it exist, and hInstance is ignored; Windows
        /// refuses to unregister a class that still has windows.
        /// </summary>
        public static LongBool UnregisterClass(string lpClassName, uint hInstance) { lock (Wnds) return Classes.Remove(lpClassName ?? ""); }

        public static LongBool GetClassInfo(uint hInstance, string lpClassName, out tagWNDCLASS lpWndClass)
        {
            lock (Wnds) return Classes.TryGetValue(lpClassName ?? "", out lpWndClass);
        }

        public static uint CreateWindowEx(uint dwExStyle, string lpClassName, string lpWindowName, uint dwStyle, int X, int Y,
            int nWidth, int nHeight, [HWND] uint hWndParent, uint hMenu, uint hInstance, IntPtr lpParam)
        {
            tagWNDCLASS C;
            if (!GetClassInfo(hInstance, lpClassName, out C)) { LastError = 1407; return 0; }
            Wnd W = new Wnd { Handle = NewHandle(), ClassName = C.lpszClassName, Kind = C.Kind, Proc = C.lpfnWndProc,
                Style = dwStyle, ExStyle = dwExStyle, Id = (int)hMenu, Background = C.hbrBackground };
            // A WS_CHILD window whose parent is not in the table becomes a top-level window here,
            // where Windows refuses to create a child window without a parent.
            bool Child = (dwStyle & Const.WS_CHILD) != 0 && Find(hWndParent) != null;
            W.Ctl = W.Kind == 1 ? new EditWnd(W) : W.Kind == 2 ? new ListWnd(W) : W.Kind == 3 ? new ButtonWnd(W)
                : Child ? (Control)new ChildWnd(W) : new FormWnd(W);
            lock (Wnds) Wnds[W.Handle] = W;
            SetupControl(W);
            if (lpWindowName != null) W.Ctl.Text = lpWindowName;
            // CW_USEDEFAULT gives a fixed place and size here (100, 100 and 400 by 300), where
            // Windows chooses them itself.
            if (X == Const.CW_USEDEFAULT) { X = 100; Y = 100; }
            if (nWidth == Const.CW_USEDEFAULT) { nWidth = 400; nHeight = 300; }
            W.Ctl.Visible = false;
            W.Ctl.Enabled = (dwStyle & Const.WS_DISABLED) == 0;
            Place(W, Child ? hWndParent : 0);
            W.Parent = Child ? hWndParent : 0;
            W.Outer.Bounds = new Rectangle(X, Y, nWidth, nHeight);
            // The answer to WM_NCCREATE is ignored, so creation goes on even when the procedure
            // returns 0, which makes CreateWindowEx fail on Windows.
            Send(W.Handle, WM_NCCREATE, IntPtr.Zero, lpParam);
            if (Send(W.Handle, WM_CREATE, IntPtr.Zero, lpParam) == -1) { DestroyWindow(W.Handle); return 0; }
            if ((dwStyle & Const.WS_VISIBLE) != 0) ShowWindow(W.Handle, Const.SW_SHOWNORMAL);
            return W.Handle;
        }

        /// <summary>
        /// Puts the control under its parent window, or makes it top-level; a predefined control gets
        /// a borderless frame of its own there.
        /// </summary>
        static void Place(Wnd W, uint Parent)
        {
            Wnd P = Find(Parent);
            if (P != null)
            {
                W.Ctl.Dock = DockStyle.None;
                W.Ctl.Parent = P.Ctl;
                if (W.Host != null) { Form H = W.Host; W.Host = null; W.Ctl.Bounds = H.Bounds; H.Dispose(); }
            }
            else if (!(W.Ctl is Form) && W.Host == null)
            {
                Form H = new Form { FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual,
                    TopMost = true, Bounds = W.Ctl.Bounds, Visible = false };
                W.Host = H;
                W.Ctl.Parent = H;
                W.Ctl.Dock = DockStyle.Fill;
                if (W.Ctl.Visible) H.Show();
            }
        }

        public static LongBool DestroyWindow([HWND] uint hWnd)
        {
            Wnd W = Find(hWnd);
            if (W == null) return false;
            Send(hWnd, WM_DESTROY, IntPtr.Zero, IntPtr.Zero);
            List<uint> Children = new List<uint>();
            lock (Wnds) foreach (Wnd C in Wnds.Values) if (C.Parent == hWnd) Children.Add(C.Handle);
            foreach (uint C in Children) DestroyWindow(C);
            Send(hWnd, WM_NCDESTROY, IntPtr.Zero, IntPtr.Zero);
            lock (Wnds) { Wnds.Remove(hWnd); Timers.RemoveAll(T => T.Hwnd == hWnd); }
            if (FocusWnd == hWnd) FocusWnd = 0;
            if (CaptureWnd == hWnd) CaptureWnd = 0;
            W.Outer.Dispose();
            if (W.Host != null) W.Ctl.Dispose();
            return true;
        }

        public static int IsWindow([HWND] uint hWnd) => Find(hWnd) != null ? 1 : 0;

        public static LongBool IsWindowVisible([HWND] uint hWnd)
        {
            for (Wnd W = Find(hWnd); W != null; W = Find(W.Parent))
                if ((W.Style & Const.WS_VISIBLE) == 0) return false;
            return Find(hWnd) != null;
        }

        public static LongBool IsWindowEnabled([HWND] uint hWnd) { Wnd W = Find(hWnd); return W != null && W.Ctl.Enabled; }

        public static LongBool EnableWindow([HWND] uint hWnd, LongBool bEnable)
        {
            Wnd W = Find(hWnd);
            if (W == null) return false;
            bool Was = W.Ctl.Enabled;
            // No WM_ENABLE is sent here, unlike Windows, which sends it whenever the enabled state
            // changes.
            W.Ctl.Enabled = bEnable;
            if (bEnable) W.Style &= ~Const.WS_DISABLED; else W.Style |= Const.WS_DISABLED;
            return !Was;
        }

        public static LongBool ShowWindow([HWND] uint hWnd, int nCmdShow)
        {
            Wnd W = Find(hWnd);
            if (W == null) return false;
            bool Was = (W.Style & Const.WS_VISIBLE) != 0;
            bool Show = nCmdShow != Const.SW_HIDE;
            // No WM_SHOWWINDOW is sent here, unlike Windows.
            if (Show) W.Style |= Const.WS_VISIBLE; else W.Style &= ~Const.WS_VISIBLE;
            W.Ctl.Visible = Show;
            if (W.Host != null) W.Host.Visible = Show;
            Form F = W.Outer as Form;
            if (F != null && Show)
                F.WindowState = nCmdShow == Const.SW_SHOWMAXIMIZED ? FormWindowState.Maximized
                    : nCmdShow == Const.SW_SHOWMINIMIZED || nCmdShow == Const.SW_MINIMIZE ? FormWindowState.Minimized : FormWindowState.Normal;
            return Was;
        }

        /// <summary>
        /// bRepaint is ignored here, where Windows skips repainting when it is false.
        /// </summary>
        public static LongBool MoveWindow([HWND] uint hWnd, int X, int Y, int nWidth, int nHeight, LongBool bRepaint) =>
            SetWindowPos(hWnd, 0, X, Y, nWidth, nHeight, SWP_NOZORDER | SWP_NOACTIVATE);

        /// <summary>
        /// Moves, sizes, shows or hides a window, sending WM_WINDOWPOSCHANGING (the procedure may
        /// change the values) and WM_WINDOWPOSCHANGED, whose default sends WM_MOVE and WM_SIZE.
        /// </summary>
        public static LongBool SetWindowPos([HWND] uint hWnd, [HWND] uint hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags)
        {
            Wnd W = Find(hWnd);
            if (W == null) return false;
            Rectangle B = W.Outer.Bounds;
            tagWINDOWPOS P = new tagWINDOWPOS { hwnd = hWnd, hwndInsertAfter = hWndInsertAfter, flags = uFlags,
                x = (uFlags & SWP_NOMOVE) != 0 ? B.X : X, y = (uFlags & SWP_NOMOVE) != 0 ? B.Y : Y,
                cx = (uFlags & SWP_NOSIZE) != 0 ? B.Width : cx, cy = (uFlags & SWP_NOSIZE) != 0 ? B.Height : cy };
            IntPtr Ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(tagWINDOWPOS)));
            try
            {
                Marshal.StructureToPtr(P, Ptr, false);
                Send(hWnd, WM_WINDOWPOSCHANGING, IntPtr.Zero, Ptr);
                P = (tagWINDOWPOS)Marshal.PtrToStructure(Ptr, typeof(tagWINDOWPOS));
                W.Outer.Bounds = new Rectangle(P.x, P.y, P.cx, P.cy);
                if ((P.flags & SWP_NOZORDER) == 0)
                {
                    // Only HWND_BOTTOM (1), HWND_TOP (0) and HWND_TOPMOST are acted on, and
                    // HWND_TOPMOST only brings the window to the front. HWND_NOTOPMOST or a window
                    // handle leaves the order as it is, where Windows would place the window after
                    // that window.
                    if (P.hwndInsertAfter == 1) W.Outer.SendToBack(); else if (P.hwndInsertAfter == 0 || P.hwndInsertAfter == 0xFFFFFFFF) W.Outer.BringToFront();
                }
                if ((P.flags & SWP_SHOWWINDOW) != 0) ShowWindow(hWnd, 8);
                if ((P.flags & SWP_HIDEWINDOW) != 0) ShowWindow(hWnd, Const.SW_HIDE);
                if (B.X == P.x && B.Y == P.y) P.flags |= 0x1000;         // SWP_NOCLIENTMOVE, as Windows marks it
                if (B.Width == P.cx && B.Height == P.cy) P.flags |= 0x800; // SWP_NOCLIENTSIZE
                Marshal.StructureToPtr(P, Ptr, false);
                Send(hWnd, WM_WINDOWPOSCHANGED, IntPtr.Zero, Ptr);
            }
            finally { Marshal.FreeHGlobal(Ptr); }
            return true;
        }

        [return: HWND]
        public static uint SetParent([HWND] uint hWndChild, [HWND] uint hWndNewParent)
        {
            Wnd W = Find(hWndChild);
            if (W == null) return 0;
            uint Old = W.Parent;
            Place(W, hWndNewParent);
            W.Parent = Find(hWndNewParent) != null ? hWndNewParent : 0;
            return Old;
        }

        [return: HWND]
        public static uint GetParent([HWND] uint hWnd) => Find(hWnd)?.Parent ?? 0;

        public static LongBool SetWindowText([HWND] uint hWnd, string lpString)
        {
            IntPtr S = Marshal.StringToHGlobalAuto(lpString ?? "");
            try { return Send(hWnd, WM_SETTEXT, IntPtr.Zero, S) != 0; }
            finally { Marshal.FreeHGlobal(S); }
        }

        public static int GetWindowLong([HWND] uint hWnd, int nIndex)
        {
            Wnd W = Find(hWnd);
            if (W == null) return 0;
            switch (nIndex)
            {
                case Const.GWL_STYLE: return (int)W.Style;
                case Const.GWL_EXSTYLE: return (int)W.ExStyle;
                case Const.GWL_ID: return W.Id;
                case Const.GWL_USERDATA: return W.UserData;
            }
            // Any other index, GWL_WNDPROC among them, reads as 0 here and SetWindowLong stores
            // nothing for it; on Windows, GWL_WNDPROC gets and replaces the window procedure.
            return 0;
        }

        public static int SetWindowLong([HWND] uint hWnd, int nIndex, int dwNewLong)
        {
            Wnd W = Find(hWnd);
            if (W == null) return 0;
            int Old = GetWindowLong(hWnd, nIndex);
            switch (nIndex)
            {
                case Const.GWL_STYLE: W.Style = (uint)dwNewLong; break;
                case Const.GWL_EXSTYLE: W.ExStyle = (uint)dwNewLong; break;
                case Const.GWL_ID: W.Id = dwNewLong; break;
                case Const.GWL_USERDATA: W.UserData = dwNewLong; break;
            }
            return Old;
        }

        public static LongBool GetWindowRect([HWND] uint hWnd, out TRect lpRect)
        {
            lpRect = default(TRect);
            Wnd W = Find(hWnd);
            if (W == null) return false;
            Control O = W.Outer;
            Rectangle R = O.Parent != null ? O.Parent.RectangleToScreen(O.Bounds) : O.Bounds;
            lpRect = TRect.Create(R.Left, R.Top, R.Right, R.Bottom);
            return true;
        }

        /// <summary>The client area: the control's, less the stand-in's scroll bars.</summary>
        public static LongBool GetClientRect([HWND] uint hWnd, out TRect lpRect)
        {
            lpRect = default(TRect);
            Wnd W = Find(hWnd);
            if (W == null) return false;
            Size S = W.Ctl.ClientSize;
            lpRect = TRect.Create(0, 0, S.Width - (Shown(W.Bars[1]) ? W.Bars[1].Width : 0), S.Height - (Shown(W.Bars[0]) ? W.Bars[0].Height : 0));
            return true;
        }

        static bool Shown(Control C) => C != null && C.Visible;

        public static LongBool ClientToScreen([HWND] uint hWnd, ref TPoint lpPoint)
        {
            Wnd W = Find(hWnd);
            if (W == null) return false;
            Point P = W.Ctl.PointToScreen(new Point(lpPoint.X, lpPoint.Y));
            lpPoint = TPoint.Create(P.X, P.Y);
            return true;
        }

        public static LongBool ScreenToClient([HWND] uint hWnd, ref TPoint lpPoint)
        {
            Wnd W = Find(hWnd);
            if (W == null) return false;
            Point P = W.Ctl.PointToClient(new Point(lpPoint.X, lpPoint.Y));
            lpPoint = TPoint.Create(P.X, P.Y);
            return true;
        }

        /// <summary>Converts the rectangle from one window's client coordinates to another's (0 is the screen).</summary>
        public static int MapWindowPoints([HWND] uint hWndFrom, [HWND] uint hWndTo, ref TRect lpPoints, uint cPoints)
        {
            TPoint O = TPoint.Create(0, 0), T = TPoint.Create(0, 0);
            if (hWndFrom != 0) ClientToScreen(hWndFrom, ref O);
            if (hWndTo != 0) ClientToScreen(hWndTo, ref T);
            int DX = O.X - T.X, DY = O.Y - T.Y;
            lpPoints = lpPoints.GetOffset(DX, DY);
            if (cPoints == 1) { lpPoints.Right -= DX; lpPoints.Bottom -= DY; }
            return (DY << 16) | (DX & 0xFFFF);
        }

        public static LongBool AdjustWindowRectEx(ref TRect lpRect, uint dwStyle, LongBool bMenu, uint dwExStyle)
        {
            int B = ((dwStyle & Const.WS_THICKFRAME) != 0 ? 4 : (dwStyle & (Const.WS_BORDER | Const.WS_DLGFRAME)) != 0 ? 1 : 0)
                + ((dwExStyle & Const.WS_EX_CLIENTEDGE) != 0 ? 2 : 0);
            lpRect = TRect.Create(lpRect.Left - B, lpRect.Top - B - ((dwStyle & Const.WS_CAPTION) == Const.WS_CAPTION ? SystemInformation.CaptionHeight : 0)
                - (bMenu ? SystemInformation.MenuHeight : 0), lpRect.Right + B, lpRect.Bottom + B);
            return true;
        }

        public static LongBool InvalidateRect([HWND] uint hWnd, ref TRect lpRect, LongBool bErase)
        {
            Wnd W = Find(hWnd);
            if (W == null) return false;
            // bErase is ignored here: Paint sends WM_ERASEBKGND before every WM_PAINT, where
            // Windows does so only when the invalidated area was marked for erasing.
            W.Ctl.Invalidate(new Rectangle(lpRect.Left, lpRect.Top, lpRect.Width, lpRect.Height));
            return true;
        }

        /// <summary>The whole client area; lpRect must be IntPtr.Zero.</summary>
        public static LongBool InvalidateRect([HWND] uint hWnd, IntPtr lpRect, LongBool bErase)
        {
            Wnd W = Find(hWnd);
            if (W == null) return false;
            W.Ctl.Invalidate();
            return true;
        }

        // Windows Forms keeps no update region that could be made smaller, so validating changes nothing.
        public static LongBool ValidateRect([HWND] uint hWnd, ref TRect lpRect) => Find(hWnd) != null;

        public static LongBool ValidateRect([HWND] uint hWnd, IntPtr lpRect) => Find(hWnd) != null;

        public static LongBool UpdateWindow([HWND] uint hWnd)
        {
            Wnd W = Find(hWnd);
            if (W == null) return false;
            W.Ctl.Update();
            return true;
        }

        /// <summary>The contents are not moved: the clip rectangle is painted anew at the new offset.</summary>
        public static int ScrollWindowEx([HWND] uint hWnd, int dx, int dy, ref TRect prcScroll, ref TRect prcClip, uint hrgnUpdate,
            IntPtr prcUpdate, uint flags)
        {
            InvalidateRect(hWnd, ref prcClip, true);
            // The return is always SIMPLEREGION (2), and prcUpdate and hrgnUpdate are left
            // unfilled, where Windows fills them with the area uncovered by the scroll.
            return 2;
        }

        // ---- messages ----

        /// <summary>Calls the window's procedure, on the control's own thread.</summary>
        static int Send(uint hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
        {
            Wnd W = Find(hWnd);
            if (W == null || W.Proc == null) return 0;
            if (W.Ctl.IsHandleCreated && W.Ctl.InvokeRequired)
                return (int)W.Ctl.Invoke(new Func<uint, uint, IntPtr, IntPtr, int>(Send), hWnd, Msg, wParam, lParam);
            return W.Proc(hWnd, Msg, wParam, lParam);
        }

        public static int SendMessage([HWND] uint hWnd, uint Msg, int wParam, int lParam) => Send(hWnd, Msg, (IntPtr)wParam, (IntPtr)lParam);

        public static int SendMessage([HWND] uint hWnd, uint Msg, int wParam, IntPtr lParam) => Send(hWnd, Msg, (IntPtr)wParam, lParam);

        public static int SendMessage([HWND] uint hWnd, uint Msg, IntPtr wParam, IntPtr lParam) => Send(hWnd, Msg, wParam, lParam);

        public static int CallWindowProc(WNDPROC lpPrevWndFunc, [HWND] uint hWnd, uint Msg, int wParam, int lParam) =>
            lpPrevWndFunc != null ? lpPrevWndFunc(hWnd, Msg, (IntPtr)wParam, (IntPtr)lParam) : DefWindowProc(hWnd, Msg, wParam, lParam);

        public static int CallWindowProc(WNDPROC lpPrevWndFunc, [HWND] uint hWnd, uint Msg, IntPtr wParam, IntPtr lParam) =>
            lpPrevWndFunc != null ? lpPrevWndFunc(hWnd, Msg, wParam, lParam) : DefWindowProc(hWnd, Msg, wParam, lParam);

        public static LongBool PostMessage([HWND] uint hWnd, uint Msg, int wParam, int lParam)
        {
            if (hWnd != 0 && Find(hWnd) == null) return false;
            Point P = AnyWindow() ? Control.MousePosition : Point.Empty;
            lock (Queue) Queue.Add(new tagMSG { hwnd = hWnd, message = Msg, wParam = wParam, lParam = lParam,
                time = (uint)Environment.TickCount, pt = TPoint.Create(P.X, P.Y) });
            return true;
        }

        /// <summary>
        /// WM_QUIT joins the queue in order like any posted message, whereas Windows hands it out
        /// only once no other messages are waiting.
        /// </summary>
        public static void PostQuitMessage(int nExitCode) => PostMessage(0, WM_QUIT, nExitCode, 0);

        /// <summary>
        /// Lets Windows Forms handle what is waiting (input, painting), then takes the first queued
        /// message for the window (0: any) in the range (0, 0: any); WM_QUIT passes any filter. With
        /// nothing queued, a due timer gives WM_TIMER.
        /// </summary>
        public static LongBool PeekMessage(out tagMSG lpMsg, [HWND] uint hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg)
        {
            Pump();
            lock (Queue)
            {
                for (int I = 0; I < Queue.Count; I++)
                {
                    tagMSG M = Queue[I];
                    if (M.message == WM_QUIT || ((hWnd == 0 || M.hwnd == hWnd)
                        && (wMsgFilterMin == 0 && wMsgFilterMax == 0 || M.message >= wMsgFilterMin && M.message <= wMsgFilterMax)))
                    {
                        if ((wRemoveMsg & Const.PM_REMOVE) != 0) Queue.RemoveAt(I);
                        lpMsg = M;
                        MessageTime = (int)M.time;
                        return true;
                    }
                }
                int Now = Environment.TickCount;
                if (wMsgFilterMin == 0 && wMsgFilterMax == 0 || WM_TIMER >= wMsgFilterMin && WM_TIMER <= wMsgFilterMax)
                    foreach (TimerRec T in Timers)
                        if (Now - T.Due >= 0 && (hWnd == 0 || T.Hwnd == hWnd))
                        {
                            if ((wRemoveMsg & Const.PM_REMOVE) != 0) T.Due = Now + (int)T.Elapse;
                            lpMsg = new tagMSG { hwnd = T.Hwnd, message = WM_TIMER, wParam = (int)T.Id, time = (uint)Now };
                            MessageTime = Now;
                            return true;
                        }
            }
            lpMsg = default(tagMSG);
            return false;
        }

        /// <summary>Waits for a message; false when it is WM_QUIT.</summary>
        public static LongBool GetMessage(out tagMSG lpMsg, [HWND] uint hWnd, uint wMsgFilterMin, uint wMsgFilterMax)
        {
            while (!PeekMessage(out lpMsg, hWnd, wMsgFilterMin, wMsgFilterMax, Const.PM_REMOVE)) WaitMessage();
            return lpMsg.message != WM_QUIT;
        }

        /// <summary>Returns when a message is queued or a timer is due, meanwhile letting Windows Forms work.</summary>
        public static LongBool WaitMessage()
        {
            for (;;)
            {
                Pump();
                lock (Queue)
                {
                    if (Queue.Count > 0) return true;
                    int Now = Environment.TickCount;
                    foreach (TimerRec T in Timers) if (Now - T.Due >= 0) return true;
                }
                System.Threading.Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Hands the keys held back to their windows while no posted message waits, then lets Windows
        /// Forms handle what is waiting (input, painting).
        /// </summary>
        static void Pump()
        {
            if (!AnyWindow()) return;
            for (;;)
            {
                KeyValuePair<Wnd, Message> K;
                lock (Queue)
                {
                    if (Queue.Count > 0 || Typed.Count == 0) break;
                    K = Typed[0];
                    Typed.RemoveAt(0);
                }
                Message M = K.Value;
                Replaying = true;
                try { if (Find(K.Key.Handle) == K.Key && !Route(K.Key, ref M)) ((IWnd)K.Key.Ctl).Base(ref M); }
                finally { Replaying = false; }
            }
            Application.DoEvents();
        }

        // Windows Forms makes WM_CHAR from key input itself.
        public static LongBool TranslateMessage(ref tagMSG lpMsg) => false;

        public static int DispatchMessage(ref tagMSG lpMsg)
        {
            if (lpMsg.message == WM_TIMER)
            {
                uint H = lpMsg.hwnd, Id = (uint)lpMsg.wParam;
                TimerRec T;
                lock (Queue) T = Timers.Find(R => R.Hwnd == H && R.Id == Id);
                if (T != null && T.Proc != null) { T.Proc(lpMsg.hwnd, WM_TIMER, T.Id, (uint)Environment.TickCount); return 0; }
            }
            return Send(lpMsg.hwnd, lpMsg.message, (IntPtr)lpMsg.wParam, (IntPtr)lpMsg.lParam);
        }

        public static int GetMessageTime() => MessageTime;

        public static uint GetDoubleClickTime() => (uint)SystemInformation.DoubleClickTime;

        /// <summary>
        /// The default handling. A message that Windows Forms is delivering right now goes back to
        /// Windows Forms; others are handled here as Windows does.
        /// </summary>
        public static int DefWindowProc([HWND] uint hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
        {
            Wnd W = Find(hWnd);
            if (W == null) return 0;
            Held H = W.Pending;
            if (H != null && !H.Done && H.M.Msg == (int)Msg && Msg != WM_CLOSE)
            {
                H.Done = true;
                ((IWnd)W.Ctl).Base(ref H.M);
                return (int)(long)H.M.Result;
            }
            switch (Msg)
            {
                case WM_NCCREATE: return 1;
                case WM_CLOSE: DestroyWindow(hWnd); return 0;
                case WM_SETTEXT: W.Ctl.Text = Marshal.PtrToStringAuto(lParam) ?? ""; return 1;
                case WM_GETTEXT: return PutText(lParam, (int)wParam, W.Ctl.Text, true);
                case WM_GETTEXTLENGTH: return W.Ctl.Text.Length;
                case WM_SETFONT:
                    W.Font = (uint)(long)wParam;
                    if (W.Kind != 0 && GdiObject(W.Font) is Font) W.Ctl.Font = (Font)GdiObject(W.Font);
                    return 0;
                case WM_GETFONT: return (int)W.Font;
                case WM_ERASEBKGND:
                    if (W.Background == 0) return 0;
                    TRect R;
                    GetClientRect(hWnd, out R);
                    FillRect((uint)(long)wParam, ref R, W.Background <= 31 ? GetSysColorBrush((int)W.Background - 1) : W.Background);
                    return 1;
                case WM_WINDOWPOSCHANGED:
                    tagWINDOWPOS P = (tagWINDOWPOS)Marshal.PtrToStructure(lParam, typeof(tagWINDOWPOS));
                    // WM_MOVE carries the window's own position from WINDOWPOS, and WM_SIZE always
                    // has wParam 0 (SIZE_RESTORED). Windows gives the client area's corner in
                    // WM_MOVE and tells in WM_SIZE whether the window was maximized or minimized.
                    if ((P.flags & 0x1000) == 0) Send(hWnd, WM_MOVE, IntPtr.Zero, (IntPtr)MakeLong((ushort)P.x, (ushort)P.y));
                    if ((P.flags & 0x800) == 0)
                    {
                        Size S = W.Ctl.ClientSize;
                        Send(hWnd, WM_SIZE, IntPtr.Zero, (IntPtr)MakeLong((ushort)S.Width, (ushort)S.Height));
                    }
                    return 0;
                case WM_CANCELMODE: if (CaptureWnd == hWnd) ReleaseCapture(); return 0;
            }
            return 0;
        }

        public static int DefWindowProc([HWND] uint hWnd, uint Msg, int wParam, int lParam) => DefWindowProc(hWnd, Msg, (IntPtr)wParam, (IntPtr)lParam);

        /// <summary>Copies text into a message buffer of Max characters, with the terminator when Terminate.</summary>
        internal static int PutText(IntPtr Buffer, int Max, string S, bool Terminate)
        {
            if (Buffer == IntPtr.Zero || Max <= 0) return 0;
            S = S ?? "";
            int N = global::System.Math.Min(S.Length, Terminate ? Max - 1 : Max);
            byte[] B = Marshal.SystemDefaultCharSize == 1 ? global::System.Text.Encoding.Default.GetBytes(S.Substring(0, N))
                : global::System.Text.Encoding.Unicode.GetBytes(S.Substring(0, N));
            Marshal.Copy(B, 0, Buffer, B.Length);
            if (Terminate) Marshal.WriteInt16(Buffer, B.Length, 0);
            return N;
        }

        /// <summary>
        /// Hands a message that Windows Forms delivers to the window procedure (input, focus, cursor,
        /// close); true when it went there. Keys typed while posted messages wait are held back for Pump.
        /// </summary>
        internal static bool Route(Wnd W, ref Message M)
        {
            uint Msg = (uint)M.Msg;
            if (W == null || W.Proc == null || Find(W.Handle) != W) return false;
            bool Input = Msg >= 0x100 && Msg <= 0x109 || Msg >= 0x200 && Msg <= 0x20E || Msg == WM_MOUSELEAVE;
            if (!Input && Msg != WM_SETFOCUS && Msg != WM_KILLFOCUS && Msg != WM_SETCURSOR && Msg != WM_CONTEXTMENU && Msg != WM_CLOSE) return false;
            if (Msg <= 0x109 && Input && !Replaying)
                lock (Queue)
                    if (Queue.Count > 0 || Typed.Count > 0) { Typed.Add(new KeyValuePair<Wnd, Message>(W, M)); return true; }
            IntPtr WParam = M.WParam;
            if (!Input) WParam = (IntPtr)HandleOf(M.WParam);
            if (Msg == WM_SETFOCUS) FocusWnd = W.Handle;
            else if (Msg == WM_KILLFOCUS && FocusWnd == W.Handle) FocusWnd = 0;
            MessageTime = Environment.TickCount;
            Held Saved = W.Pending;
            W.Pending = new Held { M = M };
            try
            {
                int R = W.Proc(W.Handle, Msg, WParam, M.LParam);
                M = W.Pending.M;
                if (!W.Pending.Done) M.Result = (IntPtr)R;
            }
            finally { W.Pending = Saved; }
            return true;
        }

        /// <summary>Paints through the window procedure: WM_ERASEBKGND with the paint's DC, then WM_PAINT.</summary>
        internal static void Paint(Wnd W, PaintEventArgs E)
        {
            if (W.Proc == null || Find(W.Handle) != W) return;
            PaintEventArgs Saved = W.Painting;
            W.Painting = E;
            try
            {
                uint DC = NewDC(E.Graphics, W.Handle, false);
                Send(W.Handle, WM_ERASEBKGND, (IntPtr)DC, IntPtr.Zero);
                DeleteDC(DC);
                Send(W.Handle, WM_PAINT, IntPtr.Zero, IntPtr.Zero);
            }
            finally { W.Painting = Saved; }
        }

        /// <summary>
        /// A DC for painting: the Graphics of the paint under way (from OnPaint), or else one of the
        /// control's own.
        /// </summary>
        [return: HDC]
        public static uint BeginPaint([HWND] uint hWnd, out tagPAINTSTRUCT lpPaint)
        {
            // BeginPaint here neither validates the area nor sends WM_ERASEBKGND, and it leaves
            // fErase unset; Windows does both and sets fErase from the update region.
            lpPaint = default(tagPAINTSTRUCT);
            Wnd W = Find(hWnd);
            if (W == null) return 0;
            Rectangle R = W.Painting != null ? W.Painting.ClipRectangle : W.Ctl.ClientRectangle;
            lpPaint.hdc = W.Painting != null ? NewDC(W.Painting.Graphics, hWnd, false) : NewDC(W.Ctl.CreateGraphics(), hWnd, true);
            lpPaint.rcPaint = TRect.Create(R.Left, R.Top, R.Right, R.Bottom);
            return lpPaint.hdc;
        }

        public static LongBool EndPaint([HWND] uint hWnd, ref tagPAINTSTRUCT lpPaint) => DeleteDC(lpPaint.hdc);

        // ---- timers ----

        public static uint SetTimer([HWND] uint hWnd, uint nIDEvent, uint uElapse, TIMERPROC lpTimerFunc)
        {
            lock (Queue)
            {
                if (hWnd == 0) nIDEvent = NewHandle();
                Timers.RemoveAll(T => T.Hwnd == hWnd && T.Id == nIDEvent);
                // uElapse is used as given, where Windows raises an interval below
                // USER_TIMER_MINIMUM to that minimum; an elapse of 0 here makes the timer due at
                // every check.
                Timers.Add(new TimerRec { Hwnd = hWnd, Id = nIDEvent, Elapse = uElapse, Due = Environment.TickCount + (int)uElapse, Proc = lpTimerFunc });
            }
            return nIDEvent;
        }

        public static LongBool KillTimer([HWND] uint hWnd, uint uIDEvent)
        {
            lock (Queue) return Timers.RemoveAll(T => T.Hwnd == hWnd && T.Id == uIDEvent) > 0;
        }

        public static uint GetTickCount() => (uint)Environment.TickCount;

        // ---- focus, capture, cursor, keyboard ----

        [return: HWND]
        public static uint GetFocus() => FocusWnd;

        [return: HWND]
        public static uint SetFocus([HWND] uint hWnd)
        {
            uint Old = FocusWnd;
            Wnd W = Find(hWnd);
            // SetFocus(0) leaves the focus as it is here, where Windows takes the focus away so
            // that keys are ignored.
            if (W != null) { W.Ctl.Focus(); FocusWnd = hWnd; }
            return Old;
        }

        [return: HWND]
        public static uint GetCapture() => CaptureWnd;

        [return: HWND]
        public static uint SetCapture([HWND] uint hWnd)
        {
            uint Old = CaptureWnd;
            Wnd W = Find(hWnd);
            if (W != null) { W.Ctl.Capture = true; CaptureWnd = hWnd; }
            return Old;
        }

        public static LongBool ReleaseCapture()
        {
            Wnd W = Find(CaptureWnd);
            CaptureWnd = 0;
            if (W != null) W.Ctl.Capture = false;
            return true;
        }

        static readonly int[] CursorIds = { 32512, 32513, 32514, 32515, 32516, 32642, 32643, 32644, 32645, 32646, 32648, 32649, 32650, 32651 };
        static Cursor[] CursorList;
        static uint CurrentCursor = 32512;

        /// <summary>The system cursors only; the handle is the IDC_ number.</summary>
        public static uint LoadCursor(uint hInstance, int lpCursorName) => Array.IndexOf(CursorIds, lpCursorName) >= 0 ? (uint)lpCursorName : 0;

        public static uint SetCursor(uint hCursor)
        {
            if (CursorList == null)
                CursorList = new[] { Cursors.Default, Cursors.IBeam, Cursors.WaitCursor, Cursors.Cross, Cursors.UpArrow, Cursors.SizeNWSE,
                    Cursors.SizeNESW, Cursors.SizeWE, Cursors.SizeNS, Cursors.SizeAll, Cursors.No, Cursors.Hand, Cursors.AppStarting, Cursors.Help };
            uint Old = CurrentCursor;
            int I = Array.IndexOf(CursorIds, (int)hCursor);
            // A handle not in the list, 0 included, leaves the cursor unchanged, where
            // SetCursor(NULL) on Windows removes the cursor from the screen.
            if (I >= 0) { CurrentCursor = hCursor; Cursor.Current = CursorList[I]; }
            return Old;
        }

        /// <summary>The caret of the focused edit window, in its client coordinates.</summary>
        public static LongBool GetCaretPos(out TPoint lpPoint)
        {
            TextBox T = Find(FocusWnd)?.Ctl as TextBox;
            Point P = T == null ? Point.Empty : T.GetPositionFromCharIndex(global::System.Math.Min(T.SelectionStart, global::System.Math.Max(T.TextLength - 1, 0)));
            lpPoint = TPoint.Create(P.X, P.Y);
            return T != null;
        }

        public static LongBool GetCursorPos(out TPoint lpPoint)
        {
            Point P = Control.MousePosition;
            lpPoint = TPoint.Create(P.X, P.Y);
            return true;
        }

        /// <summary>Bit 15 set while the key is down (shift keys and mouse buttons).</summary>
        public static short GetKeyState(int nVirtKey)
        {
            Keys K = Control.ModifierKeys;
            MouseButtons B = Control.MouseButtons;
            bool Down = nVirtKey == 16 ? (K & Keys.Shift) != 0 : nVirtKey == 17 ? (K & Keys.Control) != 0 : nVirtKey == 18 ? (K & Keys.Alt) != 0
                : nVirtKey == 1 ? (B & MouseButtons.Left) != 0 : nVirtKey == 2 ? (B & MouseButtons.Right) != 0 : nVirtKey == 4 && (B & MouseButtons.Middle) != 0;
            // Only shift, control, alt and the three mouse buttons are read here; any other key
            // reads as up, and the low toggle bit is never set, unlike Windows.
            return (short)(Down ? -32768 : 0);
        }

        // One keyboard layout only.
        public static uint ActivateKeyboardLayout(uint hkl, uint Flags) => hkl;

        // No sound on these machines.
        public static LongBool MessageBeep(uint uType) => true;

        // ---- scroll bars: Windows Forms scroll bars at the right and bottom edge of the window ----

        public static LongBool GetScrollInfo([HWND] uint hWnd, int nBar, ref tagSCROLLINFO lpsi)
        {
            Wnd W = Find(hWnd);
            // Only SB_HORZ (0) and SB_VERT (1) are kept; SB_CTL (2), which Windows accepts for a
            // scroll-bar control, fails here.
            if (W == null || nBar < 0 || nBar > 1) return false;
            tagSCROLLINFO S = W.Scroll[nBar];
            if ((lpsi.fMask & Const.SIF_RANGE) != 0) { lpsi.nMin = S.nMin; lpsi.nMax = S.nMax; }
            if ((lpsi.fMask & Const.SIF_PAGE) != 0) lpsi.nPage = S.nPage;
            if ((lpsi.fMask & Const.SIF_POS) != 0) lpsi.nPos = S.nPos;
            if ((lpsi.fMask & Const.SIF_TRACKPOS) != 0) lpsi.nTrackPos = W.Bars[nBar] != null ? W.Bars[nBar].Value : S.nPos;
            return true;
        }

        public static int SetScrollInfo([HWND] uint hWnd, int nBar, ref tagSCROLLINFO lpsi, LongBool bRedraw)
        {
            Wnd W = Find(hWnd);
            if (W == null || nBar < 0 || nBar > 1) return 0;
            tagSCROLLINFO S = W.Scroll[nBar];
            if ((lpsi.fMask & Const.SIF_RANGE) != 0) { S.nMin = lpsi.nMin; S.nMax = lpsi.nMax; }
            if ((lpsi.fMask & Const.SIF_PAGE) != 0) S.nPage = lpsi.nPage;
            if ((lpsi.fMask & Const.SIF_POS) != 0) S.nPos = lpsi.nPos;
            int Top = S.nMax - global::System.Math.Max((int)S.nPage - 1, 0);
            S.nPos = global::System.Math.Max(S.nMin, global::System.Math.Min(S.nPos, global::System.Math.Max(Top, S.nMin)));
            W.Scroll[nBar] = S;
            if (W.Kind != 0) return S.nPos;
            ScrollBar B = W.Bars[nBar];
            if (B == null)
            {
                B = nBar == 1 ? (ScrollBar)new VScrollBar { Dock = DockStyle.Right } : new HScrollBar { Dock = DockStyle.Bottom };
                int Bar = nBar;
                B.Scroll += (Sender, E) => ScrollBarMoved(W, Bar, E);
                W.Bars[nBar] = B;
                W.Ctl.Controls.Add(B);
            }
            bool Show = S.nMax > S.nMin && (S.nPage == 0 || S.nPage <= S.nMax - S.nMin) || (lpsi.fMask & Const.SIF_DISABLENOSCROLL) != 0;
            B.Minimum = S.nMin;
            B.Maximum = global::System.Math.Max(S.nMax, S.nMin);
            B.LargeChange = global::System.Math.Max(1, (int)S.nPage);
            B.Value = S.nPos;
            B.Enabled = S.nMax > S.nMin;
            B.Visible = Show;
            return S.nPos;
        }

        static void ScrollBarMoved(Wnd W, int Bar, ScrollEventArgs E)
        {
            int[] Codes = { 0, 1, 2, 3, 5, 4, 6, 7, 8 };   // ScrollEventType order to SB_ codes
            int Code = Codes[(int)E.Type];
            if (Code == 5 || Code == 4) W.Scroll[Bar].nTrackPos = E.NewValue;
            E.NewValue = W.Scroll[Bar].nPos;                 // the window sets the position itself
            Send(W.Handle, Bar == 1 ? WM_VSCROLL : WM_HSCROLL, (IntPtr)MakeLong((ushort)Code, (ushort)W.Scroll[Bar].nTrackPos), IntPtr.Zero);
        }

        // ---- points and rectangles ----

        public static LongBool SetRect(out TRect lprc, int xLeft, int yTop, int xRight, int yBottom)
        {
            lprc = TRect.Create(xLeft, yTop, xRight, yBottom);
            return true;
        }

        public static LongBool InflateRect(ref TRect lprc, int dx, int dy)
        {
            lprc = TRect.Create(lprc.Left - dx, lprc.Top - dy, lprc.Right + dx, lprc.Bottom + dy);
            return true;
        }

        public static int MakeLong(ushort a, ushort b) => a | (b << 16);

        public static int MakeLParam(ushort l, ushort h) => MakeLong(l, h);

        public static TPoint SmallPointToPoint(TSmallPoint P) => TPoint.Create(P.x, P.y);

        public static TSmallPoint PointToSmallPoint(TPoint P) => TSmallPoint.Create((short)P.X, (short)P.Y);

        public static int PointToLParam(TPoint P) => MakeLong((ushort)P.X, (ushort)P.Y);
    }
}
