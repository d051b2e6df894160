/*
 * Runs a server stored procedure. The constructor fixes the command type, StoredProcName stores
 * the name as CommandText, and ExecProc executes it through the shared InternalExecSQL, never with
 * ExecDirect.
 */
using System;
using System.ComponentModel;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.SqlExpr
{
    /// <summary>
    /// A stored procedure (CommandType ctStoredProc); its parameters come from the server.
    /// </summary>
    public class TSQLStoredProc : TCustomSQLDataSet
    {
        public TSQLStoredProc(Component AOwner) : base(AOwner)
        {
            FCommandType = TSQLCommandType.ctStoredProc;
        }

        public int ExecProc()
        {
            return InternalExecSQL(false);
        }

        /// <summary>
        /// The name is CommandText itself, so setting either changes both.
        /// </summary>
        public string StoredProcName { get { return CommandText; } set { CommandText = value; } }
        public new TParams Params { get { return base.Params; } set { base.Params = value; } }
        public new int MaxBlobSize { get { return base.MaxBlobSize; } set { base.MaxBlobSize = value; } }
    }
}
