using System;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.Grids;
using Elrevia.Vcl.Types;

namespace Elrevia.Vcl.DBGrids
{
    /// <summary>The dg* options of a DB grid, one bit each.</summary>
    [Serializable, Flags]
    public enum TDBGridOptions : ushort
    {
        dgEditing = 1,
        dgAlwaysShowEditor = 2,
        dgTitles = 4,
        dgIndicator = 8,
        dgColumnResize = 16,
        dgColLines = 32,
        dgRowLines = 64,
        dgTabs = 128,
        dgRowSelect = 256,
        dgAlwaysShowSelection = 512,
        dgConfirmDelete = 1024,
        dgCancelOnExit = 2048,
        dgMultiSelect = 4096,
    }

    /// <summary>Which column (and title) values were set explicitly instead of following the defaults.</summary>
    [Serializable, Flags]
    public enum TColumnValues : ushort
    {
        cvColor = 1,
        cvWidth = 2,
        cvFont = 4,
        cvAlignment = 8,
        cvReadOnly = 16,
        cvTitleColor = 32,
        cvTitleCaption = 64,
        cvTitleAlignment = 128,
        cvTitleFont = 256,
        cvImeMode = 512,
        cvImeName = 1024,
    }

    public enum TColumnButtonStyle : byte
    {
        cbsAuto,
        cbsEllipsis,
        cbsNone,
    }

    /// <summary>csDefault: columns follow the dataset's fields; csCustomized: stored columns.</summary>
    public enum TDBGridColumnsState : byte
    {
        csDefault,
        csCustomized,
    }

    public delegate void TDrawDataCellEvent(object Sender, [In] TRect Rect, TField Field, TGridDrawState State);

    public delegate void TDrawColumnCellEvent(object Sender, [In] TRect Rect, int DataCol, TColumn Column, TGridDrawState State);

    public delegate void TDBGridClickEvent(TColumn Column);

    /// <summary>The shift keys of the key the grid is handling.</summary>
    [StructLayout(LayoutKind.Auto)]
    struct KeyState
    {
        public TShiftState Shift;
    }
}
