/*
 * Modal login dialogs for database and remote connections, with the hooks through which the Db
 * unit calls them. Each dialog function creates a TLoginDialog owned by Application. It fills the
 * dialog from its arguments, shows it, and copies the user name and password back through the ref
 * parameters only when the user confirms. The dialog is freed in a finally block. The static
 * constructor installs these functions into Db's hook fields, and SetCursorType into the
 * screen-cursor hook.
 */
namespace Elrevia.Vcl.DBLogDlg
{
	using static global::System.Runtime.CompilerServices.RuntimeHelpers;
	using Elrevia.Vcl.Classes;
	using Elrevia.Vcl.Controls;
	using Elrevia.Vcl.Db;
	using Elrevia.Vcl.Forms;
	using Elrevia.Vcl.SysUtils;
	using Elrevia.Vcl.VDBConsts;
	
	
	public class Unit
	{
		
		/// <summary>
		/// Returns true and overwrites both ref arguments only when the dialog closes with mrOk; on
		/// cancel AUserName and APassword keep the values the caller passed in.
		/// </summary>
		public static bool LoginDialog(string ADatabaseName, ref string AUserName, ref string APassword)
		{
			bool Result = false;
			TLoginDialog DBDlg;
			DBDlg = new TLoginDialog(Elrevia.Vcl.Forms.Unit.Application);
			try
			{
				DBDlg.DatabaseName.Caption = ADatabaseName;
				DBDlg.UserName.Text = AUserName;
				Result = false;
				// An empty or null user name moves focus to the user name box, so the user can
				// type a name first.
				if(string.IsNullOrEmpty(AUserName))
				{
					DBDlg.ActiveControl = DBDlg.UserName;
				}
				// ShowModal blocks until the dialog closes; if it throws, the finally block still
				// frees the dialog and the ref arguments stay unchanged.
				if(DBDlg.ShowModal() == Elrevia.Vcl.Controls.Unit.mrOk)
				{
					AUserName = DBDlg.UserName.Text;
					APassword = DBDlg.Password.Text;
					Result = true;
				}
			}
			finally
			{
				DBDlg.Free();
			}
			return Result;
		}
		
		/// <summary>
		/// Same flow as LoginDialog, except that NameReadOnly locks the user name box.
		/// </summary>
		public static bool LoginDialogEx(string ADatabaseName, ref string AUserName, ref string APassword, bool NameReadOnly)
		{
			bool Result = false;
			TLoginDialog DBDlg;
			DBDlg = new TLoginDialog(Elrevia.Vcl.Forms.Unit.Application);
			try
			{
				DBDlg.DatabaseName.Caption = ADatabaseName;
				DBDlg.UserName.Text = AUserName;
				Result = false;
				// A read-only name disables the box and skips the focus step, even when the name
				// is empty.
				if(NameReadOnly)
				{
					DBDlg.UserName.Enabled = false;
				}
				else
				{
					if(string.IsNullOrEmpty(AUserName))
					{
						DBDlg.ActiveControl = DBDlg.UserName;
					}
				}
				if(DBDlg.ShowModal() == Elrevia.Vcl.Controls.Unit.mrOk)
				{
					AUserName = DBDlg.UserName.Text;
					APassword = DBDlg.Password.Text;
					Result = true;
				}
			}
			finally
			{
				DBDlg.Free();
			}
			return Result;
		}
		
		/// <summary>
		/// Reuses the login form without the database section: it hides the bevel, the database
		/// name and Label3, then shrinks the form to close the gap.
		/// </summary>
		public static bool RemoteLoginDialog(ref string AUserName, ref string APassword)
		{
			bool Result = false;
			TLoginDialog DBDlg;
			DBDlg = new TLoginDialog(Elrevia.Vcl.Forms.Unit.Application);
			try
			{
				// The caption is the result of passing the VDBConsts unit type and the
				// SRemoteLogin key to bft.
				DBDlg.Caption = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), Elrevia.Vcl.VDBConsts.Unit.SRemoteLogin);
				DBDlg.Bevel.Visible = false;
				DBDlg.DatabaseName.Visible = false;
				DBDlg.Label3.Visible = false;
				// The panel, both buttons and the form all move up by Bevel.Top. For example, with
				// Bevel.Top = 40, a 150-pixel panel becomes 110 and an OK button at top 120 moves
				// to 80, which keeps the buttons in the same place relative to the panel.
				DBDlg.Panel.Height = DBDlg.Panel.Height - DBDlg.Bevel.Top;
				DBDlg.OKButton.Top = DBDlg.OKButton.Top - DBDlg.Bevel.Top;
				DBDlg.CancelButton.Top = DBDlg.CancelButton.Top - DBDlg.Bevel.Top;
				DBDlg.Height = DBDlg.Height - DBDlg.Bevel.Top;
				DBDlg.UserName.Text = AUserName;
				Result = false;
				if(string.IsNullOrEmpty(AUserName))
				{
					DBDlg.ActiveControl = DBDlg.UserName;
				}
				if(DBDlg.ShowModal() == Elrevia.Vcl.Controls.Unit.mrOk)
				{
					AUserName = DBDlg.UserName.Text;
					APassword = DBDlg.Password.Text;
					Result = true;
				}
			}
			finally
			{
				DBDlg.Free();
			}
			return Result;
		}
		
		public static void SetCursorType(int CurIndex)
		{
			// CurIndex is narrowed to short before the cast, so values outside the short range
			// wrap; for example, 32768 becomes -32768.
			Elrevia.Vcl.Forms.Unit.Screen.Cursor = (TCursor)(short)CurIndex;
		}
		
		// Unit Elrevia.Vcl.DBLogDlg
		static Unit()
		{
			RunClassConstructor(typeof(global::Elrevia.Delphi.System.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Classes.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Graphics.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Controls.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Forms.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.StdCtrls.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.ExtCtrls.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Db.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.VDBConsts.Unit).TypeHandle);
			RegisterDialogProcs();
		}
		/// <summary>
		/// The three login hooks are set only if they are still null, so a handler assigned before
		/// this unit initializes is kept; ScreenCursorProc is always replaced.
		/// </summary>
		public static void RegisterDialogProcs()
		{
			if(Elrevia.Vcl.Db.Unit.LoginDialogProc == null)
			{
				Elrevia.Vcl.Db.Unit.LoginDialogProc = new LoginDialogDelegate(LoginDialog);
			}
			if(Elrevia.Vcl.Db.Unit.LoginDialogExProc == null)
			{
				Elrevia.Vcl.Db.Unit.LoginDialogExProc = new ExtendedLoginDialogHandler(LoginDialogEx);
			}
			if(Elrevia.Vcl.Db.Unit.RemoteLoginDialogProc == null)
			{
				Elrevia.Vcl.Db.Unit.RemoteLoginDialogProc = new RemoteLoginDialogDelegate(RemoteLoginDialog);
			}
			Elrevia.Vcl.Db.Unit.ScreenCursorProc = new ScreenCursorDelegate(SetCursorType);
		}
	}
}
