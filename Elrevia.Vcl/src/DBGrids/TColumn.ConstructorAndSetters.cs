/*
 * Builds a grid column with its default values and provides setters that record which values were
 * set explicitly. The collection is routed through BeginGridLayout inside the base-constructor
 * call, so the grid's BeginLayout runs before the base constructor. The constructor's finally then
 * ends that layout once the fields are filled. Each setter flags its bit in FAssignedValues and
 * notifies with Changed(false).
 */
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Graphics;

namespace Elrevia.Vcl.DBGrids
{
    public partial class TColumn
    {
        protected internal bool Disposed_;

        /// <summary>
        /// A visible, stored column with the default values. The grid's layout is held while the
        /// column joins the collection, so the grid sees it only once it is complete.
        /// </summary>
        public TColumn(TCollection Collection) : base(BeginGridLayout(Collection))
        {
            // The grid found here is the one whose layout the finally ends.
            TCustomDBGrid Grid = GetGrid();
            try
            {
                FFont = new TFont();
                FFont.Assign(DefaultFont());
                // The handler is hooked after the copy, so the initial Assign does not go through
                // FontChanged.
                FFont.OnChange = FontChanged;
                FImeMode = TImeMode.imDontCare;
                FImeName = "";
                FFieldName = "";
                FDropDownRows = 7;
                FButtonStyle = TColumnButtonStyle.cbsAuto;
                FVisible = true;
                FExpanded = true;
                FStored = true;
                // The title is made last, after FFont exists. With no grid, a title's default font
                // falls back to the column's Font.
                FTitle = CreateTitle();
            }
            finally
            {
                // Balances the BeginLayout from BeginGridLayout even when a step above throws.
                if (Grid != null) Grid.EndLayout();
            }
        }

        /// <summary>
        /// Runs as the argument to the base constructor, the only place code can act before it, and
        /// returns the collection unchanged. A collection that is not a TDBGridColumns, or has no
        /// grid, begins no layout.
        /// </summary>
        static TCollection BeginGridLayout(TCollection Collection)
        {
            TDBGridColumns Columns = Collection as TDBGridColumns;
            if (Columns != null && Columns.Grid != null) Columns.Grid.BeginLayout();
            return Collection;
        }

        internal void SetAlignment(TAlignment Value)
        {
            // The early return applies only once the value is flagged. Setting a value equal to
            // the default on an unflagged column still flags it and calls Changed, and from then
            // on it stops following the default.
            if ((FAssignedValues & TColumnValues.cvAlignment) != 0 && Value == FAlignment) return;
            FAlignment = Value;
            FAssignedValues |= TColumnValues.cvAlignment;
            Changed(false);
        }

        internal void SetColor(TColor Value)
        {
            if ((FAssignedValues & TColumnValues.cvColor) != 0 && Value == FColor) return;
            FColor = Value;
            FAssignedValues |= TColumnValues.cvColor;
            Changed(false);
        }

        internal void SetImeMode(TImeMode Value)
        {
            if ((FAssignedValues & TColumnValues.cvImeMode) != 0 && Value == FImeMode) return;
            FImeMode = Value;
            FAssignedValues |= TColumnValues.cvImeMode;
            Changed(false);
        }

        internal void SetImeName(string Value)
        {
            if ((FAssignedValues & TColumnValues.cvImeName) != 0 && Value == FImeName) return;
            // Null is stored as empty, but the comparison above uses the raw Value. A null
            // therefore never matches, so it always re-flags and notifies.
            FImeName = Value ?? "";
            FAssignedValues |= TColumnValues.cvImeName;
            Changed(false);
        }

        internal void SetReadOnly(bool Value)
        {
            if ((FAssignedValues & TColumnValues.cvReadOnly) != 0 && Value == FReadonly) return;
            FReadonly = Value;
            FAssignedValues |= TColumnValues.cvReadOnly;
            Changed(false);
        }

        /// <summary>A width equal to the default is kept as the default unless a width was set before.</summary>
        internal void SetWidth(int Value)
        {
            // With no width set and Value equal to DefaultWidth(), nothing is stored and the
            // column keeps following the default. Once cvWidth is set, any value, the default
            // included, is stored. Changed runs in both cases.
            if ((FAssignedValues & TColumnValues.cvWidth) != 0 || Value != DefaultWidth())
            {
                FWidth = Value;
                FAssignedValues |= TColumnValues.cvWidth;
            }
            Changed(false);
        }
    }

    /// <summary>The step MoveCol takes when a column collapses (0) or expands (1).</summary>
    internal static class dz
    {
        internal static readonly int[] Direction = { -1, 1 };
    }
}
