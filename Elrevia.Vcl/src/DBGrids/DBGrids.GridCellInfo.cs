/*
 * Declares one internal auto-layout struct pairing a rectangle with a byte offset.
 */
using System;
using System.Runtime.InteropServices;
using System.Configuration.Assemblies;
using Elrevia.Delphi;                  // Pascal compatibility library by Elrevia

namespace Elrevia.Vcl.DBGrids {
[StructLayout(LayoutKind.Auto)]
internal struct GridCellInfo
{
	public Elrevia.Vcl.Types.TRect ARect; public Byte FrameOffs;
}
} // Elrevia.Vcl.DBGrids
