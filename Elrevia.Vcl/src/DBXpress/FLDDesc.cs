/*
 * Describes one field as a packed, padding-free record for marshalling; szName and iUnUsed marshal
 * as inline fixed-size blocks.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.DBXpress {
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct FLDDesc {
		public UInt16 iFldNum;
		[MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=32)]
		public string szName;
		public UInt16 iFldType;
		public UInt16 iSubType;
		public Int16 iUnits1;
		public Int16 iUnits2;
		public UInt16 iOffset;
		public UInt32 iLen;
		public UInt16 iNullOffset;
		public FLDVchk efldvVchk;
		public FLDRights efldrRights;
		public WordBool bCalcField;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=2)]
		public UInt16[] iUnUsed;
		/// <summary>
		/// Allocates the two elements that the marshalled layout declares for iUnUsed.
		/// </summary>
		public void __Initialize__() {
			iUnUsed = new UInt16[2];
		}
		/// <summary>
		/// Struct copies share one array, so this gives this copy its own.
		/// </summary>
		public void CloneUnUsed() {
			iUnUsed = iUnUsed.Clone() as UInt16[];
		}
	};
}
