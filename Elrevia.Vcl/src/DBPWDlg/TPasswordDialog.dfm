object PasswordDialog: TPasswordDialog
  Left = 200
  Top = 120
  ActiveControl = Edit
  BorderStyle = bsDialog
  Caption = 'Enter Password'
  ClientHeight = 150
  ClientWidth = 320
  Color = clBtnFace
  Font.Height = -13
  Font.Name = 'DejaVu Sans'
  Position = poScreenCenter
  object GroupBox1: TGroupBox
    Left = 8
    Top = 8
    Width = 304
    Height = 100
    Caption = 'Password'
    TabOrder = 0
    object Edit: TEdit
      Left = 10
      Top = 24
      Width = 284
      Height = 24
      PasswordChar = '*'
      TabOrder = 0
      OnChange = EditChange
    end
    object AddButton: TButton
      Left = 10
      Top = 60
      Width = 88
      Height = 27
      Caption = 'Add'
      Enabled = False
      TabOrder = 1
      OnClick = AddButtonClick
    end
    object RemoveButton: TButton
      Left = 108
      Top = 60
      Width = 88
      Height = 27
      Caption = 'Remove'
      Enabled = False
      TabOrder = 2
      OnClick = RemoveButtonClick
    end
    object RemoveAllButton: TButton
      Left = 206
      Top = 60
      Width = 88
      Height = 27
      Caption = 'Remove all'
      TabOrder = 3
      OnClick = RemoveAllButtonClick
    end
  end
  object OKButton: TButton
    Left = 140
    Top = 116
    Width = 80
    Height = 27
    Caption = 'OK'
    Default = True
    Enabled = False
    ModalResult = 1
    TabOrder = 1
    OnClick = OKButtonClick
  end
  object CancelButton: TButton
    Left = 230
    Top = 116
    Width = 80
    Height = 27
    Cancel = True
    Caption = 'Cancel'
    ModalResult = 2
    TabOrder = 2
  end
end
