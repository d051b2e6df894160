/*
 * Declares a result cursor: the column count and per-column metadata describe the rows, next
 * advances one row, and the typed getters copy the current row's values into memory the caller
 * provides.
 */
using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.DBXpress {
	/// <summary>
	/// Columns are numbered from 1. The value getters write into the caller's buffer and set IsBlank
	/// non-zero for NULL.
	/// </summary>
	[ComImport, Guid("8D5A6C01-4E1A-4C6B-9D3E-5A0C7F1B2E04"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ISQLCursor {
		[PreserveSig] int GetOption(int eOption, IntPtr PropValue, short MaxLength, out short Length);
		[PreserveSig] int getErrorMessage(IntPtr Error);
		[PreserveSig] int getErrorMessageLen(out short ErrorLen);
		/// <summary>
		/// Column numbers passed to every other getter run from 1 up to the count returned here.
		/// </summary>
		[PreserveSig] int getColumnCount(out ushort pColumns);
		[PreserveSig] int getColumnName(ushort ColumnNumber, IntPtr pColumnName);
		[PreserveSig] int getColumnType(ushort ColumnNumber, out ushort puType, out ushort puSubType);
		[PreserveSig] int getColumnLength(ushort ColumnNumber, out uint pLength);
		[PreserveSig] int getColumnPrecision(ushort ColumnNumber, out short piPrecision);
		[PreserveSig] int getColumnScale(ushort ColumnNumber, out short piScale);
		[PreserveSig] int isNullable(ushort ColumnNumber, out int Nullable);
		[PreserveSig] int isReadOnly(ushort ColumnNumber, out int ReadOnly);
		/// <summary>
		/// The value getters read the row that this call made current.
		/// </summary>
		[PreserveSig] int next();
		/// <summary>
		/// Value must point at memory large enough for the column's value, because the driver
		/// writes straight into it.
		/// </summary>
		[PreserveSig] int getString(ushort ColumnNumber, IntPtr Value, out int IsBlank);
		[PreserveSig] int getShort(ushort ColumnNumber, IntPtr Value, out int IsBlank);
		[PreserveSig] int getLong(ushort ColumnNumber, IntPtr Value, out int IsBlank);
		[PreserveSig] int getDouble(ushort ColumnNumber, IntPtr Value, out int IsBlank);
		[PreserveSig] int getBcd(ushort ColumnNumber, IntPtr Value, out int IsBlank);
		[PreserveSig] int getTimeStamp(ushort ColumnNumber, IntPtr Value, out int IsBlank);
		[PreserveSig] int getTime(ushort ColumnNumber, IntPtr Value, out int IsBlank);
		[PreserveSig] int getDate(ushort ColumnNumber, IntPtr Value, out int IsBlank);
		[PreserveSig] int getBytes(ushort ColumnNumber, IntPtr Value, out int IsBlank);
		/// <summary>
		/// getBlobSize reports the blob's byte length, so the caller can size the buffer it then
		/// hands to getBlob together with that Length.
		/// </summary>
		[PreserveSig] int getBlobSize(ushort ColumnNumber, out uint Length, out int IsBlank);
		[PreserveSig] int getBlob(ushort ColumnNumber, IntPtr Value, out int IsBlank, uint Length);
	}
}
