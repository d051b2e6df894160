/*
 * Pairs a name with an arbitrary value and an IncludeInDelta flag, with the layout left to the
 * runtime.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.Db {
	[StructLayout(LayoutKind.Auto)]
	public struct TPacketAttribute {
		public String Name;
		public Object Value;
		public Boolean IncludeInDelta;
	};
}
