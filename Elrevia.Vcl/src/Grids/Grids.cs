/*
 * Provides a borderless masked edit box that sits over a grid cell, together with a plain X/Y grid
 * coordinate pair. The editor hands navigation keys, mouse-wheel input, double clicks and key
 * releases to its owning grid. Before it allows typing, paste, cut, clear or delete, it asks the
 * grid whether the cell may change. InternalMove places the window, BoundsChanged insets the text
 * area, and Invalidate repaints both the editor and the grid area beneath it. Almost every member
 * dereferences Grid, so FGrid must be assigned first, as SetGrid does.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.StdCtrls;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Mask;
using static Elrevia.Vcl.Windows.Unit;
namespace Elrevia.Vcl.Grids
{
[StructLayout(LayoutKind.Auto)]

public struct TGridCoord 
{
    public int X;
    public int Y;
}

public class TInplaceEdit : TCustomMaskEdit
{
    /// <summary>
    /// Owning grid. It is null until assigned, and the Grid property returns it without any check.
    /// </summary>
    internal TCustomGrid FGrid;
    protected internal TCustomGrid Grid
    {
        get
        {
            return FGrid;
        }
    }
    /// <summary>
    /// The editor is made flat, borderless and outside the tab order, so Tab handling is left to
    /// KeyDown and the grid.
    /// </summary>
    public TInplaceEdit(Component AOwner) : base(AOwner)
    {
        this.ParentCtl3D = false;
        this.Ctl3D = false;
        this.TabStop = false;
        this.BorderStyle = Elrevia.Vcl.Forms.TBorderStyle.bsNone;
        this.DoubleBuffered = false;
    }

    /// <summary>
    /// Message time of an earlier click, compared in WndProc against the system double-click
    /// interval. WndProc resets it to 0 after every left button press.
    /// </summary>
    internal int FClickTime = 0;
    /// <summary>
    /// An empty rectangle hides the editor instead of moving it. Otherwise the handle is created
    /// first, because every following call needs a window.
    /// </summary>
    internal void InternalMove(TRect Loc, System.Boolean Redraw)
    {
        if (Elrevia.Vcl.Types.Unit.IsRectEmpty(Loc))
        {
            Hide();
        }
        else
        {
            CreateHandle();
            // Redraw ends up false only when the caller passed false and the window is already
            // visible. UpdateLoc on a visible editor skips the second repaint, while Move, or any
            // call on a hidden editor, forces it.
            Redraw = !Redraw && (int)IsWindowVisible(Handle) != 0 ? false : true;
            Invalidate();
            // The flags are SWP_NOREDRAW and SWP_SHOWWINDOW, so the window is shown without an
            // automatic repaint. The surrounding Invalidate calls do the repainting instead.
            SetWindowPos(Handle, 0, Loc.Left, Loc.Top, Loc.Right - Loc.Left, Loc.Bottom - Loc.Top, 0x0008 | 0x0040);
            BoundsChanged();
            if (Redraw == true)
            {
                Invalidate();
            }
            // If the grid holds focus, focus moves into the editor so typing reaches the cell.
            if (Grid.Focused() == true)
            {
                Elrevia.Vcl.Windows.Unit.SetFocus(Handle);
            }
        }
    }

    public virtual void CMShowingChanged(ref TMessage Message)
    {
    }

    public virtual void WMGetDlgCode(ref TWMNoParams Message)
    {
        object Msg = Message;
        DefaultHandler(ref Msg);
        Message = Msg as TWMNoParams;
        // With goTabs set, DLGC_WANTTAB lets Tab reach KeyDown instead of moving between dialog
        // controls.
        if ((Grid.Options & TGridOptions.goTabs) != 0)
        {
            Message.Result = Message.Result | DLGC_WANTTAB;
        }
    }

    public virtual void WMPaste(ref TMessage Message)
    {
        // When the grid forbids modification, the message is dropped and the text stays unchanged.
        if (EditCanModify() == true)
        {
            base.WMPaste(ref Message);
        }
    }

    public virtual void WMCut(ref TMessage Message)
    {
        if (EditCanModify() == true)
        {
            base.WMCut(ref Message);
        }
    }

    public virtual void WMClear(ref TMessage Message)
    {
        if (EditCanModify() == true)
        {
            object Msg = Message;
            DefaultHandler(ref Msg);
            Message = Msg as TMessage;
        }
    }

    public void Deselect()
    {
        // A start beyond the text length clamps to its end, so this leaves the caret at the end
        // with nothing selected.
        SendMessage(Handle, EM_SETSEL, int.MaxValue, -1);
    }

    public void Hide()
    {
        if (HandleAllocated() == true && (int)IsWindowVisible(Handle) != 0)
        {
            Invalidate();
            // The flags are SWP_NOZORDER, SWP_NOREDRAW and SWP_HIDEWINDOW, and the size is zero.
            // If the editor had focus, focus goes back to the grid so keyboard input is not lost.
            SetWindowPos(Handle, 0, 0, 0, 0, 0, 0x0004 | 0x0008 | 0x0080);
            if (Focused() == true)
            {
                Elrevia.Vcl.Windows.Unit.SetFocus(Grid.Handle);
            }
        }
    }

    /// <summary>
    /// Any pending update of the editor is cleared and the whole client area is invalidated with
    /// erase. The same area, mapped into grid coordinates, is then invalidated on the grid without
    /// erase.
    /// </summary>
    public void Invalidate()
    {
        ValidateRect(this.Handle, IntPtr.Zero);
        InvalidateRect(this.Handle, IntPtr.Zero, (LongBool)(-1));
        TRect Rect = default(TRect);
        Elrevia.Vcl.Windows.Unit.GetClientRect(this.Handle, out Rect);
        MapWindowPoints(this.Handle, this.Grid.Handle, ref Rect, 2u);
        ValidateRect(this.Grid.Handle, ref Rect);
        InvalidateRect(this.Grid.Handle, ref Rect, (LongBool)0);
    }

    public void Move(TRect Loc)
    {
        InternalMove(Loc, true);
    }

    /// <summary>
    /// The window rectangle is in screen coordinates, so it is mapped from the desktop (handle 0)
    /// into grid client coordinates before comparing.
    /// </summary>
    public bool PosEqual(TRect Rect)
    {
        TRect a_Rect;
        GetWindowRect(this.Handle, out a_Rect);
        MapWindowPoints(0u, this.Grid.Handle, ref a_Rect, 2u);
        return Elrevia.Vcl.Types.Unit.EqualRect(Rect, a_Rect);
    }

    protected internal virtual void BoundsChanged()
    {
        // The formatting rectangle is inset by 2 pixels on the left, top and right. A 80×20 editor
        // gets (2,2,78,20). The rectangle is copied to unmanaged memory for the pointer argument
        // and freed in every case.
        TRect r = Elrevia.Vcl.Types.Unit.Rect(2, 2, Width - 2, Height);
        IntPtr pointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TRect)));
        try
        {
            Marshal.StructureToPtr(r, pointer, false);
            SendMessage(Handle, EM_SETRECTNP, 0, pointer);
        }
        finally
        {
            Marshal.FreeHGlobal(pointer);
        }
        SendMessage(Handle, EM_SCROLLCARET, 0, 0);
    }

    protected override internal void CreateParams(ref TCreateParams Params)
    {
        base.CreateParams(ref Params);
        // EM_SETRECTNP in BoundsChanged only takes effect on multiline edit controls.
        Params.Style = Params.Style | ES_MULTILINE;
    }

    protected internal override void DblClick()
    {
        Grid.DblClick();
    }

    protected internal override System.Boolean DoMouseWheel(TShiftState Shift, System.Int32 WheelDelta, TPoint MousePos)
    {
        return Grid.DoMouseWheel(Shift, WheelDelta, MousePos);
    }

    protected internal override System.Boolean EditCanModify()
    {
        return Grid.CanEditModify();
    }

    /// <summary>
    /// The mask is set before the text, so the cell's text is loaded under the current cell's mask.
    /// The length limit comes last.
    /// </summary>
    protected internal virtual void UpdateContents()
    {
        Text = "";
        EditMask = Grid.GetEditMask(Grid.Col, Grid.Row);
        Text = Grid.GetEditText(Grid.Col, Grid.Row);
        MaxLength = Grid.GetEditLimit();
    }

    public void SetFocus()
    {
        if ((int)IsWindowVisible(Handle) != 0)
        {
            Elrevia.Vcl.Windows.Unit.SetFocus(Handle);
        }
    }

    public System.Boolean Visible()
    {
        return (int)IsWindowVisible(Handle) != 0;
    }

    public void UpdateLoc(TRect Loc)
    {
        InternalMove(Loc, false);
    }

    internal void SetGrid(TCustomGrid Value)
    {
        this.FGrid = Value;
    }

    /// <summary>
    /// Keys passed to GridKeyDown are consumed, so the edit control never acts on them. Left and
    /// Home reach the grid only under goAlwaysShowEditor and when Ctrl is held or the caret is at
    /// the start; Right and End need Ctrl or the caret at the end. Shift+Insert and plain Delete
    /// are swallowed while the cell is read-only.
    /// </summary>
    protected internal override void KeyDown(ref System.UInt16 Key, TShiftState Shift)
    {
        switch (Key)
        {
            case VK_ESCAPE:
            case VK_PRIOR:
            case VK_NEXT:
            case VK_UP:
            case VK_DOWN:
                GridKeyDown(ref Key, Shift);
                break;
            case VK_INSERT:
                if (Shift == 0)
                {
                    GridKeyDown(ref Key, Shift);
                }
                else if (Shift == TShiftState.ssShift && Grid.CanEditModify() == false)
                {
                    Key = 0;
                }
                break;
            case VK_LEFT:
                if (CtrlKeyOrAlwaysEdit() == true)
                {
                    if (IsCtrlKeyPressed(Shift) == true || IsStartOfTextEditor() == true)
                    {
                        GridKeyDown(ref Key, Shift);
                    }
                }
                break;
            case VK_RIGHT:
                if (CtrlKeyOrAlwaysEdit() == true)
                {
                    if (IsCtrlKeyPressed(Shift) == true || IsEndOfTextEditor() == true)
                    {
                        GridKeyDown(ref Key, Shift);
                    }
                }
                break;
            case VK_HOME:
                if (CtrlKeyOrAlwaysEdit() == true)
                {
                    if (IsCtrlKeyPressed(Shift) == true || IsStartOfTextEditor() == true)
                    {
                        GridKeyDown(ref Key, Shift);
                    }
                }
                break;
            case VK_END:
                if (CtrlKeyOrAlwaysEdit() == true)
                {
                    if (IsCtrlKeyPressed(Shift) == true || IsEndOfTextEditor() == true)
                    {
                        GridKeyDown(ref Key, Shift);
                    }
                }
                break;
            // OnKeyDown sees F2 first. If the handler leaves it as F2, the caret jumps to the end
            // and base processing is skipped.
            case VK_F2:
                ControlKeyDown(ref Key, Shift);
                if (Key == VK_F2)
                {
                    Deselect();
                    return;
                }
                break;
            case VK_TAB:
                if ((Shift & TShiftState.ssAlt) == 0)
                {
                    GridKeyDown(ref Key, Shift);
                }
                break;
            case VK_DELETE:
                if (IsCtrlKeyPressed(Shift) == true)
                {
                    GridKeyDown(ref Key, Shift);
                }
                else
                {
                    if (Grid.CanEditModify() == false)
                    {
                        Key = 0;
                    }
                }
                break;
            default:
                break;
        }
        // Any key still non-zero goes to the grid's OnKeyDown handler, then to the normal edit
        // handling.
        if (Key != 0)
        {
            ControlKeyDown(ref Key, Shift);
            base.KeyDown(ref Key, Shift);
        }
    }

    private void ControlKeyDown(ref System.UInt16 Key, TShiftState Shift)
    {
        TKeyEvent Event = Grid.get_OnKeyDown();
        if (Event != null)
        {
            Event(Grid, ref Key, Shift);
        }
    }

    /// <summary>
    /// Zeroing Key after the grid handles it stops the KeyDown path from also passing the key to
    /// OnKeyDown and the base edit.
    /// </summary>
    private void GridKeyDown(ref System.UInt16 Key, TShiftState Shift)
    {
        Grid.KeyDown(ref Key, Shift);
        Key = 0;
    }

    private System.Boolean CtrlKeyOrAlwaysEdit()
    {
        return (Grid.Options & TGridOptions.goAlwaysShowEditor) !=  0;
    }

    private System.Boolean IsCtrlKeyPressed(TShiftState Shift)
    {
        return (Shift & TShiftState.ssCtrl) != 0;
    }

    private TSelection GetSelection()
    {
        TSelection TSelectionResult = default(TSelection);
        SendGetSel(ref TSelectionResult.StartPos, ref TSelectionResult.EndPos);
        return TSelectionResult;
    }

    /// <summary>
    /// The caret's pixel position is packed as X low, Y high and converted to a character index.
    /// </summary>
    private System.Int32 GetCaretPosition()
    {
        TPoint Point = default(TPoint);
        GetCaretPos(out Point);
        return SendMessage(this.Handle, EM_CHARFROMPOS, 0, MakeLong((ushort)Point.X, (ushort)Point.Y));
    }

    /// <summary>
    /// This is true when caret and selection end both sit at the text length, with the selection
    /// empty or starting at 0. For "abc", a caret at 3 with selection 3..3 or 0..3 counts as the
    /// end.
    /// </summary>
    private System.Boolean IsEndOfTextEditor()
    {
        TSelection SelectionValue = GetSelection();
        return GetCaretPosition() == GetTextLen() && (SelectionValue.StartPos == 0 || SelectionValue.EndPos == SelectionValue.StartPos) && SelectionValue.EndPos == GetTextLen();
    }

    /// <summary>
    /// This is true when the caret is at 0 and the selection starts at 0 and is either empty or
    /// covers all the text.
    /// </summary>
    private System.Boolean IsStartOfTextEditor()
    {
        TSelection SelectionValue = GetSelection();
        return GetCaretPosition() == 0 && SelectionValue.StartPos == 0 && (SelectionValue.EndPos == 0 || SelectionValue.EndPos == GetTextLen());
    }

    protected internal override void KeyPress(ref char Key)
    {
        // The grid's KeyPress runs first and may alter or clear the character. A printable key the
        // grid will not accept is cleared with a beep.
        Grid.KeyPress(ref Key);
        if (Key >= ' ' && Grid.CanEditAcceptKey(Key) == false)
        {
            Key = '\0';
            MessageBeep(0);
        }
        switch (Key)
        {
            case '\u001B':
            case '\t':
                Key = '\0';
                break;
            // Enter toggles between a full selection and the caret at the end, and is never
            // inserted.
            case '\r':
                int start = 0, end = 0;
                SendGetSel(ref start, ref end);
                if (start == 0 && end == GetTextLen())
                {
                    Deselect();
                }
                else
                {
                    SelectAll();
                }
                Key = '\0';
                break;
            // Backspace, Ctrl+V and Ctrl+X are edit commands, so they are blocked while the cell
            // is read-only.
            case '\b':
            case '\u0016':
            case '\u0018':
                if (Grid.CanEditModify() == false)
                {
                    Key = '\0';
                }
                break;
            default:
                if (Key >= ' ' && Grid.CanEditModify() == false)
                {
                    Key = '\0';
                }
                break;
        }
        if (Key != 0)
        {
            base.KeyPress(ref Key);
        }
    }

    protected internal override void KeyUp(ref System.UInt16 Key, TShiftState Shift)
    {
        // Key releases go only to the grid; the base edit never receives them.
        Grid.KeyUp(ref Key, Shift);
    }

    protected internal override void WndProc(ref TMessage Message)
    {
        switch (Message.Msg)
        {
            // Set-focus is dispatched directly and returns early, so base.WndProc never sees it.
            case Elrevia.Vcl.Messages.Unit.WM_SETFOCUS:
                // When the form refuses to move focus to the grid, the set-focus message is
                // dropped entirely.
                if (Elrevia.Vcl.Forms.Unit.GetParentForm(this, true) != null && Elrevia.Vcl.Forms.Unit.GetParentForm(this, true).SetFocusedControl(Grid) == false)
                {
                    return;
                }
                object Msg = Message;
                Dispatch(ref Msg);
                Message = Msg as TMessage;
                return;

            case WM_LBUTTONDOWN:
                // The unsigned subtraction keeps the test correct when the message clock wraps.
                // With FClickTime 1000, a message time of 1300 and an interval of 500, 300 < 500,
                // so the press becomes a double click.
                if ((uint)(GetMessageTime() - FClickTime) < GetDoubleClickTime())
                {
                    Message.Msg = WM_LBUTTONDBLCLK;
                }
                FClickTime = 0;
                break;
            default:
                break;
        }
        base.WndProc(ref Message);
    }

    /// <summary>
    /// Registration object whose CreateInstance builds a TInplaceEdit for an owner. It links to the
    /// mask edit registration as its parent.
    /// </summary>
    [ComVisible(false)]
    [CLSCompliant(false)]
    public class InplaceEditRegistration : TCustomMaskEdit.MaskEditRegistration
    {
        public InplaceEditRegistration()
        {
            FInstanceTypeHandle = typeof(TInplaceEdit).TypeHandle;
            FClassParent = TCustomMaskEdit.MaskEditRegistration.Instance;
        }

        public override object CreateInstance(Component AOwner)
        {
            return new TInplaceEdit(AOwner);
        }

        public static TInplaceEdit.InplaceEditRegistration Instance;
        /// <summary>
        /// The single Instance is built here, and TInplaceEdit's static initialisation is forced to
        /// run with it.
        /// </summary>
        static InplaceEditRegistration()
        {
            Instance = new TInplaceEdit.InplaceEditRegistration();
            RuntimeHelpers.RunClassConstructor(typeof(TInplaceEdit).TypeHandle);
        }
    }

}
}
