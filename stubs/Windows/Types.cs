// Stands in for the Windows API (windows.h): the handle attribute types, the callback types, the
// structs and the constants that the library uses. The functions are in Unit.*.cs; they run on
// System.Windows.Forms and System.Drawing (see Unit.cs).
namespace Elrevia.Delphi.Windows { }

namespace Elrevia.Vcl.Windows
{
    using System;
    using System.Runtime.InteropServices;
    using Elrevia.Vcl.Types;

    // The handle types: a handle is a number (int or uint) marked with one of these.
    [AttributeUsage(AttributeTargets.All)] public sealed class HWND : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HDC : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HFONT : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HPALETTE : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HMONITOR : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HRESULT : Attribute { }

    /// <summary>
    /// A window procedure. wParam and lParam are pointer-sized, so a message can carry a pointer
    /// on 64-bit; numbers travel in them unchanged.
    /// </summary>
    public delegate int WNDPROC([HWND] uint hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// idEvent is a uint in this stub, while the Windows TIMERPROC takes it as the pointer-sized
    /// UINT_PTR.
    /// </summary>
    public delegate void TIMERPROC([HWND] uint hWnd, uint Msg, uint idEvent, uint dwTime);

    [StructLayout(LayoutKind.Sequential)]
    public struct tagMSG
    {
        [HWND] public uint hwnd;
        public uint message;
        /// <summary>
        /// wParam and lParam are 32-bit ints here. The Windows MSG holds them as the pointer-sized
        /// WPARAM and LPARAM, as the WNDPROC above does, so they differ on 64-bit.
        /// </summary>
        public int wParam;
        public int lParam;
        public uint time;
        public TPoint pt;
    }

    /// <summary>
    /// A window class. Kind is the stand-in's own mark of the predefined class (EDIT, LISTBOX,
    /// BUTTON) a class was copied from through GetClassInfo, so that a class registered from that
    /// copy (a subclass) makes the same kind of control.
    /// </summary>
    public struct tagWNDCLASS
    {
        public uint style;
        public WNDPROC lpfnWndProc;
        public int cbClsExtra;
        public int cbWndExtra;
        public uint hInstance;
        public uint hIcon;
        public uint hCursor;
        public uint hbrBackground;
        public string lpszMenuName;
        public string lpszClassName;
        internal int Kind;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagPAINTSTRUCT
    {
        [HDC] public uint hdc;
        public int fErase;
        /// <summary>
        /// This stub ends after rcPaint. The Windows PAINTSTRUCT goes on with fRestore, fIncUpdate
        /// and a 32-byte reserved block.
        /// </summary>
        public TRect rcPaint;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagSCROLLINFO
    {
        public uint cbSize;
        public uint fMask;
        public int nMin;
        public int nMax;
        public uint nPage;
        public int nPos;
        public int nTrackPos;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagTEXTMETRIC
    {
        public int tmHeight;
        public int tmAscent;
        public int tmDescent;
        public int tmInternalLeading;
        public int tmExternalLeading;
        public int tmAveCharWidth;
        public int tmMaxCharWidth;
        public int tmWeight;
        public int tmOverhang;
        public int tmDigitizedAspectX;
        public int tmDigitizedAspectY;
        public char tmFirstChar;
        public char tmLastChar;
        public char tmDefaultChar;
        public char tmBreakChar;
        public byte tmItalic;
        public byte tmUnderlined;
        public byte tmStruckOut;
        public byte tmPitchAndFamily;
        public byte tmCharSet;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagLOGBRUSH
    {
        public uint lbStyle;
        public uint lbColor;
        /// <summary>
        /// lbHatch is an int here, while Windows declares it as the pointer-sized ULONG_PTR.
        /// </summary>
        public int lbHatch;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct tagLOGFONT
    {
        public int lfHeight;
        public int lfWidth;
        public int lfEscapement;
        public int lfOrientation;
        public int lfWeight;
        public byte lfItalic;
        public byte lfUnderline;
        public byte lfStrikeOut;
        public byte lfCharSet;
        public byte lfOutPrecision;
        public byte lfClipPrecision;
        public byte lfQuality;
        public byte lfPitchAndFamily;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string lfFaceName;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagDRAWITEMSTRUCT
    {
        public uint CtlType;
        public uint CtlID;
        public uint itemID;
        public uint itemAction;
        public uint itemState;
        [HWND] public uint hwndItem;
        [HDC] public uint hDC;
        public TRect rcItem;
        /// <summary>
        /// itemData is a uint here, while in Windows it is the pointer-sized ULONG_PTR.
        /// </summary>
        public uint itemData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagMEASUREITEMSTRUCT
    {
        public uint CtlType;
        public uint CtlID;
        public uint itemID;
        public uint itemWidth;
        public uint itemHeight;
        /// <summary>
        /// This is also a uint here, where Windows uses ULONG_PTR.
        /// </summary>
        public uint itemData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagWINDOWPOS
    {
        [HWND] public uint hwnd;
        [HWND] public uint hwndInsertAfter;
        public int x;
        public int y;
        public int cx;
        public int cy;
        public uint flags;
    }

    public class Const
    {
        public const int SB_HORZ = 0, SB_VERT = 1, SB_CTL = 2, SB_BOTH = 3;
        public const uint SIF_RANGE = 1, SIF_PAGE = 2, SIF_POS = 4, SIF_DISABLENOSCROLL = 8, SIF_TRACKPOS = 0x10;
        public const uint WS_OVERLAPPED = 0, WS_POPUP = 0x80000000, WS_CHILD = 0x40000000, WS_VISIBLE = 0x10000000,
            WS_DISABLED = 0x08000000, WS_CAPTION = 0x00C00000, WS_BORDER = 0x00800000, WS_DLGFRAME = 0x00400000,
            WS_VSCROLL = 0x00200000, WS_HSCROLL = 0x00100000, WS_THICKFRAME = 0x00040000;
        public const uint WS_EX_DLGMODALFRAME = 1, WS_EX_TOPMOST = 8, WS_EX_TOOLWINDOW = 0x80, WS_EX_CLIENTEDGE = 0x200;
        public const int GWL_STYLE = -16, GWL_EXSTYLE = -20, GWL_ID = -12, GWL_USERDATA = -21;
        public const int SW_HIDE = 0, SW_SHOWNORMAL = 1, SW_SHOWMINIMIZED = 2, SW_SHOWMAXIMIZED = 3, SW_MINIMIZE = 6, SW_RESTORE = 9;
        public const int CW_USEDEFAULT = unchecked((int)0x80000000);
        public const uint PM_NOREMOVE = 0, PM_REMOVE = 1;
        public const uint SRCCOPY = 0x00CC0020, PATCOPY = 0x00F00021, PATINVERT = 0x005A0049, DSTINVERT = 0x00550009,
            BLACKNESS = 0x00000042, WHITENESS = 0x00FF0062;
        public const int TRANSPARENT = 1, OPAQUE = 2;
        public const uint DT_CENTER = 1, DT_RIGHT = 2, DT_VCENTER = 4, DT_BOTTOM = 8, DT_WORDBREAK = 0x10,
            DT_SINGLELINE = 0x20, DT_CALCRECT = 0x400, DT_NOPREFIX = 0x800, DT_END_ELLIPSIS = 0x8000;
        public const uint ETO_OPAQUE = 2, ETO_CLIPPED = 4;
        public const int LOGPIXELSX = 88, LOGPIXELSY = 90;
    }
}
