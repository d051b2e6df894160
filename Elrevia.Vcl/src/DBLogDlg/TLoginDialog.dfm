object LoginDialog: TLoginDialog
  Left = 200
  Top = 120
  BorderStyle = bsDialog
  Caption = 'Database Login'
  ClientHeight = 180
  ClientWidth = 300
  Color = clBtnFace
  Font.Height = -13
  Font.Name = 'DejaVu Sans'
  Position = poScreenCenter
  OnShow = FormShow
  object OKButton: TButton
    Left = 120
    Top = 144
    Width = 80
    Height = 27
    Caption = 'OK'
    Default = True
    ModalResult = 1
    TabOrder = 0
  end
  object CancelButton: TButton
    Left = 210
    Top = 144
    Width = 80
    Height = 27
    Cancel = True
    Caption = 'Cancel'
    ModalResult = 2
    TabOrder = 1
  end
  object Panel: TPanel
    Left = 8
    Top = 8
    Width = 284
    Height = 128
    BevelOuter = bvNone
    TabOrder = 2
    object Label3: TLabel
      Left = 8
      Top = 10
      Width = 80
      Height = 16
      Caption = 'Database:'
    end
    object DatabaseName: TLabel
      Left = 96
      Top = 10
      Width = 180
      Height = 16
    end
    object Bevel: TBevel
      Left = 8
      Top = 34
      Width = 268
      Height = 2
      Shape = bsTopLine
    end
    object Panel1: TPanel
      Left = 0
      Top = 44
      Width = 284
      Height = 80
      BevelOuter = bvNone
      TabOrder = 0
      object Label1: TLabel
        Left = 8
        Top = 10
        Width = 80
        Height = 16
        Caption = 'User Name:'
      end
      object Label2: TLabel
        Left = 8
        Top = 46
        Width = 80
        Height = 16
        Caption = 'Password:'
      end
      object UserName: TEdit
        Left = 96
        Top = 6
        Width = 180
        Height = 24
        TabOrder = 0
      end
      object Password: TEdit
        Left = 96
        Top = 42
        Width = 180
        Height = 24
        PasswordChar = '*'
        TabOrder = 1
      end
    end
  end
end
