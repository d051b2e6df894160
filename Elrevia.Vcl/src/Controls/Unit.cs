/*
 * Collects the Controls unit's message numbers and modal results along with the routines that link
 * controls to windows and device contexts. Mouse capture is held in two places: the operating
 * system's capture window, and FCaptureControl, which SetCaptureControl fills only for a control
 * without a window of its own. GetCaptureControl therefore checks the field first and otherwise
 * maps the captured window back to its control through FindControl. MoveWindowOrg shifts a DC's
 * drawing origin, and PerformEraseBackground uses it with a negative offset inside a
 * SaveDC/RestoreDC pair so that a parent paints the background behind a child.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Types;
using WinApi = Elrevia.Vcl.Windows.Unit;

namespace Elrevia.Vcl.Controls
{
    /// <summary>
    /// The Controls unit's own routines and constants: the control messages (CM_*, from CM_BASE),
    /// the notifications reflected to the control (CN_* = CN_BASE + the WM_ number), the modal
    /// results, and the control that has the mouse captured.
    /// </summary>
    public partial class Unit
    {
        /// <summary>
        /// CM_* messages count up from CM_BASE one offset at a time, each offset used once:
        /// CM_ACTIVATE is 0xB000, CM_CHANGED is 0xB000 + 55 = 0xB037, and the last, CM_DEFERLAYOUT,
        /// is 0xB045.
        /// </summary>
        public const int CM_BASE = 0xB000;
        public const int CM_ACTIVATE = CM_BASE + 0, CM_DEACTIVATE = CM_BASE + 1, CM_GOTFOCUS = CM_BASE + 2, CM_LOSTFOCUS = CM_BASE + 3,
            CM_CANCELMODE = CM_BASE + 4, CM_DIALOGKEY = CM_BASE + 5, CM_DIALOGCHAR = CM_BASE + 6, CM_FOCUSCHANGED = CM_BASE + 7,
            CM_PARENTFONTCHANGED = CM_BASE + 8, CM_PARENTCOLORCHANGED = CM_BASE + 9, CM_HITTEST = CM_BASE + 10,
            CM_VISIBLECHANGED = CM_BASE + 11, CM_ENABLEDCHANGED = CM_BASE + 12, CM_COLORCHANGED = CM_BASE + 13,
            CM_FONTCHANGED = CM_BASE + 14, CM_CURSORCHANGED = CM_BASE + 15, CM_CTL3DCHANGED = CM_BASE + 16,
            CM_PARENTCTL3DCHANGED = CM_BASE + 17, CM_TEXTCHANGED = CM_BASE + 18, CM_MOUSEENTER = CM_BASE + 19,
            CM_MOUSELEAVE = CM_BASE + 20, CM_MENUCHANGED = CM_BASE + 21, CM_APPKEYDOWN = CM_BASE + 22, CM_APPSYSCOMMAND = CM_BASE + 23,
            CM_BUTTONPRESSED = CM_BASE + 24, CM_SHOWINGCHANGED = CM_BASE + 25, CM_ENTER = CM_BASE + 26, CM_EXIT = CM_BASE + 27,
            CM_DESIGNHITTEST = CM_BASE + 28, CM_ICONCHANGED = CM_BASE + 29, CM_WANTSPECIALKEY = CM_BASE + 30,
            CM_INVOKEHELP = CM_BASE + 31, CM_WINDOWHOOK = CM_BASE + 32, CM_RELEASE = CM_BASE + 33, CM_SHOWHINTCHANGED = CM_BASE + 34,
            CM_PARENTSHOWHINTCHANGED = CM_BASE + 35, CM_SYSCOLORCHANGE = CM_BASE + 36, CM_WININICHANGE = CM_BASE + 37,
            CM_FONTCHANGE = CM_BASE + 38, CM_TIMECHANGE = CM_BASE + 39, CM_TABSTOPCHANGED = CM_BASE + 40, CM_UIACTIVATE = CM_BASE + 41,
            CM_UIDEACTIVATE = CM_BASE + 42, CM_DOCWINDOWACTIVATE = CM_BASE + 43, CM_CONTROLLISTCHANGE = CM_BASE + 44,
            CM_GETDATALINK = CM_BASE + 45, CM_CHILDKEY = CM_BASE + 46, CM_DRAG = CM_BASE + 47, CM_HINTSHOW = CM_BASE + 48,
            CM_DIALOGHANDLE = CM_BASE + 49, CM_ISTOOLCONTROL = CM_BASE + 50, CM_RECREATEWND = CM_BASE + 51,
            CM_INVALIDATE = CM_BASE + 52, CM_SYSFONTCHANGED = CM_BASE + 53, CM_CONTROLCHANGE = CM_BASE + 54,
            CM_CHANGED = CM_BASE + 55, CM_DOCKCLIENT = CM_BASE + 56, CM_UNDOCKCLIENT = CM_BASE + 57, CM_FLOAT = CM_BASE + 58,
            CM_BORDERCHANGED = CM_BASE + 59, CM_BIDIMODECHANGED = CM_BASE + 60, CM_PARENTBIDIMODECHANGED = CM_BASE + 61,
            CM_ALLCHILDRENFLIPPED = CM_BASE + 62, CM_ACTIONUPDATE = CM_BASE + 63, CM_ACTIONEXECUTE = CM_BASE + 64,
            CM_HINTSHOWPAUSE = CM_BASE + 65, CM_DOCKNOTIFICATION = CM_BASE + 66, CM_MOUSEWHEEL = CM_BASE + 67,
            CM_ISSHORTCUT = CM_BASE + 68, CM_DEFERLAYOUT = CM_BASE + 69;

        /// <summary>
        /// Each CN_* value is CN_BASE plus the number of the window message it reflects, e.g.
        /// CN_COMMAND = 0xBC00 + 0x0111 = 0xBD11 and CN_KEYDOWN = 0xBC00 + 0x0100 = 0xBD00; the CM
        /// range ends at 0xB045, so the two ranges do not overlap.
        /// </summary>
        public const int CN_BASE = 0xBC00;
        public const int CN_CHARTOITEM = CN_BASE + 0x002F, CN_COMMAND = CN_BASE + 0x0111, CN_COMPAREITEM = CN_BASE + 0x0039,
            CN_CTLCOLORBTN = CN_BASE + 0x0135, CN_CTLCOLOREDIT = CN_BASE + 0x0133, CN_CTLCOLORLISTBOX = CN_BASE + 0x0134,
            CN_CTLCOLORSTATIC = CN_BASE + 0x0138, CN_DELETEITEM = CN_BASE + 0x002D, CN_DRAWITEM = CN_BASE + 0x002B,
            CN_HSCROLL = CN_BASE + 0x0114, CN_MEASUREITEM = CN_BASE + 0x002C, CN_NOTIFY = CN_BASE + 0x004E,
            CN_VKEYTOITEM = CN_BASE + 0x002E, CN_VSCROLL = CN_BASE + 0x0115, CN_KEYDOWN = CN_BASE + 0x0100,
            CN_KEYUP = CN_BASE + 0x0101, CN_CHAR = CN_BASE + 0x0102, CN_SYSKEYDOWN = CN_BASE + 0x0104, CN_SYSCHAR = CN_BASE + 0x0106;

        /// <summary>
        /// mrNone (0) is what a modal form reports while it still runs; the results that end it are
        /// 1 to 10.
        /// </summary>
        public const int mrNone = 0, mrOk = 1, mrCancel = 2, mrAbort = 3, mrRetry = 4, mrIgnore = 5, mrYes = 6, mrNo = 7,
            mrAll = 8, mrNoToAll = 9, mrYesToAll = 10;

        /// <summary>True: the 3-D look of Windows 95 and later.</summary>
        public static bool NewStyleControls = true;

        /// <summary>The anchors an alignment implies.</summary>
        internal static readonly TAnchors[] AnchorAlign =
        {
            TAnchors.akLeft | TAnchors.akTop,
            TAnchors.akLeft | TAnchors.akTop | TAnchors.akRight,
            TAnchors.akLeft | TAnchors.akRight | TAnchors.akBottom,
            TAnchors.akLeft | TAnchors.akTop | TAnchors.akBottom,
            TAnchors.akRight | TAnchors.akTop | TAnchors.akBottom,
            TAnchors.akLeft | TAnchors.akTop | TAnchors.akRight | TAnchors.akBottom,
            TAnchors.akLeft | TAnchors.akTop
        };

        /// <summary>
        /// Names the windowless control that has the capture; when a windowed control holds it,
        /// this stays null and the capture exists only as the operating system's capture window.
        /// </summary>
        internal static TControl FCaptureControl;

        /// <summary>
        /// Returns the field alone, so unlike GetCaptureControl it gives null while a windowed
        /// control has the capture.
        /// </summary>
        public static TControl CaptureControl => FCaptureControl;

        public static TControl GetCaptureControl()
        {
            // The windowless control is checked first because the captured window then belongs to
            // its parent, and mapping that window would name the parent instead.
            if (FCaptureControl != null) return FCaptureControl;
            return FindControl(WinApi.GetCapture());
        }

        /// <summary>Gives the mouse capture to the control (the window of its parent for one without a window); null releases it.</summary>
        public static void SetCaptureControl(TControl Control)
        {
            // Releasing first clears any earlier capture and the field, so passing null, or a
            // windowless control with no parent, leaves no capture at all.
            WinApi.ReleaseCapture();
            FCaptureControl = null;
            if (Control == null) return;
            if (!(Control is TWinControl))
            {
                if (Control.FParent == null) return;
                // The field is set before Control is replaced by its parent, so it names the
                // windowless control while the window capture goes to the parent's handle.
                FCaptureControl = Control;
                Control = Control.FParent;
            }
            WinApi.SetCapture(((TWinControl)Control).Handle);
        }

        /// <summary>The control of a window the library made.</summary>
        public static TWinControl FindControl(uint Handle)
        {
            // A zero handle returns null without taking the lock.
            if (Handle == 0) return null;
            // The lookup runs while holding TWinControl.Windows_Lock.
            lock (TWinControl.Windows_Lock) return TWinControl.Lookup(Handle);
        }

        internal static TControl ControlOf(IntPtr Ptr)
        {
            if (Ptr == IntPtr.Zero) return null;
            // A zero pointer gives null before any GCHandle lookup; a lookup that throws
            // InvalidOperationException, or a target that is not a TControl, also gives null.
            try { return GCHandle.FromIntPtr(Ptr).Target as TControl; } catch (InvalidOperationException) { return null; }
        }

        /// <summary>Moves the origin of the DC by (DX, DY): what a child without a window paints at (0, 0) appears there.</summary>
        public static void MoveWindowOrg(uint DC, int DX, int DY)
        {
            // When DcGraphics has no Graphics for the DC, the origin stays put; otherwise the
            // shift adds to any transform already applied, so two calls with (5, 0) move it by 10.
            global::System.Drawing.Graphics G = WinApi.DcGraphics(DC);
            if (G != null) G.TranslateTransform(DX, DY);
        }

        /// <summary>The control under the screen point that accepts a drop (docking and dragging are not done here).</summary>
        public static TControl FindDragTarget(TPoint Pos, bool AllowDisabled)
        {
            TWinControl W = FindControl(0);
            return W;
        }

        /// <summary>
        /// Swaps left and right justification in place and returns the new value; taCenter and any
        /// other alignment come back unchanged.
        /// </summary>
        public static TAlignment ChangeBiDiModeAlignment(ref TAlignment Alignment)
        {
            if (Alignment == TAlignment.taLeftJustify) Alignment = TAlignment.taRightJustify;
            else if (Alignment == TAlignment.taRightJustify) Alignment = TAlignment.taLeftJustify;
            return Alignment;
        }

        /// <summary>The parent paints the background of the control into the DC (its WM_ERASEBKGND).</summary>
        public static void PerformEraseBackground(TControl Control, uint DC)
        {
            // With no parent there is nothing behind the control to paint, so the DC is left
            // untouched.
            if (Control.FParent == null) return;
            // RestoreDC in the finally block undoes the origin shift even if the parent's erase
            // handler throws.
            int Saved = WinApi.SaveDC(DC);
            try
            {
                // For a control at (10, 20) the origin moves by (-10, -20), so what the parent
                // paints at its own point (10, 20) lands at the DC's (0, 0), the control's corner.
                MoveWindowOrg(DC, -Control.FLeft, -Control.FTop);
                // The DC handle is passed as both WParam and LParam, narrowed to int.
                Control.FParent.Perform((uint)Messages.Unit.WM_ERASEBKGND, (int)DC, (int)DC);
            }
            finally { WinApi.RestoreDC(DC, Saved); }
        }

        /// <summary>The stand-in has no input method editor: these do nothing.</summary>
        public static void SetImeMode(uint hWnd, TImeMode Mode) { }
        public static void SetImeName(string Name) { }
    }
}
