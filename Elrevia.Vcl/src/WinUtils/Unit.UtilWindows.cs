/*
 * Gives a method its own hidden window. AllocateHWnd registers the shared window class on first
 * use, creates a popup tool window and files the method in UtilMethods under the new handle.
 * UtilWndProc, the class's procedure, looks the handle up: a hit wraps the message in a TMessage,
 * calls the method and returns its Result; a miss falls to DefWindowProc. DeallocateHWnd drops the
 * entry and then destroys the window. Every access to the dictionary locks on it.
 */
namespace Elrevia.Vcl.WinUtils {
    using System;
    using System.Collections.Generic;
    using Elrevia.Vcl.Messages;

    /// <summary>A window procedure that is a method: it gets the message and sets its Result.</summary>
    public delegate void TWndMethod(ref TMessage Message);

    /// <summary>
    /// Utility windows: hidden windows whose messages go to a method (the clipboard's window, for
    /// one).
    /// </summary>
    public partial class Unit {
        const string UtilWindowClass = "TPUtilWindow";
        static readonly Dictionary<uint, TWndMethod> UtilMethods = new Dictionary<uint, TWndMethod>();
        static Elrevia.Vcl.Windows.WNDPROC UtilProc;

        static int UtilWndProc(uint hWnd, uint Msg, IntPtr wParam, IntPtr lParam) {
            TWndMethod Method;
            // The entry is only stored after CreateWindowEx returns, so messages sent while the
            // window is being created find no method and go to DefWindowProc.
            lock (UtilMethods) UtilMethods.TryGetValue(hWnd, out Method);
            if (Method == null) return Elrevia.Vcl.Windows.Unit.DefWindowProc(hWnd, Msg, wParam, lParam);
            // wParam passes through long to int, so anything above 32 bits is cut off.
            TMessage Message = new TMessage(Msg, (int)(long)wParam, lParam);
            Method(ref Message);
            return Message.Result;
        }

        /// <summary>A hidden window whose messages go to Method.</summary>
        [return: Elrevia.Vcl.Windows.HWND]
        public static uint AllocateHWnd(TWndMethod Method) {
            Elrevia.Vcl.Windows.tagWNDCLASS C;
            lock (UtilMethods)
                if (!Elrevia.Vcl.Windows.Unit.GetClassInfo(0, UtilWindowClass, out C)) {
                    UtilProc = UtilWndProc;
                    C = new Elrevia.Vcl.Windows.tagWNDCLASS();
                    C.lpszClassName = UtilWindowClass;
                    C.lpfnWndProc = UtilProc;
                    Elrevia.Vcl.Windows.Unit.RegisterClass(C);
                }
            uint Result = Elrevia.Vcl.Windows.Unit.CreateWindowEx(Elrevia.Vcl.Windows.Const.WS_EX_TOOLWINDOW, UtilWindowClass, "",
                Elrevia.Vcl.Windows.Const.WS_POPUP, 0, 0, 0, 0, 0, 0, 0, IntPtr.Zero);
            if (Method != null) lock (UtilMethods) UtilMethods[Result] = Method;
            return Result;
        }

        public static void DeallocateHWnd([Elrevia.Vcl.Windows.HWND] uint Wnd) {
            // Removing the entry first means messages raised during DestroyWindow reach
            // DefWindowProc, not a method whose owner is going away.
            lock (UtilMethods) UtilMethods.Remove(Wnd);
            Elrevia.Vcl.Windows.Unit.DestroyWindow(Wnd);
        }
    }
}
