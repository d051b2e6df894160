// Stand-in for the outside data-provider framework (Elrevia.Data): the resolver base and the
// helper that writes column lists for the SQL a provider's resolver generates. The columns are
// rows of a schema table (ColumnName, IsKeyColumn, IsReadOnly, IsLong).
using System;
using System.Collections.Generic;
using System.Data;

namespace Elrevia.Data.Common
{
	public abstract class DbResolver : ISQLResolver
	{
		string FQuotePrefix = "", FQuoteSuffix = "";

		public string QuotePrefix { get { return FQuotePrefix; } set { FQuotePrefix = value ?? ""; } }
		public string QuoteSuffix { get { return FQuoteSuffix; } set { FQuoteSuffix = value ?? ""; } }

		public string QuoteName(string name) { return FQuotePrefix + name + FQuoteSuffix; }

		/// <summary>Quotes each part of a dotted name, e.g. QIWS.T as "QIWS"."T".</summary>
		public string GetQuotedTableName(string tableName)
		{
			return string.Join(".", Array.ConvertAll(tableName.Split('.'), QuoteName));
		}

		public abstract string GetInsertSQL(IDbConnection Conn, IDbCommand Command, DataRowCollection columns, string TableName);
		public abstract string GetUpdateSQL(IDbConnection Conn, IDbCommand Command, DataRowCollection columns, string TableName, BdpUpdateMode UpdateMode);
		public abstract string GetDeleteSQL(IDbConnection Conn, IDbCommand Command, DataRowCollection columns, string TableName, BdpUpdateMode UpdateMode);
		public abstract string GetSelectSQL(IDbConnection Conn, DataRowCollection columns, string TableName);
		public abstract string GetRefreshSQL(IDbConnection Conn, IDbCommand Command, DataRowCollection columns, string TableName);
	}

	public static class BdpResolverHelper
	{
		public const string Select = "SELECT ", From = " FROM ", Where = " WHERE ";

		static bool Flag(DataRow column, string name)
		{
			return column.Table.Columns.Contains(name) && column[name] is bool && (bool)column[name];
		}

		/// <summary>
		/// Whether a column belongs in the list: a WHERE list takes the key columns (bupWhereKeyOnly)
		/// or every column but long ones; other lists take the columns that can be written.
		/// </summary>
		static bool Takes(DataRow column, bool bWhere, BdpUpdateMode mode)
		{
			if (!bWhere)
				return !Flag(column, "IsReadOnly");
			if (mode == BdpUpdateMode.bupWhereKeyOnly)
				return Flag(column, "IsKeyColumn");
			return !Flag(column, "IsLong");
		}

		static string List(DbResolver resolver, DataRowCollection columns, IDbCommand command, ColumnListType type,
			bool bWhere, BdpUpdateMode mode, bool all)
		{
			List<string> items = new List<string>();
			foreach (DataRow column in columns)
			{
				if (!all && !Takes(column, bWhere, mode))
					continue;
				string name = column["ColumnName"].ToString();
				if (type != ColumnListType.Plain && command != null)
				{
					IDbDataParameter p = command.CreateParameter();
					p.ParameterName = name;
					p.SourceColumn = name;
					p.SourceVersion = bWhere ? DataRowVersion.Original : DataRowVersion.Current;
					command.Parameters.Add(p);
				}
				items.Add(type == ColumnListType.Plain ? resolver.QuoteName(name)
					: type == ColumnListType.Parameter ? "?" : resolver.QuoteName(name) + " = ?");
			}
			return string.Join(type == ColumnListType.Assignment && bWhere ? " AND " : ", ", items);
		}

		public static string GenerateColList(DbResolver resolver, DataRowCollection columns, IDbCommand command,
			ColumnListType type, bool bWhere)
		{
			return List(resolver, columns, command, type, bWhere, BdpUpdateMode.bupWhereAll, false);
		}

		public static string GenerateColList(DbResolver resolver, DataRowCollection columns, IDbCommand command,
			ColumnListType type, bool bWhere, BdpUpdateMode mode)
		{
			return List(resolver, columns, command, type, bWhere, mode, false);
		}

		/// <summary>Every column, read-only ones included.</summary>
		public static string GenerateSelectList(DbResolver resolver, DataRowCollection columns, IDbCommand command,
			ColumnListType type)
		{
			return List(resolver, columns, command, type, false, BdpUpdateMode.bupWhereAll, true);
		}

		public static bool IsSearchable(DbResolver resolver, DataRowCollection columns, BdpUpdateMode mode)
		{
			foreach (DataRow column in columns)
				if (Takes(column, true, mode))
					return true;
			return false;
		}
	}
}
