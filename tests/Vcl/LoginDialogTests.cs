/*
 * Opens the login and password dialogs through the calls that show them modally, and answers them
 * from a timer, because the modal loop holds the test thread until the dialog closes. Each answer
 * fills edits with WM_SETTEXT and clicks buttons with BM_CLICK. The test then checks what the
 * dialog showed, what the connection or session did, and the result. Restart first clears the
 * terminated state an earlier test leaves in the shared application, so modal loops can run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Elrevia.Vcl.DBLogDlg;
using Elrevia.Vcl.DBPWDlg;
using Elrevia.Vcl.ExtCtrls;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.SqlExpr;
using Elrevia.Vcl.StdCtrls;
using Xunit;
using CH = Elrevia.Vcl.Classes.TComponentHelper;
using MU = Elrevia.Vcl.Messages.Unit;
using WU = Elrevia.Vcl.Windows.Unit;

namespace Tests.Vcl
{
	/// <summary>The library's login and password dialogs, from their form files, answered while their modal loop runs.</summary>
	public class LoginDialogTests
	{
		/// <summary>
		/// Records each password call in order so the whole sequence can be compared.
		/// </summary>
		class Session : Elrevia.Vcl.Db.IDBSession
		{
			public readonly List<string> Log = new List<string>();
			public void AddPassword(string Password) { Log.Add("add " + Password); }
			public void RemovePassword(string Password) { Log.Add("remove " + Password); }
			public void RemoveAllPasswords() { Log.Add("remove all"); }
		}

		static void SetText(TEdit edit, string text) => MU.SendTextMessage(edit.Handle, (uint)MU.WM_SETTEXT, 0, text);

		static void Press(TButton button) => WU.SendMessage(button.Handle, 0xF5, 0, 0); // BM_CLICK

		/// <summary>
		/// Pumps, waits and pumps again so the dialog paints, then copies its client area from the
		/// screen into a temp-folder image.
		/// </summary>
		static void Shot(TForm form, string name)
		{
			Elrevia.Vcl.Forms.Unit.Application.ProcessMessages();
			System.Threading.Thread.Sleep(200);
			Elrevia.Vcl.Forms.Unit.Application.ProcessMessages();
			Elrevia.Vcl.Types.TPoint origin = new Elrevia.Vcl.Types.TPoint();
			WU.ClientToScreen(form.Handle, ref origin);
			using (Bitmap shot = new Bitmap(form.ClientWidth, form.ClientHeight))
			{
				using (Graphics g = Graphics.FromImage(shot)) g.CopyFromScreen(origin.X, origin.Y, 0, 0, shot.Size);
				shot.Save(System.IO.Path.Combine(System.IO.Path.GetTempPath(), name));
			}
		}

		/// <summary>
		/// Runs answer once on the dialog of type T while its modal loop runs (a timer finds it among the
		/// application's components). Should the answer not end the dialog, the timer cancels it after
		/// about ten seconds, so no test waits in a modal loop.
		/// </summary>
		static TTimer Answer<T>(Action<T> answer) where T : TForm
		{
			TTimer timer = new TTimer(null);
			int ticks = 0;
			bool answered = false;
			timer.Interval = 100;
			timer.OnTimer += Sender =>
			{
				TApplication app = Elrevia.Vcl.Forms.Unit.Application;
				T dlg = null;
				// Components are scanned from the last one added, so the newest dialog of type T
				// is found first.
				for (int i = CH.get_ComponentCount(app) - 1; i >= 0 && dlg == null; i--)
					dlg = CH.get_Components(app, i) as T;
				// Ticks before the dialog is visible do not count.
				if (dlg == null || !dlg.Visible) return;
				ticks++;
				// The answer waits three visible ticks, about 300 ms, so the dialog is fully up;
				// after that, ticks only count toward the cancel branch.
				if (!answered && ticks >= 3)
				{
					answered = true;
					answer(dlg);
				}
				else if (ticks > 100)
				{
					timer.Enabled = false;
					dlg.ModalResult = Elrevia.Vcl.Controls.Unit.mrCancel;
					// Message 0 just wakes the modal loop so it sees the new ModalResult.
					WU.PostMessage(dlg.Handle, 0, 0, 0);
				}
			};
			timer.Enabled = true;
			return timer;
		}

		/// <summary>
		/// An application whose Run ended (FormTests closes its main form) stays terminated, and a modal loop
		/// ends at once then: the quit message left behind is taken and the flag cleared, as in a fresh program.
		/// </summary>
		static void Restart()
		{
			TApplication app = Elrevia.Vcl.Forms.Unit.Application;
			app.Initialize();
			app.ProcessMessages();
			typeof(TApplication).GetField("FTerminated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(app, false);
		}

		static TSQLConnection Connection()
		{
			TSQLConnection conn = new TSQLConnection(null);
			conn.DriverName = "iSeries";
			conn.LibraryName = "dbexpca400.dll";
			conn.VendorLib = "dbexpca400.dll";
			conn.GetDriverFunc = "getSQLDriverISERIES";
			// With LoginPrompt set, connecting shows the login dialog, which takes the user name
			// from the User_Name parameter.
			conn.LoginPrompt = true;
			conn.ConnectionName = "QIWS";
			conn.Params.Add("Database=*");
			conn.Params.Add("User_Name=QSECOFR");
			return conn;
		}

		[Fact]
		public void LoginDialogShowsTheUserAndOKConnectsWhileCancelAborts()
		{
			SampleData.Use();
			Restart();
			// Runs the login dialog unit's static constructor before the connection needs it.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBLogDlg.Unit).TypeHandle);

			string shown = null;
			TSQLConnection c = Connection();
			TTimer timer = Answer<TLoginDialog>(dlg =>
			{
				shown = "[" + dlg.DatabaseName.GetTextLen() + "]|" + dlg.UserName.Text + "|" + dlg.Password.Text;
				SetText(dlg.Password, "secret");
				Shot(dlg, "login-dialog.png");
				Press(dlg.OKButton);
			});
			// The finally stops the timer even when connecting fails, so it cannot answer a dialog
			// in the next step.
			try { c.Connected = true; } finally { timer.Enabled = false; }
			// Only the length of the database edit's text is recorded, four here; the user comes
			// from the parameters, and the password starts empty.
			Assert.Equal("[4]|QSECOFR|", shown);
			Assert.True(c.Connected);
			c.Connected = false;

			TSQLConnection d = Connection();
			timer = Answer<TLoginDialog>(dlg => Press(dlg.CancelButton));
			// Cancel makes the connect attempt throw, and the connection stays closed.
			try { Assert.ThrowsAny<Exception>(() => d.Connected = true); } finally { timer.Enabled = false; }
			Assert.False(d.Connected);
		}

		[Fact]
		public void PasswordDialogPassesTheButtonsToTheSession()
		{
			Restart();
			Session s = new Session();
			List<string> enabled = new List<string>();
			string States(TPasswordDialog dlg) => $"{dlg.AddButton.Enabled} {dlg.RemoveButton.Enabled} {dlg.OKButton.Enabled}";
			TTimer timer = Answer<TPasswordDialog>(dlg =>
			{
				enabled.Add(States(dlg));
				SetText(dlg.Edit, "one");
				enabled.Add(States(dlg));
				Press(dlg.AddButton);
				enabled.Add(States(dlg));
				SetText(dlg.Edit, "two");
				Press(dlg.RemoveButton);
				Press(dlg.RemoveAllButton);
				SetText(dlg.Edit, "three");
				Shot(dlg, "password-dialog.png");
				Press(dlg.OKButton);
			});
			bool ok;
			try { ok = Elrevia.Vcl.DBPWDlg.Unit.PasswordDialog(s); } finally { timer.Enabled = false; }
			Assert.True(ok);
			// With an empty edit all three buttons are off, and text turns them on; after Add, Add
			// and Remove are off again while OK stays on.
			Assert.Equal(new[] { "False False False", "True True True", "False False True" }, enabled);
			// OK with text in the edit adds that text as a last step, hence add three.
			Assert.Equal(new[] { "add one", "remove two", "remove all", "add three" }, s.Log);

			timer = Answer<TPasswordDialog>(dlg => Press(dlg.CancelButton));
			try { ok = Elrevia.Vcl.DBPWDlg.Unit.PasswordDialog(s); } finally { timer.Enabled = false; }
			Assert.False(ok);
			// Cancel returns false and makes no session call, so the log still holds four entries.
			Assert.Equal(4, s.Log.Count);
		}
	}
}
