/*
 * A password-entry form that passes typed text to an IDBSession. The edit's change handler enables
 * the buttons, and each button handler passes the edit's text to FSession's AddPassword or
 * RemovePassword, or calls RemoveAllPasswords. FSession must be assigned before any button handler
 * runs, because each handler calls through it without a check. The nested factory creates dialogs
 * through either constructor and holds one shared Instance.
 */
namespace Elrevia.Vcl.DBPWDlg {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Elrevia.Vcl.Forms;
    using Elrevia.Vcl.StdCtrls;

    public class TPasswordDialog : TForm {
        
        public TGroupBox GroupBox1;
        public TEdit Edit;
        public TButton AddButton;
        public TButton RemoveButton;
        public TButton RemoveAllButton;
        public TButton OKButton;
        public TButton CancelButton;
        /// <summary>
        /// Set by AddButtonClick and never cleared here. EditChange reads it so that OK stays
        /// enabled after a password has gone to the session, whatever the bgv test later gives.
        /// </summary>
        internal bool PasswordAdded;
        internal Elrevia.Vcl.Db.IDBSession FSession;
        
        public void EditChange(object Sender) {
            // Add and Remove are enabled only when bgv, comparing the edit text with the empty
            // string, returns nonzero.
            bool Enable = Elrevia.Delphi.System.Unit.bgv(this.Edit.Text, "") != 0;
            this.AddButton.Enabled = Enable;
            this.RemoveButton.Enabled = Enable;
            this.OKButton.Enabled = Enable || this.PasswordAdded;
        }
        
        public void AddButtonClick(object Sender) {
            this.FSession.AddPassword(this.Edit.Text);
            this.PasswordAdded = true;
            // The text is cleared only after it has been handed to the session, so the session
            // receives the typed value.
            this.Edit.Clear();
            this.Edit.SetFocus();
        }
        
        public void RemoveButtonClick(object Sender) {
            this.FSession.RemovePassword(this.Edit.Text);
            this.Edit.Clear();
            this.Edit.SetFocus();
        }
        
        public void RemoveAllButtonClick(object Sender) {
            // Only the session's passwords are removed, and the edit keeps its current text.
            this.FSession.RemoveAllPasswords();
            this.Edit.SetFocus();
        }
        
        public void OKButtonClick(object Sender) {
            // OK passes the current edit text to AddPassword without the bgv test that EditChange
            // applies.
            this.FSession.AddPassword(this.Edit.Text);
        }
        
        public TPasswordDialog(System.ComponentModel.Component AOwner) : 
                base(AOwner) {
        }
        
        public TPasswordDialog(System.ComponentModel.Component AOwner, [DefaultParameterValue(0)] int Dummy, [In, DefaultParameterValue(default(Elrevia.Vcl.Forms.xl))] Elrevia.Vcl.Forms.xl Options) : 
                base(AOwner, Dummy, Options) {
        }
        #region Nested Types
        [CLSCompliant(false), ComVisible(false)]
        public class TPasswordDialogFactory : Elrevia.Vcl.Forms.TForm.kp
        {
            
            public static TPasswordDialog.TPasswordDialogFactory Instance;
            
            public TPasswordDialogFactory() {
                // Records TPasswordDialog's type handle and sets kp.asz as the class parent.
                this.FInstanceTypeHandle = typeof(TPasswordDialog).TypeHandle;
                this.FClassParent = Elrevia.Vcl.Forms.TForm.kp.asz;
            }
            
            public override object CreateInstance(System.ComponentModel.Component AOwner) {
                return new TPasswordDialog(AOwner);
            }
            
            public override object CreateInstanceWithOptions(System.ComponentModel.Component AOwner, [DefaultParameterValue(0)] int Dummy, [In, DefaultParameterValue(default(Elrevia.Vcl.Forms.xl))] Elrevia.Vcl.Forms.xl Options) {
                return new TPasswordDialog(AOwner, Dummy, Options);
            }
            static TPasswordDialogFactory()
            {
                TPasswordDialog.TPasswordDialogFactory.Instance = new TPasswordDialog.TPasswordDialogFactory();
                // The static constructor fills Instance once and then forces TPasswordDialog's own
                // class constructor to run.
                RuntimeHelpers.RunClassConstructor(typeof(TPasswordDialog).TypeHandle);
            }
        }
        #endregion
    }
}
