// Stand-in for the outside data-provider framework (Elrevia.Data.Provider): the connection,
// command and reader that the console program uses, driving a provider through its ISQL* classes.
using System;
using System.Collections.Generic;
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
	public class BdpDataReader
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

		public void Close() { FCursor.Release(); }
	}
}
