/*
 * Declares the driver's catalog reader. Options narrow or describe the catalog, and each get call
 * returns a schema cursor as a raw pointer that the caller reads through ISQLCursor.
 */
using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.DBXpress {
	/// <summary>
	/// Each get method opens a schema cursor (ISQLCursor) with the dbExpress column names, such as
	/// TABLE_NAME, COLUMN_NAME, INDEX_NAME, INDEX_TYPE, SORT_ORDER, PROC_NAME and PARAM_*.
	/// </summary>
	[ComImport, Guid("8D5A6C01-4E1A-4C6B-9D3E-5A0C7F1B2E05"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ISQLMetaData {
		[PreserveSig] int SetOption(int eDOption, IntPtr PropValue);
		/// <summary>
		/// Same buffer protocol as the connection's GetOption: the caller passes the PropValue
		/// buffer and its MaxLength, and gets the written Length back.
		/// </summary>
		[PreserveSig] int GetOption(int eDOption, IntPtr PropValue, short MaxLength, out short Length);
		[PreserveSig] int getObjectList(int eObjType, out IntPtr Cursor);
		/// <summary>
		/// LPStr marshalling sends each name as a NUL-terminated ANSI copy; a null string arrives
		/// as a null pointer.
		/// </summary>
		[PreserveSig] int getTables([MarshalAs(UnmanagedType.LPStr)] string TableName, uint TableType, out IntPtr Cursor);
		[PreserveSig] int getProcedures([MarshalAs(UnmanagedType.LPStr)] string ProcedureName, uint ProcType, out IntPtr Cursor);
		[PreserveSig] int getColumns([MarshalAs(UnmanagedType.LPStr)] string TableName, [MarshalAs(UnmanagedType.LPStr)] string ColumnName, uint ColType, out IntPtr Cursor);
		[PreserveSig] int getProcedureParams([MarshalAs(UnmanagedType.LPStr)] string ProcName, [MarshalAs(UnmanagedType.LPStr)] string ParamName, out IntPtr Cursor);
		[PreserveSig] int getIndices([MarshalAs(UnmanagedType.LPStr)] string TableName, uint IndexType, out IntPtr Cursor);
		[PreserveSig] int getErrorMessage(IntPtr Error);
		[PreserveSig] int getErrorMessageLen(out short ErrorLen);
	}
}
