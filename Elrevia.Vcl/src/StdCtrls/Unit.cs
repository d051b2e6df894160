/*
 * Holds the message, notification, key and style numbers the StdCtrls classes send and test, plus
 * lookup tables that turn a property's ordinal value into style bits to OR into a window style. A
 * static constructor ties this unit's start-up to the Controls unit.
 */
using System.Runtime.CompilerServices;
using Elrevia.Vcl.Graphics;

namespace Elrevia.Vcl.StdCtrls
{
    /// <summary>
    /// The StdCtrls unit: the window styles its classes put together in CreateParams (tables indexed
    /// by a property's value), and the LB_/LBN_/WM_/VK_/WS_/SWP_ numbers the classes send and test.
    /// </summary>
    public partial class Unit
    {
        public const uint LB_DELETESTRING = 0x182, LB_RESETCONTENT = 0x184, LB_SETSEL = 0x185, LB_SETCURSEL = 0x186,
            LB_GETSEL = 0x187, LB_GETCURSEL = 0x188, LB_GETTOPINDEX = 0x18E, LB_FINDSTRING = 0x18F, LB_GETSELCOUNT = 0x190,
            LB_SETTABSTOPS = 0x192, LB_GETHORIZONTALEXTENT = 0x193, LB_SETHORIZONTALEXTENT = 0x194, LB_SETCOLUMNWIDTH = 0x195,
            LB_SETTOPINDEX = 0x197, LB_GETITEMRECT = 0x198, LB_SELITEMRANGE = 0x19B, LB_SETCARETINDEX = 0x19E, LB_GETCARETINDEX = 0x19F;
        /// <summary>
        /// List box messages return these instead of an index when they fail, so check for them
        /// before using a result as an index.
        /// </summary>
        public const int LB_ERR = -1, LB_ERRSPACE = -2;
        public const int LBN_SELCHANGE = 1, LBN_DBLCLK = 2;
        public const uint LBS_NOTIFY = 1, ODT_LISTBOX = 2, ODA_DRAWENTIRE = 1, CS_VREDRAW = 1, HWND_TOP = 0;
        public const int DT_VCENTER = 4, DT_SINGLELINE = 0x20, DT_NOPREFIX = 0x800;
        public const uint SWP_NOZORDER = 4, SWP_NOACTIVATE = 0x10;
        public const uint WS_BORDER = 0x800000, WS_HSCROLL = 0x100000, WS_VSCROLL = 0x200000, WS_EX_CLIENTEDGE = 0x200;
        public const uint WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202, WM_LBUTTONDBLCLK = 0x203;
        public const uint WM_CUT = 0x300, WM_PASTE = 0x302;
        public const int VK_BACK = 8, VK_RETURN = 13, VK_ESCAPE = 27;
        public const TColor clHighlight = TColor.clHighlight, clHighlightText = TColor.clHighlightText;

        // Edit and memo styles (ES_*).
        public static readonly uint[] BorderStyles = { 0, WS_BORDER };
        /// <summary>
        /// Index 1 yields the style bit and index 0 yields none; for example, Passwords[1] is 0x20.
        /// </summary>
        public static readonly uint[] Passwords = { 0, 0x20 };
        public static readonly uint[] ReadOnlys = { 0, 0x800 };
        public static readonly uint[] EditCharCases = { 0, 8, 0x10 };
        /// <summary>
        /// Reversed order: index 0 yields 0x100 and index 1 adds nothing.
        /// </summary>
        public static readonly uint[] HideSelections = { 0x100, 0 };
        public static readonly uint[] OEMConverts = { 0, 0x400 };
        public static readonly uint[] MemoWordWraps = { 0, 0x80 };
        /// <summary>[right to left, TAlignment]: left, right, centre.</summary>
        public static readonly uint[,] MemoAlignments = { { 0, 2, 1 }, { 2, 0, 1 } };
        /// <summary>
        /// Index 3 ORs both bits, 0x100000 | 0x200000 = 0x300000, so both scroll bars are
        /// requested.
        /// </summary>
        public static readonly uint[] ScrollBar = { 0, WS_HSCROLL, WS_VSCROLL, WS_HSCROLL | WS_VSCROLL };
        /// <summary>[right to left, TLeftRight]: BS_LEFTTEXT puts the caption left of the box.</summary>
        public static readonly uint[,] CheckBoxAlignments = { { 0x20, 0 }, { 0, 0x20 } };

        // List box styles (LBS_*).
        public static readonly uint[] ExtendSelects = { 0, 0x800 };
        public static readonly uint[] MultiSelects = { 0, 8 };
        /// <summary>
        /// Five entries, one per ordinal. Ordinals 0 and 3 add no bit, 1 and 4 give 0x10, and 2
        /// gives 0x20, so different values can map to the same style.
        /// </summary>
        public static readonly uint[] LBStyles = { 0, 0x10, 0x20, 0, 0x10 };
        public static readonly uint[] Sorteds = { 0, 2 };
        /// <summary>
        /// Reversed like HideSelections: ordinal 0 yields 0x100.
        /// </summary>
        public static readonly uint[] IntegralHeights = { 0x100, 0 };
        public static readonly uint[] MultiColumns = { 0, 0x200 };
        public static readonly uint[] Data = { 0, 0x2000 };
        public static readonly uint[] TabStops = { 0, 0x80 };
        public static readonly uint[] CSHREDRAW = { 0, 2 };

        /// <summary>
        /// When this type is first used, the Controls unit's class constructor also runs, so that
        /// unit is set up beforehand.
        /// </summary>
        static Unit()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Controls.Unit).TypeHandle);
        }
    }
}
