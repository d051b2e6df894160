using System.Runtime.InteropServices;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.StdCtrls;

namespace Elrevia.Vcl.Grids
{
    /// <summary>The two source rectangles that XorRects clips against.</summary>
    [StructLayout(LayoutKind.Auto)]
    struct dp
    {
        public TRect R1;
        public TRect R2;
    }
    /// <summary>What AdjustSize inserts or removes: Amount cells at Index.</summary>
    [StructLayout(LayoutKind.Auto)]
    struct AdjustState
    {
        public int Index;
        public int Amount;
    }
    /// <summary>One scroll-bar message as ModifyScrollBar works it out.</summary>
    [StructLayout(LayoutKind.Auto)]
    struct ScrollState
    {
        public uint ScrollBar;
        public uint ScrollCode;
        public uint Pos;
        public int RTLFactor;
        public TGridDrawInfo DrawInfo;
        public TGridCoord MaxTopLeft;
    }
    /// <summary>The view before UpdateScrollRange changes the bars.</summary>
    [StructLayout(LayoutKind.Auto)]
    struct ScrollRangeState
    {
        public TScrollStyle OldScrollBars;
        public TGridCoord OldTopLeft;
        public TGridDrawInfo DrawInfo;
        public TGridCoord MaxTopLeft;
        public bool Updated;
    }
    /// <summary>A single column's width and the room for it, for the horizontal thumb.</summary>
    [StructLayout(LayoutKind.Auto)]
    struct ScrollPosState
    {
        public int ColWidth;
        public int GridSpace;
    }
    /// <summary>Counts and layout before ChangeSize.</summary>
    [StructLayout(LayoutKind.Auto)]
    struct SizeChangeState
    {
        public int OldColCount;
        public int OldRowCount;
        public TGridDrawInfo OldDrawInfo;
    }
    /// <summary>Layout and page sizes for the keyboard.</summary>
    [StructLayout(LayoutKind.Auto)]
    struct KeyNavState
    {
        public TGridDrawInfo DrawInfo;
        public int PageWidth;
        public int PageHeight;
    }
    /// <summary>The mouse position tested against the fixed lines.</summary>
    [StructLayout(LayoutKind.Auto)]
    struct HitPointState
    {
        public int X;
    }
    /// <summary>Whether GridRectToScreenRect counts the grid line in.</summary>
    [StructLayout(LayoutKind.Auto)]
    struct RectConvertState
    {
        public bool IncludeLine;
    }
    /// <summary>The filer DefineProperties hands to the stored tests.</summary>
    [StructLayout(LayoutKind.Auto)]
    struct DefinePropsState
    {
        public TFiler Filer;
    }
}
