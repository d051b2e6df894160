/*
 * Maps SqlExpr's handle-based calls onto COM-style driver objects. Apart from GetSQLDriver, which
 * builds the driver through the module's exported factory, each wrapper passes its handle to Call.
 * Call gets the runtime wrapper for that handle, casts it to the driver interface and runs one
 * method; the wrapper then copies the driver's results from locals into the caller's ref or out
 * parameters. Outgoing text is copied to unmanaged ANSI memory by WithText, incoming text lands in
 * a ReadText buffer, and 4-byte option values travel through a ReadInt buffer; each of these frees
 * its memory before returning. Handles obtained from one object, such as a connection from a
 * driver or a cursor from a command, are used with their own group's functions and dropped through
 * Release.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Elrevia.Delphi;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.DBXpress {
	/// <summary>
	/// The calls SqlExpr makes on a dbExpress driver. A handle is the driver object's interface
	/// pointer; each function calls the matching method of the object behind it and returns the
	/// driver status (0 is success). A zero handle gives status 4 (invalid handle). The release
	/// functions drop the object, after which the handle is no longer valid.
	/// </summary>
	public partial class Unit {
		/// <summary>
		/// Signature of the driver module's exported factory: stdcall, with both names marshaled as
		/// ANSI strings that the marshaler frees after the call. The new driver's interface pointer
		/// comes back through pDriver.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int TGetDriverFunc([MarshalAs(UnmanagedType.LPStr)] string VendorLib, [MarshalAs(UnmanagedType.LPStr)] string SResourceFile, out IntPtr pDriver);

		/// <summary>
		/// Finds the exported GetDriverFunc in the loaded driver module and lets it create the driver.
		/// A missing entry gives status 22 (driver initialization failed).
		/// </summary>
		public static ushort GetSQLDriver(int hModule, string GetDriverFunc, string VendorLib, string SResourceFile, ref IntPtr pDriver) {
			// hModule must be a module the caller has already loaded. The export is looked up by
			// the name given in GetDriverFunc, not by a fixed name.
			IntPtr Proc = Elrevia.Vcl.Windows.Unit.GetProcAddress((IntPtr)hModule, GetDriverFunc);
			if (Proc == IntPtr.Zero) {
				// Status 22 is returned without touching pDriver, so the caller's previous value
				// survives a failed lookup.
				return 22;
			}
			// A new delegate is built over the raw export on each call. It is used once here and
			// needs no lifetime beyond this call.
			TGetDriverFunc GetDriver = (TGetDriverFunc)Marshal.GetDelegateForFunctionPointer(Proc, typeof(TGetDriverFunc));
			// The factory's int status is narrowed to ushort unchecked, so 0 stays 0 but -1 comes
			// back as 65535. Because pDriver is an out argument, it is always written, even on
			// failure.
			return (ushort)GetDriver(VendorLib, SResourceFile, out pDriver);
		}

		// The runtime keeps one wrapper per native object, so getting it for every call is cheap.
		static ushort Call<T>(IntPtr Handle, Func<T, int> Method) where T : class {
			// Every wrapper except GetSQLDriver and the release functions reaches the driver
			// through here, so the zero-handle check lives in one place. Status 4 comes back
			// before any interop, and Method never runs.
			if (Handle == IntPtr.Zero) {
				return 4;
			}
			// The cast to T queries the native object for T's interface. An object that lacks it
			// makes the cast throw InvalidCastException instead of returning a status. Method's
			// int result is narrowed to ushort unchecked.
			return (ushort)Method((T)Marshal.GetObjectForIUnknown(Handle));
		}

		// The wrapper's reference goes first, then the owner's, so the native object is freed now.
		static ushort Release(IntPtr Handle) {
			// Same zero-handle rule as Call: status 4 is returned and nothing is released.
			if (Handle == IntPtr.Zero) {
				return 4;
			}
			// FinalReleaseComObject drops every reference the runtime wrapper holds, whatever its
			// count. Managed code still holding that wrapper can no longer call through it.
			Marshal.FinalReleaseComObject(Marshal.GetObjectForIUnknown(Handle));
			// This drops the reference that came with the handle itself. The status is always 0,
			// because the counts these calls return are ignored.
			Marshal.Release(Handle);
			return 0;
		}

		static ushort WithText(string Value, Func<IntPtr, ushort> Method) {
			// A null string becomes a zero pointer, so the driver receives NULL. Otherwise the
			// text is copied into newly allocated unmanaged memory in the system ANSI code page,
			// with a terminating NUL.
			IntPtr Text = Value == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(Value);
			try {
				// The pointer is valid only while Method runs, so the driver has to copy anything
				// it keeps past the call.
				return Method(Text);
			}
			finally {
				// The finally block frees the copy even when Method throws, for example from the
				// interface cast in Call.
				if (Text != IntPtr.Zero) {
					Marshal.FreeHGlobal(Text);
				}
			}
		}

		// Text the driver writes into a buffer of Size bytes plus a terminator is appended to Dest.
		static int ReadText(StringBuilder Dest, int Size, Func<IntPtr, int> Method) {
			// One byte more than Size so that a Size-byte text still fits its NUL. A reported
			// error length of 40 gives a 41-byte buffer, and getColumnName's fixed 255 gives 256.
			IntPtr Buffer = Marshal.AllocHGlobal(Size + 1);
			try {
				// Zeroing the first byte makes the buffer an empty string. A successful call that
				// writes nothing then appends "" rather than leftover memory.
				Marshal.WriteByte(Buffer, 0, 0);
				int Status = Method(Buffer);
				// Dest is only appended to, never cleared, and only on status 0. On failure it
				// keeps whatever it held before.
				if (Status == 0) {
					// Reading stops at the first NUL, so text with an embedded zero byte is cut
					// there.
					Dest.Append(Marshal.PtrToStringAnsi(Buffer));
				}
				return Status;
			}
			finally {
				Marshal.FreeHGlobal(Buffer);
			}
		}

		// A 4-byte option value read through a buffer.
		static ushort ReadInt(ref int Value, Func<IntPtr, ushort> Method) {
			// Four bytes hold the int, uint, LongBool and single-character option values that pass
			// through here.
			IntPtr Buffer = Marshal.AllocHGlobal(4);
			try {
				// The buffer is seeded with the caller's value. A driver that writes fewer than 4
				// bytes, or none, leaves the untouched bytes as they came in.
				Marshal.WriteInt32(Buffer, Value);
				ushort Status = Method(Buffer);
				// The value is read back whatever the status, so on failure the caller gets the
				// seed unless the driver wrote before failing.
				Value = Marshal.ReadInt32(Buffer);
				return Status;
			}
			finally {
				Marshal.FreeHGlobal(Buffer);
			}
		}

		// ---- driver ----
		public static ushort ISQLDriver_SetOption(IntPtr Handle, TSQLDriverOption eDOption, int PropValue) {
			// The int option value travels as a pointer-sized argument, not as a pointer. In a
			// 64-bit process, (IntPtr)(-1) sign-extends to all ones.
			return Call<ISQLDriver>(Handle, o => o.SetOption((int)eDOption, (IntPtr)PropValue));
		}
		public static ushort ISQLDriver_getSQLConnection(IntPtr Handle, ref IntPtr pConn) {
			// Lambdas cannot capture ref or out parameters, so a local collects the driver's
			// pointer and is copied out afterwards. Because it starts at zero, a zero handle
			// yields status 4 and pConn zero.
			IntPtr p = IntPtr.Zero;
			ushort Status = Call<ISQLDriver>(Handle, o => o.getSQLConnection(out p));
			pConn = p;
			return Status;
		}
		public static ushort ISQLDriver_release(IntPtr Handle) {
			return Release(Handle);
		}

		// ---- connection ----
		public static ushort ISQLConnection_connect(IntPtr Handle, string ServerName, string UserName, string Password) {
			return Call<ISQLConnection>(Handle, o => o.connect(ServerName, UserName, Password));
		}
		public static ushort ISQLConnection_disconnect(IntPtr Handle) {
			return Call<ISQLConnection>(Handle, o => o.disconnect());
		}
		public static ushort ISQLConnection_release(IntPtr Handle) {
			return Release(Handle);
		}
		public static ushort ISQLConnection_getSQLCommand(IntPtr Handle, out IntPtr pComm) {
			IntPtr p = IntPtr.Zero;
			ushort Status = Call<ISQLConnection>(Handle, o => o.getSQLCommand(out p));
			pComm = p;
			return Status;
		}
		public static ushort ISQLConnection_getSQLMetaData(IntPtr Handle, out IntPtr pMetaData) {
			IntPtr p = IntPtr.Zero;
			ushort Status = Call<ISQLConnection>(Handle, o => o.getSQLMetaData(out p));
			pMetaData = p;
			return Status;
		}
		public static ushort ISQLConnection_SetOption(IntPtr Handle, TSQLConnectionOption eConnectOption, int lValue) {
			return Call<ISQLConnection>(Handle, o => o.SetOption((int)eConnectOption, (IntPtr)lValue));
		}
		public static ushort ISQLConnection_SetOption(IntPtr Handle, TSQLConnectionOption eConnectOption, string lValue) {
			// The text copy wraps the whole Call, so it is freed only after the driver returns
			// from SetOption. A null lValue sends a zero pointer.
			return WithText(lValue, Text => Call<ISQLConnection>(Handle, o => o.SetOption((int)eConnectOption, Text)));
		}
		/// <summary>
		/// Hands the trace callback to the driver; null clears it.
		/// </summary>
		public static ushort ISQLConnection_SetOption(IntPtr Handle, TSQLConnectionOption eConnectOption, TSQLCallbackEvent lValue) {
			IntPtr Proc = lValue == null ? IntPtr.Zero : Marshal.GetFunctionPointerForDelegate(lValue);
			return Call<ISQLConnection>(Handle, o => o.SetOption((int)eConnectOption, Proc));
		}
		public static ushort ISQLConnection_GetOption(IntPtr Handle, TSQLConnectionOption eDOption, IntPtr PropValue, short MaxLength, out short Length) {
			short n = 0;
			// PropValue is the caller's buffer of MaxLength bytes. It is handed through unchanged,
			// and Length receives the length the driver reports.
			ushort Status = Call<ISQLConnection>(Handle, o => o.GetOption((int)eDOption, PropValue, MaxLength, out n));
			Length = n;
			return Status;
		}
		public static ushort ISQLConnection_GetOption(IntPtr Handle, TSQLConnectionOption eDOption, ref uint PropValue, short MaxLength, out short Length) {
			short n = 0;
			// The uint goes through int unchecked, keeping its bits: 4294967295 seeds the buffer
			// as -1 and comes back as 4294967295.
			int Value = (int)PropValue;
			// Reuses the IntPtr overload above, which does its own handle check, with ReadInt's
			// 4-byte buffer standing in for PropValue.
			ushort Status = ReadInt(ref Value, Buffer => ISQLConnection_GetOption(Handle, eDOption, Buffer, MaxLength, out n));
			PropValue = (uint)Value;
			Length = n;
			return Status;
		}
		public static ushort ISQLConnection_beginTransaction(IntPtr Handle, IntPtr TranDesc) {
			// TranDesc points at the caller's transaction descriptor and is passed through
			// unchanged. Begin, commit and rollback each take the same kind of pointer.
			return Call<ISQLConnection>(Handle, o => o.beginTransaction(TranDesc));
		}
		public static ushort ISQLConnection_commit(IntPtr Handle, IntPtr TranDesc) {
			return Call<ISQLConnection>(Handle, o => o.commit(TranDesc));
		}
		public static ushort ISQLConnection_rollback(IntPtr Handle, IntPtr TranDesc) {
			return Call<ISQLConnection>(Handle, o => o.rollback(TranDesc));
		}
		public static ushort ISQLConnection_getErrorMessageLen(IntPtr Handle, out short ErrorLen) {
			short n = 0;
			ushort Status = Call<ISQLConnection>(Handle, o => o.getErrorMessageLen(out n));
			ErrorLen = n;
			return Status;
		}
		public static ushort ISQLConnection_getErrorMessage(IntPtr Handle, StringBuilder Error) {
			short n;
			// Two round trips: the length first, then a buffer sized from it. A failed length call
			// returns its own status and leaves Error untouched.
			ushort Status = ISQLConnection_getErrorMessageLen(Handle, out n);
			// ReadText runs inside Call, so the buffer size n is the length reported just before.
			// n is a short and widens to int for the allocation.
			return Status != 0 ? Status : Call<ISQLConnection>(Handle, o => ReadText(Error, n, o.getErrorMessage));
		}

		// ---- command ----
		public static ushort ISQLCommand_SetOption(IntPtr Handle, TSQLCommandOption eSqlCommandOption, int ulValue) {
			return Call<ISQLCommand>(Handle, o => o.SetOption((int)eSqlCommandOption, (IntPtr)ulValue));
		}
		/// <summary>
		/// pBuffer holds the value as TParam.GetData writes it; lInd non-zero binds NULL.
		/// </summary>
		public static ushort ISQLCommand_setParameter(IntPtr Handle, ushort ulParameter, ushort ulChildPos, TSTMTParamType eParamType, ushort uLogType, ushort uSubType, int iPrecision, int iScale, uint Length, IntPtr pBuffer, int lInd) {
			// All arguments pass straight through. The enum goes across as its int value, for
			// example paramINOUT as 3.
			return Call<ISQLCommand>(Handle, o => o.setParameter(ulParameter, ulChildPos, (int)eParamType, uLogType, uSubType, iPrecision, iScale, Length, pBuffer, lInd));
		}
		public static ushort ISQLCommand_getParameter(IntPtr Handle, ushort ParameterNumber, ushort ulChildPos, IntPtr Value, int Length, ref int IsBlank) {
			int n = 0;
			// IsBlank gets the driver's flag. With a zero handle it is set to 0, since n starts at
			// 0 and Method never runs.
			ushort Status = Call<ISQLCommand>(Handle, o => o.getParameter(ParameterNumber, ulChildPos, Value, Length, out n));
			IsBlank = n;
			return Status;
		}
		public static ushort ISQLCommand_prepare(IntPtr Handle, string SQL, ushort ParamCount) {
			return Call<ISQLCommand>(Handle, o => o.prepare(SQL, ParamCount));
		}
		/// <summary>
		/// Cursor stays zero for a statement that returns no rows.
		/// </summary>
		public static ushort ISQLCommand_execute(IntPtr Handle, ref IntPtr Cursor) {
			IntPtr p = IntPtr.Zero;
			// Cursor is overwritten even on failure. A zero handle returns status 4 and sets
			// Cursor to zero, dropping whatever the caller passed in.
			ushort Status = Call<ISQLCommand>(Handle, o => o.execute(out p));
			Cursor = p;
			return Status;
		}
		public static ushort ISQLCommand_executeImmediate(IntPtr Handle, string SQL, ref IntPtr Cursor) {
			IntPtr p = IntPtr.Zero;
			ushort Status = Call<ISQLCommand>(Handle, o => o.executeImmediate(SQL, out p));
			Cursor = p;
			return Status;
		}
		public static ushort ISQLCommand_getNextCursor(IntPtr Handle, ref IntPtr Cursor) {
			IntPtr p = IntPtr.Zero;
			ushort Status = Call<ISQLCommand>(Handle, o => o.getNextCursor(out p));
			Cursor = p;
			return Status;
		}
		public static ushort ISQLCommand_getRowsAffected(IntPtr Handle, ref uint Rows) {
			uint n = 0;
			ushort Status = Call<ISQLCommand>(Handle, o => o.getRowsAffected(out n));
			Rows = n;
			return Status;
		}
		public static ushort ISQLCommand_close(IntPtr Handle) {
			return Call<ISQLCommand>(Handle, o => o.close());
		}
		public static ushort ISQLCommand_release(IntPtr Handle) {
			return Release(Handle);
		}
		public static ushort ISQLCommand_getErrorMessageLen(IntPtr Handle, out short ErrorLen) {
			short n = 0;
			ushort Status = Call<ISQLCommand>(Handle, o => o.getErrorMessageLen(out n));
			ErrorLen = n;
			return Status;
		}
		public static ushort ISQLCommand_getErrorMessage(IntPtr Handle, StringBuilder Error) {
			short n;
			ushort Status = ISQLCommand_getErrorMessageLen(Handle, out n);
			return Status != 0 ? Status : Call<ISQLCommand>(Handle, o => ReadText(Error, n, o.getErrorMessage));
		}

		// ---- cursor ----
		public static ushort ISQLCursor_GetOption(IntPtr Handle, TSQLCursorOption eOption, IntPtr PropValue, short MaxLength, out short Length) {
			short n = 0;
			ushort Status = Call<ISQLCursor>(Handle, o => o.GetOption((int)eOption, PropValue, MaxLength, out n));
			Length = n;
			return Status;
		}
		public static ushort ISQLCursor_getErrorMessageLen(IntPtr Handle, out short ErrorLen) {
			short n = 0;
			ushort Status = Call<ISQLCursor>(Handle, o => o.getErrorMessageLen(out n));
			ErrorLen = n;
			return Status;
		}
		public static ushort ISQLCursor_getErrorMessage(IntPtr Handle, StringBuilder Error) {
			short n;
			ushort Status = ISQLCursor_getErrorMessageLen(Handle, out n);
			return Status != 0 ? Status : Call<ISQLCursor>(Handle, o => ReadText(Error, n, o.getErrorMessage));
		}
		public static ushort ISQLCursor_getColumnCount(IntPtr Handle, ref ushort pColumns) {
			ushort n = 0;
			ushort Status = Call<ISQLCursor>(Handle, o => o.getColumnCount(out n));
			pColumns = n;
			return Status;
		}
		public static ushort ISQLCursor_getColumnName(IntPtr Handle, ushort ColumnNumber, StringBuilder pColumnName) {
			// Column names get a fixed 255-byte area plus the NUL, with no length call first.
			return Call<ISQLCursor>(Handle, o => ReadText(pColumnName, 255, Buffer => o.getColumnName(ColumnNumber, Buffer)));
		}
		public static ushort ISQLCursor_getColumnType(IntPtr Handle, ushort ColumnNumber, ref ushort puType, ref ushort puSubType) {
			ushort t = 0, s = 0;
			ushort Status = Call<ISQLCursor>(Handle, o => o.getColumnType(ColumnNumber, out t, out s));
			puType = t;
			puSubType = s;
			return Status;
		}
		public static ushort ISQLCursor_getColumnLength(IntPtr Handle, ushort ColumnNumber, ref uint pLength) {
			uint n = 0;
			ushort Status = Call<ISQLCursor>(Handle, o => o.getColumnLength(ColumnNumber, out n));
			pLength = n;
			return Status;
		}
		public static ushort ISQLCursor_getColumnPrecision(IntPtr Handle, ushort ColumnNumber, ref short piPrecision) {
			short n = 0;
			ushort Status = Call<ISQLCursor>(Handle, o => o.getColumnPrecision(ColumnNumber, out n));
			piPrecision = n;
			return Status;
		}
		public static ushort ISQLCursor_getColumnScale(IntPtr Handle, ushort ColumnNumber, ref short piScale) {
			short n = 0;
			ushort Status = Call<ISQLCursor>(Handle, o => o.getColumnScale(ColumnNumber, out n));
			piScale = n;
			return Status;
		}
		public static ushort ISQLCursor_isNullable(IntPtr Handle, ushort ColumnNumber, ref LongBool Nullable) {
			int n = 0;
			ushort Status = Call<ISQLCursor>(Handle, o => o.isNullable(ColumnNumber, out n));
			// The driver's int flag becomes a LongBool by cast. The local starts at 0, so a zero
			// handle reports LongBool 0.
			Nullable = (LongBool)n;
			return Status;
		}
		public static ushort ISQLCursor_isReadOnly(IntPtr Handle, ushort ColumnNumber, ref LongBool ReadOnly) {
			int n = 0;
			ushort Status = Call<ISQLCursor>(Handle, o => o.isReadOnly(ColumnNumber, out n));
			ReadOnly = (LongBool)n;
			return Status;
		}
		/// <summary>
		/// 0 for a row, 10 at the end of the rows.
		/// </summary>
		public static ushort ISQLCursor_next(IntPtr Handle) {
			return Call<ISQLCursor>(Handle, o => o.next());
		}
		public static ushort ISQLCursor_release(IntPtr Handle) {
			return Release(Handle);
		}

		// The value getters: the buffer gets the value in the field's record format, IsNull says NULL.
		delegate int TGetValue(ISQLCursor Cursor, out int IsBlank);
		static ushort GetValue(IntPtr Handle, ref LongBool IsNull, TGetValue Method) {
			// n starts at 1, so a zero handle (status 4, Method never called) sets IsNull from 1
			// rather than 0.
			int n = 1;
			// A custom delegate type is needed because Func cannot declare an out parameter. Each
			// getter below passes a lambda that forwards the column number and buffer.
			ushort Status = Call<ISQLCursor>(Handle, o => Method(o, out n));
			IsNull = (LongBool)n;
			return Status;
		}
		/// <summary>
		/// ANSI text with a terminating NUL, cut to the column length.
		/// </summary>
		public static ushort ISQLCursor_getString(IntPtr Handle, ushort ColumnNumber, IntPtr Value, ref LongBool IsNull) {
			return GetValue(Handle, ref IsNull, (ISQLCursor o, out int n) => o.getString(ColumnNumber, Value, out n));
		}
		public static ushort ISQLCursor_getShort(IntPtr Handle, ushort ColumnNumber, IntPtr Value, ref LongBool IsNull) {
			return GetValue(Handle, ref IsNull, (ISQLCursor o, out int n) => o.getShort(ColumnNumber, Value, out n));
		}
		public static ushort ISQLCursor_getLong(IntPtr Handle, ushort ColumnNumber, IntPtr Value, ref LongBool IsNull) {
			return GetValue(Handle, ref IsNull, (ISQLCursor o, out int n) => o.getLong(ColumnNumber, Value, out n));
		}
		public static ushort ISQLCursor_getDouble(IntPtr Handle, ushort ColumnNumber, IntPtr Value, ref LongBool IsNull) {
			return GetValue(Handle, ref IsNull, (ISQLCursor o, out int n) => o.getDouble(ColumnNumber, Value, out n));
		}
		/// <summary>
		/// The 34-byte BCD form (precision, sign and places, packed digits).
		/// </summary>
		public static ushort ISQLCursor_getBcd(IntPtr Handle, ushort ColumnNumber, IntPtr Value, ref LongBool IsNull) {
			return GetValue(Handle, ref IsNull, (ISQLCursor o, out int n) => o.getBcd(ColumnNumber, Value, out n));
		}
		/// <summary>
		/// A TSQLTimeStamp (16 bytes).
		/// </summary>
		public static ushort ISQLCursor_getTimeStamp(IntPtr Handle, ushort ColumnNumber, IntPtr Value, ref LongBool IsNull) {
			return GetValue(Handle, ref IsNull, (ISQLCursor o, out int n) => o.getTimeStamp(ColumnNumber, Value, out n));
		}
		/// <summary>
		/// Milliseconds since midnight (4 bytes).
		/// </summary>
		public static ushort ISQLCursor_getTime(IntPtr Handle, ushort ColumnNumber, IntPtr Value, ref LongBool IsNull) {
			return GetValue(Handle, ref IsNull, (ISQLCursor o, out int n) => o.getTime(ColumnNumber, Value, out n));
		}
		/// <summary>
		/// The day number of a TTimeStamp (4 bytes; 1 is 0001-01-01).
		/// </summary>
		public static ushort ISQLCursor_getDate(IntPtr Handle, ushort ColumnNumber, IntPtr Value, ref LongBool IsNull) {
			return GetValue(Handle, ref IsNull, (ISQLCursor o, out int n) => o.getDate(ColumnNumber, Value, out n));
		}
		public static ushort ISQLCursor_getBytes(IntPtr Handle, ushort ColumnNumber, IntPtr Value, ref LongBool IsNull) {
			return GetValue(Handle, ref IsNull, (ISQLCursor o, out int n) => o.getBytes(ColumnNumber, Value, out n));
		}
		public static ushort ISQLCursor_getBlobSize(IntPtr Handle, ushort ColumnNumber, ref uint Length, ref LongBool IsNull) {
			uint Size = 0;
			// The blob size comes back through a second local, for the same lambda-capture reason.
			// Length becomes 0 when the handle is zero.
			ushort Status = GetValue(Handle, ref IsNull, (ISQLCursor o, out int n) => o.getBlobSize(ColumnNumber, out Size, out n));
			Length = Size;
			return Status;
		}
		public static ushort ISQLCursor_getBlob(IntPtr Handle, ushort ColumnNumber, IntPtr Value, ref LongBool IsNull, uint Length) {
			return GetValue(Handle, ref IsNull, (ISQLCursor o, out int n) => o.getBlob(ColumnNumber, Value, out n, Length));
		}

		// ---- metadata ----
		public static ushort ISQLMetaData_SetOption(IntPtr Handle, TSQLMetaDataOption eDOption, string PropValue) {
			return WithText(PropValue, Text => Call<ISQLMetaData>(Handle, o => o.SetOption((int)eDOption, Text)));
		}
		static ushort ISQLMetaData_GetOption(IntPtr Handle, TSQLMetaDataOption eDOption, IntPtr PropValue, short MaxLength, out short Length) {
			short n = 0;
			// Private: only the typed overloads below call it, each with a 4-byte ReadInt buffer.
			ushort Status = Call<ISQLMetaData>(Handle, o => o.GetOption((int)eDOption, PropValue, MaxLength, out n));
			Length = n;
			return Status;
		}
		/// <summary>
		/// One ANSI character, such as the quote character for object names.
		/// </summary>
		public static ushort ISQLMetaData_GetOption(IntPtr Handle, TSQLMetaDataOption eDOption, ref char PropValue, short MaxLength, out short Length) {
			short n = 0;
			// The char seeds the buffer as its low byte only, for example 'A' as 65. Characters
			// above 255 lose their high byte.
			int Value = (byte)PropValue;
			// MaxLength is capped at 1 so the driver writes at most one byte into the 4-byte
			// buffer. A MaxLength of 4 becomes 1, while 0 or a negative value passes through
			// unchanged.
			ushort Status = ReadInt(ref Value, Buffer => ISQLMetaData_GetOption(Handle, eDOption, Buffer, MaxLength < 1 ? MaxLength : (short)1, out n));
			// Only the low byte of Value is kept, which on a little-endian machine is the buffer's
			// first byte, so a written byte of 65 gives 'A'.
			PropValue = (char)(byte)Value;
			Length = n;
			return Status;
		}
		public static ushort ISQLMetaData_GetOption(IntPtr Handle, TSQLMetaDataOption eDOption, ref LongBool PropValue, short MaxLength, out short Length) {
			short n = 0;
			int Value = (int)PropValue;
			ushort Status = ReadInt(ref Value, Buffer => ISQLMetaData_GetOption(Handle, eDOption, Buffer, MaxLength, out n));
			PropValue = (LongBool)Value;
			Length = n;
			return Status;
		}
		public static ushort ISQLMetaData_getObjectList(IntPtr Handle, TSQLObjectType eObjType, out IntPtr Cursor) {
			IntPtr p = IntPtr.Zero;
			ushort Status = Call<ISQLMetaData>(Handle, o => o.getObjectList((int)eObjType, out p));
			Cursor = p;
			return Status;
		}
		/// <summary>
		/// TableType holds the scope bits: 1 table, 2 view, 4 system table, 8 synonym.
		/// </summary>
		public static ushort ISQLMetaData_getTables(IntPtr Handle, string TableName, uint TableType, out IntPtr Cursor) {
			IntPtr p = IntPtr.Zero;
			ushort Status = Call<ISQLMetaData>(Handle, o => o.getTables(TableName, TableType, out p));
			Cursor = p;
			return Status;
		}
		public static ushort ISQLMetaData_getTables(IntPtr Handle, IntPtr TableName, uint TableType, out IntPtr Cursor) {
			// Marshal.PtrToStringAnsi returns null for a zero pointer, so a zero TableName becomes
			// a null name for the string overload.
			return ISQLMetaData_getTables(Handle, Marshal.PtrToStringAnsi(TableName), TableType, out Cursor);
		}
		public static ushort ISQLMetaData_getProcedures(IntPtr Handle, string ProcedureName, uint ProcType, out IntPtr Cursor) {
			IntPtr p = IntPtr.Zero;
			ushort Status = Call<ISQLMetaData>(Handle, o => o.getProcedures(ProcedureName, ProcType, out p));
			Cursor = p;
			return Status;
		}
		public static ushort ISQLMetaData_getProcedures(IntPtr Handle, IntPtr ProcedureName, uint ProcType, out IntPtr Cursor) {
			// Same zero-pointer-to-null mapping as the getTables pointer overload.
			return ISQLMetaData_getProcedures(Handle, Marshal.PtrToStringAnsi(ProcedureName), ProcType, out Cursor);
		}
		public static ushort ISQLMetaData_getColumns(IntPtr Handle, string TableName, string ColumnName, uint ColType, out IntPtr Cursor) {
			IntPtr p = IntPtr.Zero;
			ushort Status = Call<ISQLMetaData>(Handle, o => o.getColumns(TableName, ColumnName, ColType, out p));
			Cursor = p;
			return Status;
		}
		public static ushort ISQLMetaData_getProcedureParams(IntPtr Handle, string ProcName, string ParamName, out IntPtr Cursor) {
			IntPtr p = IntPtr.Zero;
			ushort Status = Call<ISQLMetaData>(Handle, o => o.getProcedureParams(ProcName, ParamName, out p));
			Cursor = p;
			return Status;
		}
		public static ushort ISQLMetaData_getProcedureParams(IntPtr Handle, string ProcName, IntPtr ParamName, out IntPtr Cursor) {
			return ISQLMetaData_getProcedureParams(Handle, ProcName, Marshal.PtrToStringAnsi(ParamName), out Cursor);
		}
		public static ushort ISQLMetaData_getIndices(IntPtr Handle, string TableName, uint IndexType, out IntPtr Cursor) {
			IntPtr p = IntPtr.Zero;
			ushort Status = Call<ISQLMetaData>(Handle, o => o.getIndices(TableName, IndexType, out p));
			Cursor = p;
			return Status;
		}
		public static ushort ISQLMetaData_getErrorMessageLen(IntPtr Handle, out short ErrorLen) {
			short n = 0;
			ushort Status = Call<ISQLMetaData>(Handle, o => o.getErrorMessageLen(out n));
			ErrorLen = n;
			return Status;
		}
		public static ushort ISQLMetaData_getErrorMessage(IntPtr Handle, StringBuilder Error) {
			short n;
			ushort Status = ISQLMetaData_getErrorMessageLen(Handle, out n);
			return Status != 0 ? Status : Call<ISQLMetaData>(Handle, o => ReadText(Error, n, o.getErrorMessage));
		}
		public static ushort ISQLMetaData_release(IntPtr Handle) {
			// Metadata objects are freed through the same Release as drivers, connections,
			// commands and cursors.
			return Release(Handle);
		}
	}
}
