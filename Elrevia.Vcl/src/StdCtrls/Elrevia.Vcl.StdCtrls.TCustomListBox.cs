/*
 * Wraps a native list box window as a control whose items either live in a string list (standard
 * and owner-draw styles) or are supplied on demand through data events (the two virtual styles).
 * Setters for settings that map to window style bits store the field and call RecreateWnd, and
 * CreateParams rebuilds the style from those fields. DestroyWnd saves the items, top index and
 * current item, and CreateWnd puts them back, so a recreation keeps the visible state. Painting
 * and owner drawing run through the measure and draw message handlers into MeasureItem and
 * DrawItem, and typed keys drive an incremental search.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Consts;
using Elrevia.Vcl.RTLConsts;

namespace Elrevia.Vcl.StdCtrls
{
	public class TCustomListBox : TCustomMultiSelectListControl
	{
		/// <summary>
		/// When true, KeyPress collects typed characters into FFilter and selects the first
		/// matching item.
		/// </summary>
		internal bool FAutoComplete;
		
		/// <summary>
		/// Item count used only by the virtual styles, where the items are not held in FItems;
		/// GetCount returns it instead of Items.Count.
		/// </summary>
		internal int FCount;
		
		internal TStrings FItems;
		
		/// <summary>
		/// Per-item data objects kept parallel to the item indexes; SetItemData grows it on demand
		/// and DeleteString keeps it aligned on removal.
		/// </summary>
		internal TList FObjects;
		
		/// <summary>
		/// Text typed so far for auto-complete; KeyPress resets it when the pause between keys
		/// reaches FAutoCompleteDelay.
		/// </summary>
		internal String FFilter;
		
		/// <summary>
		/// Tick count of the last key press, compared against FAutoCompleteDelay to decide whether
		/// a new search starts.
		/// </summary>
		internal uint FLastTime;
		
		internal TBorderStyle FBorderStyle;
		
		/// <summary>
		/// Canvas handed to DrawItem; its handle is set only for the duration of one CNDrawItem
		/// call.
		/// </summary>
		internal TCanvas FCanvas;
		
		/// <summary>
		/// Zero means a single-column list; any other value turns on the multi-column style and
		/// sets the column count used by SetColumnWidth.
		/// </summary>
		internal int FColumns;
		
		internal int FItemHeight;
		
		/// <summary>
		/// Virtual item count saved by DestroyWnd for CreateWnd to restore; -1 means there is
		/// nothing to restore.
		/// </summary>
		internal int FOldCount;
		
		internal TListBoxStyle FStyle;
		
		internal bool FIntegralHeight;
		
		internal bool FSorted;
		
		internal bool FExtendedSelect;
		
		internal int FTabWidth;
		
		/// <summary>
		/// Copy of the items taken while the window is destroyed; CreateWnd assigns it back and
		/// frees it.
		/// </summary>
		internal TStringList FSaveItems;
		
		internal int FSaveTopIndex;
		
		internal int FSaveItemIndex;
		
		internal TDrawItemEvent FOnDrawItem;
		
		internal TMeasureItemEvent FOnMeasureItem;
		
		internal TLBGetDataEvent FOnData;
		
		internal TLBFindDataEvent FOnDataFind;
		
		internal TLBGetDataObjectEvent FOnDataObject;
		
		internal int FAutoCompleteDelay;
		
		protected internal bool FMoving;
		
		internal int GetItemHeight()
		{
			int Result;
			
			Result = FItemHeight;
			// Only a standard-style list with a live window asks the window for the real height of
			// item 0; owner-draw styles and a list without a window report the stored FItemHeight.
			if (HandleAllocated() && FStyle == TListBoxStyle.lbStandard)
			{
				TRect Rect = GetItemRect(0);
				Result = Rect.Bottom - Rect.Top;
			}
			return Result;
		}
		
		internal TRect GetItemRect(int Index)
		{
			// The rectangle is received through unmanaged memory: the message writes into the
			// buffer, which is copied into a managed TRect and freed in the finally block even
			// when the call throws.
			IntPtr PRect = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TRect)));
			try
			{
				Perform(Unit.LB_GETITEMRECT, Index, PRect);
				return (TRect) Marshal.PtrToStructure(PRect, typeof(TRect));
			}
			finally
			{
				Marshal.FreeHGlobal(PRect);
			}
		}
		
		internal int GetTopIndex()
		{
			return Windows.Unit.SendMessage(Handle, Unit.LB_GETTOPINDEX, 0, 0);
		}
		
		internal void SetBorderStyle(TBorderStyle Value)
		{
			if (FBorderStyle != Value)
			{
				FBorderStyle = Value;
				// The border is part of the window style built in CreateParams, so it only takes
				// effect on a new window.
				RecreateWnd();
			}
		}
		
		internal void SetColumnWidth()
		{
			// Nothing is sent for a single-column list or a control with no width.
			if (FColumns > 0 && Width > 0)
			{
				// The client width is split evenly across the columns, with a floor of one pixel:
				// a client width of 120 with 3 columns gives a column width of 40.
				int ColWidth = (int) Elrevia.Delphi.System.Unit.bfv((double) ClientWidth / FColumns);
				if (ColWidth < 1)
					ColWidth = 1;
				Windows.Unit.SendMessage(Handle, Unit.LB_SETCOLUMNWIDTH, ColWidth, 0);
			}
		}
		
		internal void SetColumns(int Value)
		{
			// Switching between zero and a nonzero column count flips the multi-column style bit,
			// which needs a new window; a change between two nonzero counts only recomputes the
			// column width.
			if (FColumns != Value)
				if (FColumns == 0 || Value == 0)
				{
					FColumns = Value;
					RecreateWnd();
				}
				else
				{
					FColumns = Value;
					if (HandleAllocated())
						SetColumnWidth();
				}
		}
		
		internal void SetCount([In] int Value)
		{
			int Addr;
			
			TListBoxStyle LStyle = Style;
			// A count can be set only on a virtual list; any other style throws right away. If the
			// window refuses the count, the call throws and FCount keeps its old value.
			if (LStyle == TListBoxStyle.lbVirtual || LStyle == TListBoxStyle.lbVirtualOwnerDraw)
			{
				Addr = Windows.Unit.SendMessage(Handle, 423, Value, 0);
				if (Addr != Unit.LB_ERR && Addr != Unit.LB_ERRSPACE)
				{
					FCount = Value;
					return ;
				}
				throw ExceptionHelper.CreateFmt(Elrevia.Delphi.System.Unit.bge(typeof(System.Exception).TypeHandle), Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SErrorSettingCount"), new object[] { get_Name() });
			}
			throw ExceptionHelper.CreateFmt(Elrevia.Delphi.System.Unit.bge(typeof(System.Exception).TypeHandle), Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SListBoxMustBeVirtual"), new object[] { get_Name() });
		}
		
		internal void SetExtendedSelect(bool Value)
		{
			if (Value != FExtendedSelect)
			{
				FExtendedSelect = Value;
				RecreateWnd();
			}
		}
		
		internal void SetIntegralHeight(bool Value)
		{
			if (Value != FIntegralHeight)
			{
				FIntegralHeight = Value;
				RecreateWnd();
				RequestAlign();
			}
		}
		
		internal void SetItemHeight(int Value)
		{
			if (FItemHeight != Value && Value > 0)
			{
				FItemHeight = Value;
				RecreateWnd();
			}
		}
		
		internal void SetItems(TStrings Value)
		{
			TListBoxStyle LStyle = Style;
			// Assigning strings to a virtual list first drops it to the matching non-virtual style
			// (virtual to standard, virtual owner-draw to fixed owner-draw), so the assigned
			// strings are held in Items.
			if (LStyle == TListBoxStyle.lbVirtual || LStyle == TListBoxStyle.lbVirtualOwnerDraw)
			{
				{
					switch (Style)
					{
						
						case TListBoxStyle.lbVirtual:
							Style = TListBoxStyle.lbStandard;
							break;
						
						case TListBoxStyle.lbVirtualOwnerDraw:
							Style = TListBoxStyle.lbOwnerDrawFixed;
							break;
						}
				}
			}
			// Assign goes through Items, so for the standard styles the strings reach the window
			// through the list box string list.
			Items.Assign(Value);
		}
		
		internal void SetSelected(int Index, bool Value)
		{
			// Multi-select lists set each item's selection state on its own, with the index in the
			// second message parameter. Single-select lists only move the current selection, and
			// clearing it sends -1 regardless of Index.
			if (FMultiSelect)
			{
				if (Windows.Unit.SendMessage(Handle, Unit.LB_SETSEL, Value?1:0, Index) == Unit.LB_ERR)
				{
					throw EListError.CreateFmt(Elrevia.Vcl.Classes.EListError.fk.anz, Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.RTLConsts.Unit), "Elrevia.Vcl.RTLConsts:SListIndexError"), new object[] { Index });
				}
			}
			else
			{
				if (Value)
				{
					if (Windows.Unit.SendMessage(Handle, Unit.LB_SETCURSEL, Index, 0) == Unit.LB_ERR)
					{
						throw EListError.CreateFmt(Elrevia.Vcl.Classes.EListError.fk.anz, Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.RTLConsts.Unit), "Elrevia.Vcl.RTLConsts:SListIndexError"), new object[] { Index });
					}
				}
				else
				{
					Windows.Unit.SendMessage(Handle, Unit.LB_SETCURSEL, -1, 0);
				}
			}
		}
		
		internal void SetSorted(bool Value)
		{
			TListBoxStyle LStyle = Style;
			// Sorting is ignored for the virtual styles, where the window holds no strings it
			// could sort.
			if (LStyle != TListBoxStyle.lbVirtual && LStyle != TListBoxStyle.lbVirtualOwnerDraw && FSorted != Value)
			{
				FSorted = Value;
				RecreateWnd();
			}
		}
		
		internal void SetStyle(TListBoxStyle Value)
		{
			if (FStyle != Value)
			{
				// Entering a virtual style first clears the stored items and turns sorting off,
				// since the data then comes from OnData.
				if (Value == TListBoxStyle.lbVirtual || Value == TListBoxStyle.lbVirtualOwnerDraw)
				{
					Items.Clear();
					Sorted = false;
				}
				FStyle = Value;
				RecreateWnd();
			}
		}
		
		internal void SetTabWidth(int Value)
		{
			// Negative widths are clamped to 0, and 0 turns the tab-stop style off in
			// CreateParams.
			if (Value < 0)
				Value = 0;
			if (FTabWidth != Value)
			{
				FTabWidth = Value;
				RecreateWnd();
			}
		}
		
		internal void SetTopIndex(int Value)
		{
			// Skips the message when the window already shows that item at the top.
			if (GetTopIndex() != Value)
				Windows.Unit.SendMessage(Handle, Unit.LB_SETTOPINDEX, Value, 0);
		}
		
		internal int GetScrollWidth()
		{
			return Windows.Unit.SendMessage(Handle, Unit.LB_GETHORIZONTALEXTENT, 0, 0);
		}
		
		internal void SetScrollWidth([In] int Value)
		{
			// Reads the current extent from the window first, so an unchanged value sends no
			// message.
			if (Value != ScrollWidth)
				Windows.Unit.SendMessage(Handle, Unit.LB_SETHORIZONTALEXTENT, Value, 0);
		}
		
		/// <summary>
		/// Each event has a single handler slot; these synchronized accessors are what the event
		/// add and remove blocks below call.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected internal TDrawItemEvent get_OnDrawItem()
		{
			return FOnDrawItem;
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected internal void set_OnDrawItem(TDrawItemEvent Value)
		{
			FOnDrawItem = Value;
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected internal TMeasureItemEvent get_OnMeasureItem()
		{
			return FOnMeasureItem;
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected internal void set_OnMeasureItem(TMeasureItemEvent Value)
		{
			FOnMeasureItem = Value;
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected internal TLBGetDataEvent get_OnData()
		{
			return FOnData;
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected internal void set_OnData(TLBGetDataEvent Value)
		{
			FOnData = Value;
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected internal TLBGetDataObjectEvent get_OnDataObject()
		{
			return FOnDataObject;
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected internal void set_OnDataObject(TLBGetDataObjectEvent Value)
		{
			FOnDataObject = Value;
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected internal TLBFindDataEvent get_OnDataFind()
		{
			return FOnDataFind;
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected internal void set_OnDataFind(TLBFindDataEvent Value)
		{
			FOnDataFind = Value;
		}
		
		/// <summary>
		/// Handles a request for an item's text. For virtual styles the text comes from OnData and
		/// its platform bytes are copied into the caller's buffer at LParam. The result is the
		/// character count, or LB_ERR when there is no handler or the index lies outside
		/// 0..Count-1. Other styles fall through to the default window handling.
		/// </summary>
		public virtual void LBGetText(ref TMessage Message)
		{
			TListBoxStyle LStyle = Style;
			if (LStyle == TListBoxStyle.lbVirtual || LStyle == TListBoxStyle.lbVirtualOwnerDraw)
			{
				if (FOnData != null && Message.WParam > -1 && Message.WParam < Count)
				{
					string S = "";
					get_OnData()(this, Message.WParam, ref S);
					byte[] bytes = Elrevia.Delphi.System.Unit.PlatformBytesOf(S);
					Marshal.Copy(bytes, 0, (IntPtr) Message.LParam, (bytes != null?bytes.Length:0));
					Message.Result = (S != null?S.Length:0);
				}
				else
				{
					Message.Result = Unit.LB_ERR;
				}
				return ;
			}
			// The message is boxed so DefaultHandler can take it by reference, then unboxed back
			// into the caller's variable.
			object Obj = Message;
			DefaultHandler(ref Obj);
			Message = Obj as TMessage;
		}
		
		/// <summary>
		/// Same flow as LBGetText, but only the length of the text supplied by OnData is returned
		/// and no buffer is written.
		/// </summary>
		public virtual void LBGetTextLen(ref TMessage Message)
		{
			TListBoxStyle LStyle = Style;
			if (LStyle == TListBoxStyle.lbVirtual || LStyle == TListBoxStyle.lbVirtualOwnerDraw)
			{
				if (FOnData != null && Message.WParam > -1 && Message.WParam < Count)
				{
					string S = "";
					get_OnData()(this, Message.WParam, ref S);
					Message.Result = (S != null?S.Length:0);
				}
				else
				{
					Message.Result = Unit.LB_ERR;
				}
				return ;
			}
			object Obj = Message;
			DefaultHandler(ref Obj);
			Message = Obj as TMessage;
		}
		
		public virtual void WMPaint(ref TWMPaint Message)
		{
			// A paint message that carries its own device context is drawn item by item through
			// PaintItems; a normal paint goes to the base handler.
			if (Message.DC != 0)
				PaintItems(ref Message, this);
			else
				base.WMPaint(ref Message);
		}
		
		public virtual void WMSize(ref TWMSize Message)
		{
			base.WMSize(ref Message);
			// Column widths are derived from the client width, so they are recomputed after every
			// resize.
			SetColumnWidth();
		}
		
		public virtual void CNCommand(ref TWMCommand Message)
		{
			switch (Message.NotifyCode)
			{
				
				// A selection change raises both Changed and Click, while a double click raises
				// only DblClick; other notifications are ignored.
				case Unit.LBN_SELCHANGE:
					Changed();
					Click();
					break;
				
				case Unit.LBN_DBLCLK:
					DblClick();
					break;
				}
		}
		
		public virtual void CNDrawItem(ref TWMDrawItem Message)
		{
			TOwnerDrawState State;
			
			tagDRAWITEMSTRUCT DrawStruct = Message.DrawItemStruct;
			// The state flags are derived from the low 16 bits of the native item state.
			State = (TOwnerDrawState) (ushort) Elrevia.Delphi.System.Unit.bgj(DrawStruct.itemState & 65535u, 2, 0, 4, 0);
			// The canvas borrows the device context from the draw structure and starts from the
			// control's font and brush for every item.
			FCanvas.Handle = DrawStruct.hDC;
			FCanvas.Font = Font;
			FCanvas.Brush = Brush;
			// Selected real items are drawn in the system highlight colors. An itemID below zero
			// marks a draw with no item, which only fills the rectangle.
			if ((int) DrawStruct.itemID >= 0 && (State & TOwnerDrawState.odSelected) != 0)
			{
				FCanvas.Brush.Color = Unit.clHighlight;
				FCanvas.Font.Color = Unit.clHighlightText;
			}
			if ((int) DrawStruct.itemID >= 0)
				DrawItem((int) DrawStruct.itemID, DrawStruct.rcItem, State);
			else
			{
				FCanvas.FillRect(DrawStruct.rcItem);
			}
			// The focus rectangle is drawn after the item so it sits on top of whatever DrawItem
			// painted.
			if ((State & TOwnerDrawState.odFocused) != 0)
				Windows.Unit.DrawFocusRect(DrawStruct.hDC, ref DrawStruct.rcItem);
			// The handle is released so the canvas never keeps a device context that is only valid
			// during this message.
			FCanvas.Handle = 0;
		}
		
		public virtual void CNMeasureItem(ref TWMMeasureItem Message)
		{
			int Height;
			
			tagMEASUREITEMSTRUCT MeasureStruct = Message.MeasureItemStruct;
			// Every item starts at FItemHeight; only the variable-height owner-draw style lets
			// MeasureItem change it.
			MeasureStruct.itemHeight = (uint) FItemHeight;
			if (FStyle == TListBoxStyle.lbOwnerDrawVariable)
			{
				Height = (int) MeasureStruct.itemHeight;
				MeasureItem((int) MeasureStruct.itemID, ref Height);
				MeasureStruct.itemHeight = (uint) Height;
			}
			// The structure is a value copy, so the changed height has to be written back into the
			// message.
			Message.MeasureItemStruct = MeasureStruct;
		}
		
		public virtual void WMLButtonDown(ref TWMMouse Message)
		{
			TShiftState KeysState = Forms.Unit.KeysToShiftState((ushort) Message.Keys);
			// With automatic dragging in a multi-select list, a click on an already selected item
			// (no Shift, or with Ctrl) starts the drag and skips the base handler, so the click
			// does not change the existing selection.
			if (DragMode == TDragMode.dmAutomatic && FMultiSelect)
			{
				if ((KeysState & TShiftState.ssShift) == 0 || (KeysState & TShiftState.ssCtrl) != 0)
				{
					int Index = ItemAtPos(Windows.Unit.SmallPointToPoint(Message.Pos), true);
					if (Index >= 0 && this [ Index ])
					{
						BeginDrag(false, -1);
						return ;
					}
				}
			}
			base.WMLButtonDown(ref Message);
			// In any other case the click is handled normally first and then starts a drag, unless
			// a multi-select list was clicked with Ctrl or Shift held, which stays a selection
			// gesture.
			if (DragMode == TDragMode.dmAutomatic)
				if (!FMultiSelect || ((KeysState & TShiftState.ssCtrl) == 0 && (KeysState & TShiftState.ssShift) == 0))
					BeginDrag(false, -1);
		}
		
		public virtual void CMCtl3DChanged(ref TMessage Message)
		{
			// CreateParams chooses between a plain border and a client edge from Ctl3D, so a
			// change needs a new window when the border style is MaxValue.
			if (Controls.Unit.NewStyleControls && FBorderStyle == TBorderStyle.MaxValue)
				RecreateWnd();
			base.CMCtl3DChanged(ref Message);
		}
		
		protected internal override void CreateParams(ref TCreateParams Params)
		{
			uint i;
			
			base.CreateParams(ref Params);
			CreateSubClass(ref Params, "LISTBOX");
			// The selection-mode bits come from lookup tables indexed by the flag: the extended
			// tables when FExtendedSelect is set, the plain multi-select tables otherwise.
			if (FExtendedSelect)
				i = Unit.ExtendSelects[FMultiSelect?1:0];
			else
				i = Unit.MultiSelects[FMultiSelect?1:0];
			// Every style-related field is turned into window style bits here, which is why their
			// setters recreate the window. LBS_NOTIFY is always included; CNCommand relies on the
			// selection change and double-click notifications.
			Params.Style |= (Unit.WS_HSCROLL | Unit.WS_VSCROLL | Unit.LBS_NOTIFY | Unit.LBStyles[(int) FStyle] | Unit.Sorteds[FSorted?1:0] | i | Unit.IntegralHeights[FIntegralHeight?1:0] | Unit.MultiColumns[FColumns != 0?1:0] | Unit.Data[Style == TListBoxStyle.lbVirtual || Style == TListBoxStyle.lbVirtualOwnerDraw?1:0] | Unit.BorderStyles[(int) FBorderStyle] | Unit.TabStops[FTabWidth != 0?1:0]);
			// With the MaxValue border style and 3D controls, the flat border is swapped for a
			// sunken client edge.
			if (Controls.Unit.NewStyleControls && Ctl3D && FBorderStyle == TBorderStyle.MaxValue)
			{
				Params.Style = Params.Style & ~ Unit.WS_BORDER;
				Params.ExStyle |= Unit.WS_EX_CLIENTEDGE;
			}
			// The horizontal and vertical redraw class styles are removed, so a resize does not
			// force a full repaint of the window.
			Params.WindowClass.style &= ~ (Unit.CSHREDRAW[UseRightToLeftAlignment()?1:0] | Unit.CS_VREDRAW);
		}
		
		protected internal override void CreateWnd()
		{
			int Width, Height;
			
			// The size is read before the window exists and reapplied afterwards with
			// SetWindowPos, so the size the control had before creation is kept.
			Width = this.Width;
			Height = this.Height;
			base.CreateWnd();
			Windows.Unit.SetWindowPos(Handle, Unit.HWND_TOP, Left, Top, Width, Height, Unit.SWP_NOZORDER | Unit.SWP_NOACTIVATE);
			if (FTabWidth != 0)
			{
				// The single tab stop is passed as one 32-bit value in unmanaged memory with a
				// count of 1, and freed whether or not the message succeeds.
				IntPtr P = Marshal.AllocHGlobal(4);
				try
				{
					Marshal.WriteInt32(P, FTabWidth);
					Windows.Unit.SendMessage(Handle, Unit.LB_SETTABSTOPS, 1, P);
				}
				finally
				{
					Marshal.FreeHGlobal(P);
				}
			}
			SetColumnWidth();
			// Runs only after a DestroyWnd that saved something. A virtual list gets back its
			// count, a standard list its strings, and both their top index and current item;
			// FOldCount then goes back to -1 so the restore does not repeat.
			if (FOldCount != -1 || FSaveItems != null)
			{
				object SavedItems;
				
				TListBoxStyle LStyle = Style;
				if (LStyle == TListBoxStyle.lbVirtual || LStyle == TListBoxStyle.lbVirtualOwnerDraw)
					Count = FOldCount;
				if (FSaveItems != null)
				{
					FItems.Assign(FSaveItems);
					SavedItems = FSaveItems;
					// FreeAndNil takes an object reference, so the field passes through a local
					// and gets back the nulled value.
					SysUtils.Unit.FreeAndNil(ref SavedItems);
					FSaveItems = (TStringList) SavedItems;
				}
				SetTopIndex(FSaveTopIndex);
				SetItemIndex(FSaveItemIndex);
				FOldCount = -1;
			}
		}
		
		protected internal override void DestroyWnd()
		{
			// An empty list saves nothing, so CreateWnd restores nothing. Virtual lists save only
			// the count; the other styles copy their strings into FSaveItems because the window
			// that holds them is about to go away.
			if (FItems.Count > 0)
			{
				TListBoxStyle LStyle = Style;
				if (LStyle == TListBoxStyle.lbVirtual || LStyle == TListBoxStyle.lbVirtualOwnerDraw)
					FOldCount = FItems.Count;
				else
				{
					FSaveItems = new TStringList();
					FSaveItems.Assign(FItems);
				}
				// The top index and current item are read from the window before base.DestroyWnd
				// releases it.
				FSaveTopIndex = GetTopIndex();
				FSaveItemIndex = GetItemIndex();
			}
			base.DestroyWnd();
		}
		
		/// <summary>
		/// Returns null when no OnData handler is assigned; the handler may also leave the result
		/// null.
		/// </summary>
		protected internal string DoGetData([In] int Index)
		{
			string Result = default(string);
			if (FOnData != null)
				FOnData(this, Index, ref Result);
			return Result;
		}
		
		protected internal object DoGetDataObject([In] int Index)
		{
			object Result = default(object);
			if (FOnDataObject != null)
				FOnDataObject(this, Index, ref Result);
			return Result;
		}
		
		/// <summary>
		/// Without an OnDataFind handler, a search reports -1, which SelectAutoCompleteItem treats
		/// as no match.
		/// </summary>
		protected internal int DoFindData([In] string Data)
		{
			if (FOnDataFind != null)
				return FOnDataFind(this, Data);
			else
				return -1;
		}
		
		protected internal override void WndProc(ref TMessage Message)
		{
			// At run time, with automatic dragging and no drag in progress, a left click or double
			// click is dispatched straight to the message handlers with csLButtonDown set,
			// bypassing base.WndProc. A click that belongs to a child control is consumed here.
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
				if (Message.Msg == Unit.WM_LBUTTONDOWN || Message.Msg == Unit.WM_LBUTTONDBLCLK)
					if (!Dragging() && DragMode == TDragMode.dmAutomatic)
					{
						TWMMouse Msg = new TWMMouse(Message);
						if (IsControlMouseMsg(ref Msg))
							return ;
						ControlState = ControlState | TControlState.csLButtonDown;
						object Obj = Message;
						Dispatch(ref Obj);
						Message = Obj as TMessage;
						return ;
					}
			base.WndProc(ref Message);
		}
		
		/// <summary>
		/// Sends a synthetic press and release at the current cursor position, in client
		/// coordinates and with no keys held, to the default window handling, so the list box gets
		/// the click that the drag held back.
		/// </summary>
		protected internal override void DragCanceled()
		{
			TWMMouse Msg = new TWMMouse();
			Msg.Msg = Unit.WM_LBUTTONDOWN;
			TPoint P;
			Windows.Unit.GetCursorPos(out P);
			Msg.Pos = Windows.Unit.PointToSmallPoint(ScreenToClient(P));
			Msg.Keys = 0;
			Msg.Result = 0;
			object Obj = Msg;
			DefaultHandler(ref Obj);
			Msg = Obj as TWMMouse;
			
			Msg.Msg = Unit.WM_LBUTTONUP;
			Obj = Msg;
			DefaultHandler(ref Obj);
			Msg = Obj as TWMMouse;
		}
		
		protected internal virtual void DrawItem(int Index, TRect Rect, TOwnerDrawState State)
		{
			// An assigned OnDrawItem takes over completely. Without one, the rectangle is filled
			// and the item text is drawn on one line, vertically centered, inset 2 pixels from the
			// leading edge (the left, or the right in right-to-left layout).
			if (FOnDrawItem != null)
				FOnDrawItem(this, Index, Rect, State);
			else
			{
				{
					
					FCanvas.FillRect(Rect);
					if (Index < Count)
					{
						int Flags = DrawTextBiDiModeFlags(Unit.DT_NOPREFIX | Unit.DT_VCENTER | Unit.DT_SINGLELINE);
						if (!UseRightToLeftAlignment())
							Rect.Left = Rect.Left + 2;
						else
							Rect.Right = Rect.Right - 2;
						string S = "";
						TListBoxStyle LStyle = Style;
						// Virtual styles get the text from OnData; the others read it from Items.
						if (LStyle == TListBoxStyle.lbVirtual || LStyle == TListBoxStyle.lbVirtualOwnerDraw)
							S = DoGetData(Index);
						else
							S = Items.get_Strings(Index);
						Windows.Unit.DrawText(FCanvas.Handle, S, (S != null?S.Length:0), ref Rect, (uint) Flags);
					}
				}
			}
		}
		
		protected internal override int GetCount()
		{
			TListBoxStyle LStyle = Style;
			if (LStyle == TListBoxStyle.lbVirtual || LStyle == TListBoxStyle.lbVirtualOwnerDraw)
			{
				{
					return FCount;
				}
			}
			return Items.Count;
		}
		
		protected internal override int GetSelCount()
		{
			// Answered by the window, so it needs a live handle.
			return Windows.Unit.SendMessage(Handle, Unit.LB_GETSELCOUNT, 0, 0);
		}
		
		protected internal virtual void MeasureItem(int Index, ref int Height)
		{
			if (FOnMeasureItem != null)
				FOnMeasureItem(this, Index, ref Height);
		}
		
		protected internal virtual object InternalGetItemData(int Index)
		{
			return GetItemData(Index);
		}
		
		protected internal virtual void InternalSetItemData(int Index, object AData)
		{
			SetItemData(Index, AData);
		}
		
		protected internal virtual object GetItemData(int Index)
		{
			// Any index outside the stored objects, including negative ones, gives null instead of
			// throwing.
			if (Index < 0 || FObjects.Count <= Index)
				return null;
			else
				return FObjects [ Index ];
		}
		
		protected internal override int GetItemIndex()
		{
			// A multi-select list reports the item with the focus caret; a single-select list
			// reports its single selection, which is -1 when nothing is selected.
			if (MultiSelect)
				return Windows.Unit.SendMessage(Handle, Unit.LB_GETCARETINDEX, 0, 0);
			else
				return Windows.Unit.SendMessage(Handle, Unit.LB_GETCURSEL, 0, 0);
		}
		
		protected internal bool GetSelected(int Index)
		{
			// The window answers -1 for an invalid index, which becomes a list index error; any
			// other nonzero answer means the item is selected.
			int i = Windows.Unit.SendMessage(Handle, Unit.LB_GETSEL, Index, 0);
			if (i == -1)
			{
				throw EListError.CreateFmt(Elrevia.Vcl.Classes.EListError.fk.anz, Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.RTLConsts.Unit), "Elrevia.Vcl.RTLConsts:SListIndexError"), new object[] { Index });
			}
			return (-(i != 0?1:0) != 0);
		}
		
		protected internal override void KeyPress(ref char Key)
		{
			base.KeyPress(ref Key);
			if (FAutoComplete)
			{
				// The tick difference is computed on unsigned values before the cast, so it stays
				// correct across a tick-count wraparound. With a delay of 500, keys at 1000 and
				// 1300 ms are 300 apart and extend the filter, while a key at 2000 ms, 700 after
				// the last, starts a new one.
				if ((int) (Windows.Unit.GetTickCount() - FLastTime) >= FAutoCompleteDelay)
					FFilter = "";
				FLastTime = Windows.Unit.GetTickCount();
				// Backspace takes a character off the filter; any other key is appended to it.
				if (Key != Unit.VK_BACK)
					FFilter = FFilter + Elrevia.Delphi.System.Unit.bhf(Key);
				else
				{
					string Filter = FFilter;
					{
						Elrevia.Delphi.System.Unit.bhb(ref FFilter, (Filter != null?Filter.Length:0), 1);
					}
				}
				{
					string Filter = FFilter;
					// A non-empty filter searches for a match, while an emptied filter jumps to
					// the first item and raises Click.
					if ((Filter != null?Filter.Length:0) > 0)
						SelectAutoCompleteItem(ref Key, this);
					else
					{
						ItemIndex = 0;
						Click();
					}
				}
			}
		}
		
		protected internal virtual void SetItemData(int Index, object AData)
		{
			if (Index >= 0)
			{
				// Setting data past the end grows the object list to Index + 1 first; negative
				// indexes are ignored.
				if (FObjects.Count <= Index)
					FObjects.Count = Index + 1;
				FObjects [ Index ] = AData;
			}
		}
		
		protected internal virtual void ResetContent()
		{
			TListBoxStyle LStyle = Style;
			// Virtual lists hold no strings or objects here, so nothing is reset for them.
			if (LStyle != TListBoxStyle.lbVirtual && LStyle != TListBoxStyle.lbVirtualOwnerDraw)
			{
				Windows.Unit.SendMessage(Handle, Unit.LB_RESETCONTENT, 0, 0);
				FObjects.Clear();
			}
		}
		
		protected internal virtual void DeleteString(int Index)
		{
			// The string is removed from the window first, then the matching object slot, which
			// keeps later objects lined up with their items.
			Windows.Unit.SendMessage(Handle, Unit.LB_DELETESTRING, Index, 0);
			TListBoxStyle LStyle = Style;
			if (LStyle != TListBoxStyle.lbVirtual && LStyle != TListBoxStyle.lbVirtualOwnerDraw)
				if (FObjects.Count > Index)
					FObjects.Delete(Index);
		}
		
		protected internal override void SetMultiSelect(bool Value)
		{
			if (FMultiSelect != Value)
			{
				FMultiSelect = Value;
				// The selection mode is a window style bit from CreateParams, so the window is
				// recreated.
				RecreateWnd();
			}
		}
		
		protected internal override void SetItemIndex([In] int Value)
		{
			// Multi-select lists move the caret, single-select lists move the selection; no
			// message is sent when the index is unchanged.
			if (GetItemIndex() != Value)
				if (MultiSelect)
					Windows.Unit.SendMessage(Handle, Unit.LB_SETCARETINDEX, Value, 0);
				else
					Windows.Unit.SendMessage(Handle, Unit.LB_SETCURSEL, Value, 0);
		}
		
		public TCustomListBox(Component AOwner) : base(AOwner)
		{
			// Framing is added only when the platform lacks new-style controls.
			if (Controls.Unit.NewStyleControls)
				ControlStyle = TControlStyle.csSetCaption | TControlStyle.csOpaque | TControlStyle.csDoubleClicks;
			else
				ControlStyle = TControlStyle.csFramed | TControlStyle.csSetCaption | TControlStyle.csOpaque | TControlStyle.csDoubleClicks;
			Width = 121;
			Height = 97;
			TabStop = true;
			ParentColor = false;
			// Defaults: 121 by 97 pixels, auto-complete on with a 500 ms key gap, 16-pixel items,
			// extended selection, and FOldCount at -1 so CreateWnd has nothing to restore.
			FAutoComplete = true;
			// The string list and the canvas are linked back to this control so they can act on
			// its window.
			FItems = new TListBoxStrings();
			((TListBoxStrings) FItems).ListBox = this;
			FObjects = new TList();
			FCanvas = new TControlCanvas();
			((TControlCanvas) FCanvas).Control = this;
			FItemHeight = 16;
			FBorderStyle = TBorderStyle.MaxValue;
			FExtendedSelect = true;
			FOldCount = -1;
			FAutoCompleteDelay = 500;
		}
		
		public override void Dispose()
		{
			// The Disposed_ flag makes a second call do nothing; FSaveItems exists only between
			// DestroyWnd and CreateWnd, so it may be null.
			if (!Disposed_)
			{
				base.Dispose();
				FCanvas.Free();
				FItems.Free();
				FSaveItems?.Free();
				Disposed_ = true;
			}
		}
		
		public override void AddItem(string Item, object AObject)
		{
			int I;
			
			// Scans the text for the first NUL character and keeps the characters up to and
			// including it: "ab" followed by NUL and "cd" is stored as "ab" plus NUL. Text without
			// a NUL is added unchanged.
			I = 1;
			int Last = (Item != null?Item.Length:0);
			{
				int Pos = I;
				if (Last >= Pos)
				{
					Last++;
					do
					{
						if (Item [ Pos - 1 ] == 0)
						{
							if (Item == null)
								Item = string.Empty;
							if (Pos > Item.Length)
							{
								Item = Item.PadRight(Pos);
								break;
							}
							else
							{
								Item = Item.Substring(0, Pos);
								break;
							}
						}
						Pos++;
					}
					while (Pos != Last);
				}
			}
			Items.AddObject(Item, AObject);
		}
		
		public override void Clear()
		{
			FItems.Clear();
		}
		
		public override void ClearSelection()
		{
			// A multi-select list deselects each item one at a time; a single-select list just
			// sets ItemIndex to -1.
			if (MultiSelect)
			{
				int First = 0;
				int Last = Items.Count - 1;
				{
					int I = First;
					if (Last >= I)
					{
						Last++;
						do
						{
							this[I] = false;
							I++;
						}
						while (I != Last);
					}
				}
			}
			else
				ItemIndex = -1;
		}
		
		public override void CopySelection(TCustomListControl Destination)
		{
			// Each selected item is copied with both its text and its data object through the
			// destination's AddItem, in list order.
			if (MultiSelect)
			{
				int First = 0;
				int Last = Items.Count - 1;
				{
					int I = First;
					if (Last >= I)
					{
						Last++;
						do
						{
							if (this[I])
								Destination.AddItem(Items.get_Strings(I), Items.get_Objects(I));
							I++;
						}
						while (I != Last);
					}
				}
			}
			else if (ItemIndex != -1)
				Destination.AddItem(Items.get_Strings(ItemIndex), Items.get_Objects(ItemIndex));
		}
		
		public override void DeleteSelected()
		{
			if (MultiSelect)
			{
				// Items are deleted from the last index downward, so a deletion never shifts an
				// item that has not been checked yet.
				int I = Items.Count - 1;
				if (I >= 0)
					do
					{
						if (this [ I ])
							Items.Delete(I);
						I--;
					}
					while (I != -1);
			}
			else if (ItemIndex != -1)
				Items.Delete(ItemIndex);
		}
		
		/// <summary>
		/// Returns the index of the item under a client point, scanning the visible items from
		/// TopIndex. A point inside the client area but below the last item gives Items.Count when
		/// Existing is false and -1 when it is true, and a point outside the client area always
		/// gives -1.
		/// </summary>
		public int ItemAtPos(TPoint Pos, bool Existing)
		{
			if (Types.Unit.PtInRect(ClientRect, Pos))
			{
				int Result = TopIndex;
				int TheLast = Items.Count;
				while (Result < TheLast)
				{
					TRect Rect = GetItemRect(Result);
					if (Types.Unit.PtInRect(Rect, Pos))
						return Result;
					Result++;
				}
				
				if (!Existing)
					return Result;
			}
			return -1;
		}
		
		public TRect ItemRect(int Index)
		{
			TRect Result;
			
			int Count = this.Items.Count;
			// An index one past the end gets the last item's rectangle moved down by its own
			// height: a last item spanning 32 to 48 gives 48 to 64. Any other index beyond that
			// gives an empty rectangle.
			if (Index == 0 || Index < Count)
				Result = GetItemRect(Index);
			else if (Index == Count)
				{
					Result = GetItemRect(Index - 1);
					Types.Unit.OffsetRect(ref Result, 0, Result.Bottom - Result.Top);
				}
			else
				Result = Types.Unit.EmptyRect;
			return Result;
		}
		
		public override void SelectAll()
		{
			// Single-select lists ignore this call.
			if (FMultiSelect)
			{
				int First = 0;
				int Last = Items.Count - 1;
				{
					int I = First;
					if (Last >= I)
					{
						Last++;
						do
						{
							this[I] = true;
							I++;
						}
						while (I != Last);
					}
				}
			}
		}

        [Browsable(false)]
        public int AutoCompleteDelay
        {
            get { return FAutoCompleteDelay; }
            set { FAutoCompleteDelay = value; }
        }
		
		[Browsable(false)]
		public bool AutoComplete
		{
			get
			{
				return FAutoComplete;
			}
			set
			{
				FAutoComplete = value;
			}
		}
		
		[Browsable(false)]
		public TCanvas Canvas
		{
			get
			{
				return FCanvas;
			}
		}
		
		[Browsable(false)]
		public int Count
		{
			get
			{
				return GetCount();
			}
			// Only a virtual list accepts a count; SetCount throws for any other style.
			[param: In]
			set
			{
				SetCount(value);
			}
		}
		
		[Browsable(false)]
		public TStrings Items
		{
			get
			{
				return FItems;
			}
			set
			{
				SetItems(value);
			}
		}
		
		[IndexerName("Selected")]
		[Browsable(false)]
		public bool this[int Index]
		{
			get
			{
				return GetSelected(Index);
			}
			set
			{
				SetSelected(Index, value);
			}
		}
		
		[Browsable(false)]
		public int ScrollWidth
		{
			get
			{
				return GetScrollWidth();
			}
			[param: In]
			set
			{
				SetScrollWidth(value);
			}
		}
		
		[Browsable(false)]
		public int TopIndex
		{
			get
			{
				return GetTopIndex();
			}
			set
			{
				SetTopIndex(value);
			}
		}
		
		[Browsable(true)]
		[DefaultValue((short) -1)]
		public bool TabStop
		{
			get
			{
				return base.TabStop;
			}
			set
			{
				base.TabStop = value;
			}
		}
		
		protected internal TBorderStyle BorderStyle
		{
			get
			{
				return FBorderStyle;
			}
			set
			{
				SetBorderStyle(value);
			}
		}
		
		protected internal int Columns
		{
			get
			{
				return FColumns;
			}
			set
			{
				SetColumns(value);
			}
		}
		
		protected internal bool ExtendedSelect
		{
			get
			{
				return FExtendedSelect;
			}
			set
			{
				SetExtendedSelect(value);
			}
		}
		
		protected internal bool IntegralHeight
		{
			get
			{
				return FIntegralHeight;
			}
			set
			{
				SetIntegralHeight(value);
			}
		}
		
		protected internal int ItemHeight
		{
			get
			{
				return GetItemHeight();
			}
			set
			{
				SetItemHeight(value);
			}
		}
		
		protected internal bool ParentColor
		{
			get
			{
				return base.ParentColor;
			}
			set
			{
				base.ParentColor = value;
			}
		}
		
		protected internal bool Sorted
		{
			get
			{
				return FSorted;
			}
			set
			{
				SetSorted(value);
			}
		}
		
		protected internal TListBoxStyle Style
		{
			get
			{
				return FStyle;
			}
			set
			{
				SetStyle(value);
			}
		}
		
		protected internal int TabWidth
		{
			get
			{
				return FTabWidth;
			}
			set
			{
				SetTabWidth(value);
			}
		}
		
		[Browsable(false)]
		protected internal event TDrawItemEvent OnDrawItem
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnDrawItem(value);
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if ((object) get_OnDrawItem() == (object) value)
					set_OnDrawItem(null);
			}
		}
		
		[Browsable(false)]
		protected internal event TMeasureItemEvent OnMeasureItem
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnMeasureItem(value);
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if ((object) get_OnMeasureItem() == (object) value)
					set_OnMeasureItem(null);
			}
		}
		
		[Browsable(false)]
		protected internal event TLBGetDataEvent OnData
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnData(value);
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if ((object) get_OnData() == (object) value)
					set_OnData(null);
			}
		}
		
		[Browsable(false)]
		protected internal event TLBGetDataObjectEvent OnDataObject
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnDataObject(value);
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if ((object) get_OnDataObject() == (object) value)
					set_OnDataObject(null);
			}
		}
		
		[Browsable(false)]
		protected internal event TLBFindDataEvent OnDataFind
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnDataFind(value);
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if ((object) get_OnDataFind() == (object) value)
					set_OnDataFind(null);
			}
		}
		
		static TCustomListBox()
		{
			// Forces the class constructor of Unit to run, so the style lookup tables used by
			// CreateParams are set up before any list box exists.
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		
		/// <summary>
		/// Paints into the device context supplied with the paint message by simulating the
		/// owner-draw cycle. For each item from TopIndex down it dispatches a measure message and
		/// then a draw message to the control, so CNMeasureItem and CNDrawItem do the work just as
		/// for a window-driven paint.
		/// </summary>
		private static void PaintItems(
			[In] ref TWMPaint Message,
			[In] TCustomListBox Self)
		{
			int I, H;
			tagMEASUREITEMSTRUCT MeasureItemStruct = new tagMEASUREITEMSTRUCT();
			TWMDrawItem DrawItem = null;
			TWMMeasureItem MeasureItem = null;
			tagDRAWITEMSTRUCT DrawItemStruct = new tagDRAWITEMSTRUCT();
			TRect Rect;
			int ClientWd;
			IntPtr DIS_ptr = IntPtr.Zero, MIS_ptr = IntPtr.Zero;
			object Obj;
			
			// An empty list only fills its client area with the control color; the brush is freed
			// afterwards.
			if (Self.Items.Count == 0)
			{
				TBrush Brush = new TBrush();
				try
				{
					Brush.Color = Self.Color;
					uint DC = Message.DC;
					TRect ClientRect = Self.ClientRect;
					Windows.Unit.FillRect(DC, ref ClientRect, Brush.Handle);
				}
				finally
				{
					Brush.Free();
				}
				return ;
			}
			try
			{
				DrawItem = new TWMDrawItem();
				DrawItem.Msg = (uint) Controls.Unit.CN_DRAWITEM;
				// Both structures travel through unmanaged buffers referenced by the message
				// LParam; the finally block frees whichever buffers were allocated.
				DIS_ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(tagDRAWITEMSTRUCT)));
				DrawItem.OriginalMessage.LParam = DIS_ptr;
				DrawItem.Ctl = Self.Handle;
				DrawItemStruct.CtlType = Unit.ODT_LISTBOX;
				DrawItemStruct.itemAction = Unit.ODA_DRAWENTIRE;
				DrawItemStruct.itemState = 0;
				DrawItemStruct.hDC = Message.DC;
				DrawItemStruct.CtlID = Self.Handle;
				DrawItemStruct.hwndItem = Self.Handle;
				
				MeasureItem = new TWMMeasureItem();
				MeasureItem.Msg = (uint) Controls.Unit.CN_MEASUREITEM;
				MeasureItem.IDCtl = Self.Handle;
				MIS_ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(tagMEASUREITEMSTRUCT)));
				MeasureItem.OriginalMessage.LParam = MIS_ptr;
				MeasureItemStruct.CtlType = Unit.ODT_LISTBOX;
				MeasureItemStruct.CtlID = Self.Handle;
				I = 0;
				H = Self.TopIndex;
				Windows.Unit.GetClipBox(Message.DC, out Rect);
				int MaxHeight = Self.Height;
				ClientWd = Self.Width;
				if (I < MaxHeight)
				{
					do
					{
						MeasureItemStruct.itemID = (uint) H;
						if (H < Self.Items.Count && Self.Items.get_Objects(H) != null)
							MeasureItemStruct.itemData = (uint) H;
						MeasureItemStruct.itemWidth = (uint) ClientWd;
						MeasureItemStruct.itemHeight = (uint) Self.FItemHeight;
						DrawItemStruct.itemData = MeasureItemStruct.itemData;
						DrawItemStruct.itemID = (uint) H;
						// The measure structure is written out, handled, then read back, so the
						// height the handler chose sets this item's rectangle and the next offset.
						Marshal.StructureToPtr(MeasureItemStruct, MIS_ptr, false);
						Obj = MeasureItem;
						Self.Dispatch(ref Obj);
						MeasureItem = Obj as TWMMeasureItem;
						MeasureItemStruct = (tagMEASUREITEMSTRUCT) Marshal.PtrToStructure(MIS_ptr, typeof(tagMEASUREITEMSTRUCT));
						
						DrawItemStruct.rcItem = Types.Unit.Rect(0, I, (int) MeasureItemStruct.itemWidth, I + (int) MeasureItemStruct.itemHeight);
						Marshal.StructureToPtr(DrawItemStruct, DIS_ptr, false);
						Obj = DrawItem;
						Self.Dispatch(ref Obj);
						DrawItem = Obj as TWMDrawItem;
						I = I + (int) MeasureItemStruct.itemHeight;
						H = H + 1;
					}
					while (H < Self.Items.Count && I < MaxHeight);
				}
			}
			finally
			{
				if (DrawItem != null)
					if (DIS_ptr != IntPtr.Zero)
						Marshal.FreeHGlobal(DIS_ptr);
				if (MeasureItem != null)
					if (MIS_ptr != IntPtr.Zero)
						Marshal.FreeHGlobal(MIS_ptr);
			}
		}
		
		private static void SelectAutoCompleteItem(
			[In] ref char Key,
			[In] TCustomListBox Self)
		{
			int IdxComplete;
			{
				{
					// Virtual lists search through OnDataFind; the others ask the window for the
					// first item starting with the filter, where -1 as the start index searches
					// the whole list.
					if (Self.Style == TListBoxStyle.lbVirtual || Self.Style == TListBoxStyle.lbVirtualOwnerDraw)
						IdxComplete = Self.DoFindData(Self.FFilter);
					else
						IdxComplete = Messages.Unit.SendTextMessage(Self.Handle, Unit.LB_FINDSTRING, -1, Self.FFilter);
					if (IdxComplete != -1)
					{
						// In a multi-select list the match becomes the only selected item by
						// clearing everything and then selecting the one-item range from the match
						// to itself.
						if (Self.MultiSelect)
						{
							Self.ClearSelection();
							Windows.Unit.SendMessage(Self.Handle, Unit.LB_SELITEMRANGE, 1, Windows.Unit.MakeLParam((ushort) IdxComplete, (ushort) IdxComplete));
						}
						Self.ItemIndex = IdxComplete;
						Self.Click();
					}
					// Backspace, Enter and Escape keep their normal handling; any other key is
					// cleared to '\0' so it is not processed again after the search.
					switch ((int) Key)
					{
						
						case Unit.VK_BACK:
						case Unit.VK_RETURN:
						case Unit.VK_ESCAPE:
							break;
						
						default:
							Key = '\0';
							break;
						}
				}
			}
		}
		
		/// <summary>
		/// Factory that builds TCustomListBox instances for an owner, with the multi-select list
		/// control factory as its parent.
		/// </summary>
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class ListBoxFactory:
			MultiSelectListControlFactory
		{
			public static ListBoxFactory Default;
			
			public ListBoxFactory()
			{
				FInstanceTypeHandle = typeof(TCustomListBox).TypeHandle;
				FClassParent = TCustomMultiSelectListControl.MultiSelectListControlFactory.SharedFactory2;
			}
			
			/// <summary>
			/// The shared Default instance is created once, and the list box's own static setup is
			/// forced to run with it.
			/// </summary>
			static ListBoxFactory()
			{
				Default = new ListBoxFactory();
				RuntimeHelpers.RunClassConstructor(typeof(TCustomListBox).TypeHandle);
			}
			
			public override object CreateInstance(Component AOwner)
			{
				return new TCustomListBox(AOwner);
			}
		}
	}
}
