using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.DBXpress {
	/// <summary>
	/// What the trace callback's CBInfo points at: the text (NUL-terminated, 1024 bytes at most), its
	/// category, the client value set through eConnCallBackInfo and the text's length.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1, CharSet=CharSet.Ansi)]
	public struct SQLTRACEDesc {
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=1024)]
		public string pszTrace;
		public UInt32 eTraceCat;
		public Int32 ClientData;
		public UInt16 uTotalMsgLen;
	};
}
