/*
 * In-place cell editor for a database grid that drops down either a lookup data list or a pick
 * list for the selected column. UpdateContents makes the data list active when FUseDataList is set
 * and copies the column's editing settings. DropDown fills the active list from the column and its
 * field. CloseUp hides the list and, when accepted, writes the chosen value back to the record.
 * FLookupSource belongs to the editor: DropDown points it at the lookup dataset and CloseUp
 * detaches it.
 */
using System;
namespace Elrevia.Vcl.DBGrids
{
  
  internal class TDBGridInplaceEdit : Elrevia.Vcl.Grids.TInplaceEditList
  {
    private const uint WM_CANCELMODE = 0x001F;
    internal Elrevia.Vcl.DBCtrls.TDBLookupListBox FDataList;
    internal bool FUseDataList;
    internal Elrevia.Vcl.Db.TDataSource FLookupSource;
    /// <summary>
    /// Nothing happens unless a list is showing; any window holding mouse capture is sent
    /// WM_CANCELMODE before the list is hidden.
    /// </summary>
    protected internal override void  CloseUp(bool Accept) 
    {
      if (ListVisible)
      {
        if (Elrevia.Vcl.Windows.Unit.GetCapture() != 0) 
        {
          Elrevia.Vcl.Windows.Unit.SendMessage(Elrevia.Vcl.Windows.Unit.GetCapture(), WM_CANCELMODE, 0, 0);
        }
        
        // Starts as an empty string and becomes the lookup list's KeyValue or the selected
        // pick-list string.
        object PickValue;
        PickValue = ""; 
        if (Object.Equals(ActiveList, DataList))
        {
          PickValue = DataList.KeyValue; 
        }
        else if (PickList.ItemIndex != - 1) 
        {
          PickValue = PickList.Items.get_Strings(PickList.ItemIndex); 
        }
        
        // Hides the list window without moving, resizing, reordering or activating it.
        Elrevia.Vcl.Windows.Unit.SetWindowPos(ActiveList.Handle, 0, 0, 0, 0, 0, Elrevia.Vcl.Windows.Unit.SWP_NOACTIVATE | Elrevia.Vcl.Windows.Unit.SWP_NOMOVE | Elrevia.Vcl.Windows.Unit.SWP_HIDEWINDOW | Elrevia.Vcl.Windows.Unit.SWP_NOSIZE | Elrevia.Vcl.Windows.Unit.SWP_NOZORDER);
        ListVisible = false;
        // Unhooks the data list from FLookupSource and the source from its dataset, so the lookup
        // dataset is no longer attached after closing.
        if (FDataList != null) 
        {
          FDataList.ListSource = null;
        }
        
        FLookupSource.DataSet = null;
        Invalidate();
        if (Accept)
        {
          // Lookup case: the value is a key, so it goes to the field named by the column field's
          // KeyFields, and only if that field can be modified and the grid's data link enters edit
          // mode.
          if (Object.Equals(ActiveList, DataList))
          {
            var Grid_ = Grid as TCustomDBGrid;
            Elrevia.Vcl.Db.TField F = (Elrevia.Vcl.Db.TField) Grid_.Columns[Grid_.SelectedIndex].Field;
            Elrevia.Vcl.Db.TField KeyField = (Elrevia.Vcl.Db.TField) F.DataSet.FieldByName(F.KeyFields);
            if (KeyField.CanModify)
            {
              if (Grid_.FDataLink.Edit())
              {
                KeyField.Value = PickValue;
              }
            }
          }
          else if (!Elrevia.Vcl.Variants.Unit.VarIsNull(PickValue))
                  {
                      if (EditCanModify())
                      {
                          var Grid_ = Grid as TCustomDBGrid;
                          Elrevia.Vcl.Db.TField F = (Elrevia.Vcl.Db.TField) Grid_.Columns[Grid_.SelectedIndex].Field;
                          F.Text = Elrevia.Vcl.Variants.Unit.VarToStr(PickValue);
                      }
                  }
        }
      }
    }
    
    protected internal override void DoEditButtonClick() {
              (Grid as TCustomDBGrid).EditButtonClick();
          }
    
    /// <summary>
    /// Fills the list only when it is not already showing; base.DropDown is called either way.
    /// </summary>
    protected internal override void  DropDown() 
    {
      if (!ListVisible)
      {
        Elrevia.Vcl.Db.TField F;
        var Grid_ = Grid as TCustomDBGrid;
        TColumn Column = Grid_.Columns[Grid_.SelectedIndex];
        // Lookup case: the data list takes the editor's colour and font and the column's row
        // count. It lists LookupResultField from the field's LookupDataSet, keyed by
        // LookupKeyFields, and starts on the current value of the KeyFields field.
        if (Object.Equals(ActiveList, FDataList))
        {
          F = (Elrevia.Vcl.Db.TField) Column.Field;
          FDataList.Color = Color; 
          FDataList.Font = Font; 
          FDataList.RowCount = (int) Column.DropDownRows; 
          FLookupSource.DataSet = F.LookupDataSet; 
          FDataList.KeyField = F.LookupKeyFields; 
          FDataList.ListField = F.LookupResultField; 
          FDataList.ListSource = FLookupSource; 
          FDataList.KeyValue = (object) F.DataSet.FieldByName(F.KeyFields).Value;
        }
        else if (Object.Equals(ActiveList, PickList)) 
        {
          PickList.Items.Assign(Column.PickList); 
          DropDownRows = (int) Column.DropDownRows;
        }
      }
      base.DropDown();
    }
    
    /// <summary>
    /// The base update runs first. The popup data list is created only once, hidden and parented to
    /// this editor with ListMouseUp attached. The column's read-only flag, font and IME settings
    /// are copied on every call.
    /// </summary>
    protected internal override void UpdateContents() {
              base.UpdateContents();
              if (FUseDataList)
              {
                  if (FDataList == null)
                  {
                      FDataList = new Elrevia.Vcl.DBCtrls.TPopupDataList(this);
                      FDataList.Visible = false; 
                      FDataList.Parent = this; 
                      FDataList.OnMouseUp += ListMouseUp;
                  }
                  
                  ActiveList = FDataList;
              }
              var Grid_ = Grid as TCustomDBGrid;
              TColumn Column = Grid_.Columns[Grid_.SelectedIndex];
              ReadOnly = Column.ReadOnly; 
              Font.Assign((Elrevia.Vcl.Graphics.TFont) Column.Font); 
              ImeMode = Column.ImeMode; 
              ImeName = Column.ImeName;
          }
    
    /// <summary>
    /// Re-exposes the inherited IME mode at protected internal access, forwarding get and set to
    /// base.
    /// </summary>
    protected internal Elrevia.Vcl.Controls.TImeMode ImeMode {
      get {
        return base.ImeMode;
              } 
      set {
        base.ImeMode = value;
              }
    }
    
    protected internal System.String ImeName {
      [return: Elrevia.Vcl.Controls.TImeName]
      get {
        return base.ImeName;
              } 
      [param: Elrevia.Vcl.Controls.TImeName]
      set {
        base.ImeName = value;
              }
    }
    
    /// <summary>
    /// FLookupSource is owned by this editor and has no dataset until DropDown assigns one.
    /// </summary>
    public TDBGridInplaceEdit(System.ComponentModel.Component Owner)
                                                        : base (Owner) {
          FLookupSource = new Elrevia.Vcl.Db.TDataSource(this);
      }
    
    [System.ComponentModel.BrowsableAttribute(false)]
    public Elrevia.Vcl.DBCtrls.TDBLookupListBox DataList {
      get {
        return FDataList;
              }
    }
    
    static TDBGridInplaceEdit() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBGrids.Unit).TypeHandle); }
    
    /// <summary>
    /// Class-reference object whose CreateInstance builds a new editor for an owner; its parent is
    /// the base in-place edit list factory.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.CLSCompliantAttribute(false)]
    protected internal class InplaceEditClass : Elrevia.Vcl.Grids.TInplaceEditList.InplaceEditListFactory
    {
      public static InplaceEditClass InplaceEditInstance;
      public InplaceEditClass() {
        this.FInstanceTypeHandle = typeof(TDBGridInplaceEdit).TypeHandle;
        FClassParent = Elrevia.Vcl.Grids.TInplaceEditList.InplaceEditListFactory.SharedInstance;
      }
      
      static InplaceEditClass() {
        InplaceEditInstance = new InplaceEditClass();
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TDBGridInplaceEdit).TypeHandle);
      }
      public override Object CreateInstance(System.ComponentModel.Component Owner) { return new TDBGridInplaceEdit(Owner); }
    }
  }
}
