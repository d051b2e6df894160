object GridForm: TGridForm
  Left = 40
  Top = 40
  Caption = 'Grid test'
  ClientHeight = 260
  ClientWidth = 480
  Color = clBtnFace
  Font.Height = -13
  Font.Name = 'DejaVu Sans'
  object DBNavigator1: TDBNavigator
    Left = 0
    Top = 0
    Width = 240
    Height = 25
    TabOrder = 0
  end
  object DBGrid1: TDBGrid
    Left = 0
    Top = 30
    Width = 480
    Height = 230
    TabOrder = 1
  end
end
