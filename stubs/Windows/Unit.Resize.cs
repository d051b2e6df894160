// Stands in for the Windows API (user32): WM_SIZE when a window's client area changes size by any
// means, the user's resizing included (Windows sends it after every size change).
namespace Elrevia.Vcl.Windows
{
    using System;
    using System.Drawing;

    public partial class Unit
    {
        /// <summary>Tells the window procedure the new client size, once the window is in the table.</summary>
        internal static void Resized(Wnd W)
        {
            if (W.Proc == null || Find(W.Handle) != W) return;
            Size S = W.Ctl.ClientSize;
            Send(W.Handle, WM_SIZE, IntPtr.Zero, (IntPtr)MakeLong((ushort)S.Width, (ushort)S.Height));
        }
    }
}
