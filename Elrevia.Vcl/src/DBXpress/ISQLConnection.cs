/*
 * Declares a driver connection: connect with ANSI server, user and password text, then obtain
 * statement and metadata objects, set or read options and run transactions, each call returning a
 * status code.
 */
using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.DBXpress {
	/// <summary>
	/// Option values travel as IntPtr: a number, a callback or a pointer to ANSI text.
	/// </summary>
	[ComImport, Guid("8D5A6C01-4E1A-4C6B-9D3E-5A0C7F1B2E02"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ISQLConnection {
		[PreserveSig] int connect([MarshalAs(UnmanagedType.LPStr)] string ServerName, [MarshalAs(UnmanagedType.LPStr)] string UserName, [MarshalAs(UnmanagedType.LPStr)] string Password);
		[PreserveSig] int disconnect();
		[PreserveSig] int getSQLCommand(out IntPtr pComm);
		[PreserveSig] int getSQLMetaData(out IntPtr pMetaData);
		[PreserveSig] int SetOption(int eConnectOption, IntPtr lValue);
		/// <summary>
		/// PropValue is the caller's buffer of MaxLength bytes; Length comes back with the size the
		/// driver filled in.
		/// </summary>
		[PreserveSig] int GetOption(int eDOption, IntPtr PropValue, short MaxLength, out short Length);
		[PreserveSig] int beginTransaction(IntPtr TranDesc);
		[PreserveSig] int commit(IntPtr TranDesc);
		[PreserveSig] int rollback(IntPtr TranDesc);
		[PreserveSig] int getErrorMessage(IntPtr Error);
		[PreserveSig] int getErrorMessageLen(out short ErrorLen);
	}
}
