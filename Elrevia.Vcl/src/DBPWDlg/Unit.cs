/*
 * Supplies a modal password prompt for a database session and installs it into the Db unit's
 * PasswordDialog hook when the class initializes.
 */
namespace Elrevia.Vcl.DBPWDlg
{
	using static global::System.Runtime.CompilerServices.RuntimeHelpers;
	using Elrevia.Vcl.Db;
	using Elrevia.Vcl.Forms;
	
	
	public class Unit
	{
		
		/// <summary>
		/// The dialog receives the session and is then shown; the method returns true only for
		/// mrOk.
		/// </summary>
		public static bool PasswordDialog(IDBSession ASession)
		{
			TPasswordDialog DBDlg = new TPasswordDialog(Elrevia.Vcl.Forms.Unit.Application);
			try
			{
				// FSession must be set before ShowModal, so that the dialog has the session while
				// it is open.
				DBDlg.FSession = ASession;
				return DBDlg.ShowModal() == Elrevia.Vcl.Controls.Unit.mrOk;
			}
			finally
			{
				// The comparison with mrOk has already been evaluated when this line runs, so
				// freeing the dialog here does not affect the returned value.
				DBDlg.Free();
			}
		}
		
		// Unit Elrevia.Vcl.DBPWDlg
		static Unit()
		{
			RunClassConstructor(typeof(global::Elrevia.Delphi.System.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Windows.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Classes.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Graphics.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Forms.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Controls.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.StdCtrls.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Db.Unit).TypeHandle);
			RegisterPasswordDialogProc();
		}
		public static void RegisterPasswordDialogProc()
		{
			// This assignment always replaces any PasswordDialog handler that was set earlier.
			Elrevia.Vcl.Db.Unit.PasswordDialog = new PasswordDialogDelegate(PasswordDialog);
		}
	}
}
