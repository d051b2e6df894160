object StdForm: TStdForm
  Left = 40
  Top = 40
  Caption = 'Standard controls'
  ClientHeight = 300
  ClientWidth = 520
  Color = clBtnFace
  Font.Height = -13
  Font.Name = 'DejaVu Sans'
  object LeftPanel: TPanel
    Left = 0
    Top = 0
    Width = 120
    Height = 300
    Align = alLeft
    Caption = 'Left'
    Color = clAqua
    TabOrder = 0
  end
  object Splitter1: TSplitter
    Left = 120
    Top = 0
    Width = 6
    Height = 300
    OnMoved = Splitter1Moved
  end
  object RightPanel: TPanel
    Left = 126
    Top = 0
    Width = 394
    Height = 300
    Align = alClient
    BevelOuter = bvNone
    TabOrder = 1
    object Edit1: TEdit
      Left = 14
      Top = 10
      Width = 200
      Height = 24
      TabOrder = 1
      Text = 'abc'
      OnChange = Edit1Change
    end
    object Memo1: TMemo
      Left = 14
      Top = 44
      Width = 200
      Height = 90
      TabOrder = 2
    end
    object CheckBox1: TCheckBox
      Left = 14
      Top = 144
      Width = 150
      Height = 22
      Caption = 'Check me'
      TabOrder = 3
      OnClick = CheckBox1Click
    end
    object SpeedButton1: TSpeedButton
      Left = 14
      Top = 176
      Width = 100
      Height = 26
      Caption = 'Speed'
      OnClick = SpeedButton1Click
    end
    object MaskEdit1: TMaskEdit
      Left = 14
      Top = 212
      Width = 120
      Height = 24
      EditMask = '000-00;1;_'
      TabOrder = 4
    end
    object Button1: TButton
      Left = 234
      Top = 10
      Width = 90
      Height = 26
      Caption = 'Button'
      TabOrder = 5
      OnClick = Button1Click
    end
    object Bevel1: TBevel
      Left = 234
      Top = 50
      Width = 120
      Height = 40
    end
    object GroupBox1: TGroupBox
      Left = 234
      Top = 100
      Width = 140
      Height = 80
      Caption = 'Group'
      TabOrder = 6
    end
  end
end
