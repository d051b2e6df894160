/*
 * Maps a single table onto the general dataset. TableName is CommandText, IndexFieldNames is
 * SortFieldNames, and MasterSource is DataSource. Each table-level operation first ensures a
 * connection, then works through SQLConnection.
 */
using System;
using System.ComponentModel;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.SqlExpr
{
    /// <summary>
    /// All rows of one table (CommandType ctTable), ordered by IndexFieldNames when set.
    /// </summary>
    public class TSQLTable : TCustomSQLDataSet
    {
        public TSQLTable(Component AOwner) : base(AOwner)
        {
            FCommandType = TSQLCommandType.ctTable;
        }

        /// <summary>
        /// Deletes every row of the table.
        /// </summary>
        public void DeleteRecords()
        {
            // Connects if needed, since the statement below goes straight to SQLConnection.
            CheckConnection(EConnectFlag.eConnect);
            // The name is quoted with the connection's QuoteChar; the statement has no where
            // clause and runs directly, unprepared.
            SQLConnection.ExecuteDirect("delete from " + SqlExpr.Unit.AddQuoteCharToObjectName(this, TableName, SQLConnection.QuoteChar));
        }

        public void GetIndexNames(TStrings List)
        {
            CheckConnection(EConnectFlag.eConnect);
            // Fills the caller's list through the connection, using TableName as stored.
            SQLConnection.GetIndexNames(TableName, List);
        }

        public string TableName { get { return CommandText; } set { CommandText = value; } }
        public string IndexFieldNames { get { return SortFieldNames; } set { SortFieldNames = value; } }
        public TDataSource MasterSource { get { return DataSource; } set { DataSource = value; } }
        public new int MaxBlobSize { get { return base.MaxBlobSize; } set { base.MaxBlobSize = value; } }
    }
}
