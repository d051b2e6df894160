/*
 * Routes driver trace messages into a string list. The constructor creates the list, a delegate
 * bound to InvokeCallback and a client number for this monitor. SetSQLConnection registers the
 * monitor with a connection. SetActive then hands that delegate and number to the connection
 * through SetTraceCallbackEvent, after which the driver calls InvokeCallback once per message. A
 * connection must be set before Active goes true, except while loading, where the value waits in
 * FStreamedActive until SetStreamedActive applies it. Dispose detaches from the connection before
 * the list is freed.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBXpress;

namespace Elrevia.Vcl.SqlExpr
{
    /// <summary>
    /// Collects the trace messages the driver of its SQLConnection sends while Active. OnTrace may
    /// veto an entry; logged entries go to TraceList and OnLogTrace, and with AutoSave the list is
    /// written to FileName after each entry.
    /// </summary>
    public class TSQLMonitor : Component
    {
        /// <summary>
        /// Shared by all monitors; each constructor pre-increments it, so the first monitor gets 1
        /// and the second gets 2.
        /// </summary>
        static int NextClientInfo;

        internal bool FActive;
        internal bool FAutoSave;
        internal string FFileName = "";
        /// <summary>
        /// Created once and kept in this field, so the same delegate object is handed to the
        /// connection on every activation and stays referenced while the monitor lives.
        /// </summary>
        internal TSQLCallbackEvent FCallback;
        internal int FClientInfo;
        internal TTraceLogEvent FOnLogTrace;
        internal TTraceEvent FOnTrace;
        internal TSQLConnection FSQLConnection;
        /// <summary>
        /// Holds the Active value set during loading; only SetStreamedActive acts on it.
        /// </summary>
        internal bool FStreamedActive;
        internal TStrings FTraceList;

        public TSQLMonitor(Component AOwner)
        {
            TComponentHelper.Create(this, AOwner);
            FTraceList = new TStringList();
            FCallback = new TSQLCallbackEvent(InvokeCallback);
            // Handed to the connection together with FCallback when tracing starts.
            FClientInfo = ++NextClientInfo;
        }

        protected override void Dispose(bool disposing)
        {
            // FTraceList is nulled below, so a second Dispose skips this block.
            if (disposing && FTraceList != null)
            {
                // Clears the connection's trace callback when active and unregisters the monitor
                // before the list it writes to is freed.
                SetSQLConnection(null);
                object List = FTraceList;
                Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref List);
                FTraceList = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The driver's callback: the entry is logged unless OnTrace clears LogTrace.
        /// </summary>
        internal int InvokeCallback(uint CallType, IntPtr CBInfo)
        {
            // Copies the native structure the driver points at into a managed SQLTRACEDesc.
            SQLTRACEDesc Desc = (SQLTRACEDesc)Marshal.PtrToStructure(CBInfo, typeof(SQLTRACEDesc));
            bool LogTrace = true;
            // Desc goes by ref, so a handler that changes pszTrace changes the text added below.
            if (FOnTrace != null) FOnTrace(this, ref Desc, ref LogTrace);
            if (LogTrace)
            {
                FTraceList.Add(Desc.pszTrace);
                if (FOnLogTrace != null) FOnLogTrace(this, ref Desc);
                // The whole list is rewritten to the file on every logged entry; with FileName
                // empty nothing is saved.
                if (FAutoSave && FFileName != "") SaveToFile(FFileName);
            }
            return 0;
        }

        /// <summary>
        /// While the component loads the value waits for SetStreamedActive; switching on needs a
        /// connection.
        /// </summary>
        internal void SetActive(bool Value)
        {
            // During loading the value is only recorded and the connection is not touched.
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) != 0)
                FStreamedActive = Value;
            else if (Value != FActive)
            {
                if (Value)
                {
                    // Called when Active is switched on with no connection set.
                    if (FSQLConnection == null)
                        Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SMissingSQLConnection"), null);
                    // From here the driver calls InvokeCallback for this monitor.
                    FSQLConnection.SetTraceCallbackEvent(FCallback, FClientInfo);
                }
                else if (FSQLConnection != null)
                    FSQLConnection.SetTraceCallbackEvent(null, 0);
                // Set only after the connection has been given or relieved of the callback.
                FActive = Value;
            }
        }

        internal void SetStreamedActive()
        {
            // Only a streamed true has an effect; a streamed false leaves the monitor off.
            if (FStreamedActive)
            {
                FStreamedActive = false;
                SetActive(true);
            }
        }

        internal void SetSQLConnection(TSQLConnection Value)
        {
            if (FSQLConnection == Value) return;
            // The callback is cleared on the old connection first, then given to the new one if
            // the monitor was active. Switching to null leaves the monitor inactive.
            bool WasActive = FActive;
            if (WasActive) SetActive(false);
            if (FSQLConnection != null) FSQLConnection.UnregisterTraceMonitor(this);
            FSQLConnection = Value;
            if (Value != null)
            {
                Value.RegisterTraceMonitor(this);
                if (WasActive) SetActive(true);
            }
        }

        /// <summary>
        /// Follows a connection to its clone and back, staying active as it was.
        /// </summary>
        internal void SwitchConnection(TSQLConnection NewConnection)
        {
            // Plain reassignment; the active state carries over through SetSQLConnection.
            SetSQLConnection(NewConnection);
        }

        public void LoadFromFile(string AFileName)
        {
            // An empty argument falls back to FileName.
            FTraceList.LoadFromFile(AFileName != "" ? AFileName : FFileName);
        }

        public void SaveToFile(string AFileName)
        {
            FTraceList.SaveToFile(AFileName != "" ? AFileName : FFileName);
        }

        public bool Active { get { return FActive; } set { SetActive(value); } }
        public bool AutoSave { get { return FAutoSave; } set { FAutoSave = value; } }
        public string FileName { get { return FFileName; } set { FFileName = value; } }
        public TSQLConnection SQLConnection { get { return FSQLConnection; } set { SetSQLConnection(value); } }
        /// <summary>
        /// The setter copies lines into the existing list with Assign; the list object is never
        /// replaced.
        /// </summary>
        public TStrings TraceList { get { return FTraceList; } set { FTraceList.Assign(value); } }
        public int TraceCount { get { return FTraceList.Count; } }
        public event TTraceEvent OnTrace { add { FOnTrace += value; } remove { FOnTrace -= value; } }
        public event TTraceLogEvent OnLogTrace { add { FOnLogTrace += value; } remove { FOnLogTrace -= value; } }
    }
}
