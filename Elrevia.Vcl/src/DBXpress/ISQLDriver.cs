using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.DBXpress {
	/// <summary>
	/// The driver object that GetDriverFunc returns. The driver interfaces are native IUnknown objects;
	/// their methods are declared in vtable order (after IUnknown) and return the driver status.
	/// </summary>
	[ComImport, Guid("8D5A6C01-4E1A-4C6B-9D3E-5A0C7F1B2E01"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ISQLDriver {
		[PreserveSig] int getSQLConnection(out IntPtr pConn);
		[PreserveSig] int SetOption(int eDOption, IntPtr PropValue);
	}
}
