using System;
using System.Drawing;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBCtrls;
using Elrevia.Vcl.Forms;
using Test400Main;
using Xunit;
using MU = Elrevia.Vcl.Messages.Unit;
using WU = Elrevia.Vcl.Windows.Unit;

namespace Tests.Vcl
{
	/// <summary>The Test400 program's form, from its own form file, on a copy of the sample library.</summary>
	public class Test400Tests
	{
		static int XY(int x, int y) => (x & 0xFFFF) | (y << 16);

		static void Click(TTest400Form form, int x, int y)
		{
			WU.SendMessage(form.CmdPanel.Handle, (uint)MU.WM_LBUTTONDOWN, 1, XY(x, y));
			WU.SendMessage(form.CmdPanel.Handle, (uint)MU.WM_LBUTTONUP, 0, XY(x, y));
		}

		static void SetText(Elrevia.Vcl.StdCtrls.TEdit edit, string text) => MU.SendTextMessage(edit.Handle, (uint)MU.WM_SETTEXT, 0, text);

		[Fact]
		public void OpenShowsTheTXCustomersAndApplyWritesAnEditedName()
		{
			SampleData.Use();
			TApplication app = Elrevia.Vcl.Forms.Unit.Application;
			app.Initialize();
			TTest400Form form = (TTest400Form)TTest400Form.FormClassFactory.Instance.CreateInstance(app);
			form.Show();
			app.ProcessMessages();

			// Open: the system field left empty becomes "*"; the parameter is Edit1.
			SetText(form.edAS400, "");
			SetText(form.edUser, "QSECOFR");
			SetText(form.edPassword, "secret");
			SetText(form.Edit1, "TX");
			Click(form, 465, 79);
			Assert.Equal("*", form.edAS400.Text);
			TDataSet c = form.ClientDataSet1;
			Assert.True(c.Active);
			Assert.Equal(4, c.RecordCount);
			for (c.First(); !c.Eof; c.Next()) Assert.Equal("TX", c.FieldByName("STATE").AsString.Trim());
			Assert.True(form.DBGrid1.Columns.Count > 0);

			// Edit a LSTNAM, Post through the navigator, Apply.
			c.First();
			int cusnum = c.FieldByName("CUSNUM").AsInteger;
			c.Edit();
			c.FieldByName("LSTNAM").AsString = "Renamed";
			form.DBNavigator1.BtnClick(TNavigateBtn.nbPost);
			Assert.Equal(TDataSetState.dsBrowse, c.State);
			Click(form, 565, 79);
			Assert.Equal(0, form.ClientDataSet1.ChangeCount);

			app.ProcessMessages();
			System.Threading.Thread.Sleep(300);
			app.ProcessMessages();
			Elrevia.Vcl.Types.TPoint origin = new Elrevia.Vcl.Types.TPoint();
			WU.ClientToScreen(form.Handle, ref origin);
			using (Bitmap shot = new Bitmap(760, 520))
			{
				using (Graphics g = Graphics.FromImage(shot)) g.CopyFromScreen(origin.X, origin.Y, 0, 0, shot.Size);
				shot.Save(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "test400-test.png"));
			}

			// The database holds the new name: Open again reads it back.
			Click(form, 465, 79);
			Assert.True(c.Locate("CUSNUM", cusnum, 0));
			Assert.Equal("Renamed", c.FieldByName("LSTNAM").AsString.Trim());

			// With Mon checked, Open runs with the form's SQL monitor active: its trace receives the statements.
			form.Mon.Checked = true;
			Click(form, 465, 79);
			Elrevia.Vcl.SqlExpr.TSQLMonitor mon = null;
			for (int i = 0; i < Elrevia.Vcl.Classes.TComponentHelper.get_ComponentCount(form); i++)
				mon = Elrevia.Vcl.Classes.TComponentHelper.get_Components(form, i) as Elrevia.Vcl.SqlExpr.TSQLMonitor ?? mon;
			Assert.True(mon.Active);
			Assert.Contains("QIWS.QCUSTCDT", mon.TraceList.Text);

			// A wrong query text: the driver's error ends the click and reaches the application (which would show it in a
			// message box), the dataset stays closed, the form goes on.
			string shown = null;
			Elrevia.Vcl.Forms.Unit.Application.OnException = (sender, e) => shown = e.Message;
			MU.SendTextMessage(form.mnQuery.Handle, (uint)MU.WM_SETTEXT, 0, "select * from QIWS.NOSUCH where STATE = :STATE");
			Click(form, 465, 79);
			Elrevia.Vcl.Forms.Unit.Application.OnException = null;
			Assert.EndsWith("no such table: QIWS.NOSUCH", shown);
			Assert.False(c.Active);
			form.mnQuery.Lines.Text = "select * from QIWS.QCUSTCDT where STATE = :STATE";
			Click(form, 465, 79);
			Assert.Equal(4, c.RecordCount);
			form.Free();
		}
	}
}
