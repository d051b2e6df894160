/*
 * Implements an in-place grid cell editor that can show a button at one edge: either an ellipsis
 * button that raises OnEditButtonClick, or a drop-down arrow that opens a popup list box of
 * choices created on first use. UpdateContents asks the grid for the cell's edit style and, for
 * pick lists, makes the pick list the active list and marks its items as not loaded. DropDown
 * fills the list through OnGetPickListitems, sizes it and places it below or above the editor.
 * Keyboard and mouse handlers keep FTracking, FPressed and FListVisible in step, and CloseUp
 * writes an accepted item into both the edit text and the grid cell. PaintWindow draws the button
 * and clips it out before the base edit paints.
 */
namespace Elrevia.Vcl.Grids
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using Elrevia.Vcl;
  using Elrevia.Delphi.Rtl;
  using Elrevia.Vcl.Types;
  using Elrevia.Vcl.Windows;
  using Elrevia.Vcl.Messages;
  using Elrevia.Vcl.SysUtils;
  using Elrevia.Vcl.Classes;
  using Elrevia.Vcl.Controls;
  using Elrevia.Vcl.Forms;
  using Elrevia.Vcl.Graphics;
  using Elrevia.Vcl.StdCtrls;
  using Elrevia.Vcl.Menus;
  using Elrevia.Vcl.Mask;
  using Elrevia.Vcl.ExtCtrls;
  using Elrevia.Vcl.Buttons;
  using Elrevia.Vcl.Dialogs;
  using Elrevia.Vcl.ComCtrls;
  using Elrevia.Vcl.WinUtils;
  using Elrevia.Vcl.Themes;
  using Elrevia.Vcl.TypInfo;
  using Elrevia.Vcl.Variants;
  using static Elrevia.Vcl.Types.Unit;
  using static Elrevia.Vcl.Windows.Unit;
  using static Elrevia.Vcl.SysUtils.Unit;
  using static Elrevia.Vcl.Forms.Unit;
  using static Elrevia.Vcl.Themes.Unit;
  using static Elrevia.Vcl.Variants.Unit;
  using static Elrevia.Vcl.WinUtils.Unit;
  
  public class TInplaceEditList : TInplaceEdit
  {
  
    [CLSCompliant(false), ComVisible(false)]
    public class InplaceEditListFactory : TInplaceEdit.InplaceEditRegistration
    {
  
      public static TInplaceEditList.InplaceEditListFactory SharedInstance;
  
      public InplaceEditListFactory() : base()
      {
        FInstanceTypeHandle = typeof (TInplaceEditList).TypeHandle;
        FClassParent = TInplaceEdit.InplaceEditRegistration.Instance;
      }
  
      /// <summary>
      /// Creates SharedInstance and forces TInplaceEditList's static constructor to run, which in
      /// turn runs Unit's.
      /// </summary>
      static InplaceEditListFactory()
      {
        SharedInstance = new TInplaceEditList.InplaceEditListFactory();
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof (TInplaceEditList).TypeHandle);
      }
  
      public override object CreateInstance(System.ComponentModel.Component Owner)
      {
        TInplaceEdit result;
        result = new TInplaceEditList(Owner);
        return result;
      }
    }
    /// <summary>
    /// Button strip width in pixels, used by BoundsChanged, ButtonRect and the ellipsis dot size.
    /// </summary>
    internal int FButtonWidth;
    /// <summary>
    /// Null until GetPickList first runs; CloseUp and DropDown compare ActiveList with this field
    /// directly so that comparison never creates the list.
    /// </summary>
    internal TCustomListBox FPickList;
    /// <summary>
    /// List that drops down; null means no drop-down, so MouseDown opens nothing and the themed
    /// pick-list button is drawn disabled.
    /// </summary>
    internal TWinControl FActiveList;
    internal TEditStyle FEditStyle;
    internal int FDropDownRows;
    internal bool FListVisible;
    /// <summary>
    /// True from a left press on the button until StopTracking, while the editor holds mouse
    /// capture.
    /// </summary>
    internal bool FTracking;
    /// <summary>
    /// Whether the pointer is over the button during tracking; drives pressed painting and the
    /// ellipsis click on mouse up.
    /// </summary>
    internal bool FPressed;
    /// <summary>
    /// Stays false while the list is empty, so DoGetPickListItems asks the handler again next time.
    /// </summary>
    internal bool FPickListLoaded;
    internal TOnGetPickListItems FOnGetPickListitems;
    internal TNotifyEvent FOnEditButtonClick;
    /// <summary>
    /// Changed only while themes are enabled; selects the hot button look.
    /// </summary>
    internal bool FMouseInControl;
    
    [Browsable(false)]
    public int ButtonWidth
    {
      get
      {
        return FButtonWidth;
      }
      set
      {
        FButtonWidth = value;
      }
    }
    
    [Browsable(false)]
    public TCustomListBox PickList
    {
      get
      {
        return GetPickList();
      }
    }
  
    /// <summary>
    /// Builds a hidden popup list parented to the editor, with ListMouseUp on release and whole-row
    /// heights.
    /// </summary>
    internal TCustomListBox GetPickList()
    {
      if (FPickList == null)
      {
        TPopupListbox ListBox = new TPopupListbox(this);
        ListBox.Visible = false;
        ListBox.Parent = this;
        ListBox.set_OnMouseUp(new TMouseEvent(ListMouseUp));
        ListBox.IntegralHeight = true;
        ListBox.ItemHeight = 11;
        FPickList = ListBox;
      }
      return FPickList;
    }
    
    [Browsable(false)]
    public TWinControl ActiveList
    {
      get
      {
        return FActiveList;
      }
      set
      {
        FActiveList = value;
      }
    }
    
    [Browsable(false)]
    public bool ListVisible
    {
      get
      {
        return FListVisible;
      }
      set
      {
        FListVisible = value;
      }
    }
    
    [Browsable(false)]
    public int DropDownRows
    {
      get
      {
        return FDropDownRows;
      }
      set
      {
        FDropDownRows = value;
      }
    }
    
    [Browsable(false)]
    public TEditStyle EditStyle
    {
      get
      {
        return FEditStyle;
      }
    }
    
    [Browsable(false)]
    public bool Pressed
    {
      get
      {
        return FPressed;
      }
    }
    
    [Browsable(false)]
    public bool PickListLoaded
    {
      get
      {
        return FPickListLoaded;
      }
      set
      {
        FPickListLoaded = value;
      }
    }
    
    [MethodImpl(MethodImplOptions.Synchronized)]
    public TNotifyEvent get_OnEditButtonClick()
    {
      return FOnEditButtonClick;
    }
    
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void set_OnEditButtonClick(TNotifyEvent Value)
    {
      FOnEditButtonClick = Value;
    }
    
    /// <summary>
    /// Adding replaces any existing handler instead of combining; removing clears it only when the
    /// same delegate reference is given.
    /// </summary>
    [Browsable(false)]
    public event TNotifyEvent OnEditButtonClick
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        set_OnEditButtonClick(value);
      }
      
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        if (ReferenceEquals(get_OnEditButtonClick(), value)) set_OnEditButtonClick(null);
      }
    }
    
    [MethodImpl(MethodImplOptions.Synchronized)]
    public TOnGetPickListItems get_OnGetPickListitems()
    {
      return FOnGetPickListitems;
    }
    
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void set_OnGetPickListitems(TOnGetPickListItems Value)
    {
      FOnGetPickListitems = Value;
    }
    
    /// <summary>
    /// Same single-handler rule as OnEditButtonClick.
    /// </summary>
    [Browsable(false)]
    public event TOnGetPickListItems OnGetPickListitems
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        set_OnGetPickListitems(value);
      }
      
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        if (ReferenceEquals(get_OnGetPickListitems(), value)) set_OnGetPickListitems(null);
      }
    }
  
    /// <summary>
    /// Cancel requests from the editor itself or from the active list leave the list open; any
    /// other sender closes it without accepting.
    /// </summary>
    public virtual void CMCancelMode(ref TCMCancelMode Message)
    {
      if (!ReferenceEquals(Message.Sender, this) && !ReferenceEquals(Message.Sender, ActiveList)) CloseUp(false);
    }
  
    /// <summary>
    /// Releases capture and the pressed state before the base handler runs.
    /// </summary>
    public virtual void WMCancelMode(ref TWMNoParams Message)
    {
      StopTracking();
      base.WMCancelMode(ref Message);
    }
  
    /// <summary>
    /// In Far East locales the IME is reset and the default keyboard layout restored unless focus
    /// moves to the grid. In every locale the list closes without accepting.
    /// </summary>
    public virtual void WMKillFocus(ref TWMKillFocus Message)
    {
      if (!SysLocale.FarEast)
      {
        base.WMKillFocus(ref Message);
      }
      else
      {
        ImeName = Screen.DefaultIme;
        ImeMode = TImeMode.imDontCare;
        base.WMKillFocus(ref Message);
        if (Message.FocusedWnd != Grid.Handle) ActivateKeyboardLayout(Screen.DefaultKbLayout, 1);
      }
      CloseUp(false);
    }
  
    /// <summary>
    /// Passed to the base handler only for simple style or when the point is outside the button.
    /// </summary>
    public virtual void WMLButtonDblClk(ref TWMMouse Message)
    {
      if (EditStyle == TEditStyle.esSimple || !OverButton(Point(Message.XPos, Message.YPos))) base.WMLButtonDblClk(ref Message);
    }
    
    public virtual void WMPaint(ref TWMPaint Message)
    {
      PaintHandler(Message);
    }
  
    /// <summary>
    /// Over the button a stock system cursor is set in place of the edit's own cursor.
    /// </summary>
    public virtual void WMSetCursor(ref TWMSetCursor Message)
    {
      TPoint P;
      GetCursorPos(out P);
      P = ScreenToClient(P);
      if (EditStyle != TEditStyle.esSimple && OverButton(P)) SetCursor(LoadCursor(0, 32512)); else base.WMSetCursor(ref Message);
    }
  
    /// <summary>
    /// Repaints only on a real change, so the themed hot state is drawn without repeated
    /// invalidation.
    /// </summary>
    public virtual void CMMouseEnter(ref TMessage Message)
    {
      base.CMMouseEnter(ref Message);
      if (ThemeServices().ThemesEnabled && !FMouseInControl)
      {
        FMouseInControl = true;
        Invalidate();
      }
    }
  
    public virtual void CMMouseLeave(ref TMessage Message)
    {
      base.CMMouseLeave(ref Message);
      if (ThemeServices().ThemesEnabled && FMouseInControl)
      {
        FMouseInControl = false;
        Invalidate();
      }
    }
  
    /// <summary>
    /// Text area runs from (2,2) to (Width-2, Height) and gives up the button strip: with Width 100
    /// and ButtonWidth 17, left-to-right gives Right 81; right-to-left gives Left 2+15 = 17.
    /// </summary>
    protected internal override void BoundsChanged()
    {
      TRect R;
      SetRect(out R, 2, 2, Width - 2, Height);
      if (EditStyle != TEditStyle.esSimple)
      {
        if (!Grid.UseRightToLeftAlignment()) R.Right = R.Right - ButtonWidth;
        else R.Left = R.Left + (ButtonWidth - 2);
      }
      // The rect is copied into unmanaged memory because the message takes a pointer; the finally
      // block frees it even if sending throws.
      IntPtr Buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof (TRect)));
      try
      {
        Marshal.StructureToPtr(R, Buffer, false);
        SendMessage(Handle, 180, 0, Buffer);
      }
      finally
      {
        Marshal.FreeHGlobal(Buffer);
      }
      
      SendMessage(Handle, 183, 0, 0);
      // Moves the IME composition window to the text area's top-left.
      if (SysLocale.FarEast) Controls.Unit.SetImeCompositionWindow(Font, R.Left, R.Top);
    }
    
    /// <summary>
    /// Full-height strip ButtonWidth wide at the right, or at the left for right-to-left; Width 100
    /// and ButtonWidth 17 give (83, 0, 100, Height).
    /// </summary>
    protected internal TRect ButtonRect()
    {
      if (!Grid.UseRightToLeftAlignment()) return Rect(Width - ButtonWidth, 0, Width, Height);
      else return Rect(0, 0, ButtonWidth, Height);
    }
    
    /// <summary>
    /// Acts only when the pick list is the active list and is showing.
    /// </summary>
    protected internal virtual void CloseUp(bool Accept)
    {
      
      object Value;
      if (ListVisible && ReferenceEquals(ActiveList, FPickList))
      {
        // Sends a message to whichever window holds mouse capture before the list is hidden.
        if (GetCapture() != 0) SendMessage(GetCapture(), 31, 0, 0);
        // Reads the selection before hiding; no selection yields Unassigned, which Accept then
        // ignores.
        if (PickList.ItemIndex != - 1) Value = PickList.Items.get_Strings(PickList.ItemIndex); else Value = Unassigned();
        SetWindowPos(ActiveList.Handle, 0, 0, 0, 0, 0, 151);
        FListVisible = false;
        Invalidate();
        if (Accept)
        {
          // A Null value also passes this test.
          if (!VarIsEmpty(Value) || VarIsNull(Value))
          {
            // Writes only when the item differs ordinally from the current text, then sets the
            // edit text, marks it modified and stores it in the grid cell.
            if (string.CompareOrdinal(VarToStr(Value), Text) !=  0)
            {
              Perform(12, 0, VarToStr(Value));
              Modified = true;
              Grid.SetEditText(Grid.Col, Grid.Row, VarToStr(Value));
            }
          }
        }
      }
    }
  
    /// <summary>
    /// Setting Key to 0 consumes it, which stops WndProc forwarding it to the list.
    /// </summary>
    protected internal virtual void DoDropDownKeys(ref ushort Key, TShiftState Shift)
    {
      switch (Key)
      {
        case 13: // VK_RETURN
        case 27: // VK_ESCAPE
        {
          // Enter accepts and Escape discards the open list; with Alt held both pass through.
          if (ListVisible && (Shift & TShiftState.ssAlt) == 0)
          {
            CloseUp(Key == 13);
            Key = 0;
          }
          break;
        }
        case 38: // VK_UP
        case 40: // VK_DOWN
        {
          // Only Alt+Up or Alt+Down toggle the list: an open list closes accepting, a closed one
          // opens.
          if ((Shift & TShiftState.ssAlt) == 0) return;
          if (ListVisible) CloseUp(true); else DropDown();
          Key = 0;
          break;
        }
        default:
        {
          return;
        }
      }
    }
  
    protected internal override void DblClick()
    {
      
      // A grid OnDblClick handler takes precedence over the style-specific behaviour.
      if (EditStyle == TEditStyle.esSimple || Grid.get_OnDblClick() != null) base.DblClick();
      else if (EditStyle == TEditStyle.esPickList && ReferenceEquals(ActiveList, PickList))
      {
        DoGetPickListItems();
        if (PickList.Items.Count > 0)
        {
          // Cycles to the next item and wraps: with 3 items, index 2 becomes 0, and no selection
          // (-1) becomes 0.
          int NextIndex = PickList.ItemIndex + 1;
          if (NextIndex >= PickList.Items.Count) NextIndex = 0;
          PickList.ItemIndex = NextIndex;
          string NewText = PickList.Items.get_Strings(PickList.ItemIndex);
          Perform(12, 0, NewText);
          Modified = true;
          Grid.SetEditText(Grid.Col, Grid.Row, NewText);
          SelectAll();
        }
      }
      else if (EditStyle == TEditStyle.esEllipsis) DoEditButtonClick();
    }
  
    protected internal virtual void DoEditButtonClick()
    {
      // The handler receives the grid as sender, not the editor.
      if (FOnEditButtonClick != null) FOnEditButtonClick.Invoke(Grid);
    }
  
    protected internal virtual void DoGetPickListItems()
    {
      if (!PickListLoaded)
      {
        if (get_OnGetPickListitems() != null) get_OnGetPickListitems().Invoke(Grid.Col, Grid.Row, PickList.Items);
        // Loaded only if items came back, so an empty list is requested again.
        PickListLoaded = PickList.Items.Count > 0;
      }
    }
  
    protected internal virtual void DropDown()
    {
      
      int R;
      if (!ListVisible)
      {
        // The list starts at the editor's width; the pick list may widen below.
        ActiveList.Width = Width;
        int Count;
        int MaxWidth;
        int I;
        if (ReferenceEquals(ActiveList, FPickList))
        {
          DoGetPickListItems();
          ((object)PickList as TPopupListbox).Color = Color;
          ((object)PickList as TPopupListbox).Font = Font;
          // Rows are capped at DropDownRows when it is positive and reached, plus 4 pixels: 10
          // items, DropDownRows 8, ItemHeight 13 gives 108; 3 items give 43; none give 4.
          if (DropDownRows > 0 && PickList.Items.Count >= DropDownRows) PickList.Height = DropDownRows * PickList.ItemHeight + 4; else PickList.Height = PickList.Items.Count * PickList.ItemHeight + 4;
          // Selects the item equal to the current text, or none when the text is empty or absent.
          if (string.IsNullOrEmpty(Text)) PickList.ItemIndex = - 1; else PickList.ItemIndex = PickList.Items.IndexOf(Text);
          MaxWidth = PickList.ClientWidth;
          Count = PickList.Items.Count;
          // Widens the list to its widest item measured on its own canvas; it never narrows below
          // the current client width.
          for (I = 0; I < Count; I++)
          {
            R = PickList.Canvas.TextWidth(PickList.Items.get_Strings(I));
            if (R > MaxWidth) MaxWidth = R;
          }
          PickList.ClientWidth = MaxWidth;
        }
        TPoint Origin = Parent.ClientToScreen(Point(Left, Top));
        R = Origin.Y + Height;
        // Placed just below the editor unless its bottom passes the screen height, then above:
        // Origin.Y 700, Height 20, list 108 on a 768 screen gives 828 > 768, so R = 592.
        if (R + ActiveList.Height > Screen.Height) R = Origin.Y - ActiveList.Height;
        SetWindowPos(ActiveList.Handle, 0, Origin.X, R, 0, 0, 81);
        FListVisible = true;
        Invalidate();
        // Focus returns to the edit so keys keep passing through WndProc and DoDropDownKeys.
        Windows.Unit.SetFocus(Handle);
      }
    }
  
    protected internal override void KeyDown(ref ushort Key, TShiftState Shift)
    {
      // Only Ctrl alone with Enter fires the ellipsis; the queued character message is then
      // removed so nothing is typed.
      if (EditStyle == TEditStyle.esEllipsis && Key == 13 && Shift == TShiftState.ssCtrl)
      {
        DoEditButtonClick();
        Unit.KillMessage(Handle, 258);
      }
      else base.KeyDown(ref Key, Shift);
    }
  
    protected internal void ListMouseUp(object Sender, TMouseButton Button, TShiftState Shift, int X, int Y)
    {
      // Coordinates are relative to the list; a left release inside it accepts, anywhere else
      // closes without accepting.
      if (Button == TMouseButton.mbLeft) CloseUp(PtInRect(ActiveList.ClientRect, Point(X, Y)));
    }
  
    protected internal override void MouseDown(TMouseButton Button, TShiftState Shift, int X, int Y)
    {
      if (Button == TMouseButton.mbLeft && EditStyle != TEditStyle.esSimple && OverButton(Point(X, Y)))
      {
        // A press on the button closes an open list without accepting; otherwise it captures the
        // mouse, starts tracking and opens any active list.
        if (ListVisible) CloseUp(false);
        else
        {
          MouseCapture = true;
          FTracking = true;
          TrackButton(X, Y);
          if (ActiveList != null) DropDown();
        }
      }
      base.MouseDown(Button, Shift, X, Y);
    }
    
    protected internal override void MouseMove(TShiftState Shift, int X, int Y)
    {
      if (FTracking)
      {
        TrackButton(X, Y);
        if (ListVisible)
        {
          // Dragging from the button into the visible list stops tracking and sends the list a
          // mouse message at that point, handing control to it and skipping the base handler.
          TPoint P = ActiveList.ScreenToClient(ClientToScreen(Point(X, Y)));
          if (PtInRect(ActiveList.ClientRect, P))
          {
            StopTracking();
            SendMessage(ActiveList.Handle, 513, 0, PointToLParam(P));
            return;
          }
        }
      }
      base.MouseMove(Shift, X, Y);
    }
    
    protected internal override void MouseUp(TMouseButton Button, TShiftState Shift, int X, int Y)
    {
      // Pressed is read before StopTracking clears it, so the ellipsis fires only when released
      // still over the button.
      bool Down = Pressed;
      StopTracking();
      if (Button == TMouseButton.mbLeft)
      {
        if (EditStyle == TEditStyle.esEllipsis)
        {
          if (Down) DoEditButtonClick();
        }
      }
      base.MouseUp(Button, Shift, X, Y);
    }
  
    protected internal void StopTracking()
    {
      if (FTracking)
      {
        // ButtonRect's top is always 0, so y = -1 is outside it and this clears the pressed state.
        TrackButton(-1, -1);
        FTracking = false;
        MouseCapture = false;
      }
    }
    
    protected internal void TrackButton(int X, int Y)
    {
      
      bool NewState;
      TRect R = ButtonRect();
      NewState = PtInRect(R, Point(X, Y));
      // Invalidates only the button rect, and only when the state changes.
      if (Pressed != NewState)
      {
        FPressed = NewState;
        InvalidateRect(Handle, ref R, false);
      }
    }
    
    protected internal bool OverButton(TPoint P)
    {
      return PtInRect(ButtonRect(), P);
    }
    
    protected internal override void PaintWindow([HDC] uint DC)
    {
      
      int State;
      int D;
      int I;
      int J;
      if (EditStyle != TEditStyle.esSimple)
      {
        TRect R = ButtonRect();
        State = 0;
        TThemedElementDetails Details;
        switch (EditStyle)
        {
          case TEditStyle.esEllipsis:
          {
            if (ThemeServices().ThemesEnabled)
            {
              if (Pressed) Details = ThemeServices().GetElementDetails(TThemedButton.tbPushButtonPressed);
              else if (FMouseInControl) Details = ThemeServices().GetElementDetails(TThemedButton.tbPushButtonHot);
                else Details = ThemeServices().GetElementDetails(TThemedButton.tbPushButtonNormal);
              ThemeServices().DrawElement(DC, Details, R);
            }
            else
            {
              if (Pressed) State = 16384;
              DrawEdge(DC, ref R, 5, Convert.ToUInt32(2063 | State));
            }
            // Three square dots of side D = ButtonWidth/8 (at least 1), 2D apart, shifted one
            // pixel when pressed: ButtonWidth 17 at Left 83 gives D 2 and dots at x 86, 90 and 94.
            J = R.Left + ((R.Right - R.Left) >> 1) - 1 + (Pressed ? 1 : 0);
            I = R.Top + ((R.Bottom - R.Top) >> 1) - 1 + (Pressed ? 1 : 0);
            D = ButtonWidth >> 3;
            if (D ==  0) D = 1;
            PatBlt(DC, J, I, D, D, 66);
            PatBlt(DC, J - (D << 1), I, D, D, 66);
            PatBlt(DC, J + (D << 1), I, D, D, 66);
            break;
          }
          case TEditStyle.esPickList:
          {
            if (ThemeServices().ThemesEnabled)
            {
              if (ActiveList == null) Details = ThemeServices().GetElementDetails(TThemedComboBox.tcDropDownButtonDisabled);
              else if (Pressed) Details = ThemeServices().GetElementDetails(TThemedComboBox.tcDropDownButtonPressed);
                else if (FMouseInControl) Details = ThemeServices().GetElementDetails(TThemedComboBox.tcDropDownButtonHot);
                  else Details = ThemeServices().GetElementDetails(TThemedComboBox.tcDropDownButtonNormal);
              ThemeServices().DrawElement(DC, Details, R);
            }
            else
            {
              // Without an active list the classic button is drawn disabled.
              if (ActiveList == null) State = 256;
              else if (Pressed) State = 16896;
              DrawFrameControl(DC, ref R, 3, Convert.ToUInt32(State | 5));
            }
            break;
          }
        }
        // Clipping the button out keeps the base edit painting from covering it.
        ExcludeClipRect(DC, R.Left, R.Top, R.Right, R.Bottom);
      }
      base.PaintWindow(DC);
    }
  
    protected internal override void UpdateContents()
    {
      // Resets list state before the base call so the new cell's style and list apply; items are
      // requested again for the new cell.
      ActiveList = null;
      PickListLoaded = false;
      FEditStyle = Grid.GetEditStyle(Grid.Col, Grid.Row);
      if (EditStyle == TEditStyle.esPickList) ActiveList = PickList;
      base.UpdateContents();
    }
    
    protected internal override void WndProc(ref TMessage Message)
    {
      
      TWMKey KeyMessage;
      ushort CharCode;
      switch (Message.Msg)
      {
        case 256: // WM_KEYDOWN
        case 258: // WM_CHAR
        case 260: // WM_SYSKEYDOWN
        {
          // In pick-list style, key messages go through DoDropDownKeys first; an unconsumed key is
          // forwarded to the visible list and the edit does not process it.
          if (EditStyle == TEditStyle.esPickList)
          {
            KeyMessage = new TWMKey(Message);
            CharCode = KeyMessage.CharCode;
            DoDropDownKeys(ref CharCode, KeyDataToShiftState(KeyMessage.KeyData));
            KeyMessage.CharCode = CharCode;
            if (KeyMessage.CharCode != 0 && ListVisible)
            {
              SendMessage(ActiveList.Handle, Convert.ToUInt32(Message.Msg), Message.WParam, Message.LParam);
              return;
            }
          }
          break;
        }
      }
      base.WndProc(ref Message);
    }
    
    static TInplaceEditList()
    {
      // Makes sure Unit's static initialization has run before this class is used.
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof (Unit).TypeHandle);
    }
  
    /// <summary>
    /// Resets the editor, then has the grid reload the cell text.
    /// </summary>
    public void RestoreContents()
    {
      Reset();
      Grid.UpdateText();
    }
    
    public TInplaceEditList(System.ComponentModel.Component Owner) : base(Owner)
    {
      // Button width starts from a system metric; the style stays simple until UpdateContents
      // reads the grid.
      FButtonWidth = GetSystemMetrics(2);
      FEditStyle = TEditStyle.esSimple;
    }
  }
  
}
