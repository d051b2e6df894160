/*
 * Exercises TClientDataSet on rows built in memory, with no provider behind it. Filled defines
 * four fields, calls CreateDataSet and appends five rows through Add, and each test starts from
 * that result. Rows walks one field from First to Eof and joins its text with spaces, and
 * ProviderTests reuses it. The tests cover the change log with save, load and undo, then indexes,
 * key search, ranges and filters, then wide strings and typed blobs, and finally grouped
 * aggregates and a cloned cursor that shares the same data.
 */
using System;
using System.IO;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBClient;
using Xunit;

namespace Tests.Vcl
{
	/// <summary>The client dataset on the engine stand-in (midas.dll), on rows made here.</summary>
	public class ClientDataSetTests
	{
		/// <summary>
		/// Field definitions must be added before CreateDataSet builds the empty table. Each Add
		/// posts an insert into the change log, so the result starts with ChangeCount 5.
		/// </summary>
		static TClientDataSet Filled()
		{
			TClientDataSet c = new TClientDataSet(null);
			c.FieldDefs.Add("CUSNUM", TFieldType.ftInteger, 0, true);
			c.FieldDefs.Add("LSTNAM", TFieldType.ftString, 10, false);
			c.FieldDefs.Add("STATE", TFieldType.ftString, 2, false);
			c.FieldDefs.Add("BALDUE", TFieldType.ftFloat, 0, false);
			c.CreateDataSet();
			Add(c, 938472, "Henning", "TX", 37.0);
			Add(c, 839283, "Jones", "NY", 100.0);
			Add(c, 392859, "Vine", "VT", 439.0);
			Add(c, 938485, "Johnson", "GA", 3987.5);
			Add(c, 397267, "Tyron", "TX", 0.0);
			return c;
		}

		/// <summary>
		/// The fields are assigned between Append and Post, so one call makes one logged insert.
		/// </summary>
		static void Add(TClientDataSet c, int n, string name, string st, double bal)
		{
			c.Append();
			c.FieldByName("CUSNUM").AsInteger = n;
			c.FieldByName("LSTNAM").AsString = name;
			c.FieldByName("STATE").AsString = st;
			c.FieldByName("BALDUE").AsFloat = bal;
			c.Post();
		}

		/// <summary>
		/// Leaves the cursor at Eof. The first value gets no separator, and an empty dataset gives
		/// "". AsString prints whole floats without decimals, so 439.0 comes out as "439".
		/// </summary>
		internal static string Rows(TDataSet c, string f = "CUSNUM")
		{
			string s = "";
			for (c.First(); !c.Eof; c.Next()) s += (s == "" ? "" : " ") + c.FieldByName(f).AsString;
			return s;
		}

		[Fact]
		public void EditsAreLoggedSavedToAFileAndUndone()
		{
			TClientDataSet c = Filled();
			Assert.Equal(5, c.ChangeCount);
			// Merging folds the five inserts into the base data, so later counts see only the
			// edits made after this point.
			c.MergeChangeLog();
			// Renames the second row, 839283. This is one logged modification.
			c.First(); c.Next(); c.Edit(); c.FieldByName("LSTNAM").AsString = "Smith"; c.Post();
			// Deletes the last row, 397267, as a second logged change.
			c.Last(); c.Delete();
			// Cancel drops the edit without logging it, which leaves ChangeCount at 2.
			c.First(); c.Edit(); c.FieldByName("LSTNAM").AsString = "XX"; c.Cancel();
			Assert.Equal("Henning Smith Vine Johnson", Rows(c, "LSTNAM"));
			Assert.Equal(2, c.ChangeCount);

			// A GUID name keeps separate runs from sharing a file.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cds");
			// The binary packet carries the change log with the data, so the loaded copy reports
			// the same 2 changes.
			c.SaveToFile(file, TDataPacketFormat.dfBinary);
			TClientDataSet d = new TClientDataSet(null);
			d.LoadFromFile(file);
			Assert.Equal("Henning Smith Vine Johnson", Rows(d, "LSTNAM"));
			Assert.Equal(2, d.ChangeCount);
			d.First(); d.Next(); d.Edit(); d.FieldByName("LSTNAM").AsString = "B1"; d.Post();
			// Undoes only the newest change, the "B1" edit, and the assertion that follows reads
			// the restored row.
			d.UndoLastChange(true);
			Assert.Equal("Smith", d.FieldByName("LSTNAM").AsString);
			// Drops the remaining logged edit on this row, back to its merged value.
			d.RevertRecord();
			Assert.Equal("Jones", d.FieldByName("LSTNAM").AsString);
			// Discards the pending delete as well, so 397267 comes back and all five rows show in
			// their original order.
			d.CancelUpdates();
			Assert.Equal(0, d.ChangeCount);
			Assert.Equal("938472 839283 392859 938485 397267", Rows(d));
		}

		[Fact]
		public void IndexesFiltersAndKeySearch()
		{
			TClientDataSet c = Filled();
			c.IndexFieldNames = "LSTNAM";
			Assert.Equal("Henning Johnson Jones Tyron Vine", Rows(c, "LSTNAM"));
			// The last argument is the grouping level, and 0 here means no grouping.
			c.AddIndex("ixBalDesc", "BALDUE", TIndexOptions.ixDescending, "", "", 0);
			c.IndexName = "ixBalDesc";
			Assert.Equal("3987.5 439 100 37 0", Rows(c, "BALDUE"));

			c.IndexFieldNames = "CUSNUM";
			Assert.True(c.FindKey(839283));
			Assert.Equal("Jones", c.FieldByName("LSTNAM").AsString);
			Assert.False(c.FindKey(1));
			// The sorted keys are 392859, 397267, 839283, 938472 and 938485, so the nearest key at
			// or above 900000 is 938472.
			c.FindNearest(900000);
			Assert.Equal(938472, c.FieldByName("CUSNUM").AsInteger);
			// Both bounds are inclusive, which keeps the three keys from 392859 through 839283.
			c.SetRange(new object[] { 392859 }, new object[] { 839283 });
			Assert.Equal("392859 397267 839283", Rows(c));
			c.CancelRange();
			// With loCaseInsensitive, the search text "vine" matches the stored "Vine".
			Assert.True(c.Locate("LSTNAM", "vine", TLocateOptions.loCaseInsensitive));
			Assert.Equal(392859, c.FieldByName("CUSNUM").AsInteger);
			Assert.Equal("Johnson", (string)c.Lookup("CUSNUM", 938485, "LSTNAM"));
			// The new value contains a quote, and the exact Locate below must still match it.
			c.Edit(); c.FieldByName("LSTNAM").AsString = "O'Vine"; c.Post();
			c.First();
			Assert.True(c.Locate("LSTNAM", "O'Vine", 0));
			Assert.Equal(392859, c.FieldByName("CUSNUM").AsInteger);

			// Rows then lists in CUSNUM index order, which gives the two TX rows 397267 and
			// 938472.
			c.Filter = "STATE = 'TX'";
			c.Filtered = true;
			Assert.Equal("397267 938472", Rows(c));
			// Filtered stays true, so once the expression is cleared the OnFilterRecord handler
			// alone decides. The balances above 50 are 439, 100 and 3987.5.
			c.Filter = "";
			c.OnFilterRecord += (TDataSet ds, ref bool accept) => { accept = ds.FieldByName("BALDUE").AsFloat > 50; };
			Assert.Equal("392859 839283 938485", Rows(c));
			// A wrong field name raises the dataset's error, not a crash.
			Assert.Throws<EDatabaseError>(() => c.Filter = "NOSUCH = 'TX'");
		}

		/// <summary>An object of the program's own that persists itself as three bytes.</summary>
		class ThreeBytes : MarshalByRefObject, Elrevia.Vcl.Classes.IStreamPersist
		{
			public void LoadFromStream(Elrevia.Vcl.Classes.TStream Stream) { }
			/// <summary>
			/// Exactly three bytes are written, so the BlobSize checks can tell whether a header
			/// was added.
			/// </summary>
			public void SaveToStream(Elrevia.Vcl.Classes.TStream Stream) { Stream.Write(new byte[] { 7, 8, 9 }, 3); }
		}

		[Fact]
		public void WideTextAndTypedBinaryAreStoredAsGiven()
		{
			TClientDataSet c = new TClientDataSet(null);
			c.FieldDefs.Add("CITY", TFieldType.ftWideString, 8, false);
			c.FieldDefs.Add("DATA", TFieldType.ftTypedBinary, 0, false);
			c.CreateDataSet();
			c.Append(); c.FieldByName("CITY").AsString = "Zürich";
			TBlobField data = (TBlobField)c.FieldByName("DATA");
			data.Assign(new ThreeBytes());
			// The default GraphicHeader adds 8 bytes ahead of the 3 data bytes.
			Assert.Equal(3 + 8, data.BlobSize);   // with the graphic header
			data.GraphicHeader = false;
			// The second Assign replaces the first value, this time without the header.
			data.Assign(new ThreeBytes());
			c.Post();
			Assert.Equal("Zürich", c.FieldByName("CITY").AsString);
			Assert.Equal(3, data.BlobSize);
		}

		[Fact]
		public void AggregatesFollowTheirGroupAndClonesShareTheData()
		{
			TClientDataSet c = Filled();
			// The last argument 1 allows aggregates grouped on the STATE field.
			c.AddIndex("ixState", "STATE", 0, "", "", 1);
			c.IndexName = "ixState";
			TAggregate sum = c.Aggregates.Add();
			// The sum is grouped by STATE on ixState, so its value follows the group of the
			// current row.
			sum.Expression = "SUM(BALDUE)"; sum.GroupingLevel = 1; sum.IndexName = "ixState"; sum.Active = true;
			TAggregate count = c.Aggregates.Add();
			// With no grouping level, the count covers all five rows.
			count.Expression = "COUNT(CUSNUM)"; count.Active = true;
			c.AggregatesActive = true;
			// The current TX group holds 938472 (37.0) and 397267 (0.0), so the sum is 37.
			c.Locate("STATE", "TX", 0);
			Assert.Equal(37.0, Convert.ToDouble(sum.Value()));
			Assert.Equal(5, Convert.ToInt32(count.Value()));

			TClientDataSet k = new TClientDataSet(null);
			// The clone shares the data but keeps its own index order.
			k.CloneCursor(c, false, false);
			k.IndexFieldNames = "LSTNAM";
			Assert.Equal("Henning Johnson Jones Tyron Vine", Rows(k, "LSTNAM"));
			// A row added through c shows up in k at once, and "Aaron" sorts first by LSTNAM.
			Add(c, 11, "Aaron", "TX", 1);
			Assert.Equal("Aaron", Rows(k, "LSTNAM").Split(' ')[0]);
		}
	}
}
