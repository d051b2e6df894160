/*
 * A grid column that binds to a dataset field by name and works out each display setting
 * (alignment, color, font, IME mode and name, read-only, width) from either an explicitly set
 * value or a default taken from the field or the owning grid. The FAssignedValues bit set records
 * which settings were set explicitly: getters consult it, the Is...Stored and stored_ methods use
 * it to decide persistence, and RestoreDefaults clears it. Columns form a parent/child hierarchy
 * found by matching each field's ParentField against earlier columns. Visibility, showing state,
 * depth and width all walk that chain. Setters report through Changed, passing true when other
 * columns' layout is affected.
 */
using System.ComponentModel;

namespace Elrevia.Vcl.DBGrids
{
	public partial class TColumn : Elrevia.Vcl.Classes.TCollectionItem
	{
		/// <summary>
		/// Metaclass object for TColumn: it records TColumn's type handle and the parent metaclass
		/// (aqh), holds one shared Instance, and builds new columns through CreateColumn.
		/// </summary>
		[System.CLSCompliant(false)]
		[System.Runtime.InteropServices.ComVisible(false)]
		public class ColumnClassInfo : Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass
		{
			public ColumnClassInfo()
			{
				this.FInstanceTypeHandle = typeof(Elrevia.Vcl.DBGrids.TColumn).TypeHandle;
				this.FClassParent = Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass.aqh;
			}

			/// <summary>
			/// Creates the shared Instance and then forces TColumn's static constructor to run, so
			/// TColumn's class initialization has happened before the metaclass is used.
			/// </summary>
			static ColumnClassInfo()
			{
				Instance = new TColumn.ColumnClassInfo();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(
					typeof(Elrevia.Vcl.DBGrids.TColumn).TypeHandle);
			}

			public static TColumn.ColumnClassInfo Instance;

			/// <summary>
			/// Virtual, so a derived metaclass can override it and return a derived column for the
			/// same collection.
			/// </summary>
			public virtual object CreateColumn(
				Elrevia.Vcl.Classes.TCollection Collection)
			{
				return new TColumn(Collection);
			}
		}

		/// <summary>
		/// Cached field; GetField resolves it lazily from FFieldName and it stays null until a
		/// lookup succeeds.
		/// </summary>
		internal Elrevia.Vcl.Db.TField FField;

		internal string FFieldName;

		internal Elrevia.Vcl.Graphics.TColor FColor;

		internal int FWidth;

		internal Elrevia.Vcl.DBGrids.TColumnTitle FTitle;

		internal Elrevia.Vcl.Graphics.TFont FFont;

		internal Elrevia.Vcl.Controls.TImeMode FImeMode;

		internal string FImeName;

		internal Elrevia.Vcl.Classes.TStrings FPickList;

		internal Elrevia.Vcl.Menus.TPopupMenu FPopupMenu;

		internal uint FDropDownRows;

		internal Elrevia.Vcl.DBGrids.TColumnButtonStyle FButtonStyle;

		internal Elrevia.Vcl.Classes.TAlignment FAlignment;

		internal bool FReadonly;

		/// <summary>
		/// One bit per explicitly set property; a clear bit makes the matching getter return the
		/// Default... value instead of the stored field.
		/// </summary>
		internal Elrevia.Vcl.DBGrids.TColumnValues FAssignedValues;

		internal bool FVisible;

		internal bool FExpanded;

		/// <summary>
		/// Backing store of IsStored; when false, SetField resets defaults, and SetIndex takes its
		/// field-reordering branch.
		/// </summary>
		internal bool FStored;

		static TColumn()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(
				typeof(Elrevia.Vcl.DBGrids.Unit).TypeHandle);
		}

		/// <summary>
		/// AllItems is passed as true by visibility, expansion and RestoreDefaults (when a custom
		/// font is dropped), because those can change how other columns show.
		/// </summary>
		protected internal void Changed(
			bool AllItems)
		{
			base.Changed(AllItems);
		}

		protected internal virtual Elrevia.Vcl.DBGrids.TColumnTitle CreateTitle()
		{
			return new Elrevia.Vcl.DBGrids.TColumnTitle(this);
		}

		/// <summary>
		/// A grid exists only when the owning collection is a TDBGridColumns; otherwise this
		/// returns null and every Default... method falls back to a fixed or local value.
		/// </summary>
		protected internal Elrevia.Vcl.DBGrids.TCustomDBGrid GetGrid()
		{
			if (this.Collection != null && this.Collection is Elrevia.Vcl.DBGrids.TDBGridColumns)
			{
				return (this.Collection as Elrevia.Vcl.DBGrids.TDBGridColumns).Grid;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Guarded by Disposed_, so a second call does nothing. Each owned object goes through an
		/// object local because FreeAndNil takes it by ref, and the result is cast back so the
		/// field ends up null.
		/// </summary>
		public override void Dispose()
		{
			bool arg_10_0 = this.Disposed_;
			if (!arg_10_0)
			{
				object obj = this.FTitle;
				Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref obj);
				this.FTitle = (obj as Elrevia.Vcl.DBGrids.TColumnTitle);
				object obj2 = this.FFont;
				Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref obj2);
				this.FFont = (obj2 as Elrevia.Vcl.Graphics.TFont);
				object obj3 = this.FPickList;
				Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref obj3);
				this.FPickList = (obj3 as Elrevia.Vcl.Classes.TStrings);
				base.Dispose();
				this.Disposed_ = true;
				return;
			}
		}

		/// <summary>
		/// Uses the field name unless bgv reports it equal to the empty string, in which case the
		/// base display name is used.
		/// </summary>
		protected internal override string GetDisplayName()
		{
			string Result = this.FFieldName;
			if (Elrevia.Delphi.System.Unit.bgv(Result, "") == 0)
			{
				Result = base.GetDisplayName();
			}
			return Result;
		}

		/// <summary>
		/// If cvAlignment is clear, the value follows DefaultAlignment: the field's own alignment,
		/// or taLeftJustify when no field resolves.
		/// </summary>
		internal Elrevia.Vcl.Classes.TAlignment GetAlignment()
		{
			Elrevia.Vcl.Classes.TAlignment Result;
			if ((this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvAlignment) != 0)
			{
				Result = this.FAlignment;
			}
			else
			{
				Result = this.DefaultAlignment();
			}
			return Result;
		}

		internal Elrevia.Vcl.Graphics.TColor GetColor()
		{
			Elrevia.Vcl.Graphics.TColor Result;
			if ((this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvColor) != 0)
			{
				Result = this.FColor;
			}
			else
			{
				Result = this.DefaultColor();
			}
			return Result;
		}

		/// <summary>
		/// Reads false on any column whose field is not expandable, even if FExpanded was set, for
		/// example by Assign.
		/// </summary>
		internal bool GetExpanded()
		{
			return this.FExpanded && this.Expandable;
		}

		/// <summary>
		/// Attempts the lookup only while nothing is cached, the name is non-empty, the grid has a
		/// dataset, and that dataset is active or not using default fields. The result goes through
		/// SetField, so free-notification and name normalization apply. A failed lookup leaves
		/// FField null, and the next call tries again.
		/// </summary>
		internal Elrevia.Vcl.Db.TField GetField()
		{
			Elrevia.Vcl.DBGrids.TCustomDBGrid Grid = this.GetGrid();
			if (this.FField == null)
			{
				string Value = this.FFieldName;
				if (!string.IsNullOrEmpty(Value) && Grid != null && Grid.DataLink.DataSet != null)
				{
					Elrevia.Vcl.Db.TDataSet DataSet = Grid.DataLink.DataSet;
					if (DataSet.Active || !DataSet.DefaultFields)
					{
						this.SetField(DataSet.FindField(this.FieldName));
					}
				}
			}
			return this.FField;
		}

		internal Elrevia.Vcl.Graphics.TFont GetFont()
		{
			// Copies the default font only when no custom font is assigned and the handles differ.
			// OnChange is detached during Assign so FontChanged does not fire and wrongly set
			// cvFont.
			if ((this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvFont) == 0 && this.FFont.Handle != this.DefaultFont().Handle)
			{
				Elrevia.Vcl.Classes.TNotifyEvent OnChange = this.FFont.OnChange;
				this.FFont.OnChange = null;
				this.FFont.Assign(this.DefaultFont());
				this.FFont.OnChange = OnChange;
			}
			return this.FFont;
		}

		internal Elrevia.Vcl.Controls.TImeMode GetImeMode()
		{
			Elrevia.Vcl.Controls.TImeMode Result;
			if ((this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvImeMode) != 0)
			{
				Result = this.FImeMode;
			}
			else
			{
				Result = this.DefaultImeMode();
			}
			return Result;
		}

		[return: Elrevia.Vcl.Controls.TImeName]
		internal string GetImeName()
		{
			string Result;
			if ((this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvImeName) != 0)
			{
				Result = this.FImeName;
			}
			else
			{
				Result = this.DefaultImeName();
			}
			return Result;
		}

		/// <summary>
		/// Scans backward from the previous index and returns the nearest column whose Field equals
		/// this field's ParentField. Example: at index 3 with the parent field bound at index 1, it
		/// checks 2, then 1, and returns column 1. Returns null at index 0 or when there is no
		/// field, ParentField or collection.
		/// </summary>
		internal Elrevia.Vcl.DBGrids.TColumn GetParentColumn()
		{
			Elrevia.Vcl.DBGrids.TColumn Result = null;
			Elrevia.Vcl.Db.TField Field = this.Field;
			if (Field != null && Field.ParentField != null && this.Collection != null)
			{
				int I = this.Index - 1;
				if (I >= 0)
				{
					do
					{
						Elrevia.Vcl.DBGrids.TColumn Column = this.Collection[I] as Elrevia.Vcl.DBGrids.TColumn;
						if (object.Equals(Field.ParentField, Column.Field))
						{
							Result = Column;
							break;
						}
						else
						{
							I--;
						}
					}
					while (I != -1);
				}
			}
			return Result;
		}

		/// <summary>
		/// Created on first read, so the PickList getter never returns null.
		/// </summary>
		internal Elrevia.Vcl.Classes.TStrings GetPickList()
		{
			if (this.FPickList == null)
			{
				this.FPickList = new Elrevia.Vcl.Classes.TStringList();
			}
			return this.FPickList;
		}

		internal bool GetReadOnly()
		{
			bool Result;
			if ((this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvReadOnly) != 0)
			{
				Result = this.FReadonly;
			}
			else
			{
				Result = this.DefaultReadOnly();
			}
			return Result;
		}

		/// <summary>
		/// After the first step, the loop keeps climbing while each parent is expanded. The column
		/// shows only if the climb runs off the top (P null), meaning every ancestor is expanded. A
		/// collapsed ancestor stops the loop with P non-null, which gives false.
		/// </summary>
		internal bool GetShowing()
		{
			bool Result = !this.Expanded && this.Visible;
			if (Result)
			{
				Elrevia.Vcl.DBGrids.TColumn P = this;
				do
				{
					P = P.ParentColumn;
				}
				while (P != null && P.Expanded);
				Result = (P == null);
			}
			return Result;
		}

		/// <summary>
		/// A column that is not showing reports -1 whatever width was stored.
		/// </summary>
		internal int GetWidth()
		{
			int Result;
			if (!this.Showing)
			{
				Result = -1;
			}
			else
			{
				if ((this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvWidth) != 0)
				{
					Result = this.FWidth;
				}
				else
				{
					Result = this.DefaultWidth();
				}
			}
			return Result;
		}

		/// <summary>
		/// Recurses up the parent chain, so hiding any ancestor hides every descendant.
		/// </summary>
		internal bool GetVisible()
		{
			bool Result = this.FVisible;
			if (Result)
			{
				Elrevia.Vcl.DBGrids.TColumn ParentColumn = this.ParentColumn;
				Result = ParentColumn == null || ParentColumn.Visible;
			}
			return Result;
		}

		/// <summary>
		/// A value counts as stored only when it was assigned and differs from the current default;
		/// an assigned value equal to the default is not persisted. The font check, by contrast,
		/// tests only the flag.
		/// </summary>
		internal bool IsAlignmentStored()
		{
			return (this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvAlignment) != 0 && this.FAlignment != this.DefaultAlignment();
		}

		internal bool IsColorStored()
		{
			return (this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvColor) != 0 && this.FColor != this.DefaultColor();
		}

		internal bool IsFontStored()
		{
			return (this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvFont) != 0;
		}

		internal bool IsImeModeStored()
		{
			return (this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvImeMode) != 0 && this.FImeMode != this.DefaultImeMode();
		}

		internal bool IsImeNameStored()
		{
			return (this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvImeName) != 0 && Elrevia.Delphi.System.Unit.bgv(this.FImeName, this.DefaultImeName()) != 0;
		}

		internal bool IsReadOnlyStored()
		{
			return (this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvReadOnly) != 0 && this.FReadonly != this.DefaultReadOnly();
		}

		internal bool IsWidthStored()
		{
			return (this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvWidth) != 0 && this.FWidth != this.DefaultWidth();
		}

		internal void SetButtonStyle(
			Elrevia.Vcl.DBGrids.TColumnButtonStyle Value)
		{
			if (Value != this.FButtonStyle)
			{
				this.FButtonStyle = Value;
				this.Changed(false);
			}
		}

		/// <summary>
		/// Notes whether the grid's selected column was showing before the change. Changed(true) is
		/// needed because expanding or collapsing alters which child columns show. If the selected
		/// column became hidden, the grid's current column is moved in a direction chosen by the
		/// new expanded state.
		/// </summary>
		internal void SetExpanded(
			bool Value)
		{
			if (Value != this.FExpanded)
			{
				Elrevia.Vcl.DBGrids.TCustomDBGrid Grid = this.GetGrid();
				bool OldShowing = Grid != null && Grid.Columns[Grid.SelectedIndex].Showing;
				this.FExpanded = Value;
				this.Changed(true);
				if (Grid != null && OldShowing && !Grid.Columns[Grid.SelectedIndex].Showing)
				{
					Grid.MoveCol(Grid.Col, dz.Direction[this.FExpanded ? 1 : 0]);
				}
			}
		}

		/// <summary>
		/// Drops the grid's free-notification on the old field. A field already being destroyed is
		/// replaced by null. A live field registers the grid for notification and overwrites
		/// FFieldName with its FullName. For non-stored columns, a null field also clears the name,
		/// and assigned values are reset to defaults.
		/// </summary>
		internal virtual void SetField(
			Elrevia.Vcl.Db.TField Value)
		{
			if (!object.Equals(this.FField, Value))
			{
				if (this.FField != null && this.GetGrid() != null)
				{
					this.FField.RemoveFreeNotification(this.GetGrid());
				}
				if (Value != null && (Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(Value) & Elrevia.Vcl.Classes.TComponentState.csDestroying) != 0)
				{
					Value = null;
				}
				this.FField = Value;
				if (Value != null)
				{
					if (this.GetGrid() != null)
					{
						this.FField.FreeNotification(this.GetGrid());
					}
					this.FFieldName = Value.FullName;
				}
				if (!this.IsStored)
				{
					if (Value == null)
					{
						this.FFieldName = "";
					}
					this.RestoreDefaults();
				}
				this.Changed(false);
			}
		}

		/// <summary>
		/// Looks the field up only when the grid has a dataset and is not loading. While the grid
		/// loads, Field stays null and the saved name is resolved later by GetField. FFieldName is
		/// written before SetField, which may then replace it with FullName or clear it.
		/// </summary>
		internal void SetFieldName(
			[System.Runtime.InteropServices.In] string Value)
		{
			Elrevia.Vcl.DBGrids.TCustomDBGrid Grid = this.GetGrid();
			Elrevia.Vcl.Db.TField Field = null;
			if (Grid != null && Grid.DataLink.DataSet != null && (Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(Grid) & Elrevia.Vcl.Classes.TComponentState.csLoading) == 0)
			{
				if (!string.IsNullOrEmpty(Value))
				{
					Field = Grid.DataLink.DataSet.FindField(Value);
				}
			}
			this.FFieldName = Value;
			this.SetField(Field);
			this.Changed(false);
		}

		/// <summary>
		/// Copies the settings into the column's own font object rather than keeping Value, then
		/// marks the font as assigned.
		/// </summary>
		internal void SetFont(
			Elrevia.Vcl.Graphics.TFont Value)
		{
			this.FFont.Assign(Value);
			this.FAssignedValues |= Elrevia.Vcl.DBGrids.TColumnValues.cvFont;
			this.Changed(false);
		}

		/// <summary>
		/// A null value releases the list. Any other value is copied into the list that the
		/// PickList getter creates on demand.
		/// </summary>
		internal void SetPickList(
			Elrevia.Vcl.Classes.TStrings Value)
		{
			if (Value == null)
			{
				this.FPickList.Free();
				this.FPickList = null;
			}
			else
			{
				this.PickList.Assign(Value);
			}
		}

		/// <summary>
		/// Registers the grid for free-notification of the menu.
		/// </summary>
		internal void SetPopupMenu(
			Elrevia.Vcl.Menus.TPopupMenu Value)
		{
			this.FPopupMenu = Value;
			if (Value != null)
			{
				Value.FreeNotification(this.GetGrid());
			}
		}

		/// <summary>
		/// Copies into the owned title object; the column keeps its own title instance.
		/// </summary>
		internal void SetTitle(
			Elrevia.Vcl.DBGrids.TColumnTitle Value)
		{
			this.FTitle.Assign(Value);
		}

		internal void SetVisible(
			bool Value)
		{
			if (Value != this.FVisible)
			{
				this.FVisible = Value;
				this.Changed(true);
			}
		}

		/// <summary>
		/// Only ADT and array fields can be expanded; no field means not expandable.
		/// </summary>
		internal bool GetExpandable()
		{
			Elrevia.Vcl.Db.TField Field = this.Field;
			if (Field == null)
			{
				return false;
			}
			Elrevia.Vcl.Db.TFieldType DataType = Field.DataType;
			return DataType == Elrevia.Vcl.Db.TFieldType.ftADT || DataType == Elrevia.Vcl.Db.TFieldType.ftArray;
		}

		/// <summary>
		/// Marks the font as assigned, then refreshes the title's default font before notifying.
		/// </summary>
		internal void FontChanged(
			object Sender)
		{
			this.FAssignedValues |= Elrevia.Vcl.DBGrids.TColumnValues.cvFont;
			this.Title.RefreshDefaultFont();
			this.Changed(false);
		}

		/// <summary>
		/// Same default-copy as GetFont, but it skips the handle comparison and restores OnChange
		/// in a finally block even if Assign throws.
		/// </summary>
		protected internal void RefreshDefaultFont()
		{
			if ((this.FAssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvFont) == 0)
			{
				Elrevia.Vcl.Classes.TNotifyEvent OnChange = this.FFont.OnChange;
				this.FFont.OnChange = null;
				try
				{
					this.FFont.Assign(this.DefaultFont());
				}
				finally
				{
					this.FFont.OnChange = OnChange;
				}
			}
		}

		public Elrevia.Vcl.Classes.TAlignment DefaultAlignment()
		{
			if (this.Field != null)
			{
				return this.FField.Alignment;
			}
			else
			{
				return Elrevia.Vcl.Classes.TAlignment.taLeftJustify;
			}
		}

		public Elrevia.Vcl.Graphics.TColor DefaultColor()
		{
			Elrevia.Vcl.DBGrids.TCustomDBGrid Grid = this.GetGrid();
			if (Grid != null)
			{
				return Grid.Color;
			}
			else
			{
				return (Elrevia.Vcl.Graphics.TColor)(-16777211);
			}
		}

		public Elrevia.Vcl.Graphics.TFont DefaultFont()
		{
			Elrevia.Vcl.DBGrids.TCustomDBGrid Grid = this.GetGrid();
			if (Grid != null)
			{
				return Grid.Font;
			}
			else
			{
				// Without a grid the default is the column's own font, so refreshing copies the
				// font onto itself.
				return this.FFont;
			}
		}

		public Elrevia.Vcl.Controls.TImeMode DefaultImeMode()
		{
			Elrevia.Vcl.DBGrids.TCustomDBGrid Grid = this.GetGrid();
			if (Grid != null)
			{
				return Grid.ImeMode;
			}
			else
			{
				// Without a grid the current stored IME mode serves as its own default;
				// DefaultImeName below does the same.
				return this.FImeMode;
			}
		}

		[return: Elrevia.Vcl.Controls.TImeName]
		public string DefaultImeName()
		{
			Elrevia.Vcl.DBGrids.TCustomDBGrid Grid = this.GetGrid();
			if (Grid != null)
			{
				return Grid.ImeName;
			}
			else
			{
				return this.FImeName;
			}
		}

		public bool DefaultReadOnly()
		{
			Elrevia.Vcl.DBGrids.TCustomDBGrid Grid = this.GetGrid();
			// Read-only by default if either the grid or the resolved field is read-only.
			return (Grid != null && Grid.ReadOnly) || (this.Field != null && this.FField.ReadOnly);
		}

		/// <summary>
		/// 64 without a grid, and the grid's DefaultColWidth without a field. Otherwise width =
		/// DisplayWidth * (width of "0" - overhang) + overhang + 4. Example: DisplayWidth 10, "0"
		/// is 7 wide, overhang 0 gives 74. If titles are shown and the caption measures 80, the
		/// wider 84 is used.
		/// </summary>
		public int DefaultWidth()
		{
			int Result;
			if (this.GetGrid() == null)
			{
				Result = 64;
			}
			else
			{
				Elrevia.Vcl.DBGrids.TCustomDBGrid Grid = this.GetGrid();
				if (this.Field != null)
				{
					// Measuring needs a device context. Without a window handle, the screen DC is
					// borrowed, then detached from the canvas and released in the finally block.
					bool RestoreCanvas = !Grid.HandleAllocated();
					if (RestoreCanvas)
					{
						Grid.Canvas.Handle = Elrevia.Vcl.Windows.Unit.GetDC(0u);
					}
					try
					{
						Grid.Canvas.Font = this.Font;
						Elrevia.Vcl.Windows.tagTEXTMETRIC TM;
						Elrevia.Vcl.Windows.Unit.GetTextMetrics(Grid.Canvas.Handle, out TM);
						Result = this.Field.DisplayWidth * (Grid.Canvas.TextWidth("0") - TM.tmOverhang) + TM.tmOverhang + 4;
						if ((Grid.Options & Elrevia.Vcl.DBGrids.TDBGridOptions.dgTitles) != 0)
						{
							Grid.Canvas.Font = this.Title.Font;
							int TitleWidth = Grid.Canvas.TextWidth(this.Title.Caption) + 4;
							if (Result < TitleWidth)
							{
								Result = TitleWidth;
							}
						}
					}
					finally
					{
						if (RestoreCanvas)
						{
							uint DC = Grid.Canvas.Handle;
							Grid.Canvas.Handle = 0u;
							Elrevia.Vcl.Windows.Unit.ReleaseDC(0u, DC);
						}
					}
				}
				else
				{
					Result = Grid.DefaultColWidth;
				}
			}
			return Result;
		}

		/// <summary>
		/// Counts ancestor columns recursively: 0 for a top-level column, 1 for its child, and so
		/// on.
		/// </summary>
		public int Depth()
		{
			int Result = 0;
			Elrevia.Vcl.DBGrids.TColumn Parent = this.ParentColumn;
			if (Parent != null)
			{
				Result = Parent.Depth() + 1;
			}
			return Result;
		}

		/// <summary>
		/// Records whether a custom font was in use before clearing the flags, so Changed notifies
		/// every item only when the visible font actually reverts. The font refresh must follow the
		/// clear, because RefreshDefaultFont acts only while cvFont is off. ButtonStyle goes
		/// through its setter so a real change raises Changed.
		/// </summary>
		public virtual void RestoreDefaults()
		{
			bool WasAssigned = (this.FAssignedValues & 
				Elrevia.Vcl.DBGrids.TColumnValues.cvFont) != 0;
			this.FTitle.RestoreDefaults();
			this.FAssignedValues = 0;
			this.RefreshDefaultFont();
			this.FPickList?.Free();
			this.FPickList = null;
			this.ButtonStyle = Elrevia.Vcl.DBGrids.TColumnButtonStyle.cbsAuto;
			this.Changed(WasAssigned);
		}

		/// <summary>
		/// Wraps the copy in BeginUpdate/EndUpdate. RestoreDefaults runs first, so only the
		/// source's assigned properties pass through setters, setting their flags, while the rest
		/// stay at defaults. Visible and Expanded are written straight to fields, bypassing Changed
		/// and column movement. Non-column sources go to the base Assign.
		/// </summary>
		public override void Assign(
			System.MarshalByRefObject Source)
		{
			if (Source is Elrevia.Vcl.DBGrids.TColumn)
			{
				if ((object)this.Collection != null)
				{
					this.Collection.BeginUpdate();
				}
				try
				{
					this.RestoreDefaults();
					this.FieldName = (Source as Elrevia.Vcl.DBGrids.TColumn).FieldName;
					if ((((Source as Elrevia.Vcl.DBGrids.TColumn).AssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvColor) != 0))
					{
						this.Color = (Source as Elrevia.Vcl.DBGrids.TColumn).Color;
					}
					if ((((Source as Elrevia.Vcl.DBGrids.TColumn).AssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvWidth) != 0))
					{
						this.Width = (Source as Elrevia.Vcl.DBGrids.TColumn).Width;
					}
					if ((((Source as Elrevia.Vcl.DBGrids.TColumn).AssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvFont) != 0))
					{
						this.Font = (Source as Elrevia.Vcl.DBGrids.TColumn).Font;
					}
					if ((((Source as Elrevia.Vcl.DBGrids.TColumn).AssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvImeMode) != 0))
					{
						this.ImeMode = (Source as Elrevia.Vcl.DBGrids.TColumn).ImeMode;
					}
					if ((((Source as Elrevia.Vcl.DBGrids.TColumn).AssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvImeName) != 0))
					{
						this.ImeName = (Source as Elrevia.Vcl.DBGrids.TColumn).ImeName;
					}
					if ((((Source as Elrevia.Vcl.DBGrids.TColumn).AssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvAlignment) != 0))
					{
						this.Alignment = (Source as Elrevia.Vcl.DBGrids.TColumn).Alignment;
					}
					if ((((Source as Elrevia.Vcl.DBGrids.TColumn).AssignedValues & Elrevia.Vcl.DBGrids.TColumnValues.cvReadOnly) != 0))
					{
						this.ReadOnly = (Source as Elrevia.Vcl.DBGrids.TColumn).ReadOnly;
					}
					this.Title = (Source as Elrevia.Vcl.DBGrids.TColumn).Title;
					this.DropDownRows = (Source as Elrevia.Vcl.DBGrids.TColumn).DropDownRows;
					this.ButtonStyle = (Source as Elrevia.Vcl.DBGrids.TColumn).ButtonStyle;
					this.PickList = (Source as Elrevia.Vcl.DBGrids.TColumn).PickList;
					this.PopupMenu = (Source as Elrevia.Vcl.DBGrids.TColumn).PopupMenu;
					this.FVisible = (Source as Elrevia.Vcl.DBGrids.TColumn).FVisible;
					this.FExpanded = (Source as Elrevia.Vcl.DBGrids.TColumn).FExpanded;
				}
				finally
				{
					if ((object)this.Collection != null)
					{
						this.Collection.EndUpdate();
					}
				}
			}
			else
			{
				base.Assign(Source);
			}
		}

		protected internal override void SetIndex(
			int Value)
		{
			int StartIndex = this.Index;
			Elrevia.Vcl.DBGrids.TCustomDBGrid Grid = this.GetGrid();
			if (this.IsStored)
			{
				Grid.BeginLayout();
				try
				{
					int I = StartIndex + 1;
					while (I < this.Collection.Count && object.Equals((this.Collection[I] as Elrevia.Vcl.DBGrids.TColumn).ParentColumn, this))
					{
						I++;
					}
					I--;
					if (StartIndex > Value)
					{
						while (I > StartIndex)
						{
							this.Collection[I].Index = Value;
							StartIndex++;
						}
						base.SetIndex(Value);
					}
					else
					{
						base.SetIndex(Value);
						while (I > StartIndex)
						{
							this.Collection[StartIndex].Index = Value;
							I--;
						}
					}
				}
				finally
				{
					Grid.EndLayout();
				}
			}
			else
			{
				if (Grid != null && Grid.DataLink.Active && Grid.AcquireLayoutLock())
				{
					try
					{
						Elrevia.Vcl.DBGrids.TColumn Col = Grid.ColumnAtDepth(Grid.Columns[Value], this.Depth());
						if (Col != null)
						{
							Elrevia.Vcl.Db.TField OldParentField = Col.Field;
							if (OldParentField != null)
							{
								this.Field.Index = OldParentField.Index;
							}
						}
					}
					finally
					{
						Grid.EndLayout();
					}
				}
				base.SetIndex(Value);
			}
		}

		protected internal bool IsStored
		{
			get
			{
				return this.FStored;
			}
			set
			{
				this.FStored = value;
			}
		}

		public Elrevia.Vcl.Classes.TAlignment Alignment
		{
			get
			{
				return this.GetAlignment();
			}
			set
			{
				this.SetAlignment(value);
			}
		}

		/// <summary>
		/// Persistence predicate exposed for the Alignment property; the other stored_ methods do
		/// the same for their properties.
		/// </summary>
		public bool stored_Alignment()
		{
			return this.IsAlignmentStored();
		}

		[Browsable(true)]
		[DefaultValue((short)0)]
		public Elrevia.Vcl.DBGrids.TColumnButtonStyle ButtonStyle
		{
			get
			{
				return this.FButtonStyle;
			}
			set
			{
				this.SetButtonStyle(value);
			}
		}

		public Elrevia.Vcl.Graphics.TColor Color
		{
			get
			{
				return this.GetColor();
			}
			set
			{
				this.SetColor(value);
			}
		}

		public bool stored_Color()
		{
			return this.IsColorStored();
		}

		/// <summary>
		/// DefaultValue attributes only describe designer defaults; they do not initialize the
		/// fields.
		/// </summary>
		[DefaultValue(7)]
		[Browsable(true)]
		public uint DropDownRows
		{
			get
			{
				return this.FDropDownRows;
			}
			set
			{
				this.FDropDownRows = value;
			}
		}

		[Browsable(true)]
		[DefaultValue((short)(-1))]
		public bool Expanded
		{
			get
			{
				return this.GetExpanded();
			}
			set
			{
				this.SetExpanded(value);
			}
		}

		[Browsable(true)]
		public string FieldName
		{
			get
			{
				return this.FFieldName;
			}
			[param: System.Runtime.InteropServices.In]
			set
			{
				this.SetFieldName(value);
			}
		}

		public Elrevia.Vcl.Graphics.TFont Font
		{
			get
			{
				return this.GetFont();
			}
			set
			{
				this.SetFont(value);
			}
		}

		public bool stored_Font()
		{
			return this.IsFontStored();
		}

		public Elrevia.Vcl.Controls.TImeMode ImeMode
		{
			get
			{
				return this.GetImeMode();
			}
			set
			{
				this.SetImeMode(value);
			}
		}

		public bool stored_ImeMode()
		{
			return this.IsImeModeStored();
		}

		public string ImeName
		{
			[return: Elrevia.Vcl.Controls.TImeName]
			get
			{
				return this.GetImeName();
			}
			[param: Elrevia.Vcl.Controls.TImeName]
			set
			{
				this.SetImeName(value);
			}
		}

		public bool stored_ImeName()
		{
			return this.IsImeNameStored();
		}

		[Browsable(true)]
		public Elrevia.Vcl.Classes.TStrings PickList
		{
			get
			{
				return this.GetPickList();
			}
			set
			{
				this.SetPickList(value);
			}
		}

		[Browsable(true)]
		public Elrevia.Vcl.Menus.TPopupMenu PopupMenu
		{
			get
			{
				return this.FPopupMenu;
			}
			set
			{
				this.SetPopupMenu(value);
			}
		}

		public bool ReadOnly
		{
			get
			{
				return this.GetReadOnly();
			}
			set
			{
				this.SetReadOnly(value);
			}
		}

		public bool stored_ReadOnly()
		{
			return this.IsReadOnlyStored();
		}

		[Browsable(true)]
		public Elrevia.Vcl.DBGrids.TColumnTitle Title
		{
			get
			{
				return this.FTitle;
			}
			set
			{
				this.SetTitle(value);
			}
		}

		public int Width
		{
			get
			{
				return this.GetWidth();
			}
			set
			{
				this.SetWidth(value);
			}
		}

		public bool stored_Width()
		{
			return this.IsWidthStored();
		}

		[Browsable(true)]
		public bool Visible
		{
			get
			{
				return this.GetVisible();
			}
			set
			{
				this.SetVisible(value);
			}
		}

		[Browsable(false)]
		public Elrevia.Vcl.DBGrids.TCustomDBGrid Grid
		{
			get
			{
				return this.GetGrid();
			}
		}

		/// <summary>
		/// Read-only view of the assigned-value flags, used by Assign to decide which settings to
		/// copy from another column.
		/// </summary>
		[Browsable(false)]
		public Elrevia.Vcl.DBGrids.TColumnValues AssignedValues
		{
			get
			{
				return this.FAssignedValues;
			}
		}

		[Browsable(false)]
		public bool Expandable
		{
			get
			{
				return this.GetExpandable();
			}
		}

		[Browsable(false)]
		public Elrevia.Vcl.Db.TField Field
		{
			get
			{
				return this.GetField();
			}
			set
			{
				this.SetField(value);
			}
		}

		[Browsable(false)]
		public Elrevia.Vcl.DBGrids.TColumn ParentColumn
		{
			get
			{
				return this.GetParentColumn();
			}
		}

		/// <summary>
		/// True only when this column and all its ancestors permit display; GetWidth returns -1
		/// when this is false.
		/// </summary>
		[Browsable(false)]
		public bool Showing
		{
			get
			{
				return this.GetShowing();
			}
		}
	}
}
