/*
 * Declares a monitor-enumeration callback delegate that returns a bool.
 */
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.Types;

namespace Elrevia.Vcl.MultiMon
{
    public delegate bool TMonitorEnumProc([HMONITOR] int hm, [HDC] uint dc, TRect r, int l);
}
