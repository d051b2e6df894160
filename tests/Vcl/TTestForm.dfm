object TestForm: TTestForm
  Left = 40
  Top = 40
  Caption = 'Form resource test'
  ClientHeight = 200
  ClientWidth = 360
  Color = clBtnFace
  Font.Height = -13
  Font.Name = 'DejaVu Sans'
  OnCreate = FormCreate
  object Panel1: TPanel
    Left = 0
    Top = 0
    Width = 360
    Height = 60
    Align = alTop
    BevelOuter = bvRaised
    Color = clAqua
    TabOrder = 0
    OnClick = Panel1Click
    object Label1: TLabel
      Left = 16
      Top = 20
      Width = 200
      Height = 20
      Caption = 'Hello from the form file'
      OnClick = Label1Click
      Font.Height = -15
      Font.Style = [fsBold]
    end
  end
end
