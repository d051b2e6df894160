// Stands in for the Windows API (user32): the forms of the message functions that take a
// message's WParam as a number and its LParam as a pointer (the library's TMessage).
namespace Elrevia.Vcl.Windows
{
    using System;

    public partial class Unit
    {
        public static int DefWindowProc([HWND] uint hWnd, uint Msg, int wParam, IntPtr lParam) => DefWindowProc(hWnd, Msg, (IntPtr)wParam, lParam);
    }
}
