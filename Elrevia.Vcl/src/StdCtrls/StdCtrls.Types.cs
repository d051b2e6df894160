/*
 * Declares standard-control enums for check state, character case, ellipsis position, list box
 * style, scroll style and text layout, plus list box delegates for drawing, measuring, finding and
 * supplying item data.
 */
using System;
using System.ComponentModel;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.Controls;

namespace Elrevia.Vcl.StdCtrls
{
    public enum TCheckBoxState : byte
    {
        cbUnchecked = 0,
        cbChecked = 1,
        cbGrayed = 2
    }
    public delegate void TDrawItemEvent(TWinControl Control, int Index, TRect Rect, TOwnerDrawState State);
    public enum TEditCharCase : byte
    {
        ecNormal = 0,
        ecUpperCase = 1,
        ecLowerCase = 2
    }
    public enum TEllipsisPosition : byte
    {
        epNone = 0,
        epPathEllipsis = 1,
        epEndEllipsis = 2,
        epWordEllipsis = 3
    }
    public delegate int TLBFindDataEvent(TWinControl Control, string FindString);
    /// <summary>
    /// Data is ref, so a handler reads the incoming value and writes the item's data back;
    /// DataObject below works the same way.
    /// </summary>
    public delegate void TLBGetDataEvent(TWinControl Control, int Index, ref string Data);
    public delegate void TLBGetDataObjectEvent(TWinControl Control, int Index, ref object DataObject);
    public enum TListBoxStyle : byte
    {
        lbStandard = 0,
        lbOwnerDrawFixed = 1,
        lbOwnerDrawVariable = 2,
        lbVirtual = 3,
        lbVirtualOwnerDraw = 4
    }
    /// <summary>
    /// Height is ref, so the handler may replace the item height.
    /// </summary>
    public delegate void TMeasureItemEvent(TWinControl Control, int Index, ref int Height);
    /// <summary>
    /// ssBoth is 3, the sum of ssHorizontal 1 and ssVertical 2, although the enum is not marked
    /// Flags.
    /// </summary>
    public enum TScrollStyle : byte
    {
        ssNone = 0,
        ssHorizontal = 1,
        ssVertical = 2,
        ssBoth = 3
    }
    public enum TTextLayout : byte
    {
        tlTop = 0,
        tlCenter = 1,
        tlBottom = 2
    }
}
