/*
 * Tests a client dataset fed through TDataSetProvider from a parameterized TSQLQuery over an
 * iSeries dbExpress connection. The constructor builds the connection, query, provider and client
 * dataset under a single data module, and the client dataset names the provider through
 * ProviderName. Update opens the client, starts a monitor, edits one located row, applies it and
 * cuts the first UPDATE out of the trace, while UpdateWhere keeps only that statement's WHERE
 * clause. The tests cover update modes, posts that change nothing, reconcile errors with rollback,
 * packet fetching and the full round trip to the database.
 */
using System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBClient;
using Elrevia.Vcl.Provider;
using Elrevia.Vcl.SqlExpr;
using Xunit;

namespace Tests.Vcl
{
	/// <summary>A client dataset fed by a provider over a TSQLQuery, on a copy of the sample library.</summary>
	public class ProviderTests
	{
		/// <summary>
		/// Fills every column of a row except STREET, always with state TX, so inserted rows fall
		/// inside the query's TX parameter.
		/// </summary>
		static void Set(TDataSet d, int cusnum, string name)
		{
			d.FieldByName("CUSNUM").AsInteger = cusnum; d.FieldByName("LSTNAM").AsString = name;
			d.FieldByName("STATE").AsString = "TX"; d.FieldByName("INIT").AsString = "N"; d.FieldByName("CITY").AsString = "Austin";
			d.FieldByName("ZIPCOD").AsInteger = 73301; d.FieldByName("CDTLMT").AsInteger = 500; d.FieldByName("CHGCOD").AsInteger = 1;
			d.FieldByName("BALDUE").AsFloat = 12.5; d.FieldByName("CDTDUE").AsFloat = 0;
		}

		TSQLConnection c;
		TSQLQuery q;
		TDataSetProvider prov;
		TClientDataSet cds;

		/// <summary>
		/// xUnit makes a new instance for each test, so every test starts with fresh sample data
		/// and fresh components.
		/// </summary>
		public ProviderTests()
		{
			SampleData.Use();
			// The provider and the client dataset share this owner, and the client dataset refers
			// to the provider only by its name "prov".
			TDataModule owner = new TDataModule(null);
			c = new TSQLConnection(owner);
			c.DriverName = "iSeries"; c.LibraryName = "dbexpca400.dll"; c.VendorLib = "dbexpca400.dll";
			c.GetDriverFunc = "getSQLDriverISERIES"; c.LoginPrompt = false;
			c.Params.Add("Database=*");
			q = new TSQLQuery(owner); q.SQLConnection = c; q.Name = "qry";
			q.SQL.Text = "select * from QIWS.QCUSTCDT where STATE = :STATE";
			prov = new TDataSetProvider(owner); prov.Name = "prov"; prov.DataSet = q;
			cds = new TClientDataSet(owner); cds.Name = "cds";
			cds.ProviderName = "prov";
			// The client's STATE parameter feeds the query's :STATE, and "TX" yields the four rows
			// the tests expect.
			cds.Params.CreateParam(TFieldType.ftString, "STATE", TParamType.ptInput).AsString = "TX";
		}

		/// <summary>The UPDATE the provider writes for one row, edited by edit, folded onto one line.</summary>
		string Update(int cusnum, Action<TDataSet> edit)
		{
			// The monitor starts after Open, so the trace holds only the statements that
			// ApplyUpdates sends.
			cds.Open();
			TSQLMonitor mon = new TSQLMonitor(null); mon.SQLConnection = c; mon.Active = true;
			Assert.True(cds.Locate("CUSNUM", cusnum, 0));
			cds.Edit(); edit(cds); cds.Post();
			// ApplyUpdates returns the error count, so 0 means the row was written.
			Assert.Equal(0, cds.ApplyUpdates(0));
			// Collapsing whitespace puts a multi-line statement on one line for string comparison.
			string trace = System.Text.RegularExpressions.Regex.Replace(mon.TraceList.Text, @"\s+", " ");
			string update = trace.Substring(trace.IndexOf("update"));
			// Stops before a second " update " if there is one. Otherwise it keeps the rest of the
			// trace.
			return update.Substring(0, update.IndexOf(" update ", 1) < 0 ? update.Length : update.IndexOf(" update ", 1)).Trim();
		}

		/// <summary>The WHERE clause of the UPDATE the provider writes for one edited row.</summary>
		string UpdateWhere()
		{
			string update = Update(204518, d => d.FieldByName("LSTNAM").AsString = "Edited");
			// The 7 skips the text " where " itself.
			return update.Substring(update.IndexOf(" where ") + 7);
		}

		[Fact]
		public void WhereAllMatchesEveryColumn()
		{
			// UpdateMode is left at its default, and the WHERE clause matches every column.
			Assert.StartsWith("\"CUSNUM\" = ? and \"LSTNAM\" = ? and", UpdateWhere());
		}

		[Fact]
		public void WhereKeyOnlyMatchesTheColumnsFlaggedInKey()
		{
			prov.UpdateMode = TUpdateMode.upWhereKeyOnly;
			// The query's fields exist only once it opens, so the key flag is set in AfterOpen.
			q.AfterOpen += ds => ds.FieldByName("CUSNUM").ProviderFlags |= TProviderFlags.pfInKey;
			Assert.Equal("\"CUSNUM\" = ?", UpdateWhere());
		}

		[Fact]
		public void PostThatChangesNothingLeavesNoChange()
		{
			cds.Open();
			// Assigning a field its own value and posting logs nothing, and the apply has nothing
			// to send.
			cds.First(); cds.Edit(); cds.FieldByName("LSTNAM").AsString = cds.FieldByName("LSTNAM").AsString; cds.Post();
			Assert.Equal(0, cds.ChangeCount);
			Assert.Equal(0, cds.ApplyUpdates(0));
		}

		[Fact]
		public void StringSetToItsOwnValueIsNotSent()
		{
			// Only CITY appears in the SET list, because LSTNAM was assigned its existing value.
			Assert.StartsWith("update \"QIWS\".\"QCUSTCDT\" set \"CITY\" = ? where", Update(217733, d =>
			{
				d.FieldByName("LSTNAM").AsString = d.FieldByName("LSTNAM").AsString; d.FieldByName("CITY").AsString = "Elgin";
			}));
			// The packet writer sizes a string by Translate: what a driver leaves after the terminator is not text.
			string s = null;
			// The result 6 is the length of the text before the first NUL.
			Assert.Equal(6, cds.Translate("Okafor\0n\0", ref s, false));
		}

		[Fact]
		public void RolledBackChangesStayPending()
		{
			// raSkip leaves each refused row in the change log.
			cds.OnReconcileError += (TCustomClientDataSet ds, EReconcileError e, TUpdateKind k, ref TReconcileAction a) => a = TReconcileAction.raSkip;
			TSQLQuery check = new TSQLQuery(null); check.SQLConnection = c;
			check.SQL.Text = "select LSTNAM from QIWS.QCUSTCDT where CUSNUM = 204518";
			cds.Open();
			// A duplicate key with MaxErrors 0 rolls the edit back with it.
			cds.First(); cds.Edit(); cds.FieldByName("LSTNAM").AsString = "Rolled"; cds.Post();
			// 217733 is already a TX customer, so this insert fails.
			cds.Append(); Set(cds, 217733, "Dup"); cds.Post();
			// With MaxErrors 0, the failure rolls back the whole apply, so the edit stays pending
			// too and ChangeCount is 2.
			Assert.Equal(1, cds.ApplyUpdates(0));
			Assert.Equal(2, cds.ChangeCount);
			Assert.True(cds.Locate("LSTNAM", "Dup", 0));
			// Deleting the unapplied insert removes it from the log, and the edit then applies
			// alone.
			cds.Delete();
			Assert.Equal(0, cds.ApplyUpdates(0));
			check.Open(); Assert.Equal("Rolled", check.Fields[0].AsString); check.Close();

			// An update that matches five rows (no key, WHERE CHGCOD = 1) makes the resolver roll back the edit before it.
			prov.UpdateMode = TUpdateMode.upWhereChanged;
			cds.First(); cds.Edit(); cds.FieldByName("LSTNAM").AsString = "Lost"; cds.Post();
			Assert.True(cds.Locate("CUSNUM", 229046, 0));
			// With upWhereChanged and no key, the update matches on CHGCOD = 1, which hits five
			// rows.
			cds.Edit(); cds.FieldByName("CHGCOD").AsInteger = 3; cds.Post();
			// -1 sets no error limit, yet the bad update still rolls back the edit before it, so
			// both changes stay pending.
			Assert.Equal(1, cds.ApplyUpdates(-1));
			Assert.Equal(2, cds.ChangeCount);
			check.Open(); Assert.Equal("Rolled", check.Fields[0].AsString);
		}

		[Fact]
		public void ARowRequestBetweenPacketsLeavesTheProvidersCursorOpen()
		{
			// The literal state leaves no :STATE in the text, so the client's parameter is
			// cleared.
			q.SQL.Text = "select * from QIWS.QCUSTCDT where STATE = 'TX'";
			cds.Params.Clear();
			// Two rows per packet means the first Open holds only half of the four TX rows.
			cds.PacketRecords = 2;
			cds.Open();
			cds.FetchBlobs();
			// The second packet brings the other two rows, so Rows lists all four.
			cds.GetNextPacket();
			Assert.Equal("204518 217733 229046 240871", ClientDataSetTests.Rows(cds));
		}

		[Fact]
		public void PacketsComeFromTheQueryAndUpdatesGoBackToTheDatabase()
		{
			cds.Open();
			// The numeric BALDUE column reaches the client as a TBCDField.
			Assert.Equal(4, cds.RecordCount);
			Assert.IsType<TBCDField>(cds.FieldByName("BALDUE"));

			cds.First(); cds.Edit(); cds.FieldByName("LSTNAM").AsString = "Changed"; cds.Post();
			cds.Append(); Set(cds, 999001, "Newman"); cds.Post();
			Assert.True(cds.Locate("CUSNUM", 240871, 0));
			cds.Delete();
			// One edit, one insert and one delete apply without error and empty the log.
			Assert.Equal(0, cds.ApplyUpdates(0));
			Assert.Equal(0, cds.ChangeCount);

			TSQLQuery check = new TSQLQuery(null); check.SQLConnection = c;
			// Ordering by CUSNUM puts the new 999001 last, and the deleted 240871 is gone.
			check.SQL.Text = "select group_concat(LSTNAM) from (select LSTNAM from QIWS.QCUSTCDT where STATE = 'TX' order by CUSNUM)";
			check.Open();
			Assert.Equal("Changed,Okafor,Brennan,Newman", check.Fields[0].AsString);
			check.Close();

			// A row the database refuses comes back through OnReconcileError and stays in the log.
			string message = null;
			cds.OnReconcileError += (TCustomClientDataSet ds, EReconcileError e, TUpdateKind k, ref TReconcileAction a) => { message = k + ": " + e.Message; a = TReconcileAction.raSkip; };
			// 999001 now exists, so this insert is refused.
			cds.Append(); Set(cds, 999001, "Dup"); cds.Post();
			Assert.Equal(1, cds.ApplyUpdates(0));
			Assert.EndsWith("UNIQUE constraint failed: QCUSTCDT.CUSNUM", message);
			Assert.StartsWith("ukInsert", message);
			Assert.Equal(1, cds.ChangeCount);
		}
	}
}
