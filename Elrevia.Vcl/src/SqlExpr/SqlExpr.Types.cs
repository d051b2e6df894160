/*
 * Declares SQL connection types: an internal filer holder, enums for connect action, connection
 * state, command type, exception kind, schema type and table scope, trace flags, and delegates for
 * login and trace events. Trace flags and table scopes each exist as ordinals and as bit flags
 * with bit 1 << ordinal.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBXpress;

namespace Elrevia.Vcl.SqlExpr
{
    [StructLayout(LayoutKind.Auto)]
    struct SqlFilerHolder
    {
        public TFiler Filer;
    }
    public enum EConnectFlag : byte {
        eConnect = 0,
        eReconnect = 1,
        eDisconnect = 2
    }
    /// <summary>
    /// A single value, not flags, so a variable of this type holds one state at a time.
    /// </summary>
    public enum TConnectionState : byte
    {
        csStateClosed = 0,
        csStateOpen = 1,
        csStateConnecting = 2,
        csStateExecuting = 3,
        csStateFetching = 4,
        csStateDisconnecting = 5
    }
    public enum TSQLCommandType : byte
    {
        ctQuery = 0,
        ctTable = 1,
        ctStoredProc = 2
    }
    public delegate void TSQLConnectionLoginEvent(TSQLConnection Database, TStrings LoginParams);
    public enum TSQLExceptionType : byte
    {
        exceptConnection = 0,
        exceptCommand = 1,
        exceptCursor = 2,
        exceptMetaData = 3,
        exceptUseLast = 4
    }
    public enum TSQLTraceFlag : byte
    {
        traceQPREPARE = 0,
        traceQEXECUTE = 1,
        traceERROR = 2,
        traceSTMT = 3,
        traceCONNECT = 4,
        traceTRANSACT = 5,
        traceBLOB = 6,
        traceMISC = 7,
        traceVENDOR = 8,
        traceDATAIN = 9,
        traceDATAOUT = 10
    }
    /// <summary>
    /// Eleven bits fit in the ushort; traceDATAOUT, ordinal 10, is 1024.
    /// </summary>
    [Serializable, Flags]
    public enum TSQLTraceFlags : ushort
    {
        traceQPREPARE = 1,
        traceQEXECUTE = 2,
        traceERROR = 4,
        traceSTMT = 8,
        traceCONNECT = 16,
        traceTRANSACT = 32,
        traceBLOB = 64,
        traceMISC = 128,
        traceVENDOR = 256,
        traceDATAIN = 512,
        traceDATAOUT = 1024,
    }
    public enum TSchemaType : byte
    {
        stNoSchema = 0,
        stTables = 1,
        stSysTables = 2,
        stProcedures = 3,
        stColumns = 4,
        stProcedureParams = 5,
        stIndexes = 6,
        stPackages = 7
    }
    public enum TTableScope : byte
    {
        tsSynonym = 0,
        tsSysTable = 1,
        tsTable = 2,
        tsView = 3
    }
    /// <summary>
    /// Scopes combine by OR, e.g. tables and views together give 12.
    /// </summary>
    [Serializable, Flags]
    public enum TTableScopes : byte
    {
        tsSynonym = 1,
        tsSysTable = 2,
        tsTable = 4,
        tsView = 8,
    }
    /// <summary>
    /// CBInfo is passed by ref, so the handler works on the caller's SQLTRACEDesc and its changes
    /// reach the caller; LogTrace is ref so the handler can change it.
    /// </summary>
    public delegate void TTraceEvent(object Sender, ref SQLTRACEDesc CBInfo, ref bool LogTrace);
    public delegate void TTraceLogEvent(object Sender, ref SQLTRACEDesc CBInfo);
}
