/*
 * Declares the grid's shared types: two internal structs that bundle drawing and cell-style data,
 * enums for editor style, draw state, options, scroll direction and grid state, and delegates for
 * extent, move and pick-list callbacks. Options exist twice, once as plain ordinals and once as a
 * bit-flag set.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.Grids
{
    /// <summary>
    /// Auto layout lets the runtime reorder these fields, so no code may rely on their memory order
    /// or pass the struct to native code through the marshaller.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    struct GridDrawCache
    {
        public TPoint[] PointsList;
        public int MaxStroke;
        public uint[] StrokeList;
        public TGridDrawInfo DrawInfo;
        public TRect Sel;
        public uint FrameFlags1;
        public uint FrameFlags2;
    }
    [StructLayout(LayoutKind.Auto)]
    struct CellStyle
    {
        public TColor OnColor;
        public TColor OffColor;
        public int[] CellBounds;
    }
    public enum TEditStyle : byte {
        esSimple = 0,
        esEllipsis = 1,
        esPickList = 2
    }
    public delegate int TGetExtentsFunc(int Index);
    /// <summary>
    /// Flags combine by OR, so a cell that is both selected and focused is 3.
    /// </summary>
    [Serializable, Flags]
    public enum TGridDrawState : byte
    {
        gdSelected = 1,
        gdFocused = 2,
        gdFixed = 4
    }
    /// <summary>
    /// Each ordinal n here matches the bit 1 &lt;&lt; n of the same name in TGridOptions, e.g.
    /// goEditing 10 becomes 1024.
    /// </summary>
    public enum TGridOption : byte
    {
        goFixedVertLine = 0,
        goFixedHorzLine = 1,
        goVertLine = 2,
        goHorzLine = 3,
        goRangeSelect = 4,
        goDrawFocusSelected = 5,
        goRowSizing = 6,
        goColSizing = 7,
        goRowMoving = 8,
        goColMoving = 9,
        goEditing = 10,
        goTabs = 11,
        goRowSelect = 12,
        goAlwaysShowEditor = 13,
        goThumbTracking = 14
    }
    /// <summary>
    /// Fifteen bits up to 16384 fit in the ushort, which leaves its top bit free.
    /// </summary>
    [Serializable, Flags]
    public enum TGridOptions : ushort
    {
        goFixedVertLine = 1,
        goFixedHorzLine = 2,
        goVertLine = 4,
        goHorzLine = 8,
        goRangeSelect = 16,
        goDrawFocusSelected = 32,
        goRowSizing = 64,
        goColSizing = 128,
        goRowMoving = 256,
        goColMoving = 512,
        goEditing = 1024,
        goTabs = 2048,
        goRowSelect = 4096,
        goAlwaysShowEditor = 8192,
        goThumbTracking = 16384
    }
    [Serializable, Flags]
    public enum TGridScrollDirection : byte
    {
        sdLeft = 1,
        sdRight = 2,
        sdUp = 4,
        sdDown = 8
    }
    public enum TGridState : byte
    {
        gsNormal = 0,
        gsSelecting = 1,
        gsRowSizing = 2,
        gsColSizing = 3,
        gsRowMoving = 4,
        gsColMoving = 5
    }
    public delegate void TMovedEvent(object Sender, int FromIndex, int ToIndex);
    public delegate void TOnGetPickListItems(int ACol, int ARow, TStrings Items);
}
