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

		public ProviderTests()
		{
			SampleData.Use();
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
			cds.Params.CreateParam(TFieldType.ftString, "STATE", TParamType.ptInput).AsString = "TX";
		}

		/// <summary>The WHERE clause of the UPDATE the provider writes for one edited row.</summary>
		string UpdateWhere()
		{
			cds.Open();
			TSQLMonitor mon = new TSQLMonitor(null); mon.SQLConnection = c; mon.Active = true;
			cds.First(); cds.Edit(); cds.FieldByName("LSTNAM").AsString = "Edited"; cds.Post();
			Assert.Equal(0, cds.ApplyUpdates(0));
			// The statement as traced, folded onto one line: update ... set ... where ...
			string trace = System.Text.RegularExpressions.Regex.Replace(mon.TraceList.Text, @"\s+", " ");
			string update = trace.Substring(trace.IndexOf("update"));
			update = update.Substring(update.IndexOf(" where ") + 7);
			return update.Substring(0, update.IndexOf(" update ") < 0 ? update.Length : update.IndexOf(" update ")).Trim();
		}

		[Fact]
		public void WhereAllMatchesEveryColumn()
		{
			Assert.StartsWith("\"CUSNUM\" = ? and \"LSTNAM\" = ? and", UpdateWhere());
		}

		[Fact]
		public void WhereKeyOnlyMatchesTheColumnsFlaggedInKey()
		{
			prov.UpdateMode = TUpdateMode.upWhereKeyOnly;
			q.AfterOpen += ds => ds.FieldByName("CUSNUM").ProviderFlags |= TProviderFlags.pfInKey;
			Assert.Equal("\"CUSNUM\" = ?", UpdateWhere());
		}

		[Fact]
		public void PacketsComeFromTheQueryAndUpdatesGoBackToTheDatabase()
		{
			cds.Open();
			Assert.Equal(4, cds.RecordCount);
			Assert.IsType<TBCDField>(cds.FieldByName("BALDUE"));

			cds.First(); cds.Edit(); cds.FieldByName("LSTNAM").AsString = "Changed"; cds.Post();
			cds.Append(); Set(cds, 999001, "Newman"); cds.Post();
			Assert.True(cds.Locate("CUSNUM", 240871, 0));
			cds.Delete();
			Assert.Equal(0, cds.ApplyUpdates(0));
			Assert.Equal(0, cds.ChangeCount);

			TSQLQuery check = new TSQLQuery(null); check.SQLConnection = c;
			check.SQL.Text = "select group_concat(LSTNAM) from (select LSTNAM from QIWS.QCUSTCDT where STATE = 'TX' order by CUSNUM)";
			check.Open();
			Assert.Equal("Changed,Okafor,Brennan,Newman", check.Fields[0].AsString);
			check.Close();

			// A row the database refuses comes back through OnReconcileError and stays in the log.
			string message = null;
			cds.OnReconcileError += (TCustomClientDataSet ds, EReconcileError e, TUpdateKind k, ref TReconcileAction a) => { message = k + ": " + e.Message; a = TReconcileAction.raSkip; };
			cds.Append(); Set(cds, 999001, "Dup"); cds.Post();
			Assert.Equal(1, cds.ApplyUpdates(0));
			Assert.EndsWith("UNIQUE constraint failed: QCUSTCDT.CUSNUM", message);
			Assert.StartsWith("ukInsert", message);
			Assert.Equal(1, cds.ChangeCount);
		}
	}
}
