/*
 * Drives a data grid and a navigator on a form built from its form file, over client datasets
 * filled in memory. Input comes from window messages and, in one test, from X server key events.
 * Each test builds its dataset, binds one data source to the controls, shows the form and pumps
 * messages before acting, then checks the current record, the dataset state or the in-place
 * editor. Two tests also save a screenshot to the temp folder; no assertion reads the image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBClient;
using Elrevia.Vcl.DBCtrls;
using Elrevia.Vcl.DBGrids;
using Elrevia.Vcl.Forms;
using Xunit;
using MU = Elrevia.Vcl.Messages.Unit;
using WU = Elrevia.Vcl.Windows.Unit;

namespace Tests.Vcl
{
	/// <summary>A form with a data grid under a navigator (TGridForm.dfm); the data comes from a client dataset made here.</summary>
	public class TGridForm : TForm
	{
		public TDBNavigator DBNavigator1;
		public TDBGrid DBGrid1;

		public TGridForm(Component AOwner) : base(AOwner) { }

		/// <summary>
		/// The constructor stores the form's type handle and the value TForm.kp.asz; CreateInstance
		/// builds a TGridForm owned by the given component.
		/// </summary>
		public class FormClassFactory : TForm.kp
		{
			public static FormClassFactory Instance = new FormClassFactory();
			public FormClassFactory() { FInstanceTypeHandle = typeof(TGridForm).TypeHandle; FClassParent = TForm.kp.asz; }
			public override object CreateInstance(Component AOwner) => new TGridForm(AOwner);
		}
	}

	public class DBGridTests
	{
		/// <summary>
		/// Builds four customers, CUSNUM 100 to 103, in the order Henning, Jones, Vine, Johnson;
		/// the tests rely on this order when they step through records.
		/// </summary>
		static TClientDataSet Customers()
		{
			TClientDataSet c = new TClientDataSet(null);
			c.FieldDefs.Add("CUSNUM", TFieldType.ftInteger, 0, true);
			c.FieldDefs.Add("LSTNAM", TFieldType.ftString, 10, false);
			c.FieldDefs.Add("STATE", TFieldType.ftString, 2, false);
			c.CreateDataSet();
			string[] names = { "Henning", "Jones", "Vine", "Johnson" };
			string[] states = { "TX", "NY", "VT", "GA" };
			for (int i = 0; i < names.Length; i++)
			{
				c.Append();
				c.FieldByName("CUSNUM").AsInteger = 100 + i;
				c.FieldByName("LSTNAM").AsString = names[i];
				c.FieldByName("STATE").AsString = states[i];
				c.Post();
			}
			// Appending leaves Johnson, the last row, current; rewinding makes Henning current, so
			// one Next lands on Jones.
			c.First();
			return c;
		}

		/// <summary>The grid form on the given dataset, shown.</summary>
		static TGridForm Show(TApplication app, TClientDataSet c)
		{
			// Initialize runs before the form is created, and the pump after Show handles the
			// window's creation and paint messages before any key is sent.
			app.Initialize();
			TGridForm form = (TGridForm)TGridForm.FormClassFactory.Instance.CreateInstance(app);
			TDataSource ds = new TDataSource(form);
			ds.DataSet = c;
			// Grid and navigator share one data source, so the navigator's buttons move the record
			// the grid shows.
			form.DBGrid1.DataSource = ds;
			form.DBNavigator1.DataSource = ds;
			form.Show();
			app.ProcessMessages();
			return form;
		}

		[Fact]
		public void GridShowsTheRowsAndTheNavigatorMovesTheRecord()
		{
			TApplication app = Elrevia.Vcl.Forms.Unit.Application;
			TClientDataSet c = Customers();
			TGridForm form = Show(app, c);

			// One column per field, titled by the field.
			Assert.Equal(3, form.DBGrid1.Columns.Count);
			// Columns follow field order, so column 1 is LSTNAM.
			Assert.Equal("LSTNAM", form.DBGrid1.Columns[1].Title.Caption);

			// The navigator's Next and Last buttons move the current record.
			form.DBNavigator1.BtnClick(NavBtn("nbNext"));
			Assert.Equal("Jones", c.FieldByName("LSTNAM").AsString);
			form.DBNavigator1.BtnClick(NavBtn("nbLast"));
			Assert.Equal("Johnson", c.FieldByName("LSTNAM").AsString);
			form.DBNavigator1.BtnClick(NavBtn("nbFirst"));
			Assert.Equal("Henning", c.FieldByName("LSTNAM").AsString);

			// Arrow keys move the record too.
			uint grid = form.DBGrid1.Handle;
			form.DBGrid1.SetFocus();
			// Two Down keys from Henning step to Jones and then Vine; the Up below goes back to
			// Jones.
			WU.SendMessage(grid, (uint)MU.WM_KEYDOWN, WU.VK_DOWN, 0);
			WU.SendMessage(grid, (uint)MU.WM_KEYDOWN, WU.VK_DOWN, 0);
			Assert.Equal("Vine", c.FieldByName("LSTNAM").AsString);
			WU.SendMessage(grid, (uint)MU.WM_KEYDOWN, WU.VK_UP, 0);
			Assert.Equal("Jones", c.FieldByName("LSTNAM").AsString);

			// A character typed in the LSTNAM cell opens the in-place editor with it; the navigator's Post stores the text.
			WU.SendMessage(grid, (uint)MU.WM_KEYDOWN, WU.VK_RIGHT, 0);
			Assert.Equal("LSTNAM", form.DBGrid1.SelectedField.FieldName);
			WU.SendMessage(grid, (uint)MU.WM_CHAR, 'Z', 0);
			// The pump lets the grid open the editor and pass the Z to it; after that the focused
			// window is the editor, not the grid.
			app.ProcessMessages();
			Assert.True(form.DBGrid1.EditorMode);
			uint ed = WU.GetFocus();
			Assert.NotEqual(grid, ed);
			// The other letters go straight to the editor; typing already put the dataset in edit
			// state, and Post stores Zed in place of Jones.
			WU.SendMessage(ed, (uint)MU.WM_CHAR, 'e', 0);
			WU.SendMessage(ed, (uint)MU.WM_CHAR, 'd', 0);
			Assert.Equal(TDataSetState.dsEdit, c.State);
			form.DBNavigator1.BtnClick(NavBtn("nbPost"));
			Assert.Equal(TDataSetState.dsBrowse, c.State);
			Assert.Equal("Zed", c.FieldByName("LSTNAM").AsString);

			// Insert and Delete from the navigator change the dataset.
			int n = c.RecordCount;
			form.DBNavigator1.BtnClick(NavBtn("nbInsert"));
			Assert.Equal(TDataSetState.dsInsert, c.State);
			c.FieldByName("CUSNUM").AsInteger = 200;
			c.FieldByName("LSTNAM").AsString = "Added";
			form.DBNavigator1.BtnClick(NavBtn("nbPost"));
			Assert.Equal(n + 1, c.RecordCount);
			// With confirmation off, Delete shows no prompt that would wait for input.
			form.DBNavigator1.ConfirmDelete = false;
			form.DBNavigator1.BtnClick(NavBtn("nbDelete"));
			Assert.Equal(n, c.RecordCount);
			Assert.False(c.Locate("LSTNAM", "Added", 0));

			// A pick-list column drops its list down on Alt+Down in the editor.
			form.DBGrid1.Columns[2].PickList.Add("TX");
			form.DBGrid1.Columns[2].PickList.Add("NY");
			form.DBGrid1.Columns[2].PickList.Add("CA");
			// Focus goes back to the grid so the arrow key below reaches the grid and not an
			// editor.
			form.DBGrid1.SetFocus();
			WU.SendMessage(grid, (uint)MU.WM_KEYDOWN, WU.VK_RIGHT, 0);
			Assert.Equal("STATE", form.DBGrid1.SelectedField.FieldName);
			WU.SendMessage(grid, (uint)MU.WM_KEYDOWN, WU.VK_F2, 0);
			uint pick = WU.GetFocus();
			// Bit 29 of the key data marks Alt as held, so this reads as Alt+Down.
			WU.SendMessage(pick, (uint)MU.WM_SYSKEYDOWN, WU.VK_DOWN, 0x20000000);
			// The grid keeps its in-place editor in a non-public field, which is read here through
			// reflection so the test can inspect its list.
			Elrevia.Vcl.Grids.TInplaceEditList editor = (Elrevia.Vcl.Grids.TInplaceEditList)typeof(Elrevia.Vcl.Grids.TCustomGrid)
				.GetField("FInplaceEdit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form.DBGrid1);
			// The focused window found above is this editor, and its list holds the three picks.
			Assert.Equal(pick, editor.Handle);
			Assert.True(editor.ListVisible);
			Assert.Equal(3, editor.PickList.Items.Count);

			// Two pumps around a short wait let the drop-down paint before the screen area at the
			// form's client origin is copied.
			app.ProcessMessages();
			System.Threading.Thread.Sleep(300);
			app.ProcessMessages();
			Elrevia.Vcl.Types.TPoint origin = new Elrevia.Vcl.Types.TPoint();
			WU.ClientToScreen(form.Handle, ref origin);
			using (Bitmap shot = new Bitmap(480, 260))
			{
				using (Graphics g = Graphics.FromImage(shot)) g.CopyFromScreen(origin.X, origin.Y, 0, 0, shot.Size);
				shot.Save(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dbgrid-test.png"));
			}
			form.Free();
		}

		/// <summary>
		/// Keys typed quickly into a cell (X input, as xdotool types): the first opens the editor and is posted to it, and
		/// comes before the keys typed after it.
		/// </summary>
		[Fact]
		public void KeysTypedQuicklyIntoACellKeepTheirOrder()
		{
			TApplication app = Elrevia.Vcl.Forms.Unit.Application;
			TClientDataSet c = Customers();
			TGridForm form = Show(app, c);
			// Right selects the LSTNAM cell of Henning, the current row after Show.
			form.DBGrid1.SetFocus();
			WU.SendMessage(form.DBGrid1.Handle, (uint)MU.WM_KEYDOWN, WU.VK_RIGHT, 0);
			Elrevia.Vcl.Types.TPoint origin = new Elrevia.Vcl.Types.TPoint();
			WU.ClientToScreen(form.DBGrid1.Handle, ref origin);
			// A null name opens the display named by the environment; the pointer is moved 20
			// pixels inside the grid before the keys go out.
			IntPtr x = XOpenDisplay(IntPtr.Zero);
			XTestFakeMotionEvent(x, -1, origin.X + 20, origin.Y + 20, UIntPtr.Zero);
			foreach (char k in "kanga")
				foreach (bool press in new[] { true, false }) XTestFakeKeyEvent(x, XKeysymToKeycode(x, (IntPtr)k), press, UIntPtr.Zero);
			// Closing the display flushes the queued fake events to the X server.
			XCloseDisplay(x);
			// The wait gives the server time to deliver the events; the second pump takes messages
			// queued during the first, among them the first key passed on to the editor it opened.
			System.Threading.Thread.Sleep(200);
			app.ProcessMessages();
			app.ProcessMessages();
			form.DBNavigator1.BtnClick(NavBtn("nbPost"));
			// The five letters, in typed order, replace Henning once posted.
			Assert.Equal("kanga", c.FieldByName("LSTNAM").AsString);
			form.Free();
		}

		/// <summary>
		/// Xlib and XTest entry points, bound by shared-library name; only the typed-keys test uses
		/// them, and it needs a reachable X display.
		/// </summary>
		[DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);
		[DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
		[DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool press, UIntPtr delay);
		[DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, UIntPtr delay);

		/// <summary>A lookup field's column drops down the rows of its lookup dataset (TPopupDataList) on Alt+Down.</summary>
		[Fact]
		public void LookupColumnDropsDownTheLookupDataSet()
		{
			TClientDataSet states = new TClientDataSet(null);
			states.FieldDefs.Add("CODE", TFieldType.ftString, 2, false);
			states.FieldDefs.Add("NAME", TFieldType.ftString, 20, false);
			states.CreateDataSet();
			foreach (var p in new[] { new[] { "TX", "Texas" }, new[] { "NY", "New York" }, new[] { "VT", "Vermont" } })
			{ states.Append(); states.FieldByName("CODE").AsString = p[0]; states.FieldByName("NAME").AsString = p[1]; states.Post(); }

			// Fields made before CreateDataSet define the table. STATENAME is not stored: it is
			// found by matching STATE to CODE in states and returning NAME.
			TClientDataSet c = new TClientDataSet(null);
			TIntegerField f1 = new TIntegerField(c); f1.FieldName = "CUSNUM"; f1.DataSet = c;
			TStringField f2 = new TStringField(c); f2.FieldName = "STATE"; f2.Size = 2; f2.DataSet = c;
			TStringField lk = new TStringField(c); lk.FieldName = "STATENAME"; lk.Size = 20; lk.FieldKind = TFieldKind.fkLookup;
			lk.LookupDataSet = states; lk.LookupKeyFields = "CODE"; lk.LookupResultField = "NAME"; lk.KeyFields = "STATE"; lk.DataSet = c;
			c.CreateDataSet();
			c.Append(); f1.AsInteger = 1; f2.AsString = "TX"; c.Post();
			c.Append(); f1.AsInteger = 2; f2.AsString = "VT"; c.Post();
			c.First();
			// The first row has STATE TX, so the lookup gives Texas.
			Assert.Equal("Texas", lk.AsString);

			TApplication app = Elrevia.Vcl.Forms.Unit.Application;
			app.Initialize();
			TGridForm form = (TGridForm)TGridForm.FormClassFactory.Instance.CreateInstance(app);
			TDataSource ds = new TDataSource(form);
			ds.DataSet = c;
			form.DBGrid1.DataSource = ds;
			form.Show();
			app.ProcessMessages();
			uint grid = form.DBGrid1.Handle;
			form.DBGrid1.SetFocus();
			// Two Right keys step from CUSNUM through STATE to STATENAME.
			WU.SendMessage(grid, (uint)MU.WM_KEYDOWN, WU.VK_RIGHT, 0);
			WU.SendMessage(grid, (uint)MU.WM_KEYDOWN, WU.VK_RIGHT, 0);
			Assert.Equal("STATENAME", form.DBGrid1.SelectedField.FieldName);
			WU.SendMessage(grid, (uint)MU.WM_KEYDOWN, WU.VK_F2, 0);
			uint ed = WU.GetFocus();
			// This is Alt+Down as in the pick-list test, but the active list here is a data list
			// over the lookup rows.
			WU.SendMessage(ed, (uint)MU.WM_SYSKEYDOWN, WU.VK_DOWN, 0x20000000);
			Elrevia.Vcl.Grids.TInplaceEditList editor = (Elrevia.Vcl.Grids.TInplaceEditList)typeof(Elrevia.Vcl.Grids.TCustomGrid)
				.GetField("FInplaceEdit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form.DBGrid1);
			Assert.True(editor.ListVisible);
			Assert.NotNull(editor.ActiveList);
			Assert.IsType<Elrevia.Vcl.DBCtrls.TPopupDataList>(editor.ActiveList);
			app.ProcessMessages();
			System.Threading.Thread.Sleep(300);
			app.ProcessMessages();
			Elrevia.Vcl.Types.TPoint origin = new Elrevia.Vcl.Types.TPoint();
			WU.ClientToScreen(form.Handle, ref origin);
			using (Bitmap shot = new Bitmap(480, 260))
			{
				using (Graphics g = Graphics.FromImage(shot)) g.CopyFromScreen(origin.X, origin.Y, 0, 0, shot.Size);
				shot.Save(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dbgrid-lookup-test.png"));
			}
			form.Free();
		}

		/// <summary>
		/// Turns a button name into its TNavigateBtn value; Enum.Parse throws ArgumentException for
		/// a name the enum lacks.
		/// </summary>
		static TNavigateBtn NavBtn(string name) => (TNavigateBtn)Enum.Parse(typeof(TNavigateBtn), name);
	}
}
