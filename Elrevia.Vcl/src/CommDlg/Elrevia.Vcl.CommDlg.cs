using System;
using System.Configuration.Assemblies;
using Elrevia.Delphi;                  // Pascal compatibility library by Elrevia

namespace Elrevia.Vcl.CommDlg {
/// <summary>
/// The window handle is passed as a UInt32 marked with the HWND attribute rather than as a managed
/// handle type.
/// </summary>
public delegate UInt32 TFNCommDlgHook([Elrevia.Vcl.Windows.HWND] UInt32 Wnd, UInt32 Message, Int32 wParam, Int32 lParam);
} // Elrevia.Vcl.CommDlg
