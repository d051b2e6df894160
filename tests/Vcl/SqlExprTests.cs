/*
 * Tests the dbExpress components against a copy of the sample library through the iSeries driver.
 * The constructor refreshes the sample data and builds a connection with the Connection helper,
 * which sets the driver names and login parameters with the login prompt off. Dispose disconnects
 * it after each test. Count runs a count(*) with the caller's WHERE text. The tests cover
 * parameterized queries, row counts and rollback, metadata lists with monitor tracing, error text,
 * and connecting by name through registry-located ini files.
 */
using System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBXpress;
using Elrevia.Vcl.SqlExpr;
using Xunit;

namespace Tests.Vcl
{
	/// <summary>The dbExpress components on a copy of the sample library, through the iSeries driver.</summary>
	public class SqlExprTests : IDisposable
	{
		readonly TSQLConnection c;

		public SqlExprTests()
		{
			SampleData.Use();
			c = Connection("*");
		}

		/// <summary>
		/// xUnit calls Dispose after each test, which drops the connection that test used.
		/// </summary>
		public void Dispose() { c.Connected = false; }

		/// <summary>
		/// Parameters are name=value lines, and only the Database value varies between callers.
		/// </summary>
		static TSQLConnection Connection(string database)
		{
			TSQLConnection conn = new TSQLConnection(null);
			conn.DriverName = "iSeries";
			conn.LibraryName = "dbexpca400.dll";
			conn.VendorLib = "dbexpca400.dll";
			conn.GetDriverFunc = "getSQLDriverISERIES";
			conn.LoginPrompt = false;
			conn.Params.Add("Database=" + database);
			conn.Params.Add("User_Name=QSECOFR");
			conn.Params.Add("Password=secret");
			return conn;
		}

		/// <summary>
		/// The WHERE text is concatenated as given, and the count is read from the first field.
		/// </summary>
		int Count(string where)
		{
			TSQLDataSet d = new TSQLDataSet(null);
			d.SQLConnection = c;
			d.CommandText = "select count(*) from QIWS.QCUSTCDT where " + where;
			d.Open();
			int n = d.Fields[0].AsInteger;
			d.Close();
			return n;
		}

		[Fact]
		public void QueryWithAParameterReturnsOnlyItsRowsWithTypedFields()
		{
			TSQLQuery q = new TSQLQuery(null);
			q.SQLConnection = c;
			q.SQL.Text = "select * from QIWS.QCUSTCDT where STATE = :STATE";
			// Params[0] is the :STATE parameter parsed from the SQL text.
			q.Params[0].AsString = "TX";
			q.Open();
			int rows = 0;
			// Rows are counted by walking to Eof, and four TX rows are expected.
			for (; !q.Eof; q.Next()) rows++;
			Assert.Equal(4, rows);
			// Numeric columns such as CUSNUM arrive as TBCDField, and AsInteger can still read
			// them.
			Assert.IsType<TBCDField>(q.FieldByName("CUSNUM"));
			Assert.IsType<TBCDField>(q.FieldByName("BALDUE"));
			Assert.IsType<TStringField>(q.FieldByName("LSTNAM"));
			q.First();
			Assert.Equal(212.5, q.FieldByName("BALDUE").AsFloat);
			// Closing before changing the parameter makes the reopen use "NV".
			q.Close();
			q.Params[0].AsString = "NV";
			q.Open();
			Assert.Equal(278115, q.FieldByName("CUSNUM").AsInteger);
			Assert.True(q.FieldByName("STREET").IsNull);
		}

		[Fact]
		public void UpdatesReportRowsAndRollbackUndoesThem()
		{
			// ExecuteDirect returns the affected row count, here the 4 TX rows.
			Assert.Equal(4, c.ExecuteDirect("update QIWS.QCUSTCDT set CDTDUE = CDTDUE + 1 where STATE = 'TX'"));
			TParams ps = new TParams();
			ps.CreateParam(TFieldType.ftString, "STATE", TParamType.ptInput).AsString = "UT";
			// The ? placeholder takes its value from ps, and it matches the 2 UT rows.
			Assert.Equal(2, c.Execute("update QIWS.QCUSTCDT set CDTDUE = CDTDUE + 1 where STATE = ?", ps));
			TTransactionDesc td = new TTransactionDesc();
			td.TransactionID = 1;
			td.IsolationLevel = TTransIsolationLevel.xilREADCOMMITTED;
			c.StartTransaction(td);
			// All 12 rows change inside the transaction, and the rollback leaves none at 9999.
			Assert.Equal(12, c.ExecuteDirect("update QIWS.QCUSTCDT set CDTLMT = 9999"));
			c.Rollback(td);
			Assert.Equal(0, Count("CDTLMT = 9999"));
		}

		[Fact]
		public void MetadataListsAndTheMonitorCollectsTheTrace()
		{
			TSQLMonitor mon = new TSQLMonitor(null);
			mon.SQLConnection = c;
			mon.Active = true;
			TStringList l = new TStringList();
			c.GetTableNames(l, false);
			Assert.Equal("QCUSTCDT", l.CommaText);
			// The list is reused, and each call leaves only its own names in it.
			c.GetFieldNames("QIWS.QCUSTCDT", l);
			Assert.Equal("CUSNUM,LSTNAM,INIT,STREET,CITY,STATE,ZIPCOD,CDTLMT,CHGCOD,BALDUE,CDTDUE", l.CommaText);
			c.GetIndexNames("QIWS.QCUSTCDT", l);
			Assert.Equal("PK_QCUSTCDT", l.CommaText);
			Count("STATE = 'ID'");
			Assert.Contains("STATE = 'ID'", mon.TraceList.Text);

			// Every monitor follows a clone and back, and leaves a connection that is freed.
			TSQLConnection other = Connection("*");
			TSQLMonitor second = new TSQLMonitor(null);
			// Both monitors point at other, but only second is made active.
			mon.SQLConnection = other; second.SQLConnection = other;
			other.Connected = true;
			second.Active = true;
			// Cloning moves both monitors onto the clone.
			TSQLConnection clone = other.CloneConnection();
			Assert.Same(clone, mon.SQLConnection);
			Assert.Same(clone, second.SQLConnection);
			// Freeing the clone returns second to other.
			clone.Free();
			Assert.Same(other, second.SQLConnection);
			// Freeing other leaves both monitors without a connection and deactivates second.
			other.Free();
			Assert.Null(mon.SQLConnection);
			Assert.Null(second.SQLConnection);
			Assert.False(second.Active);
		}

		[Fact]
		public void BadSqlRaisesWithSQLitesText()
		{
			// The driver's error reaches the caller as EDatabaseError with the database's message
			// text.
			EDatabaseError e = Assert.Throws<EDatabaseError>(() => c.ExecuteDirect("select * from NOSUCHTABLE"));
			Assert.Contains("no such table: NOSUCHTABLE", e.Message);
		}

		[Fact]
		public void ConnectPassesTheDatabaseParameterOrReadsTheConnectionFile()
		{
			// The Database parameter reaches the driver: a system that does not exist fails.
			Assert.Throws<EDatabaseError>(() => Connection("/nonexistent").Connected = true);
			// The test host is not the program, so the registry names the ini files shipped in bin/.
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			// The keys are written under the current user and name the ini files copied next to
			// the tests.
			using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Elrevia\BDS\dbExpress"))
			{
				k.SetValue("Connection Registry File", System.IO.Path.Combine(dir, "dbxconnections.ini"));
				k.SetValue("Driver Registry File", System.IO.Path.Combine(dir, "dbxdrivers.ini"));
			}
			// The finally block removes the whole key tree even when connecting fails.
			try
			{
				TSQLConnection byName = new TSQLConnection(null);
				byName.LoginPrompt = false;
				byName.ConnectionName = "iSeriesConnection";
				// Loading on connect fills the driver settings from the connection file, which is
				// how LibraryName gets its value.
				byName.LoadParamsOnConnect = true;
				byName.Connected = true;
				Assert.Equal("dbexpca400.dll", byName.LibraryName);
				byName.Connected = false;
			}
			finally { Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Elrevia\BDS"); }
		}
	}
}
