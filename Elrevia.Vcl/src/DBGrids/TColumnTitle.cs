/*
 * Holds a column title's own values and answers each property from them only when the owning
 * column's FAssignedValues has the matching cvTitle bit. Otherwise a Default method computes the
 * value at read time from the grid, the field or the column. The flags live on the TColumn, so
 * title and column share one set, and every change is reported through FColumn.Changed. The font
 * differs from the other values: the title keeps its own TFont object, recopied from the default
 * while unset. Any change to that object through OnChange marks it as set.
 */
using System;
using System.ComponentModel;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Graphics;

namespace Elrevia.Vcl.DBGrids
{
    /// <summary>
    /// The title cell of a grid column: caption, font, colour and alignment. A value never set
    /// follows its default: the field's display label (or the field name), the grid's title font,
    /// the grid's fixed colour, left alignment.
    /// </summary>
    public class TColumnTitle : MarshalByRefObject, IPersistentComponent, IDisposable
    {
        /// <summary>
        /// The owning column. It is also reported as the persistence owner.
        /// </summary>
        internal TColumn FColumn;
        internal string FCaption = "";
        internal TFont FFont;
        internal TColor FColor;
        internal TAlignment FAlignment;

        public TColumnTitle(TColumn Column)
        {
            FColumn = Column;
            FFont = new TFont();
            FFont.Assign(DefaultFont());
            // Hooked after Assign, so the initial copy does not set cvTitleFont.
            FFont.OnChange = FontChanged;
        }

        public virtual void Dispose() { FFont?.Dispose(); FFont = null; }

        /// <summary>
        /// This is the only place in this class that sets cvTitleFont, since the Font setter only
        /// copies into FFont. It notifies with Changed(true), while the other properties use
        /// Changed(false).
        /// </summary>
        internal void FontChanged(object Sender)
        {
            FColumn.FAssignedValues |= TColumnValues.cvTitleFont;
            FColumn.Changed(true);
        }

        public TAlignment DefaultAlignment() => TAlignment.taLeftJustify;

        public TColor DefaultColor()
        {
            TCustomDBGrid Grid = FColumn.GetGrid();
            // Without a grid there is no FixedColor to follow, so this constant is returned
            // instead.
            return Grid != null ? Grid.FixedColor : (TColor)(-16777201); // clBtnFace
        }

        public TFont DefaultFont()
        {
            TCustomDBGrid Grid = FColumn.GetGrid();
            // Falls back to the column's Font when there is no grid. This is why TColumn creates
            // its font before its title.
            return Grid != null ? Grid.TitleFont : FColumn.Font;
        }

        public string DefaultCaption()
        {
            Elrevia.Vcl.Db.TField Field = FColumn.Field;
            // Evaluated on every read, so an unset caption follows the field's display name
            // whenever the column's field changes.
            return Field != null ? Field.DisplayName : FColumn.FieldName;
        }

        /// <summary>Copies the default font in again unless a font was set.</summary>
        internal void RefreshDefaultFont()
        {
            if ((FColumn.FAssignedValues & TColumnValues.cvTitleFont) != 0) return;
            // OnChange is detached during the copy so that refreshing the default does not reach
            // FontChanged and turn the default into a set font. The finally restores the handler
            // even if Assign throws.
            TNotifyEvent OnChange = FFont.OnChange;
            FFont.OnChange = null;
            try { FFont.Assign(DefaultFont()); }
            finally { FFont.OnChange = OnChange; }
        }

        public virtual void RestoreDefaults()
        {
            // Read before the flags are cleared: the column gets a Changed(true) only if a title
            // font had been set.
            bool FontAssigned = (FColumn.FAssignedValues & TColumnValues.cvTitleFont) != 0;
            // Clears only the four title bits and leaves the column's own cv flags alone.
            FColumn.FAssignedValues &= ~(TColumnValues.cvTitleColor | TColumnValues.cvTitleCaption | TColumnValues.cvTitleAlignment | TColumnValues.cvTitleFont);
            // FColor and FAlignment keep their old values, but the getters ignore them once their
            // bits are clear.
            FCaption = "";
            // This must follow the clearing, because RefreshDefaultFont returns early while
            // cvTitleFont is set.
            RefreshDefaultFont();
            FColumn.Changed(FontAssigned);
        }

        public virtual void Assign(MarshalByRefObject Source)
        {
            TColumnTitle T = Source as TColumnTitle;
            if (T == null) { TPersistentHelper.Assign(this, Source); return; }
            // Copies only what the source marked as set, through the setters, so this title's
            // flags and notifications follow. Values unset on the source leave this title's values
            // as they are.
            TColumnValues V = T.FColumn.FAssignedValues;
            if ((V & TColumnValues.cvTitleAlignment) != 0) Alignment = T.Alignment;
            if ((V & TColumnValues.cvTitleColor) != 0) Color = T.Color;
            if ((V & TColumnValues.cvTitleCaption) != 0) Caption = T.Caption;
            if ((V & TColumnValues.cvTitleFont) != 0) Font = T.Font;
        }

        public TAlignment Alignment
        {
            get { return (FColumn.FAssignedValues & TColumnValues.cvTitleAlignment) != 0 ? FAlignment : DefaultAlignment(); }
            set
            {
                if ((FColumn.FAssignedValues & TColumnValues.cvTitleAlignment) != 0 && value == FAlignment) return;
                FAlignment = value;
                FColumn.FAssignedValues |= TColumnValues.cvTitleAlignment;
                FColumn.Changed(false);
            }
        }
        /// <summary>
        /// Nothing is stored when the set value equals the default. stored_Caption and stored_Font,
        /// by contrast, store whenever the value is set.
        /// </summary>
        public bool stored_Alignment() => (FColumn.FAssignedValues & TColumnValues.cvTitleAlignment) != 0 && FAlignment != DefaultAlignment();

        public string Caption
        {
            get { return (FColumn.FAssignedValues & TColumnValues.cvTitleCaption) != 0 ? FCaption : DefaultCaption(); }
            set
            {
                TCustomDBGrid Grid = FColumn.GetGrid();
                // Unlike the other setters, this compares against Caption, which may be the
                // default. Outside loading, setting a caption equal to the field's display name
                // returns early and leaves the caption unset. While loading, or with no grid, the
                // check is skipped and the value is always flagged.
                if (Grid != null && (TComponentHelper.get_ComponentState(Grid) & TComponentState.csLoading) == 0 && value == Caption) return;
                FCaption = value;
                FColumn.FAssignedValues |= TColumnValues.cvTitleCaption;
                FColumn.Changed(false);
            }
        }
        public bool stored_Caption() => (FColumn.FAssignedValues & TColumnValues.cvTitleCaption) != 0;

        public TColor Color
        {
            get { return (FColumn.FAssignedValues & TColumnValues.cvTitleColor) != 0 ? FColor : DefaultColor(); }
            set
            {
                if ((FColumn.FAssignedValues & TColumnValues.cvTitleColor) != 0 && value == FColor) return;
                FColor = value;
                FColumn.FAssignedValues |= TColumnValues.cvTitleColor;
                FColumn.Changed(false);
            }
        }
        public bool stored_Color() => (FColumn.FAssignedValues & TColumnValues.cvTitleColor) != 0 && FColor != DefaultColor();

        public TFont Font
        {
            get
            {
                // An unset font follows the default; it is copied again when the handles differ.
                if ((FColumn.FAssignedValues & TColumnValues.cvTitleFont) == 0 && FFont.Handle != DefaultFont().Handle)
                    RefreshDefaultFont();
                return FFont;
            }
            set { FFont.Assign(value); }
        }
        public bool stored_Font() => (FColumn.FAssignedValues & TColumnValues.cvTitleFont) != 0;

        protected internal virtual void AssignTo(MarshalByRefObject Dest) { TPersistentHelper.AssignTo(this, Dest); }
        void IPersistentComponent.AssignTo(MarshalByRefObject Dest) { AssignTo(Dest); }
        void IPersistentComponent.DefineProperties(TFiler Filer) { }
        /// <summary>
        /// The persistence owner given is the column.
        /// </summary>
        MarshalByRefObject IPersistentComponent.GetOwner() { return FColumn; }
        public virtual string GetNamePath() { return TPersistentHelper.GetNamePath(this); }
        public virtual IDesignerNotify GetRootDesigner() { return null; }
    }
}
