// Stand-in for the outside data-provider framework (Elrevia.Data.Provider): the connection,
// command and reader that the console program uses, driving a provider through its ISQL* classes.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text;
using Elrevia.Data.Common;

namespace Elrevia.Data.Provider
{
	/// <summary>
	/// Opens a provider named by the connection string ("Key=Value;..." with keys in any letter
	/// case; the Assembly value is a full assembly name and holds commas).
	/// </summary>
	public class BdpConnection
	{
		readonly Dictionary<string, string> FOptions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly string FConnectionString;
		ISQLConnection FSQLConnection;

		public BdpConnection(string connectionString)
		{
			FConnectionString = connectionString;
			foreach (string part in connectionString.Split(';'))
			{
				int eq = part.IndexOf('=');
				if (eq > 0)
					FOptions[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
			}
		}

		public string this[string option]
		{
			get { string value; return FOptions.TryGetValue(option, out value) ? value : ""; }
		}

		public ISQLConnection SQLConnection { get { return FSQLConnection; } }

		public void Open()
		{
			Assembly provider = Assembly.Load(this["Assembly"]);
			Type connectionType = Array.Find(provider.GetExportedTypes(),
				t => typeof(ISQLConnection).IsAssignableFrom(t) && !t.IsAbstract);
			if (connectionType == null)
				throw new BdpException("No ISQLConnection class in " + provider.FullName);
			ISQLConnection conn = (ISQLConnection)Activator.CreateInstance(connectionType);
			BdpErrorCode.BdpCheck(conn, conn.SetOptions(FConnectionString));
			BdpErrorCode.BdpCheck(conn, conn.Connect(this["Database"], this["Username"], this["Password"], this["Hostname"]));
			FSQLConnection = conn;
		}

		public void Close()
		{
			if (FSQLConnection == null)
				return;
			FSQLConnection.Disconnect();
			FSQLConnection.FreeConnect();
			FSQLConnection = null;
		}
	}

	public class BdpCommand
	{
		readonly string FCommandText;
		readonly BdpConnection FConnection;

		public BdpCommand(string commandText, BdpConnection connection)
		{
			FCommandText = commandText;
			FConnection = connection;
		}

		public BdpDataReader ExecuteReader()
		{
			if (FConnection.SQLConnection == null)
				throw new BdpException("The connection is not open");
			ISQLCommand command = FConnection.SQLConnection.GetSQLCommand();
			ISQLCursor cursor;
			short columns = 0;
			BdpErrorCode.BdpCheck(command, command.Prepare(FCommandText, 0));
			BdpErrorCode.BdpCheck(command, command.Execute(out cursor, ref columns));
			return new BdpDataReader(cursor, columns);
		}
	}

	/// <summary>Reads the rows of a cursor; values come typed by their column type, NULL as DBNull.</summary>
	public class BdpDataReader : IDataReader
	{
		readonly ISQLCursor FCursor;
		readonly string[] FNames;

		public BdpDataReader(ISQLCursor cursor, short columns)
		{
			FCursor = cursor;
			FNames = new string[columns];
			for (short i = 0; i < columns; i++)
				BdpErrorCode.BdpCheck(cursor, cursor.GetColumnName(i, ref FNames[i]));
		}

		public int FieldCount { get { return FNames.Length; } }

		public string GetName(int i) { return FNames[i]; }

		public int GetOrdinal(string name)
		{
			int i = Array.FindIndex(FNames, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
			if (i < 0)
				throw new IndexOutOfRangeException(name);
			return i;
		}

		public object this[string name] { get { return GetValue(GetOrdinal(name)); } }

		public object this[int i] { get { return GetValue(i); } }

		public bool Read()
		{
			int status = FCursor.Next();
			if (status == (int)BdpError.DBIERR_EOF)
				return false;
			BdpErrorCode.BdpCheck(FCursor, status);
			return true;
		}

		public bool IsDBNull(int i) { return GetValue(i) == DBNull.Value; }

		public object GetValue(int i)
		{
			short col = (short)i;
			int ind = 0, status;
			object value;
			short type = 0, subType = 0;
			// Asked per value: a computed column has the type of the value in the current row.
			BdpErrorCode.BdpCheck(FCursor, FCursor.GetColumnType(col, ref type, ref subType));
			switch ((BdpType)type)
			{
				case BdpType.Int16: { short v = 0; status = FCursor.GetShort(col, ref v, ref ind); value = v; break; }
				case BdpType.Int32: { int v = 0; status = FCursor.GetLong(col, ref v, ref ind); value = v; break; }
				case BdpType.Int64: { long v = 0; status = FCursor.GetInt64(col, ref v, ref ind); value = v; break; }
				case BdpType.Float: { float v = 0; status = FCursor.GetFloat(col, ref v, ref ind); value = v; break; }
				case BdpType.Double: { double v = 0; status = FCursor.GetDouble(col, ref v, ref ind); value = v; break; }
				case BdpType.Decimal:
				case BdpType.BCD:
				{
					StringBuilder v = new StringBuilder(4096);
					status = FCursor.GetDecimalAsString(col, v, ref ind);
					value = ind == 0 ? decimal.Parse(v.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture) : (object)null;
					break;
				}
				default: { string v = null; status = FCursor.GetString(col, ref v, ref ind); value = v; break; }
			}
			BdpErrorCode.BdpCheck(FCursor, status);
			return ind != 0 ? DBNull.Value : value;
		}

		public void Close() { FCursor.Release(); FClosed = true; }

		bool FClosed;
		public bool IsClosed { get { return FClosed; } }
		public int Depth { get { return 0; } }
		public int RecordsAffected { get { int rows = 0; FCursor.GetRowsAffected(ref rows); return rows; } }
		public bool NextResult() { return false; }
		public DataTable GetSchemaTable() { throw new NotSupportedException(); }
		public void Dispose() { if (!FClosed) Close(); }
		public bool GetBoolean(int i) { return Convert.ToBoolean(GetValue(i)); }
		public byte GetByte(int i) { return Convert.ToByte(GetValue(i)); }
		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }
		public char GetChar(int i) { return Convert.ToChar(GetValue(i)); }
		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }
		public IDataReader GetData(int i) { throw new NotSupportedException(); }
		public string GetDataTypeName(int i) { string name = null; BdpErrorCode.BdpCheck(FCursor, FCursor.GetColumnTypeName((short)i, ref name)); return name; }
		public DateTime GetDateTime(int i) { return Convert.ToDateTime(GetValue(i)); }
		public decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i)); }
		public double GetDouble(int i) { return Convert.ToDouble(GetValue(i)); }
		public Type GetFieldType(int i) { return GetValue(i).GetType(); }
		public float GetFloat(int i) { return Convert.ToSingle(GetValue(i)); }
		public Guid GetGuid(int i) { return (Guid)GetValue(i); }
		public short GetInt16(int i) { return Convert.ToInt16(GetValue(i)); }
		public int GetInt32(int i) { return Convert.ToInt32(GetValue(i)); }
		public long GetInt64(int i) { return Convert.ToInt64(GetValue(i)); }
		public string GetString(int i) { return Convert.ToString(GetValue(i)); }
		public int GetValues(object[] values)
		{
			int n = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < n; i++)
				values[i] = GetValue(i);
			return n;
		}
	}
}
