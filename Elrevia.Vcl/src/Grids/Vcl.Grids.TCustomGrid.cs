/*
 * Implements an abstract grid control: it lays out rows and columns whose pixel sizes can vary,
 * paints them, and turns keyboard, mouse, timer and scroll-bar input into cell focus, range
 * selection, row and column resizing, row and column dragging, and an in-place editor. Almost
 * every geometric question goes through CalcDrawInfo, which fills a TGridDrawInfo per axis from
 * the cell counts, the top-left cell and the per-cell extents; hit testing, painting, scrolling
 * and invalidation all read that structure. Shared state lives in FCurrent, FAnchor and FTopLeft,
 * in the optional extent arrays FColWidths, FRowHeights and FTabStops, and in FGridState. A mouse
 * press sets FGridState, mouse moves and timer ticks advance it, and MouseUp or CancelMode put it
 * back to gsNormal in a finally block. Subclasses supply DrawCell and may override the virtual
 * hooks for edit text, cell selection and drag approval.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.StdCtrls;
using WinApi = Elrevia.Vcl.Windows.Unit;
using TypesUnit = Elrevia.Vcl.Types.Unit;
using MathUnit = Elrevia.Vcl.Math.Unit;
using FormsUnit = Elrevia.Vcl.Forms.Unit;
using ControlsUnit = Elrevia.Vcl.Controls.Unit;
using GraphicsUnit = Elrevia.Vcl.Graphics.Unit;
using SystemUnit = Elrevia.Delphi.System.Unit;

namespace Elrevia.Vcl.Grids

{
	public abstract class TCustomGrid : TCustomControl 
	{
		/// <summary>
		/// The corner of the selection opposite FCurrent. GetSelection builds the selected
		/// rectangle from these two cells. Under goRowSelect the anchor's X is pinned to the last
		/// column, so the selection covers the whole row.
		/// </summary>
		internal TGridCoord FAnchor;
		internal TBorderStyle FBorderStyle;
		/// <summary>
		/// InternalUpdateEditor sets this from the editor's MaxLength: false when MaxLength is -1,
		/// true otherwise. CanEditModify returns it unless a subclass overrides that method.
		/// </summary>
		internal bool FCanEditModify;
		internal int FColCount;
		/// <summary>
		/// Optional per-column widths. When the array is null or empty, every column uses
		/// DefaultColWidth. Column Index is stored at slot Index+1, so every read and write here
		/// adds one to the column number.
		/// </summary>
		internal int [] FColWidths;
		/// <summary>
		/// Optional per-column tab-stop flags, stored as 1 or 0 at slot Index+1. When the array is
		/// empty, every column counts as a tab stop.
		/// </summary>
		internal int [] FTabStops;
		/// <summary>
		/// The focused cell. Col reads its X and Row reads its Y; MoveCurrent keeps it inside the
		/// grid, and under goRowSelect its X is set to FixedCols.
		/// </summary>
		internal TGridCoord FCurrent;
		internal int FDefaultColWidth;
		internal int FDefaultRowHeight;
		internal int FFixedCols;
		internal int FFixedRows;
		internal TColor FFixedColor;
		internal int FGridLineWidth;
		internal TGridOptions FOptions;
		internal int FRowCount;
		internal int [] FRowHeights;
		internal TScrollStyle FScrollBars;
		/// <summary>
		/// The first scrolled (non-fixed) column and row shown just after the fixed area. LeftCol
		/// and TopRow expose it, and MoveTopLeft and ClampInView are the usual ways it changes.
		/// </summary>
		internal TGridCoord FTopLeft;
		/// <summary>
		/// While a row or column is being resized, this holds the index of the row or column being
		/// resized. FSizingPos holds the pixel position of the dotted sizing line. FSizingOfs holds
		/// the distance between that line and the cursor at the press, so the line keeps that
		/// distance from the mouse during the drag.
		/// </summary>
		internal int FSizingIndex;
		internal int FSizingPos;
		internal int FSizingOfs;
		/// <summary>
		/// The index of the row or column being dragged, and the index where it would land.
		/// DrawMove draws its marker at the FMovePos cell.
		/// </summary>
		internal int FMoveIndex;
		internal int FMovePos;
		/// <summary>
		/// The cursor position in client coordinates. WMNCHitTest stores it, and WMSetCursor reads
		/// it to decide whether to show a split cursor.
		/// </summary>
		internal TPoint FHitTest;
		internal TInplaceEdit FInplaceEdit;
		/// <summary>
		/// The cell whose text the editor currently holds. A value of -1 means no cell, and
		/// UpdateText then writes nothing back.
		/// </summary>
		internal int FInplaceCol;
		internal int FInplaceRow;
		/// <summary>
		/// A horizontal pixel offset into the single scrolled column, used only when ColCount is 1.
		/// HorzScroll sets it, and Paint subtracts it from the start X of the non-fixed cells.
		/// </summary>
		internal int FColOffset;
		internal bool FDefaultDrawing;
		internal bool FEditorMode;
		/// <summary>
		/// The current mouse mode: normal, selecting, sizing or moving. Mouse, timer and cancel
		/// handlers switch on it, and every path that ends a drag sets it back to gsNormal.
		/// </summary>
		protected internal TGridState FGridState;
		/// <summary>
		/// Controls whether DefineProperties streams ColWidths and RowHeights at all.
		/// </summary>
		protected internal bool FSaveCellExtents;
		/// <summary>
		/// Options that CalcSizingState ORs in while the component is in design mode, so rows and
		/// columns can be sized in the designer even when Options lacks goRowSizing or goColSizing.
		/// </summary>
		protected internal TGridOptions DesignOptionsBoost;
		/// <summary>
		/// When this is set, FinalizeExtents repaints the whole grid after a size change instead of
		/// only the cells past the old visible edge.
		/// </summary>
		protected internal bool VirtualView;
		
		protected internal TBorderStyle BorderStyle { get { return FBorderStyle; } set { SetBorderStyle(value); } }
		protected internal int Col { get { return FCurrent.X; } set { SetCol(value); } }
		protected internal new TColor Color { get { return base.Color; } set { base.Color = value; } }
		protected internal new bool stored_Color() { return base.stored_Color();}
		protected internal int ColCount { get { return FColCount; } set { SetColCount(value); } }
		/// <summary>
		/// Column width indexer. Reading falls back to DefaultColWidth when no custom widths exist
		/// or Index is past the last column. Writing creates the width array on first use and
		/// throws for Index &gt;= ColCount.
		/// </summary>
		[IndexerName("ColWidths")]
		protected internal int this [int Index]
		{
		    get { return GetColWidths(Index); }
		    set { SetColWidths(Index, value); }
		}
		protected internal int DefaultColWidth {get { return FDefaultColWidth;} set { SetDefaultColWidth(value);}}
		protected internal bool DefaultDrawing {get { return FDefaultDrawing; } set { FDefaultDrawing = value; } }
		protected internal int DefaultRowHeight {get { return FDefaultRowHeight;} set { SetDefaultRowHeight(value);}}
		protected internal bool EditorMode {
			get { return FEditorMode; }
			set { SetEditorMode(value); }
		}
		protected internal TColor FixedColor {get { return FFixedColor;} set { SetFixedColor(value);}}
		protected internal int FixedCols {get { return FFixedCols;} set { SetFixedCols(value);}}
		protected internal int FixedRows {get { return FFixedRows;} set { SetFixedRows(value);}}
		protected internal int GridHeight {get { return GetGridHeight(); }}
		protected internal int GridLineWidth {get { return FGridLineWidth; } set { SetGridLineWidth(value); }}
		protected internal int GridWidth { get { return GetGridWidth(); } }
		protected internal TPoint HitTest { get { return FHitTest; }}
		protected internal TInplaceEdit InplaceEditor { get { return FInplaceEdit; }}
		protected internal int LeftCol {get { return FTopLeft.X;} set { SetLeftCol(value);}}
		protected internal TGridOptions Options {get { return FOptions;} set { SetOptions(value);}}
		protected internal new bool ParentColor { get { return base.ParentColor; } set { base.ParentColor = value; } }
		protected internal int Row { get { return FCurrent.Y; } set { SetRow(value); } }
		protected internal int RowCount {get { return FRowCount;} set { SetRowCount(value);}}
		/// <summary>
		/// Row height accessor pair. These follow the same rules as the ColWidths indexer, but for
		/// FRowHeights and DefaultRowHeight.
		/// </summary>
		[SpecialName]
		protected internal int get_RowHeights(int Index) { return GetRowHeights(Index); }
		[SpecialName]
		protected internal void set_RowHeights(int Index, int Value) { SetRowHeights(Index, Value); }
		protected internal TScrollStyle ScrollBars { get { return FScrollBars; } set { SetScrollBars(value); } }
		/// <summary>
		/// Reading builds the rectangle from FCurrent and FAnchor. Writing puts Left/Top into the
		/// anchor and Right/Bottom into the current cell, with no SelectCell call and no clamping.
		/// </summary>
		protected internal TRect Selection { get { return GetSelection(); } set { SetSelection(value); } }
		[SpecialName]
		protected internal bool get_TabStops(int Index) { return GetTabStops(Index); }
		[SpecialName]
		protected internal void set_TabStops(int Index, bool Value) { SetTabStops(Index, Value); }
		protected internal int TopRow {get { return FTopLeft.Y;} set { SetTopRow(value);}}
		/// <summary>
		/// Counts only scrolled cells, from LeftCol or TopRow through the last fully visible one;
		/// fixed cells are not included.
		/// </summary>
		protected internal int VisibleColCount { get { return GetVisibleColCount(); } }
		protected internal int VisibleRowCount { get { return GetVisibleRowCount(); } }

		[DefaultValue((short)(-1))]
		[Browsable(true)]
		public new bool TabStop { get { return base.TabStop; } set { base.TabStop = value; } }
		
		/// <summary>
		/// Sets the control style and the defaults: a 5 by 5 grid with one fixed row and one fixed
		/// column, default cells of 64 by 24 pixels, and so an initial size of 320 by 120.
		/// Initialize runs last, because it reads the fixed counts and Options set above.
		/// </summary>
		public TCustomGrid(Component AOwner) : base(AOwner)
		{
			// csFramed is added only when new-style controls are off; both branches otherwise give
			// the same flags.
			if (ControlsUnit.NewStyleControls)
				ControlStyle = TControlStyle.csCaptureMouse | TControlStyle.csOpaque | 
				TControlStyle.csDoubleClicks | TControlStyle.csNeedsBorderPaint;
			else
				ControlStyle = TControlStyle.csCaptureMouse | TControlStyle.csFramed | 
				TControlStyle.csOpaque | TControlStyle.csDoubleClicks | 
				TControlStyle.csNeedsBorderPaint;
			FCanEditModify = true;
			FColCount = 5;
			FRowCount = 5;
			FFixedCols = 1;
			FFixedRows = 1;
			FGridLineWidth = 1;
			FOptions =	TGridOptions.goFixedVertLine | TGridOptions.goFixedHorzLine |
						TGridOptions.goVertLine | TGridOptions.goHorzLine | TGridOptions.goRangeSelect;
			DesignOptionsBoost =	TGridOptions.goRowSizing | TGridOptions.goColSizing;
			FFixedColor = GraphicsUnit.clBtnFace;
			FScrollBars = TScrollStyle.ssBoth;
			FBorderStyle = TBorderStyle.MaxValue;
			FDefaultColWidth = 64;
			FDefaultRowHeight = 24;
			FDefaultDrawing = true;
			FSaveCellExtents = true;
			FEditorMode = false;
			Color = GraphicsUnit.clWindow;
			ParentColor = false;
			TabStop = true;
			((TWinControl)this).SetBounds(Left, Top, FColCount * FDefaultColWidth, FRowCount * FDefaultRowHeight);
			// Places the top-left, current and anchor cells at the first non-fixed cell.
			Initialize();
		}

		/// <summary>
		/// Frees the editor before base disposal. The Disposed_ flag makes any second call do
		/// nothing.
		/// </summary>
		public override void Dispose()
		{
			if (!Disposed_) {
				FInplaceEdit?.Free();
				base.Dispose();
				Disposed_ = true;
			}
		}

		/// <summary>
		/// Returns the cell under a client point, or (-1,-1) when the point misses either axis. For
		/// example, a point to the right of the last column gets X = -1 from CalcCoordFromPoint, so
		/// Y is also forced to -1.
		/// </summary>
		public TGridCoord MouseCoord(int X, int Y)
		{
			TGridCoord Coord;
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);

			CalcDrawInfo(ref DrawInfo);
			Coord = CalcCoordFromPoint(X, Y, DrawInfo);
			if (Coord.X < 0)
				Coord.Y = - 1;
			else if (Coord.Y < 0)
				Coord.X = - 1;
			return Coord;
		}

		protected internal abstract void DrawCell(int ACol, int ARow, TRect ARect, TGridDrawState AState);

		/// <summary>
		/// Under right-to-left alignment the X coordinate is converted with the mirrored walk; Y
		/// always uses the plain walk.
		/// </summary>
		internal TGridCoord CalcCoordFromPoint(int X, int Y, [In] TGridDrawInfo DrawInfo)
		{
			TGridCoord Result;
			if(!UseRightToLeftAlignment())
				Result.X = CoordFromPos(DrawInfo.Horz, X);
			else
				Result.X = CoordFromPosRTL(this, DrawInfo.Horz, X);
			Result.Y = CoordFromPos(DrawInfo.Vert, Y);
			return Result;
		}

		protected internal void CalcDrawInfo(ref TGridDrawInfo DrawInfo)
		{
			CalcDrawInfoXY(ref DrawInfo, ClientWidth, ClientHeight);
		}

		/// <summary>
		/// CalcFixedInfo must run first, because CalcAxis reads the FixedBoundary, FirstGridCell,
		/// GridCellCount and GetExtent values it writes. UpdateScrollRange passes extents larger
		/// than the client area here, so it can measure as if a scroll bar were absent.
		/// </summary>
		internal void CalcDrawInfoXY(ref TGridDrawInfo DrawInfo, int UseWidth, int UseHeight)
		{
			CalcFixedInfo(ref DrawInfo);
			CalcAxis(ref DrawInfo.Horz, UseWidth);
			CalcAxis(ref DrawInfo.Vert, UseHeight);
		}

		/// <summary>
		/// Walks from the first scrolled cell, adding each cell's extent plus its line width.
		/// Example: FixedBoundary 65, cells 64 wide, line width 1, extent 200. Cell 1 ends at 130
		/// and cell 2 at 195, so both fit; cell 3 would end at 260. The walk then stops with
		/// LastFullVisibleCell 2, FullVisBoundary 195 and GridBoundary clamped to 200.
		/// </summary>
		private static void CalcAxis(ref TGridAxisDrawInfo AxisInfo, int UseExtent)
		{
			AxisInfo.GridExtent = UseExtent;
			AxisInfo.GridBoundary = AxisInfo.FixedBoundary;
			AxisInfo.FullVisBoundary = AxisInfo.FixedBoundary;
			AxisInfo.LastFullVisibleCell = AxisInfo.FirstGridCell;
			for (int i = AxisInfo.FirstGridCell; i <= AxisInfo.GridCellCount-1; i++)
			{
				AxisInfo.GridBoundary = AxisInfo.GridBoundary + (AxisInfo.GetExtent(i) + AxisInfo.EffectiveLineWidth);
				// The test adds EffectiveLineWidth to the extent, so a cell whose trailing grid
				// line falls just past the edge still counts as fully visible.
				if (AxisInfo.GridBoundary > AxisInfo.GridExtent + AxisInfo.EffectiveLineWidth)
				{
					AxisInfo.GridBoundary = AxisInfo.GridExtent;
					break;
				}
				AxisInfo.LastFullVisibleCell = i;
				AxisInfo.FullVisBoundary = AxisInfo.GridBoundary;
			}
		}

		/// <summary>
		/// EffectiveLineWidth becomes 0 when neither line option for this axis is set, so every
		/// later pixel sum leaves out grid lines. FixedBoundary is the sum of the fixed cells plus
		/// their lines; for example, one fixed column 64 wide with a 1-pixel line gives 65.
		/// </summary>
		private static void CalcFixedAxis(TCustomGrid Self, ref TGridAxisDrawInfo Axis, TGridOptions LineOptions, int FixedCount, int FirstCell, int CellCount, TGetExtentsFunc GetExtentFunc)
		{
			if((LineOptions & Self.Options) == 0)
				Axis.EffectiveLineWidth = 0;
			else
				Axis.EffectiveLineWidth = Self.GridLineWidth;
			Axis.FixedBoundary = 0;
			for (int i = 0; i <= FixedCount-1; i++)
				Axis.FixedBoundary = Axis.FixedBoundary + (GetExtentFunc(i) + Axis.EffectiveLineWidth);
			Axis.FixedCellCount = FixedCount;
			Axis.FirstGridCell = FirstCell;
			Axis.GridCellCount = CellCount;
			Axis.GetExtent = GetExtentFunc;
		}

		/// <summary>
		/// Columns use the vertical-line options and rows use the horizontal-line options, because
		/// a column's separator is a vertical line.
		/// </summary>
		protected internal void CalcFixedInfo(ref TGridDrawInfo DrawInfo)
		{
			CalcFixedAxis(this, ref DrawInfo.Horz, TGridOptions.goFixedVertLine | TGridOptions.goVertLine,
				FixedCols, LeftCol, ColCount, new TGetExtentsFunc(this.GetColWidths));
			CalcFixedAxis(this, ref DrawInfo.Vert, TGridOptions.goFixedHorzLine | TGridOptions.goHorzLine,
				FixedRows, TopRow, RowCount, new TGetExtentsFunc(this.GetRowHeights));
		}
		/// <summary>
		/// Reports whether (X,Y) lies on a resizable grid line. State starts at gsNormal and Index
		/// at -1, and they change only when CalcSplitterHit finds a hit. At design time
		/// DesignOptionsBoost is added to the options first. If neither sizing option is set, the
		/// method returns with everything else untouched.
		/// </summary>
		protected internal virtual void CalcSizingState(int X, int Y, ref TGridState State, ref int Index,
			ref int SizingPos, ref int SizingOfs, ref TGridDrawInfo FixedInfo)
		{
		    HitPointState Point;
		    Point.X = X;
		    State = TGridState.gsNormal;
		    Index = -1;
		    TGridOptions Options = this.Options;
		    if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)
		      Options = Options | DesignOptionsBoost;
		    if ((Options & (TGridOptions.goColSizing | TGridOptions.goRowSizing)) == 0)
		      return;
		    // CalcSplitterHit compares against GridExtent when testing for the last edge, so it is
		    // filled from the client size here.
		    FixedInfo.Vert.GridExtent = ClientHeight;
		    FixedInfo.Horz.GridExtent = ClientWidth;
		    // A column line can be sized only from the fixed rows at the top, to the right of the
		    // fixed columns. A row line can be sized only from the fixed columns, below the fixed
		    // rows.
		    if (OverColWidths(ref FixedInfo, ref Point, this) && (Options & TGridOptions.goColSizing) != 0)
		    {
		        /* On Vertical line in fixed area? */
		        if (Y < FixedInfo.Vert.FixedBoundary)
		            CalcSplitterHit(ref Index, ref SizingOfs, ref SizingPos, ref State, this, FixedInfo.Horz, Point.X, TGridState.gsColSizing);
		    }
		    else if (Y > FixedInfo.Vert.FixedBoundary && (Options & TGridOptions.goRowSizing) != 0 && !OverRowHeights(ref FixedInfo, ref Point, this))
		        CalcSplitterHit(ref Index, ref SizingOfs, ref SizingPos, ref State, this, FixedInfo.Vert, Y, TGridState.gsRowSizing);
		}
		/// <summary>
		/// For right-to-left, it sets the window origin to ClientWidth and a negative window width,
		/// so a logical x maps to ClientWidth minus x. On a 300-pixel-wide grid, logical 10 lands
		/// at device 290. Paint calls this with true before drawing and with false afterwards, so
		/// drawing code can work in left-to-right coordinates.
		/// </summary>
		protected internal void ChangeGridOrientation(bool RightToLeftOrientation)
		{
			TPoint WindowOrgVar, WindowExtVar;
			if(RightToLeftOrientation)
			{
				WindowOrgVar = TypesUnit.Point(ClientWidth, 0);
				WindowExtVar = TypesUnit.Point(-1, 1);
				WinApi.SetMapMode(Canvas.Handle, 8); // MM_ANISOTROPIC
				WinApi.SetWindowOrgEx(Canvas.Handle, WindowOrgVar.X, WindowOrgVar.Y, IntPtr.Zero);
				WinApi.SetViewportExtEx(Canvas.Handle, ClientWidth, ClientHeight, IntPtr.Zero);
				WinApi.SetWindowExtEx(Canvas.Handle, WindowExtVar.X * ClientWidth, WindowExtVar.Y * ClientHeight, IntPtr.Zero);
			}
			else
			{
				WindowOrgVar = TypesUnit.Point(0, 0);
				WindowExtVar = TypesUnit.Point(1, 1);
				WinApi.SetMapMode(Canvas.Handle, 8); // MM_ANISOTROPIC
				WinApi.SetWindowOrgEx(Canvas.Handle, WindowOrgVar.X, WindowOrgVar.Y, IntPtr.Zero);
				WinApi.SetViewportExtEx(Canvas.Handle, ClientWidth, ClientHeight, IntPtr.Zero);
				WinApi.SetWindowExtEx(Canvas.Handle, WindowExtVar.X * ClientWidth, WindowExtVar.Y * ClientHeight, IntPtr.Zero);
			}

		}
		protected internal virtual TInplaceEdit CreateEditor()
		{
			return new TInplaceEdit(this);
		}
		/// <summary>
		/// Adds tab-stop and scroll-bar window styles from FScrollBars, and a border or client edge
		/// depending on FBorderStyle and Ctl3D. Changing either property calls RecreateWnd, so
		/// these styles are applied again.
		/// </summary>
		protected internal override void CreateParams(ref TCreateParams Params)
		{
			base.CreateParams(ref Params);
			Params.Style = Params.Style | 0x10000u; // WS_TABSTOP
			switch (FScrollBars)
			{
				case TScrollStyle.ssVertical:
					Params.Style = Params.Style | 0x200000u; // WS_VSCROLL
					break;
				case TScrollStyle.ssHorizontal:
					Params.Style = Params.Style | 0x100000u; // WS_HSCROLL
					break;
				case TScrollStyle.ssBoth:
					Params.Style = Params.Style | 0x200000u | 0x100000u;
					break;
			};
			// Replaces the window class style with only the double-click flag, so the control
			// receives double-click messages.
			Params.WindowClass.style = 8u; // CS_DBLCLKS
			if (FBorderStyle == TBorderStyle.MaxValue)
			{
				if(ControlsUnit.NewStyleControls && Ctl3D)
				{
					Params.Style = Params.Style & ~0x800000u; // WS_BORDER
					Params.ExStyle = Params.ExStyle | 0x200u; // WS_EX_CLIENTEDGE
				} else
					Params.Style = Params.Style | 0x800000u; // WS_BORDER
			}
		}
		/// <summary>
		/// Works out a new current cell and top-left from the key and Ctrl, then clamps both and
		/// applies them. Horizontal steps are multiplied by Func, which is -1 under right-to-left
		/// alignment, so Left and Right follow the screen direction.
		/// </summary>
		protected internal override void KeyDown(ref ushort Key, TShiftState Shift)
		{
			KeyNavState State = default(KeyNavState);
			bool Invalidate;
			int Func;
			base.KeyDown(ref Key, Shift);
			Invalidate = false;
			// A refused key becomes 0, which matches no case below, so both coordinates stay as
			// they were and nothing moves.
			if(!CanGridAcceptKey(Key, Shift))
				Key = 0;
			if(!UseRightToLeftAlignment())
				Func = 1;
			else
				Func = -1;
			TGridCoord NewCurrent, NewTopLeft;
			NewCurrent = FCurrent;
			NewTopLeft = FTopLeft;
			// Page width and page height are the number of visible scrolled cells minus one, and
			// never less than 1.
			CalcSizeInfo(ref State, this);
			// With Ctrl, Up and Down scroll the view by one row without moving the focus. Left and
			// Right move the focus and the view by a page, unless row select is on.
			if((Shift & TShiftState.ssCtrl) != 0)
				switch(Key)
				{

					case 38: // VK_UP
						NewTopLeft.Y--;
						break;
					case 40: // VK_DOWN
						NewTopLeft.Y++;
						break;
					case 37: // VK_LEFT
						if((Options & TGridOptions.goRowSelect) == 0)
						{
							NewCurrent.X -= State.PageWidth * Func;
							NewTopLeft.X -= State.PageWidth * Func;
						}
						break;
					case 39: // VK_RIGHT
						if((Options & TGridOptions.goRowSelect) == 0)
						{
							NewCurrent.X += State.PageWidth * Func;
							NewTopLeft.X += State.PageWidth * Func;
						}
						break;
					// Ctrl+PgUp jumps to the top visible row. Ctrl+PgDn jumps to the last fully
					// visible row.
					case 33: // VK_PRIOR
						NewCurrent.Y = TopRow;
						break;
					case 34: // VK_NEXT
						NewCurrent.Y = State.DrawInfo.Vert.LastFullVisibleCell;
						break;
					case 36: // VK_HOME
						NewCurrent.X = FixedCols; 
						NewCurrent.Y = FixedRows;
						Invalidate = UseRightToLeftAlignment();
						break;
					case 35: // VK_END
						NewCurrent.X = ColCount - 1;
						NewCurrent.Y = RowCount - 1;
						Invalidate = UseRightToLeftAlignment();
						break;
				} else
				switch(Key)
				{
					case 38: // VK_UP
						NewCurrent.Y--;
						break;
					case 40: // VK_DOWN
						NewCurrent.Y++;
						break;
					case 37: // VK_LEFT
						if((Options & TGridOptions.goRowSelect) != 0)
							NewCurrent.Y -= Func;
						else
							NewCurrent.X -= Func;
						break;
					case 39: // VK_RIGHT
						if((Options & TGridOptions.goRowSelect) != 0)
							NewCurrent.Y += Func;
						else
							NewCurrent.X += Func;
						break;
					// PgDn and PgUp move the focus and the view by the same page, so the focused
					// row keeps its place on screen unless clamping stops the view.
					case 34: // VK_NEXT
						NewCurrent.Y += State.PageHeight;
						NewTopLeft.Y += State.PageHeight;
						break;
					case 33: // VK_PRIOR
						NewCurrent.Y -= State.PageHeight;
						NewTopLeft.Y -= State.PageHeight;
						break;
					case 36: // VK_HOME
						if((Options & TGridOptions.goRowSelect) != 0)
							NewCurrent.Y = FixedRows;
						else
							NewCurrent.X = FixedCols;
						break;
					case 35: // VK_END
						if((Options & TGridOptions.goRowSelect) != 0)
							NewCurrent.Y = RowCount - 1;
						else
							NewCurrent.X = ColCount - 1;
						break;
					// Tab moves one cell forward, and Shift+Tab one back, wrapping to the next or
					// previous row and from the last row to the first. Columns whose tab stop is
					// off are skipped. Alt+Tab is ignored.
					case 9: // VK_TAB
						if((Shift & TShiftState.ssAlt) == 0)
							for(;;)
							{
								if((Shift & TShiftState.ssShift) != 0)
								{
									NewCurrent.X--;
									if(NewCurrent.X < FixedCols)
									{
										NewCurrent.X = ColCount - 1;
										NewCurrent.Y--;
										if(NewCurrent.Y < FixedRows)
											NewCurrent.Y = RowCount - 1;
									}
									Shift = 0;
								} else
								{
									NewCurrent.X++;
									if(NewCurrent.X >= ColCount)
									{
										NewCurrent.X = FixedCols;
										NewCurrent.Y++;
										if(NewCurrent.Y >= RowCount)
											NewCurrent.Y = FixedRows;
									}
								}
								if(get_TabStops(NewCurrent.X))
									break;
								// Stops once the walk is back at the starting column, so the loop
								// ends even if every column has its tab stop turned off.
								if(NewCurrent.X == FCurrent.X)
									break;
							}
						break;
					case 113: // VK_F2
						EditorMode = true;
						break;
				}
			// The furthest top-left that still shows the bottom-right cell. The new view is
			// clamped between the fixed counts and this limit, so it cannot scroll past the end.
			TGridCoord CheckBotRight;
			CheckBotRight.X = ColCount-1;
			CheckBotRight.Y = RowCount-1;
			CheckBotRight = CalcMaxTopLeft(CheckBotRight, State.DrawInfo);
			ClampInRange(ref NewTopLeft, FixedCols, FixedRows, CheckBotRight.X, CheckBotRight.Y);
			if((NewTopLeft.X != LeftCol) || (NewTopLeft.Y != TopRow))
				MoveTopLeft(NewTopLeft.X, NewTopLeft.Y);
			// The focus is clamped to non-fixed cells. Shift keeps the anchor, which extends the
			// selection; any other move resets the anchor to the new cell.
			ClampInRange(ref NewCurrent, FixedCols, FixedRows, ColCount-1, RowCount-1);
			if((NewCurrent.X != Col) || (NewCurrent.Y != Row)) 
				FocusCell(NewCurrent.X, NewCurrent.Y, !((Shift & TShiftState.ssShift) != 0));
			// Under right-to-left alignment, Ctrl+Home and Ctrl+End repaint the whole control.
			if(Invalidate) ((TWinControl)this).Invalidate();
		}
		protected internal override void KeyPress(ref char Key)
		{
			base.KeyPress(ref Key);
			// Unless the editor is always shown, Enter toggles it on and off. The key is then
			// cleared so no one else handles it.
			if((Options & TGridOptions.goAlwaysShowEditor) == 0)
			if(Key == '\r')
			{
				if(FEditorMode)
					HideEditor();
				else
					ShowEditor();
				Key = (char)0;
			}
		}
		/// <summary>
		/// Takes focus first, then handles the left button: a double click, the start of a line
		/// resize, a click in a data cell (edit or select), or the start of a row or column drag
		/// from a header. Selecting and dragging start timer 1 at 60 ms, and WMTimer uses it for
		/// auto-scrolling.
		/// </summary>
		protected internal override void MouseDown(TMouseButton Button, TShiftState Shift, int X, int Y)
		{
			bool UpdateDrag;
			TGridCoord Coord;
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			UpdateDrag = false;
			HideEdit();
			// If the grid is still not the active control after SetFocus, mouse capture is
			// released and the press is ignored.
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
				if (CanFocus() || FormsUnit.GetParentForm(this, true) == null)
				{
					this.SetFocus();
					if (!IsActiveControl())
					{
						this.MouseCapture = false;
						return;
					}
				}
			if((Button == TMouseButton.mbLeft) && (Shift & TShiftState.ssDouble) != 0)
				DblClick();
			else if (Button == TMouseButton.mbLeft)
			{
				CalcDrawInfo(ref DrawInfo);
				// The sizing hit test writes straight into FGridState and the FSizing fields, so a
				// hit starts a resize at once.
				CalcSizingState(X, Y, ref FGridState, ref FSizingIndex, ref FSizingPos, ref FSizingOfs, ref DrawInfo);
				if(FGridState != TGridState.gsNormal)
				{
					// CalcSplitterHit returns a mirrored position under right-to-left alignment.
					// The position is mirrored back here so the line is drawn in real client
					// coordinates; MouseUp mirrors it again before computing the new width.
					if(FGridState == TGridState.gsColSizing)
						if(UseRightToLeftAlignment())
							FSizingPos = ClientWidth - FSizingPos;
					// Draws the first XOR sizing line; each later redraw at the same place erases
					// it.
					DrawSizingLine(DrawInfo);
					return;
				}
				Coord = CalcCoordFromPoint(X, Y, DrawInfo);
				// Only clicks on non-fixed cells change focus or selection.
				if(Coord.X >= FixedCols && Coord.Y >= FixedRows)
					if ((Options & TGridOptions.goEditing) != 0)
					{
						// With editing on, clicking the cell that already has focus opens the
						// editor; clicking any other cell moves the focus there.
						if (Coord.X == FCurrent.X && Coord.Y == FCurrent.Y)
							ShowEditor();
						else
						{
							MoveCurrent(Coord.X, Coord.Y, true, true);
							UpdateEdit();
						}
						Click();
					}
					else
					{
						// Without editing, the press starts a range selection. Shift extends it
						// from the current cell by moving only the anchor.
						FGridState = TGridState.gsSelecting;
						WinApi.SetTimer(Handle, 1u, 60u, null);
						if ((Shift & TShiftState.ssShift) != 0)
							MoveAnchor(Coord);
						else
							MoveCurrent(Coord.X, Coord.Y, true, true);
					}
				else
					if ((Options & TGridOptions.goRowMoving) != 0 && Coord.X >= 0 && Coord.X < FixedCols
						&& Coord.Y >= FixedRows)
				{
					// A row drag starts from a fixed column on a non-fixed row, and only if
					// BeginRowDrag agrees. BeginRowDrag may change both the source and the target
					// index.
					FMoveIndex = Coord.Y;
					FMovePos = FMoveIndex;
					if(BeginRowDrag(ref FMoveIndex, ref FMovePos, TypesUnit.Point(X, Y)))
					{
						// Update flushes pending paints before the XOR marker is drawn. Otherwise
						// a later repaint could cover the marker, and the next XOR pass would draw
						// it instead of erasing it.
						FGridState = TGridState.gsRowMoving;
						((TWinControl)this).Update();
						DrawMove();
						UpdateDrag = true;
						WinApi.SetTimer(Handle, 1u, 60u, null);
					}
				}
				else
					if ((Options & TGridOptions.goColMoving) != 0 && Coord.Y >= 0 &&
					Coord.Y < FixedRows && Coord.X >= FixedCols)
				{
					// A column drag starts from a fixed row on a non-fixed column, and only if
					// BeginColumnDrag agrees.
					FMoveIndex = Coord.X;
					FMovePos = FMoveIndex;
					
					if(BeginColumnDrag(ref FMoveIndex, ref FMovePos, TypesUnit.Point(X, Y)))
					{
						FGridState = TGridState.gsColMoving;
						((TWinControl)this).Update();
						DrawMove();
						UpdateDrag = true;
						WinApi.SetTimer(Handle, 1u, 60u, null);
					}
				}
			}
			// If a handler in base.MouseDown throws after a drag has started, the move marker is
			// XORed away before the exception is thrown again.
			try 
			{
				base.MouseDown(Button, Shift, X, Y);
			} 
			catch (System.Exception ExceptObject_local)
			{
				object ExceptObject = ExceptObject_local is RuntimeWrappedException ? ((RuntimeWrappedException) ExceptObject_local).WrappedException : ExceptObject_local;
				SystemUnit.ExceptObject = ExceptObject;
				if(UpdateDrag)
					DrawMove();
				SystemUnit.ExceptObject = null;
				throw;
			}
		}
		/// <summary>
		/// Selecting extends the anchor as the pointer moves; moving shifts the drop target and may
		/// scroll. Sizing erases the XOR line, moves it with the pointer plus the saved offset, and
		/// draws it again. Cells more than one past the last fully visible cell are ignored.
		/// </summary>
		protected internal override void MouseMove(TShiftState Shift, int X, int Y)
		{
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			TGridCoord Coord;
			CalcDrawInfo(ref DrawInfo);
			switch (FGridState)
			{
				case TGridState.gsSelecting:
				case TGridState.gsColMoving:
				case TGridState.gsRowMoving:
					Coord = CalcCoordFromPoint(X, Y, DrawInfo);
					// Pointers over fixed cells, or beyond the cell just past the visible area, do
					// not change the selection or the drop target.
					if (Coord.X >= FixedCols && Coord.Y >= FixedRows &&
						Coord.X <= DrawInfo.Horz.LastFullVisibleCell + 1 &&
						Coord.Y <= DrawInfo.Vert.LastFullVisibleCell + 1)
						switch (FGridState)
						{
							case TGridState.gsSelecting:
								if ((Coord.X != FAnchor.X || Coord.Y != FAnchor.Y))
									MoveAnchor(Coord);
								break;
							case TGridState.gsColMoving:
								MoveAndScroll(X, Coord.X, ref DrawInfo, ref DrawInfo.Horz, 0, TypesUnit.Point(X, Y));
								break;
							case TGridState.gsRowMoving:
								MoveAndScroll(Y, Coord.Y, ref DrawInfo, ref DrawInfo.Vert, 1, TypesUnit.Point(X, Y));
								break;
						}
					break;
				case TGridState.gsColSizing:
				case TGridState.gsRowSizing:
					DrawSizingLine(DrawInfo);
					if (FGridState == TGridState.gsRowSizing)
						FSizingPos = Y + FSizingOfs;
					else
						FSizingPos = X + FSizingOfs;
					DrawSizingLine(DrawInfo);
					break;
			}
			base.MouseMove(Shift, X, Y);
		}
		/// <summary>
		/// Finishes whatever FGridState started. The finally block resets the state even if a
		/// handler throws.
		/// </summary>
		protected internal override void MouseUp(TMouseButton Button, TShiftState Shift, int X, int Y)
		{
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			int Amount;
			try
			{
				switch (FGridState)
				{
					case TGridState.gsSelecting:
						// A final MouseMove picks up the release point before the auto-scroll
						// timer stops.
						MouseMove(Shift, X, Y);
						WinApi.KillTimer(Handle, 1u);
						UpdateEdit();
						Click();
						break;
					case TGridState.gsColSizing:
					case TGridState.gsRowSizing:
						CalcDrawInfo(ref DrawInfo);
						DrawSizingLine(DrawInfo);
						if(FGridState == TGridState.gsColSizing)
							if(UseRightToLeftAlignment()) 
								FSizingPos = ClientWidth - FSizingPos;
						if (FGridState == TGridState.gsColSizing)
						{
							// The new size is the distance from the start of the cell to the
							// released line. Sizes of 1 pixel or less are discarded.
							Amount = SizingPos(this, DrawInfo.Horz);
							if (Amount > 1)
							{
								this[FSizingIndex] = Amount;
								UpdateDesigner();
							}
						} else
						{
							Amount = SizingPos(this, DrawInfo.Vert);
							if (Amount > 1)
							{
								set_RowHeights(FSizingIndex, Amount);
								UpdateDesigner();
							}
						}
						break;
					case TGridState.gsColMoving:
						DrawMove();
						WinApi.KillTimer(Handle, 1u);
						// EndColumnDrag can refuse the drop or change its target. Nothing moves
						// when the column would land where it started.
						if (EndColumnDrag(ref FMoveIndex, ref FMovePos, TypesUnit.Point(X, Y)))
							if (FMoveIndex != FMovePos)
							{
								MoveColumn(FMoveIndex, FMovePos);
								UpdateDesigner();
							}
						UpdateEdit();
						break;
					case TGridState.gsRowMoving:
						DrawMove();
						WinApi.KillTimer(Handle, 1u);
						if (EndRowDrag(ref FMoveIndex, ref FMovePos, TypesUnit.Point(X, Y)))
							if (FMoveIndex != FMovePos)
							{
								MoveRow(FMoveIndex, FMovePos);
								UpdateDesigner();
							}
						UpdateEdit();
						break;
					default:
						UpdateEdit();
						break;
				}
				base.MouseUp(Button, Shift, X, Y);
			}
			finally
			{
				FGridState = TGridState.gsNormal;
			}
		}
		/// <summary>
		/// Undoes the visual side of the current mouse mode: it stops the timer or erases the XOR
		/// marker. The state is then reset even if that fails.
		/// </summary>
		internal void CancelMode()
		{
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			try
			{
				switch (FGridState)
				{
					case TGridState.gsSelecting:
						WinApi.KillTimer(Handle, 1u);
						break;
					case TGridState.gsRowSizing:
					case TGridState.gsColSizing:
						CalcDrawInfo(ref DrawInfo);
						DrawSizingLine(DrawInfo);
						break;
					case TGridState.gsRowMoving:
					case TGridState.gsColMoving:
						DrawMove();
						WinApi.KillTimer(Handle, 1u);
						break;
				}
			} finally
			{
				FGridState = TGridState.gsNormal;
			}
		}
		/// <summary>
		/// Draws a dotted 1-pixel XOR line at FSizingPos, across the grid for a row or down it for
		/// a column. Drawing it twice at the same place erases it, which is why callers always pair
		/// the calls. The caller's pen is restored afterwards.
		/// </summary>
		internal void DrawSizingLine([In] TGridDrawInfo DrawInfo)
		{
			TCanvas GridCanvas;
			TPen OldPen = new TPen();
			try
			{
				GridCanvas = Canvas;
				OldPen.Assign(GridCanvas.Pen);
				GridCanvas.Pen.Style = TPenStyle.psDot;
				GridCanvas.Pen.Mode = TPenMode.pmXor;
				GridCanvas.Pen.Width = 1;
				try
				{
					if (FGridState == TGridState.gsRowSizing)
					{
						if (UseRightToLeftAlignment())
						{
							// In right-to-left mode, the row line runs from the right edge
							// leftwards, covering the grid's width.
							GridCanvas.MoveTo(DrawInfo.Horz.GridExtent, FSizingPos);
							GridCanvas.LineTo(DrawInfo.Horz.GridExtent - DrawInfo.Horz.GridBoundary, FSizingPos);
						}
						else
						{
							GridCanvas.MoveTo(0, FSizingPos);
							GridCanvas.LineTo(DrawInfo.Horz.GridBoundary, FSizingPos);
						}
					}
					else
					{
						GridCanvas.MoveTo(FSizingPos, 0);
						GridCanvas.LineTo(FSizingPos, DrawInfo.Vert.GridBoundary);
					}
				}
				finally
				{
					GridCanvas.Pen = OldPen;
				}
			}
			finally
			{
				OldPen.Free();
			}
		}
		/// <summary>
		/// Draws a 5-pixel dotted XOR line at the edge of the FMovePos cell. It uses the far edge
		/// when moving forward and the near edge when moving back, with left and right swapped
		/// under right-to-left alignment. Calling it twice erases the line.
		/// </summary>
		internal void DrawMove()
		{
			TCanvas GridCanvas;
			TPen OldPen = new TPen();
			try
			{
				GridCanvas = Canvas;
				OldPen.Assign(GridCanvas.Pen);
				try
				{
					GridCanvas.Pen.Style = TPenStyle.psDot;
					GridCanvas.Pen.Mode = TPenMode.pmXor;
					GridCanvas.Pen.Width = 5;
					int Pos;
					TRect R;
					if (FGridState == TGridState.gsRowMoving)
					{
						R = CellRect(0, FMovePos);
						if (FMovePos > FMoveIndex)
							Pos = R.Bottom;
						else
							Pos = R.Top;
						GridCanvas.MoveTo(0, Pos);
						GridCanvas.LineTo(ClientWidth, Pos);
					}
					else
					{
						R = CellRect(FMovePos, 0);
						if (FMovePos > FMoveIndex)
						{
							if (!UseRightToLeftAlignment())
								Pos = R.Right;
							else
								Pos = R.Left;
						}
						else
						{
							if (!UseRightToLeftAlignment())
								Pos = R.Left;
							else
								Pos = R.Right;
						}
						GridCanvas.MoveTo(Pos, 0);
						GridCanvas.LineTo(Pos, ClientHeight);
					}
				}
				finally
				{
					Canvas.Pen = OldPen;
				}
			}
			finally
			{
				OldPen.Free();
			}
		}
		/// <summary>
		/// Inserts rows or columns (positive Amount) or deletes them (negative Amount) at Index. It
		/// shifts the affected screen pixels with ScrollWindow and calls SizeChanged. If the
		/// focused cell's index shifts, it moves the focus there.
		/// </summary>
		protected internal virtual void AdjustSize(int Index, int Amount, bool Rows)
		{
			AdjustState State;
			State.Amount = Amount;
			State.Index = Index;
			TGridCoord Coord;
			int Count, Extent, CT, Old;
			TRect Updates, Scroll = default(TRect);
			if(State.Amount != 0)
			{
				Coord = FCurrent;
				Old = ColCount;
				Count = RowCount;
				Updates.Left = FixedCols;
				Updates.Right = ColCount - 1;
				Updates.Top = FixedRows;
				Updates.Bottom = RowCount - 1;
				Extent = 0;
				CT = 0;
				int AbsAmount = State.Amount;
				if (AbsAmount < 0)
					AbsAmount = -AbsAmount;

				if (Rows)
				{
					// Rows return their pixel change as the vertical scroll amount, and columns as
					// the horizontal one. The region to scroll starts at Index.
					CT = InternalSizeUpdate(ref State, ref FRowCount, ref FRowHeights, DefaultRowHeight, ref Coord.Y);
					Updates.Top = State.Index;
					if (State.Index + AbsAmount <= TopRow)
						Updates.Bottom = TopRow - 1;
				}
				else
				{
					Extent = InternalSizeUpdate(ref State, ref FColCount, ref FColWidths, DefaultColWidth, ref Coord.X);
					Updates.Left = State.Index;
					if (State.Index + AbsAmount <= LeftCol)
						Updates.Right = LeftCol - 1;
				}
				GridRectToScreenRect(Updates, ref Scroll, true);
				if (!TypesUnit.IsRectEmpty(Scroll))
				{
					WinApi.ScrollWindow(Handle, Extent, CT, ref Scroll, ref Scroll);
					WinApi.UpdateWindow(Handle);
				}
				SizeChanged(Old, Count);
				if (Coord.X != FCurrent.X || Coord.Y != FCurrent.Y)
					MoveCurrent(Coord.X, Coord.Y, true, true);
			}
		}
		/// <summary>
		/// Changes the count and the extent array, and moves the current index. Example: Count 10,
		/// Index 3, Amount -2 gives NewCount 8 and returns the sum of the extents of cells 3 and 4.
		/// A current index of 4, inside the deleted range, becomes 3; a current index of 7 becomes
		/// 5. Deleting more cells than exist after Index throws STooManyDeleted.
		/// </summary>
		private static int InternalSizeUpdate([In] ref AdjustState State, ref int Count, ref int[] Extents, int DefaultExtent, ref int Current)
		{
			int Result;
			int NewCount = Count + State.Amount;
			if (NewCount < State.Index)
				Unit.InvalidOp(SystemUnit.LoadResString(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:STooManyDeleted"));
			if (State.Amount < 0 && Extents != null)
			{
				Result = 0;
				for (int I = State.Index; I <= State.Index - State.Amount - 1; I++)
					Result += Extents[I + 1];
			}
			else
				Result = State.Amount * DefaultExtent;
			if (Extents != null)
				Unit.ModifyExtents(ref Extents, State.Index, State.Amount, DefaultExtent);
			Count = NewCount;
			if (Current >= State.Index)
			{
				if (State.Amount < 0 && Current < State.Index - State.Amount)
					Current = State.Index;
				else
					Current = Current + State.Amount;
			}
			return Result;
		}
		/// <summary>
		/// Turns an inclusive range of cells into a client rectangle without trailing grid lines.
		/// The result is empty when the range is inverted or scrolled out of view.
		/// </summary>
		protected internal TRect BoxRect(int ALeft, int ATop, int ARight, int ABottom)
		{
			TRect Result = default(TRect), Box;
			Box.Left = ALeft;
			Box.Right = ARight;
			Box.Top = ATop;
			Box.Bottom = ABottom;
			GridRectToScreenRect(Box, ref Result, false);
			return Result;
		}
		protected internal TRect CellRect(int ACol, int ARow)
		{
			return BoxRect(ACol, ARow, ACol, ARow);
		}
		/// <summary>
		/// Sets both counts and trims the fixed counts so at least one scrolled cell remains; for
		/// example, three fixed columns with a new count of 2 become one. FinalizeExtents then
		/// resizes the arrays and repaints.
		/// </summary>
		internal void ChangeSize(int NewColCount, int NewRowCount)
		{
			SizeChangeState OldInfo = default(SizeChangeState);
			if (HandleAllocated())
				CalcDrawInfo(ref OldInfo.OldDrawInfo);
			OldInfo.OldColCount = FColCount;
			OldInfo.OldRowCount = FRowCount;
			FColCount = NewColCount;
			FRowCount = NewRowCount;
			if (FixedCols > NewColCount)
				FFixedCols = NewColCount - 1;
			if (FixedRows > NewRowCount)
				FFixedRows = NewRowCount - 1;
			// If FinalizeExtents throws, the old counts are restored, the arrays are sized back,
			// and the whole grid repaints before the exception is thrown again.
			try
			{
				FinalizeExtents(ref OldInfo, this);
			} 
			catch (System.Exception ExceptObject_local)
			{
				object ExceptObject = ExceptObject_local is RuntimeWrappedException ? ((RuntimeWrappedException) ExceptObject_local).WrappedException : ExceptObject_local;
				SystemUnit.ExceptObject = ExceptObject;
				FColCount = OldInfo.OldColCount; FRowCount = OldInfo.OldRowCount;
				FinalizeExtents(ref OldInfo, this);
				InvalidateGrid();
				throw;
			}
		}
		/// <summary>
		/// Scrolls just enough to bring Coord into full view. A cell before the view becomes the
		/// new LeftCol or TopRow. A cell past the last fully visible one becomes the last cell
		/// shown, by using CalcMaxTopLeft. Nothing happens before a window handle exists.
		/// </summary>
		internal void ClampInView([In] TGridCoord Coord)
		{
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			if(HandleAllocated())
			{
				CalcDrawInfo(ref DrawInfo);
				if((Coord.X > DrawInfo.Horz.LastFullVisibleCell) || (Coord.Y > DrawInfo.Vert.LastFullVisibleCell) ||
					(Coord.X < LeftCol) || (Coord.Y < TopRow))
				{
					TGridCoord OldTopLeft, UpperLeft;
					OldTopLeft = FTopLeft;
					UpperLeft = CalcMaxTopLeft(Coord, DrawInfo);
					((TWinControl)this).Update();
					if(Coord.X < LeftCol) FTopLeft.X = Coord.X;
					else
					if(Coord.X > DrawInfo.Horz.LastFullVisibleCell) FTopLeft.X = UpperLeft.X;
					if(Coord.Y < TopRow) FTopLeft.Y = Coord.Y;
					else
					if(Coord.Y > DrawInfo.Vert.LastFullVisibleCell) FTopLeft.Y = UpperLeft.Y;
					TopLeftMoved(OldTopLeft);
				}
			}
		}
		/// <summary>
		/// Applies the per-axis CalcMaxTopLeft to each coordinate.
		/// </summary>
		internal TGridCoord CalcMaxTopLeft([In] TGridCoord Coord, [In] TGridDrawInfo DrawInfo)
		{
			TGridCoord Result;
			Result.X = CalcMaxTopLeft(DrawInfo.Horz, Coord.X);
			Result.Y = CalcMaxTopLeft(DrawInfo.Vert, Coord.Y);
			return Result;
		}
		protected internal virtual void ColumnMoved(int FromIndex, int ToIndex)
		{}
		/// <summary>
		/// Converts a pixel offset on one axis to a cell index. Points in the fixed area walk the
		/// fixed cells from 0; other points walk from FirstGridCell, starting at FixedBoundary.
		/// Example: FixedBoundary 65, first scrolled cell 3, cells 64 wide plus a 1-pixel line, N
		/// 100: cell 3 ends at 130, so the result is 3. Points past the last cell return -1.
		/// </summary>
		private static int CoordFromPos(TGridAxisDrawInfo AxisInfo, int N)
		{
			int EndAxis, I, P;
			if(N < AxisInfo.FixedBoundary)
			{
				EndAxis = AxisInfo.FixedCellCount-1;
				I = 0;
				P = 0;
			} else
			{
				EndAxis = AxisInfo.GridCellCount-1;
				I = AxisInfo.FirstGridCell;
				P = AxisInfo.FixedBoundary;
			}
			int Result;
			Result = -1;
			for (int i = I; i <= EndAxis; i++)
			{
				P = P + (AxisInfo.GetExtent(i) + AxisInfo.EffectiveLineWidth);
				if (N < P)
				{
					Result = i;
					break;
				}
			}
			return Result;
		}
		/// <summary>
		/// The right-to-left version: it mirrors N against the client width, then walks the cells
		/// the same way.
		/// </summary>
		private static int CoordFromPosRTL(TCustomGrid Self, TGridAxisDrawInfo AxisInfo, int N)
		{
			int EndAxis, I, P;
			N = Self.ClientWidth - N;
			if(N < AxisInfo.FixedBoundary)
			{
				EndAxis = AxisInfo.FixedCellCount-1;
				I = 0;
				P = Self.ClientWidth;
			} else
			{
				EndAxis = AxisInfo.GridCellCount-1;
				I = AxisInfo.FirstGridCell;
				P = AxisInfo.FixedBoundary;
			}
			int Result;
			Result = -1;
			for (int i = I; i <= EndAxis; i++)
			{
				P = P + (AxisInfo.GetExtent(i) + AxisInfo.EffectiveLineWidth);
				if (N < P)
				{
					Result = i;
					break;
				}
			}
			return Result;
		}
		protected internal override void DoExit()
		{
			base.DoExit();
			// Leaving the control hides the editor, unless goAlwaysShowEditor keeps it visible.
			if ((Options & TGridOptions.goAlwaysShowEditor) == 0)
				HideEditor();
		}
		protected internal virtual bool CanEditAcceptKey(char Key)
		{
			return true;
		}
		protected internal virtual bool CanEditModify()
		{
			return FCanEditModify;
		}
		/// <summary>
		/// The editor may show only when editing is on without row select, editor mode is active,
		/// the component is not in design mode, a handle exists, and the grid is the active
		/// control. The active-control test is skipped when goAlwaysShowEditor is set.
		/// </summary>
		protected internal virtual bool CanEditShow()
		{
			bool Result;
			if ((Options & (TGridOptions.goRowSelect | TGridOptions.goEditing)) != TGridOptions.goEditing
			    || !FEditorMode
				|| (TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0
				|| !HandleAllocated()
				|| ((Options & TGridOptions.goAlwaysShowEditor) == 0 && !IsActiveControl()))
				Result = false;
			else
				Result = true;
			return Result;
		}
		protected internal virtual bool CanGridAcceptKey(ushort Key, TShiftState Shift)
		{
			return true;
		}
		/// <summary>
		/// If no wheel handler consumed the event, the focus moves down one row. The event is
		/// reported as handled even at the last row.
		/// </summary>
		protected internal override bool DoMouseWheelDown(TShiftState Shift, TPoint MousePos)
		{
			bool Result;
			Result = base.DoMouseWheelDown(Shift, MousePos);
			if(!Result)
			{
				if(Row < RowCount-1) Row += 1;
				Result = true;
			}
			return Result;
		}
		protected internal override bool DoMouseWheelUp(TShiftState Shift, TPoint MousePos)
		{
			bool Result;
			Result = base.DoMouseWheelUp(Shift, MousePos);
			if(!Result)
			{
				if(Row > FixedRows) Row -= 1;
				Result = true;
			}
			return Result;
		}
		/// <summary>
		/// Moves the focus, shows the editor again if needed, and fires Click. Col, Row and Tab
		/// navigation all use this.
		/// </summary>
		protected internal void FocusCell(int ACol, int ARow, bool MoveAnchor)
		{
			MoveCurrent(ACol, ARow, MoveAnchor, true);
			UpdateEdit();
			Click();
		}
		protected internal virtual string GetEditText(int ACol, int ARow)
		{
			return "";
		}
		protected internal virtual void SetEditText(int ACol, int ARow, [In] string Value)
		{
		}
		protected internal virtual int GetEditLimit()
		{
			return 0;
		}
		protected internal virtual string GetEditMask(int ACol, int ARow)
		{
			return "";
		}
		protected internal virtual TEditStyle GetEditStyle(int ACol, int ARow)
		{
			return TEditStyle.esSimple;
		}
		/// <summary>
		/// The right pixel edge of the cells drawn so far, clamped to the client width when cells
		/// run past it.
		/// </summary>
		protected internal int GetGridWidth()
		{
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			CalcDrawInfo(ref DrawInfo);
			return DrawInfo.Horz.GridBoundary;
		}
		protected internal int GetGridHeight()
		{
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			CalcDrawInfo(ref DrawInfo);
			return DrawInfo.Vert.GridBoundary;
		}
		/// <summary>
		/// Writes the editor's text back, then hides the editor. The finally block clears the
		/// editor cell and hides it even if SetEditText throws.
		/// </summary>
		protected internal void HideEdit()
		{
			if (FInplaceEdit != null)
			{
				try
				{
					UpdateText();
				}
				finally
				{
					FInplaceCol = -1;
					FInplaceRow = -1;
					FInplaceEdit.Hide();
				}
			}
		}
		protected internal void HideEditor()
		{
			FEditorMode = false;
			HideEdit();
		}
		protected internal void ShowEditor()
		{
			FEditorMode = true;
			UpdateEdit();
		}
		protected internal void ShowEditorChar(char Ch)
		{
			ShowEditor();
			// The character is posted, not sent, so the editor window gets it from the message
			// queue after ShowEditor has finished.
			if (FInplaceEdit != null)
				WinApi.PostMessage(FInplaceEdit.Handle, 0x102u, Ch, 0); // WM_CHAR
		}
		/// <summary>
		/// Clearing the editor cell makes UpdateEdit treat the current cell as new, so it reloads
		/// the editor's contents.
		/// </summary>
		protected internal void InvalidateEditor()
		{
			FInplaceCol = -1;
			FInplaceRow = -1;
			UpdateEdit();
		}
		protected internal void InvalidateGrid()
		{
			((TWinControl)this).Invalidate();
		}
		/// <summary>
		/// Repaints a single cell, including its trailing grid lines.
		/// </summary>
		protected internal void InvalidateCell(int ACol, int ARow)
		{
			TRect Rect;
			Rect.Top = ARow;
			Rect.Left = ACol;
			Rect.Bottom = ARow;
			Rect.Right = ACol;
			InvalidateRect(Rect);
		}
		/// <summary>
		/// Covers grid rows 0 through VisibleRowCount+1 of the column. GridRectToScreenRect clips
		/// this to what is on screen.
		/// </summary>
		protected internal void InvalidateCol(int ACol)
		{
			if (HandleAllocated())
			{
				TRect Rect;
				Rect.Top = 0;
				Rect.Left = ACol;
				Rect.Bottom = VisibleRowCount + 1;
				Rect.Right = ACol;
				InvalidateRect(Rect);
			}
		}
		protected internal void InvalidateRow(int ARow)
		{
			if (HandleAllocated())
			{
				TRect Rect;
				Rect.Top = ARow;
				Rect.Left = 0;
				Rect.Bottom = ARow;
				Rect.Right = VisibleColCount + 1;
				InvalidateRect(Rect);
			}
		}
		internal int GetColWidths(int Index)
		{
			// Falls back to the default width when no custom widths exist, or when Index is past
			// the last column.
			if((FColWidths?.Length ?? 0) == 0 || Index >= ColCount)
				return DefaultColWidth;
			else
				return FColWidths[Index+1];
		}
		internal TRect GetSelection()
		{
			return Unit.GridRect(FCurrent, FAnchor);
		}
		internal bool GetTabStops(int Index)
		{
			// With no tab-stop array, every column is a tab stop.
			if((FTabStops?.Length ?? 0) == 0)
				return true;
			else
				return FTabStops[Index+1] != 0;
		}
		internal int GetRowHeights(int Index)
		{
			if((FRowHeights?.Length ?? 0) == 0 || Index >= RowCount)
				return DefaultRowHeight;
			else
				return FRowHeights[Index+1];
		}
		/// <summary>
		/// Example: LeftCol 1 and last fully visible column 3 give 3.
		/// </summary>
		internal int GetVisibleColCount()
		{
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			CalcDrawInfo(ref DrawInfo);
			return DrawInfo.Horz.LastFullVisibleCell-LeftCol+1;
		}
		

		internal int GetVisibleRowCount()
		{
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			CalcDrawInfo(ref DrawInfo);
			return DrawInfo.Vert.LastFullVisibleCell-TopRow+1;
		}
		/// <summary>
		/// Converts an inclusive range of grid cells to a client rectangle, extended by the
		/// trailing line width when IncludeLine is set. An inverted range, or one starting more
		/// than one cell past the visible area, gives EmptyRect. The vertical side is computed only
		/// if the horizontal one found something visible.
		/// </summary>
		internal void GridRectToScreenRect(TRect GridRect, ref TRect ScreenRect, bool IncludeLine)
		{
			RectConvertState State;
			State.IncludeLine = IncludeLine;
			ScreenRect = TypesUnit.EmptyRect;
			int I;
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			if (GridRect.Left <= GridRect.Right && GridRect.Top <= GridRect.Bottom)
			{
				CalcDrawInfo(ref DrawInfo);
				if (GridRect.Left <= DrawInfo.Horz.LastFullVisibleCell + 1 &&
					GridRect.Top <= DrawInfo.Vert.LastFullVisibleCell + 1)
				{
					if (CalcRect(ref State, ref ScreenRect, DrawInfo.Horz, GridRect.Left, GridRect.Right, ref ScreenRect.Left, ref ScreenRect.Right))
						CalcRect(ref State, ref ScreenRect, DrawInfo.Vert, GridRect.Top, GridRect.Bottom, ref ScreenRect.Top, ref ScreenRect.Bottom);
					// Mirrors the result when right-to-left alignment is on and the canvas reports
					// left-to-right orientation. On a 300-pixel client, a span of 65 to 130
					// becomes 170 to 235.
					if (UseRightToLeftAlignment() && Canvas.CanvasOrientation == TCanvasOrientation.coLeftToRight)
					{
						I = ScreenRect.Left;
						ScreenRect.Left = ClientWidth - ScreenRect.Right;
						ScreenRect.Right = ClientWidth - I;
					}
				}
			}
		}

		internal void Initialize()
		{
			FTopLeft.X = FixedCols;
			FTopLeft.Y = FixedRows;
			FCurrent = FTopLeft;
			FAnchor = FCurrent;
			// Under row select, the anchor starts at the last column so the first row is fully
			// selected.
			if ((Options & TGridOptions.goRowSelect) != 0)
				FAnchor.X = ColCount - 1;
		}
		/// <summary>
		/// Repaints the screen area of a grid range without erasing the background first, and only
		/// once a window handle exists.
		/// </summary>
		internal void InvalidateRect(TRect ARect)
		{
			TRect Rect = default(TRect);
			if (HandleAllocated())
			{
				GridRectToScreenRect(ARect, ref Rect, true);
				WinApi.InvalidateRect(Handle, ref Rect, false);
			}
		}
		/// <summary>
		/// Handles a scroll-bar code. With a single column it scrolls by pixels through HorzScroll;
		/// otherwise it moves the top-left cell by whole cells, clamped between the fixed counts
		/// and the furthest possible top-left.
		/// </summary>
		internal void ModifyScrollBar(uint ScrollBar, uint ScrollCode, uint Pos,
		    bool UseRightToLeft)
		{
			ScrollState State = default(ScrollState);
			int OldTopLeft;
			State.Pos = Pos;
			State.ScrollCode = ScrollCode;
			State.ScrollBar = ScrollBar;
			// RTLFactor reverses horizontal steps only when the alignment is right-to-left and the
			// caller asked for that. MoveAndScroll passes false, so its line steps keep their
			// logical direction.
			if (!UseRightToLeftAlignment() || !UseRightToLeft)
				State.RTLFactor = 1;
			else
				State.RTLFactor = -1;
			// Clicking a scroll bar gives the grid focus when it is visible, can take focus, is a
			// tab stop, and is not in design mode.
			if (Visible && CanFocus() && TabStop && (TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
				SetFocus();
			CalcDrawInfo(ref State.DrawInfo);
			if (State.ScrollBar == 0 && ColCount == 1)
				HorzScroll(ref State, this, State.ScrollCode, State.Pos);
			else
			{
				State.MaxTopLeft.X = ColCount - 1;
				State.MaxTopLeft.Y = RowCount - 1;
				State.MaxTopLeft = CalcMaxTopLeft(State.MaxTopLeft, State.DrawInfo);

				TGridCoord NewTopLeft;
				NewTopLeft = FTopLeft;
				// Repeats the step while it lands on zero-width columns. It stops when it reaches
				// a visible column, reaches either bound, or stops changing. The vertical loop
				// below does the same for zero-height rows.
				if (State.ScrollBar == 0)
					do 
					{ 
						OldTopLeft = NewTopLeft.X;
						NewTopLeft.X = NextCell(this, ref State, NewTopLeft.X, State.RTLFactor);
						if (NewTopLeft.X <= FixedCols ||
						    NewTopLeft.X >= State.MaxTopLeft.X ||
						    this[NewTopLeft.X] > 0)
							break;
					} while (OldTopLeft != NewTopLeft.X);
				else
					do
					{ 
						OldTopLeft = NewTopLeft.Y;
						NewTopLeft.Y = NextCell(this, ref State, NewTopLeft.Y, 1);
					} while (!(NewTopLeft.Y <= FixedRows ||
					    NewTopLeft.Y >= State.MaxTopLeft.Y ||
					    get_RowHeights(NewTopLeft.Y) > 0 ||
					    OldTopLeft == NewTopLeft.Y));

				// The result is clamped to the fixed counts and the computed maximum before it is
				// applied.
				NewTopLeft.X = MathUnit.Max(FixedCols, MathUnit.Min(State.MaxTopLeft.X, NewTopLeft.X));
				NewTopLeft.Y = MathUnit.Max(FixedRows, MathUnit.Min(State.MaxTopLeft.Y, NewTopLeft.Y));
				if(NewTopLeft.X != FTopLeft.X || NewTopLeft.Y != FTopLeft.Y)
					MoveTopLeft(NewTopLeft.X, NewTopLeft.Y);
			}
		}
		/// <summary>
		/// Keeps an index on the same cell after a move. Example, moving 2 to 5: index 2 becomes 5,
		/// and indexes 3 to 5 each drop by one. Moving 5 to 2: indexes 2 to 4 each rise by one.
		/// Indexes outside the range stay the same.
		/// </summary>
		internal void MoveAdjust(ref int CellPos, int FromIndex, int ToIndex)
		{
			int Min, Max;
			if (CellPos == FromIndex)
				CellPos = ToIndex;
			else
			{
				Min = FromIndex;
				Max = ToIndex;
				if (FromIndex > ToIndex)
				{
					Min = ToIndex;
					Max = FromIndex;
				}
				if (CellPos >= Min && CellPos <= Max)
				{
					if (FromIndex > ToIndex)
						CellPos = CellPos + 1;
					else
						CellPos = CellPos - 1;
				}
			}
		}
		internal void MoveAnchor([In] TGridCoord NewAnchor)
		{
			// The anchor moves on its own only with range select and without editing; otherwise
			// the focus and anchor move together through MoveCurrent.
			if ((Options & (TGridOptions.goEditing | TGridOptions.goRangeSelect)) == TGridOptions.goRangeSelect)
			{
				TRect OldSel = Selection;
				FAnchor = NewAnchor;
				if ((Options & TGridOptions.goRowSelect) != 0)
					FAnchor.X = ColCount - 1;
				// Scrolls to NewAnchor as passed in, not to the row-select-adjusted FAnchor, so
				// vertical scrolling follows the pointer's column.
				ClampInView(NewAnchor);
				SelectionMoved(OldSel);
			}
			else
				MoveCurrent(NewAnchor.X, NewAnchor.Y, true, true);
		}
		/// <summary>
		/// Moves the drop target during a drag. It erases the marker, scrolls one line when the
		/// pointer is past either edge of the scrolled area, asks CheckColumnDrag or CheckRowDrag
		/// to approve the new target, and draws the marker again.
		/// </summary>
		internal void MoveAndScroll(int Mouse, int CellHit, ref TGridDrawInfo DrawInfo, ref TGridAxisDrawInfo Axis, int Scrollbar, [In] TPoint MousePt)
		{
			if (UseRightToLeftAlignment() && Scrollbar == 0)
				Mouse = ClientWidth - Mouse;
			// Does nothing when the pointer is on the current target, or when the target is
			// already at the first or last cell and the pointer is beyond that edge.
			if (CellHit != FMovePos &&
				!(FMovePos == Axis.FixedCellCount && Mouse < Axis.FixedBoundary) &&
				!(FMovePos == Axis.GridCellCount - 1 && Mouse > Axis.GridBoundary))
			{
				DrawMove();
				// A pointer over the fixed area scrolls back one line if the view can move, and
				// the target becomes the first scrolled cell.
				if (Mouse < Axis.FixedBoundary)
				{
					if (FMovePos > Axis.FixedCellCount)
					{
						ModifyScrollBar((uint)Scrollbar, 0u, 0u, false); // SB_LINEUP
						((TWinControl)this).Update();
						CalcDrawInfo(ref DrawInfo);
					}
					CellHit = Axis.FirstGridCell;
				}
				else if (Mouse >= Axis.FullVisBoundary)
				{
					// At the last fully visible cell, with more cells beyond it, the view scrolls
					// forward one line and the target becomes the new last visible cell.
					if (FMovePos == Axis.LastFullVisibleCell && FMovePos < Axis.GridCellCount - 1)
					{
						ModifyScrollBar((uint)Scrollbar, 1u, 0u, false); // SB_LINEDOWN
						((TWinControl)this).Update();
						CalcDrawInfo(ref DrawInfo);
					}
					CellHit = Axis.LastFullVisibleCell;
				}
				else if (CellHit < 0)
					CellHit = FMovePos;
				if ((FGridState == TGridState.gsColMoving && CheckColumnDrag(ref FMoveIndex, ref CellHit, MousePt)) ||
					(FGridState == TGridState.gsRowMoving && CheckRowDrag(ref FMoveIndex, ref CellHit, MousePt)))
					FMovePos = CellHit;
				DrawMove();
			}
		}
		/// <summary>
		/// Moves the focus to a cell. An index outside the grid throws SIndexOutOfRange, and a
		/// false from SelectCell cancels the move with no change. Otherwise it may hide the editor,
		/// updates the anchor, scrolls into view when Show is set, and repaints the old and new
		/// selection and cells.
		/// </summary>
		internal void MoveCurrent(int ACol, int ARow, bool MoveAnchor, bool Show)
		{
			TRect OldSel;
			TGridCoord OldCurrent;
			if (ACol < 0 || ARow < 0 || ACol >= ColCount || ARow >= RowCount)
				Unit.InvalidOp(SystemUnit.LoadResString(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SIndexOutOfRange"));
			if (SelectCell(ACol, ARow))
			{
				OldSel = Selection;
				OldCurrent = FCurrent;
				FCurrent.X = ACol;
				FCurrent.Y = ARow;
				if ((Options & TGridOptions.goAlwaysShowEditor) == 0)
					HideEditor();
				// Without range select, the anchor always follows the focus, so the selection
				// stays one cell.
				if (MoveAnchor || (Options & TGridOptions.goRangeSelect) == 0)
				{
					FAnchor = FCurrent;
					if ((Options & TGridOptions.goRowSelect) != 0)
						FAnchor.X = ColCount - 1;
				}
				// Under row select the focus X is set to FixedCols after the anchor was set to the
				// last column, so the selection spans the whole row.
				if ((Options & TGridOptions.goRowSelect) != 0)
					FCurrent.X = FixedCols;
				if (Show)
					ClampInView(FCurrent);
				SelectionMoved(OldSel);
				// The new cell is repainted at ACol, the requested column, which under row select
				// can differ from FCurrent.X.
				InvalidateCell(OldCurrent.X, OldCurrent.Y);
				InvalidateCell(ACol, ARow);
			}
		}
		internal void MoveTopLeft(int ALeft, int ATop)
		{
			// Update flushes pending paints before the top-left changes, so the pixel scroll in
			// TopLeftMoved moves content that is already drawn.
			if (ALeft != FTopLeft.X || ATop != FTopLeft.Y)
			{
				((TWinControl)this).Update();
				TGridCoord OldTopLeft = FTopLeft;
				FTopLeft.X = ALeft;
				FTopLeft.Y = ATop;
				TopLeftMoved(OldTopLeft);
			}
		}
		protected internal void MoveColRow(int ACol, int ARow, bool MoveAnchor, bool Show)
		{
			MoveCurrent(ACol, ARow, MoveAnchor, Show);
		}
		protected internal void MoveColumn(int FromIndex, int ToIndex)
		{
			if (FromIndex != ToIndex)
			{
				TRect Rect;
				// Widths and tab stops are moved only when custom widths exist, at the Index+1
				// slots.
				if ((FColWidths?.Length ?? 0) > 0)
				{
					Unit.MoveExtent(ref FColWidths, FromIndex + 1, ToIndex + 1);
					Unit.MoveExtent(ref FTabStops, FromIndex + 1, ToIndex + 1);
				}
				// The focus, anchor and editor column are kept on the same logical columns after
				// the move.
				MoveAdjust(ref FCurrent.X, FromIndex, ToIndex);
				MoveAdjust(ref FAnchor.X, FromIndex, ToIndex);
				MoveAdjust(ref FInplaceCol, FromIndex, ToIndex);
				// Repaints rows 0 through VisibleRowCount for every column between the two
				// indexes.
				Rect.Top = 0;
				Rect.Bottom = VisibleRowCount;
				if (FromIndex < ToIndex)
				{
					Rect.Left = FromIndex;
					Rect.Right = ToIndex;
				}
				else
				{
					Rect.Left = ToIndex;
					Rect.Right = FromIndex;
				}
				InvalidateRect(Rect);
				ColumnMoved(FromIndex, ToIndex);
				if ((FColWidths?.Length ?? 0) != 0)
					ColWidthsChanged();
				UpdateEdit();
			}
		}
		protected internal void MoveRow(int FromIndex, int ToIndex)
		{
			if ((FRowHeights?.Length ?? 0) != 0)
				Unit.MoveExtent(ref FRowHeights, FromIndex + 1, ToIndex + 1);
			MoveAdjust(ref FCurrent.Y, FromIndex, ToIndex);
			MoveAdjust(ref FAnchor.Y, FromIndex, ToIndex);
			MoveAdjust(ref FInplaceRow, FromIndex, ToIndex);
			RowMoved(FromIndex, ToIndex);
			if ((FRowHeights?.Length ?? 0) != 0)
				RowHeightsChanged();
			UpdateEdit();
		}
		internal void ResizeCol(int Index, int OldSize, int NewSize)
		{
			InvalidateGrid();
		}
		internal void ResizeRow(int Index, int OldSize, int NewSize)
		{
			InvalidateGrid();
		}
		protected internal virtual void RowMoved(int FromIndex, int ToIndex)
		{}
		protected internal virtual bool SelectCell(int ACol, int ARow)
		{
			return true;
		}
		/// <summary>
		/// Converts the old and new selections to screen rectangles with lines, combines them with
		/// Unit.XorRects into four rectangles, and invalidates each without erasing.
		/// </summary>
		internal void SelectionMoved([In] TRect OldSel)
		{
			int I;
			TRect R1 = default(TRect), R2 = default(TRect);
			TRect[] Rects = new TRect[4];
			if (HandleAllocated())
			{
				GridRectToScreenRect(OldSel, ref R1, true);
				GridRectToScreenRect(Selection, ref R2, true);
				Unit.XorRects(R1, R2, ref Rects);
				for (I = 0; I < 4; I++)
					WinApi.InvalidateRect(Handle, ref Rects[I], false);
			}
		}
		protected internal virtual void SizeChanged(int OldColCount, int OldRowCount)
		{}
		/// <summary>
		/// True when the pointer is over a sizing line, or when any mouse mode is already active.
		/// It uses local copies, so the grid's own sizing fields stay unchanged.
		/// </summary>
		protected internal bool Sizing(int X, int Y)
		{
			TGridState State;
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			int SizingIndexV = 0, SizingPosV = 0, SizingOfsV = 0;
			State = FGridState;
			if(State == TGridState.gsNormal)
			{
				CalcDrawInfo(ref DrawInfo);
				CalcSizingState(X, Y, ref State, ref SizingIndexV, ref SizingPosV, ref SizingOfsV, ref DrawInfo);
			}
			return State != TGridState.gsNormal;
		}
		protected internal void ScrollData(int DX, int DY)
		{
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			CalcDrawInfo(ref DrawInfo);
			ScrollDataInfo(DX, DY, ref DrawInfo);
		}
		/// <summary>
		/// Scrolls pixels already drawn by DX and DY with ScrollWindowEx, keeping the fixed areas
		/// in place, and lets Windows invalidate what is uncovered. SW_ERASE is added only when
		/// DefaultDrawing is off.
		/// </summary>
		internal void ScrollDataInfo(int DX, int DY, ref TGridDrawInfo DrawInfo)
		{
			int Flags;
			Flags = 2; // SW_INVALIDATE
			if(!DefaultDrawing)
				Flags = Flags | 4; // SW_ERASE
			TRect R;
			// With horizontal movement only, everything right of the fixed columns shifts,
			// including the fixed rows. In right-to-left mode that region is mirrored and DX
			// reverses.
			if(DY == 0)
			{
				if(!UseRightToLeftAlignment())
					R = TypesUnit.Rect(DrawInfo.Horz.FixedBoundary, 0, DrawInfo.Horz.GridExtent, DrawInfo.Vert.GridExtent);
				else
				{
					R = TypesUnit.Rect(ClientWidth - DrawInfo.Horz.GridExtent, 0, ClientWidth - DrawInfo.Horz.FixedBoundary, DrawInfo.Vert.GridExtent);
					DX = -DX;
				}
				WinApi.ScrollWindowEx(Handle, DX, 0, ref R, ref R, 0, IntPtr.Zero, (uint)Flags);
			} else
			if(DX == 0)
			{
				R = TypesUnit.Rect(0, DrawInfo.Vert.FixedBoundary, DrawInfo.Horz.GridExtent, DrawInfo.Vert.GridExtent);
				WinApi.ScrollWindowEx(Handle, 0, DY, ref R, ref R, 0, IntPtr.Zero, (uint)Flags);
			}
			else
			{
				// When both axes move, the fixed-row band shifts only horizontally, the
				// fixed-column band only vertically, and the data area both ways.
				R = TypesUnit.Rect(DrawInfo.Horz.FixedBoundary, 0, DrawInfo.Horz.GridExtent, DrawInfo.Vert.FixedBoundary);
				WinApi.ScrollWindowEx(Handle, DX, 0, ref R, ref R, 0, IntPtr.Zero, (uint)Flags);
				R = TypesUnit.Rect(0, DrawInfo.Vert.FixedBoundary, DrawInfo.Horz.FixedBoundary, DrawInfo.Vert.GridExtent);
				WinApi.ScrollWindowEx(Handle, 0, DY, ref R, ref R, 0, IntPtr.Zero, (uint)Flags);
				R = TypesUnit.Rect(DrawInfo.Horz.FixedBoundary, DrawInfo.Vert.FixedBoundary, DrawInfo.Horz.GridExtent, DrawInfo.Vert.GridExtent);
				WinApi.ScrollWindowEx(Handle, DX, DY, ref R, ref R, 0, IntPtr.Zero, (uint)Flags);
			}
			// Under row select the selection is repainted after scrolling.
			if ((Options & TGridOptions.goRowSelect) != 0)
				InvalidateRect(Selection);
		}
		internal void SetBorderStyle(TBorderStyle Value)
		{
			if (FBorderStyle != Value)
			{
				FBorderStyle = Value;
				RecreateWnd();
			}
		}
		internal void SetCol(int Value)
		{
			if (Col != Value)
				FocusCell(Value, Row, true);
		}
		/// <summary>
		/// The count is kept at 1 or more. Fixed columns are trimmed through the FixedCols
		/// property, so its checks and Initialize run before ChangeSize.
		/// </summary>
		internal void SetColCount(int Value)
		{
			if (FColCount != Value)
			{
				if (Value < 1)
					Value = 1;
				if (Value <= FixedCols)
					FixedCols = Value - 1;
				ChangeSize(Value, RowCount);
				// Under row select the anchor is moved to the new last column and everything is
				// repainted.
				if ((Options & TGridOptions.goRowSelect) != 0)
				{
					FAnchor.X = ColCount - 1;
					((TWinControl)this).Invalidate();
				}
			}
		}
		internal void SetColWidths(int Index, int Value)
		{
			// The first custom width creates the array with every column at the default, so later
			// writes only change one slot.
			if ((FColWidths?.Length ?? 0) == 0)
				Unit.UpdateExtents(ref FColWidths, ColCount, DefaultColWidth);
			if(Index >= ColCount)
				Unit.InvalidOp(SystemUnit.LoadResString(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SIndexOutOfRange"));
			if (Value != FColWidths[Index+1])
			{
				// ResizeCol is called with the old and new sizes before the new value is stored.
				ResizeCol(Index, FColWidths[Index+1], Value);
				FColWidths[Index+1] = Value;
				ColWidthsChanged();
			}
		}
		internal void SetDefaultColWidth(int Value)
		{
			// When custom widths exist, UpdateExtents is called with a count of 0 before the new
			// default is stored. ColWidthsChanged then recomputes the scroll ranges and moves the
			// editor.
			if((FColWidths?.Length ?? 0) != 0)
				Unit.UpdateExtents(ref FColWidths, 0, 0);
			FDefaultColWidth = Value;
			ColWidthsChanged();
			InvalidateGrid();
		}
		internal void SetDefaultRowHeight(int Value)
		{
			if((FRowHeights?.Length ?? 0) != 0)
				Unit.UpdateExtents(ref FRowHeights, 0, 0);
			FDefaultRowHeight = Value;
			RowHeightsChanged();
			InvalidateGrid();
		}
		internal void SetEditorMode(bool Value)
		{
			if(!Value)
				HideEditor();
			else
			{
				ShowEditor();
				// Turning editor mode on also clears the text selection inside the editor.
				if(FInplaceEdit != null) FInplaceEdit.Deselect();
			}
		}
		internal void SetFixedColor(TColor Value)
		{
			if(FFixedColor != Value)
			{
				FFixedColor = Value;
				InvalidateGrid();
			}
		}
		internal void SetFixedCols(int Value)
		{
			if (FFixedCols != Value)
			{
				// The fixed count must lie between 0 and ColCount-1. Initialize then moves the
				// top-left, focus and anchor to the first non-fixed cell.
				if(Value < 0)
					Unit.InvalidOp(SystemUnit.LoadResString(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SIndexOutOfRange"));
				if(Value >= ColCount)
					Unit.InvalidOp(SystemUnit.LoadResString(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SFixedColTooBig"));
				FFixedCols = Value;
				Initialize();
				InvalidateGrid();
			}
		}
		internal void SetFixedRows(int Value)
		{
			if (FFixedRows != Value)
			{
				if(Value < 0)
					Unit.InvalidOp(SystemUnit.LoadResString(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SIndexOutOfRange"));
				if(Value >= RowCount)
					Unit.InvalidOp(SystemUnit.LoadResString(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SFixedRowTooBig"));
				FFixedRows = Value;
				Initialize();
				InvalidateGrid();
			}
		}
		internal void SetGridLineWidth(int Value)
		{
			if(FGridLineWidth != Value)
			{
				FGridLineWidth = Value;
				InvalidateGrid();
			}
		}
		internal void SetLeftCol(int Value)
		{
			if(FTopLeft.X != Value)
				MoveTopLeft(Value, TopRow);
		}
		internal void SetOptions(TGridOptions Value)
		{
			if (FOptions != Value)
			{
				// Row select and goAlwaysShowEditor cannot be on together; row select wins.
				if ((Value & TGridOptions.goRowSelect) != 0)
					Value = Value & ~TGridOptions.goAlwaysShowEditor;
				FOptions = Value;
				// Unless the editor is already in use, the always-show option takes effect at
				// once: the editor is shown if it is set and hidden if not.
				if(!FEditorMode)
					if((Value & TGridOptions.goAlwaysShowEditor) != 0)
						ShowEditor();
					else
						HideEditor();
				// Switching on row select runs MoveCurrent without scrolling, so the focus and
				// anchor match the row layout.
				if((Value & TGridOptions.goRowSelect) != 0)
					MoveCurrent(Col, Row, true, false);
				InvalidateGrid();
			}
		}
		internal void SetRow(int Value)
		{
			if (Row != Value)
				FocusCell(Col, Value, true);
		}
		internal void SetRowCount(int Value)
		{
			if (FRowCount != Value)
			{
				if (Value < 1)
					Value = 1;
				if (Value <= FixedRows)
					FixedRows = Value - 1;
				ChangeSize(ColCount, Value);
			}
		}
		internal void SetRowHeights(int Index, int Value)
		{
			if ((FRowHeights?.Length ?? 0) == 0)
				Unit.UpdateExtents(ref FRowHeights, RowCount, DefaultRowHeight);
			if(Index >= RowCount)
				Unit.InvalidOp(SystemUnit.LoadResString(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SIndexOutOfRange"));
			if (Value != FRowHeights[Index+1])
			{
				ResizeRow(Index, FRowHeights[Index+1], Value);
				FRowHeights[Index+1] = Value;
				RowHeightsChanged();
			}
		}
		internal void SetScrollBars(TScrollStyle Value)
		{
			if (FScrollBars != Value)
			{
				FScrollBars = Value;
				RecreateWnd();
			}
		}
		/// <summary>
		/// Writes the corners directly and repaints the changed area. No SelectCell veto and no
		/// range check apply here.
		/// </summary>
		internal void SetSelection(TRect Value)
		{
			TRect OldSel;
			OldSel = Selection;
			FAnchor.X = Value.Left;
			FAnchor.Y = Value.Top;
			FCurrent.X = Value.Right;
			FCurrent.Y = Value.Bottom;
			SelectionMoved(OldSel);
		}
		internal void SetTabStops(int Index, bool Value)
		{
			if ((FTabStops?.Length ?? 0) == 0)
				Unit.UpdateExtents(ref FTabStops, ColCount, /* True */ 1);
			if(Index >= ColCount)
				Unit.InvalidOp(SystemUnit.LoadResString(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SIndexOutOfRange"));
			// Writing beyond the last column throws; the first write creates the array with every
			// column set to 1.
			FTabStops[Index+1] = Value ? 1 : 0;
		}
		internal void SetTopRow(int Value)
		{
			if(FTopLeft.Y != Value)
				MoveTopLeft(LeftCol, Value);
		}
		/// <summary>
		/// Brings the scroll bars up to date, then moves the pixels already drawn by the cell
		/// distance on each axis. TopLeftChanged runs afterwards.
		/// </summary>
		internal void TopLeftMoved([In] TGridCoord OldTopLeft)
		{
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			TGridCoord Coord = default(TGridCoord);
			UpdateScrollPos();
			CalcDrawInfo(ref DrawInfo);
			// If either axis jumped further than the visible scrolled area, CalcScroll has already
			// invalidated the whole grid and the pixel scroll is skipped. A horizontal failure
			// skips the vertical calculation.
			if (CalcScroll(this, DrawInfo.Horz, OldTopLeft.X, FTopLeft.X, ref Coord.X) && 
				CalcScroll(this, DrawInfo.Vert, OldTopLeft.Y, FTopLeft.Y, ref Coord.Y))
					ScrollDataInfo(Coord.X, Coord.Y, ref DrawInfo);
			TopLeftChanged();
		}
		/// <summary>
		/// Keeps an open editor over the focused cell after the view scrolls.
		/// </summary>
		protected internal virtual void TopLeftChanged()
		{
			if (FEditorMode && FInplaceEdit != null)
				FInplaceEdit.UpdateLoc(CellRect(Col, Row));
		}
		/// <summary>
		/// Steps the anchor one cell in each requested direction, within the non-fixed range.
		/// MoveAnchor then scrolls it into view, which drives auto-scrolling while dragging a
		/// selection.
		/// </summary>
		protected internal virtual void TimedScroll(TGridScrollDirection Direction)
		{
			TGridCoord MaxAnchor, NewAnchor;
			NewAnchor = FAnchor;
			MaxAnchor.X = ColCount - 1;
			MaxAnchor.Y = RowCount - 1;
			if ((Direction & TGridScrollDirection.sdLeft) != 0 && FAnchor.X > FixedCols)
				NewAnchor.X = NewAnchor.X - 1;
			if ((Direction & TGridScrollDirection.sdRight) != 0 && FAnchor.X < MaxAnchor.X)
				NewAnchor.X = NewAnchor.X + 1;
			if ((Direction & TGridScrollDirection.sdUp) != 0 && FAnchor.Y > FixedRows)
				NewAnchor.Y = NewAnchor.Y - 1;
			if ((Direction & TGridScrollDirection.sdDown) != 0 && FAnchor.Y < MaxAnchor.Y)
				NewAnchor.Y = NewAnchor.Y + 1;
			if (FAnchor.X != NewAnchor.X || FAnchor.Y != NewAnchor.Y)
				MoveAnchor(NewAnchor);
		}
		/// <summary>
		/// Makes the editor match the focused cell when it may show. It creates and loads the
		/// editor on first use, and reloads it when the focus moved to another cell.
		/// </summary>
		internal void UpdateEdit()
		{
			if (CanEditShow())
			{
				if (FInplaceEdit == null)
				{
					FInplaceEdit = CreateEditor();
					FInplaceEdit.SetGrid(this);
					FInplaceEdit.Parent = this;
					InternalUpdateEditor(this);
				}
				else
					if ((FInplaceCol != Col) || (FInplaceRow != Row))
					{
						HideEdit();
						InternalUpdateEditor(this);
					}
				// CanEditShow is asked again before placing the editor, because overridable and
				// editor code ran in between.
				if(CanEditShow()) 
					FInplaceEdit.Move(CellRect(Col, Row));
			}
		}
		private static void InternalUpdateEditor(TCustomGrid Self)
		{
			Self.FInplaceCol = Self.Col;
			Self.FInplaceRow = Self.Row;
			Self.FInplaceEdit.UpdateContents();
			// An editor MaxLength of -1 marks the cell as read-only for editing; any other value
			// allows changes.
			if(Self.FInplaceEdit.MaxLength == -1)
				Self.FCanEditModify = false;
			else
				Self.FCanEditModify = true;
			// Every fresh load selects all of the editor's text.
			Self.FInplaceEdit.SelectAll();
		}
		internal void UpdateText()
		{
			if (FInplaceCol != -1 && FInplaceRow != -1)
				SetEditText(FInplaceCol, FInplaceRow, FInplaceEdit.Text);
		}
		/// <summary>
		/// Maps the top-left onto a 0 to 127 scroll position. Example: FixedCols 1, LeftCol 5 and a
		/// furthest top-left of 9 give MulDiv(4, 127, 8), which MulDiv rounds to 64. A single
		/// column maps FColOffset in pixels instead.
		/// </summary>
		internal void UpdateScrollPos()
		{
			ScrollPosState State = default(ScrollPosState);
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			if(HandleAllocated() && ScrollBars != TScrollStyle.ssNone)
			{
				CalcDrawInfo(ref DrawInfo);
				TGridCoord UpperLeft;
				UpperLeft.X = ColCount-1;
				UpperLeft.Y = RowCount-1;
				UpperLeft = CalcMaxTopLeft(UpperLeft, DrawInfo);
				if(ScrollBars == TScrollStyle.ssHorizontal || (ScrollBars == TScrollStyle.ssBoth))
					if(ColCount == 1)
					{
						State.ColWidth = this[DrawInfo.Horz.FirstGridCell];
						State.GridSpace = ClientWidth - DrawInfo.Horz.FixedBoundary;
						// If the offset leaves space after the column's right end, a
						// thumb-position scroll to ColWidth minus GridSpace pulls it back.
						// Example: width 500, space 300, offset 250 gives a new offset of 200.
						if(FColOffset > 0 && State.GridSpace > State.ColWidth-FColOffset)
							ModifyScrollBar(0u, 4u, (uint)(State.ColWidth - State.GridSpace), true); // SB_THUMBPOSITION
						else
							RightToLeftScroll(ref State, this, 0, FColOffset);
					}
					else 
						RightToLeftScroll(ref State, this, 0, WinApi.MulDiv(FTopLeft.X - FixedCols, 127, UpperLeft.X - FixedCols));
				// The vertical position uses the same 0 to 127 scale over the row range.
				if(ScrollBars == TScrollStyle.ssVertical || (ScrollBars == TScrollStyle.ssBoth))
					RightToLeftScroll(ref State, this, 1, WinApi.MulDiv(FTopLeft.Y - FixedRows, 127, UpperLeft.Y - FixedRows));
			}
		}
		private static void RightToLeftScroll(ref ScrollPosState State, TCustomGrid Self, ushort Code, int Value)
		{
			// Under right-to-left alignment the horizontal position is mirrored: 127 minus the
			// value, or the pixel range minus the offset for a single column.
			if(Self.UseRightToLeftAlignment() && Code == 0)
				if(Self.ColCount != 1)
					Value = 127 - Value;
				else
					Value = State.ColWidth - State.GridSpace - Value;
			// The scroll position is set only when it differs from the current one, so unchanged
			// positions cause no redraw.
			if(WinApi.GetScrollPos(Self.Handle, Code) != Value)
				WinApi.SetScrollPos(Self.Handle, Code, Value, true);
		}
		/// <summary>
		/// Flushes pending paints at most once per UpdateScrollRange pass, before FTopLeft is first
		/// clamped.
		/// </summary>
		private static void ProcessUpdate(TCustomGrid Self, ref ScrollRangeState InitialState)
		{
			if(!InitialState.Updated)
			{
				((TWinControl)Self).Update();
				InitialState.Updated = true;
			}
		}
		/// <summary>
		/// True when the given bar is enabled by ScrollBars and its current range has different
		/// minimum and maximum values.
		/// </summary>
		private static bool ShouldModifyScrollBar(TCustomGrid Self, ushort Code)
		{
			bool Result;
			Result = false;
			if((Self.ScrollBars == TScrollStyle.ssBoth) || 
				(Code == 0 && Self.ScrollBars == TScrollStyle.ssHorizontal) ||
				(Code == 1 && Self.ScrollBars == TScrollStyle.ssVertical))
			{
				int MinRange, MaxRange;
				WinApi.GetScrollRange(Self.Handle, Code, out MinRange, out MaxRange);
				Result = MinRange != MaxRange;
			}
			return Result;
		}
		private static void RecalculateSizeBasedOnStyles(ref ScrollRangeState InitialState, TCustomGrid Self)
		{
			Self.CalcDrawInfoXY(ref InitialState.DrawInfo, InitialState.DrawInfo.Horz.GridExtent, InitialState.DrawInfo.Vert.GridExtent);
			InitialState.MaxTopLeft.X = Self.ColCount-1;
			InitialState.MaxTopLeft.Y = Self.RowCount-1;
			InitialState.MaxTopLeft = Self.CalcMaxTopLeft(InitialState.MaxTopLeft, InitialState.DrawInfo);
		}
		private static void RecalculateScroll(TCustomGrid Self, ref ScrollRangeState InitialState, ref int Max,
			ref int Old, ref int Current, ushort Code, int Fixeds)
		{	
			RecalculateSizeBasedOnStyles(ref InitialState, Self);
			// The range is 0 to 127 only when scrolled cells exist beyond the fixed ones;
			// otherwise 0 to 0.
			if(Fixeds < Max)
				WinApi.SetScrollRange(Self.Handle, Code, 0, 127, true);
			else
				WinApi.SetScrollRange(Self.Handle, Code, 0, 0, true);
			// If the old top-left is beyond the new furthest top-left, FTopLeft is clamped to it
			// directly. TopLeftMoved later scrolls the content.
			if(Old > Max)
			{
				ProcessUpdate(Self, ref InitialState);
				Current = Max;
			}
		}
		private static void UpdateHorzScrollRange(TCustomGrid Self, ref ScrollRangeState InitialState)
		{
			int Range;
			if (InitialState.OldScrollBars == TScrollStyle.ssHorizontal || InitialState.OldScrollBars == TScrollStyle.ssBoth)
			{
				// A single column gets a range in pixels: its width minus the client width, never
				// below 0. A 500-pixel column in a 300-pixel client gives 200.
				if (Self.ColCount == 1)
				{
					Range = Self[0] - Self.ClientWidth;
					if (Range < 0)
						Range = 0;
					WinApi.SetScrollRange(Self.Handle, 0, 0, Range, true);
				}
				else
					RecalculateScroll(Self, ref InitialState, ref InitialState.MaxTopLeft.X,
						ref InitialState.OldTopLeft.X, ref Self.FTopLeft.X, 0, Self.FixedCols);
			}
		}
		private static void UpdateVertScrollRange(TCustomGrid Self, ref ScrollRangeState InitialState)
		{
			if (InitialState.OldScrollBars == TScrollStyle.ssVertical || InitialState.OldScrollBars == TScrollStyle.ssBoth)
				RecalculateScroll(Self, ref InitialState, ref InitialState.MaxTopLeft.Y,
					ref InitialState.OldTopLeft.Y, ref Self.FTopLeft.Y, 1, Self.FixedRows);
		}
		/// <summary>
		/// Recomputes both scroll ranges. It first measures the layout as if any bar that currently
		/// has a range were gone, then checks the horizontal range again if the vertical result
		/// changed the width. Finally it updates the positions and scrolls the content if the
		/// top-left had to be clamped.
		/// </summary>
		internal void UpdateScrollRange()
		{
			ScrollRangeState InitialState = default(ScrollRangeState);
			if (ScrollBars != TScrollStyle.ssNone && HandleAllocated() && Showing)
			{
				InitialState.DrawInfo.Horz.GridExtent = ClientWidth;
				InitialState.DrawInfo.Vert.GridExtent = ClientHeight;
				// Adding a bar's thickness measures the area the grid would have without that bar.
				if(ShouldModifyScrollBar(this, 0))
					InitialState.DrawInfo.Vert.GridExtent = InitialState.DrawInfo.Vert.GridExtent + WinApi.GetSystemMetrics(3); // SM_CYHSCROLL
				if(ShouldModifyScrollBar(this, 1))
					InitialState.DrawInfo.Horz.GridExtent = InitialState.DrawInfo.Horz.GridExtent + WinApi.GetSystemMetrics(2); // SM_CXVSCROLL
				InitialState.OldTopLeft = FTopLeft;
				InitialState.OldScrollBars = FScrollBars;
				// While FScrollBars is temporarily ssNone, any nested call to UpdateScrollRange or
				// UpdateScrollPos sees ssNone and returns without doing anything. The finally
				// block restores the real setting.
				FScrollBars = TScrollStyle.ssNone;
				InitialState.Updated = false;
				try
				{
					UpdateHorzScrollRange(this, ref InitialState);
					// The vertical pass uses the real client height, because the horizontal bar's
					// state is now set.
					InitialState.DrawInfo.Vert.GridExtent = ClientHeight;
					UpdateVertScrollRange(this, ref InitialState);
					// If the vertical bar's allowance changed the width, the horizontal range is
					// recomputed with the real width.
					if(InitialState.DrawInfo.Horz.GridExtent != ClientWidth)
					{
						InitialState.DrawInfo.Horz.GridExtent = ClientWidth;
						UpdateHorzScrollRange(this, ref InitialState);
					}
				}
				finally
				{
					FScrollBars = InitialState.OldScrollBars;
				}
				UpdateScrollPos();
				// TopLeftMoved runs only when FTopLeft was clamped during this update.
				if(FTopLeft.X != InitialState.OldTopLeft.X || FTopLeft.Y != InitialState.OldTopLeft.Y)
					TopLeftMoved(InitialState.OldTopLeft);
			}
		}
		private static void CalcSizeInfo(ref KeyNavState State, TCustomGrid Self)
		{
			Self.CalcDrawInfo(ref State.DrawInfo);
			// The page size is the last fully visible cell minus the first, with at least 1.
			// TopRow 1 and last fully visible row 4 give a page height of 3.
			State.PageWidth = State.DrawInfo.Horz.LastFullVisibleCell - Self.LeftCol;
			if(State.PageWidth < 1) State.PageWidth = 1;
			State.PageHeight = State.DrawInfo.Vert.LastFullVisibleCell - Self.TopRow;
			if(State.PageHeight < 1) State.PageHeight = 1;
		}
		/// <summary>
		/// Clamps X and Y separately. (0, 12) with minimum (1, 1) and maximum (4, 9) becomes (1,
		/// 9).
		/// </summary>
		private static void ClampInRange(ref TGridCoord Coord, int MinX, int MinY, int MaxX, int MaxY)
		{
			if(Coord.X > MaxX) Coord.X = MaxX;
			else
			if(Coord.X < MinX) Coord.X = MinX;
			if(Coord.Y > MaxY) Coord.Y = MaxY;
			else
			if(Coord.Y < MinY) Coord.Y = MinY;
		}
		/// <summary>
		/// The new size is the line position minus the pixel start of the cell being sized.
		/// Example: FixedBoundary 65, first scrolled cell 1, cells 64 plus a 1-pixel line, sizing
		/// cell 2: the cell starts at 130, so a line at 180 gives 50.
		/// </summary>
		private static int SizingPos(TCustomGrid Self, TGridAxisDrawInfo AxisInfo)
		{
			int Pos = AxisInfo.FixedBoundary;
			int EndAxis = AxisInfo.FirstGridCell;
			for (int i = EndAxis; i <= Self.FSizingIndex - 1; i++)
				Pos = Pos + AxisInfo.GetExtent(i) + AxisInfo.EffectiveLineWidth;
			Pos = Self.FSizingPos - Pos;
			return Pos;
		}
		protected internal void UpdateDesigner()
		{
			// The form's designer is marked as modified only at design time, with a handle, and
			// when no update is in progress.
			if((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0 && HandleAllocated() &&
				(TComponentHelper.get_ComponentState(this) & TComponentState.csUpdating) == 0) 
			{
				TCustomForm ParentForm;
				ParentForm = FormsUnit.GetParentForm(this, true);
				if (ParentForm != null && 
					ParentForm.Designer != null)
					ParentForm.Designer.Modified();
			}
		}
		internal bool IsActiveControl()
		{
			uint H;
			bool Result = false;
			TCustomForm ParentForm = FormsUnit.GetParentForm(this, true);
			// Inside a form, the form's ActiveControl decides. Otherwise the grid is active when
			// the focused window is the grid itself or one of its child windows, found by walking
			// up the parents.
			if (ParentForm != null)
			{
				if (object.Equals(ParentForm.ActiveControl, this))
					Result = true;
			}
			else
			{
				H = WinApi.GetFocus();
				while ((int)WinApi.IsWindow(H) != 0 && !Result)
					if (H == WindowHandle)
						Result = true;
					else
						H = WinApi.GetParent(H);
			}
			return Result;
		}
		public virtual void CMCancelMode(ref TCMCancelMode Msg)
		{
			TMessage NestedMsg;
			// The original message is passed to the editor first, then to default handling, and
			// then the grid's own mouse mode is cancelled.
			if(FInplaceEdit != null)
			{
				NestedMsg = Msg.OriginalMessage;
				FInplaceEdit.WndProc(ref NestedMsg);
			}
			object Message = Msg;
			((TWinControl)this).DefaultHandler(ref Message);
			Msg = Message as TCMCancelMode;
			CancelMode();
		}
		public virtual void CMFontChanged(ref TMessage Message)
		{
			// The editor's font follows the grid's font.
			if(FInplaceEdit != null)
				FInplaceEdit.Font = Font;
			base.CMFontChanged(ref Message);
		}
		public virtual void CMCtl3DChanged(ref TMessage Message)
		{
			base.CMCtl3DChanged(ref Message);
			// A Ctl3D change recreates the window, so CreateParams can switch between a border and
			// a client edge.
			RecreateWnd();
		}
		public virtual void CMDesignHitTest(ref  TWMMouse Msg)
		{
			// The result is -1 when the point is over a sizing line or a mouse mode is active, and
			// 0 otherwise.
			Msg.Result = -(Sizing(Msg.Pos.x, Msg.Pos.y) ? 1 : 0);
		}
		public virtual void CMWantSpecialKey(ref  TWMKey Msg)
		{
			object Message = Msg;
			((TWinControl)this).DefaultHandler(ref Message);
			Msg = Message as TWMKey;
			// With editing on, Enter is claimed as a key the grid wants, so KeyPress receives it
			// and can toggle the editor.
			if((Options & TGridOptions.goEditing) != 0)
				if(Msg.CharCode == 13) // VK_RETURN
					Msg.Result = 1;
		}
		public virtual void CMShowingChanged(ref TMessage Message)
		{
			base.CMShowingChanged(ref Message);
			if(Showing) UpdateScrollRange();
		}
		public virtual void WMChar(ref TWMKey Msg)
		{
			if((Options & TGridOptions.goEditing) != 0)
			{
				char Ch;
				Ch = (char)Msg.CharCode;
				// Backspace and character codes 32 to 255 open the editor and pass the character
				// on to it; everything else goes to default handling.
				if(Ch == (char)8 || (Ch >= ' ' && Ch < (char)256))
				{
					ShowEditorChar((char)Msg.CharCode);
					return;
				}
			}
			base.WMChar(ref Msg);
		}
		public virtual void WMCancelMode(ref TWMNoParams Msg)
		{
			base.WMCancelMode(ref Msg);
			CancelMode();
		}
		public virtual void WMCommand(ref TWMCommand Message)
		{
			// Each EN_CHANGE from the editor writes its text back to the cell at once through
			// SetEditText.
			if(FInplaceEdit != null && Message.Ctl == FInplaceEdit.Handle)
				switch(Message.NotifyCode)
				{
					case 0x300: // EN_CHANGE
						UpdateText();
						break;
				}
		}
		public virtual void WMGetDlgCode(ref TWMNoParams Msg)
		{
			Msg.Result = 1; // DLGC_WANTARROWS
			// Arrow keys are always requested. Tab and character keys are requested only without
			// row select, and only when goTabs or goEditing is set.
			if((Options & TGridOptions.goRowSelect) == 0)
			{
				if((Options & TGridOptions.goTabs) != 0)
					Msg.Result = Msg.Result | 2; // DLGC_WANTTAB
				if((Options & TGridOptions.goEditing) != 0)
					Msg.Result = Msg.Result | 0x80; // DLGC_WANTCHARS
			}
		}
		public virtual void WMHScroll(ref TWMScroll Msg)
		{
			ModifyScrollBar(0, (uint)Msg.ScrollCode, (uint)Msg.Pos, true);
		}
		public virtual void WMKillFocus(ref TWMKillFocus Msg)
		{
			base.WMKillFocus(ref Msg);
			// The selection is repainted so its appearance follows the focus. The editor is hidden
			// unless focus moved into the editor itself.
			InvalidateRect(Selection);
			if(FInplaceEdit != null && Msg.FocusedWnd != FInplaceEdit.Handle)
				HideEdit();
		}
		public virtual void WMLButtonDown(ref TWMMouse Message)
		{
			base.WMLButtonDown(ref Message);
			// Stores the message time of the click in the editor's FClickTime.
			if(FInplaceEdit != null)
				FInplaceEdit.FClickTime = WinApi.GetMessageTime();
		}
		public virtual void WMNCHitTest(ref TWMPosition Msg)
		{
			object Message = Msg;
			((TWinControl)this).DefaultHandler(ref Message);
			Msg = Message as TWMPosition;
			// Converts the screen point from the hit-test message to client coordinates for
			// WMSetCursor.
			FHitTest = ScreenToClient(WinApi.SmallPointToPoint(Msg.Pos));
		}
		public virtual void WMSetCursor(ref TWMSetCursor Msg)
		{
			uint hCursor;
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			TGridState State = default(TGridState);
			int SizingIndexV = 0, SizingPosV = 0, SizingOfsV = 0;
			hCursor = 0;
			// Split cursors are chosen only over the client area: from a fresh sizing hit test
			// when the grid is idle, or from the active mode during a resize.
			if(Msg.HitTest == 1) // HTCLIENT
			{
				if(FGridState == TGridState.gsNormal)
				{
					CalcDrawInfo(ref DrawInfo);
					CalcSizingState(FHitTest.X, FHitTest.Y, ref State, ref SizingIndexV, ref SizingPosV, ref SizingOfsV, ref DrawInfo);
				} else
					State = FGridState;
				if(State == TGridState.gsRowSizing) hCursor = FormsUnit.Screen.get_Cursors(-15); // crVSplit
				else
				if(State == TGridState.gsColSizing) hCursor = FormsUnit.Screen.get_Cursors(-14); // crHSplit
			}
			if(hCursor != 0) WinApi.SetCursor(hCursor); else
				base.WMSetCursor(ref Msg);
		}
		public virtual void WMSetFocus(ref TWMSetFocus Msg)
		{
			base.WMSetFocus(ref Msg);
			// Getting focus from anywhere other than the editor repaints the selection and
			// restores the editor.
			if(FInplaceEdit == null || Msg.FocusedWnd != FInplaceEdit.Handle)
			{
				InvalidateRect(Selection);
				UpdateEdit();
			}
		}
		public virtual void WMSize(ref TWMSize Msg)
		{
			base.WMSize(ref Msg);
			// A resize changes how many cells fit, so the scroll ranges are recomputed.
			// Right-to-left layouts also repaint everything, because their mirrored coordinates
			// depend on the width.
			UpdateScrollRange();
			if(UseRightToLeftAlignment()) ((TWinControl)this).Invalidate();
		}
		/// <summary>
		/// The 60 ms timer started in MouseDown. It reads the cursor position, moves the drop
		/// target during a drag, or scrolls the selection when the pointer is outside the scrolled
		/// area.
		/// </summary>
		public virtual void WMTimer(ref TWMTimer Msg)
		{
			TGridDrawInfo DrawInfo = default(TGridDrawInfo);
			TGridScrollDirection Scroll;
			int R, L;
			TPoint Pt;
			TGridCoord MousePos;
			switch (FGridState)
			{
				case TGridState.gsSelecting:
				case TGridState.gsColMoving:
				case TGridState.gsRowMoving:
					WinApi.GetCursorPos(out Pt);
					Pt = ScreenToClient(Pt);
					CalcDrawInfo(ref DrawInfo);
					Scroll = 0;
					MousePos = CalcCoordFromPoint(Pt.X, Pt.Y, DrawInfo);
					switch (FGridState)
					{
						case TGridState.gsRowMoving:
							MoveAndScroll(Pt.Y, MousePos.Y, ref DrawInfo, ref DrawInfo.Vert, 1, Pt);
							break;
						case TGridState.gsSelecting:
							if(!UseRightToLeftAlignment())
							{
								if (Pt.X < DrawInfo.Horz.FixedBoundary) Scroll |= TGridScrollDirection.sdLeft;
								else if (Pt.X > DrawInfo.Horz.FullVisBoundary) Scroll |= TGridScrollDirection.sdRight;
							} else
							{
								// In right-to-left mode, the scrolled area lies between the
								// mirrored boundaries R and L, so a pointer left of R scrolls
								// right and a pointer right of L scrolls left.
								R = ClientWidth - DrawInfo.Horz.FullVisBoundary;
								L = ClientWidth - DrawInfo.Horz.FixedBoundary;
								if (Pt.X < R) Scroll |= TGridScrollDirection.sdRight;
								else if (Pt.X > L) Scroll |= TGridScrollDirection.sdLeft;
							}
							// Above the fixed rows scrolls up; below the last full row scrolls
							// down. Diagonal directions combine flags.
							if (Pt.Y < DrawInfo.Vert.FixedBoundary) Scroll |= TGridScrollDirection.sdUp;
							else if (Pt.Y > DrawInfo.Vert.FullVisBoundary) Scroll |= TGridScrollDirection.sdDown;
							if (Scroll != 0) TimedScroll(Scroll);
							break;
						case TGridState.gsColMoving:
							MoveAndScroll(Pt.X, MousePos.X, ref DrawInfo, ref DrawInfo.Horz, 0, Pt);
							break;
					}
					break;
			}
		}
		public virtual void WMVScroll(ref TWMScroll Msg)
		{
			ModifyScrollBar(1, (uint)Msg.ScrollCode, (uint)Msg.Pos, true);
		}

		/// <summary>
		/// Paints grid lines for the four regions (corner, top band, left band, data area), then
		/// the cells of each region, a row-select focus rectangle, and background fill beyond the
		/// last cells. Under right-to-left alignment, the whole pass runs under the mirrored
		/// mapping.
		/// </summary>
		protected internal override void Paint()
		{
			if (UseRightToLeftAlignment())
				ChangeGridOrientation(true);
			GridDrawCache Cache = default(GridDrawCache);
			int I;
			TColor LineColor;
			TRect FocRect = default(TRect), Where;
			CalcDrawInfo(ref Cache.DrawInfo);
			if (Cache.DrawInfo.Horz.EffectiveLineWidth > 0 || Cache.DrawInfo.Vert.EffectiveLineWidth > 0)
			{
				LineColor = GraphicsUnit.clSilver;
				// Enough strokes for every visible cell boundary on the longer axis, plus three.
				// Example: 2 visible columns and 4 visible rows give 7 strokes and 14 points.
				Cache.MaxStroke = MathUnit.Max(Cache.DrawInfo.Horz.LastFullVisibleCell - LeftCol + FixedCols,
					Cache.DrawInfo.Vert.LastFullVisibleCell - TopRow + FixedRows) + 3;
				Cache.PointsList = new TPoint[Cache.MaxStroke * 2];
				Cache.StrokeList = new uint[Cache.MaxStroke];
				for (I = 0; I <= Cache.MaxStroke - 1; I++)
					Cache.StrokeList[I] = 2;
				// Lines on a silver background are drawn in gray so they stay visible.
				if (GraphicsUnit.ColorToRGB(Color) == (int)GraphicsUnit.clSilver)
					LineColor = GraphicsUnit.clGray;
				// The fixed regions draw lines in black when their line option is set, and in
				// FixedColor when it is not. The data area uses the line color or the background
				// color.
				DrawLines(ref Cache, this, (Options & TGridOptions.goFixedHorzLine) != 0, (Options & TGridOptions.goFixedVertLine) != 0,
					0, 0, new int[] { 0, 0, Cache.DrawInfo.Horz.FixedBoundary, Cache.DrawInfo.Vert.FixedBoundary },
					GraphicsUnit.clBlack, FixedColor);
				DrawLines(ref Cache, this, (Options & TGridOptions.goFixedHorzLine) != 0, (Options & TGridOptions.goFixedVertLine) != 0,
					LeftCol, 0, new int[] { Cache.DrawInfo.Horz.FixedBoundary, 0, Cache.DrawInfo.Horz.GridBoundary, Cache.DrawInfo.Vert.FixedBoundary },
					GraphicsUnit.clBlack, FixedColor);
				DrawLines(ref Cache, this, (Options & TGridOptions.goFixedHorzLine) != 0, (Options & TGridOptions.goFixedVertLine) != 0,
					0, TopRow, new int[] { 0, Cache.DrawInfo.Vert.FixedBoundary, Cache.DrawInfo.Horz.FixedBoundary, Cache.DrawInfo.Vert.GridBoundary },
					GraphicsUnit.clBlack, FixedColor);
				DrawLines(ref Cache, this, (Options & TGridOptions.goHorzLine) != 0, (Options & TGridOptions.goVertLine) != 0,
					LeftCol, TopRow, new int[] { Cache.DrawInfo.Horz.FixedBoundary, Cache.DrawInfo.Vert.FixedBoundary, Cache.DrawInfo.Horz.GridBoundary, Cache.DrawInfo.Vert.GridBoundary },
					LineColor, Color);
				// The buffers are released once all lines are drawn.
				Cache.StrokeList = new uint[0];
				Cache.PointsList = new TPoint[0];
			}
			Cache.Sel = Selection;
			Cache.FrameFlags1 = 0;
			Cache.FrameFlags2 = 0;
			// Frame flags for the raised 3D edges of fixed cells: right and left sides for fixed
			// vertical lines, bottom and top sides for fixed horizontal lines.
			if ((Options & TGridOptions.goFixedVertLine) != 0)
			{
				Cache.FrameFlags1 = 4; // BF_RIGHT
				Cache.FrameFlags2 = 1; // BF_LEFT
			}
			if ((Options & TGridOptions.goFixedHorzLine) != 0)
			{
				Cache.FrameFlags1 = Cache.FrameFlags1 | 8; // BF_BOTTOM
				Cache.FrameFlags2 = Cache.FrameFlags2 | 2; // BF_TOP
			}
			// The scrolled regions start at FixedBoundary minus FColOffset, which is how the
			// single-column pixel offset shows.
			DrawCells(ref Cache, this, 0, 0, 0, 0, Cache.DrawInfo.Horz.FixedBoundary, Cache.DrawInfo.Vert.FixedBoundary,
				FixedColor, TGridDrawState.gdFixed);
			DrawCells(ref Cache, this, LeftCol, 0, Cache.DrawInfo.Horz.FixedBoundary - FColOffset, 0, Cache.DrawInfo.Horz.GridBoundary,
				Cache.DrawInfo.Vert.FixedBoundary, FixedColor, TGridDrawState.gdFixed);
			DrawCells(ref Cache, this, 0, TopRow, 0, Cache.DrawInfo.Vert.FixedBoundary, Cache.DrawInfo.Horz.FixedBoundary,
				Cache.DrawInfo.Vert.GridBoundary, FixedColor, TGridDrawState.gdFixed);
			DrawCells(ref Cache, this, LeftCol, TopRow, Cache.DrawInfo.Horz.FixedBoundary - FColOffset, Cache.DrawInfo.Vert.FixedBoundary,
				Cache.DrawInfo.Horz.GridBoundary, Cache.DrawInfo.Vert.GridBoundary, Color, 0);
			// Row select draws one focus rectangle around the selected row, only at run time with
			// default drawing and while focused.
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0 &&
				(Options & TGridOptions.goRowSelect) != 0 && DefaultDrawing && Focused())
			{
				GridRectToScreenRect(GetSelection(), ref FocRect, false);
				// Under the mirrored mapping, swapping Left and Right lets the focus rectangle
				// land on the right screen area.
				if (!UseRightToLeftAlignment())
					Canvas.DrawFocusRect(FocRect);
				else
				{
					Where = FocRect;
					Where.Left = FocRect.Right;
					Where.Right = FocRect.Left;
					WinApi.DrawFocusRect(Canvas.Handle, ref Where);
				}
			}
			// Area to the right of or below the last cell is filled with the grid color.
			if (Cache.DrawInfo.Horz.GridBoundary < Cache.DrawInfo.Horz.GridExtent)
			{
				Canvas.Brush.Color = Color;
				Canvas.FillRect(TypesUnit.Rect(Cache.DrawInfo.Horz.GridBoundary, 0, Cache.DrawInfo.Horz.GridExtent, Cache.DrawInfo.Vert.GridBoundary));
			}
			if (Cache.DrawInfo.Vert.GridBoundary < Cache.DrawInfo.Vert.GridExtent)
			{
				Canvas.Brush.Color = Color;
				Canvas.FillRect(TypesUnit.Rect(0, Cache.DrawInfo.Vert.GridBoundary, Cache.DrawInfo.Horz.GridExtent, Cache.DrawInfo.Vert.GridExtent));
			}
			if (UseRightToLeftAlignment())
				ChangeGridOrientation(false);
		}

		/// <summary>
		/// Draws the lines of one rectangular region. Regions with zero width or height are
		/// skipped. The axis whose line option is on is drawn first.
		/// </summary>
		private static void DrawLines([In] ref GridDrawCache Cache, TCustomGrid Self, bool DoHorz, bool DoVert, int Col, int Row,
			[In] int[] CellBounds, TColor OnColor, TColor OffColor)
		{
			CellStyle Style;
			Style.OffColor = OffColor;
			Style.OnColor = OnColor;
			Style.CellBounds = CellBounds;
			if (Style.CellBounds[0] != Style.CellBounds[2] && Style.CellBounds[1] != Style.CellBounds[3])
			{
				if (!DoHorz)
				{
					DrawAxisLines(ref Cache, ref Style, Self, Cache.DrawInfo.Vert, Row, 1, DoHorz);
					DrawAxisLines(ref Cache, ref Style, Self, Cache.DrawInfo.Horz, Col, 0, DoVert);
				}
				else
				{
					DrawAxisLines(ref Cache, ref Style, Self, Cache.DrawInfo.Horz, Col, 0, DoVert);
					DrawAxisLines(ref Cache, ref Style, Self, Cache.DrawInfo.Vert, Row, 1, DoHorz);
				}
			}
		}

		/// <summary>
		/// Builds one two-point stroke per cell boundary across the region, then draws them all
		/// with one PolyPolyline call. Pen color, width and style are set on the canvas first.
		/// </summary>
		private static void DrawAxisLines([In] ref GridDrawCache Cache, [In] ref CellStyle Style, TCustomGrid Self,
			TGridAxisDrawInfo AxisInfo, int Cell, int MajorIndex, bool UseOnColor)
		{
			int Line, Index, LogicalPos;
			TCanvas GridCanvas = Self.Canvas;
			if (AxisInfo.EffectiveLineWidth != 0)
			{
				GridCanvas.Pen.Width = Self.GridLineWidth;
				if (UseOnColor)
					GridCanvas.Pen.Color = Style.OnColor;
				else
					GridCanvas.Pen.Color = Style.OffColor;
				tagLOGBRUSH LogBrush;
				// Pens wider than 1 pixel are replaced with a geometric flat-capped pen, so thick
				// lines end at the region bounds.
				if (GridCanvas.Pen.Width > 1)
				{
					LogBrush.lbStyle = 0; // BS_SOLID
					LogBrush.lbColor = (uint)(int)GridCanvas.Pen.Color;
					LogBrush.lbHatch = 0;
					// PS_GEOMETRIC | PS_ENDCAP_FLAT | PS_JOIN_MITER
					GridCanvas.Pen.Handle = WinApi.ExtCreatePen(0x12200u, (uint)GridCanvas.Pen.Width, ref LogBrush, 0u, IntPtr.Zero);
				}
				TPoint[] Points = Cache.PointsList;
				// The first line sits after the first cell's extent, shifted by half the line
				// width. Example: region start 65, line width 1 (half is 0), cell 64 puts the line
				// at 129.
				LogicalPos = Style.CellBounds[MajorIndex] + (AxisInfo.EffectiveLineWidth >> 1) + AxisInfo.GetExtent(Cell);
				// Mirrored vertical lines are shifted one pixel to line up under the right-to-left
				// mapping.
				if (Self.UseRightToLeftAlignment() && MajorIndex == 0)
					LogicalPos++;
				int LineBegin = Style.CellBounds[MajorIndex ^ 1];
				int LineEnd = Style.CellBounds[2 + (MajorIndex ^ 1)];
				// Lines are drawn up to the far edge of the region plus one line width.
				int LastPos = Style.CellBounds[2 + MajorIndex] + AxisInfo.EffectiveLineWidth;
				int MaxIndex = Cache.MaxStroke * 2;
				Index = 0;
				do
				{
					if (MajorIndex != 0)
					{
						Points[Index].Y = LogicalPos;
						Points[Index].X = LineBegin;
					}
					else
					{
						Points[Index].X = LogicalPos;
						Points[Index].Y = LineBegin;
					}
					Index++;
					if (MajorIndex != 0)
					{
						Points[Index].Y = LogicalPos;
						Points[Index].X = LineEnd;
					}
					else
					{
						Points[Index].X = LogicalPos;
						Points[Index].Y = LineEnd;
					}
					Index++;
					// Zero-extent cells are skipped, so hidden cells do not produce overlapping
					// lines.
					do
					{
						Cell++;
						Line = AxisInfo.GetExtent(Cell) + AxisInfo.EffectiveLineWidth;
					} while (Line <= 0 && Cell <= AxisInfo.LastFullVisibleCell);
					LogicalPos += Line;
				} while (LogicalPos <= LastPos && Cell <= AxisInfo.LastFullVisibleCell && Index <= MaxIndex);
				// Each stroke has two points, so the point count halved is the number of strokes.
				WinApi.PolyPolyline(Self.Canvas.Handle, Points, Cache.StrokeList, (uint)(Index >> 1));
			}
		}

		/// <summary>
		/// Paints every visible cell of one region, row by row, between the start and stop pixels.
		/// For each cell it works out the focused, selected and fixed states, fills the background
		/// when default drawing is on, calls DrawCell, then adds 3D edges and a focus rectangle.
		/// </summary>
		private static void DrawCells([In] ref GridDrawCache Cache, TCustomGrid Self, int ACol, int ARow,
			int StartX, int StartY, int StopX, int StopY, TColor Color, TGridDrawState IncludeDrawState)
		{
			TRect Where = default(TRect);
			TRect FocRect, TempRect;
			int CurCol, CurRow;
			TGridDrawState DrawState;
			bool Designing = (TComponentHelper.get_ComponentState(Self) & TComponentState.csDesigning) != 0;
			CurRow = ARow;
			Where.Top = StartY;
			for (; Where.Top < StopY && CurRow < Self.RowCount; CurRow++)
			{
				CurCol = ACol;
				Where.Left = StartX;
				Where.Bottom = Where.Top + Self.get_RowHeights(CurRow);
				for (; Where.Left < StopX && CurCol < Self.ColCount; CurCol++)
				{
					Where.Right = Where.Left + Self[CurCol];
					// Zero-width cells and cells outside the clip region are not drawn, but the
					// position still advances past them.
					if (Where.Right > Where.Left && (int)WinApi.RectVisible(Self.Canvas.Handle, ref Where) != 0)
					{
						DrawState = IncludeDrawState;
						if (Self.IsActiveControl() && CurRow == Self.Row && CurCol == Self.Col)
							DrawState |= TGridDrawState.gdFocused;
						if (Unit.PointInGridRect(CurCol, CurRow, Cache.Sel))
							DrawState |= TGridDrawState.gdSelected;
						// The focused cell is left to the in-place editor while editing is active
						// at run time; it is neither filled nor passed to DrawCell.
						if ((DrawState & TGridDrawState.gdFocused) == 0 || (Self.Options & TGridOptions.goEditing) == 0 ||
							!Self.FEditorMode || Designing)
						{
							if (Self.DefaultDrawing || Designing)
							{
								TCanvas GridCanvas = Self.Canvas;
								GridCanvas.Font = Self.Font;
								// Selected cells use the highlight colors, except the focused one,
								// unless goDrawFocusSelected or goRowSelect asks for it too.
								if ((DrawState & TGridDrawState.gdSelected) != 0 &&
									((DrawState & TGridDrawState.gdFocused) == 0 ||
									(Self.Options & (TGridOptions.goDrawFocusSelected | TGridOptions.goRowSelect)) != 0))
								{
									GridCanvas.Brush.Color = GraphicsUnit.clHighlight;
									GridCanvas.Font.Color = GraphicsUnit.clHighlightText;
								}
								else
									GridCanvas.Brush.Color = Color;
								GridCanvas.FillRect(Where);
							}
							Self.DrawCell(CurCol, CurRow, Where, DrawState);
							// Fixed cells get raised edges when default drawing and Ctl3D are on.
							// The rectangle is extended over the grid line on a side whose flag is
							// missing.
							if (Self.DefaultDrawing && (DrawState & TGridDrawState.gdFixed) != 0 && Self.Ctl3D &&
								(Cache.FrameFlags1 | Cache.FrameFlags2) != 0)
							{
								TempRect = Where;
								if ((Cache.FrameFlags1 & 4) == 0)
									TempRect.Right = TempRect.Right + Cache.DrawInfo.Horz.EffectiveLineWidth;
								else if ((Cache.FrameFlags1 & 8) == 0)
									TempRect.Bottom = TempRect.Bottom + Cache.DrawInfo.Vert.EffectiveLineWidth;
								WinApi.DrawEdge(Self.Canvas.Handle, ref TempRect, 4u, Cache.FrameFlags1); // BDR_RAISEDINNER
								WinApi.DrawEdge(Self.Canvas.Handle, ref TempRect, 4u, Cache.FrameFlags2);
							}
							// The focus rectangle is drawn only when the editor is not always
							// shown and row select is off; row select has its own rectangle in
							// Paint.
							if (Self.DefaultDrawing && !Designing && (DrawState & TGridDrawState.gdFocused) != 0 &&
								(Self.Options & (TGridOptions.goEditing | TGridOptions.goAlwaysShowEditor)) != (TGridOptions.goEditing | TGridOptions.goAlwaysShowEditor) &&
								(Self.Options & TGridOptions.goRowSelect) == 0)
							{
								if (!Self.UseRightToLeftAlignment())
									WinApi.DrawFocusRect(Self.Canvas.Handle, ref Where);
								else
								{
									FocRect = Where;
									FocRect.Left = Where.Right;
									FocRect.Right = Where.Left;
									WinApi.DrawFocusRect(Self.Canvas.Handle, ref FocRect);
								}
							}
						}
					}
					Where.Left = Where.Right + Cache.DrawInfo.Horz.EffectiveLineWidth;
				}
				Where.Top = Where.Bottom + Cache.DrawInfo.Vert.EffectiveLineWidth;
			}
		}

	/// <summary>
	/// Finds the smallest start cell that still shows cells from there through Start in the
	/// scrolled area, skipping zero-extent cells. Example: extent 200, line width 1, FixedBoundary
	/// 65, cells 64, Start 9. The space falls to 136 after cell 9 and 71 after cell 8, then below
	/// 65 at cell 7, so the result is 8.
	/// </summary>
	private static int CalcMaxTopLeft(TGridAxisDrawInfo Axis, int Start)
	{
		int i;
		int I;
		int CellExtent;
		int NewExtent;

		I = Start;
		NewExtent = Axis.GridExtent + Axis.EffectiveLineWidth;
		for (i = Start; i >= Axis.FixedCellCount; --i)
		{
			CellExtent = Axis.GetExtent(i);
			if (CellExtent > 0)
			{
				NewExtent -= CellExtent;
				NewExtent -= Axis.EffectiveLineWidth;
				if (NewExtent < Axis.FixedBoundary)
				{
					// When even Start alone does not fit, Start is returned. The exception is a
					// zero-width Start, where the cell just tested is used.
					if (I != Start || Axis.GetExtent(Start) > 0)
						break;
					else
						I = i;
					break;
				}
				else
					I = i;
			}
		}
		return I;
	}

	/// <summary>
	/// Looks for a cell boundary within a grab zone at least 7 pixels wide, centred on the line.
	/// With a 1-pixel line the offset is 3, so the zone for a boundary at 129 covers 126 to 133. A
	/// hit records the state, the line position, the cursor offset and the cell index.
	/// </summary>
	private static void CalcSplitterHit(ref int Index, ref int SizingOfs, ref int SizingPos, ref TGridState State, TCustomGrid Self, TGridAxisDrawInfo AxisInfo, int Pos, TGridState NewState)
	{
		int P;
		int Gap, GapPos;
		int I;

		if (NewState == TGridState.gsColSizing)
			if (Self.UseRightToLeftAlignment())
				Pos = Self.ClientWidth - Pos;

		P = AxisInfo.FixedBoundary;
		Gap = AxisInfo.EffectiveLineWidth;
		GapPos = 0;
		if (Gap < 7)
		{
			Gap = 7;
			GapPos = (Gap - AxisInfo.EffectiveLineWidth) >> 1;
		}

		for (I = AxisInfo.FirstGridCell; I <= AxisInfo.GridCellCount - 1; I++)
		{
			P = P + AxisInfo.GetExtent(I);
			if (P > AxisInfo.GridBoundary)
				break;

			if (Pos >= P - GapPos && Pos <= P - GapPos + Gap)
			{
				State = NewState;
				SizingPos = P;
				SizingOfs = P - Pos;
				Index = I;
				return;
			}

			P = P + AxisInfo.EffectiveLineWidth;
		}

		// If the grid fills the client area, the last edge can also be grabbed. The index is then
		// one past the last fully visible cell.
		if (AxisInfo.GridBoundary == AxisInfo.GridExtent && Pos >= AxisInfo.GridExtent - GapPos &&
			Pos <= AxisInfo.GridExtent)
		{
			State = NewState;
			SizingPos = AxisInfo.GridExtent;
			SizingOfs = AxisInfo.GridExtent - Pos;
			Index = AxisInfo.LastFullVisibleCell + 1;
		}
	}

	/// <summary>
	/// Column sizing needs the pointer past the fixed columns: to the right normally, or to the
	/// left of the mirrored boundary under right-to-left alignment.
	/// </summary>
	private static bool OverColWidths(ref TGridDrawInfo FixedInfo, ref HitPointState Point, TCustomGrid Self)
	{
		if (!Self.UseRightToLeftAlignment())
			return Point.X > FixedInfo.Horz.FixedBoundary;
		else
			return Point.X < Self.ClientWidth - FixedInfo.Horz.FixedBoundary;
	}

	/// <summary>
	/// CalcSizingState uses the negation of this: row sizing needs the pointer inside the fixed
	/// columns.
	/// </summary>
	private static bool OverRowHeights(ref TGridDrawInfo FixedInfo, ref HitPointState Point, TCustomGrid Self)
	{
		if (!Self.UseRightToLeftAlignment())
			return Point.X >= FixedInfo.Horz.FixedBoundary;
		else
			return Point.X <= Self.ClientWidth - FixedInfo.Horz.FixedBoundary;
	}

	/// <summary>
	/// Repaints from the last cell visible both before and after a change to the control's far
	/// edge. Axis 0 gives column MinOrigin in row 0, and Axis -1 gives row MinOrigin in column 0.
	/// </summary>
	private static void InvalidateAllCellsFromOrigin(TCustomGrid Self, TGridAxisDrawInfo OldInfo, TGridAxisDrawInfo NewInfo, int Axis)
	{
		TRect Rect;
		int MinOrigin;

		MinOrigin = MathUnit.Min(OldInfo.LastFullVisibleCell, NewInfo.LastFullVisibleCell);
		Rect = Self.CellRect(MinOrigin & ~Axis, MinOrigin & Axis);
		Rect.Bottom = Self.Height;
		Rect.Right = Self.Width;
		WinApi.InvalidateRect(Self.Handle, ref Rect, false);
	}

	/// <summary>
	/// Completes a count change. It resizes the existing extent arrays, clamps the focus and anchor
	/// into the new grid, repaints, updates the scroll ranges, and calls SizeChanged.
	/// </summary>
	private static void FinalizeExtents(ref SizeChangeState Info, TCustomGrid Self)
	{
		TGridCoord Coord;
		TGridDrawInfo DrawInfo = default(TGridDrawInfo);

		if ((Self.FColWidths?.Length ?? 0) != 0)
			Unit.UpdateExtents(ref Self.FColWidths, Self.ColCount, Self.DefaultColWidth);
		if ((Self.FTabStops?.Length ?? 0) != 0)
			Unit.UpdateExtents(ref Self.FTabStops, Self.ColCount, /* True */ 1);
		if ((Self.FRowHeights?.Length ?? 0) != 0)
			Unit.UpdateExtents(ref Self.FRowHeights, Self.RowCount, Self.DefaultRowHeight);
		// Only coordinates past the new end are pulled back to the last cell.
		Coord = Self.FCurrent;
		
		if (Self.Row >= Self.RowCount) 
			Coord.Y = Self.RowCount - 1;
		if (Self.Col >= Self.ColCount) 
			Coord.X = Self.ColCount-1;
		if (Self.FCurrent.X != Coord.X || Self.FCurrent.Y != Coord.Y)
			Self.MoveCurrent(Coord.X, Coord.Y, true, true);
		if (Self.FAnchor.X != Coord.X || Self.FAnchor.Y != Coord.Y)
			Self.MoveAnchor(Coord);
		// A scrolled view or a virtual view repaints everything; otherwise only the region past
		// the smaller old/new visible edge repaints.
		if (Self.VirtualView || Self.LeftCol != Info.OldDrawInfo.Horz.FirstGridCell ||
			Self.TopRow != Info.OldDrawInfo.Vert.FirstGridCell)
			Self.InvalidateGrid();
			else if (Self.HandleAllocated())
			{
				Self.CalcDrawInfo(ref DrawInfo);
				InvalidateAllCellsFromOrigin(Self, Info.OldDrawInfo.Horz, DrawInfo.Horz, 0);
				InvalidateAllCellsFromOrigin(Self, Info.OldDrawInfo.Vert, DrawInfo.Vert, -1);
			}
		Self.UpdateScrollRange();
		Self.SizeChanged(Info.OldColCount, Info.OldRowCount);
	}

	/// <summary>
	/// The pixel start of a cell on one axis, or 0 when it starts past the extent. Example:
	/// FixedBoundary 65, first scrolled cell 2, cells 64 plus a 1-pixel line: cell 2 starts at 65
	/// and cell 3 at 130. Scrolled-out cells between the fixed ones and FirstGridCell give 0.
	/// </summary>
	private static int GetLineStart(TGridAxisDrawInfo AxisInfo, int Line)
	{
		int StartPos;
		int I, EndI;

		StartPos = 0;
		if (Line < AxisInfo.FixedCellCount)
			EndI = 0;
		else
		{
			if (Line >= AxisInfo.FirstGridCell)
				StartPos = AxisInfo.FixedBoundary;
			EndI = AxisInfo.FirstGridCell;
		}

		for (I = EndI; I <= Line - 1; I++)
		{
			StartPos = StartPos + AxisInfo.GetExtent(I) + AxisInfo.EffectiveLineWidth;
			if (StartPos > AxisInfo.GridExtent)
			{
				StartPos = 0;
				break;
			}
		}

		return StartPos;
	}

	private static bool CalcRect([In] ref RectConvertState State, ref TRect ScreenRect, TGridAxisDrawInfo AxisInfo,
		int GridRectMin, int GridRectMax, ref int ScreenRectMin, ref int ScreenRectMax)
	{
		// A range that starts in the scrolled-out area is cut to FirstGridCell, or reported as not
		// visible when it ends there too.
		if (GridRectMin >= AxisInfo.FixedCellCount && GridRectMin < AxisInfo.FirstGridCell)
		{
			if (GridRectMax < AxisInfo.FirstGridCell)
			{
				ScreenRect = TypesUnit.EmptyRect;
				return false;
			}
			GridRectMin = AxisInfo.FirstGridCell;
		}
		// An end beyond the visible cells is cut to the one partly visible cell after them, or to
		// the last full one when that cell starts off screen.
		if (GridRectMax > AxisInfo.LastFullVisibleCell)
		{
			GridRectMax = AxisInfo.LastFullVisibleCell;
			if (GridRectMax < AxisInfo.GridCellCount - 1)
				GridRectMax++;
			if (GetLineStart(AxisInfo, GridRectMax) == 0)
				GridRectMax--;
		}
		ScreenRectMin = GetLineStart(AxisInfo, GridRectMin);
		ScreenRectMax = GetLineStart(AxisInfo, GridRectMax);
		// A GetLineStart result of 0 means the end cell could not be placed, so the rectangle
		// spans only the start cell's extent.
		if (ScreenRectMax == 0)
			ScreenRectMax = ScreenRectMin + AxisInfo.GetExtent(GridRectMin);
		else
			ScreenRectMax = ScreenRectMax + AxisInfo.GetExtent(GridRectMax);
		// The end is capped at the axis extent, then extended by the line width when lines are
		// included.
		if (ScreenRectMax > AxisInfo.GridExtent)
			ScreenRectMax = AxisInfo.GridExtent;
		if (State.IncludeLine)
			ScreenRectMax = ScreenRectMax + AxisInfo.EffectiveLineWidth;
		return true;
	}

	private static int ScrollMin(TCustomGrid Self, [In] ref ScrollState State)
	{
		if (State.ScrollBar == 0)
			return Self.FixedCols;
		else
			return Self.FixedRows;
	}

	private static int ScrollMax([In] ref ScrollState State)
	{
		if (State.ScrollBar == 0)
			return State.MaxTopLeft.X;
		else
			return State.MaxTopLeft.Y;
	}

	/// <summary>
	/// A page backwards is how far the top-left can move so the old top-left becomes the last
	/// visible cell, with at least 1.
	/// </summary>
	private static int PageUp([In] ref ScrollState State, TCustomGrid Self)
	{
		int Result;
		TGridCoord MaxTopLeft = Self.CalcMaxTopLeft(Self.FTopLeft, State.DrawInfo);
		if (State.ScrollBar == 0)
			Result = Self.FTopLeft.X - MaxTopLeft.X;
		else
			Result = Self.FTopLeft.Y - MaxTopLeft.Y;
		if (Result < 1)
			Result = 1;
		return Result;
	}

	/// <summary>
	/// A page forwards is the number of visible scrolled cells after the top-left, with at least 1.
	/// </summary>
	private static int PageDown([In] ref ScrollState State, TCustomGrid Self)
	{
		int Result;
		TGridDrawInfo DrawInfo = default(TGridDrawInfo);
		Self.CalcDrawInfo(ref DrawInfo);
		if (State.ScrollBar == 0)
			Result = DrawInfo.Horz.LastFullVisibleCell - Self.FTopLeft.X;
		else
			Result = DrawInfo.Vert.LastFullVisibleCell - Self.FTopLeft.Y;
		if (Result < 1)
			Result = 1;
		return Result;
	}

	/// <summary>
	/// Applies a scroll code to a top-left index. The thumb maps 0 to 127 onto the range; for
	/// example, minimum 1, maximum 9 and position 64 give 1 + MulDiv(64, 8, 127) = 5. Tracking
	/// moves follow the thumb only with goThumbTracking.
	/// </summary>
	private static int NextCell(TCustomGrid Self, ref ScrollState State, int Value, int ARTLFactor)
	{
		int Result = Value;
		switch (State.ScrollCode)
		{
			case 0: // SB_LINEUP
				Result -= ARTLFactor;
				break;
			case 1: // SB_LINEDOWN
				Result += ARTLFactor;
				break;
			case 2: // SB_PAGEUP
				Result -= PageUp(ref State, Self) * ARTLFactor;
				break;
			case 3: // SB_PAGEDOWN
				Result += PageDown(ref State, Self) * ARTLFactor;
				break;
			case 4: // SB_THUMBPOSITION
			case 5: // SB_THUMBTRACK
				if ((Self.Options & TGridOptions.goThumbTracking) != 0 || State.ScrollCode == 4)
				{
					if (!Self.UseRightToLeftAlignment() || ARTLFactor == 1)
						Result = ScrollMin(Self, ref State) + WinApi.MulDiv((int)State.Pos, ScrollMax(ref State) - ScrollMin(Self, ref State), 127);
					else
						Result = ScrollMax(ref State) - WinApi.MulDiv((int)State.Pos, ScrollMax(ref State) - ScrollMin(Self, ref State), 127);
				}
				break;
			case 7: // SB_BOTTOM
				Result = ScrollMax(ref State);
				break;
			case 6: // SB_TOP
				Result = ScrollMin(Self, ref State);
				break;
		}
		return Result;
	}

	/// <summary>
	/// Scrolls the only column in pixels. A line step is the width of "0" in the canvas font, and a
	/// page step is the space right of the fixed columns. The offset is clamped between 0 and
	/// column width minus space, then the content is shifted and the header and scroll bar are
	/// refreshed.
	/// </summary>
	private static void HorzScroll(ref ScrollState State, TCustomGrid Self, uint Code, uint Pos)
	{
		int NewOffset = Self.FColOffset;
		int ColWidth = Self[State.DrawInfo.Horz.FirstGridCell];
		int GridSpace = Self.ClientWidth - State.DrawInfo.Horz.FixedBoundary;
		switch (Code)
		{
			case 0: // SB_LINEUP
				NewOffset -= Self.Canvas.TextWidth("0") * State.RTLFactor;
				break;
			case 1: // SB_LINEDOWN
				NewOffset += Self.Canvas.TextWidth("0") * State.RTLFactor;
				break;
			case 2: // SB_PAGEUP
				NewOffset -= GridSpace * State.RTLFactor;
				break;
			case 3: // SB_PAGEDOWN
				NewOffset += GridSpace * State.RTLFactor;
				break;
			case 4: // SB_THUMBPOSITION
			case 5: // SB_THUMBTRACK
				if ((Self.Options & TGridOptions.goThumbTracking) != 0 || Code == 4)
				{
					if (!Self.UseRightToLeftAlignment())
						NewOffset = (int)Pos;
					else
						NewOffset = ScrollMax(ref State) - (int)Pos;
				}
				break;
			case 7: // SB_BOTTOM
				NewOffset = 0;
				break;
			case 6: // SB_TOP
				NewOffset = ColWidth - GridSpace;
				break;
		}
		// Clamped example: width 500 and space 300 allow offsets from 0 to 200.
		if (NewOffset < 0)
			NewOffset = 0;
		else if (NewOffset >= ColWidth - GridSpace)
			NewOffset = ColWidth - GridSpace;
		if (NewOffset != Self.FColOffset)
		{
			int OldOffset = Self.FColOffset;
			Self.FColOffset = NewOffset;
			// The content shifts by the old offset minus the new one, so a larger offset moves
			// pixels left.
			Self.ScrollData(OldOffset - NewOffset, 0);
			TRect R = TypesUnit.EmptyRect;
			R.Bottom = Self.FixedRows;
			Self.InvalidateRect(R);
			((TWinControl)Self).Update();
			Self.UpdateScrollPos();
		}
	}

	/// <summary>
	/// Sums the extents and lines between two top-left indexes to get the pixel distance. If the
	/// distance exceeds the visible scrolled area, it repaints everything and returns false.
	/// </summary>
	private static bool CalcScroll(TCustomGrid Self, TGridAxisDrawInfo AxisInfo, int OldPos, int CurrentPos, ref int Amount)
	{
		int i, StepPos, EndPos;

		if (OldPos < CurrentPos)
		{
			StepPos = OldPos;
			EndPos = CurrentPos;
		}
		else
		{
			StepPos = CurrentPos;
			EndPos = OldPos;
		}

		Amount = 0;

		for (i = StepPos; i <= EndPos - 1; ++i)
		{
			Amount += AxisInfo.GetExtent(i) + AxisInfo.EffectiveLineWidth;
			// Example: moving from row 1 to row 2 with 24-pixel rows and a 1-pixel line gives 25.
			// Moving forward negates it to -25, so ScrollDataInfo shifts the content up.
			if (Amount > AxisInfo.GridBoundary - AxisInfo.FixedBoundary)
			{
				Self.InvalidateGrid();
				return false;
			}
		}

		if (OldPos < CurrentPos)
			Amount = - Amount;
		return true;
	}

		/// <summary>
		/// After any width change, the scroll ranges and the editor's size and position are brought
		/// up to date.
		/// </summary>
		protected internal virtual void ColWidthsChanged()
		{
			UpdateScrollRange();
			UpdateEdit();
		}
		protected internal virtual void RowHeightsChanged()
		{
			UpdateScrollRange();
			UpdateEdit();
		}
		protected internal virtual void DeleteColumn(int ACol)
		{
			// Moves the column to the end, then drops the last one through the ColCount setter.
			MoveColumn(ACol, ColCount - 1);
			ColCount--;
		}
		protected internal virtual void DeleteRow(int ARow)
		{
			MoveRow(ARow, RowCount - 1);
			RowCount--;
		}
		/// <summary>
		/// The drag hooks below all allow the drag as proposed. Subclasses may refuse it or change
		/// the indexes.
		/// </summary>
		protected internal virtual bool BeginColumnDrag(ref int Origin, ref int Destination,
			[In] TPoint MousePt)
		{
			return true;
		}
			
		protected internal virtual bool BeginRowDrag(ref int Origin, ref int Destination,
			[In] TPoint MousePt)
		{
			return true;
		}
		
		protected internal virtual bool CheckColumnDrag(ref int Origin, ref int Destination,
			[In] TPoint MousePt)
		{
			return true;
		}
		protected internal virtual bool CheckRowDrag(ref int Origin, ref int Destination,
			[In] TPoint MousePt)
		{
			return true;
		}
		protected internal virtual bool EndColumnDrag(ref int Origin, ref int Destination,
			[In] TPoint MousePt)
		{
			return true;
		}
		protected internal virtual bool EndRowDrag(ref int Origin, ref int Destination,
			[In] TPoint MousePt)
		{
			return true;
		}
		/// <summary>
		/// Streams ColWidths and RowHeights as integer lists, when FSaveCellExtents allows. The
		/// Stored flags decide whether each list is written.
		/// </summary>
		protected internal override void DefineProperties(TFiler Filer)
		{
			DefinePropsState State;
			State.Filer = Filer;
			base.DefineProperties(State.Filer);
			if (FSaveCellExtents)
			{
				State.Filer.DefineProperty("ColWidths", new TReaderProc(ReadColWidths), new TWriterProc(WriteColWidths), ColWidthsStored(this, ref State));
				State.Filer.DefineProperty("RowHeights", new TReaderProc(ReadRowHeights), new TWriterProc(WriteRowHeights), RowHeightsStored(this, ref State));
			}
		}
		/// <summary>
		/// Reads exactly ColCount integers through the indexer, so the width array is created on
		/// the first one.
		/// </summary>
		internal void ReadColWidths(TReader Reader)
		{
			Reader.ReadListBegin();
			for (int I = 0; I <= ColCount - 1; I++)
				this[I] = Reader.ReadInteger();
			Reader.ReadListEnd();
		}
		internal void ReadRowHeights(TReader Reader)
		{
			Reader.ReadListBegin();
			for (int I = 0; I <= RowCount - 1; I++)
				set_RowHeights(I, Reader.ReadInteger());
			Reader.ReadListEnd();
		}
		internal void WriteColWidths(TWriter Writer)
		{
			Writer.WriteListBegin();
			for (int I = 0; I <= ColCount - 1; I++)
				Writer.WriteInteger(this[I]);
			Writer.WriteListEnd();
		}
		internal void WriteRowHeights(TWriter Writer)
		{
			Writer.WriteListBegin();
			for (int I = 0; I <= RowCount - 1; I++)
				Writer.WriteInteger(get_RowHeights(I));
			Writer.WriteListEnd();
		}

		private static bool ColWidthsStored(TCustomGrid Self, [In] ref DefinePropsState State)
		{
			// Against an ancestor, widths are written only when they differ from it; otherwise
			// they are written only when custom widths exist.
			if (State.Filer.Ancestor != null) 
				return !Unit.CompareExtents((State.Filer.Ancestor as TCustomGrid).FColWidths, Self.FColWidths);
			else
				return (Self.FColWidths?.Length ?? 0) != 0;
		}

		private static bool RowHeightsStored(TCustomGrid Self, [In] ref DefinePropsState State)
		{
			if (State.Filer.Ancestor != null) 
				return !Unit.CompareExtents((State.Filer.Ancestor as TCustomGrid).FRowHeights, Self.FRowHeights);
			else
				return (Self.FRowHeights?.Length ?? 0) != 0;
		}

		/// <summary>
		/// A class factory entry that records TCustomGrid's type handle and the custom-control
		/// factory as its parent. CreateInstance builds the object through Activator with the owner
		/// as the argument.
		/// </summary>
		[CLSCompliant(false), ComVisible(false)]
		public class GridClassRegistration : TCustomControl.CustomControlClassFactory
		{
			public static new GridClassRegistration Instance = new GridClassRegistration();
	
			public GridClassRegistration()
			{
				FInstanceTypeHandle = typeof(TCustomGrid).TypeHandle;
				FClassParent = TCustomControl.CustomControlClassFactory.Instance;
			}
	
			public override object CreateInstance(Component AOwner)
			{
				return Activator.CreateInstance(typeof(TCustomGrid), AOwner);
			}
		}
	}
}
