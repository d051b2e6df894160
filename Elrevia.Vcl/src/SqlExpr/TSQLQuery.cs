using System;
using System.ComponentModel;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.SqlExpr
{
    /// <summary>
    /// A dbExpress query whose text is the SQL list; changing the list closes the query and
    /// parses its parameters again (ParamCheck).
    /// </summary>
    public class TSQLQuery : TCustomSQLDataSet
    {
        internal TStrings FSQL;

        public TSQLQuery(Component AOwner) : base(AOwner)
        {
            TStringList List = new TStringList();
            List.OnChange = QueryChanged;
            FSQL = List;
        }

        public override void Dispose()
        {
            if (!Disposed_)
            {
                base.Dispose();
                object List = FSQL;
                Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref List);
                FSQL = null;
            }
        }

        /// <summary>
        /// While the component loads only the text is taken. Otherwise the query is closed and
        /// its statement dropped, and with ParamCheck the parameters are parsed again from the
        /// text, even when the text is the same as before.
        /// </summary>
        internal void QueryChanged(object Sender)
        {
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) != 0)
                SetFCommandText(FSQL.Text);
            else
            {
                Close();
                PropertyChanged();
                FCommandText = FSQL.Text;
                if (ParamCheck)
                    SetParamsFromSQL(null, false);
                DataEvent(TDataEvent.dePropertyChange, null);
            }
        }

        public int ExecSQL(bool ExecDirect = false)
        {
            return InternalExecSQL(ExecDirect);
        }

        public TStrings SQL { get { return FSQL; } set { FSQL.Assign(value); } }
        public new TDataSource DataSource { get { return base.DataSource; } set { base.DataSource = value; } }
        public new int MaxBlobSize { get { return base.MaxBlobSize; } set { base.MaxBlobSize = value; } }
        public new bool ParamCheck { get { return base.ParamCheck; } set { base.ParamCheck = value; } }
        public new TParams Params { get { return base.Params; } set { base.Params = value; } }
        public new int RowsAffected { get { return base.RowsAffected; } }
    }
}
