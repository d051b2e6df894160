/*
 * Shows the records of a dataset, reached through a data link, as grid rows, and a collection of
 * column objects as grid columns. An optional indicator column sits on the left and one or more
 * title rows sit on top, so raw grid coordinates are turned into data coordinates by subtracting
 * FIndicatorOffset and FTitleOffset. InternalLayout rebuilds the grid's shape. It runs only when
 * the outermost of nested BeginLayout/EndLayout pairs ends, and DeferLayout can post a message to
 * run it later instead. Cell drawing moves the link's ActiveRecord to each painted row and
 * restores it afterwards. Keyboard, mouse and scroll-bar handlers become MoveBy, First and Last
 * calls on the dataset. Edited text is kept in FEditText: GetEditText and SetEditText fill it, and
 * UpdateData writes it back to the selected field.
 */
namespace Elrevia.Vcl.DBGrids
{
	public partial class TCustomDBGrid : Elrevia.Vcl.Grids.TCustomGrid
	{
		/// <summary>
		/// Image list drawn in the indicator column; DrawCell picks image 1 for edit, 2 for insert,
		/// 3 or 4 for multi-selected rows and 0 otherwise.
		/// </summary>
		internal Elrevia.Vcl.Controls.TImageList FIndicators;
		internal Elrevia.Vcl.Graphics.TFont FTitleFont;
		internal bool FReadOnly;
		/// <summary>
		/// Captured in CreateWnd; SetIme restores these first so that one column's IME override
		/// does not carry over to the next column.
		/// </summary>
		internal string FOriginalImeName;
		internal Elrevia.Vcl.Controls.TImeMode FOriginalImeMode;
		internal bool FUserChange;
		/// <summary>
		/// Set by Escape when the primary language is Korean and cleared by KeyPress; in that
		/// locale RecordChanged refreshes the editor only while it is set.
		/// </summary>
		internal bool FIsESCKey;
		internal bool FLayoutFromDataset;
		internal TDBGridOptions FOptions;
		/// <summary>
		/// Number of fixed title rows: 0 without dgTitles, otherwise 1, or the deepest showing
		/// column's depth plus one for object-view datasets.
		/// </summary>
		internal byte FTitleOffset;
		/// <summary>
		/// Either 0 or 1, depending on dgIndicator; raw column = data column + this value.
		/// </summary>
		internal byte FIndicatorOffset;
		/// <summary>
		/// Nesting count of BeginUpdate; while it is nonzero WMSize skips UpdateRowCount, Scroll
		/// skips the forced Update, and HighlightCell suppresses plain selection highlighting.
		/// </summary>
		internal byte FUpdateLock;
		/// <summary>
		/// Nesting depth of BeginLayout; InternalLayout runs only when EndLayout is called at depth
		/// 1, and CanEditShow refuses the editor while it is nonzero.
		/// </summary>
		internal byte FLayoutLock;
		/// <summary>
		/// Keeps MoveCol from raising ColExit again if an OnColExit handler itself moves the
		/// column.
		/// </summary>
		internal bool FInColExit;
		internal bool FDefaultDrawing;
		/// <summary>
		/// Set while CMParentFontChanged copies the font into TitleFont, so TitleFontChanged does
		/// not treat that copy as a user change and clear ParentFont.
		/// </summary>
		internal bool FSelfChangingTitleFont;
		/// <summary>
		/// True while Shift+Up/Down is extending a multi-row selection; FSelectionAnchor holds the
		/// bookmark of the row where that extension began.
		/// </summary>
		internal bool FSelecting;
		/// <summary>
		/// Raw grid row of the active record as last painted by the indicator; EditingChanged and
		/// Scroll invalidate this row to refresh the indicator image.
		/// </summary>
		internal int FSelRow;
		internal TGridDataLink FDataLink;
		internal Elrevia.Vcl.Classes.TNotifyEvent FOnColEnter;
		internal Elrevia.Vcl.Classes.TNotifyEvent FOnColExit;
		internal TDrawDataCellEvent FOnDrawDataCell;
		internal TDrawColumnCellEvent FOnDrawColumnCell;
		/// <summary>
		/// Text of the inplace editor. It is the baseline that UpdateActive and RecordChanged
		/// compare against the field's current Text, and UpdateData writes it into the field.
		/// </summary>
		internal string FEditText;
		internal TDBGridColumns FColumns;
		/// <summary>
		/// Rebuilt by InternalLayout from the columns whose Showing is true, while ColCount still
		/// counts every column.
		/// </summary>
		internal Elrevia.Vcl.Classes.TList FVisibleColumns;
		/// <summary>
		/// Bookmarks of multi-selected rows; cleared when the data source changes and when
		/// dgMultiSelect is switched off.
		/// </summary>
		internal TBookmarkList FBookmarks;
		internal string FSelectionAnchor;
		internal Elrevia.Vcl.Classes.TNotifyEvent FOnEditButtonClick;
		internal Elrevia.Vcl.Grids.TMovedEvent FOnColumnMoved;
		internal TDBGridClickEvent FOnCellClick;
		internal TDBGridClickEvent FOnTitleClick;
		/// <summary>
		/// Column being dragged at the grabbed header depth during an object-view column drag; set
		/// in BeginColumnDrag and cleared in EndColumnDrag.
		/// </summary>
		internal TColumn FDragCol;
		protected internal bool FUpdateFields;
		/// <summary>
		/// When false, AcquireFocus reports success without trying to take focus.
		/// </summary>
		protected internal bool FAcquireFocus;
		
		/// <summary>
		/// Gates mouse and scroll input on having focus. When FAcquireFocus is set, the grid can
		/// focus and it is not in design mode, it calls SetFocus and succeeds only if the grid or
		/// its inplace editor actually ended up focused. In every other case it returns true.
		/// </summary>
		internal bool AcquireFocus()
		{
			bool Result = true;
			if (FAcquireFocus && CanFocus() && ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & Elrevia.Vcl.Classes.TComponentState.csDesigning) == 0))
			{
				SetFocus();
				Result = Focused() || (InplaceEditor != null && InplaceEditor.Focused());
			}
			return Result;
		}
		
		/// <summary>
		/// Responds to a change of the whole data set. Without a window handle nothing is done. The
		/// row count is refreshed before UpdateActive so that the active row is computed against
		/// the new count.
		/// </summary>
		internal void DataChanged()
		{
			if (HandleAllocated())
			{
				UpdateRowCount();
				UpdateScrollBar();
				UpdateActive();
				InvalidateEditor();
				// Validating the whole client area first drops the partial repaint regions queued
				// by the steps above, so the Invalidate that follows repaints everything once.
				Elrevia.Vcl.Windows.Unit.ValidateRect(Handle, System.IntPtr.Zero);
				((Elrevia.Vcl.Controls.TWinControl)this).Invalidate();
			}
		}
		
		/// <summary>
		/// Repaints only the indicator cell of the active row, so its image switches between the
		/// browse, edit and insert images.
		/// </summary>
		internal void EditingChanged()
		{
			if ((Options & TDBGridOptions.dgIndicator) != 0)
			{
				InvalidateCell(0, FSelRow);
			}
		}
		
		internal Elrevia.Vcl.Db.TDataSource GetDataSource()
		{
			return FDataLink.DataSource;
		}
		
		internal int GetFieldCount()
		{
			return FDataLink.FieldCount;
		}
		
		internal Elrevia.Vcl.Db.TField GetFields(int FieldIndex)
		{
			return FDataLink[FieldIndex];
		}
		
		/// <summary>
		/// Returns null when SelectedIndex is -1, for example when the indicator column (raw column
		/// 0) is current; other out-of-range indexes are not checked here.
		/// </summary>
		internal Elrevia.Vcl.Db.TField GetSelectedField()
		{
			int Index = SelectedIndex;
			if (Index != -1)
			{
				return Columns[Index].Field;
			}
			else
			{
				return null;
			}
		}
		
		/// <summary>
		/// Example: with the indicator shown, raw Col 3 gives data column 2.
		/// </summary>
		internal int GetSelectedIndex()
		{
			return RawToDataColumn(Col);
		}
		
		/// <summary>
		/// Rebuilds the grid's shape from the columns and the data link. Nothing happens while the
		/// component is loading or being destroyed. The steps run in this order: column list, field
		/// map, default columns, visible columns, column and title counts, then rows, heights,
		/// widths and the active row. Each step depends on the ones before it.
		/// </summary>
		internal void InternalLayout()
		{
			if ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & (Elrevia.Vcl.Classes.TComponentState.csLoading | Elrevia.Vcl.Classes.TComponentState.csDestroying)) == 0)
			{
				// Drops any queued message carrying the same ID that DeferLayout posts, since this
				// run makes the deferred layout redundant.
				if (HandleAllocated())
					Unit.KillMessage(Handle, 1124);
				// Frees added columns that are not stored when a stored column follows them; see
				// InternalRemoveStoredAdders.
				InternalRemoveStoredAdders(this);
				FIndicatorOffset = 0;
				if ((Options & TDBGridOptions.dgIndicator) != 0)
					FIndicatorOffset += 1;
				// The field map is cleared every time but rebuilt only while the link is active,
				// so an inactive grid maps no fields.
				FDataLink.ClearMapping();
				if (FDataLink.Active)
					DefineFieldMap();
				// Double buffering is turned on only for object-view datasets, whose headers span
				// several columns.
				DoubleBuffered = (FDataLink.DataSet != null) && FDataLink.DataSet.ObjectView;
				// In default state the columns are synced to the link's fields; in customized
				// state each column is detached from its field.
				CheckDefaultColumns(this);
				FVisibleColumns.Clear();
				{
					for (int I = 0; I <= FColumns.Count-1; I++)
					{
						if (FColumns[I].Showing)
							FVisibleColumns.Add(FColumns[I]);
					}
				}
				// ColCount counts all columns, showing or not, plus the indicator, and every
				// column left of FIndicatorOffset is fixed.
				ColCount = FColumns.Count + FIndicatorOffset;
				FixedCols = FIndicatorOffset;
				FTitleOffset = 0;
				// Example: with titles on, an object-view dataset and a showing column at depth 2,
				// FTitleOffset becomes 3, one title row per nesting level.
				if ((Options & TDBGridOptions.dgTitles) != 0)
				{
					FTitleOffset = 1;
					if ((FDataLink != null) && (FDataLink.DataSet != null) && FDataLink.DataSet.ObjectView)
					{
						{
							for (int I = 0; I <= FColumns.Count-1; I++)
							{
								if (FColumns[I].Showing)
								{
									int Depth;
									Depth = FColumns[I].Depth();
									if (Depth >= FTitleOffset)
										FTitleOffset = (byte)(Depth + 1);
								}
							}
						}
					}
				}
				// Row count, row heights, widths and tab stops all need the final FTitleOffset and
				// FIndicatorOffset, so they come last.
				UpdateRowCount();
				AdjustRowHeights(this);
				SetColumnAttributes();
				UpdateActive();
				((Elrevia.Vcl.Controls.TWinControl)this).Invalidate();
			}
		}
		
		/// <summary>
		/// Moves the current column to a raw index. Any pending edit is committed to the field
		/// first. RawCol is clamped into [FIndicatorOffset, ColCount-1].
		/// </summary>
		internal void MoveCol(int RawCol, int Direction)
		{
			FDataLink.UpdateData();
			if (RawCol >= ColCount)
				RawCol = ColCount - 1;
			if (RawCol < FIndicatorOffset)
				RawCol = FIndicatorOffset;
			// With a nonzero Direction, columns of width 0 are skipped by stepping in that
			// direction; if the walk runs off either end, the column does not change. Example: raw
			// widths 1..4 = 64,0,0,64 and MoveCol(2, 1) steps 2, 3, then lands on 4. Direction 0
			// takes the target as is, even when its width is 0.
			if (Direction != 0)
			{
				while ((RawCol < ColCount) && (RawCol >= FIndicatorOffset) && (this[RawCol] <= 0)) 
					RawCol += Direction;
				if ((RawCol >= ColCount) || (RawCol < FIndicatorOffset))
					return;
			}
			int OldCol;
			OldCol = Col;
			if (RawCol != OldCol)
			{
				// ColExit runs under FInColExit; if its handler moved the column elsewhere, this
				// move is abandoned. On a reentrant call from inside ColExit the event is not
				// raised again.
				if (!FInColExit)
				{
					FInColExit = true;
					try
					{
						ColExit();
					}
					finally
					{
						FInColExit = false;
					}
					if (Col != OldCol)
						return;
				}
				// The editor is hidden before Col changes, unless it is always shown, so it
				// reopens for the new column's field.
				if ((Options & TDBGridOptions.dgAlwaysShowEditor) == 0)
					HideEditor();
				Col = RawCol;
				ColEnter();
			}
		}
		
		/// <summary>
		/// Tests whether a point lies on the expand button of a title cell. This is only checked on
		/// title rows, with an active link and over a data column. The button is the trailing
		/// strip, one scroll-bar width wide, of the master column's title rectangle, on the left
		/// edge in right-to-left mode. MasterCol is reset to null first and then receives the
		/// column whose header was hit.
		/// </summary>
		internal bool PtInExpandButton(int X, int Y, ref TColumn MasterCol)
		{
			MasterCol = null;
			bool Result = false;
			Elrevia.Vcl.Grids.TGridCoord C = MouseCoord(X, Y);
			if ((C.Y < FTitleOffset) && FDataLink.Active && (C.X >= FIndicatorOffset) && RawToDataColumn(C.X) < Columns.Count)
			{
				Elrevia.Vcl.Types.TRect R = CalcTitleRect(Columns[RawToDataColumn(C.X)], C.Y, ref MasterCol);
				if (!UseRightToLeftAlignment())
					R.Left = R.Right - Elrevia.Vcl.Windows.Unit.GetSystemMetrics(21/*SM_CXHSCROLL*/);
				else
					R.Right = R.Left + Elrevia.Vcl.Windows.Unit.GetSystemMetrics(21/*SM_CXHSCROLL*/);
				Result = MasterCol.Expandable && Elrevia.Vcl.Types.Unit.PtInRect(R, Elrevia.Vcl.Types.Unit.Point(X, Y));
			}
			return Result;
		}
		
		/// <summary>
		/// Streaming reader for the Columns property: existing columns are cleared so the streamed
		/// collection replaces them, and ReadValue consumes the value marker that precedes the
		/// collection.
		/// </summary>
		internal void ReadColumns(Elrevia.Vcl.Classes.TReader Reader)
		{
			Columns.Clear();
			Reader.ReadValue();
			Reader.ReadCollection(Columns);
		}
		
		/// <summary>
		/// A null field means the whole record changed, so everything is repainted; otherwise only
		/// the columns bound to that field are invalidated, and a field shown in several columns
		/// repaints each of them.
		/// </summary>
		internal void RecordChanged(Elrevia.Vcl.Db.TField Field)
		{
			if (HandleAllocated())
			{
				if (Field == null)
					((Elrevia.Vcl.Controls.TWinControl)this).Invalidate();
				else
				{
					for (int I = 0; I <= Columns.Count-1; I++)
					{
						if (object.Equals(Columns[I].Field, Field))
							InvalidateCol(DataToRawColumn(I));
					}
				}
				// The editor is reloaded only when the selected field's text no longer matches
				// FEditText. Under the Korean primary language this happens only after Escape,
				// tracked by FIsESCKey.
				Elrevia.Vcl.Db.TField Field_ = SelectedField;
				if ((Field == null) || object.Equals(Field_, Field))
					if ((Field_ != null) && (Elrevia.Delphi.System.Unit.CompareStr(Field_.Text, FEditText) != 0))
						if ((Elrevia.Vcl.SysUtils.Unit.SysLocale.PriLangID != 18 /*LANG_KOREAN*/) || FIsESCKey)
						{
							InvalidateEditor();
							if (InplaceEditor != null)
								InplaceEditor.Deselect();
						}
			}
		}
		
		/// <summary>
		/// Applies IME settings on far-east locales for the selected column; with no columns
		/// nothing changes.
		/// </summary>
		internal void SetIme()
		{
			if (Elrevia.Vcl.SysUtils.Unit.SysLocale.FarEast)
			{
				if (Columns.Count != 0)
				{
					// The window's original IME values are restored before the column's stored
					// overrides are applied, and the result is mirrored into the inplace editor
					// when one exists.
					ImeName = FOriginalImeName;
					ImeMode = FOriginalImeMode;
					TColumn Column = Columns[SelectedIndex];
					if (Column.IsImeNameStored())
					     ImeName = Column.ImeName;
					if (Column.IsImeModeStored())
					     ImeMode = Column.ImeMode;
					if (InplaceEditor != null)
					  {
						(InplaceEditor as TDBGridInplaceEdit).ImeName = ImeName;
						(InplaceEditor as TDBGridInplaceEdit).ImeMode = ImeMode;
					  }
				}
			}
		}
		
		internal void SetColumns(TDBGridColumns Value)
		{
			Columns.Assign(Value);
		}
		
		/// <summary>
		/// Assigning the current source again does nothing. A unidirectional dataset is rejected
		/// with DatabaseError before any state changes.
		/// </summary>
		internal void SetDataSource(Elrevia.Vcl.Db.TDataSource Value)
		{
			if (!object.Equals(Value, FDataLink.DataSource))
			{
				if ((Value != null) && (Value.DataSet != null) && Value.DataSet.IsUniDirectional)
					Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.LoadResString(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetUnidirectional"), null);
				// Bookmarks belong to the old dataset, so they are cleared before the link is
				// switched.
				FBookmarks.Clear();
				FDataLink.DataSource = Value;
				// FreeNotification makes Notification run when the source is destroyed; it then
				// resets DataSource to null.
				Value?.FreeNotification(this);
			}
		}
		
		/// <summary>
		/// Maps the grid's own option flags onto the base grid options and stores them; nothing
		/// happens if the value is unchanged.
		/// </summary>
		internal void SetOptions(TDBGridOptions Value)
		{
			if (FOptions != Value)
			{
				Elrevia.Vcl.Grids.TGridOptions O = (Elrevia.Vcl.Grids.TGridOptions)(0);
				if ((Value & TDBGridOptions.dgColLines) != 0)
					O |= Elrevia.Vcl.Grids.TGridOptions.goFixedVertLine | Elrevia.Vcl.Grids.TGridOptions.goVertLine;
				if ((Value & TDBGridOptions.dgRowLines) != 0)
					O |= Elrevia.Vcl.Grids.TGridOptions.goFixedHorzLine | Elrevia.Vcl.Grids.TGridOptions.goHorzLine;
				if ((Value & TDBGridOptions.dgColumnResize) != 0)
					O |= Elrevia.Vcl.Grids.TGridOptions.goColSizing | Elrevia.Vcl.Grids.TGridOptions.goColMoving;
				if ((Value & TDBGridOptions.dgTabs) != 0)
					O |= Elrevia.Vcl.Grids.TGridOptions.goTabs;
				// Row select strips editing and always-show-editor from Value itself, so FOptions
				// never holds these together with dgRowSelect.
				if ((Value & TDBGridOptions.dgRowSelect) != 0)
				{
					O |= Elrevia.Vcl.Grids.TGridOptions.goRowSelect;
					Value &= ~TDBGridOptions.dgAlwaysShowEditor;
					Value &= ~TDBGridOptions.dgEditing;
				}
				if ((Value & TDBGridOptions.dgEditing) != 0)
					O |= Elrevia.Vcl.Grids.TGridOptions.goEditing;
				if ((Value & TDBGridOptions.dgAlwaysShowEditor) != 0)
					O |= Elrevia.Vcl.Grids.TGridOptions.goAlwaysShowEditor;
				base.Options = O;
				// Multi-select bookmarks are cleared only when dgMultiSelect is being switched
				// off.
				if (((FOptions & ~Value) & TDBGridOptions.dgMultiSelect) != 0)
					FBookmarks.Clear();
				// T is the set of flags that changed (old XOR new). Example: old {dgTitles,
				// dgTabs} and new {dgTabs} gives T = {dgTitles}, which triggers a layout; toggling
				// only dgTabs would not.
				TDBGridOptions T = ((FOptions | Value) & ~(FOptions & Value));
				FOptions = Value;
				if ((T & (TDBGridOptions.dgEditing | TDBGridOptions.dgAlwaysShowEditor | TDBGridOptions.dgTitles | TDBGridOptions.dgIndicator | TDBGridOptions.dgColLines | TDBGridOptions.dgRowLines | TDBGridOptions.dgRowSelect | TDBGridOptions.dgAlwaysShowSelection)) != 0)
					LayoutChanged();
			}
		}
		
		/// <summary>
		/// A null value is ignored. Each column bound to the field calls MoveCol, so when a field
		/// appears in several columns the last one wins.
		/// </summary>
		internal void SetSelectedField(Elrevia.Vcl.Db.TField Value)
		{
			if (Value != null)
			{
				{
					for (int I = 0; I <= Columns.Count-1; I++)
					{
						if (object.Equals(Columns[I].Field, Value))
							MoveCol(DataToRawColumn(I), 0);
					}
				}
			}
		}
		
		internal void SetSelectedIndex(int Value)
		{
			MoveCol(DataToRawColumn(Value), 0);
		}
		
		/// <summary>
		/// Copies the font's settings into the existing title font; a layout is only needed when
		/// titles are shown.
		/// </summary>
		internal void SetTitleFont(Elrevia.Vcl.Graphics.TFont Value)
		{
			FTitleFont.Assign(Value);
			if ((Options & TDBGridOptions.dgTitles) != 0)
				LayoutChanged();
		}
		
		/// <summary>
		/// Change handler of the title font: outside loading and outside a self-change, any title
		/// font edit breaks the link to the parent font.
		/// </summary>
		internal void TitleFontChanged(object Sender)
		{
			if (!FSelfChangingTitleFont && (Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & Elrevia.Vcl.Classes.TComponentState.csLoading) == 0)
				ParentFont = false;
			if ((Options & TDBGridOptions.dgTitles) != 0)
				LayoutChanged();
		}
		
		/// <summary>
		/// Commits the editor text: FEditText is assigned to the selected field's Text; with no
		/// selected field nothing is written.
		/// </summary>
		internal void UpdateData()
		{
			Elrevia.Vcl.Db.TField Field;
			Field = SelectedField;
			if (Field != null)
			{
				Field.Text = FEditText;
			}
		}
		
		/// <summary>
		/// Moves the grid's Row to the link's active record. Row = ActiveRecord + FTitleOffset; for
		/// example, 2 title rows and ActiveRecord 3 give Row 5. Nothing happens while inactive,
		/// loading or without a handle.
		/// </summary>
		internal void UpdateActive()
		{
			if (FDataLink.Active && HandleAllocated() && ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & Elrevia.Vcl.Classes.TComponentState.csLoading) == 0))
			{
				Elrevia.Vcl.Db.TField Field;
				int ARow;
				ARow = FDataLink.ActiveRecord + FTitleOffset;
				if (Row != ARow)
				{
					if ((Options & TDBGridOptions.dgAlwaysShowEditor) == 0)
						HideEditor();
					MoveColRow(Col, ARow, false, false);
					InvalidateEditor();
				}
				// Even when the row did not move, the editor is reloaded if the field's text
				// changed underneath it.
				Field = SelectedField;
				if (Field != null)
				{
					if (Elrevia.Delphi.System.Unit.CompareStr(Field.Text, FEditText) != 0)
						InvalidateEditor();
				}
			}
		}
		
		/// <summary>
		/// Applies the column's IME name and mode to the system IME for this window; it needs a
		/// window handle and only acts on far-east locales.
		/// </summary>
		internal void UpdateIme()
		{
			if (Elrevia.Vcl.SysUtils.Unit.SysLocale.FarEast)
			{
				SetIme();
				Elrevia.Vcl.Controls.Unit.SetImeName(ImeName);
				Elrevia.Vcl.Controls.Unit.SetImeMode(Handle, ImeMode);
			}
		}
		
		/// <summary>
		/// Sizes RowCount to the records the link holds plus the title rows, and invalidates the
		/// grid only if the count changed.
		/// </summary>
		internal void UpdateRowCount()
		{
			TGridDataLink DataLink;
			int Count;
			Count = RowCount;
			// RowCount is raised above FTitleOffset before FixedRows is set, so at least one
			// non-fixed row always remains.
			if (RowCount <= FTitleOffset)
				RowCount = FTitleOffset + 1;
			FixedRows = FTitleOffset;
			DataLink = FDataLink;
			// With no active link, no records or no handle, the grid keeps exactly one empty data
			// row.
			if (!DataLink.Active || (DataLink.RecordCount == 0) || !HandleAllocated())
				RowCount = 1 + FTitleOffset;
			else
			{
				// A temporary RowCount of 1000 makes VisibleRowCount measure how many rows fit in
				// the window rather than how many exist. The link buffers that many records.
				// Example: 20 rows fit, so BufferCount is 20; if the link then holds 20 records,
				// RowCount becomes 21 with one title row.
				RowCount = 1000;
				FDataLink.BufferCount = VisibleRowCount;
				RowCount = DataLink.RecordCount + FTitleOffset;
				// With row select, the view is scrolled back to the first data row.
				if ((Options & TDBGridOptions.dgRowSelect) != 0)
					TopRow = FixedRows;
				UpdateActive();
			}
			if (Count != RowCount)
				((Elrevia.Vcl.Controls.TWinControl)this).Invalidate();
		}
		
		/// <summary>
		/// Streaming writer for Columns: only customized columns are written; default columns write
		/// an empty collection because they are rebuilt from the fields.
		/// </summary>
		internal void WriteColumns(Elrevia.Vcl.Classes.TWriter Writer)
		{
			if (Columns.State == TDBGridColumnsState.csCustomized)
				Writer.WriteCollection(Columns);
			else
				Writer.WriteCollection(null);
		}
		
		/// <summary>
		/// Besides the base handling, passes the bidi mode to the parent windows of owned grids,
		/// which are the floating editors created by ShowPopupEditor.
		/// </summary>
		public virtual void CMBiDiModeChanged(ref Elrevia.Vcl.Messages.TMessage Message)
		{
			base.CMBiDiModeChanged(ref Message);
			{
				for (int I = 0; I <= Elrevia.Vcl.Classes.TComponentHelper.get_ComponentCount(this)-1; I++)
				{
					if (Elrevia.Vcl.Classes.TComponentHelper.get_Components(this, I) is TCustomDBGrid)
					{
						TCustomDBGrid C = (TCustomDBGrid)(object)(Elrevia.Vcl.Classes.TComponentHelper.get_Components(this, I));
						if (C.Parent != null)
							C.Parent.BiDiMode = BiDiMode;
					}
				}
			}
		}
		
		/// <summary>
		/// On losing focus with dgCancelOnExit, a newly inserted record that nothing modified is
		/// cancelled; otherwise the editor text is committed.
		/// </summary>
		public virtual void CMExit(ref Elrevia.Vcl.Messages.TWMNoParams Message)
		{
			try
			{
				if (FDataLink.Active)
					if ((Options & TDBGridOptions.dgCancelOnExit) != 0
						&& FDataLink.DataSet.State == Elrevia.Vcl.Db.TDataSetState.dsInsert
						&& !FDataLink.DataSet.Modified
						&& !FDataLink.FModified)
					{
						FDataLink.DataSet.Cancel();
					}
					else
						FDataLink.UpdateData();
			}
			catch
			{
				// If the commit throws, for example because of a field validation error, focus is
				// taken back and the exception is rethrown, so the base exit handling is skipped.
				SetFocus();
				throw;
			}
			base.CMExit(ref Message);
		}
		
		/// <summary>
		/// The column default fonts are refreshed inside one layout bracket, so the layout runs
		/// once, at EndLayout, instead of once per column.
		/// </summary>
		public virtual void CMFontChanged(ref Elrevia.Vcl.Messages.TMessage Message)
		{
			base.CMFontChanged(ref Message);
			BeginLayout();
			try
			{
				{
					for (int I = 0; I <= Columns.Count-1; I++)
						Columns[I].RefreshDefaultFont();
				}
			}
			finally
			{
				EndLayout();
			}
		}
		
		/// <summary>
		/// When the parent font changes and ParentFont is set, the title font follows the new Font
		/// and the layout is redone.
		/// </summary>
		public virtual void CMParentFontChanged(ref Elrevia.Vcl.Controls.TCMParentFontChanged Message)
		{
			base.CMParentFontChanged(ref Message);
			if (ParentFont)
			{
				FSelfChangingTitleFont = true;
				try
				{
					TitleFont = Font;
				}
				finally
				{
					FSelfChangingTitleFont = false;
				}
				LayoutChanged();
			}
		}
		
		/// <summary>
		/// Handler for the message DeferLayout posts. If no lock is held, the layout runs now;
		/// otherwise the message is posted again for a later attempt.
		/// </summary>
		public virtual void CMDeferLayout(ref object Message)
		{
			if (AcquireLayoutLock())
				EndLayout();
			else
				DeferLayout();
		}
		
		/// <summary>
		/// Design-time hit test. A hit is withdrawn when the columns are default and the fields are
		/// default or the link is inactive, so the designer keeps the click. With customized
		/// columns and an active link, an expand button counts as a hit.
		/// </summary>
		public virtual void CMDesignHitTest(ref Elrevia.Vcl.Messages.TWMMouse Msg)
		{
			base.CMDesignHitTest(ref Msg);
			if ((Msg.Result == 1) && ((FDataLink == null) || (Columns.State == TDBGridColumnsState.csDefault) && (FDataLink.DefaultFields || !FDataLink.Active)))
			{
				Msg.Result = 0;
				return;
			}
			TColumn P = null;
			if ((Msg.Result == 0) && (FDataLink != null) && FDataLink.Active && (Columns.State == TDBGridColumnsState.csCustomized) && PtInExpandButton(Msg.XPos, Msg.YPos, ref P))
				Msg.Result = 1;
		}
		
		/// <summary>
		/// At design time, under the same conditions that make CMDesignHitTest refuse a hit, the
		/// plain arrow cursor is shown instead of the grid's sizing cursors.
		/// </summary>
		public virtual void WMSetCursor(ref Elrevia.Vcl.Messages.TWMSetCursor Msg)
		{
			if ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & Elrevia.Vcl.Classes.TComponentState.csDesigning) != 0)
				if ((FDataLink == null) || (Columns.State == TDBGridColumnsState.csDefault) && (FDataLink.DefaultFields || !FDataLink.Active))
				{
					Elrevia.Vcl.Windows.Unit.SetCursor(Elrevia.Vcl.Windows.Unit.LoadCursor(0, 32512 /*IDC_ARROW*/));
					return;
				}
			base.WMSetCursor(ref Msg);
		}
		
		/// <summary>
		/// The number of rows that fit depends on the size, so the row count is redone unless an
		/// update lock is held; titles are repainted because spanned headers depend on the width.
		/// </summary>
		public virtual void WMSize(ref Elrevia.Vcl.Messages.TWMSize Message)
		{
			base.WMSize(ref Message);
			if (UpdateLock == 0)
				UpdateRowCount();
			InvalidateTitles();
		}
		
		/// <summary>
		/// Maps vertical scroll-bar actions to dataset moves; it does nothing unless focus can be
		/// acquired and the link is active.
		/// </summary>
		public virtual unsafe void WMVScroll(ref Elrevia.Vcl.Messages.TWMScroll Message)
		{
			Elrevia.Vcl.Db.TDataSet DataSet;
			Elrevia.Vcl.Windows.tagSCROLLINFO CurInfo = default(Elrevia.Vcl.Windows.tagSCROLLINFO);
			if (AcquireFocus() && FDataLink.Active)
			{
				DataSet = FDataLink.DataSet;
				switch (Message.ScrollCode)
				{
					// Moves to one record above the first buffered row. Example: ActiveRecord 3
					// gives MoveBy(-4), which makes the link scroll up one row.
					case 0 /*SB_LINEUP*/:
						FDataLink.MoveBy(-(FDataLink.ActiveRecord + 1));
					break;
					// Moves to one record past the last buffered row. Example: RecordCount 20 and
					// ActiveRecord 5 give MoveBy(15), index 20, one beyond the last buffered index
					// 19.
					case 1 /*SB_LINEDOWN*/:
						FDataLink.MoveBy(FDataLink.RecordCount - FDataLink.ActiveRecord);
					break;
					case 2 /*SB_PAGEUP*/:
						FDataLink.MoveBy(-VisibleRowCount);
					break;
					case 3 /*SB_PAGEDOWN*/:
						FDataLink.MoveBy(VisibleRowCount);
					break;
					// Sequenced datasets jump by record number, taken from the live track
					// position: 1 or less goes to First, RecordCount or more goes to Last,
					// anything else sets RecNo directly.
					case 4 /*SB_THUMBPOSITION*/:
						if (DataSet.IsSequenced())
						{
							CurInfo.cbSize = (uint)sizeof(Elrevia.Vcl.Windows.tagSCROLLINFO);
							CurInfo.fMask = 23;
							Elrevia.Vcl.Windows.Unit.GetScrollInfo(Handle, 1 /*SB_VERT*/, ref CurInfo);
							if (CurInfo.nTrackPos <= 1)
								DataSet.First();
							else
								if (CurInfo.nTrackPos >= DataSet.RecordCount)
								DataSet.Last();
							else
								DataSet.RecNo = CurInfo.nTrackPos;
						}
						else
							switch (Message.Pos)
						{
							// Non-sequenced datasets use the 0..4 scale set in UpdateScrollBar: 0
							// first, 1 and 3 a page up or down, 4 last; the middle position 2 does
							// nothing.
							case 0:
								DataSet.First();
							break;
							case 1:
								FDataLink.MoveBy(-VisibleRowCount);
							break;
							case 3:
								FDataLink.MoveBy(VisibleRowCount);
							break;
							case 4:
								DataSet.Last();
							break;
						}
					break;
					case 7 /*SB_BOTTOM*/:
						DataSet.Last();
					break;
					case 6 /*SB_TOP*/:
						DataSet.First();
					break;
				}
			}
		}
		
		/// <summary>
		/// The editor is opened as soon as IME composition starts, so the composed text goes into
		/// the cell.
		/// </summary>
		public virtual void WMIMEStartComp(ref Elrevia.Vcl.Messages.TMessage Message)
		{
			base.WMIMEStartComp(ref Message);
			ShowEditor();
		}
		
		/// <summary>
		/// IME settings are reapplied unless focus is coming back from the grid's own inplace
		/// editor.
		/// </summary>
		public virtual void WMSetFocus(ref Elrevia.Vcl.Messages.TWMSetFocus Message)
		{
			if ((InplaceEditor == null) || (Message.FocusedWnd != InplaceEditor.Handle))
				SetIme();
			base.WMSetFocus(ref Message);
		}
		
		/// <summary>
		/// On far-east locales the default screen IME is restored before the base handling runs.
		/// The default keyboard layout is reactivated unless focus is moving to the inplace editor,
		/// whose handle WM_KILLFOCUS passes in WParam.
		/// </summary>
		public virtual void WMKillFocus(ref Elrevia.Vcl.Messages.TWMKillFocus Message)
		{
			if (!Elrevia.Vcl.SysUtils.Unit.SysLocale.FarEast)
				base.WMKillFocus(ref Message);
			else
			{
				base.ImeName = Elrevia.Vcl.Forms.Unit.Screen.DefaultIme;
				base.ImeMode = Elrevia.Vcl.Controls.TImeMode.imDontCare;
				base.WMKillFocus(ref Message);
				if ((InplaceEditor == null) || (Message.OriginalMessage.WParam != (int)(InplaceEditor.Handle)))
					Elrevia.Vcl.Windows.Unit.ActivateKeyboardLayout(Elrevia.Vcl.Forms.Unit.Screen.DefaultKbLayout, 1);
			}
		}
		
		/// <summary>
		/// Example: with the indicator shown, raw column 1 is data column 0; without it the two
		/// numberings are the same.
		/// </summary>
		protected internal int RawToDataColumn(int ACol)
		{
			return ACol - FIndicatorOffset;
		}
		
		protected internal int DataToRawColumn(int ACol)
		{
			return ACol + FIndicatorOffset;
		}
		
		/// <summary>
		/// Succeeds only when neither an update lock nor a layout lock is held. On success the
		/// caller holds one layout level and must release it with EndLayout, which lays out, or
		/// with CancelLayout.
		/// </summary>
		protected internal bool AcquireLayoutLock()
		{
			bool Result;
			Result = (FUpdateLock == 0) && (FLayoutLock == 0);
			if (Result)
				BeginLayout();
			return Result;
		}
		
		/// <summary>
		/// Each layout level also takes an update level. The column collection's BeginUpdate
		/// happens only at the outermost level, matching EndLayout and CancelLayout, which end it
		/// only at level 1.
		/// </summary>
		protected internal void BeginLayout()
		{
			BeginUpdate();
			if (FLayoutLock == 0)
				Columns.BeginUpdate();
			++FLayoutLock;
		}
		
		protected internal void BeginUpdate()
		{
			++FUpdateLock;
		}
		
		/// <summary>
		/// For object-view datasets, column sizing is refused on title rows above a column's depth,
		/// where the header cell spans a parent column. Example: a column at depth 1 grabbed in
		/// title row 0 gives 1 &gt; 0, so the state reverts to normal.
		/// </summary>
		protected internal override void CalcSizingState(int X, int Y, ref Elrevia.Vcl.Grids.TGridState State, ref int Index, ref int SizingPos, ref int SizingOfs, ref Elrevia.Vcl.Grids.TGridDrawInfo FixedInfo)
		{
			base.CalcSizingState(X, Y, ref State, ref Index, ref SizingPos, ref SizingOfs, ref FixedInfo);
			if ((State == Elrevia.Vcl.Grids.TGridState.gsColSizing) && (FDataLink != null) && (FDataLink.DataSet != null) && FDataLink.DataSet.ObjectView)
			{
				Elrevia.Vcl.Grids.TGridCoord A;
				A = MouseCoord(X, Y);
				A.X = RawToDataColumn(A.X);
				if ((A.X >= 0) && (A.X < Columns.Count) && Columns[A.X].Depth() > A.Y)
					State = Elrevia.Vcl.Grids.TGridState.gsNormal;
			}
		}
		
		/// <summary>
		/// Releases one layout level without running InternalLayout; the outermost level still ends
		/// the column update.
		/// </summary>
		protected internal void CancelLayout()
		{
			if (FLayoutLock > 0)
			{
				if (FLayoutLock == 1)
					Columns.EndUpdate();
				FLayoutLock--;
				EndUpdate();
			}
		}
		
		/// <summary>
		/// A key is accepted only with an active link and a bound field, and only if that field's
		/// IsValidChar allows it.
		/// </summary>
		protected internal override bool CanEditAcceptKey(char Key)
		{
			TColumn Col;
			Col = Columns[SelectedIndex];
			return FDataLink.Active && (Col.Field != null) && Col.Field.IsValidChar(Key);
		}
		
		/// <summary>
		/// Decides whether the selected cell may be edited. The grid, the link, the column and the
		/// field must all allow writing.
		/// </summary>
		protected internal override bool CanEditModify()
		{
			TColumn Col;
			bool Result = false;
			if (!ReadOnly && FDataLink.Active && !FDataLink.ReadOnly)
			{
				Col = Columns[SelectedIndex];
				if (!Col.ReadOnly && (Col.Field != null) && Col.Field.CanModify)
				{
					Elrevia.Vcl.Db.TFieldType FieldType = Col.Field.DataType;
					// The ranges rely on the ordinal order of TFieldType. Editable are: types
					// before ftBytes, ftAutoInc, types from ftFixedChar up to but excluding ftADT,
					// ftOraBlob and all later types, and any field with an OnSetText handler.
					if ((((byte)FieldType) < ((byte)Elrevia.Vcl.Db.TFieldType.ftBytes))
						|| (FieldType == Elrevia.Vcl.Db.TFieldType.ftAutoInc)
						|| (((byte)FieldType) >= ((byte)Elrevia.Vcl.Db.TFieldType.ftFixedChar) && ((byte)FieldType) < ((byte)Elrevia.Vcl.Db.TFieldType.ftADT))
						|| (((byte)FieldType) >= ((byte)Elrevia.Vcl.Db.TFieldType.ftOraBlob))
						|| (Col.Field.get_OnSetText() != null))
					{
						// Puts the link into edit mode. The result is whether that succeeded, and
						// on success the link is marked modified.
						FDataLink.Edit();
						Result = FDataLink.Editing;
						if (Result)
							FDataLink.Modified();
					}
				}
			}
			return Result;
		}
		
		/// <summary>
		/// The editor is never shown while a layout lock is held.
		/// </summary>
		protected internal override bool CanEditShow()
		{
			return (LayoutLock == 0) && base.CanEditShow();
		}
		
		protected internal virtual void CellClick(TColumn Column)
		{
			if (FOnCellClick != null)
				FOnCellClick(Column);
		}
		
		/// <summary>
		/// Raw indexes are converted to data indexes before the column is reindexed, so
		/// OnColumnMoved receives data-column indexes.
		/// </summary>
		protected internal override void ColumnMoved(int FromIndex, int ToIndex)
		{
			FromIndex = RawToDataColumn(FromIndex);
			ToIndex = RawToDataColumn(ToIndex);
			Columns[FromIndex].Index = ToIndex;
			if (FOnColumnMoved != null)
				FOnColumnMoved(this, FromIndex, ToIndex);
		}
		
		/// <summary>
		/// Computes the screen rectangle of the header cell that covers Col at title row ARow,
		/// which may span several columns, and returns the covering ancestor in MasterCol. An empty
		/// rectangle is returned when there is no such ancestor.
		/// </summary>
		protected internal Elrevia.Vcl.Types.TRect CalcTitleRect(TColumn Col, int ARow, ref TColumn MasterCol)
		{
			Elrevia.Vcl.Types.TRect Result = default(Elrevia.Vcl.Types.TRect);
			MasterCol = ColumnAtDepth(Col, ARow);
			if (MasterCol != null)
			{
				int I, J;
				bool R2L;
				Elrevia.Vcl.Grids.TGridDrawInfo Info = default(Elrevia.Vcl.Grids.TGridDrawInfo);
				I = DataToRawColumn(MasterCol.Index);
				// If the master column has scrolled off to the left, the rectangle starts at
				// LeftCol instead, in the row of Col's depth or ARow, whichever is smaller.
				if (I >= LeftCol)
					J = MasterCol.Depth();
				else
				{
					I = LeftCol;
					if (Col.Depth() > ARow)
						J = ARow;
					else
						J = Col.Depth();
				}
				Result = CellRect(I, J);
				// The right-to-left path is used only when right-to-left alignment is on but the
				// canvas itself is still left-to-right.
				R2L = UseRightToLeftAlignment() && Canvas.CanvasOrientation == Elrevia.Vcl.Graphics.TCanvasOrientation.coLeftToRight;
				// Widens the rectangle over the following columns that share the same master at
				// this depth. It stops at the first column whose cell is off screen (Right 0) or,
				// right to left, beyond ClientWidth.
				for (int K = Col.Index; K <= Columns.Count-1; K++)
				{
					if (!object.Equals(ColumnAtDepth(Columns[K], ARow), MasterCol))
						break;
					if (!R2L)
					{
						I = CellRect(DataToRawColumn(K), ARow).Right;
						if (I == 0)
							break;
						Result.Right = Elrevia.Vcl.Math.Unit.Max(Result.Right, I);
					}
					else
					{
						I = CellRect(DataToRawColumn(K), ARow).Left;
						if (I >= ClientWidth)
							break;
						Result.Left = I;
					}
				}
				// A column shallower than the title rows stretches down to the bottom of the
				// titles. Example: depth 0, FixedRows 3, ARow 0 gives 0 <= 0 and 0 < 2, so Bottom
				// becomes the fixed boundary.
				J = Col.Depth();
				if ((J <= ARow) && (J < FixedRows - 1))
				{
					CalcFixedInfo(ref Info);
					Result.Bottom = Info.Vert.FixedBoundary - Info.Vert.EffectiveLineWidth;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Walks up the parent chain until the depth is at most ADepth; for example, a depth-2
		/// column with ADepth 0 yields its grandparent. A null column yields null.
		/// </summary>
		protected internal TColumn ColumnAtDepth(TColumn Col, int ADepth)
		{
			TColumn Result = Col;
			while (Result?.Depth() > ADepth) 
				Result = Result.ParentColumn;
			return Result;
		}
		
		/// <summary>
		/// The IME is switched to the new column's settings before the user's OnColEnter handler
		/// runs.
		/// </summary>
		protected internal virtual void ColEnter()
		{
			UpdateIme();
			if (FOnColEnter != null)
				FOnColEnter(this);
		}
		
		protected internal virtual void ColExit()
		{
			if (FOnColExit != null)
				FOnColExit(this);
		}
		
		/// <summary>
		/// Copies widths the user dragged in the grid back into the column objects. This happens
		/// only when a layout lock can be taken, so the width assignments do not trigger nested
		/// layouts; EndLayout then lays out once.
		/// </summary>
		protected internal override void ColWidthsChanged()
		{
			base.ColWidthsChanged();
			if (FDataLink.Active || (FColumns.State == TDBGridColumnsState.csCustomized))
				if (AcquireLayoutLock())
				{
					try
					{
						for (int I = FIndicatorOffset; I <= ColCount-1; I++)
							FColumns[I - FIndicatorOffset].Width = this[I];
					}
					finally
					{
						EndLayout();
					}
				}
		}
		
		protected internal virtual TDBGridColumns CreateColumns()
		{
			return new TDBGridColumns(this, TColumn.ColumnClassInfo.Instance);
		}
		
		protected internal override Elrevia.Vcl.Grids.TInplaceEdit CreateEditor()
		{
			return new TDBGridInplaceEdit(this);
		}
		
		protected internal virtual TGridDataLink CreateDataLink()
		{
			return new TGridDataLink(this);
		}
		
		/// <summary>
		/// The base window is created under an update lock. Row count, active row and scroll bar
		/// are computed once the handle exists.
		/// </summary>
		protected internal override void CreateWnd()
		{
			BeginUpdate();
			try
			{
				base.CreateWnd();
			}
			finally
			{
				EndUpdate();
			}
			UpdateRowCount();
			UpdateActive();
			UpdateScrollBar();
			// The window's initial IME settings are captured here for SetIme to restore.
			FOriginalImeName = ImeName;
			FOriginalImeMode = ImeMode;
		}
		
		/// <summary>
		/// Schedules a layout for later by posting a message to the window.
		/// </summary>
		protected internal void DeferLayout()
		{
			Elrevia.Vcl.Windows.tagMSG Msg;
			// PeekMessage without removal checks for a pending message, so at most one deferred
			// layout is queued.
			if (HandleAllocated() && ((int)Elrevia.Vcl.Windows.Unit.PeekMessage(out Msg, Handle, 1124/*CM_DEFERLAYOUT*/, 1124/*CM_DEFERLAYOUT*/, 0/*PM_NOREMOVE*/) == 0))
				Elrevia.Vcl.Windows.Unit.PostMessage(Handle, 1124/*CM_DEFERLAYOUT*/, 0, 0);
			// Releases one layout level; Notification calls this after taking its own BeginLayout.
			CancelLayout();
		}
		
		/// <summary>
		/// Builds the link's field map, whose order defines the field indexes CheckDefaultColumns
		/// uses.
		/// </summary>
		protected internal virtual void DefineFieldMap()
		{
			if (FColumns.State == TDBGridColumnsState.csCustomized)
			{
				DataLink.SparseMap = true;
				for (int I = 0; I <= FColumns.Count-1; I++)
				{
					FDataLink.AddMapping(FColumns[I].FieldName);
				}
			}
			else
			{
				// Default columns use a dense map of the dataset's visible fields, looked up by
				// FullName, in FieldList order.
				FDataLink.SparseMap = false;
				Elrevia.Vcl.Db.TDataSet DataSet;
				DataSet = DataLink.DataSet;
				{
					for (int I = 0; I <= DataSet.FieldList.Count-1; I++)
					{
						Elrevia.Vcl.Db.TField Field;
						Field = DataSet.FieldList[I];
						if (Field.Visible)
							DataLink.AddMapping(Field.FullName);
					}
				}
			}
		}
		
		/// <summary>
		/// Decides whether Columns is streamed. Without an ancestor it is streamed only when
		/// customized. With an ancestor it is always streamed when the states differ, and otherwise
		/// only when customized and different from the ancestor's columns.
		/// </summary>
		protected internal override void DefineProperties(Elrevia.Vcl.Classes.TFiler Filer)
		{
			TDBGridColumnsState CS = Columns.State;
			bool Custom = true;
			if (Filer.Ancestor == null)
				Custom = (CS == TDBGridColumnsState.csCustomized);
			else
				if (CS != (Filer.Ancestor as TCustomDBGrid).Columns.State)
				Custom = true;
			else
				Custom = (CS == TDBGridColumnsState.csCustomized) && !Elrevia.Vcl.Classes.Unit.CollectionsEqual(Columns, (Filer.Ancestor as TCustomDBGrid).Columns, this, Filer.Ancestor as TCustomDBGrid);
			Filer.DefineProperty("Columns", ReadColumns, WriteColumns, Custom);
		}
		
		/// <summary>
		/// Paints one cell in raw coordinates. While loading it only fills the background.
		/// </summary>
		protected internal override void DrawCell(int ACol, int ARow, Elrevia.Vcl.Types.TRect ARect, Elrevia.Vcl.Grids.TGridDrawState AState)
		{
			GridCellInfo Info = default(GridCellInfo);
			Info.ARect = ARect;
			if ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & Elrevia.Vcl.Classes.TComponentState.csLoading) != 0)
			{
				Canvas.Brush.Color = Color;
				Canvas.FillRect(Info.ARect);
			}
			else
			{
				// After these subtractions a negative ARow is a title row and a negative ACol is
				// the indicator column.
				ARow -= FTitleOffset;
				ACol -= FIndicatorOffset;
				// With both line options on, fixed cells shrink by one pixel to leave room for the
				// raised edge drawn at the end; text then gets an inset of 1 instead of 2.
				if ((AState & Elrevia.Vcl.Grids.TGridDrawState.gdFixed) != 0 && (Options & (TDBGridOptions.dgColLines | TDBGridOptions.dgRowLines)) == (TDBGridOptions.dgColLines | TDBGridOptions.dgRowLines))
				{
					Elrevia.Vcl.Windows.Unit.InflateRect(ref Info.ARect, -1, -1);
					Info.FrameOffs = 1;
				}
				else
					Info.FrameOffs = 2;
				// Indicator column: filled with the fixed color, then the image for the active or
				// multi-selected row.
				if ((AState & Elrevia.Vcl.Grids.TGridDrawState.gdFixed) != 0 && ACol < 0)
				{
					Canvas.Brush.Color = FixedColor;
					Canvas.FillRect(Info.ARect);
					if (DataLink != null && DataLink.Active)
					{
						bool IsRowSel;
						IsRowSel = false;
						// The link's active record is moved to this row only to test bookmark
						// membership, and is restored in finally.
						if (ARow >= 0)
						{
							int SaveRecord;
							SaveRecord = FDataLink.ActiveRecord;
							try
							{
								FDataLink.ActiveRecord = ARow;
								IsRowSel = InMultiSelectBookmark(this);
							}
							finally
							{
								FDataLink.ActiveRecord = SaveRecord;
							}
						}
						// Image index: edit 1, insert 2; in browse state, 3 for a selected row
						// that is not current and 4 for a selected current row; 0 otherwise.
						if ((ARow == FDataLink.ActiveRecord) || IsRowSel)
						{
							int Offset;
							Offset = 0;
							if (FDataLink.DataSet != null)
								switch (FDataLink.DataSet.State)
									{
								case Elrevia.Vcl.Db.TDataSetState.dsEdit:
									Offset = 1;
									break;
								case Elrevia.Vcl.Db.TDataSetState.dsInsert:
									Offset = 2;
									break;
								case Elrevia.Vcl.Db.TDataSetState.dsBrowse:
									{
										if (IsRowSel)
											if (ARow != FDataLink.ActiveRecord)
												Offset = 3;
											else
												Offset = 4;
									}
									break;
								default:
									break;
									}
							FIndicators.BkColor = FixedColor;
							// The image is right-aligned inside the frame inset; right-to-left
							// canvases shift it one pixel.
							int XPos = Info.ARect.Right - FIndicators.Width - Info.FrameOffs;
							if (Canvas.CanvasOrientation == Elrevia.Vcl.Graphics.TCanvasOrientation.coRightToLeft)
								XPos += 1;
							// Vertical centering: (Top + Bottom - image height) / 2, done as an
							// unsigned shift.
							FIndicators.Draw(Canvas, XPos,
							  (int)((uint)(Info.ARect.Top + Info.ARect.Bottom - FIndicators.Height) >> 1),
							  Offset, true);
							// The raw row of the active record is remembered for EditingChanged
							// and Scroll.
							if (ARow == FDataLink.ActiveRecord)
								FSelRow = ARow + FTitleOffset;
						}
					}
				}
				else
				{
					// Title and data cells; columns that are not showing are left unpainted.
					Elrevia.Vcl.Graphics.TCanvas CellCanvas = this.Canvas;
					TColumn Column = Columns[ACol];
					if (!Column.Showing)
						return;
					// Column font and color apply only to non-fixed cells; title cells get theirs
					// in DrawTitleCell.
					if ((AState & Elrevia.Vcl.Grids.TGridDrawState.gdFixed) == 0)
					{
						CellCanvas.Font = Column.Font;
						CellCanvas.Brush.Color = Column.Color;
					}
					// Title cells go to DrawTitleCell with the title row number restored. That
					// method clears gdFixed, so the edge at the end of DrawCell is not drawn a
					// second time.
					if (ARow < 0)
						DrawTitleCell(ref Info, this, ACol, ARow + FTitleOffset, Column, ref AState);
					else
						if ((FDataLink == null) || !FDataLink.Active)
						CellCanvas.FillRect(Info.ARect);
					else
					{
						// The link's active record is moved to the painted row so that field
						// values and HighlightCell's bookmark test read that row; it is restored
						// in finally even if a draw handler throws.
						int SaveRecord;
						string S = "";
						SaveRecord = FDataLink.ActiveRecord;
						try
						{
							FDataLink.ActiveRecord = ARow;
							if (Column.Field != null)
								S = Column.Field.DisplayText;
							// Highlighted and disabled cells use fixed system colors for brush and
							// font.
							if (HighlightCell(ACol, ARow, S, AState))
							{
								CellCanvas.Brush.Color = unchecked(
								  (Elrevia.Vcl.Graphics.TColor)(-16777203));
								CellCanvas.Font.Color = unchecked(
								  (Elrevia.Vcl.Graphics.TColor)(-16777202));
							}
							if (!Enabled)
								CellCanvas.Font.Color = unchecked(
								  (Elrevia.Vcl.Graphics.TColor)(-16777199));
							// With DefaultDrawing, the display text is written first;
							// OnDrawDataCell is raised only for default columns, and
							// OnDrawColumnCell is raised for every data cell.
							if (FDefaultDrawing)
								Unit.WriteText(Canvas, Info.ARect, 2, 2,
							  	S, Column.Alignment,
							  	UseRightToLeftAlignmentForField(Column.Field, Column.Alignment));
							if (Columns.State == TDBGridColumnsState.csDefault)
								DrawDataCell(Info.ARect, Column.Field, AState);
							DrawColumnCell(Info.ARect, ACol, Column, AState);
						}
						finally
						{
							FDataLink.ActiveRecord = SaveRecord;
						}
						// A focus rectangle is drawn only for a selected cell, outside design mode
						// and row select, with no update lock, and only when this grid is its
						// form's active control.
						if (FDefaultDrawing && (AState & Elrevia.Vcl.Grids.TGridDrawState.gdSelected) != 0 && ((Options & TDBGridOptions.dgAlwaysShowSelection) != 0 || Focused()))
							if ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & Elrevia.Vcl.Classes.TComponentState.csDesigning) == 0
							  && (Options & TDBGridOptions.dgRowSelect) == 0
							  && (UpdateLock == 0)
							  && object.Equals(Elrevia.Vcl.Forms.Unit.ValidParentForm(this, true).ActiveControl, this))
							Elrevia.Vcl.Windows.Unit.DrawFocusRect(CellCanvas.Handle, ref Info.ARect);
					}
				}
				// Restores the rectangle shrunk earlier and draws the raised edge of a fixed cell.
				if ((AState & Elrevia.Vcl.Grids.TGridDrawState.gdFixed) != 0 && (Options & (TDBGridOptions.dgColLines | TDBGridOptions.dgRowLines)) == (TDBGridOptions.dgColLines | TDBGridOptions.dgRowLines))
				{
					Elrevia.Vcl.Windows.Unit.InflateRect(ref Info.ARect, 1, 1);
					Elrevia.Vcl.Windows.Unit.DrawEdge(Canvas.Handle, ref Info.ARect,
					  4u /*BDR_RAISEDINNER*/,
					  12u /*BF_BOTTOMRIGHT*/);
					Elrevia.Vcl.Windows.Unit.DrawEdge(Canvas.Handle, ref Info.ARect,
					  4u /*BDR_RAISEDINNER*/,
					  3u /*BF_TOPLEFT*/);
				}
			}
		}
		
		protected internal virtual void DrawDataCell([System.Runtime.InteropServices.In] Elrevia.Vcl.Types.TRect Rect, Elrevia.Vcl.Db.TField Field, Elrevia.Vcl.Grids.TGridDrawState State)
		{
			if (FOnDrawDataCell != null)
				FOnDrawDataCell(this, Rect, Field, State);
		}
		
		protected internal virtual void DrawColumnCell([System.Runtime.InteropServices.In] Elrevia.Vcl.Types.TRect Rect, int DataCol, TColumn Column, Elrevia.Vcl.Grids.TGridDrawState State)
		{
			if (get_OnDrawColumnCell() != null)
				get_OnDrawColumnCell()(this, Rect, DataCol, Column, State);
		}
		
		/// <summary>
		/// Without a handler, the button opens the popup editor at its default position, which
		/// int.MinValue selects.
		/// </summary>
		protected internal virtual void EditButtonClick()
		{
			if (FOnEditButtonClick != null)
				FOnEditButtonClick(this);
			else
				ShowPopupEditor(Columns[SelectedIndex], int.MinValue, int.MinValue);
		}
		
		/// <summary>
		/// Only at depth 1 are InternalLayout and the column collection's EndUpdate run. Both
		/// counters are decremented in finally, so a failing layout does not leave the locks held.
		/// </summary>
		protected internal void EndLayout()
		{
			if (FLayoutLock > 0)
			{
				try
				{
					try
					{
						if (FLayoutLock == 1)
							InternalLayout();
					}
					finally
					{
						if (FLayoutLock == 1)
							FColumns.EndUpdate();
					}
				}
				finally
				{
					FLayoutLock--;
					EndUpdate();
				}
			}
		}
		
		/// <summary>
		/// Never drops below zero, so unmatched calls are ignored.
		/// </summary>
		protected internal void EndUpdate()
		{
			if (FUpdateLock > 0)
				FUpdateLock--;
		}
		
		/// <summary>
		/// Null for a negative or too large index, or when the link is inactive.
		/// </summary>
		protected internal Elrevia.Vcl.Db.TField GetColField(int DataCol)
		{
			Elrevia.Vcl.Db.TField Result = null;
			if ((DataCol >= 0) && FDataLink.Active && (DataCol < Columns.Count))
				Result = Columns[DataCol].Field;
			return Result;
		}
		
		/// <summary>
		/// The editor's length limit is the field size for string and wide-string fields, and 0 for
		/// every other type.
		/// </summary>
		protected internal override int GetEditLimit()
		{
			int Result = 0;
			if (SelectedField != null)
			{
				Elrevia.Vcl.Db.TFieldType Data = SelectedField.DataType;
				if (Data == Elrevia.Vcl.Db.TFieldType.ftString || Data == Elrevia.Vcl.Db.TFieldType.ftWideString)
					Result = SelectedField.Size;
			}
			return Result;
		}
		
		protected internal override string GetEditMask(int ACol, int ARow)
		{
			TColumn Column;
			string Result = "";
			if (FDataLink.Active)
			{
				Column = Columns[RawToDataColumn(ACol)];
				if (Column.Field != null)
					Result = Column.Field.EditMask;
			}
			return Result;
		}
		
		/// <summary>
		/// Chooses the editor button style for the selected column. FUseDataList is reset on every
		/// call and is set again only for lookup pick lists.
		/// </summary>
		protected internal override Elrevia.Vcl.Grids.TEditStyle GetEditStyle(int ACol, int ARow)
		{
			(InplaceEditor as TDBGridInplaceEdit).FUseDataList = false;
			TColumn Column = Columns[SelectedIndex];
			Elrevia.Vcl.Grids.TEditStyle Result = Elrevia.Vcl.Grids.TEditStyle.esSimple;
			switch (Column.ButtonStyle)
			{
				// Auto style: lookup fields get a pick list backed by the data list, but only when
				// their key field can be modified and the column, the field and the link are all
				// writable.
				case TColumnButtonStyle.cbsAuto:
					if (Column.Field != null)
					{
						Elrevia.Vcl.Db.TField Field = Column.Field;
						if (Field.FieldKind == Elrevia.Vcl.Db.TFieldKind.fkLookup)
						{
							Elrevia.Vcl.Db.TField LookupField;
							LookupField = Field.DataSet.FieldByName(Field.KeyFields);
							if (
							  LookupField?.CanModify == true
							  && ((Column.AssignedValues & TColumnValues.cvReadOnly) == 0 || !Column.ReadOnly)
							  && !Field.ReadOnly && DataLink.Active && !DataLink.ReadOnly
							)
							{
								Result = Elrevia.Vcl.Grids.TEditStyle.esPickList;
								(InplaceEditor as TDBGridInplaceEdit).FUseDataList = true;
							}
						}
						else
							if ((Column.PickList != null) && (Column.PickList.Count) > 0 && !Column.ReadOnly)
							Result = Elrevia.Vcl.Grids.TEditStyle.esPickList;
						else
						{
							// Non-lookup fields get a plain pick list when the column has items
							// and is writable, or an ellipsis for reference and nested-dataset
							// fields; anything else stays simple.
							Elrevia.Vcl.Db.TFieldType T;
							T = Field.DataType;
							if (T == Elrevia.Vcl.Db.TFieldType.ftReference || T == Elrevia.Vcl.Db.TFieldType.ftDataSet)
								Result = Elrevia.Vcl.Grids.TEditStyle.esEllipsis;
						}
					}
					break;
				case TColumnButtonStyle.cbsEllipsis:
					Result = Elrevia.Vcl.Grids.TEditStyle.esEllipsis;
					break;
			}
			return Result;
		}
		
		/// <summary>
		/// The loaded text is also stored in FEditText as the baseline for later comparisons and
		/// for UpdateData.
		/// </summary>
		protected internal override string GetEditText(int ACol, int ARow)
		{
			TColumn Column;
			string Result = "";
			if (FDataLink.Active)
			{
				Column = Columns[RawToDataColumn(ACol)];
				if (Column.Field != null)
					Result = Column.Field.Text;
			}
			FEditText = Result;
			return Result;
		}
		
		protected internal string GetFieldValue(int ACol)
		{
			Elrevia.Vcl.Db.TField Field;
			string Result = "";
			Field = GetColField(ACol);
			if (Field != null)
				Result = Field.DisplayText;
			return Result;
		}
		
		/// <summary>
		/// Multi-selected rows are highlighted by looking up the current dataset bookmark, which
		/// DrawCell has moved to the painted row. Otherwise a selected cell is highlighted when
		/// focused or with dgAlwaysShowSelection, but not during an update lock unless row select
		/// is on.
		/// </summary>
		protected internal virtual bool HighlightCell(int DataCol, int DataRow, [System.Runtime.InteropServices.In] string Value, Elrevia.Vcl.Grids.TGridDrawState AState)
		{
			bool Result = false;
			int Index = 0;
			if ((Options & TDBGridOptions.dgMultiSelect) != 0 && DataLink.Active)
				Result = FBookmarks.Find(DataLink.DataSource.DataSet.Bookmark, ref Index);
			if (!Result)
				Result = (AState & Elrevia.Vcl.Grids.TGridDrawState.gdSelected) != 0 && ((Options & TDBGridOptions.dgAlwaysShowSelection) != 0 || Focused()) && !(UpdateLock != 0 && ((Options & TDBGridOptions.dgRowSelect) == 0));
			return Result;
		}
		
		/// <summary>
		/// Keyboard navigation. The user's OnKeyDown runs first and can change or clear Key before
		/// the grid acts.
		/// </summary>
		protected internal override void KeyDown(ref ushort Key, Elrevia.Vcl.Classes.TShiftState Shift)
		{
			KeyState State;
			State.Shift = Shift;
			Elrevia.Vcl.Controls.TKeyEvent _event;
			_event = get_OnKeyDown();
			if (_event != null)
				_event(this, ref Key, State.Shift);
			if (FDataLink.Active && CanGridAcceptKey(Key, State.Shift))
			{
				// In right-to-left mode left and right are swapped, so the arrows follow the
				// visual direction.
				if (UseRightToLeftAlignment())
					if (Key == 37/*VK_LEFT*/)
						Key = 39/*VK_RIGHT*/;
					else if (Key == 39/*VK_RIGHT*/)
						Key = 37/*VK_LEFT*/;
				Elrevia.Vcl.Db.TDataSet DataSet = FDataLink.DataSet;
				// With Ctrl, vertical navigation keys first clear any multi-selection.
				if ((State.Shift & Elrevia.Vcl.Classes.TShiftState.ssCtrl) != 0)
				{
					switch (Key)
					{
						case 33 /*VK_PRIOR*/:
						case 34 /*VK_NEXT*/:
						case 35 /*VK_END*/:
						case 36 /*VK_HOME*/:
						case 38 /*VK_UP*/:
						case 40 /*VK_DOWN*/:
							ClearSelection(this);
						break;
					}
					switch (Key)
					{
						// Goes to the first buffered row; for example, ActiveRecord 4 gives
						// MoveBy(-4).
						case 33 /*VK_PRIOR*/:
						case 38 /*VK_UP*/:
							FDataLink.MoveBy(-FDataLink.ActiveRecord);
						break;
						// Goes to the last buffered row; for example, BufferCount 20 and
						// ActiveRecord 4 give MoveBy(15), which lands on index 19.
						case 34 /*VK_NEXT*/:
						case 40 /*VK_DOWN*/:
							FDataLink.MoveBy(FDataLink.BufferCount - FDataLink.ActiveRecord - 1);
						break;
						// Ctrl+Left and Ctrl+Right go to the first and last columns of nonzero
						// width.
						case 37 /*VK_LEFT*/:
							MoveCol(FIndicatorOffset, 1);
						break;
						case 39 /*VK_RIGHT*/:
							MoveCol(ColCount - 1, -1);
						break;
						case 36 /*VK_HOME*/:
							DataSet.First();
						break;
						case 35 /*VK_END*/:
							DataSet.Last();
						break;
						// Ctrl+Delete removes the multi-selected rows if there are any, otherwise
						// the current record, after ConfirmDelete.
						case 46 /*VK_DELETE*/:
							if (!ReadOnly && !DataSet.IsEmpty() && DataSet.CanModify
							  && ConfirmDelete(this))
							{
								if (FBookmarks.Count > 0)
									FBookmarks.Delete();
								else
									DataSet.Delete();
							}
						break;
					}
				}
				else
				{
					// Without Ctrl, Up and Down may cancel an empty insert or append a record. In
					// row select, Left and Right act like Up and Down but without extending a
					// selection.
					switch (Key)
					{
						case 38 /*VK_UP*/:
							UpOrDelete(ref State, this, true);
						break;
						case 40 /*VK_DOWN*/:
							DownOrInsert(ref State, this, true);
						break;
						case 37 /*VK_LEFT*/:
							if ((Options & TDBGridOptions.dgRowSelect) != 0)
								UpOrDelete(ref State, this, false);
							else
								MoveCol(Col - 1, -1);
						break;
						case 39 /*VK_RIGHT*/:
							if ((Options & TDBGridOptions.dgRowSelect) != 0)
								DownOrInsert(ref State, this, false);
							else
								MoveCol(Col + 1, 1);
						break;
						case 36 /*VK_HOME*/:
							// Home and End jump to the first or last record when there is only one
							// data column or row select is on; otherwise they go to the first or
							// last column.
							if ((ColCount == (FIndicatorOffset + 1)) || ((Options & TDBGridOptions.dgRowSelect) != 0))
							{
								ClearSelection(this);
								DataSet.First();
							}
							else
								MoveCol(FIndicatorOffset, 1);
						break;
						case 35 /*VK_END*/:
							if ((ColCount == (FIndicatorOffset + 1)) || ((Options & TDBGridOptions.dgRowSelect) != 0))
							{
								ClearSelection(this);
								DataSet.Last();
							}
							else
								MoveCol(ColCount - 1, -1);
						break;
						case 34 /*VK_NEXT*/:
							ClearSelection(this);
							FDataLink.MoveBy(VisibleRowCount);
						break;
						case 33 /*VK_PRIOR*/:
							ClearSelection(this);
							FDataLink.MoveBy( - VisibleRowCount);
						break;
						// Insert starts a new record only if the dataset, the grid and dgEditing
						// all allow editing.
						case 45 /*VK_INSERT*/:
							if (!DataSet.CanModify || ReadOnly || (Options & TDBGridOptions.dgEditing) == 0)
								break;
							ClearSelection(this);
							DataSet.Insert();
						break;
						// Alt+Tab is left alone; Tab and Shift+Tab move across cells with row
						// wrap.
						case 9 /*VK_TAB*/:
							if ((State.Shift & Elrevia.Vcl.Classes.TShiftState.ssAlt) != 0)
								break;
							MoveAcrossCell(ref State, this, !((State.Shift & Elrevia.Vcl.Classes.TShiftState.ssShift) != 0));
						break;
						// Escape discards pending edits through the link's Reset, clears the
						// selection, and hides the editor unless it is always shown.
						case 27 /*VK_ESCAPE*/:
						  {
							if (Elrevia.Vcl.SysUtils.Unit.SysLocale.PriLangID == 18 /*LANG_KOREAN*/)
								FIsESCKey = true;
							FDataLink.Reset();
							ClearSelection(this);
							if ((Options & TDBGridOptions.dgAlwaysShowEditor) != 0)
								break;
							HideEditor();
						  }
						break;
						// F2 opens the editor.
						case 113 /*VK_F2*/:
							EditorMode = true;
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Any typed key clears the Korean Escape flag. Enter without always-show-editor commits
		/// the editor text before the base handling.
		/// </summary>
		protected internal override void KeyPress(ref char Key)
		{
			FIsESCKey = false;
			if ((Options & TDBGridOptions.dgAlwaysShowEditor) == 0 && Key == '\r')
				FDataLink.UpdateData();
			base.KeyPress(ref Key);
		}
		
		protected internal void InvalidateCol(int ACol)
		{
			base.InvalidateCol(ACol);
		}
		
		protected internal void InvalidateRow(int ARow)
		{
			base.InvalidateRow(ARow);
		}
		
		/// <summary>
		/// Invalidates the strip from the top of the control down to the bottom of the fixed rows,
		/// across the full width; this only applies when titles are shown.
		/// </summary>
		protected internal void InvalidateTitles()
		{
			if (HandleAllocated() && (Options & TDBGridOptions.dgTitles) != 0)
			{
				Elrevia.Vcl.Types.TRect TitleRect;
				Elrevia.Vcl.Grids.TGridDrawInfo Info = default(Elrevia.Vcl.Grids.TGridDrawInfo);
				CalcFixedInfo(ref Info);
				TitleRect = Elrevia.Vcl.Types.Unit.Rect(0, 0, Width, Info.Vert.FixedBoundary);
				Elrevia.Vcl.Windows.Unit.InvalidateRect(Handle, ref TitleRect, (Elrevia.Delphi.System.LongBool)0);
			}
		}
		
		/// <summary>
		/// Lays out immediately if no lock is held; otherwise nothing happens here and the
		/// outermost EndLayout does the layout.
		/// </summary>
		protected internal virtual void LayoutChanged()
		{
			if (AcquireLayoutLock())
				EndLayout();
		}
		
		/// <summary>
		/// Reacts to the link opening or closing. The editor is hidden on close, and the bookmarks
		/// are told the new state.
		/// </summary>
		protected internal virtual void LinkActive(bool Value)
		{
			if (!Value)
				HideEditor();
			FBookmarks.LinkActive(Value);
			try
			{
				LayoutChanged();
			}
			finally
			{
				// Owned grids that are dockable, the floating editors from ShowPopupEditor, are
				// freed. The list is walked downward because freeing removes entries from it.
				for (int I = Elrevia.Vcl.Classes.TComponentHelper.get_ComponentCount(this)-1; I >= 0; I--)
				{
					System.ComponentModel.Component ComponentObject = Elrevia.Vcl.Classes.TComponentHelper.get_Components(this, I);
					if (ComponentObject is TCustomDBGrid && (ComponentObject as TCustomDBGrid).DragKind == Elrevia.Vcl.Controls.TDragKind.dkDock)
						Elrevia.Delphi.System.TObjectHelper.Free(ComponentObject);
				}
				UpdateScrollBar();
				if (Value && ((Options & TDBGridOptions.dgAlwaysShowEditor) != 0))
					ShowEditor();
			}
		}
		
		/// <summary>
		/// The streamed column count presets ColCount before the first layout.
		/// </summary>
		protected internal override void Loaded()
		{
			base.Loaded();
			if (FColumns.Count > 0)
				ColCount = FColumns.Count;
			LayoutChanged();
		}
		
		/// <summary>
		/// Mouse handling: nothing happens unless focus can be acquired. A left double click only
		/// raises DblClick, and a press on a sizing border commits the edit and leaves the sizing
		/// to the base grid.
		/// </summary>
		protected internal override void MouseDown(Elrevia.Vcl.Controls.TMouseButton Button, Elrevia.Vcl.Classes.TShiftState Shift, int X, int Y)
		{
			TColumn Column = null;
			if (AcquireFocus())
				if ((Shift & Elrevia.Vcl.Classes.TShiftState.ssDouble) != 0 && Button == Elrevia.Vcl.Controls.TMouseButton.mbLeft)
				DblClick();
			else
					if (Sizing(X, Y))
			{
				FDataLink.UpdateData();
				base.MouseDown(Button, Shift, X, Y);
			}
			else
			{
				// Outside any cell both coordinates are negative, and the base grid handles the
				// press.
				Elrevia.Vcl.Grids.TGridCoord Coord = MouseCoord(X, Y);
				// On a dockable grid outside design mode, pressing the top-left corner cell starts
				// dragging the grid.
				if (Coord.X < 0 && Coord.Y < 0)
					base.MouseDown(Button, Shift, X, Y);
				else
					if ((DragKind == Elrevia.Vcl.Controls.TDragKind.dkDock) && (Coord.X < FIndicatorOffset) && (Coord.Y < FTitleOffset) && ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & Elrevia.Vcl.Classes.TComponentState.csDesigning) == 0))
					BeginDrag(false, -1);
				else
					if (PtInExpandButton(X, Y, ref Column))
				{
					// A press on an expand button toggles the column and releases mouse capture,
					// so no drag follows.
					Column.Expanded = !Column.Expanded;
					Elrevia.Vcl.Windows.Unit.ReleaseCapture();
					UpdateDesigner();
				}
				else
				{
					// Title presses at design time, or with column resize, go to the base grid for
					// moving and sizing.
					if ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & Elrevia.Vcl.Classes.TComponentState.csDesigning) != 0 || ((Options & TDBGridOptions.dgColumnResize) != 0))
						if (Coord.Y < FTitleOffset)
						{
							FDataLink.UpdateData();
							base.MouseDown(Button, Shift, X, Y);
							return;
						}
					// The rest runs under an update lock: commit the edit, hide the editor, then
					// move the record and the column.
					if (FDataLink.Active)
					{
						BeginUpdate();
						try
						{
							FDataLink.UpdateData();
							HideEditor();
							int OldCol;
							int OldRow;
							OldCol = Col;
							OldRow = Row;
							// Moves the dataset by the row distance; for example, Row 3 to a click
							// on row 6 gives MoveBy(3).
							if (Coord.Y >= FTitleOffset)
								if (Coord.Y - Row != 0)
								FDataLink.MoveBy(Coord.Y - Row);
							if (Coord.X >= FIndicatorOffset)
								MoveCol(Coord.X, 0);
							// Left click with multi-select: Ctrl toggles the current row,
							// otherwise the current row becomes the only selected row.
							if (Button == Elrevia.Vcl.Controls.TMouseButton.mbLeft && ((Options & TDBGridOptions.dgMultiSelect) != 0 && FDataLink.Active))
							{
								TBookmarkList Bookmarks = FBookmarks;
								FSelecting = false;
								if ((Shift & Elrevia.Vcl.Classes.TShiftState.ssCtrl) != 0)
									Bookmarks.CurrentRowSelected = !Bookmarks.CurrentRowSelected;
								else
								{
									Bookmarks.Clear();
									Bookmarks.CurrentRowSelected = true;
								}
							}
							// The editor opens on a second click on the same cell or when always
							// shown; otherwise it is only invalidated.
							if (Button == Elrevia.Vcl.Controls.TMouseButton.mbLeft && ((Coord.X == OldCol) && (Coord.Y == OldRow) || (Options & TDBGridOptions.dgAlwaysShowEditor) != 0))
								ShowEditor();
							else
								InvalidateEditor();
						}
						finally
						{
							EndUpdate();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Raises the click events once a press ends. Releases that end a column or row resize
		/// raise nothing.
		/// </summary>
		protected internal override void MouseUp(Elrevia.Vcl.Controls.TMouseButton Button, Elrevia.Vcl.Classes.TShiftState Shift, int X, int Y)
		{
			Elrevia.Vcl.Grids.TGridState OldState;
			OldState = FGridState;
			base.MouseUp(Button, Shift, X, Y);
			switch (OldState)
			{
				case Elrevia.Vcl.Grids.TGridState.gsColSizing:
				case Elrevia.Vcl.Grids.TGridState.gsRowSizing:
					return;
			}
			// Releases over the visible inplace editor are ignored. Otherwise a left release
			// raises TitleClick for the column under the mouse, or CellClick for the column
			// MouseDown selected.
			if (InplaceEditor == null || !InplaceEditor.Visible() || !Elrevia.Vcl.Types.Unit.PtInRect(InplaceEditor.BoundsRect, Elrevia.Vcl.Types.Unit.Point(X, Y)))
			{
				Elrevia.Vcl.Grids.TGridCoord Coord = MouseCoord(X, Y);
				if ((Button == Elrevia.Vcl.Controls.TMouseButton.mbLeft) && (Coord.X >= FIndicatorOffset) && (Coord.Y >= 0))
					if (Coord.Y < FTitleOffset)
					TitleClick(Columns[RawToDataColumn(Coord.X)]);
				else
					CellClick(Columns[SelectedIndex]);
			}
		}
		
		/// <summary>
		/// Clears references to components being removed.
		/// </summary>
		protected internal override void Notification(System.ComponentModel.Component AComponent, Elrevia.Vcl.Classes.TOperation Operation)
		{
			base.Notification(AComponent, Operation);
			if (Operation == Elrevia.Vcl.Classes.TOperation.opRemove)
			{
				// A removed popup menu is detached from every column that uses it.
				if (AComponent is Elrevia.Vcl.Menus.TPopupMenu)
				{
					for (int I = 0; I <= Columns.Count-1; I++)
						if (object.Equals(Columns[I].PopupMenu, AComponent))
						Columns[I].PopupMenu = null;
				}
				else
					if (FDataLink != null)
				{
					// A removed data source or field is handled only while a data link exists.
					if (object.Equals(AComponent, DataSource))
						DataSource = null;
					else
						if (AComponent is Elrevia.Vcl.Db.TField)
					{
						// Columns bound to a removed field are detached under a layout lock.
						TColumn Column;
						bool FieldsModified = false;
						BeginLayout();
						try
						{
							for (int I = 0; I <= Columns.Count-1; I++)
							{
								Column = Columns[I];
								if (object.Equals(Column.Field, AComponent))
								{
									Column.Field = null;
									FieldsModified = true;
								}
							}
						}
						finally
						{
							// The layout runs now only if a field was detached and the dataset is
							// neither being destroyed nor has its controls disabled; otherwise it
							// is deferred through a posted message.
							if (FieldsModified && (FDataLink.DataSet != null) && (Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(FDataLink.DataSet) & Elrevia.Vcl.Classes.TComponentState.csDestroying) == 0 && !FDataLink.DataSet.ControlsDisabled())
								EndLayout();
							else
								DeferLayout();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Reacts to the link scrolling by Distance records and scrolls the window pixels to match.
		/// </summary>
		protected internal virtual void Scroll(int Distance)
		{
			if (HandleAllocated())
			{
				int RowHeight;
				Elrevia.Vcl.Types.TRect R;
				Elrevia.Vcl.Types.TRect R1;
				// The old row's rectangle is taken before UpdateActive changes Row, so both the
				// old and the new row can be repainted.
				R = BoxRect(0, Row, ColCount - 1, Row);
				// The row count is enlarged when the active record has moved past the last grid
				// row.
				if (FDataLink.ActiveRecord >= RowCount - FTitleOffset)
					UpdateRowCount();
				UpdateScrollBar();
				UpdateActive();
				R1 = BoxRect(0, Row, ColCount - 1, Row);
				Elrevia.Vcl.Windows.Unit.ValidateRect(Handle, ref R);
				Elrevia.Vcl.Windows.Unit.InvalidateRect(Handle, ref R, (Elrevia.Delphi.System.LongBool)0);
				Elrevia.Vcl.Windows.Unit.InvalidateRect(Handle, ref R1, (Elrevia.Delphi.System.LongBool)0);
				if (Distance != 0)
				{
					HideEditor();
					try
					{
						// Jumps longer than the visible rows repaint everything. The early return
						// still runs the finally, so an always-shown editor reappears.
						if (System.Math.Abs(Distance) > VisibleRowCount)
						{
							((Elrevia.Vcl.Controls.TWinControl)this).Invalidate();
							return;
						}
						// Shift in pixels = row height (plus line width) times Distance; for
						// example, 18 + 1 with Distance 2 scrolls the data area up 38 pixels.
						RowHeight = DefaultRowHeight;
						if ((Options & TDBGridOptions.dgRowLines) != 0)
							RowHeight += GridLineWidth;
						if ((Options & TDBGridOptions.dgIndicator) != 0)
						{
							R = BoxRect(0, FSelRow, ColCount - 1, FSelRow);
							Elrevia.Vcl.Windows.Unit.InvalidateRect(Handle, ref R, (Elrevia.Delphi.System.LongBool)0);
						}
						// Row 1000 is only an upper bound that covers all rows below the titles;
						// the old indicator row is invalidated before the scroll and the new one
						// after it.
						R = BoxRect(0, FTitleOffset, ColCount - 1, 1000);
						Elrevia.Vcl.Windows.Unit.ScrollWindowEx(Handle, 0, - RowHeight * Distance, ref R, ref R, 0, System.IntPtr.Zero, 2u /*SW_INVALIDATE*/);
						if ((Options & TDBGridOptions.dgIndicator) != 0)
						{
							R = BoxRect(0, Row, ColCount - 1, Row);
							Elrevia.Vcl.Windows.Unit.InvalidateRect(Handle, ref R, (Elrevia.Delphi.System.LongBool)0);
						}
					}
					finally
					{
						if ((Options & TDBGridOptions.dgAlwaysShowEditor) != 0)
							ShowEditor();
					}
				}
				if (UpdateLock == 0)
					((Elrevia.Vcl.Controls.TWinControl)this).Update();
			}
		}
		
		/// <summary>
		/// Sets each column's tab stop and width. A column is a tab stop only if it is showing,
		/// writable, linked to an active link, bound to a field, not calculated and not read-only.
		/// </summary>
		protected internal virtual void SetColumnAttributes()
		{
			TColumn Column;
			for (int I = 0; I <= FColumns.Count-1; I++)
			{
				Column = FColumns[I];
				int aCol = I + FIndicatorOffset;
				set_TabStops(aCol, Column.Showing && !Column.ReadOnly && DataLink.Active &&
				  (Column.Field != null) && (Column.Field.FieldKind != Elrevia.Vcl.Db.TFieldKind.fkCalculated) && !Unit.ReadOnlyField(Column.Field));
				this[I + FIndicatorOffset] = Column.Width;
			}
			// The indicator column gets a fixed width.
			if ((Options & TDBGridOptions.dgIndicator) != 0)
				this[0] = 11;
		}
		
		/// <summary>
		/// Only records the editor text; the field is written later by UpdateData.
		/// </summary>
		protected internal override void SetEditText(int ACol, int ARow, [System.Runtime.InteropServices.In] string Value)
		{
			FEditText = Value;
		}
		
		protected internal void ShowEditor()
		{
			base.ShowEditor();
		}
		
		protected internal bool StoreColumns()
		{
			return Columns.State == TDBGridColumnsState.csCustomized;
		}
		
		/// <summary>
		/// Scrolling while the mouse is held past an edge: up and down move one record beyond the
		/// buffer, as line scrolling does, and any remaining directions go to the base grid.
		/// </summary>
		protected internal override void TimedScroll(Elrevia.Vcl.Grids.TGridScrollDirection Direction)
		{
			if (FDataLink.Active)
			{
				TGridDataLink DataLink;
				DataLink = FDataLink;
				if ((Direction & Elrevia.Vcl.Grids.TGridScrollDirection.sdUp) != 0)
				{
					FDataLink.MoveBy(-DataLink.ActiveRecord - 1);
					Direction &= ~Elrevia.Vcl.Grids.TGridScrollDirection.sdUp;
				}
				if ((Direction & Elrevia.Vcl.Grids.TGridScrollDirection.sdDown) != 0)
				{
					FDataLink.MoveBy(DataLink.RecordCount - DataLink.ActiveRecord);
					Direction &= ~Elrevia.Vcl.Grids.TGridScrollDirection.sdDown;
				}
				if (Direction != 0)
					base.TimedScroll(Direction);
			}
		}
		
		protected internal virtual void TitleClick(TColumn Column)
		{
			if (FOnTitleClick != null)
				FOnTitleClick(Column);
		}
		
		/// <summary>
		/// Titles depend on LeftCol through CalcTitleRect, so they are repainted whenever the
		/// top-left cell changes.
		/// </summary>
		protected internal override void TopLeftChanged()
		{
			InvalidateTitles();
			base.TopLeftChanged();
		}
		
		/// <summary>
		/// Sets the vertical scroll bar from the dataset position; it needs an active link and a
		/// window handle.
		/// </summary>
		protected internal virtual unsafe void UpdateScrollBar()
		{
			if (FDataLink.Active && HandleAllocated())
			{
				Elrevia.Vcl.Db.TDataSet DataSet;
				Elrevia.Vcl.Windows.tagSCROLLINFO OldInfo = default(Elrevia.Vcl.Windows.tagSCROLLINFO), NewInfo;
				DataSet = FDataLink.DataSet;
				OldInfo.cbSize = (uint)sizeof(Elrevia.Vcl.Windows.tagSCROLLINFO);
				OldInfo.fMask = 23;
				Elrevia.Vcl.Windows.Unit.GetScrollInfo(Handle,
				  1 /*SB_VERT*/, ref OldInfo);
				NewInfo = OldInfo;
				// Sequenced datasets: range 1..RecordCount + page - 1, with the page equal to the
				// visible rows; for example, 100 records and 20 visible rows give max 119. The
				// position is RecNo, updated only in states ordered before dsInsert.
				if (DataSet.IsSequenced())
				{
					NewInfo.nMin = 1;
					NewInfo.nPage = (uint)VisibleRowCount;
					NewInfo.nMax = DataSet.RecordCount + (int)NewInfo.nPage - 1;
					Elrevia.Vcl.Db.TDataSetState S = DataSet.State;
					if (((byte)S) < ((byte)Elrevia.Vcl.Db.TDataSetState.dsInsert))
						NewInfo.nPos = DataSet.RecNo;
				}
				else
				{
					// Other datasets use a five-position scale showing only first (0), middle (2)
					// or last (4).
					NewInfo.nMin = 0;
					NewInfo.nPage = 0;
					NewInfo.nMax = 4;
					if (FDataLink.BOF)
						NewInfo.nPos = 0;
					else
						if (FDataLink.Eof)
						NewInfo.nPos = 4;
					else
						NewInfo.nPos = 2;
				}
				// SetScrollInfo is called only when a value changed.
				if ((NewInfo.nMin != OldInfo.nMin) || (NewInfo.nMax != OldInfo.nMax) || (NewInfo.nPage != OldInfo.nPage) || (NewInfo.nPos != OldInfo.nPos))
					Elrevia.Vcl.Windows.Unit.SetScrollInfo(Handle, 1 /*SB_VERT*/, ref NewInfo, (Elrevia.Delphi.System.LongBool)(-1));
			}
		}
		
		/// <summary>
		/// False unless the control is right to left; then the field alignment check decides.
		/// </summary>
		protected internal bool UseRightToLeftAlignmentForField([System.Runtime.InteropServices.In] Elrevia.Vcl.Db.TField AField, Elrevia.Vcl.Classes.TAlignment Alignment)
		{
			bool Result = false;
			if (IsRightToLeft())
				Result = Elrevia.Vcl.DBCtrls.Unit.OkToChangeFieldAlignment(AField, Alignment);
			return Result;
		}
		
		/// <summary>
		/// For object views, grabbing a header at some title row drags that row's ancestor column.
		/// Origin is moved to the ancestor's first raw column, and Destination starts there.
		/// </summary>
		protected internal override bool BeginColumnDrag(ref int Origin, ref int Destination, [System.Runtime.InteropServices.In] Elrevia.Vcl.Types.TPoint MousePt)
		{
			bool Result = base.BeginColumnDrag(ref Origin, ref Destination, MousePt);
			if (Result && FDataLink.DataSet != null && FDataLink.DataSet.ObjectView)
			{
				int I, Row;
				Row = MouseCoord(MousePt.X, MousePt.Y).Y;
				FDragCol = ColumnAtDepth(Columns[RawToDataColumn(Origin)], Row);
				if (FDragCol != null)
				{
					I = DataToRawColumn(FDragCol.Index);
					if (Origin != I)
						Origin = I;
					Destination = Origin;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Keeps an object-view drag target among the siblings of the dragged column at its depth.
		/// </summary>
		protected internal override bool CheckColumnDrag(ref int Origin, ref int Destination, [System.Runtime.InteropServices.In] Elrevia.Vcl.Types.TPoint MousePt)
		{
			TColumn NextCol;
			int I, Row;
			bool Result = base.CheckColumnDrag(ref Origin, ref Destination, MousePt);
			if (Result && FDataLink.DataSet != null && FDataLink.DataSet.ObjectView)
			{
				// FDragCol must have been set by BeginColumnDrag.
				if (FDragCol == null)
					Elrevia.Delphi.System.Unit.Assert("Assertion failure", "C:\\Builds\\TP\\clr\\vcl\\data\\Elrevia.Vcl.DBGrids.pas", 4316);
				Row = FDragCol.Depth();
				if (Destination != Origin)
				{
					NextCol = ColumnAtDepth(Columns[RawToDataColumn(Destination)], Row);
					// Moving left into another parent snaps the target to the first child of the
					// dragged column's parent; moving right walks back to the nearest sibling.
					if (!object.Equals(NextCol.ParentColumn, FDragCol.ParentColumn))
						if (Destination < Origin)
						NextCol = Columns[FDragCol.ParentColumn.Index + 1];
					else
					{
						I = NextCol.Index;
						while (!object.Equals(NextCol.ParentColumn, FDragCol.ParentColumn))
						{
							I--;
							NextCol = Columns[I];
						}
					}
					// When moving right, the target becomes the last column under that sibling, so
					// the dragged group lands after the sibling's whole subtree.
					if (NextCol.Index > FDragCol.Index)
					{
						I = NextCol.Index + 1;
						while (I < Columns.Count && object.Equals(ColumnAtDepth(Columns[I], Row), NextCol))
							I++;
						NextCol = Columns[I - 1];
					}
					Destination = DataToRawColumn(NextCol.Index);
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Clears the dragged column once the drag ends.
		/// </summary>
		protected internal override bool EndColumnDrag(ref int Origin, ref int Destination, [System.Runtime.InteropServices.In] Elrevia.Vcl.Types.TPoint MousePt)
		{
			bool Result = base.EndColumnDrag(ref Origin, ref Destination, MousePt);
			FDragCol = null;
			return Result;
		}
		
		protected internal int Col
		{
			get
			{
				return base.Col;
			}
			set
			{
				base.Col = value;
			}
		}
		
		protected internal new Elrevia.Vcl.Graphics.TColor Color
		{
			get
			{
				return base.Color;
			}
			set
			{
				base.Color = value;
			}
		}
		
		protected internal bool stored_Color()
		{
			return base.stored_Color();
		}
		
		/// <summary>
		/// Column widths by raw index; index 0 is the indicator when it is shown.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ColWidths")]
		protected internal new int this[int Index]
		{
			get
			{
				return base[Index];
			}
			set
			{
				base[Index] = value;
			}
		}
		
		/// <summary>
		/// The setter copies the given columns into the existing collection; the collection object
		/// itself is not replaced.
		/// </summary>
		protected internal TDBGridColumns Columns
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
		
		protected internal new int DefaultColWidth
		{
			get
			{
				return base.DefaultColWidth;
			}
			set
			{
				base.DefaultColWidth = value;
			}
		}
		
		protected internal bool DefaultDrawing
		{
			get
			{
				return FDefaultDrawing;
			}
			set
			{
				FDefaultDrawing = value;
			}
		}
		
		protected internal TGridDataLink DataLink
		{
			get
			{
				return FDataLink;
			}
		}
		
		protected internal Elrevia.Vcl.Graphics.TColor FixedColor
		{
			get
			{
				return base.FixedColor;
			}
			set
			{
				base.FixedColor = value;
			}
		}
		
		protected internal new Elrevia.Vcl.Graphics.TFont Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
			}
		}
		
		protected internal bool stored_Font()
		{
			return base.stored_Font();
		}
		
		protected internal Elrevia.Vcl.Controls.TImeMode ImeMode
		{
			get
			{
				return base.ImeMode;
			}
			set
			{
				base.ImeMode = value;
			}
		}
		
		protected internal string ImeName
		{
			[return: Elrevia.Vcl.Controls.TImeName]
			get
			{
				return base.ImeName;
			}
			[param: Elrevia.Vcl.Controls.TImeName]
			set
			{
				base.ImeName = value;
			}
		}
		
		protected internal byte IndicatorOffset
		{
			get
			{
				return FIndicatorOffset;
			}
		}
		
		protected internal byte LayoutLock
		{
			get
			{
				return FLayoutLock;
			}
		}
		
		protected internal TDBGridOptions Options
		{
			get
			{
				return FOptions;
			}
			set
			{
				SetOptions(value);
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
		
		protected internal new Elrevia.Vcl.Menus.TPopupMenu PopupMenu
		{
			get
			{
				return base.PopupMenu;
			}
			set
			{
				base.PopupMenu = value;
			}
		}
		
		protected internal bool ReadOnly
		{
			get
			{
				return FReadOnly;
			}
			set
			{
				FReadOnly = value;
			}
		}
		
		protected internal new int Row
		{
			get
			{
				return base.Row;
			}
			set
			{
				base.Row = value;
			}
		}
		
		protected internal TBookmarkList SelectedRows
		{
			get
			{
				return FBookmarks;
			}
		}
		
		protected internal Elrevia.Vcl.Graphics.TFont TitleFont
		{
			get
			{
				return FTitleFont;
			}
			set
			{
				SetTitleFont(value);
			}
		}
		
		protected internal byte UpdateLock
		{
			get
			{
				return FUpdateLock;
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal Elrevia.Vcl.Classes.TNotifyEvent get_OnColEnter()
		{
			return FOnColEnter;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnColEnter(Elrevia.Vcl.Classes.TNotifyEvent Value)
		{
			FOnColEnter = Value;
		}
		/// <summary>
		/// OnColEnter has a synchronized accessor method and is not available at design time
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		protected internal event Elrevia.Vcl.Classes.TNotifyEvent OnColEnter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				// Adding replaces whatever handler was set, so only one handler is held; removing
				// clears it only when it is the current one. The other events below work the same
				// way.
				set_OnColEnter(value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if (this.get_OnColEnter() == value)
					set_OnColEnter(null);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal Elrevia.Vcl.Classes.TNotifyEvent get_OnColExit()
		{
			return FOnColExit;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnColExit(Elrevia.Vcl.Classes.TNotifyEvent Value)
		{
			FOnColExit = Value;
		}
		/// <summary>
		/// OnColExit has a synchronized accessor method and is not available at design time
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		protected internal event Elrevia.Vcl.Classes.TNotifyEvent OnColExit
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnColExit(value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if (this.get_OnColExit() == value)
					set_OnColExit(null);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TDrawDataCellEvent get_OnDrawDataCell()
		{
			return FOnDrawDataCell;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnDrawDataCell(TDrawDataCellEvent Value)
		{
			FOnDrawDataCell = Value;
		}
		/// <summary>
		/// OnDrawDataCell has a synchronized accessor method and is not available at design time
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		protected internal event TDrawDataCellEvent OnDrawDataCell
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnDrawDataCell(value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if (this.get_OnDrawDataCell() == value)
					set_OnDrawDataCell(null);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TDrawColumnCellEvent get_OnDrawColumnCell()
		{
			return FOnDrawColumnCell;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnDrawColumnCell(TDrawColumnCellEvent Value)
		{
			FOnDrawColumnCell = Value;
		}
		/// <summary>
		/// OnDrawColumnCell has a synchronized accessor method and is not available at design time
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		protected internal event TDrawColumnCellEvent OnDrawColumnCell
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnDrawColumnCell(value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if (this.get_OnDrawColumnCell() == value)
					set_OnDrawColumnCell(null);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal Elrevia.Vcl.Classes.TNotifyEvent get_OnEditButtonClick()
		{
			return FOnEditButtonClick;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnEditButtonClick(Elrevia.Vcl.Classes.TNotifyEvent Value)
		{
			FOnEditButtonClick = Value;
		}
		/// <summary>
		/// OnEditButtonClick has a synchronized accessor method and is not available at design time
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		protected internal event Elrevia.Vcl.Classes.TNotifyEvent OnEditButtonClick
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnEditButtonClick(value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if (this.get_OnEditButtonClick() == value)
					set_OnEditButtonClick(null);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal Elrevia.Vcl.Grids.TMovedEvent get_OnColumnMoved()
		{
			return FOnColumnMoved;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnColumnMoved(Elrevia.Vcl.Grids.TMovedEvent Value)
		{
			FOnColumnMoved = Value;
		}
		/// <summary>
		/// OnColumnMoved has a synchronized accessor method and is not available at design time
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		protected internal event Elrevia.Vcl.Grids.TMovedEvent OnColumnMoved
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnColumnMoved(value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if (this.get_OnColumnMoved() == value)
					set_OnColumnMoved(null);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TDBGridClickEvent get_OnCellClick()
		{
			return FOnCellClick;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnCellClick(TDBGridClickEvent Value)
		{
			FOnCellClick = Value;
		}
		/// <summary>
		/// OnCellClick has a synchronized accessor method and is not available at design time
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		protected internal event TDBGridClickEvent OnCellClick
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnCellClick(value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if (this.get_OnCellClick() == value)
					set_OnCellClick(null);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TDBGridClickEvent get_OnTitleClick()
		{
			return FOnTitleClick;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnTitleClick(TDBGridClickEvent Value)
		{
			FOnTitleClick = Value;
		}
		/// <summary>
		/// OnTitleClick has a synchronized accessor method and is not available at design time
		/// </summary>
		[System.ComponentModel.BrowsableAttribute(false)]
		protected internal event TDBGridClickEvent OnTitleClick
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnTitleClick(value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if (this.get_OnTitleClick() == value)
					set_OnTitleClick(null);
			}
		}
		
		/// <summary>
		/// Repeated calls do nothing. Owned objects are freed and their fields set to null before
		/// the base disposal runs.
		/// </summary>
		public override void Dispose()
		{
			if (!Disposed_)
			{
				{
					object temp = FColumns; Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref temp); FColumns = temp as TDBGridColumns;
				}
				{
					object temp = FVisibleColumns; Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref temp); FVisibleColumns = temp as Elrevia.Vcl.Classes.TList;
				}
				{
					object temp = FDataLink; Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref temp); FDataLink = temp as TGridDataLink;
				}
				{
					object temp = FIndicators; Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref temp); FIndicators = temp as Elrevia.Vcl.Controls.TImageList;
				}
				{
					object temp = FTitleFont; Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref temp); FTitleFont = temp as Elrevia.Vcl.Graphics.TFont;
				}
				{
					object temp = FBookmarks; Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref temp); FBookmarks = temp as TBookmarkList;
				}
				base.Dispose();
				Unit.ReleaseBitmap();
				Disposed_ = true;
			}
		}
		
		/// <summary>
		/// Default drawing for use from a draw handler: a null field draws empty, left-aligned
		/// text.
		/// </summary>
		public void DefaultDrawDataCell([System.Runtime.InteropServices.In] Elrevia.Vcl.Types.TRect Rect, Elrevia.Vcl.Db.TField Field, Elrevia.Vcl.Grids.TGridDrawState State)
		{
			Elrevia.Vcl.Classes.TAlignment Alignment = Elrevia.Vcl.Classes.TAlignment.taLeftJustify;
			string Text = "";
			if (Field != null)
			{
				Alignment = Field.Alignment;
				Text = Field.DisplayText;
			}
			Unit.WriteText(Canvas, Rect, 2, 2, Text, Alignment, UseRightToLeftAlignmentForField(Field, Alignment));
		}
		
		public void DefaultDrawColumnCell([System.Runtime.InteropServices.In] Elrevia.Vcl.Types.TRect Rect, int DataCol, TColumn Column, Elrevia.Vcl.Grids.TGridDrawState State)
		{
			string Text = "";
			if (Column.Field != null)
				Text = Column.Field.DisplayText;
			Unit.WriteText(Canvas, Rect, 2, 2, Text, Column.Alignment, UseRightToLeftAlignmentForField(Column.Field, Column.Alignment));
		}
		
		/// <summary>
		/// After the base handling, a right button release over a data cell or a title opens that
		/// column's popup menu, if it has one and AutoPopup is set.
		/// </summary>
		public override void DefaultHandler(ref object Msg)
		{
			base.DefaultHandler(ref Msg);
			Elrevia.Vcl.Messages.TMessage Message;
			Message = Elrevia.Vcl.Messages.Unit.UnwrapMessage(Msg);
			if (Message.Msg == 517/*WM_RBUTTONUP*/)
			{
				Elrevia.Vcl.Menus.TPopupMenu _local_PopupMenu;
				Elrevia.Vcl.Messages.TWMMouse Msg_ = new Elrevia.Vcl.Messages.TWMMouse(Message);
				Elrevia.Vcl.Grids.TGridCoord Coord = MouseCoord(Msg_.XPos, Msg_.YPos);
				// Coordinates start at 0, so title rows count as well; the indicator column does
				// not.
				if ((Coord.X >= FIndicatorOffset) && (Coord.Y >= 0))
				{
					_local_PopupMenu = Columns[RawToDataColumn(Coord.X)].PopupMenu;
					if (_local_PopupMenu?.AutoPopup == true)
					{
						SendCancelMode(null);
						_local_PopupMenu.PopupComponent = this;
						Elrevia.Vcl.Types.TPoint Pos = ClientToScreen(Elrevia.Vcl.Windows.Unit.SmallPointToPoint(Msg_.Pos));
						_local_PopupMenu.Popup(Pos.X, Pos.Y);
						Msg_.Result = 1;
					}
				}
			}
		}
		
		/// <summary>
		/// Actions are handled by the data link, and fail when there is no link.
		/// </summary>
		public override bool ExecuteAction(Elrevia.Vcl.Classes.TBasicAction Action)
		{
			return (DataLink != null) && DataLink.ExecuteAction(Action);
		}
		
		/// <summary>
		/// Opens a floating grid that shows a nested dataset field; other fields do nothing.
		/// </summary>
		public virtual void ShowPopupEditor(TColumn Column, int X = int.MinValue, int Y = int.MinValue)
		{
			if (Column.Field != null && (Column.Field is Elrevia.Vcl.Db.TDataSetField))
			{
				TCustomDBGrid EditGrid;
				int I;
				Elrevia.Vcl.Controls.TControl Owner;
				Elrevia.Vcl.Types.TRect R = default(Elrevia.Vcl.Types.TRect);
				// An owned grid already bound to the same nested dataset and able to focus is
				// shown and focused instead of creating another one.
				for (I = 0; I <= Elrevia.Vcl.Classes.TComponentHelper.get_ComponentCount(this)-1; I++)
				{
					if (Elrevia.Vcl.Classes.TComponentHelper.get_Components(this, I) is TCustomDBGrid)
					{
						EditGrid = Elrevia.Vcl.Classes.TComponentHelper.get_Components(this, I) as TCustomDBGrid;
						if ((EditGrid.DataSource != null) && object.Equals(EditGrid.DataSource.DataSet, (Column.Field as Elrevia.Vcl.Db.TDataSetField).NestedDataSet)
						  && EditGrid.CanFocus())
						{
							EditGrid.Parent.Show();
							EditGrid.SetFocus();
							return;
						}
					}
				}
				// The new grid is an instance of this grid's own class, owned by this grid; the
				// data source is owned by the new grid.
				EditGrid = ((object)ClassType() as TCustomDBGrid.DBGridClassRef).CreateInstance(this) as TCustomDBGrid;
				try
				{
					Elrevia.Vcl.Db.TDataSource S = new Elrevia.Vcl.Db.TDataSource(EditGrid);
					S.DataSet = (Column.Field as Elrevia.Vcl.Db.TDataSetField).NestedDataSet;
					S.DataSet.CheckBrowseMode();
					EditGrid.DataSource = S;
					EditGrid.Columns.State = Columns.State;
					EditGrid.Columns[0].Expanded = true;
					EditGrid.Visible = false;
					EditGrid.FloatingDockSiteClass = Elrevia.Vcl.Forms.TCustomDockForm.CustomDockFormClassRef.Instance;
					// The float is placed at X,Y when given, otherwise at the bottom-right corner
					// of the current cell, with this grid's width and height.
					Elrevia.Vcl.Types.TPoint P = ClientToScreen(CellRect(Col, Row).BottomRight);
					if (X > int.MinValue)
						R.Left = X;
					else R.Left = P.X;
					if (Y > int.MinValue) 
						R.Top = Y;
					else R.Top = P.Y;
					R.Right = R.Left + Width;
					R.Bottom = R.Top + Height;
					EditGrid.ManualFloat(R);
					EditGrid.Parent.BiDiMode = BiDiMode;
					// Its width fits the columns when they need less than half the screen,
					// otherwise a quarter of the screen; the height is always a quarter of the
					// screen.
					I = EditGrid.CellRect(EditGrid.ColCount - 1, 0).Right;
					if (I > 0 && I < Elrevia.Vcl.Forms.Unit.Screen.Width / 2)
						EditGrid.Parent.ClientWidth = I;
					else
						EditGrid.Parent.Width = Elrevia.Vcl.Forms.Unit.Screen.Width / 4;
					EditGrid.Parent.Height = Elrevia.Vcl.Forms.Unit.Screen.Height / 4;
					EditGrid.Align = Elrevia.Vcl.Controls.TAlign.alClient;
					EditGrid.DragKind = Elrevia.Vcl.Controls.TDragKind.dkDock;
					EditGrid.Color = Color;
					EditGrid.Ctl3D = Ctl3D;
					EditGrid.Cursor = Cursor;
					EditGrid.Enabled = Enabled;
					EditGrid.FixedColor = FixedColor;
					EditGrid.Font = Font;
					EditGrid.HelpContext = HelpContext;
					EditGrid.ImeMode = ImeMode;
					EditGrid.ImeName = ImeName;
					EditGrid.Options = Options;
					// The popup menu comes from the nearest grid, starting with this one and going
					// up the parent chain, that has one.
					Owner = this;
					while (Owner != null && (!(Owner is TCustomDBGrid) || (Owner as TCustomDBGrid).PopupMenu == null))
							Owner = Owner.Parent;
					if (Owner != null) 
						EditGrid.PopupMenu = (Owner as TCustomDBGrid).PopupMenu;
					EditGrid.TitleFont = TitleFont;
					EditGrid.Visible = true;
					EditGrid.Parent.Show();
				}
				catch
				{
					// If setup fails, the new grid is freed and the exception is rethrown.
					EditGrid.Free();
					throw;
				}
			}
		}
		
		public override bool UpdateAction(Elrevia.Vcl.Classes.TBasicAction Action)
		{
			return (DataLink != null) && DataLink.UpdateAction(Action);
		}
		
		/// <summary>
		/// True when the link maps the field index to a field.
		/// </summary>
		public bool ValidFieldIndex(int FieldIndex)
		{
			return DataLink.GetMappedIndex(FieldIndex) >= 0;
		}
		
		[System.ComponentModel.BrowsableAttribute(false)]
		public bool EditorMode
		{
			get
			{
				return base.EditorMode;
			}
			set
			{
				base.EditorMode = value;
			}
		}
		
		[System.ComponentModel.BrowsableAttribute(false)]
		public int FieldCount
		{
			get
			{
				return GetFieldCount();
			}
		}
		
		public Elrevia.Vcl.Db.TField get_Fields(int FieldIndex)
		{
			return GetFields(FieldIndex);
		}
		
		[System.ComponentModel.BrowsableAttribute(false)]
		public Elrevia.Vcl.Db.TField SelectedField
		{
			get
			{
				return GetSelectedField();
			}
			set
			{
				SetSelectedField(value);
			}
		}
		
		[System.ComponentModel.BrowsableAttribute(false)]
		public int SelectedIndex
		{
			get
			{
				return GetSelectedIndex();
			}
			set
			{
				SetSelectedIndex(value);
			}
		}
		
		[System.ComponentModel.BrowsableAttribute(false)]
		public Elrevia.Vcl.Db.TDataSource DataSource
		{
			get
			{
				return GetDataSource();
			}
			set
			{
				SetDataSource(value);
			}
		}
		
		/// <summary>
		/// Runs the unit's static initialization before this class is used.
		/// </summary>
		static TCustomDBGrid()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		
		/// <summary>
		/// Tests the link's current record; DrawCell has moved ActiveRecord to the painted row
		/// before calling.
		/// </summary>
		private static bool InMultiSelectBookmark(TCustomDBGrid Self)
		{
			int Index = 0;
			return (Self.Options & TDBGridOptions.dgMultiSelect) != 0 && Self.DataLink.Active && Self.FBookmarks.Find(Self.DataLink.DataSource.DataSet.Bookmark, ref Index);
		}
		
		/// <summary>
		/// Paints a title cell for its master column, whose rectangle can span several columns;
		/// with no master the cell is only filled.
		/// </summary>
		private static void DrawTitleCell(ref GridCellInfo Info, TCustomDBGrid Self, int ACol, int ARow, TColumn Column, ref Elrevia.Vcl.Grids.TGridDrawState AState)
		{
			TColumn MasterCol = null;
			int Offs;
			int SavedDC;
			bool R2L;
			Elrevia.Vcl.Types.TRect MasterRect;
			MasterRect = Self.CalcTitleRect(Column, ARow, ref MasterCol);
			if (MasterCol == null)
			{
				Self.Canvas.FillRect(Info.ARect);
			}
			else
			{
				Self.Canvas.Font = MasterCol.Title.Font;
				Self.Canvas.Brush.Color = MasterCol.Title.Color;
				if ((Self.Options & (TDBGridOptions.dgColLines | TDBGridOptions.dgRowLines)) == (TDBGridOptions.dgColLines | TDBGridOptions.dgRowLines))
					Elrevia.Vcl.Windows.Unit.InflateRect(ref MasterRect, -1, -1);
				Elrevia.Vcl.Types.TRect R = MasterRect;
				Offs = Elrevia.Vcl.Windows.Unit.GetSystemMetrics(21/*SM_CXHSCROLL*/);
				// Masters wider than a scroll-bar width that can expand get an arrow button in the
				// trailing strip, and the caption keeps the rest.
				if (R.Right - R.Left > Offs && MasterCol.Expandable)
				{
					R.Right = R.Right - Offs;
					Elrevia.Vcl.Types.TRect ER = MasterRect;
					ER.Left = R.Right;
					SavedDC = Elrevia.Vcl.Windows.Unit.SaveDC(Self.Canvas.Handle);
					try
					{
						Self.Canvas.FillRect(ER);
						Elrevia.Vcl.Windows.Unit.InflateRect(ref ER, -1, -1);
						// Clipping to the strip shrunk by one pixel keeps the arrow from painting
						// over the cell border; right-to-left widens the strip to place the arrow.
						Elrevia.Vcl.Windows.Unit.IntersectClipRect(Self.Canvas.Handle,
						  ER.Left, ER.Top, ER.Right, ER.Bottom);
						Elrevia.Vcl.Windows.Unit.InflateRect(ref ER, 1, 1);
						R2L = Self.Canvas.CanvasOrientation == Elrevia.Vcl.Graphics.TCanvasOrientation.coRightToLeft;
						if (R2L)
							ER.Right += Elrevia.Vcl.Windows.Unit.GetSystemMetrics(21/*SM_CXHSCROLL*/) + 4;
						// The arrow style is picked from a table by canvas orientation and
						// expanded state.
						Elrevia.Vcl.Windows.Unit.DrawFrameControl(Self.Canvas.Handle, ref ER, 3u /*DFC_SCROLL*/,
						  (uint)(ScrollArrowTable.ScrollArrows[R2L ? 1 : 0, MasterCol.Expanded ? 1 : 0] | 0x4000 /*DFCS_ADJUSTRECT*/));
					}
					finally
					{
						Elrevia.Vcl.Windows.Unit.RestoreDC(Self.Canvas.Handle, SavedDC);
					}
				}
				TColumnTitle Title = MasterCol.Title;
				Unit.WriteText(Self.Canvas, R, Info.FrameOffs, Info.FrameOffs,
				  Title.Caption, Title.Alignment,
				  Self.IsRightToLeft());
				if ((Self.Options & (TDBGridOptions.dgColLines | TDBGridOptions.dgRowLines)) == (TDBGridOptions.dgColLines | TDBGridOptions.dgRowLines))
				{
					Elrevia.Vcl.Windows.Unit.InflateRect(ref MasterRect, 1, 1);
					Elrevia.Vcl.Windows.Unit.DrawEdge(Self.Canvas.Handle, ref MasterRect,
					  4u /*BDR_RAISEDINNER*/,
					  12u /*BF_BOTTOMRIGHT*/);
					Elrevia.Vcl.Windows.Unit.DrawEdge(Self.Canvas.Handle, ref MasterRect,
					  4u /*BDR_RAISEDINNER*/,
					  3u /*BF_TOPLEFT*/);
				}
				// Clearing gdFixed tells DrawCell that the edge was already drawn here.
				AState &= ~Elrevia.Vcl.Grids.TGridDrawState.gdFixed;
			}
		}
		
		/// <summary>
		/// Clears the multi-selection and ends range selection, but only when dgMultiSelect is on.
		/// </summary>
		private static void ClearSelection(TCustomDBGrid Self)
		{
			if ((Self.Options & TDBGridOptions.dgMultiSelect) != 0)
			{
				Self.FBookmarks.Clear();
				Self.FSelecting = false;
			}
		}
		
		/// <summary>
		/// Moves one record in Direction, extending, shrinking or clearing the multi-selection, all
		/// under an update lock.
		/// </summary>
		private static void SelectNextRow(ref KeyState State, TCustomDBGrid Self, bool Select, int Direction)
		{
			bool ChangeAnchor = false;
			Self.BeginUpdate();
			try
			{
				// When Shift is down and Select is true, the range grows; in every other case the
				// selection is cleared.
				if ((Self.Options & TDBGridOptions.dgMultiSelect) != 0 && Self.FDataLink.Active)
					if (Select && (State.Shift & Elrevia.Vcl.Classes.TShiftState.ssShift) != 0)
						if (!Self.FSelecting)
						{
							// First extending step: the anchor is the current row, which becomes
							// selected.
							Self.FSelectionAnchor = Self.FBookmarks.CurrentRow();
							Self.FBookmarks.CurrentRowSelected = true;
							Self.FSelecting = true;
							ChangeAnchor = true;
						}
						else
						{
							// If the current row lies on the far side of the anchor from the
							// direction of travel, the range is shrinking: that row is deselected
							// and the new one is not selected. Example: anchor at row 5, current
							// row 3, Down: 3 is before 5, Compare returns -1 = -Direction, so row
							// 3 is deselected.
							TBookmarkList Bookmarks = Self.FBookmarks;
							ChangeAnchor = !(Bookmarks.Compare(Bookmarks.CurrentRow(),
							  Self.FSelectionAnchor) == -Direction);
							if (!ChangeAnchor)
								Bookmarks.CurrentRowSelected = false;
						}
					else
						ClearSelection(Self);
				Self.FDataLink.MoveBy(Direction);
				if (ChangeAnchor)
					Self.FBookmarks.CurrentRowSelected = true;
			}
			finally
			{
				Self.EndUpdate();
			}
		}
		
		/// <summary>
		/// Moves down. An untouched inserted record is cancelled instead, unless the link is at
		/// EOF, in which case nothing happens.
		/// </summary>
		private static void DownOrInsert(ref KeyState State, TCustomDBGrid Self, bool Select)
		{
			Elrevia.Vcl.Db.TDataSet DataSet = Self.FDataLink.DataSet;
			if (DataSet.State == Elrevia.Vcl.Db.TDataSetState.dsInsert && !DataSet.Modified && !Self.FDataLink.FModified)
			{
				if (Self.FDataLink.Eof)
					return;
				else
					DataSet.Cancel();
			}
			else SelectNextRow(ref State, Self, Select, 1);
			// Reaching EOF on an editable grid appends a new record, so Down on the last row
			// starts a new one.
			if (Self.FDataLink.Eof && DataSet.CanModify && !Self.ReadOnly &&
			  (Self.Options & TDBGridOptions.dgEditing) != 0)
				DataSet.Append();
		}
		
		/// <summary>
		/// Up from an untouched record inserted at EOF cancels it; otherwise moves up one record.
		/// </summary>
		private static void UpOrDelete(ref KeyState State, TCustomDBGrid Self, bool Select)
		{
			Elrevia.Vcl.Db.TDataSet DataSet = Self.FDataLink.DataSet;
			if (DataSet.State == Elrevia.Vcl.Db.TDataSetState.dsInsert && !DataSet.Modified && Self.FDataLink.Eof && !Self.FDataLink.FModified)
				DataSet.Cancel();
			else
				SelectNextRow(ref State, Self, Select, -1);
		}
		
		/// <summary>
		/// Tab navigation. Going past the last column moves down one record and continues from the
		/// first data column; going before the first moves up one record and continues from the
		/// right end.
		/// </summary>
		private static void MoveAcrossCell(ref KeyState State, TCustomDBGrid Self, bool GoForward)
		{
			int Origin, STart;
			Origin = Self.Col;
			STart = Origin;
			Self.BeginUpdate();
			try
			{
				do
				{
					if (GoForward)
						Origin++;
					else
						Origin--;
					// Columns without a tab stop are skipped; the loop stops without moving if it
					// comes back to the start column.
					if (Origin >= Self.ColCount)
					{
						DownOrInsert(ref State, Self, false);
						Origin = Self.FIndicatorOffset;
					}
					else
						if (Origin < Self.FIndicatorOffset)
					{
						UpOrDelete(ref State, Self, false);
						Origin = Self.ColCount - Self.FIndicatorOffset;
					}
					if (Origin == STart)
						return;
				}
				while (!Self.get_TabStops(Origin));
				Self.MoveCol(Origin, 0);
			}
			finally
			{
				Self.EndUpdate();
			}
		}
		
		/// <summary>
		/// Without dgConfirmDelete the deletion goes ahead. Otherwise it goes ahead unless the
		/// dialog returns Cancel, and the question is worded for several records when more than one
		/// row is selected.
		/// </summary>
		private static bool ConfirmDelete(TCustomDBGrid Self)
		{
			string S;
			if (Self.FBookmarks.Count > 1)
				S = Elrevia.Delphi.System.Unit.LoadResString(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDeleteMultipleRecordsQuestion");
			else
				S = Elrevia.Delphi.System.Unit.LoadResString(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDeleteRecordQuestion");
			return (Self.Options & TDBGridOptions.dgConfirmDelete) == 0 || Elrevia.Vcl.Dialogs.Unit.MessageDlg(S, Elrevia.Vcl.Dialogs.TMsgDlgType.mtConfirmation, Elrevia.Vcl.Dialogs.TMsgDlgButtons.mbOK | Elrevia.Vcl.Dialogs.TMsgDlgButtons.mbCancel, 0) != 2 /*mrCancel*/;
		}
		
		/// <summary>
		/// Linear search of the link's mapped fields; a null field is never found.
		/// </summary>
		private static bool ActiveFieldInSelectList(TCustomDBGrid Self, Elrevia.Vcl.Db.TField F)
		{
			bool Result = false;
			if (F != null)
			{
				for (int I = 0; I <= Self.FDataLink.FieldCount-1; I++)
				{
					if (object.Equals(Self.FDataLink[I], F))
					{
						Result = true;
						break;
					}
				}
			}
			return Result;
		}
		
		/// <summary>
		/// When an added, non-stored column is followed by a stored one, every non-stored column is
		/// freed. Example: stored, added, stored frees the added one; stored, stored, added keeps
		/// it.
		/// </summary>
		private static void InternalRemoveStoredAdders(TCustomDBGrid Self)
		{
			TColumn Column;
			bool Found = false;
			for (int I = 0; I <= Self.FColumns.Count-1; I++)
			{
				if (!Self.FColumns[I].IsStored)
					Found = true;
				else
					if (Found)
				{
					for (int J = Self.FColumns.Count-1; J >= 0; J--) 
					{
						Column = Self.FColumns[J];
						if (!Column.IsStored)
							Column.Free();
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// In default state the columns are rebuilt to mirror the link's fields in link order.
		/// </summary>
		private static void CheckDefaultColumns(TCustomDBGrid Self)
		{
			Elrevia.Vcl.Db.TField Field;
			if (Self.FColumns.State == TDBGridColumnsState.csDefault)
			{
				int J;
				TColumn Column;
				int N;
				// An inactive link with default fields drops every column; otherwise columns whose
				// field is gone from the link are freed, walking backward because freeing removes
				// them.
				if (!Self.FDataLink.Active && Self.FDataLink.DefaultFields)
					Self.FColumns.Clear();
				else
					for (int K = Self.FColumns.Count-1; K >= 0; K--) 
					{
						Column = Self.FColumns[K];
						if (Column.Field == null || !ActiveFieldInSelectList(Self, Column.Field))
							Column.Free();
					}
				// With no fields and no columns, one empty column is still created so the grid has
				// a data column.
				N = Self.FDataLink.FieldCount;
				if (N == 0 && Self.FColumns.Count == 0)
					N++;
				for (int I = 0; I <= N-1; I++)
				{
					Field = Self.FDataLink[I];
					if (Field != null)
					{
						J = I;
						while (J < Self.FColumns.Count && !object.Equals(Self.FColumns[J].Field, Field))
							J++;
						if (J < Self.FColumns.Count)
							Column = Self.FColumns[J];
						else
						{
							Column = Self.FColumns.InternalAdd();
							Column.Field = Field;
						}
					}
					else Column = Self.FColumns.InternalAdd();
					Column.Index = I;
				}
			}
			else
				for (int I = 0; I <= Self.FColumns.Count-1; I++)
				{
					// In customized state each column is detached from its field.
					Self.FColumns[I].Field = null;
				}
		}
		
		/// <summary>
		/// Sets the data row height and the title row heights from font metrics. Without a window
		/// handle it borrows the screen's device context, which is handed back in finally.
		/// </summary>
		private static void AdjustRowHeights(TCustomDBGrid Self)
		{
			int I;
			bool DC = !Self.HandleAllocated();
			if (DC) 
				Self.Canvas.Handle = Elrevia.Vcl.Windows.Unit.GetDC(0);
			int[] TitleHeights = null;
			uint SaveHandle;
			try
			{
				Self.Canvas.Font = Self.Font;
				// Data row height = text height of a sample string + 3, plus the grid line width
				// when row lines are on.
				int Height = Self.Canvas.TextHeight("Wg") + 3;
				if ((Self.Options & TDBGridOptions.dgRowLines) != 0)
					Height += Self.GridLineWidth;
				Self.DefaultRowHeight = Height;
				int ExpandButtonHeight = Elrevia.Vcl.Windows.Unit.GetSystemMetrics(3);
				if ((Self.Options & TDBGridOptions.dgTitles) != 0)
				{
					// One slot per title depth. Each column's title font sets the height for its
					// depth (+4), raised to the expand button height for expandable columns; the
					// largest value per depth wins.
					System.Array.Resize(ref TitleHeights, (int)(Self.FTitleOffset + 1));
					for (int J = 0; J <= Self.FColumns.Count - 1; J ++)
					{
						Self.Canvas.Font = Self.FColumns[J].Title.Font;
						I = Self.FColumns[J].Depth();
						if (I <= (TitleHeights != null ? TitleHeights.Length : 0) - 1)
						{
							int CurHeight = Self.Canvas.TextHeight("Wg") + 4;
							if (Self.FColumns[J].Expandable && ExpandButtonHeight > CurHeight)
								CurHeight = ExpandButtonHeight;
							TitleHeights[I] = Elrevia.Vcl.Math.Unit.Max(CurHeight, TitleHeights[I]);
						}
					}
					// If no column set the first title row, the title font is used for it.
					if (TitleHeights[0] == 0)
					{
						Self.Canvas.Font = Self.FTitleFont;
						TitleHeights[0] = Self.Canvas.TextHeight("Wg") + 4;
					}
					// The first FTitleOffset slots become the heights of the title rows.
					for (int J = 0; J <= (TitleHeights != null ? TitleHeights.Length : 0) - 1 - 1; J ++)
						Self.set_RowHeights(J, TitleHeights[J]);
				}
			}
			finally
			{
				// The canvas handle is detached before the borrowed context is released.
				if (DC)
				{
					SaveHandle = Self.Canvas.Handle;
					Self.Canvas.Handle = 0;
					Elrevia.Vcl.Windows.Unit.ReleaseDC(0, SaveHandle);
				}
			}
		}
		
		/// <summary>
		/// Class reference for this grid type, registered under the base grid's reference;
		/// ShowPopupEditor casts the runtime class to it to create a grid of the same class.
		/// </summary>
		[System.CLSCompliantAttribute(false)]
		[System.Runtime.InteropServices.ComVisibleAttribute(false)]
		public class DBGridClassRef : Elrevia.Vcl.Grids.TCustomGrid.GridClassRegistration
		{
			public static new TCustomDBGrid.DBGridClassRef Instance;
			
			public DBGridClassRef()
			{
				FInstanceTypeHandle = typeof(TCustomDBGrid).TypeHandle;
				FClassParent = Elrevia.Vcl.Grids.TCustomGrid.GridClassRegistration.Instance;
			}
			
			static DBGridClassRef()
			{
				Instance = new TCustomDBGrid.DBGridClassRef();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TCustomDBGrid).TypeHandle);
			}
			
			/// <summary>
			/// Creates a grid with the given owner.
			/// </summary>
			public override object CreateInstance(System.ComponentModel.Component AOwner)
			{
				return new TCustomDBGrid(AOwner);
			}
		}
	}
}
