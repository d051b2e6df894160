/*
 * Declares a driver's statement object, with its slots in native vtable order. A statement is
 * prepared with its parameter count and then executed, or run in one step with executeImmediate;
 * either way the cursor comes back as a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.DBXpress {
	[ComImport, Guid("8D5A6C01-4E1A-4C6B-9D3E-5A0C7F1B2E03"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ISQLCommand {
		[PreserveSig] int SetOption(int eSqlCommandOption, IntPtr ulValue);
		[PreserveSig] int setParameter(ushort ulParameter, ushort ulChildPos, int eParamType, ushort uLogType, ushort uSubType, int iPrecision, int iScale, uint Length, IntPtr pBuffer, int lInd);
		[PreserveSig] int getParameter(ushort ParameterNumber, ushort ulChildPos, IntPtr Value, int Length, out int IsBlank);
		[PreserveSig] int prepare([MarshalAs(UnmanagedType.LPStr)] string SQL, ushort ParamCount);
		/// <summary>
		/// PreserveSig keeps the int status as the return value instead of throwing, so every
		/// result must be tested. The cursor is a bare pointer, not a wrapped interface.
		/// </summary>
		[PreserveSig] int execute(out IntPtr Cursor);
		[PreserveSig] int executeImmediate([MarshalAs(UnmanagedType.LPStr)] string SQL, out IntPtr Cursor);
		[PreserveSig] int getNextCursor(out IntPtr Cursor);
		[PreserveSig] int getRowsAffected(out uint Rows);
		[PreserveSig] int close();
		[PreserveSig] int getErrorMessage(IntPtr Error);
		[PreserveSig] int getErrorMessageLen(out short ErrorLen);
	}
}
