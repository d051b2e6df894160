/*
 * Runs the provider's jobs end to end on a fresh copy of the sample library. xUnit builds a new
 * instance for each test, so every test gets its own data folder, an empty SHOP library beside
 * QIWS, and a connection whose default schema is QIWS. Exec runs SQL through the native command
 * interface and returns the affected-row count, while Scalar reads one value through the managed
 * BdpCommand. Tests cover parameter binding, transactions, SQLite error text, null reporting,
 * metadata, schema creation and its generated DDL, a second connection writing while a reader is
 * open, and the SQL the resolver builds.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text;
using Elrevia.Data.Common;
using Elrevia.Data.Provider;
using Elrevia.Data.Schema;
using Xunit;

namespace Tests.Provider
{
	/// <summary>The provider's jobs, run through its own classes on a copy of the sample library.</summary>
	public class ProviderJobsTests
	{
		/// <summary>
		/// The managed connection; Scalar and every BdpCommand-based reader in the tests go through
		/// it.
		/// </summary>
		readonly BdpConnection connection;
		/// <summary>
		/// The native ISQLConnection behind connection; Exec, transactions, options and metadata
		/// use it directly.
		/// </summary>
		readonly ISQLConnection conn;

		public ProviderJobsTests()
		{
			// Beside the sample, a library of our own: SHOP, an empty file (an empty SQLite database).
			File.WriteAllBytes(Path.Combine(SampleData.Use(), "SHOP.db"), new byte[0]);
			// The SHOP file is written before the connection opens.
			connection = ReaderTests.Open();
			conn = connection.SQLConnection;
			// Unqualified names in metadata calls such as GetColumns("T") resolve against QIWS;
			// AlterColumnSetDataTypeChangesTheTypeAndKeepsTheRows switches this to SHOP.
			conn.SetProperty(ConnectionProps.DEFAULTSCHEMA, "QIWS");
		}

		/// <summary>
		/// Runs one statement without parameters on conn, or on another connection when one is
		/// given, and returns GetRowsAffected; the cursor Execute hands back is dropped.
		/// </summary>
		int Exec(string sql, ISQLConnection on = null)
		{
			ISQLCommand cmd = (on ?? conn).GetSQLCommand();
			ISQLCursor cur;
			short cols = 0;
			int rows = 0;
			// The second argument is the number of parameter markers, 0 here, as the insert with
			// eight markers below passes 8.
			BdpErrorCode.BdpCheck(cmd, cmd.Prepare(sql, 0));
			BdpErrorCode.BdpCheck(cmd, cmd.Execute(out cur, ref cols));
			BdpErrorCode.BdpCheck(cmd, cmd.GetRowsAffected(ref rows));
			return rows;
		}

		/// <summary>
		/// Returns the first column of the first row, asserting that a row exists, and closes the
		/// reader before returning.
		/// </summary>
		object Scalar(string sql)
		{
			BdpDataReader rdr = new BdpCommand(sql, connection).ExecuteReader();
			Assert.True(rdr.Read());
			object value = rdr[0];
			rdr.Close();
			return value;
		}

		/// <summary>
		/// Binds value as input parameter n, counted from 1, with only the BdpType given; the
		/// status is returned for the caller to check.
		/// </summary>
		static int Set(ISQLCommand cmd, short n, BdpType type, object value)
		{
			return cmd.SetParameter(n, 0, ParameterDirection.Input, type, BdpType.Unknown, 0, 0, 0, value, false);
		}

		[Fact]
		public void ParametersOfEveryTypeAreBoundToTheMarkers()
		{
			// B is a SMALLINT column, so the Boolean bound to it is stored as a number.
			Exec("create table QIWS.T (S VARCHAR(10), B SMALLINT, I16 SMALLINT, I32 INTEGER, I64 BIGINT, F REAL, D DOUBLE, M DECIMAL(9,2))");
			ISQLCommand cmd = conn.GetSQLCommand();
			Assert.Equal(0, cmd.Prepare("insert into QIWS.T values (?, ?, ?, ?, ?, ?, ?, ?)", 8));
			BdpType[] types = { BdpType.String, BdpType.Boolean, BdpType.Int16, BdpType.Int32, BdpType.Int64, BdpType.Float, BdpType.Double, BdpType.Decimal };
			object[] values = { "abc", true, (short)-7, 123456, 9876543210L, 1.5f, 2.25, 1234.56m };
			// Markers are numbered from 1, hence i + 1 for the zero-based arrays.
			for (short i = 0; i < types.Length; i++)
				Assert.Equal(0, Set(cmd, (short)(i + 1), types[i], values[i]));
			ISQLCursor cur;
			short cols = 0;
			Assert.Equal(0, cmd.Execute(out cur, ref cols));
			BdpDataReader rdr = new BdpCommand("select * from QIWS.T", connection).ExecuteReader();
			Assert.True(rdr.Read());
			// Each value reads back with its bound CLR type, except the Boolean true, which
			// returns from the SMALLINT column as (short)1.
			Assert.Equal(new object[] { "abc", (short)1, (short)-7, 123456, 9876543210L, 1.5f, 2.25, 1234.56m },
				new[] { rdr[0], rdr[1], rdr[2], rdr[3], rdr[4], rdr[5], rdr[6], rdr[7] });
			rdr.Close();

			// Date is not among the types the command accepts, so binding it throws, and the
			// message is the InvalidBdpType resource formatted with the type's name.
			BdpException e = Assert.Throws<BdpException>(() => Set(cmd, 1, BdpType.Date, DateTime.Now));
			Assert.Equal(string.Format(BdpResources.GetString("InvalidBdpType"), "Date"), e.Message);
		}

		[Fact]
		public void RolledBackInsertIsGoneCommittedOneStays()
		{
			// Each transaction gets its own id (1, then 2), and Rollback and Commit name that id.
			Assert.Equal(0, conn.BeginTransaction(1, 0));
			Exec("insert into QIWS.QCUSTCDT (CUSNUM, LSTNAM, INIT, CITY, STATE, ZIPCOD, CDTLMT, CHGCOD, BALDUE, CDTDUE) values (1, 'Gone', 'G', 'X', 'TX', 1, 1, 1, 0, 0)");
			Assert.Equal(0, conn.Rollback(1));
			Assert.Equal(0, conn.BeginTransaction(2, 0));
			Exec("insert into QIWS.QCUSTCDT (CUSNUM, LSTNAM, INIT, CITY, STATE, ZIPCOD, CDTLMT, CHGCOD, BALDUE, CDTDUE) values (2, 'Kept', 'K', 'X', 'TX', 1, 1, 1, 0, 0)");
			Assert.Equal(0, conn.Commit(2));
			// The filter CUSNUM < 10 matches only the two rows inserted here, so the result "Kept"
			// alone shows that customer 1 was rolled back and customer 2 committed.
			Assert.Equal("Kept", Scalar("select group_concat(LSTNAM) from QIWS.QCUSTCDT where CUSNUM < 10"));
		}

		[Fact]
		public void BadSqlGivesAStatusAndSQLitesText()
		{
			ISQLCommand cmd = conn.GetSQLCommand();
			// A misspelled keyword makes Prepare return a nonzero status rather than throw.
			Assert.NotEqual(0, cmd.Prepare("selec * from QIWS.QCUSTCDT", 0));
			StringBuilder message = new StringBuilder();
			// GetErrorMessage itself succeeds and passes SQLite's message through unchanged.
			Assert.Equal(0, cmd.GetErrorMessage(ref message));
			Assert.Equal("near \"selec\": syntax error", message.ToString());
		}

		[Fact]
		public void CursorReportsNullOnlyForNullValues()
		{
			ISQLCommand cmd = conn.GetSQLCommand();
			ISQLCursor cur;
			short cols = 0;
			cmd.Prepare("select STREET from QIWS.QCUSTCDT where CUSNUM in (204518, 278115) order by CUSNUM", 0);
			cmd.Execute(out cur, ref cols);
			// ind starts at -1, so reading 0 back proves GetIsNull wrote it.
			int ind = -1;
			// Rows come in CUSNUM order: the first has a STREET value, the second does not; the
			// column index is 0-based.
			Assert.Equal(0, cur.Next());
			Assert.Equal(0, cur.GetIsNull(0, ref ind));
			Assert.Equal(0, ind);
			Assert.Equal(0, cur.Next());
			cur.GetIsNull(0, ref ind);
			Assert.NotEqual(0, ind);
		}

		[Fact]
		public void MetadataKeepsTheDefaultSchemaAndQuoting()
		{
			// After this option is set, the metadata reports quoting on and keeps QIWS from the
			// constructor as its schema.
			conn.SetOptions("QuoteObjects=True");
			ISQLMetaData md = conn.GetMetaData();
			object schema, quote;
			md.GetProperty(MetaDataProps.mdSCHEMANAME, out schema);
			md.GetProperty(MetaDataProps.mdQUOTEOBJECTS, out quote);
			Assert.Equal("QIWS", schema);
			Assert.Equal(true, quote);
		}

		[Fact]
		public void MetadataListsTablesColumnsAndIndexes()
		{
			Exec("create table QIWS.T (ID INTEGER NOT NULL PRIMARY KEY, NAME VARCHAR(20), AMOUNT DECIMAL(9,2))");
			// The index name is qualified with QIWS but the table is not, so T is found through
			// the default schema.
			Exec("create unique index QIWS.T_NAME on T (NAME)");
			Exec("create view QIWS.V as select ID from QIWS.T");
			ISQLMetaData md = conn.GetMetaData();

			DataTable tables = md.GetTables("", TableType.ttTABLE | TableType.ttVIEW);
			// Rows are sorted by name; TableType is 1 for a table and 2 for a view, and QCUSTCDT
			// comes from the sample library.
			Assert.Equal(new[] { "QCUSTCDT:1", "T:1", "V:2" }, Array.ConvertAll(tables.Select("", "TableName"), r => r["TableName"] + ":" + r["TableType"]));
			Assert.Single(md.GetTables("", TableType.ttVIEW).Rows);

			DataTable columns = md.GetColumns("T", "", ColumnType.ctCOLUMN);
			Assert.Equal(new[] { "ID", "NAME", "AMOUNT" }, Array.ConvertAll(columns.Select(), r => (string)r["ColumnName"]));
			// Row 2 is AMOUNT, whose precision 9 and scale 2 match DECIMAL(9,2); nullable is 1
			// because it lacks NOT NULL.
			DataRow amount = columns.Rows[2];
			Assert.Equal((short)BdpType.Decimal, amount["ColumnDataType"]);
			Assert.Equal(new object[] { 9, 2, (short)1 }, new[] { amount["ColumnPrecision"], amount["ColumnScale"], amount["ColumnNullable"] });

			DataTable indices = md.GetIndices("T", IndexType.itALL);
			// The primary key on ID is listed with IndexType 1 and no index name, and the unique
			// index on NAME with type 4 and its name T_NAME.
			Assert.Equal(new[] { "ID:1:", "NAME:4:T_NAME" }, Array.ConvertAll(indices.Select(), r => r["ColumnName"] + ":" + r["IndexType"] + ":" + r["IndexName"]));
			Assert.Empty(md.GetProcedures("", ProcedureType.ptALL).Rows);
			Assert.Empty(md.GetProcedureParams("", "").Rows);

			string select = "select NAME, ID from QIWS.T";
			BdpDataReader rdr = new BdpCommand(select, connection).ExecuteReader();
			// The schema table is built from the open reader together with a SqlCommand holding
			// the same select text.
			DataTable st = md.GetSchemaTable(rdr, new SqlCommand(select));
			rdr.Close();
			// ID is flagged as a key column but not as unique, and NAME as unique but not as a
			// key.
			Assert.Equal(new[] { "NAME:False:True", "ID:True:False" }, Array.ConvertAll(st.Select(), r => r["ColumnName"] + ":" + r["IsKeyColumn"] + ":" + r["IsUnique"]));
		}

		[Fact]
		public void SchemaCreationMakesAndDropsTablesViewsAndIndexes()
		{
			ISQLMetaData md = conn.GetMetaData();
			ISQLSchemaCreate sc = md.GetSchemaCreate();
			BdpColumnCollection cols = new BdpColumnCollection();
			cols.Add(new BdpColumn("ID", "INTEGER", BdpType.Int32) { IsNullable = false, IsPrimaryKey = true });
			cols.Add(new BdpColumn("PRICE", "DECIMAL", BdpType.BCD) { Precision = 8, Scale = 2 });
			cols.Add(new BdpColumn("CODE", "CHAR", BdpType.Bytea) { Precision = 4 });
			// The generated DDL marks ID NOT NULL, gives PRICE its precision and scale, turns the
			// Bytea CHAR into CHAR(4) FOR BIT DATA and ends with the PRIMARY KEY clause.
			Assert.Equal("CREATE TABLE QIWS.P ( ID INTEGER NOT NULL , PRICE DECIMAL(8, 2), CODE CHAR(4) FOR BIT DATA, PRIMARY KEY (ID) ) ",
				sc.GetDDL(ObjectType.Table, "QIWS.P", null, cols));
			sc.CreateObject(ObjectType.Table, "QIWS.P", null, cols);
			BdpColumnCollection key = new BdpColumnCollection { IndexType = IndexType.Unique };
			// The descending flag on the key column shows up in the index metadata as SortOrder
			// "D".
			key.Add(new BdpColumn("PRICE", "DECIMAL", BdpType.BCD) { Ascending = false });
			sc.CreateObject(ObjectType.Index, "QIWS.P_PRICE", "QIWS.P", key);
			sc.CreateObject(ObjectType.View, "QIWS.PV", "QIWS.P", cols);
			Assert.Equal(3, md.GetColumns("PV", "", ColumnType.ctCOLUMN).Rows.Count);
			Assert.Equal("D", md.GetIndices("P", IndexType.itINDEX).Rows[0]["SortOrder"]);

			// A table edited as rows: created, then a column added, then dropped when all rows go.
			DataTable t = new DataTable();
			foreach (string c in new[] { "NAME", "DATATYPE" }) t.Columns.Add(c, typeof(string));
			foreach (string c in new[] { "PRECISION", "SCALE", "MAXPRECISION" }) t.Columns.Add(c, typeof(int));
			t.Columns.Add("NULLABLE", typeof(bool));
			t.Rows.Add("N", "INTEGER", 0, 0, 0, false);
			sc.CreateObject(ObjectType.Table, "QIWS.R", null, t);
			// Accepting the changes makes the next added row the only change, so GetDDL and
			// CreateObject alter the table rather than create it.
			t.AcceptChanges();
			t.Rows.Add("DATA", "BLOB", 0, 0, 1, true);
			// The DDL comes back as two strings, the first empty and the second the ALTER TABLE
			// that adds DATA.
			Assert.Equal(new[] { "", "ALTER TABLE QIWS.R  ADD COLUMN DATA BLOB(1M)" }, sc.GetDDL(ObjectType.Table, "QIWS.R", null, t));
			sc.CreateObject(ObjectType.Table, "QIWS.R", null, t);
			Assert.Equal(2, md.GetColumns("R", "", ColumnType.ctCOLUMN).Rows.Count);
			// An empty table name is rejected with a BdpException.
			Assert.Throws<BdpException>(() => sc.CreateObject(ObjectType.Table, "", null, t));

			sc.DropObject(ObjectType.View, "QIWS.PV", null);
			sc.DropObject(ObjectType.Index, "QIWS.P_PRICE", null);
			sc.DropObject(ObjectType.Table, "QIWS.P", null);
			// After the view, index and table P are dropped, QIWS lists two objects: QCUSTCDT and
			// R.
			Assert.Equal(2, md.GetTables("", 0).Rows.Count);
			// The type mapping for an MSSQL target maps DOUBLE to FLOAT.
			Assert.Equal("FLOAT", sc.FillSQLTypeMapping("MSSQL", true).Select("SourceSQLType = 'DOUBLE'")[0]["DestinationSQLType"]);
		}

		// The stand-in's libraries as a database server keeps them.

		[Fact]
		public void AnotherConnectionWritesWhileAReaderIsOpen()
		{
			Exec("create table SHOP.PARTS (ID INTEGER NOT NULL PRIMARY KEY, NAME VARCHAR(20))");
			Exec("insert into SHOP.PARTS values (1, 'Bolt'), (2, 'Nut')");
			ISQLCommand read = conn.GetSQLCommand();
			ISQLCursor cur;
			short cols = 0;
			read.Prepare("select NAME from SHOP.PARTS order by ID", 0);
			read.Execute(out cur, ref cols);
			BdpDataReader rdr = new BdpDataReader(cur, cols);
			Assert.True(rdr.Read());
			rdr.Close();   // early: the provider leaves the native command as it is
			BdpConnection other = ReaderTests.Open();
			// The update on the second connection must finish within two seconds, so A's open
			// native command does not hold it up.
			Stopwatch watch = Stopwatch.StartNew();
			Assert.Equal(1, Exec("update SHOP.PARTS set NAME = 'Washer' where ID = 2", other.SQLConnection));
			Assert.InRange(watch.ElapsedMilliseconds, 0, 2000);
			other.Close();
			// A writes past its own abandoned reader and then reads B's change.
			Assert.Equal(1, Exec("update SHOP.PARTS set NAME = 'Screw' where ID = 1"));
			// Ordering in the subquery fixes the concatenation order, giving ID 1's new name
			// before ID 2's.
			Assert.Equal("Screw,Washer", Scalar("select group_concat(NAME) from (select NAME from SHOP.PARTS order by ID)"));
		}

		// A table edited as rows (the form a designer grid keeps), made in SHOP and then changed.
		DataTable Lots(ISQLSchemaCreate sc, string table)
		{
			// Builds the designer-style column table: PRECISION is the length or digit count,
			// SCALE the decimal places.
			DataTable t = new DataTable();
			foreach (string c in new[] { "NAME", "DATATYPE" }) t.Columns.Add(c, typeof(string));
			foreach (string c in new[] { "PRECISION", "SCALE", "MAXPRECISION" }) t.Columns.Add(c, typeof(int));
			t.Columns.Add("NULLABLE", typeof(bool));
			t.Rows.Add("LOTNAME", "VARCHAR", 24, 0, 32767, true);
			t.Rows.Add("PRICE", "DECIMAL", 11, 4, 18, true);
			sc.CreateObject(ObjectType.Table, table, null, t);
			// After AcceptChanges, edits the caller makes to t are reported as modified rows, and
			// GetDDL turns them into ALTER statements.
			t.AcceptChanges();
			// The two rows are inserted so that each test can check they survive the alteration.
			Exec("insert into " + table + " values ('North', 1.2345), ('South', 2.5)");
			return t;
		}

		[Fact]
		public void AlterColumnSetDataTypeChangesTheTypeAndKeepsTheRows()
		{
			// With SHOP as the default schema, the unqualified GetColumns("LOTS") finds the table
			// just made.
			conn.SetProperty(ConnectionProps.DEFAULTSCHEMA, "SHOP");
			ISQLMetaData md = conn.GetMetaData();
			ISQLSchemaCreate sc = md.GetSchemaCreate();
			DataTable t = Lots(sc, "SHOP.LOTS");
			t.Rows[0]["PRECISION"] = 48;
			t.Rows[1]["PRECISION"] = 13;
			t.Rows[1]["SCALE"] = 5;
			sc.CreateObject(ObjectType.Table, "SHOP.LOTS", null, t);
			// A zero scale is left out of the rendering, so the expected types read VARCHAR(48)
			// and DECIMAL(13,5).
			Assert.Equal(new[] { "VARCHAR(48)", "DECIMAL(13,5)" }, Array.ConvertAll(md.GetColumns("LOTS", "", ColumnType.ctCOLUMN).Select(),
				r => r["ColumnTypeName"] + "(" + r["ColumnPrecision"] + (r["ColumnScale"].Equals(0) ? "" : "," + r["ColumnScale"]) + ")"));
			// Both rows are still present after the type change, and PRICE still renders as 1.2345
			// and 2.5.
			Assert.Equal("North 1.2345,South 2.5", Scalar("select group_concat(LOTNAME || ' ' || PRICE) from SHOP.LOTS"));
		}

		[Fact]
		public void ARenamedColumnIsRenamedAndKeepsItsRows()
		{
			// This instance's default schema is QIWS again, so the table name is given with SHOP.
			ISQLSchemaCreate sc = conn.GetMetaData().GetSchemaCreate();
			DataTable t = Lots(sc, "SHOP.LOTS2");
			t.Rows[0]["NAME"] = "LOTLABEL";   // a change of name only
			t.Rows[1]["SCALE"] = 5;
			// Both edits go into one ALTER TABLE statement, the rename first and then the type
			// change; the first string is empty, as in the added-column case.
			Assert.Equal(new[] { "", "ALTER TABLE SHOP.LOTS2  RENAME COLUMN LOTNAME TO LOTLABEL ALTER COLUMN PRICE SET DATA TYPE DECIMAL(11,5)" },
				sc.GetDDL(ObjectType.Table, "SHOP.LOTS2", null, t));
			sc.CreateObject(ObjectType.Table, "SHOP.LOTS2", null, t);
			Assert.Equal("North 1.2345,South 2.5", Scalar("select group_concat(LOTLABEL || ' ' || PRICE) from SHOP.LOTS2"));
		}

		[Fact]
		public void ResolverWritesTheSqlForEachUpdateModeWithQuoting()
		{
			DataTable st = BdpMetaDataHelper.GetSchemaTable();
			st.Rows.Add("ID", 0, 4, 0, 0, typeof(int), 4, 0, false, false, false, false, false, true, true);
			st.Rows.Add("NOTE", 1, 99, 0, 0, typeof(string), 15, 0, true, true, false, false, false, false, true);
			ISQLResolver plain = conn.GetResolver();
			SqlCommand command = new SqlCommand();
			// Building the insert also adds one parameter to the command for each column.
			Assert.Equal("INSERT INTO QIWS.T (ID, NOTE) VALUES (?, ?)", plain.GetInsertSQL(null, command, st.Rows, "QIWS.T"));
			Assert.Equal(2, command.Parameters.Count);
			// In key-only mode every column is set, and only ID is searched.
			Assert.Equal("UPDATE QIWS.T SET ID = ?, NOTE = ? WHERE ID = ?", plain.GetUpdateSQL(null, null, st.Rows, "QIWS.T", BdpUpdateMode.bupWhereKeyOnly));
			// NOTE is left out of the search condition even under bupWhereAll.
			Assert.Equal("DELETE FROM QIWS.T WHERE ID = ?", plain.GetDeleteSQL(null, null, st.Rows, "QIWS.T", BdpUpdateMode.bupWhereAll));
			Assert.Equal("SELECT ID, NOTE FROM QIWS.T", plain.GetSelectSQL(null, st.Rows, "QIWS.T"));

			conn.SetOptions("quoteobjects=true");
			ISQLResolver quoted = conn.GetResolver();
			// With quoting on, schema, table and column names are each quoted separately.
			Assert.Equal("SELECT \"ID\", \"NOTE\" FROM \"QIWS\".\"T\" WHERE \"ID\" = ?", quoted.GetRefreshSQL(null, null, st.Rows, "QIWS.T"));
			// With ID marked as long, no column can be searched on.
			st.Rows[0]["IsLong"] = true;
			// Nothing to search on: no statement is built, as it would touch every row.
			Assert.Throws<DataException>(() => quoted.GetDeleteSQL(null, null, st.Rows, "QIWS.T", BdpUpdateMode.bupWhereAll));
			Assert.Throws<DataException>(() => quoted.GetUpdateSQL(null, new SqlCommand(), st.Rows, "QIWS.T", BdpUpdateMode.bupWhereAll));
		}
	}
}
