using System;
using System.ComponentModel;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.SqlExpr
{
    /// <summary>
    /// The general dbExpress dataset: CommandText is a query, a table name or a stored procedure
    /// name as CommandType says.
    /// </summary>
    public class TSQLDataSet : TCustomSQLDataSet
    {
        public TSQLDataSet(Component AOwner) : base(AOwner) { }

        /// <summary>
        /// Runs a statement that returns no rows and gives the rows it affected; ExecDirect sends
        /// the text unprepared and without parameters.
        /// </summary>
        public int ExecSQL(bool ExecDirect = false)
        {
            return InternalExecSQL(ExecDirect);
        }

        public new TSQLCommandType CommandType { get { return base.CommandType; } set { base.CommandType = value; } }
        public new TDataSource DataSource { get { return base.DataSource; } set { base.DataSource = value; } }
        public new int MaxBlobSize { get { return base.MaxBlobSize; } set { base.MaxBlobSize = value; } }
        public new bool ParamCheck { get { return base.ParamCheck; } set { base.ParamCheck = value; } }
        public new TParams Params { get { return base.Params; } set { base.Params = value; } }
        public new int RowsAffected { get { return base.RowsAffected; } }
        public new string SortFieldNames { get { return base.SortFieldNames; } set { base.SortFieldNames = value; } }
    }
}
