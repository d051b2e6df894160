/*
 * Declares menu types: internal state structs that carry iteration, merge, shortcut and owner-draw
 * values, a measuring interface, enums for find kind, animation, break, auto flags, popup
 * alignment and tracking button, and event delegates for drawing, measuring and change. The
 * structs use auto layout, so they serve managed code only and must not be marshalled to native
 * code.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.ImgList;
using Elrevia.Vcl.Controls;

namespace Elrevia.Vcl.Menus
{
    /// <summary>
    /// Internal, so only this assembly can use these values.
    /// </summary>
    internal enum MenuCursorKind : byte
    {
        crDisabled = 0,
        crClicked = 1,
        crShortCutMoved = 2,
        crShortCutFreed = 3
    }
    [StructLayout(LayoutKind.Auto)]
    struct MenuIterationState
    {
        /// <summary>
        /// IIndex is a byte, so it ranges from 0 to 255.
        /// </summary>
        public byte IIndex;
        public TIterator Func;
    }
    [StructLayout(LayoutKind.Auto)]
    struct MenuMergeState
    {
        public string LAvailable;
        public TStringList LBest;
        public TStringList DoneList;
        public int LBestCount;
        public TStringList LDoing;
        public string LBestAvailable;
    }
    [StructLayout(LayoutKind.Auto)]
    struct MenuShortCutState
    {
        public TMenuItemHolder ShortCutItem;
        public TShortCut ShortCut;
    }
    /// <summary>
    /// Bundles the canvas, rectangles, state, image list, glyph and saved brush color used in one
    /// owner-draw pass.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    struct MenuDrawContext
    {
        public bool WinXP;
        public TOwnerDrawState State;
        public TCanvas ACanvas;
        public bool TopLevel;
        public bool Selected;
        public TRect ARect;
        public TMenu ParentMenu;
        public TPopupAlignment Alignment;
        public TRect GlyphRect;
        public bool DrawGlyph;
        public bool DrawImage;
        public TCustomImageList ImageList;
        public TColor OldBrushColor;
        public TBitmap Glyph;
        public TRect SaveRect;
        public bool Win98Plus;
        public int DrawStyle;
        public bool Win2K;
    }
    public interface IMenuItem
    {
        /// <summary>
        /// Width and Height are ref, so the implementer reads the current size and writes back its
        /// own.
        /// </summary>
        void MeasureItem(TCanvas ACanvas, ref int Width, ref int Height);
    }
    public delegate void TAdvancedMenuDrawItemEvent(object Sender, TCanvas ACanvas, TRect ARect, TOwnerDrawState State);
    public enum TFindItemKind : byte
    {
        fkCommand = 0,
        fkHandle = 1,
        fkShortCut = 2
    }
    /// <summary>
    /// Declared without an access modifier, so the delegate is internal; it returns a bool for each
    /// menu item passed in.
    /// </summary>
    delegate bool TIterator(TMenuItem MenuItem);
    /// <summary>
    /// Here the singular TMenuAnimation holds bit flags and the plural TMenuAnimations holds
    /// ordinals, e.g. maNone is 16 in the first and 4 in the second.
    /// </summary>
    [Serializable, Flags]
    public enum TMenuAnimation : byte
    {
        maLeftToRight = 1,
        maRightToLeft = 2,
        maTopToBottom = 4,
        maBottomToTop = 8,
        maNone = 16
    }
    public enum TMenuAnimations : byte
    {
        maLeftToRight = 0,
        maRightToLeft = 1,
        maTopToBottom = 2,
        maBottomToTop = 3,
        maNone = 4
    }
    /// <summary>
    /// Subrange bounded by 0 and 1.
    /// </summary>
    [TSubrange]
    public enum TMenuAutoFlag : byte {
        MinValue = 0,
        MaxValue = 1,
    }
    public enum TMenuBreak : byte {
        mbNone = 0,
        mbBreak = 1,
        mbBarBreak = 2
    }
    public delegate void TMenuChangeEvent(object Sender, TMenuItem Source, bool Rebuild);
    public delegate void TMenuDrawItemEvent(object Sender, TCanvas ACanvas, TRect ARect, bool Selected);
    public enum TMenuItemAutoFlag : byte
    {
        maAutomatic = 0,
        maManual = 1,
        maParent = 2
    }
    public delegate void TMenuMeasureItemEvent(object Sender, TCanvas ACanvas, ref int Width, ref int Height);
    public enum TPopupAlignment : byte
    {
        paLeft = 0,
        paRight = 1,
        paCenter = 2
    }
    public enum TTrackButton : byte
    {
        tbRightButton = 0,
        tbLeftButton = 1
    }
}
