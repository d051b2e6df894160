// Stand-in for the outside data-provider framework (Elrevia.Data.Schema): the metadata tables a
// provider fills, the column descriptions for schema creation, and the schema-creation checks.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Elrevia.Data.Common;

namespace Elrevia.Data.Schema
{
	/// <summary>Builds the empty metadata tables with the columns and types providers fill.</summary>
	public static class BdpMetaDataHelper
	{
		static DataTable Table(string name, params object[] columns)
		{
			DataTable table = new DataTable(name);
			for (int i = 0; i < columns.Length; i += 2)
				table.Columns.Add((string)columns[i], (Type)columns[i + 1]);
			return table;
		}

		static readonly Type S = typeof(string), I = typeof(int), H = typeof(short), B = typeof(bool);

		public static DataTable GetTables()
		{
			return Table("Tables", "RecNo", I, "CatalogName", S, "SchemaName", S, "TableName", S, "TableType", I);
		}

		public static DataTable GetColumns()
		{
			return Table("Columns", "RecNo", I, "CatalogName", S, "SchemaName", S, "TableName", S, "ColumnName", S,
				"ColumnPosition", I, "ColumnType", I, "ColumnDataType", H, "ColumnTypeName", S, "ColumnSubType", H,
				"ColumnLength", I, "ColumnPrecision", I, "ColumnScale", I, "ColumnNullable", H);
		}

		public static DataTable GetIndices()
		{
			return Table("Indices", "RecNo", I, "CatalogName", S, "SchemaName", S, "TableName", S, "IndexName", S,
				"ColumnName", S, "ColumnPosition", I, "PKeyName", S, "IndexType", H, "SortOrder", S, "Filter", S);
		}

		public static DataTable GetProcedures()
		{
			return Table("Procedures", "RecNo", I, "CatalogName", S, "SchemaName", S, "ProcName", S, "ProcType", I,
				"InParams", I, "OutParams", I);
		}

		public static DataTable GetProcedureParams()
		{
			return Table("ProcedureParams", "RecNo", I, "CatalogName", S, "SchemaName", S, "ProcName", S, "ParamName", S,
				"ParamPosition", I, "ParamType", I, "ParamDataType", H, "ParamTypeName", S, "ParamSubtype", H,
				"ParamLength", I, "ParamPrecision", I, "ParamScale", I, "ParamNullable", I);
		}

		public static DataTable GetSchemaTable()
		{
			return Table("SchemaTable", "ColumnName", S, "ColumnOrdinal", I, "ColumnSize", I, "NumericPrecision", I,
				"NumericScale", I, "DataType", typeof(Type), "ProviderType", I, "ProviderSubType", H, "IsLong", B,
				"AllowDBNull", B, "IsReadOnly", B, "IsRowVersion", B, "IsUnique", B, "IsKeyColumn", B,
				"IsSearchable", B, "BaseCatalogName", S, "BaseSchemaName", S, "BaseTableName", S, "BaseColumnName", S);
		}

		public static DataTable GetDataTypes()
		{
			return Table("DataTypes", "RecNo", I, "TypeName", S, "BdpType", I, "BdpSubType", I, "MaxPrecision", I,
				"MaxScale", I, "NeedPrecision", I, "NeedScale", I, "Searchable", I, "AllowsNull", I);
		}

		public static DataTable GetSQLTypeMapping()
		{
			return Table("SQLTypeMapping", "SourceDB", S, "DestinationDB", S, "SourceSQLType", S,
				"DestinationSQLType", S, "DestinationPrecision", I, "DestinationScale", I);
		}

		public static DataTable GetSchemaTableSorted(DataTable table, string sortColumn)
		{
			DataView view = new DataView(table);
			view.Sort = sortColumn;
			return view.ToTable();
		}

		/// <summary>The table a command reads: the procedure name, or the first name after FROM.</summary>
		public static string GetTableName(string commandText, CommandType commandType)
		{
			if (commandType == CommandType.StoredProcedure || commandType == CommandType.TableDirect)
				return commandText.Trim();
			Match m = Regex.Match(commandText, @"\bFROM\s+([^\s,;()]+)", RegexOptions.IgnoreCase);
			return m.Groups[1].Value;
		}

		public static bool IsProjectedColumn(IDataReader reader, string columnName)
		{
			for (int i = 0; i < reader.FieldCount; i++)
				if (string.Equals(reader.GetName(i), columnName, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}
	}

	/// <summary>One column of a table, view or index to create.</summary>
	public class BdpColumn
	{
		public string ColumnName;
		public BdpType BdpType;
		public string SQLType;
		public int Precision;
		public int Scale;
		public bool IsNullable = true;
		public bool Ascending = true;
		public bool IsPrimaryKey;

		public BdpColumn(string columnName, string sqlType, BdpType bdpType)
		{
			ColumnName = columnName;
			SQLType = sqlType;
			BdpType = bdpType;
		}
	}

	public class BdpColumnCollection : List<BdpColumn>
	{
		/// <summary>The kind of index these columns make (for example Unique).</summary>
		public IndexType IndexType;
	}

	/// <summary>Checks and clauses shared by every provider's schema creation.</summary>
	public static class SC
	{
		public static void ValidateObjectName(string name)
		{
			if (name == null || name.Trim().Length == 0)
				throw new BdpException(BdpResources.GetString("SchemaCreate.EmptyObjectName"));
		}

		public static bool IsIndexType(BdpColumnCollection columns, IndexType type)
		{
			return (columns.IndexType & type) == type;
		}

		public static string AddPrimaryKey(BdpColumnCollection columns)
		{
			return PrimaryKey(columns.FindAll(c => c.IsPrimaryKey).ConvertAll(c => c.ColumnName));
		}

		/// <summary>A table edited as rows of NAME, DATATYPE, ...: the rows whose PRIMARYKEY is true form the key.</summary>
		public static string AddPrimaryKey(DataTable dataTable)
		{
			List<string> names = new List<string>();
			if (dataTable.Columns.Contains("PRIMARYKEY"))
				foreach (DataRow row in dataTable.Rows)
					if (row.RowState != DataRowState.Deleted && row["PRIMARYKEY"] is bool && (bool)row["PRIMARYKEY"])
						names.Add(row["NAME"].ToString());
			return PrimaryKey(names);
		}

		static string PrimaryKey(List<string> names)
		{
			return names.Count == 0 ? "" : ", PRIMARY KEY (" + string.Join(", ", names) + ")";
		}

		public static bool IsNewTable(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
				if (row.RowState != DataRowState.Added)
					return false;
			return true;
		}

		public static bool IsAllRowsDeleted(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
				if (row.RowState != DataRowState.Deleted)
					return false;
			return dataTable.Rows.Count > 0;
		}
	}
}
