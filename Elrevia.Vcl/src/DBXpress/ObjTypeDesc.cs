using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.DBXpress {
	/// <summary>
	/// Asked for through eCurObjectTypeName: the field number goes in, the type name comes back.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1, CharSet=CharSet.Ansi)]
	public struct ObjTypeDesc {
		public UInt16 iFldNum;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
		public string szTypeName;
	};
}
