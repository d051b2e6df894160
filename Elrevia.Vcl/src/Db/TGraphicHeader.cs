/*
 * Groups Count, HType and Size, and Auto layout lets the runtime choose their order.
 */
using System.Runtime.InteropServices;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.Db
{
	[StructLayout(LayoutKind.Auto)]
	internal struct TGraphicHeader
	{
		public ushort Count;
		public ushort HType;
		public int Size;
	}
}
