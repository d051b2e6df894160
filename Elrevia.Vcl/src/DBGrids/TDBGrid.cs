/*
 * Publishes TCustomDBGrid's properties and events by redeclaring each with new and forwarding it
 * to base. It also provides a class reference that creates grids by owner. Each event holds a
 * single handler: add replaces whatever is set, and remove clears it only when the given handler
 * is the one stored. The static constructor forces Unit's class constructor to run, and the nested
 * DBGridClass links to its parent class reference.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Grids;
using Elrevia.Vcl.Menus;
using Elrevia.Vcl.StdCtrls;

namespace Elrevia.Vcl.DBGrids
{
    /// <summary>The data grid forms use: TCustomDBGrid with its properties and events published.</summary>
    public class TDBGrid : TCustomDBGrid
    {
        /// <summary>
        /// Makes sure Unit's static initialisation has run before TDBGrid is used.
        /// RunClassConstructor runs a class constructor at most once.
        /// </summary>
        static TDBGrid()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        /// <summary>
        /// All setup happens in TCustomDBGrid's constructor.
        /// </summary>
        public TDBGrid(Component AOwner) : base(AOwner) { }

        /// <summary>
        /// Each property hides the base member with new and forwards to it. Code typed as
        /// TCustomDBGrid reaches the base member directly, and both paths act on the same state.
        /// </summary>
        public new TAlign Align { get { return base.Align; } set { base.Align = value; } }
        public new Elrevia.Vcl.Forms.TBorderStyle BorderStyle { get { return base.BorderStyle; } set { base.BorderStyle = value; } }
        public new TColor Color { get { return base.Color; } set { base.Color = value; } }
        public new TDBGridColumns Columns { get { return base.Columns; } set { base.Columns = value; } }
        public new bool Ctl3D { get { return base.Ctl3D; } set { base.Ctl3D = value; } }
        public new bool DefaultDrawing { get { return base.DefaultDrawing; } set { base.DefaultDrawing = value; } }
        public new bool Enabled { get { return base.Enabled; } set { base.Enabled = value; } }
        public new TColor FixedColor { get { return base.FixedColor; } set { base.FixedColor = value; } }
        public new TFont Font { get { return base.Font; } set { base.Font = value; } }
        public new TDBGridOptions Options { get { return base.Options; } set { base.Options = value; } }
        public new bool ParentColor { get { return base.ParentColor; } set { base.ParentColor = value; } }
        public new bool ParentFont { get { return base.ParentFont; } set { base.ParentFont = value; } }
        public new TPopupMenu PopupMenu { get { return base.PopupMenu; } set { base.PopupMenu = value; } }
        public new bool ReadOnly { get { return base.ReadOnly; } set { base.ReadOnly = value; } }
        public new TTabOrder TabOrder { get { return base.TabOrder; } set { base.TabOrder = value; } }
        public new bool TabStop { get { return base.TabStop; } set { base.TabStop = value; } }
        public new TFont TitleFont { get { return base.TitleFont; } set { base.TitleFont = value; } }
        public new bool Visible { get { return base.Visible; } set { base.Visible = value; } }

        /// <summary>
        /// The events below are built on these forwarding get and set pairs rather than on a
        /// delegate field of their own.
        /// </summary>
        public new TDBGridClickEvent get_OnCellClick() => base.get_OnCellClick();
        public new void set_OnCellClick(TDBGridClickEvent Value) { base.set_OnCellClick(Value); }
        /// <summary>
        /// add does not combine delegates: adding A then B leaves only B. remove compares by
        /// delegate equality, so removing A after that does nothing and B stays.
        /// </summary>
        public new event TDBGridClickEvent OnCellClick { add { set_OnCellClick(value); } remove { if (get_OnCellClick() == value) set_OnCellClick(null); } }

        public new TDBGridClickEvent get_OnTitleClick() => base.get_OnTitleClick();
        public new void set_OnTitleClick(TDBGridClickEvent Value) { base.set_OnTitleClick(Value); }
        public new event TDBGridClickEvent OnTitleClick { add { set_OnTitleClick(value); } remove { if (get_OnTitleClick() == value) set_OnTitleClick(null); } }

        public new TNotifyEvent get_OnColEnter() => base.get_OnColEnter();
        public new void set_OnColEnter(TNotifyEvent Value) { base.set_OnColEnter(Value); }
        public new event TNotifyEvent OnColEnter { add { set_OnColEnter(value); } remove { if (get_OnColEnter() == value) set_OnColEnter(null); } }

        public new TNotifyEvent get_OnColExit() => base.get_OnColExit();
        public new void set_OnColExit(TNotifyEvent Value) { base.set_OnColExit(Value); }
        public new event TNotifyEvent OnColExit { add { set_OnColExit(value); } remove { if (get_OnColExit() == value) set_OnColExit(null); } }

        public new TDrawColumnCellEvent get_OnDrawColumnCell() => base.get_OnDrawColumnCell();
        public new void set_OnDrawColumnCell(TDrawColumnCellEvent Value) { base.set_OnDrawColumnCell(Value); }
        public new event TDrawColumnCellEvent OnDrawColumnCell { add { set_OnDrawColumnCell(value); } remove { if (get_OnDrawColumnCell() == value) set_OnDrawColumnCell(null); } }

        public new TDrawDataCellEvent get_OnDrawDataCell() => base.get_OnDrawDataCell();
        public new void set_OnDrawDataCell(TDrawDataCellEvent Value) { base.set_OnDrawDataCell(Value); }
        public new event TDrawDataCellEvent OnDrawDataCell { add { set_OnDrawDataCell(value); } remove { if (get_OnDrawDataCell() == value) set_OnDrawDataCell(null); } }

        public new TNotifyEvent get_OnEditButtonClick() => base.get_OnEditButtonClick();
        public new void set_OnEditButtonClick(TNotifyEvent Value) { base.set_OnEditButtonClick(Value); }
        public new event TNotifyEvent OnEditButtonClick { add { set_OnEditButtonClick(value); } remove { if (get_OnEditButtonClick() == value) set_OnEditButtonClick(null); } }

        public new TMovedEvent get_OnColumnMoved() => base.get_OnColumnMoved();
        public new void set_OnColumnMoved(TMovedEvent Value) { base.set_OnColumnMoved(Value); }
        public new event TMovedEvent OnColumnMoved { add { set_OnColumnMoved(value); } remove { if (get_OnColumnMoved() == value) set_OnColumnMoved(null); } }

        [CLSCompliant(false), ComVisible(false)]
        public class DBGridClass : TCustomDBGrid.DBGridClassRef
        {
            /// <summary>
            /// new hides the base class's Instance. The base Instance is what this class records as
            /// its parent.
            /// </summary>
            public static new DBGridClass Instance;
            /// <summary>
            /// Reading the base class's static Instance runs that class's static initialisation
            /// before the value is taken.
            /// </summary>
            public DBGridClass() { FInstanceTypeHandle = typeof(TDBGrid).TypeHandle; FClassParent = TCustomDBGrid.DBGridClassRef.Instance; }
            static DBGridClass()
            {
                Instance = new DBGridClass();
                // The instance is created first. Forcing TDBGrid's static constructor then also
                // forces Unit's.
                RuntimeHelpers.RunClassConstructor(typeof(TDBGrid).TypeHandle);
            }
            /// <summary>
            /// Code holding only the class reference gets the published TDBGrid type.
            /// </summary>
            public override object CreateInstance(Component AOwner) => new TDBGrid(AOwner);
        }
    }
}
