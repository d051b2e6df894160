using System.ComponentModel;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Grids;
using Elrevia.Vcl.StdCtrls;

namespace Elrevia.Vcl.DBGrids
{
    public partial class TCustomDBGrid
    {
        /// <summary>
        /// A grid of one title row and one indicator column over the data link's records, with the
        /// indicator images, its columns, the title font and the bookmark list. Its dg* options
        /// are mapped onto the base grid's through SetOptions.
        /// </summary>
        public TCustomDBGrid(Component AOwner) : base(AOwner)
        {
            base.DefaultDrawing = false;
            FAcquireFocus = true;
            // The indicator glyphs (arrow, edit, insert, multi-select) have no art here: the list
            // keeps only the size of the indicator column's images.
            FIndicators = new Elrevia.Vcl.Controls.TImageList(null);
            FIndicators.Width = 10;
            FIndicators.Height = 10;
            FTitleOffset = 1;
            FIndicatorOffset = 1;
            FUpdateFields = true;
            DesignOptionsBoost = TGridOptions.goColSizing;
            VirtualView = true;
            Unit.UsesBitmap();
            ScrollBars = TScrollStyle.ssHorizontal;
            FColumns = CreateColumns();
            FVisibleColumns = new TList();
            base.RowCount = 2;
            base.ColCount = 2;
            FDataLink = CreateDataLink();
            Color = Elrevia.Vcl.Graphics.Unit.clWindow;
            ParentColor = false;
            FTitleFont = new TFont();
            FTitleFont.OnChange = TitleFontChanged;
            FSaveCellExtents = false;
            FUserChange = true;
            FDefaultDrawing = true;
            FBookmarks = new TBookmarkList(this);
            SetOptions(TDBGridOptions.dgEditing | TDBGridOptions.dgTitles | TDBGridOptions.dgIndicator |
                TDBGridOptions.dgColumnResize | TDBGridOptions.dgColLines | TDBGridOptions.dgRowLines |
                TDBGridOptions.dgTabs | TDBGridOptions.dgConfirmDelete | TDBGridOptions.dgCancelOnExit);
            HideEditor();
        }
    }
}
