/*
 * Builds the SQL text that inserts, updates, deletes, selects and refreshes rows of one table, by
 * joining the table name with column lists that BdpResolverHelper produces for this resolver.
 * Update, delete and refresh add a WHERE clause only when the helper reports the columns as
 * searchable. Otherwise update and delete throw, while refresh returns an unfiltered SELECT.
 */
using System.Windows.Forms;
using System.Data;
using System.Data.Common;
using Elrevia.Data.Common;
using Elrevia.Data.Schema;

namespace ZENRIVAN.Data.iSeries
{
    public class iSeriesResolver : DbResolver
    {
        #region Declarations
        /// <summary>
        /// Connection passed to the constructor and held for the resolver's lifetime.
        /// </summary>
        iSeriesConnection FiSeriesConn;
        #endregion
        #region Constructor
        public iSeriesResolver(iSeriesConnection iSeriesConn)
        {
            FiSeriesConn = iSeriesConn;
        }

        #endregion

        #region Public Functions
        /// <summary>
        /// Both lists come from the same columns, the first as plain names and the second as
        /// parameters on Command, so each value lines up by position with its column.
        /// </summary>
        public override string GetInsertSQL(IDbConnection Conn, IDbCommand Command, DataRowCollection columns, string TableName)
        {
            return "INSERT INTO " + TableName + " (" + BdpResolverHelper.GenerateColList(this,
                columns, null, ColumnListType.Plain, false) + ") VALUES (" + BdpResolverHelper.GenerateColList(this,
                columns, Command, ColumnListType.Parameter, false) + ")";
        }

        /// <summary>
        /// The SET list always uses bupKeyAndModReadWriteFields, whatever UpdateMode is, and only
        /// the WHERE list follows the caller's UpdateMode; both lists are generated against the
        /// same Command.
        /// </summary>
        public override string GetUpdateSQL(IDbConnection Conn, IDbCommand Command, DataRowCollection columns, string TableName, BdpUpdateMode UpdateMode)
        {
            string strSQL = "UPDATE " + TableName + " SET " + BdpResolverHelper.GenerateColList(this,
                columns, Command, ColumnListType.Assignment, false, BdpUpdateMode.bupKeyAndModReadWriteFields);
            // Without a searchable WHERE list no UPDATE is built, since it would have no condition
            // and touch every row.
            if (BdpResolverHelper.IsSearchable(this, columns, UpdateMode))
                return strSQL + " WHERE " + BdpResolverHelper.GenerateColList(this, columns, Command,
                    ColumnListType.Assignment, true, UpdateMode);
            throw new DataException("No searchable columns to build an UPDATE condition for " + TableName);
        }

        public override string GetDeleteSQL(IDbConnection Conn, IDbCommand Command, DataRowCollection columns, string TableName, BdpUpdateMode UpdateMode)
        {
            string strSQL = "DELETE FROM " + TableName;
            // Without a searchable WHERE list no DELETE is built, since it would have no condition
            // and remove every row in the table.
            if (BdpResolverHelper.IsSearchable(this, columns, UpdateMode))
                return strSQL + " WHERE " + BdpResolverHelper.GenerateColList(this, columns, Command,
                    ColumnListType.Assignment, true, UpdateMode);
            throw new DataException("No searchable columns to build a DELETE condition for " + TableName);
        }

        /// <summary>
        /// TableName is inserted as given and no WHERE is added, so the query reads every row.
        /// </summary>
        public override string GetSelectSQL(IDbConnection Conn, DataRowCollection columns, string TableName)
        {
            return "SELECT " + BdpResolverHelper.GenerateColList(this, columns, null,
                ColumnListType.Plain, false) + " FROM " + TableName;
        }

        public override string GetRefreshSQL(IDbConnection Conn, IDbCommand Command, DataRowCollection columns, string TableName)
        {
            string strSQL = BdpResolverHelper.Select + BdpResolverHelper.GenerateSelectList(this, columns, null,
                ColumnListType.Plain) + BdpResolverHelper.From + GetQuotedTableName(TableName);
            // The searchability test and the WHERE list both use bupWhereAll, because no update
            // mode is passed to this method.
            if (BdpResolverHelper.IsSearchable(this, columns, BdpUpdateMode.bupWhereAll))
                return strSQL + BdpResolverHelper.Where + BdpResolverHelper.GenerateColList(this, columns, Command,
                    ColumnListType.Assignment, true, BdpUpdateMode.bupWhereAll);
            // With no searchable columns the refresh query is returned without a WHERE and reads
            // the whole table, instead of throwing as update and delete do.
            return strSQL;
        }
        #endregion
    }
}
