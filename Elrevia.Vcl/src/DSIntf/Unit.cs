/*
 * Declares two byte-packed, sequential-layout structs that mirror native dataset and index
 * descriptors, with fixed-size inline strings and arrays for marshaling; arrays must be allocated
 * by __Initialize__ and re-cloned after a struct copy.
 */
using Elrevia.Delphi.System;
using Elrevia.Vcl;
using System.Runtime.InteropServices;
namespace Elrevia.Vcl.DSIntf {
	[StructLayout(LayoutKind.Sequential, Pack=1)] public struct DSProps {
		/// <summary>
		/// Marshaled inline as a fixed 261-character buffer.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=261)] public string szName;
		public int iFields;
		public int iRecBufSize;
		public int iBookMarkSize;
		public LongBool bReadOnly;
		public int iIndexes;
		public int iOptParams;
		public LongBool bDelta;
		public int iLCID;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)] public int[] iUnused;
		/// <summary>
		/// Allocates the array at the length its MarshalAs attribute declares.
		/// </summary>
		public void __Initialize__() {
			iUnused = new int[8];
		}
		/// <summary>
		/// Copying the struct copies only the array reference, so this gives the copy its own
		/// array.
		/// </summary>
		public void CloneUnusedArray() {
			iUnused = iUnused.Clone() as int[];
		}
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)] public partial struct DSIDXDesc {
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)] public string szName;
		public int iFields;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=16)] public int[] iKeyFields;
		public int iKeyLen;
		public LongBool bUnique;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=16)] public int[] bDescending;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=16)] public int[] bCaseInsensitive;
		public void __Initialize__() {
			bCaseInsensitive = new int[16];
			bDescending = new int[16];
			iKeyFields = new int[16];
		}
		/// <summary>
		/// Needs __Initialize__ first, since cloning a null array throws.
		/// </summary>
		public void CloneIndexArrays() {
			bCaseInsensitive = bCaseInsensitive.Clone() as int[];
			bDescending = bDescending.Clone() as int[];
			iKeyFields = iKeyFields.Clone() as int[];
		}
	}
}
