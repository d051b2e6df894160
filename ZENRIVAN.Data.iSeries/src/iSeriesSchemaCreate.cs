/*
 * Generates and runs DB2 DDL over an iSeries connection, and builds type-mapping tables from DB2
 * to other databases. Create, drop and DDL requests first validate names through SC, then route by
 * ObjectType to string builders. These builders turn either a BdpColumnCollection or a
 * column-editing DataTable into CREATE, ALTER or DROP text, which ExecuteDDL sends through a
 * command taken from the connection. On the DataTable path, row states choose between create, drop
 * and alter; Current row values give the new definition and Original values give the names being
 * dropped or altered. A single type table, filled once in the constructor, is shared by DDL type
 * formatting, precision checks and the mapping builders.
 */
using System;
using System.Data;

using Elrevia.Data.Common;
using Elrevia.Data.Schema;

namespace ZENRIVAN.Data.iSeries
{
    /// <summary>
    /// Implements ISQLSchemaCreate for iSeries; an instance keeps one connection and one type table
    /// for its lifetime.
    /// </summary>
    public class iSeriesSchemaCreate : ISQLSchemaCreate
    {
        /// <summary>
        /// Connection whose GetSQLCommand supplies a fresh command for each ExecuteDDL call.
        /// </summary>
        private iSeriesConnection FiSeriesConn;
        private string FSchemaName;
        private bool FAutoCommitDDL;
        private bool FBatchExecute;
        /// <summary>
        /// Type catalogue built once by the constructor; GetDataTypes hands out this same instance,
        /// so rows a caller changes also change later type lookups and mappings.
        /// </summary>
        private DataTable FDataTypes;
        
        /// <summary>
        /// Fills the type table before returning, so GetDDL and the mapping methods can rely on it;
        /// AutoCommitDDL is fixed at true and BatchExecute at false, with no setters.
        /// </summary>
        public iSeriesSchemaCreate(iSeriesConnection conn)
        {
            FiSeriesConn = conn;
            FAutoCommitDDL = true;
            FBatchExecute = false;
            FSchemaName = "";
            FDataTypes = BdpMetaDataHelper.GetDataTypes();
            // AddRows relies on the column layout from BdpMetaDataHelper.GetDataTypes (RecNo,
            // TypeName, BdpType and so on) and adds the DB2 rows into it.
            AddRows(FDataTypes);
        }


        public bool AutoCommitDDL
        {
            get { return FAutoCommitDDL; }
        }
        
        public bool BatchExecute
        {
            get { return FBatchExecute; }
        }
        
        public string SchemaName
        {
            get { return FSchemaName; }
            set { FSchemaName = value; }
        }

        /// <summary>
        /// Runs one CREATE statement built from column descriptors. Table needs only ObjectName;
        /// View and Index also validate BaseObject as the source table. Any other ObjectType is
        /// validated and then ignored, with no statement run.
        /// </summary>
        public void CreateObject(Elrevia.Data.Schema.ObjectType ObjType, string ObjectName, string BaseObject, Elrevia.Data.Schema.BdpColumnCollection BdpColumns)
        {
            SC.ValidateObjectName(ObjectName);
            if (ObjType == ObjectType.Table)
            {
                ExecuteDDL(GenerateCreateTable(ObjectName, BdpColumns));
            }
            if (ObjType == ObjectType.View)
            {
                SC.ValidateObjectName(BaseObject);
                ExecuteDDL(GenerateCreateView(ObjectName, BaseObject,
                                              BdpColumns));
            }
            if (ObjType == ObjectType.Index)
            {
                SC.ValidateObjectName(BaseObject);
                ExecuteDDL(GenerateCreateIndex(ObjectName, BaseObject, BdpColumns));
            }
        }

        /// <summary>
        /// Only Table is handled; ProcessTable decides from the row states whether this becomes
        /// CREATE TABLE, DROP TABLE or ALTER TABLE statements.
        /// </summary>
        public void CreateObject(ObjectType ObjType, string ObjectName, string BaseObject, DataTable dataTable)
        {
            SC.ValidateObjectName(ObjectName);
            if (ObjType == ObjectType.Table)
            {
                ExecuteDDL(ProcessTable(ObjectName, dataTable));
            }
        }

        /// <summary>
        /// BaseObject is not read; the validated name is concatenated directly into the DROP
        /// statement. Types other than the four listed run nothing.
        /// </summary>
        public void DropObject(ObjectType ObjType, string ObjectName, string BaseObject)
        {
            SC.ValidateObjectName(ObjectName);
            if (ObjType == ObjectType.Table)
            {
                ExecuteDDL(" DROP TABLE " + ObjectName);
            }
            if (ObjType == ObjectType.View)
            {
                ExecuteDDL(" DROP VIEW " + ObjectName);
            }
            if (ObjType == ObjectType.StoredProcedure)
            {
                ExecuteDDL(" DROP PROCEDURE " + ObjectName);
            }
            if (ObjType == ObjectType.Index)
            {
                ExecuteDDL(" DROP INDEX " + ObjectName);
            }
        }

        public DataTable GetDataTypes()
        {
            return FDataTypes;
        }

        /// <summary>
        /// Same dispatch as the column-collection CreateObject, but returns the text instead of
        /// running it; unsupported types return an empty string.
        /// </summary>
        public string GetDDL(Elrevia.Data.Schema.ObjectType ObjType, string ObjectName, string BaseObject, Elrevia.Data.Schema.BdpColumnCollection BdpColumns)
        {
            SC.ValidateObjectName(ObjectName);
            if (ObjType == Elrevia.Data.Schema.ObjectType.Table)
            {
                return GenerateCreateTable(ObjectName, BdpColumns);
            }
            else if (ObjType == Elrevia.Data.Schema.ObjectType.View)
            {
                SC.ValidateObjectName(BaseObject);
                return GenerateCreateView(ObjectName, BaseObject, BdpColumns);
            }
            else if (ObjType == Elrevia.Data.Schema.ObjectType.Index)
            {
                SC.ValidateObjectName(BaseObject);
                return GenerateCreateIndex(ObjectName,BaseObject, BdpColumns);
            }
            return "";
        }

        /// <summary>
        /// Splitting on '\n' separates the ALTER TABLE statements that GenerateAlterTable begins on
        /// new lines; CREATE and DROP output comes back as one element. Non-table types return
        /// null, not an empty array.
        /// </summary>
        public string[] GetDDL(Elrevia.Data.Schema.ObjectType ObjType, string ObjectName, string BaseObject, System.Data.DataTable dataTable)
        {
            SC.ValidateObjectName(ObjectName);
            if (ObjType == ObjectType.Table)
            {
                return ProcessTable(ObjectName, dataTable).Split('\n');
            }
            return null;
        }

        /// <summary>
        /// The four arrays are parallel: index i in each describes one DB2 type, so all must keep
        /// the same length (16) and order. E.g. index 8 gives DECIMAL, BCD, no subtype,
        /// MaxPrecision 18.
        /// </summary>
        private void AddRows(DataTable dataTable)
        {
            string[] Names = new string[] {"CHAR", "VARCHAR", "INTEGER", "SMALLINT", "BIGINT", "REAL", "DOUBLE", "NUMERIC", "DECIMAL", "DATE", "TIME", "TIMESTAMP", "BLOB", "CLOB", "CHAR () FOR BIT DATA", "VARCHAR () FOR BIT DATA" };
            BdpType[] Types = new BdpType[] { BdpType.String, BdpType.String, BdpType.Int32, BdpType.Int16, BdpType.Int64, BdpType.Float, BdpType.Float, BdpType.BCD, BdpType.BCD, BdpType.Date, BdpType.Time, BdpType.DateTime, BdpType.Binary, BdpType.Binary, BdpType.Bytea, BdpType.VarBytea };
            BdpType[] SubTypes = new BdpType[] { BdpType.Fixed, BdpType.Unknown, BdpType.Unknown, BdpType.Unknown, BdpType.Unknown, BdpType.Unknown, BdpType.Unknown, BdpType.Unknown, BdpType.Unknown, BdpType.Unknown, BdpType.Unknown, BdpType.Unknown, BdpType.HBinary /*image*/, BdpType.HMemo /*memo*/, BdpType.Unknown, BdpType.Unknown };
            Int32[] MaxPrecisions = new Int32[] { 255, 32767, 0, 0, 0, 0, 0, 18, 18, 0, 0, 0, 1, 1, 254, 32672 };

            // RecNo is 1-based, so CHAR gets 1 and VARCHAR () FOR BIT DATA gets 16.
            for (Int32 i = 0; i < Names.Length; i++)
            {
                DataRow dr = dataTable.NewRow();
                BdpType LocalBdpType = Types[i];
                dr["RecNo"] = i + 1;
                dr["TypeName"] = Names[i];
                dr["BdpType"] = LocalBdpType;
                dr["BdpSubType"] = SubTypes[i];
                dr["MaxPrecision"] = MaxPrecisions[i];
                // Defaults for every type; the switch below raises only what a type needs.
                dr["MaxScale"] = 0;
                dr["NeedPrecision"] = 0;
                dr["NeedScale"] = 0;
                dr["Searchable"] = 1;
                dr["AllowsNull"] = 1;
                // String and byte types need a length; BCD types (NUMERIC, DECIMAL) also take a
                // scale up to 18, so DECIMAL ends with MaxPrecision 18, MaxScale 18, NeedPrecision
                // 1 and NeedScale 1. Integer, float and date/time types keep NeedPrecision and
                // NeedScale at 0.
                switch (LocalBdpType)
                {
                    case BdpType.String:
                    case BdpType.VarBytea:
                    case BdpType.Bytea:
                    case BdpType.Binary:
                        dr["NeedPrecision"] = 1;
                        break;
                    case BdpType.BCD:
                        dr["MaxScale"] = 18;
                        dr["NeedPrecision"] = 1;
                        dr["NeedScale"] = 1;
                        break;
                    // The date and time cases leave the defaults unchanged.
                    case BdpType.Date:
                        break;
                    case BdpType.Time:
                        break;
                    case BdpType.DateTime:
                        break;
                }
                dataTable.Rows.Add(dr);
            }
        }

        /// <summary>
        /// Fills the mapping chosen for "INTERBASE": one row per type-table row, with the
        /// destination type defaulting to the DB2 name and precision and scale left at 0. E.g.
        /// VARCHAR becomes VARCHAR2, CLOB becomes BLOB SUB_TYPE 1, and INTEGER stays INTEGER.
        /// </summary>
        private void DB2ToIBMapping(DataTable SQLMap, string Destination)
        {
            SQLMap.TableName = "DB2ToIB";
            foreach (DataRow row in GetDataTypes().Rows)
            {
                DataRow item = SQLMap.NewRow();
                item["SourceDB"] = "DB2";
                item["DestinationDB"] = Destination;
                item["SourceSQLType"] = row["TypeName"];
                item["DestinationSQLType"] = row["TypeName"];
                item["DestinationPrecision"] = 0;
                item["DestinationScale"] = 0;
                // Matches the exact TypeName text from AddRows, including the spaces in the
                // bit-data names; a type not listed keeps its DB2 name.
                switch (row["TypeName"].ToString())
                {
                    case "DOUBLE":
                        item["DestinationSQLType"] = "DOUBLE PRECISION";
                        break;
                    case "VARCHAR":
                        item["DestinationSQLType"] = "VARCHAR2";
                        break;
                    case "BIGINT":
                        item["DestinationSQLType"] = "NUMERIC";
                        break;
                    case "REAL":
                        item["DestinationSQLType"] = "FLOAT";
                        break;
                    case "DATE":
                    case "TIME":
                    case "TIMESTAMP":
                        item["DestinationSQLType"] = "DATETIME";
                        break;
                    case "BLOB":
                    case "CHAR () FOR BIT DATA":
                    case "VARCHAR () FOR BIT DATA":
                        item["DestinationSQLType"] = "BLOB SUB_TYPE 0";
                        break;
                    case "CLOB":
                        item["DestinationSQLType"] = "BLOB SUB_TYPE 1";
                        break;
                }
                SQLMap.Rows.Add(item);
            }
		}

        /// <summary>
        /// Mapping for "MSACCESS": CLOB maps to MEMO and all three binary types to IMAGE; unlisted
        /// types such as CHAR, VARCHAR and DECIMAL keep their DB2 names.
        /// </summary>
        private void DB2ToMSAccessMapping(DataTable SQLMap, string Destination)
        {
            SQLMap.TableName = "DB2ToMSAccess";
            foreach (DataRow row in GetDataTypes().Rows)
            {
                DataRow item = SQLMap.NewRow();
                item["SourceDB"] = "DB2";
                item["DestinationDB"] = Destination;
                item["SourceSQLType"] = row["TypeName"];
                item["DestinationSQLType"] = row["TypeName"];
                item["DestinationPrecision"] = 0;
                item["DestinationScale"] = 0;
				
                switch (row["TypeName"].ToString())
                {
                    case "DOUBLE":
                        item["DestinationSQLType"] = "FLOAT";
                        break;
                    case "BIGINT":
                        item["DestinationSQLType"] = "NUMERIC";
                        break;
                    case "DATE":
                    case "TIME":
                    case "TIMESTAMP":
                        item["DestinationSQLType"] = "DATETIME";
                        break;
                    case "CLOB":
                        item["DestinationSQLType"] = "MEMO";
                        break;
                    case "BLOB":
                    case "CHAR () FOR BIT DATA":
                    case "VARCHAR () FOR BIT DATA":
                        item["DestinationSQLType"] = "IMAGE";
                        break;
                }
                
				SQLMap.Rows.Add(item);
			}
		}

        /// <summary>
        /// Mapping for "MSSQL": unlike MSACCESS, the fixed and varying bit-data types stay distinct
        /// as BINARY and VARBINARY, while BLOB goes to IMAGE and CLOB to TEXT.
        /// </summary>
        private void DB2ToMSSQLMapping(DataTable SQLMap, string Destination)
        {
            SQLMap.TableName = "DB2ToMSSQL";
            foreach (DataRow row in GetDataTypes().Rows)
            {
                DataRow item = SQLMap.NewRow();
                item["SourceDB"] = "DB2";
                item["DestinationDB"] = Destination;
                item["SourceSQLType"] = row["TypeName"];
                item["DestinationSQLType"] = row["TypeName"];
                item["DestinationPrecision"] = 0;
                item["DestinationScale"] = 0;

                switch (row["TypeName"].ToString())
                {
                    case "DOUBLE":
                        item["DestinationSQLType"] = "FLOAT";
                        break;
                    case "BIGINT":
                        item["DestinationSQLType"] ="NUMERIC";
                        break;
                    case "DATE":
                    case "TIME":
                    case "TIMESTAMP":
                        item["DestinationSQLType"] = "DATETIME";
                        break;
                    case "CHAR () FOR BIT DATA":
                        item["DestinationSQLType"] = "BINARY";
                        break;
                    case "VARCHAR () FOR BIT DATA":
                        item["DestinationSQLType"] = "VARBINARY";
                        break;
                    case "BLOB":
                        item["DestinationSQLType"] = "IMAGE";
                        break;
                    case "CLOB":
                        item["DestinationSQLType"] = "TEXT";
                        break;
                }
                SQLMap.Rows.Add(item);
            }
        }

        /// <summary>
        /// Mapping for "ORACLE": the five numeric types listed collapse to NUMBER and all date/time
        /// types to DATE; BLOB, CLOB, CHAR, VARCHAR, INTEGER and SMALLINT keep their DB2 names.
        /// </summary>
        private void DB2ToORACLEMapping(DataTable SQLMap, string Destination)
        {
            SQLMap.TableName = "DB2ToORACLE";
            foreach (DataRow row in GetDataTypes().Rows)
            {
                DataRow item = SQLMap.NewRow();
                item["SourceDB"] = "DB2";
                item["DestinationDB"] = Destination;
                item["SourceSQLType"] = row["TypeName"];
                item["DestinationSQLType"] = row["TypeName"];
                item["DestinationPrecision"] = 0;
                item["DestinationScale"] = 0;
				switch (row["TypeName"].ToString())
				{
					case "DOUBLE":
					case "NUMERIC":
					case "REAL":
					case "BIGINT":
					case "DECIMAL":
						item["DestinationSQLType"] = "NUMBER";
						break;
					case "DATE":
					case "TIME":
					case "TIMESTAMP":
						item["DestinationSQLType"] = "DATE";
						break;
					case "CHAR () FOR BIT DATA":
					case "VARCHAR () FOR BIT DATA":
						item["DestinationSQLType"] = "RAW";
						break;
				}
				SQLMap.Rows.Add(item);
			}
		}

        /// <summary>
        /// Mapping for "SYBASE": DATE and TIME go to SMALLDATETIME while TIMESTAMP goes to
        /// DATETIME, and INTEGER is shortened to INT.
        /// </summary>
        private void DB2ToSYBASEMapping(DataTable SQLMap, string Destination)
        {
            SQLMap.TableName = "DB2ToSYBASE";
            foreach (DataRow row in GetDataTypes().Rows)
            {
                DataRow item = SQLMap.NewRow();
                item["SourceDB"] = "DB2";
                item["DestinationDB"] = Destination;
                item["SourceSQLType"] = row["TypeName"];
                item["DestinationSQLType"] = row["TypeName"];
                item["DestinationPrecision"] = 0;
                item["DestinationScale"] = 0;
                switch (row["TypeName"].ToString())
                {
                    case "INTEGER":
                        item["DestinationSQLType"] = "INT";
                        break;
                    case "DOUBLE":
                        item["DestinationSQLType"] = "DOUBLE PRECISION";
                        break;
                    case "BIGINT":
                        item["DestinationSQLType"] = "NUMERIC";
                        break;
                    case "DATE":
                    case "TIME":
                        item["DestinationSQLType"] = "SMALLDATETIME";
                        break;
                    case "TIMESTAMP":
                        item["DestinationSQLType"] = "DATETIME";
                        break;
                    case "CHAR () FOR BIT DATA":
                        item["DestinationSQLType"] = "BINARY";
                        break;
                    case "VARCHAR () FOR BIT DATA":
                        item["DestinationSQLType"] = "VARBINARY";
                        break;
                    case "BLOB":
                        item["DestinationSQLType"] = "IMAGE";
                        break;
                    case "CLOB":
                        item["DestinationSQLType"] = "TEXT";
                        break;
                }
                SQLMap.Rows.Add(item);
            }
        }

        /// <summary>
        /// Chooses the builder by exact, case-sensitive destination text. Any other value,
        /// including "mssql" or null, returns with no rows added, so the caller gets the empty
        /// mapping table.
        /// </summary>
        private void DefaultSQLMapping(DataTable SQLMap, string Destination)
        {
            if (Destination == "MSSQL")
            {
                DB2ToMSSQLMapping(SQLMap, Destination);
                return;
            }
            else if (Destination == "MSACCESS")
            {
                DB2ToMSAccessMapping(SQLMap, Destination);
                return;
            }
            else if (Destination == "ORACLE")
            {
                DB2ToORACLEMapping(SQLMap, Destination);
                return;
            }
            else if (Destination == "INTERBASE")
            {
                DB2ToIBMapping(SQLMap, Destination);
                return;
            }
            else if (Destination == "SYBASE")
            {
                DB2ToSYBASEMapping(SQLMap, Destination);
                return;
            }
        }

        /// <summary>
        /// Each call takes its own command from the connection, prepares and executes the text, and
        /// passes each return code to BdpErrorCode.BdpCheck before closing and releasing the
        /// command. L starts at 0 and is passed by reference to Execute.
        /// </summary>
        private void ExecuteDDL(string ddl)
        {
            ISQLCursor cur;
            short L = 0;

            iSeriesCommand iSeriesComm = (iSeriesCommand)FiSeriesConn.GetSQLCommand();

            BdpErrorCode.BdpCheck(iSeriesComm, iSeriesComm.Prepare(ddl,0));
            BdpErrorCode.BdpCheck(iSeriesComm, iSeriesComm.Execute(out cur, ref L));
            iSeriesComm.Close();
            iSeriesComm.Release();
        }

        /// <summary>
        /// Starts from the empty mapping layout from BdpMetaDataHelper and fills it according to
        /// Destination.
        /// </summary>
        public DataTable FillSQLTypeMapping(string Destination, bool bDefault)
        {
            DataTable aSQLTypeMap = BdpMetaDataHelper.GetSQLTypeMapping();
            DefaultSQLMapping(aSQLTypeMap, Destination);
            return aSQLTypeMap;
        }

        /// <summary>
        /// Used by GenerateAlterTable. The first added column of a run opens a new statement on its
        /// own line, e.g. "\nALTER TABLE T  ADD COLUMN C INTEGER NOT NULL "; later columns in the
        /// same run return only their ADD COLUMN clause, which is appended.
        /// </summary>
        private string GenAddedRow(string ObjectName, DataRow row, bool bFirst)
        {
            string ddl = " ADD COLUMN " + GenerateCurrentColumn(row);
            if (bFirst)
                return "\nALTER TABLE " + ObjectName + " " + ddl;
            else
                return ddl;
        }

        /// <summary>
        /// Reads the Original NAME because a deleted DataRow has no Current version. Later drops in
        /// a run are joined with ", ", e.g. "\nALTER TABLE T  DROP A,  DROP B".
        /// </summary>
        private string GenDeletedRow(string ObjectName, DataRow row, bool bFirst)
        {
            string ddl = " DROP " + row["NAME", DataRowVersion.Original];
            if (bFirst)
                return "\nALTER TABLE " + ObjectName + " " + ddl;
            else
                return ", " + ddl;
        }

        /// <summary>
        /// Like GenAddedRow, but the clause is ALTER COLUMN or RENAME COLUMN from
        /// GenerateModifiedColumn.
        /// </summary>
        private string GenModifiedRow(string ObjectName, DataRow row, bool bFirst)
        {
            string ddl = GenerateModifiedColumn(row);
            if (bFirst)
                return "\nALTER TABLE " + ObjectName + " " + ddl;
            else
                return ddl;
        }

        /// <summary>
        /// Returns an empty string when HasChanges finds nothing; otherwise returns one ALTER TABLE
        /// whose body is built only from the Added rows.
        /// </summary>
        private string GenerateAddedColumns(string ObjectName, DataTable dataTable)
        {
            DataRowCollection rows = dataTable.Rows;
            bool bFirst = false;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (!(HasChanges(rows)))
                return "";
            else
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    if (rows[i].RowState == DataRowState.Added)
                    {
						if (bFirst)
							sb.Append(", ");
						else
							sb.Append(" ADD ");

                        sb.Append(GenerateCurrentColumn(rows[i]));
                    }
                }
                return "ALTER TABLE " + ObjectName + " " + sb.ToString();
            }
        }

        /// <summary>
        /// Walks the rows in table order and groups consecutive clauses of the same kind into one
        /// ALTER TABLE. Last remembers the kind of the previous clause emitted; when the kind
        /// changes, the next clause opens a new statement. E.g. Deleted A, Deleted B, Added C gives
        /// two statements: one dropping A and B, one adding C. Unchanged rows, and modified rows
        /// whose values match their originals, emit nothing and leave Last as it was.
        /// </summary>
        private string GenerateAlterTable(string ObjectName, DataTable dataTable)
        {
            DataRowCollection rows = dataTable.Rows;
            DataRowState Last = DataRowState.Unchanged;
            // HasChanges runs IsRowDataChanged on modified rows, so a changed data type throws
            // here before any text is built.
            if (!(HasChanges(rows)))
                return "";
            else
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < rows.Count; i++)
                {
                    if ((rows[i].RowState == DataRowState.Deleted))
                    {
                        sb.Append(GenDeletedRow(ObjectName, rows[i], Last != DataRowState.Deleted));
                        Last = DataRowState.Deleted;
                    }
                    if (rows[i].RowState == DataRowState.Added)
                    {
                        sb.Append(GenAddedRow(ObjectName, rows[i], Last != DataRowState.Added));
                        Last = DataRowState.Added;
                    }
                    if (rows[i].RowState == DataRowState.Modified && IsRowDataChanged(rows[i]))
                    {
                        sb.Append(GenModifiedRow(ObjectName, rows[i], Last != DataRowState.Modified));
                        Last = DataRowState.Modified;
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Emits UNIQUE when SC reports the columns as a unique index, and appends DESC after each
        /// column whose Ascending is false. E.g. A ascending and B descending on T gives "CREATE
        /// UNIQUE INDEX IX ON T ( A, B DESC  ) ".
        /// </summary>
        private string GenerateCreateIndex(string ObjectName, string BaseObject, Elrevia.Data.Schema.BdpColumnCollection columns)
        {
            System.Text.StringBuilder colNames = new System.Text.StringBuilder();
            string strUnqiue = "";
            if (SC.IsIndexType(columns, IndexType.Unique))
                strUnqiue = "UNIQUE ";
            int i;
            for (i = 0; i < columns.Count; i++)
            {
                if (i > 0)
                    colNames.Append(", ");
                colNames.Append(columns[i].ColumnName);
                if (!columns[i].Ascending)
                    colNames.Append(" DESC ");
            }
            return "CREATE " + strUnqiue + "INDEX " + ObjectName + " ON " + BaseObject + " ( " + colNames.ToString() + " ) ";
        }
        /// <summary>
        /// Formats each column from its BdpType. Byte types wrap the precision in CHAR or VARCHAR
        /// plus FOR BIT DATA; strings use SQLType(precision); BCD adds "(precision, scale)" only
        /// when NeedPrecisionScale says so; every other type uses SQLType alone. E.g. a
        /// non-nullable DECIMAL with precision 10 and scale 2 gives "DECIMAL(10, 2) NOT NULL ". The
        /// text from SC.AddPrimaryKey goes in before the closing parenthesis.
        /// </summary>
        private string GenerateCreateTable(string ObjectName, Elrevia.Data.Schema.BdpColumnCollection columns)
        {
            System.Text.StringBuilder bf = new System.Text.StringBuilder();
            int i;
            for (i = 0; i < columns.Count; i++)
            {
                if (i > 0)
                    bf.Append(", ");
                bf.Append(columns[i].ColumnName);
                bf.Append(" ");
                switch (columns[i].BdpType)
                {
                    case BdpType.Bytea:
                        bf.Append("CHAR(" + columns[i].Precision + ") FOR BIT DATA");
                        break;
                    case BdpType.VarBytea:
                        bf.Append("VARCHAR(" + columns[i].Precision + ") FOR BIT DATA");
                        break;
                    case BdpType.String:
                        bf.Append(columns[i].SQLType + "(" + columns[i].Precision + ")");
                        break;
                    case BdpType.BCD:
                        bf.Append(columns[i].SQLType);
                        if (NeedPrecisionScale(columns[i].SQLType))
                            bf.Append("(" + columns[i].Precision + ", " + columns[i].Scale + ")");
                        break;
                    default:
                        bf.Append(columns[i].SQLType);
                        break;
                }
                if (!columns[i].IsNullable)
                    bf.Append(" NOT NULL ");
            }
            return "CREATE TABLE " + ObjectName + " ( " + bf.ToString() + SC.AddPrimaryKey(columns) + " ) ";
        }
        /// <summary>
        /// Every row in the table becomes a column through GenerateCurrentColumn, whatever its row
        /// state; ProcessTable calls this only when SC.IsNewTable holds.
        /// </summary>
        private string GenerateCreateTable(string ObjectName, DataTable dataTable)
        {
            System.Text.StringBuilder bf = new System.Text.StringBuilder();
            DataRowCollection rows = dataTable.Rows;
            int i;
            for (i = 0; i < rows.Count; i++)
            {
                if (i > 0)
                    bf.Append(", ");
                bf.Append(GenerateCurrentColumn(rows[i]));
            }
            return "CREATE TABLE " + ObjectName + " ( " + bf.ToString() + SC.AddPrimaryKey(dataTable) + " ) ";
        }

        /// <summary>
        /// The view selects the listed columns from BaseObject with no filter.
        /// </summary>
        private string GenerateCreateView(string ObjectName, string BaseObject, Elrevia.Data.Schema.BdpColumnCollection columns)
        {
            System.Text.StringBuilder colNames = new System.Text.StringBuilder();
            int i;
            for (i = 0; i < columns.Count; i++)
            {
                if (i > 0)
                    colNames.Append(", ");
                colNames.Append(columns[i].ColumnName);
            }
            return "CREATE VIEW " + ObjectName + " AS " + " SELECT " + colNames.ToString() + " FROM " + BaseObject;
        }

        /// <summary>
        /// The name must be non-empty after trimming and must start with a letter; otherwise a
        /// BdpException with a resource message is thrown, so one bad row stops the whole statement
        /// from being built. The output is "name type", plus " NOT NULL " when the row is not
        /// nullable.
        /// </summary>
        private string GenerateCurrentColumn(DataRow row)
        {
            string colName;
            colName = row["NAME", DataRowVersion.Current].ToString().Trim();
            if (colName.Length > 0)
            {
				if (System.Char.IsLetter(colName, 0))
					return row["NAME", DataRowVersion.Current] + " " + GenerateDataType(row) + GenerateNotNull(row);
				else
					throw new BdpException(BdpResources.GetString("SchemaCreate.ColumnNameCharacter"));
            }
            throw new BdpException(BdpResources.GetString("SchemaCreate.EmptyColumnName"));
        }

        /// <summary>
        /// Looks up the row's DATATYPE in the type table, throwing when it is absent, then writes
        /// the DB2 type text. Parentheses appear only when the type's MaxPrecision is non-zero, so
        /// INTEGER and DATE come out bare.
        /// </summary>
        private string GenerateDataType(DataRow row)
        {
            bool bExtra = false;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            DataRow TypeRow = null;
            // The scan does not stop at a match; the type names added by AddRows are distinct, so
            // at most one of those rows matches.
            foreach (DataRow CurrType in FDataTypes.Rows)
            {
                if ((string)CurrType["TYPENAME"] == (string)row["DATATYPE", DataRowVersion.Current])
                    TypeRow = CurrType;
            }
            if (TypeRow == null)
                throw new BdpException(System.String.Format(BdpResources.GetString("SchemaCreate.DataTypeNotFound"), row["DATATYPE", DataRowVersion.Current]));

            // The bit-data types are stored with "()" inside their names. The base word is written
            // first so that the length can be placed between it and the FOR BIT DATA suffix, e.g.
            // "VARCHAR(100) FOR BIT DATA ".
            if ((string)row["DATATYPE", DataRowVersion.Current] == "CHAR () FOR BIT DATA")
            {
                bExtra = true;
                builder.Append("CHAR");
            }
            else if ((string)row["DATATYPE", DataRowVersion.Current] == "VARCHAR () FOR BIT DATA")
            {
                bExtra = true;
                builder.Append("VARCHAR");
            }
            else
                builder.Append(row["DATATYPE", DataRowVersion.Current]);

            if ((Int32)TypeRow["MAXPRECISION"] != 0)
            {
                builder.Append("(");
                // A zero precision falls back to the MAXPRECISION value of the edited row itself,
                // not to the one in the type row.
                if ((Int32)row["PRECISION", DataRowVersion.Current] == 0)
                    builder.Append(row["MAXPRECISION", DataRowVersion.Current]);
                else
                    builder.Append(row["PRECISION", DataRowVersion.Current]);
                // LOB lengths carry an M suffix, so a BLOB with precision 2 becomes "BLOB(2M)".
                if ((string)row["DATATYPE", DataRowVersion.Current] == "BLOB" || (string)row["DATATYPE", DataRowVersion.Current] == "CLOB")
                    builder.Append("M");
                // Of the types added by AddRows, only NUMERIC and DECIMAL have a non-zero MaxScale
                // and get a scale: DECIMAL with precision 0, row MAXPRECISION 18 and scale 4 gives
                // "DECIMAL(18,4)".
                if ((Int32)TypeRow["MAXSCALE"] != 0)
                {
                    builder.Append(",");
                    builder.Append(row["SCALE", DataRowVersion.Current]);
                }
                builder.Append(")");
            }
            if (bExtra)
            {
                builder.Append(" FOR BIT DATA ");
            }
            return builder.ToString();
        }

        /// <summary>
        /// IsDataTypeChanged either throws or returns false, so the ALTER COLUMN branch is reached
        /// through a precision or scale change. It writes the full new type under the original
        /// column name.
        /// </summary>
        private string GenerateModifiedColumn(DataRow row)
        {
            if (IsPrecisionScaleChanged(row) || IsDataTypeChanged(row))
                return " ALTER COLUMN " + row["NAME", DataRowVersion.Original] + " SET DATA TYPE " + GenerateDataType(row);
            // A row changed only by name renames the column.
            return " RENAME COLUMN " + row["NAME", DataRowVersion.Original] + " TO " + row["NAME", DataRowVersion.Current];
        }

        /// <summary>
        /// Unboxes NULLABLE directly, so the column must hold a bool; DBNull there raises an
        /// InvalidCastException.
        /// </summary>
        private string GenerateNotNull(DataRow row)
        {
            if (!(bool)row["NULLABLE", DataRowVersion.Current])
                return " NOT NULL ";
            return "";
        }

        /// <summary>
        /// Stops at the first row that needs DDL: an added or deleted row, or a modified row whose
        /// name, type, precision or scale differs from its original. A Modified row edited back to
        /// its original values counts as unchanged.
        /// </summary>
        private bool HasChanges(DataRowCollection rows)
        {
            for (Int32 i = 0; i < rows.Count; i++)
            {
                if (rows[i].RowState == DataRowState.Added || rows[i].RowState == DataRowState.Deleted ||
                (rows[i].RowState == DataRowState.Modified && IsRowDataChanged(rows[i])))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Ordinary case-sensitive string comparison, so renaming "col" to "COL" counts as a
        /// change.
        /// </summary>
        private bool IsColumnNameChanged(DataRow row)
        {
            return (string)row["NAME", DataRowVersion.Current] != (string)row["NAME", DataRowVersion.Original];
        }

        /// <summary>
        /// A differing DATATYPE throws a BdpException instead of returning true. When this check
        /// runs, that exception stops HasChanges, GenerateAlterTable or GenerateModifiedColumn at
        /// that row.
        /// </summary>
        private bool IsDataTypeChanged(DataRow row)
        {
            if ((string)row["DATATYPE", DataRowVersion.Current] != (string)row["DATATYPE", DataRowVersion.Original])
                throw new BdpException(BdpResources.GetString("SchemaCreate.DB2ColumnChanges"));
            return false;
        }

        /// <summary>
        /// PRECISION and SCALE must hold boxed Int32 values in both versions, since the direct
        /// unboxing casts fail for DBNull or other numeric types. E.g. a precision change from 10
        /// to 12 with scale 2 unchanged returns true.
        /// </summary>
        private bool IsPrecisionScaleChanged(DataRow row)
        {
            return (Int32)row["PRECISION", DataRowVersion.Current] !=
            (Int32)row["PRECISION", DataRowVersion.Original]
            || (Int32)row["SCALE", DataRowVersion.Current] != (Int32)row["SCALE", DataRowVersion.Original];
        }

        /// <summary>
        /// Evaluated left to right with short-circuiting, so the type check runs only when
        /// precision and scale match, and the name check only when the type check also returns
        /// false.
        /// </summary>
        private bool IsRowDataChanged(DataRow row)
        {
            return IsPrecisionScaleChanged(row) || IsDataTypeChanged(row) || IsColumnNameChanged(row);
        }

        /// <summary>
        /// Called only for BCD columns, by GenerateCreateTable. The type name is matched
        /// case-sensitively; a name not in the type table returns false, so the column gets its
        /// bare SQLType.
        /// </summary>
        private bool NeedPrecisionScale(string SQLType)
        {
            foreach (DataRow CurrType in FDataTypes.Rows)
            {
                // A BCD type whose row has NeedPrecision set gets its precision and scale.
                if (String.Compare(CurrType["TYPENAME"].ToString(), SQLType) == 0)
                    return Convert.ToBoolean(CurrType["NeedPrecision"]);
            }
            return false;
        }
        /// <summary>
        /// Chooses the statement kind from the editing table: SC.IsNewTable leads to CREATE TABLE,
        /// all rows deleted leads to DROP TABLE, and anything else leads to the ALTER TABLE
        /// statements from GenerateAlterTable, which are empty text when nothing changed.
        /// </summary>
        private string ProcessTable(string ObjectName, System.Data.DataTable dataTable)
        {
            if (SC.IsNewTable(dataTable))
                return GenerateCreateTable(ObjectName, dataTable);
            else
                if (SC.IsAllRowsDeleted(dataTable))
                    return " DROP TABLE " + ObjectName;
                else
                    return GenerateAlterTable(ObjectName, dataTable);
        }
    }
}
