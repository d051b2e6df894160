// Plays the host framework's part: opens the iSeries provider and runs each of its jobs once on
// the sample library QIWS, printing what came back. What it creates it drops again at the end.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Elrevia.Data.Common;
using Elrevia.Data.Provider;
using Elrevia.Data.Schema;

class ProviderJobs
{
	static void Main()
	{
		// Username is empty and Password is a single space. QuoteObjects=true affects the quoted
		// object name read back further down, and the Assembly option names the provider assembly
		// that the connection loads.
		BdpConnection connection = new BdpConnection("Database=*;Username=;Password= ;QuoteObjects=true;" +
			"Assembly=PS.Data.iSeries, Version=1.0.0.0, Culture=neutral, PublicKeyToken=df047b757d3f379a");
		connection.Open();
		ISQLConnection conn = connection.SQLConnection;
		// Names passed later with the QIWS prefix still resolve, and unprefixed metadata lookups
		// such as GetColumns("NOTES", ...) rely on this default schema.
		conn.SetProperty(ConnectionProps.DEFAULTSCHEMA, "QIWS");
		ISQLMetaData md = conn.GetMetaData();
		ISQLSchemaCreate sc = md.GetSchemaCreate();

		Console.WriteLine("== Schema creation");
		Console.WriteLine("data types: " + sc.GetDataTypes().Rows.Count + ", MSSQL mapping rows: " + sc.FillSQLTypeMapping("MSSQL", true).Rows.Count);
		BdpColumnCollection cols = new BdpColumnCollection();
		// For VARCHAR the Precision of 20 is the length, and PRICE's precision 8 and scale 2 match
		// the DECIMAL parameters bound in Insert.
		cols.Add(new BdpColumn("ID", "INTEGER", BdpType.Int32) { IsNullable = false, IsPrimaryKey = true });
		cols.Add(new BdpColumn("NAME", "VARCHAR", BdpType.String) { Precision = 20 });
		cols.Add(new BdpColumn("PRICE", "DECIMAL", BdpType.BCD) { Precision = 8, Scale = 2 });
		cols.Add(new BdpColumn("QTY", "SMALLINT", BdpType.Int16));
		Console.WriteLine(sc.GetDDL(ObjectType.Table, "QIWS.ORDERS", null, cols));
		// GetDDL only returns the statement text; CreateObject is what runs it, so each object is
		// printed and then created.
		sc.CreateObject(ObjectType.Table, "QIWS.ORDERS", null, cols);
		// The Unique index type sits on the collection, while Ascending = false on NAME makes that
		// key sort descending.
		BdpColumnCollection key = new BdpColumnCollection { IndexType = IndexType.Unique };
		key.Add(new BdpColumn("NAME", "VARCHAR", BdpType.String) { Ascending = false });
		Console.WriteLine(sc.GetDDL(ObjectType.Index, "QIWS.ORDERS_NAME", "QIWS.ORDERS", key));
		sc.CreateObject(ObjectType.Index, "QIWS.ORDERS_NAME", "QIWS.ORDERS", key);
		// The view is built over ORDERS with the same column set used for the table.
		sc.CreateObject(ObjectType.View, "QIWS.ORDERS_V", "QIWS.ORDERS", cols);
		// The same for a table edited as rows (the form a designer grid keeps), then an added column.
		DataTable notes = new DataTable();
		foreach (string c in new[] { "NAME", "DATATYPE" }) notes.Columns.Add(c, typeof(string));
		foreach (string c in new[] { "PRECISION", "SCALE", "MAXPRECISION" }) notes.Columns.Add(c, typeof(int));
		notes.Columns.Add("NULLABLE", typeof(bool));
		notes.Columns.Add("PRIMARYKEY", typeof(bool));
		// Values follow the column order above. NOTE_ID is the not-null primary key and BODY is
		// nullable; their precision and scale are 0.
		notes.Rows.Add("NOTE_ID", "INTEGER", 0, 0, 0, false, true);
		notes.Rows.Add("BODY", "VARCHAR", 0, 0, 32767, true, false);
		Console.WriteLine(string.Join(";", sc.GetDDL(ObjectType.Table, "QIWS.NOTES", null, notes)));
		sc.CreateObject(ObjectType.Table, "QIWS.NOTES", null, notes);
		// AcceptChanges sets both existing rows to Unchanged, so the AMOUNT row added next is the
		// only one in the Added state when the DDL is asked for again.
		notes.AcceptChanges();
		notes.Rows.Add("AMOUNT", "DECIMAL", 10, 2, 18, true, false);
		Console.WriteLine(string.Join(";", sc.GetDDL(ObjectType.Table, "QIWS.NOTES", null, notes)));
		sc.CreateObject(ObjectType.Table, "QIWS.NOTES", null, notes);

		Console.WriteLine("== Parameters and transactions");
		ISQLCommand insert = conn.GetSQLCommand();
		// The four question marks are bound by position 1 to 4 in Insert. Check turns any nonzero
		// status into a BdpException.
		Check(insert, insert.Prepare("insert into QIWS.ORDERS values (?, ?, ?, ?)", 4));
		// Row 1 goes in outside any transaction.
		Insert(conn, insert, 1, "Lamp", 12.5m, 3);
		// Row 2 is written inside transaction 1 and rolled back, and row 3 inside transaction 2
		// and committed. The select that follows then lists what remained.
		Check(conn, conn.BeginTransaction(1, 0));
		Insert(conn, insert, 2, "Rolled back", 1m, 1);
		Check(conn, conn.Rollback(1));
		Check(conn, conn.BeginTransaction(2, 0));
		Insert(conn, insert, 3, "Chair", 40.25m, 2);
		Check(conn, conn.Commit(2));
		BdpDataReader rdr = new BdpCommand("select * from QIWS.ORDERS order by ID", connection).ExecuteReader();
		while (rdr.Read())
			Console.WriteLine("row: " + rdr["ID"] + ", " + rdr["NAME"] + ", " + rdr["PRICE"] + ", " + rdr["QTY"]);
		rdr.Close();

		Console.WriteLine("== Errors");
		ISQLCommand bad = conn.GetSQLCommand();
		// The status is kept rather than passed to Check, so the failure is printed here instead
		// of ending the program.
		int status = bad.Prepare("selec * from QIWS.ORDERS", 0);
		StringBuilder message = new StringBuilder();
		bad.GetErrorMessage(ref message);
		Console.WriteLine("status " + status + ": " + message);

		Console.WriteLine("== Metadata");
		// The two table types are combined as flags, so tables and views come back in one result.
		foreach (DataRow row in md.GetTables("", TableType.ttTABLE | TableType.ttVIEW).Rows)
			Console.WriteLine("table: " + row["SchemaName"] + "." + row["TableName"] + " type " + row["TableType"]);
		foreach (DataRow row in md.GetColumns("NOTES", "", ColumnType.ctCOLUMN).Rows)
			Console.WriteLine("column: NOTES." + row["ColumnName"] + " " + row["ColumnTypeName"]);
		foreach (DataRow row in md.GetColumns("ORDERS", "", ColumnType.ctCOLUMN).Rows)
			Console.WriteLine("column: " + row["ColumnName"] + " " + row["ColumnTypeName"] + "(" + row["ColumnLength"] + "," + row["ColumnScale"] + ") type " + (BdpType)(short)row["ColumnDataType"] + " nullable " + row["ColumnNullable"]);
		foreach (DataRow row in md.GetIndices("ORDERS", IndexType.itALL).Rows)
			Console.WriteLine("index: " + row["IndexName"] + " key " + row["PKeyName"] + " on " + row["ColumnName"] + " type " + row["IndexType"] + " " + row["SortOrder"]);
		Console.WriteLine("procedures: " + md.GetProcedures("", ProcedureType.ptALL).Rows.Count + ", parameters: " + md.GetProcedureParams("", "").Rows.Count);
		// The object name is set first; reading mdQUOTEDOBJECTNAME afterwards returns that name in
		// quoted form.
		md.SetProperty(MetaDataProps.mdOBJECTNAME, "ORDERS");
		object name;
		md.GetProperty(MetaDataProps.mdQUOTEDOBJECTNAME, out name);
		Console.WriteLine("quoted name: " + name);
		string select = "select ID, NAME, PRICE from QIWS.ORDERS";
		rdr = new BdpCommand(select, connection).ExecuteReader();
		// Any ADO.NET command carries the text and collects the parameters the host would bind.
		DataTable schema = md.GetSchemaTable(rdr, new SqlCommand(select));
		// The schema table is built from the open reader, so the reader is closed only after
		// GetSchemaTable returns.
		rdr.Close();
		foreach (DataRow row in schema.Rows)
			Console.WriteLine("schema: " + row["ColumnOrdinal"] + " " + row["ColumnName"] + " " + row["DataType"] + " key " + row["IsKeyColumn"] + " unique " + row["IsUnique"]);

		Console.WriteLine("== Resolver");
		ISQLResolver resolver = conn.GetResolver();
		SqlCommand command = new SqlCommand();
		Console.WriteLine(resolver.GetInsertSQL(null, command, schema.Rows, "QIWS.ORDERS"));
		// The two update statements differ only in the update mode passed.
		Console.WriteLine(resolver.GetUpdateSQL(null, command, schema.Rows, "QIWS.ORDERS", BdpUpdateMode.bupWhereKeyOnly));
		Console.WriteLine(resolver.GetUpdateSQL(null, command, schema.Rows, "QIWS.ORDERS", BdpUpdateMode.bupWhereAll));
		Console.WriteLine(resolver.GetDeleteSQL(null, command, schema.Rows, "QIWS.ORDERS", BdpUpdateMode.bupWhereKeyOnly));
		Console.WriteLine(resolver.GetSelectSQL(null, schema.Rows, "QIWS.ORDERS"));
		Console.WriteLine(resolver.GetRefreshSQL(null, command, schema.Rows, "QIWS.ORDERS"));

		Console.WriteLine("== Drop");
		// The view and the index go before ORDERS, the table they were created on, and NOTES goes
		// last; the count printed afterwards shows how many tables and views are left.
		sc.DropObject(ObjectType.View, "QIWS.ORDERS_V", null);
		sc.DropObject(ObjectType.Index, "QIWS.ORDERS_NAME", null);
		sc.DropObject(ObjectType.Table, "QIWS.ORDERS", null);
		sc.DropObject(ObjectType.Table, "QIWS.NOTES", null);
		Console.WriteLine("tables left: " + md.GetTables("", TableType.ttTABLE | TableType.ttVIEW).Rows.Count);
		connection.Close();
	}

	static void Insert(ISQLConnection conn, ISQLCommand insert, int id, string name, decimal price, short qty)
	{
		// Positions 1 to 4 follow the column order of ORDERS. NAME's length of 20 and PRICE's
		// precision 8 with scale 2 match the table definition.
		Check(insert, insert.SetParameter(1, 0, ParameterDirection.Input, BdpType.Int32, BdpType.Unknown, 0, 0, 0, id, false));
		Check(insert, insert.SetParameter(2, 0, ParameterDirection.Input, BdpType.String, BdpType.Unknown, 20, 0, 20, name, false));
		Check(insert, insert.SetParameter(3, 0, ParameterDirection.Input, BdpType.Decimal, BdpType.Unknown, 8, 2, 0, price, false));
		Check(insert, insert.SetParameter(4, 0, ParameterDirection.Input, BdpType.Int16, BdpType.Unknown, 0, 0, 0, qty, false));
		ISQLCursor cursor;
		short columns = 0;
		int rows = 0;
		// The cursor and column count from Execute are not used; the affected-row count is read
		// afterwards through GetRowsAffected.
		Check(insert, insert.Execute(out cursor, ref columns));
		Check(insert, insert.GetRowsAffected(ref rows));
		Console.WriteLine("inserted " + id + ": " + rows + " row");
	}

	/// <summary>
	/// Both overloads hand over to BdpCheck. A nonzero status raises a BdpException with the
	/// driver's error text, or "Driver error" plus the status when that text is empty.
	/// </summary>
	static void Check(ISQLCommand command, int status) { BdpErrorCode.BdpCheck(command, status); }
	static void Check(ISQLConnection conn, int status) { BdpErrorCode.BdpCheck(conn, status); }
}
