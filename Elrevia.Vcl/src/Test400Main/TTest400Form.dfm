object Test400Form: TTest400Form
  Left = 40
  Top = 40
  Caption = 'Test400'
  ClientHeight = 520
  ClientWidth = 760
  Color = clBtnFace
  Font.Height = -13
  Font.Name = 'DejaVu Sans'
  OnCreate = FormCreate
  object CmdPanel: TPanel
    Left = 0
    Top = 0
    Width = 760
    Height = 130
    Align = alTop
    BevelOuter = bvNone
    TabOrder = 0
    object Label1: TLabel
      Left = 8
      Top = 10
      Width = 60
      Height = 16
      Caption = 'System'
    end
    object Label2: TLabel
      Left = 8
      Top = 40
      Width = 60
      Height = 16
      Caption = 'User'
    end
    object Label3: TLabel
      Left = 8
      Top = 70
      Width = 60
      Height = 16
      Caption = 'Password'
    end
    object Label4: TLabel
      Left = 260
      Top = 10
      Width = 60
      Height = 16
      Caption = 'Query'
    end
    object Label5: TLabel
      Left = 8
      Top = 100
      Width = 60
      Height = 16
      Caption = 'Parameter'
    end
    object edAS400: TEdit
      Left = 90
      Top = 6
      Width = 150
      Height = 24
      TabOrder = 0
      Text = '*'
    end
    object edUser: TEdit
      Left = 90
      Top = 36
      Width = 150
      Height = 24
      TabOrder = 1
    end
    object edPassword: TEdit
      Left = 90
      Top = 66
      Width = 150
      Height = 24
      PasswordChar = '*'
      TabOrder = 2
    end
    object Edit1: TEdit
      Left = 90
      Top = 96
      Width = 150
      Height = 24
      TabOrder = 3
      Text = 'TX'
    end
    object mnQuery: TMemo
      Left = 320
      Top = 6
      Width = 430
      Height = 54
      Lines.Strings = (
        'select * from QIWS.QCUSTCDT where STATE = :STATE')
      TabOrder = 4
    end
    object Mon: TCheckBox
      Left = 320
      Top = 68
      Width = 90
      Height = 22
      Caption = 'Monitor'
      TabOrder = 5
    end
    object OpenBtn: TSpeedButton
      Left = 420
      Top = 66
      Width = 90
      Height = 26
      Caption = 'Open'
      OnClick = OpenBtnClick
    end
    object ApplyButton: TSpeedButton
      Left = 520
      Top = 66
      Width = 90
      Height = 26
      Caption = 'Apply'
      OnClick = ApplyButtonClick
    end
    object SpeedTestBtn: TSpeedButton
      Left = 620
      Top = 66
      Width = 110
      Height = 26
      Caption = 'Speed test'
      OnClick = SpeedTestBtnClick
    end
    object DBNavigator1: TDBNavigator
      Left = 320
      Top = 98
      Width = 240
      Height = 25
      DataSource = DataSource1
      TabOrder = 6
    end
  end
  object Log: TMemo
    Left = 0
    Top = 420
    Width = 760
    Height = 100
    Align = alBottom
    ScrollBars = ssVertical
    TabOrder = 2
  end
  object Splitter1: TSplitter
    Left = 0
    Top = 414
    Width = 760
    Align = alBottom
    Height = 6
  end
  object DBGrid1: TDBGrid
    Left = 0
    Top = 130
    Width = 760
    Height = 284
    Align = alClient
    DataSource = DataSource1
    TabOrder = 1
  end
  object DataSource1: TDataSource
    DataSet = ClientDataSet1
    Left = 24
    Top = 160
  end
  object ClientDataSet1: TClientDataSet
    ProviderName = 'DataSetProvider1'
    Left = 64
    Top = 160
  end
  object DataSetProvider1: TDataSetProvider
    DataSet = SQLQuery1
    Left = 104
    Top = 160
  end
  object SQLQuery1: TSQLQuery
    SQLConnection = AS400Connection
    Left = 144
    Top = 160
  end
  object AS400Connection: TSQLConnection
    DriverName = 'iSeries'
    GetDriverFunc = 'getSQLDriverISERIES'
    LibraryName = 'dbexpca400.dll'
    LoginPrompt = False
    VendorLib = 'dbexpca400.dll'
    Left = 184
    Top = 160
  end
end
