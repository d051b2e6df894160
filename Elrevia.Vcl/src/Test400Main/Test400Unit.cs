/*
 * Lets a user enter server, user and password, run the SQL typed into a memo and open a client
 * dataset on it, save edits back, or time 1000 opens of the same query. Both run handlers drop the
 * connection, then copy the trimmed edit-field values into its parameters. They also switch the
 * SQL monitor on or off, and that monitor is built in FormCreate, so FormCreate must run before
 * either handler. A nested factory keeps one shared instance that builds the form for a given
 * owner.
 */
#pragma warning disable 1591

namespace Test400Main {
using System;
using System.ComponentModel;
using Elrevia.Delphi;
using Elrevia.Vcl;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.SysInit;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBGrids;
using Elrevia.Vcl.DBClient;
using Elrevia.Vcl.Provider;
using Elrevia.Vcl.DBCtrls;
using Elrevia.Vcl.Buttons;
using Elrevia.Vcl.StdCtrls;
using Elrevia.Vcl.SqlExpr;
using Elrevia.Vcl.ExtCtrls;

public class TTest400Form : Elrevia.Vcl.Forms.TForm
{

/// <summary>
/// Both button handlers reconfigure this connection, and the SQL monitor created in FormCreate is
/// attached to it.
/// </summary>
public Elrevia.Vcl.SqlExpr.TSQLConnection AS400Connection;


public Elrevia.Vcl.ExtCtrls.TPanel CmdPanel;
public Elrevia.Vcl.DBGrids.TDBGrid DBGrid1;
public Elrevia.Vcl.StdCtrls.TLabel Label1;
public Elrevia.Vcl.StdCtrls.TEdit edAS400;
public Elrevia.Vcl.StdCtrls.TLabel Label2;
public Elrevia.Vcl.StdCtrls.TEdit edUser;
public Elrevia.Vcl.StdCtrls.TLabel Label3;
public Elrevia.Vcl.StdCtrls.TEdit edPassword;
/// <summary>
/// Its lines become the SQL text of SQLQuery1 each time a run handler is invoked.
/// </summary>
public Elrevia.Vcl.StdCtrls.TMemo mnQuery;
public Elrevia.Vcl.StdCtrls.TLabel Label4;
public Elrevia.Vcl.Buttons.TSpeedButton OpenBtn;
public Elrevia.Vcl.Db.TDataSource DataSource1;
public Elrevia.Vcl.SqlExpr.TSQLQuery SQLQuery1;
public Elrevia.Vcl.DBClient.TClientDataSet ClientDataSet1;
public Elrevia.Vcl.Provider.TDataSetProvider DataSetProvider1;
public Elrevia.Vcl.DBCtrls.TDBNavigator DBNavigator1;
public Elrevia.Vcl.Buttons.TSpeedButton ApplyButton;
public Elrevia.Vcl.StdCtrls.TMemo Log;
public Elrevia.Vcl.ExtCtrls.TSplitter Splitter1;
public Elrevia.Vcl.StdCtrls.TCheckBox Mon;
/// <summary>
/// Its text is bound to the query's parameter only in OpenBtnClick, and only when the SQL has
/// exactly one parameter.
/// </summary>
public Elrevia.Vcl.StdCtrls.TEdit Edit1;
public Elrevia.Vcl.StdCtrls.TLabel Label5;
public Elrevia.Vcl.Buttons.TSpeedButton SpeedTestBtn;
/// <summary>
/// Null until FormCreate runs, after which the Mon checkbox decides whether it is active for each
/// run.
/// </summary>
internal Elrevia.Vcl.SqlExpr.TSQLMonitor FSQLMonitor;


/// <summary>
/// When bgv returns 0 for the trimmed server text against an empty string, the field is set to "*"
/// before it is used.
/// </summary>
public void OpenBtnClick(object Sender) {
   { if (Elrevia.Delphi.System.Unit.bgv(Elrevia.Vcl.SysUtils.Unit.Trim(edAS400.Text), "") == 0) edAS400.Text = "*"; }
   // The connection is closed first so the DATABASE, USER_NAME and PASSWORD values written next
   // apply when it next connects.
   AS400Connection.Connected = false;
   AS400Connection.Params.set_Values("DATABASE", Elrevia.Vcl.SysUtils.Unit.Trim(edAS400.Text));
   AS400Connection.Params.set_Values("USER_NAME", Elrevia.Vcl.SysUtils.Unit.Trim(edUser.Text));
   AS400Connection.Params.set_Values("PASSWORD", Elrevia.Vcl.SysUtils.Unit.Trim(edPassword.Text));
   FSQLMonitor.Active = Mon.Checked;
   // The dataset is deactivated before the SQL text is replaced, and reactivating it at the end
   // runs the new text.
   ClientDataSet1.Active = false;
   SQLQuery1.SQL.Assign(mnQuery.Lines);
   { if (SQLQuery1.Params.Count == 1) SQLQuery1.Params[0].AsString = Edit1.Text; }
   ClientDataSet1.Active = true;
}

public void ApplyButtonClick(object Sender) {
   // Passes 0 as the error-limit argument.
   ClientDataSet1.ApplyUpdates(0);
}

public void FormCreate(object Sender) {
   // The form is the monitor's owner, and the monitor is tied to AS400Connection.
   FSQLMonitor = new Elrevia.Vcl.SqlExpr.TSQLMonitor(this);
   FSQLMonitor.SQLConnection = AS400Connection;
}

/// <summary>
/// The query must declare at least one parameter, because the loop writes Params[0] on every pass.
/// </summary>
public void SpeedTestBtnClick(object Sender) {
   { if (Elrevia.Delphi.System.Unit.bgv(Elrevia.Vcl.SysUtils.Unit.Trim(edAS400.Text), "") == 0) {
      edAS400.Text = "*";
   }}
   AS400Connection.Connected = false;
   AS400Connection.Params.set_Values("DATABASE", Elrevia.Vcl.SysUtils.Unit.Trim(edAS400.Text));
   AS400Connection.Params.set_Values("USER_NAME", Elrevia.Vcl.SysUtils.Unit.Trim(edUser.Text));
   AS400Connection.Params.set_Values("PASSWORD", Elrevia.Vcl.SysUtils.Unit.Trim(edPassword.Text));
   FSQLMonitor.Active = Mon.Checked;
   int i;
   UInt32 ts;
   UInt32 te;
   // t0 is read before connecting, so ts - t0 covers the connect plus the SQL assignment.
   UInt32 t0 = Elrevia.Vcl.Windows.Unit.GetTickCount();
   AS400Connection.Connected = true;
   SQLQuery1.SQL.Assign(mnQuery.Lines);
   ts = Elrevia.Vcl.Windows.Unit.GetTickCount();
   { for (i = 1; i <= 1000; i++) {
      SQLQuery1.Params[0].AsString = "TX";
      SQLQuery1.Open();
      SQLQuery1.Close();
      // The caption shows the running count, elapsed ms and average. For example, 250 ms after 100
      // passes it shows 2.50 ms per record.
      Caption = "Insgesamt " + Elrevia.Vcl.SysUtils.Unit.IntToStr(i) + " Sätze, Dauer:" + Elrevia.Vcl.SysUtils.Unit.IntToStr((int) (Elrevia.Vcl.Windows.Unit.GetTickCount() - ts)) + " ms " + Elrevia.Vcl.SysUtils.Unit.FloatToStrF((double) (Elrevia.Vcl.Windows.Unit.GetTickCount() - ts) / (double) i, Elrevia.Vcl.SysUtils.TFloatFormat.ffFixed, 10, 2) + " ms pro ds";
      // Lets the caption repaint and the form respond during the loop.
      Elrevia.Vcl.Forms.Unit.Application.ProcessMessages();
   }}
   te = Elrevia.Vcl.Windows.Unit.GetTickCount();
   // te and tt are read back to back, so the Open figure nearly equals the total. For example, ts
   // - t0 = 300 and tt - ts = 2500 gives Connect 300 ms and 2.50 ms per record.
   UInt32 tt = Elrevia.Vcl.Windows.Unit.GetTickCount();
   Caption = "Insgesamt " + Elrevia.Vcl.SysUtils.Unit.IntToStr(i - 1) + " Sätze, Dauer:" + Elrevia.Vcl.SysUtils.Unit.IntToStr((int) (tt - ts)) + " ms, pro Datensatz " + Elrevia.Vcl.SysUtils.Unit.FloatToStrF((double) (tt - ts) / (double) (i - 1), Elrevia.Vcl.SysUtils.TFloatFormat.ffFixed, 10, 2) + " ms, Connect " + Elrevia.Vcl.SysUtils.Unit.FloatToStr(ts - t0) + " ms, Open " + Elrevia.Vcl.SysUtils.Unit.FloatToStr(te - ts) + " ms";
}
static TTest400Form() {
   // Forces the class constructor of Unit to run before this form type is first used.
   System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
}
public TTest400Form(System.ComponentModel.Component AOwner)
   : base(AOwner) {}

/// <summary>
/// Forwards all three arguments unchanged to the base constructor.
/// </summary>
public TTest400Form(System.ComponentModel.Component AOwner, [System.Runtime.InteropServices.DefaultParameterValue(0)] int Dummy, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.DefaultParameterValue(Elrevia.Vcl.Forms.xl.__n010c8ec51f9f497990a784cda4f941b6)] Elrevia.Vcl.Forms.xl a)
   : base(AOwner, Dummy, a) {}

[System.Runtime.InteropServices.ComVisibleAttribute(false), System.CLSCompliantAttribute(false)]
public class FormClassFactory : Elrevia.Vcl.Forms.TForm.kp
{

/// <summary>
/// The single shared factory, assigned once in the static constructor.
/// </summary>
public static FormClassFactory Instance;
public FormClassFactory() : base()
   {
   // Records the form type that this factory builds.
   FInstanceTypeHandle = typeof(TTest400Form).TypeHandle;
   FClassParent = Elrevia.Vcl.Forms.TForm.kp.asz;
   }
static FormClassFactory()
   {
   Instance = new TTest400Form.FormClassFactory();
   // Also runs the form's own class constructor, and through it the one for Unit.
   System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TTest400Form).TypeHandle);
   }
public override object CreateInstance(System.ComponentModel.Component AOwner)
   {
   return new TTest400Form(AOwner);
   }

public override object CreateInstanceWithArgs(System.ComponentModel.Component AOwner, [System.Runtime.InteropServices.DefaultParameterValue(0)] int Dummy, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.DefaultParameterValue(Elrevia.Vcl.Forms.xl.__n010c8ec51f9f497990a784cda4f941b6)] Elrevia.Vcl.Forms.xl a)
   {
   return new TTest400Form(AOwner, Dummy, a);
   }

}
}

}
