/*
 * Exposes database catalog information for an iSeries connection through the ISQLMetaData
 * interface: connection-level properties, qualified and quoted object names, and lists of tables,
 * columns, indexes, procedures and procedure parameters. Each list method opens a schema query on
 * the single metadata handle obtained in the constructor, steps through rows with MetNext, copies
 * result columns into a DataTable shaped by BdpMetaDataHelper, then closes the query. Catalog and
 * schema names set through SetProperty filter every such query. GetSchemaTable builds an ADO.NET
 * schema table for a reader by combining GetColumns and GetIndices output. Because all queries
 * share one handle, each query is closed before the next one opens.
 */
using System;
using System.Text;
using System.Data;
using Elrevia.Data.Common;
using Elrevia.Data.Schema;
using System.Windows.Forms;

namespace ZENRIVAN.Data.iSeries
{
	/// <summary>
	/// Holds name state set by callers (catalog, schema, object) plus capability values that
	/// GetProperty reports; most capability fields keep their constructor defaults since nothing in
	/// this class assigns them afterwards.
	/// </summary>
	public class iSeriesMetaData : Elrevia.Data.Schema.ISQLMetaData
	{
		// MetaDataProps
		private string FCatalogName;
		private string FSchemaName;
		private string FDatabaseName;
		private string FDatabaseVersion;
		private BdpIsolation eTransactionIsoLevel;
		private bool bSupportsTransaction;
		private int iMaxObjectNameLength;
		private int iMaxColumnsInTable;
		private int iMaxColumnsInSelect;
		private int iMaxRowSize;
		private int iMaxSQLLength;
		private string FObjectQuoteChar;
		private string FSQLEscapeChar;
		private bool bProcSupportsCursor;
		private bool bProcSupportsCursors;
		private bool bSupportsTransactions;
		private string FPackageName;
		private string FObjectName;
		private string FQualifiedName;
		private string FQuotedObjectName;
        /// <summary>
        /// Returned for mdOBJECTQUOTESUFFIX; starts as a double quote while FObjectQuoteChar starts
        /// empty.
        /// </summary>
        private string FObjectQuoteSuffix;
		private bool FQuoteObjects;
		// Required member field
		private iSeriesConnection FiSeriesConn;
		/// <summary>
		/// Native metadata handle shared by every schema query in this class, so only one query can
		/// be open on it at a time.
		/// </summary>
		private int MetHandle;

		/// <summary>
		/// Requires an already created connection because its ConnHandle is passed to the native
		/// layer to obtain the metadata handle.
		/// </summary>
		public iSeriesMetaData(iSeriesConnection iSeriesConn)
		{
			FiSeriesConn = iSeriesConn;
			// Any return code other than DBIERR_NONE aborts construction with a BdpException, so
			// an instance never exists without a valid MetHandle.
			if(BdpiSeries.ConGetMetadata(FiSeriesConn.ConnHandle, out MetHandle) != (int)BdpError.DBIERR_NONE)
				throw new BdpException("Metadata init failed");
			FCatalogName = "";
			FSchemaName = "";
			FDatabaseName = "";
			FDatabaseVersion = "";
			eTransactionIsoLevel = BdpIsolation.ReadCommitted;
			bSupportsTransaction = false;
			iMaxObjectNameLength = 0;
			iMaxColumnsInTable = 0;
			iMaxColumnsInSelect = 0;
			iMaxRowSize = 0;
			iMaxSQLLength = 0;
			FObjectQuoteChar = "";
			FSQLEscapeChar = "";
			bProcSupportsCursor = false;
			bProcSupportsCursors = false;
			bSupportsTransactions = false;
			FPackageName = "";
			FObjectName = "";
			FQualifiedName = "";
			FQuotedObjectName = "";
			FQuoteObjects = false;
            // Every string field starts empty rather than null, which the Length checks in
            // GetProperty rely on.
            FObjectQuoteSuffix = "\"";
		}

		// *****************************
		// virtual method implementation
		// *****************************
		public virtual void SetProperty(Elrevia.Data.Schema.MetaDataProps eMetaProp, object Value)
		{
			// Only name, isolation-level and quoting properties are writable; a value of the wrong
			// type fails at the cast with an InvalidCastException.
			switch (eMetaProp) {
				case MetaDataProps.mdCATALOGNAME: FCatalogName = ((String)Value); break;
				case MetaDataProps.mdSCHEMANAME: FSchemaName = ((String)Value); break;
				case MetaDataProps.mdDATABASENAME: FDatabaseName = ((String)Value); break;
				case MetaDataProps.mdTRANSACTIONISOLEVEL: eTransactionIsoLevel = (BdpIsolation)Value; break;
				case MetaDataProps.mdPACKAGENAME: FPackageName = ((String)Value); break;
				// Database version, qualified name and quoted name are ignored here because
				// GetProperty either reports a fixed value or rebuilds the name from catalog,
				// schema and object on every read.
				case MetaDataProps.mdDATABASEVERSION: break;
				case MetaDataProps.mdOBJECTNAME: FObjectName = ((String)Value); break;
				case MetaDataProps.mdQUALIFIEDNAME: break;
				case MetaDataProps.mdQUOTEDOBJECTNAME: break;
				case MetaDataProps.mdQUOTEOBJECTS: 
					FQuoteObjects = (Boolean)Value; 
					break;
				default: 
					// none
					break;
			}
		}

		/// <summary>
		/// Most cases return a stored field; the two name cases compute their result from
		/// FCatalogName, FSchemaName and FObjectName at call time and cache it in a field.
		/// </summary>
		public virtual void GetProperty(Elrevia.Data.Schema.MetaDataProps eMetaProp, out object Value)
		{
			switch (eMetaProp) {
				case MetaDataProps.mdCATALOGNAME: Value = FCatalogName; break;
				case MetaDataProps.mdSCHEMANAME: Value = FSchemaName; break;
				case MetaDataProps.mdDATABASENAME: Value = FDatabaseName; break;
				case MetaDataProps.mdDATABASEVERSION: Value = FDatabaseVersion; break;
				case MetaDataProps.mdTRANSACTIONISOLEVEL: Value = eTransactionIsoLevel; break;
				case MetaDataProps.mdSUPPORTSTRANSACTION: Value = bSupportsTransaction; break;
				case MetaDataProps.mdMAXOBJECTNAMELENGTH: Value = iMaxObjectNameLength; break;
				case MetaDataProps.mdMAXCOLUMNSINTABLE: Value = iMaxColumnsInTable; break;
				case MetaDataProps.mdMAXCOLUMNSINSELECT: Value = iMaxColumnsInSelect; break;
				case MetaDataProps.mdMAXROWSIZE: Value = iMaxRowSize; break;
				case MetaDataProps.mdMAXSQLLENGTH: Value = iMaxSQLLength; break;
				case MetaDataProps.mdOBJECTQUOTECHAR: Value = FObjectQuoteChar; break;
				case MetaDataProps.mdSQLESCAPECHAR: Value = FSQLEscapeChar; break;
				case MetaDataProps.mdPROCCANCURSOR: Value = bProcSupportsCursor; break;
				case MetaDataProps.mdPROCCANMULTIPLECURSORS: Value = bProcSupportsCursors; break;
				case MetaDataProps.mdPROCCANTRANSACT: Value = bSupportsTransactions; break;
				case MetaDataProps.mdPACKAGENAME: Value = FPackageName; break;
				case MetaDataProps.mdOBJECTNAME: Value = FObjectName; break;
				case MetaDataProps.mdQUOTEOBJECTS: Value = FQuoteObjects; break;
				case MetaDataProps.mdOBJECTQUOTESUFFIX: Value = FObjectQuoteSuffix; break;
				// Joins the non-empty parts with dots after stripping double quotes from each end;
				// for example schema LIB and object "Orders" with empty catalog give LIB.Orders,
				// and all three empty give an empty string.
				case MetaDataProps.mdQUALIFIEDNAME: 
					string QuoteChar = "\""; 
					FQualifiedName = ""; 
					StringBuilder QualifiedName = new StringBuilder(); 
					string ValueStr = ""; 
                    if (FCatalogName.Length > 0) { 
                        // Trim removes quote characters only at the start and end, so a quote
                        // inside a name survives.
                        ValueStr = FCatalogName.Trim(QuoteChar.ToCharArray()); 
                        QualifiedName.Append(ValueStr); 
                        QualifiedName.Append("."); 
                    } 
                    if (FSchemaName.Length > 0) { 
                        ValueStr = FSchemaName.Trim(QuoteChar.ToCharArray()); 
                        QualifiedName.Append(ValueStr); 
                        QualifiedName.Append("."); 
                    } 
                    if (FObjectName.Length > 0) { 
                        ValueStr = FObjectName.Trim(QuoteChar.ToCharArray()); 
                        QualifiedName.Append(ValueStr); 
                    } 
					FQualifiedName = QualifiedName.ToString(); 
					Value = FQualifiedName; break; 
				// Same joining as the qualified name, but each part is stripped and then wrapped
				// in double quotes; schema LIB and object "Orders" give "LIB"."Orders".
				case MetaDataProps.mdQUOTEDOBJECTNAME: 
					string QuoteChar1 = "\""; 
					FQuotedObjectName = ""; 
					StringBuilder QuotedObjectName = new StringBuilder(); 
					string ValueStr1 = ""; 
                    if (FCatalogName.Length > 0) { 
                        ValueStr1 = FCatalogName.Trim(QuoteChar1.ToCharArray()); 
                        QuotedObjectName.Append(QuoteChar1); 
                        QuotedObjectName.Append(ValueStr1); 
                        QuotedObjectName.Append(QuoteChar1); 
                        QuotedObjectName.Append("."); 
                    } 
                    if (FSchemaName.Length > 0) { 
                        ValueStr1 = FSchemaName.Trim(QuoteChar1.ToCharArray()); 
                        QuotedObjectName.Append(QuoteChar1); 
                        QuotedObjectName.Append(ValueStr1); 
                        QuotedObjectName.Append(QuoteChar1); 
                        QuotedObjectName.Append("."); 
                    } 
                    if (FObjectName.Length > 0) { 
                        ValueStr1 = FObjectName.Trim(QuoteChar1.ToCharArray()); 
                        QuotedObjectName.Append(QuoteChar1); 
                        QuotedObjectName.Append(ValueStr1); 
                        QuotedObjectName.Append(QuoteChar1); 
                    } 
					FQuotedObjectName = QuotedObjectName.ToString(); 
					Value = FQuotedObjectName; break; 
				// Any property not listed here yields null and shows a warning dialog naming the
				// property.
				default: 
					// none
					Value = null;
					MessageBox.Show(Convert.ToString(eMetaProp), "MetaData.GETProperty -> NULL", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					break;
			}
		}

		public virtual DataTable GetObjectList(Elrevia.Data.Schema.ObjectType eObj)
		{
			MessageBox.Show(Convert.ToString(eObj), "GetObjectList not implemented", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			throw new BdpException("iSeries GetObjectList not yet implemented");
		}

		/// <summary>
		/// Hands the same connection to a new schema-create object on each call.
		/// </summary>
		public virtual ISQLSchemaCreate GetSchemaCreate()
		{
			return new iSeriesSchemaCreate(FiSeriesConn);
		}
		// *************************
		// Data Integration methods
		// *************************
		public virtual DataTable GetTables(String szTableName, Elrevia.Data.Schema.TableType eTable)
		{
			// The helper supplies an empty table with the expected columns; RecNo numbering starts
			// at 1 for the first row read.
			DataTable tblSchema = BdpMetaDataHelper.GetTables();
			int iTables = 0;
			int iSize;
			// One 80-capacity buffer is reused for every string read in the loop, so each value
			// must be copied with ToString before the next read overwrites it.
			StringBuilder Str = new StringBuilder(80);
			// null object terminated string buffer
			BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetOpenSchema(MetHandle, MetaDataType.mdTABLE, FCatalogName, FSchemaName, szTableName, "", (Int32)eTable));
			// Rows are read until MetNext returns anything other than DBIERR_NONE; a failing open
			// is reported through BdpCheck before the loop starts.
			while (BdpiSeries.MetNext(MetHandle) == (Int32)BdpError.DBIERR_NONE) {
				iTables = (iTables + 1);
				DataRow oDataRow = tblSchema.NewRow();
				oDataRow["RecNo"] = iTables;
				// RECNO
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 2, Str, out iSize));
				// A value is copied only when iSize is zero; otherwise the row column keeps its
				// default, so absent values stay DBNull in the result.
				if (iSize == 0) {
					oDataRow["CatalogName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 3, Str, out iSize));
				if (iSize == 0) {
					oDataRow["SchemaName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 4, Str, out iSize));
				if (iSize == 0) {
					oDataRow["TableName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 5, Str, out iSize));
				if (iSize == 0) {
					string szTableType = Str.ToString();
					//Table Type
					switch (szTableType) {
						// Any type string other than VIEW, SYSTEM TABLE or SYNONYM, including an
						// empty one, is recorded as an ordinary table.
						case "VIEW":
							oDataRow["TableType"] = (Int32)TableType.ttVIEW;
							break;
						case "SYSTEM TABLE":
							oDataRow["TableType"] = (Int32)TableType.ttSYSTABLE;
							break;
						case "SYNONYM":
							oDataRow["TableType"] = (Int32)TableType.ttSYNONYM;
							break;
						default:
							oDataRow["TableType"] = (Int32)TableType.ttTABLE;
							break;
					}
				}
				tblSchema.Rows.Add(oDataRow);
				// adding here instead of next because the end of data returns -1 but still a valid row...
			}
			// Closing releases MetHandle for the next query; its return code is not checked.
			BdpiSeries.MetCloseSchema(MetHandle);
			return tblSchema;
		}
		
		public virtual DataTable GetColumns(String szTableName, String szColumnName, Elrevia.Data.Schema.ColumnType eCol)
		{
			// Same open, loop, copy and close pattern as GetTables, filtered additionally by
			// column name and column type.
			DataTable tblSchema = BdpMetaDataHelper.GetColumns();
			int iColumns = 0;
			int iSize;
			int iValue;
			short iDataType;
			short iSubType;

			StringBuilder Str = new StringBuilder(80);
			// null object terminated string buffer
			BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetOpenSchema(MetHandle, MetaDataType.mdCOLUMN, FCatalogName, FSchemaName, szTableName, szColumnName, (Int32)eCol));
			while (BdpiSeries.MetNext(MetHandle) == (Int32)BdpError.DBIERR_NONE) {
				iColumns = (iColumns + 1);
				DataRow oDataRow = tblSchema.NewRow();
				oDataRow["RecNo"] = iColumns;
				// ColumnType is fixed for every row rather than read from the result set.
				oDataRow["ColumnType"] = (Int32)ColumnType.ctCOLUMN;
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 2, Str, out iSize));
				if (iSize == 0) {
					// Catalog Name
					oDataRow["CatalogName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 3, Str, out iSize));
				if (iSize == 0) {
					// Schema Name
					oDataRow["SchemaName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 4, Str, out iSize));
				if (iSize == 0) {
					oDataRow["TableName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 5, Str, out iSize));
				if (iSize == 0) {
					oDataRow["ColumnName"] = Str.ToString();
				}
				// Numeric fields come from result positions 6 and 11 to 14, read with MetGetInt32
				// and copied only when iSize is zero.
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 6, out iValue, out iSize));
				if (iSize == 0) {
					oDataRow["ColumnPosition"] = iValue;
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 11, out iValue, out iSize));
				if (iSize == 0) {
					oDataRow["ColumnLength"] = iValue;
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 12, out iValue, out iSize));
				if (iSize == 0) {
					oDataRow["ColumnPrecision"] = iValue;
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 13, out iValue, out iSize));
				if (iSize == 0) {
					oDataRow["ColumnScale"] = iValue;
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 14, out iValue, out iSize));
				// Allow Null
				if (iSize == 0) {
					oDataRow["ColumnNullable"] = iValue;
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 9, Str, out iSize));
				if (iSize == 0) {
					oDataRow["ColumnTypeName"] = Str.ToString();
				}
				// MetGetType returns the data type and subtype of the current row as shorts;
				// FillSchemaTable later casts ColumnDataType and ColumnSubType back to short.
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetType(MetHandle, out iDataType, out iSubType, out iSize));
				if (iSize == 0) {
					oDataRow["ColumnDataType"] = iDataType;
					oDataRow["ColumnSubType"] = iSubType;
				}
				tblSchema.Rows.Add(oDataRow);
				// adding here instead of next because the end of data returns -1 but still a valid row...
			}
			BdpiSeries.MetCloseSchema(MetHandle);
			return tblSchema;
		}

		public virtual ISQLExtendedMetaData GetExtendedMetaData()
		{
			return null;
		}

		public virtual DataTable GetIndices(String szTableName, Elrevia.Data.Schema.IndexType uIndexType)
		{
			// Runs up to two separate queries on MetHandle, appending both to one table; iIndices
			// keeps counting across them so RecNo values stay unique.
			DataTable tblSchema = BdpMetaDataHelper.GetIndices();
			int iIndices = 0;
			int iSize;
			int iValue;
			StringBuilder Str = new StringBuilder(80);
			// null object terminated string buffer
			if (uIndexType == IndexType.itALL || ((uIndexType & IndexType.itPRIMARYKEY) > 0)) {
				// Primary Key
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetOpenSchema(MetHandle, MetaDataType.mdPRIMARYKEY, FCatalogName, FSchemaName, szTableName, "", (Int32)IndexType.itPRIMARYKEY));
				// The primary-key pass runs when itALL is requested or the primary-key flag is
				// set, and is closed before the secondary pass opens.
				while (BdpiSeries.MetNext(MetHandle) == (Int32)BdpError.DBIERR_NONE) {
					iIndices = (iIndices + 1);
					DataRow oDataRow = tblSchema.NewRow();
					oDataRow["RecNo"] = iIndices;
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 2, Str, out iSize));
					if (iSize == 0) {
						oDataRow["CatalogName"] = Str.ToString();
					}
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 3, Str, out iSize));
					if (iSize == 0) {
						oDataRow["SchemaName"] = Str.ToString();
					}
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 4, Str, out iSize));
					if (iSize == 0) {
						oDataRow["TableName"] = Str.ToString();
					}
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 6, Str, out iSize));
					if (iSize == 0) {
						oDataRow["ColumnName"] = Str.ToString();
					}
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 8, Str, out iSize));
					if (iSize == 0) {
						oDataRow["PKeyName"] = Str.ToString();
					}
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 7, out iValue, out iSize));
					if (iSize == 0) {
						oDataRow["ColumnPosition"] = iValue;
					}
					// Primary-key rows get their IndexType from the enum value, not from the
					// result set.
					oDataRow["IndexType"] = IndexType.itPRIMARYKEY;
					tblSchema.Rows.Add(oDataRow);
					// adding here instead of next because the end of data returns -1 but still a valid row...
				}
				BdpiSeries.MetCloseSchema(MetHandle);
			}
			// The secondary pass runs for itALL or either the foreign-key or index flag, and
			// passes the caller's flags through so the native layer can filter; with itPRIMARYKEY
			// alone this pass is skipped.
			if (uIndexType == IndexType.itALL || ((uIndexType & IndexType.itFOREIGNKEY) > 0) || ((uIndexType & IndexType.itINDEX) > 0)) {
				// Secondary Indexes
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetOpenSchema(MetHandle, MetaDataType.mdINDEX, FCatalogName, FSchemaName, szTableName, "", (Int32)uIndexType));
				while (BdpiSeries.MetNext(MetHandle) == (Int32)BdpError.DBIERR_NONE) {
					iIndices = (iIndices + 1);
					DataRow oDataRow = tblSchema.NewRow();
					oDataRow["RecNo"] = iIndices;
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 2, Str, out iSize));
					if (iSize == 0) {
						oDataRow["CatalogName"] = Str.ToString();
					}
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 3, Str, out iSize));
					if (iSize == 0) {
						oDataRow["SchemaName"] = Str.ToString();
					}
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 4, Str, out iSize));
					if (iSize == 0) {
						oDataRow["TableName"] = Str.ToString();
					}
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 5, Str, out iSize));
					if (iSize == 0) {
						oDataRow["IndexName"] = Str.ToString();
					}
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 6, Str, out iSize));
					if (iSize == 0) {
						oDataRow["ColumnName"] = Str.ToString();
					}
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 8, Str, out iSize));
					if (iSize == 0) {
						oDataRow["PKeyName"] = Str.ToString();
					}
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 10, Str, out iSize));
					if (iSize == 0) {
						oDataRow["SortOrder"] = Str.ToString();
					}
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 11, Str, out iSize));
					if (iSize == 0) {
						oDataRow["Filter"] = Str.ToString();
					}
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 7, out iValue, out iSize));
					if (iSize == 0) {
						oDataRow["ColumnPosition"] = iValue;
					}
					// Unlike the primary-key pass, IndexType here comes from result position 9.
					BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 9, out iValue, out iSize));
					if (iSize == 0) {
						// Index Type UNIQUE Or FOREIGN
						oDataRow["IndexType"] = (Int32)iValue;
					}
					tblSchema.Rows.Add(oDataRow);
					// adding here instead of next because the end of data returns -1 but still a valid row...
				}
				BdpiSeries.MetCloseSchema(MetHandle);
			}
			// With neither flag set nor itALL, both passes are skipped and an empty table is
			// returned.
			return tblSchema;
		}

		public virtual DataTable GetProcedures(String szProcName, Elrevia.Data.Schema.ProcedureType eProc)
		{
			// Follows the same open, loop and close sequence as GetTables, filtered by procedure
			// name and procedure type.
			DataTable tblSchema = BdpMetaDataHelper.GetProcedures();
			int iProcs = 0;
			int iSize;
			int iValue;
			StringBuilder Str = new StringBuilder(80);
			// null object terminated string buffer
			BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetOpenSchema(MetHandle, MetaDataType.mdPROCEDURE, FCatalogName, FSchemaName, szProcName, "", (Int32)eProc));
			while (BdpiSeries.MetNext(MetHandle) == (Int32)BdpError.DBIERR_NONE) {
				iProcs = (iProcs + 1);
				DataRow oDataRow = tblSchema.NewRow();
				oDataRow["RecNo"] = iProcs;
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 2, Str, out iSize));
				if (iSize == 0) {
					oDataRow["CatalogName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 3, Str, out iSize));
				if (iSize == 0) {
					oDataRow["SchemaName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 4, Str, out iSize));
				if (iSize == 0) {
					oDataRow["ProcName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 5, out iValue, out iSize));
				if (iSize == 0) {
					// ProcType
					oDataRow["ProcType"] = iValue;
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 6, out iValue, out iSize));
				// Parameter counts fall back to 0 when no value is returned, so InParams and
				// OutParams are never left DBNull, unlike the other columns.
				if (iSize != 0) {
					// InParams
					iValue = 0;
				}
				oDataRow["InParams"] = iValue;
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 7, out iValue, out iSize));
				if (iSize != 0) {
					// OutParams
					iValue = 0;
				}
				oDataRow["OutParams"] = iValue;
				tblSchema.Rows.Add(oDataRow);
				// adding here instead of next because the end of data returns -1 but still a valid row...
			}
			BdpiSeries.MetCloseSchema(MetHandle);
			return tblSchema;
		}

		public virtual DataTable GetProcedureParams(String szProcName, String szParamName)
		{
			// Opens the procedure-parameter query with a type filter of 0, so only the procedure
			// and parameter names narrow the result.
			DataTable tblSchema = BdpMetaDataHelper.GetProcedureParams();
			int iParams = 0;
			int iSize;
			int iValue;
			short iDataType;
			short iSubType;
			StringBuilder Str = new StringBuilder(80);
			// null object terminated string buffer
			BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetOpenSchema(MetHandle, MetaDataType.mdPROCPARAMS, FCatalogName, FSchemaName, szProcName, szParamName, 0));
			// Each row yields names from string positions 2 to 5 and 9, integer attributes from
			// positions 6, 7 and 11 to 14, and type information from MetGetType.
			while (BdpiSeries.MetNext(MetHandle) == (Int32)BdpError.DBIERR_NONE) {
				iParams = (iParams + 1);
				DataRow oDataRow = tblSchema.NewRow();
				oDataRow["RecNo"] = iParams;
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 2, Str, out iSize));
				if (iSize == 0) {
					// CatalogName
					oDataRow["CatalogName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 3, Str, out iSize));
				if (iSize == 0) {
					// SchemaName
					oDataRow["SchemaName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 4, Str, out iSize));
				if (iSize == 0) {
					// ProcName
					oDataRow["ProcName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 5, Str, out iSize));
				if (iSize == 0) {
					// ParamName
					oDataRow["ParamName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetString(MetHandle, 9, Str, out iSize));
				if (iSize == 0) {
					// ParamTypeName
					oDataRow["ParamTypeName"] = Str.ToString();
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 6, out iValue, out iSize));
				if (iSize == 0) {
					// ParamPosition
					oDataRow["ParamPosition"] = iValue;
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 7, out iValue, out iSize));
				if (iSize == 0) {
					// ParamType
					oDataRow["ParamType"] = iValue;
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 11, out iValue, out iSize));
				if (iSize == 0) {
					// ParamLength
					oDataRow["ParamLength"] = iValue;
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 12, out iValue, out iSize));
				if (iSize == 0) {
					// ParamPrecision
					oDataRow["ParamPrecision"] = iValue;
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 13, out iValue, out iSize));
				if (iSize == 0) {
					// ParamScale
					oDataRow["ParamScale"] = iValue;
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetInt32(MetHandle, 14, out iValue, out iSize));
				if (iSize == 0) {
					// ParamNullable
					oDataRow["ParamNullable"] = iValue;
				}
				BdpErrorCode.BdpCheck(FiSeriesConn, BdpiSeries.MetGetType(MetHandle, out iDataType, out iSubType, out iSize));
				if (iSize == 0) {
					// ParamDataType/SubType
					oDataRow["ParamDataType"] = iDataType;
					oDataRow["ParamSubtype"] = iSubType;
				}
				tblSchema.Rows.Add(oDataRow);
				// adding here instead of next because the end of data returns -1 but still a valid row...
			}
			BdpiSeries.MetCloseSchema(MetHandle);
			return tblSchema;
		}

		public virtual DataTable GetSchemaTable(IDataReader reader, IDbCommand command)
		{
			DataTable schemaTable = BdpMetaDataHelper.GetSchemaTable();
			// The table name is parsed from the command text by the helper and then looked up in
			// the catalog.
			string tableName = BdpMetaDataHelper.GetTableName(command.CommandText, command.CommandType);
			//if tablename is of form A.B, B will be tablename, A will be schemaname
			//used for sp with returnresultset
			string[] temp = tableName.Split('.');
			// Only a two-part name is split; one part or three or more parts leave FSchemaName
			// unchanged and use the name as given.
			if (temp.Length == 2) {
				//set schemaname if parsed from select stmt. i.e. SELECT * FROM SCHEMA.TABLE
				FSchemaName = temp[0].Replace("\"", null);
				tableName = temp[1];
				// An unquoted table name is folded to upper case and a quoted one keeps its case;
				// MYLIB.orders gives ORDERS while MYLIB."orders" gives orders, and the quotes are
				// removed in both cases.
				if (!tableName.StartsWith("\"") && !tableName.EndsWith("\""))
					tableName = tableName.ToUpper();
				tableName = tableName.Replace("\"", null);
			}
			// else leave schemaname unchanged
			FillSchemaTable(reader, tableName, schemaTable);
			// Rows are added in catalog order, so the helper sorts them by reader ordinal before
			// returning.
			return BdpMetaDataHelper.GetSchemaTableSorted(schemaTable, "ColumnOrdinal");
		}
		/// <summary>
		/// Maps a provider type to the CLR type reported in the DataType column of the schema
		/// table.
		/// </summary>
		private Type GetDataType(BdpType dbFieldType, int iSubType)
		{
			switch (dbFieldType) {
				case BdpType.String: 
					return System.Type.GetType("System.String"); 
				case BdpType.Boolean: 
					return System.Type.GetType("System.Boolean");
				case BdpType.Int16: 
					return System.Type.GetType("System.Int16"); 
				case BdpType.Int32: 
					return System.Type.GetType("System.Int32");
				case BdpType.Int64: 
					return System.Type.GetType("System.Int64");
				case BdpType.Float:
					return System.Type.GetType("System.Single");
				case BdpType.Double:
					return System.Type.GetType("System.Double");
				case BdpType.Decimal:
					return System.Type.GetType("System.Decimal");
				case BdpType.Date:
				case BdpType.DateTime:
				case BdpType.Time:
					return System.Type.GetType("System.DateTime");
				case BdpType.Binary:
				case BdpType.VarBinary:
					return System.Type.GetType("System.Byte[]");
				case BdpType.Blob:
					// A Blob with subtype 53 is reported as Char[] and any other Blob subtype as
					// Byte[].
					if (iSubType == 53) { //sqlstring
						return System.Type.GetType("System.Char[]");
					}
					else { //sqlbytestream, sqlmemo, sqlblob, sqlgraphic
						return System.Type.GetType("System.Byte[]");
					}
				default: 
					// Types not listed here are reported as DBNull.
					return typeof(System.DBNull);
			}
		}

		/// <summary>
		/// Fills tbl with one row per catalog column that the reader actually projects, then marks
		/// key and unique columns from the index list.
		/// </summary>
		private void FillSchemaTable(IDataReader reader, string tableName, DataTable tbl)
		{ 
			int iSubType = 0;
			BdpType iDataType;
			// to get ColumnSize, NumericPrecision, NumericScale, AutoIncrement, Long, BaseTableName, BaseColumnName
			DataTable tblColSchema = GetColumns(tableName, "", default(ColumnType));
			// Passing both flags makes GetIndices run its primary-key pass and its secondary pass.
			DataTable tblIndexSchema = GetIndices(tableName, IndexType.itPRIMARYKEY | IndexType.itINDEX);
			//for each column in tblColSchema that has the right column name
			foreach (DataRow row in tblColSchema.Rows) {
				// Catalog columns not present in the reader are skipped, so the schema table
				// describes only the selected columns.
				if (BdpMetaDataHelper.IsProjectedColumn(reader, row["ColumnName"].ToString())) {
					DataRow dataRow = tbl.NewRow();
					iSubType = 0;
					// ColumnDataType holds the short from MetGetType, so it is cast to short
					// before the enum.
					iDataType = (BdpType)((short)row["ColumnDataType"]);
					dataRow["ColumnName"] = row["ColumnName"];
					dataRow["ColumnOrdinal"] = reader.GetOrdinal(row["ColumnName"].ToString());
					dataRow["ColumnSize"] = row["ColumnLength"];
					dataRow["NumericPrecision"] = row["ColumnPrecision"];
					dataRow["NumericScale"] = row["ColumnScale"];
					// A missing subtype leaves iSubType at 0, which GetDataType treats as a non-53
					// Blob subtype or ignores for other types.
					if (row["ColumnSubType"] != System.DBNull.Value) {
						iSubType = ((short)row["ColumnSubType"]);
					}
					dataRow["DataType"] = GetDataType(iDataType, iSubType);
					dataRow["ProviderType"] = iDataType;
					// Only Blob columns are flagged as long.
					dataRow["IsLong"] = (iDataType == BdpType.Blob);
					// MsSql AllowDBNull is returning 0 or 1 so I made everyone's all return 0 or 1.
					dataRow["AllowDBNull"] = ((short)row["ColumnNullable"]);
					// Allow Null
					dataRow["IsReadOnly"] = false;
					// Read-only, row-version, unique and key flags start false and searchable
					// starts true; the index loop below may set IsUnique and IsKeyColumn.
					dataRow["IsRowVersion"] = false;
					dataRow["IsUnique"] = false;
					dataRow["IsKeyColumn"] = false;
					dataRow["IsSearchable"] = true;
					dataRow["BaseCatalogName"] = null;
					dataRow["BaseSchemaName"] = row["SchemaName"];
					dataRow["BaseTableName"] = row["TableName"];
					dataRow["BaseColumnName"] = row["ColumnName"];
					dataRow["ProviderSubType"] = row["ColumnSubType"];
					tbl.Rows.Add(dataRow);
				}
			}
			// Set Key and Unique column SchemaTable attributes
			DataRow[] rows;
			// Each index row is matched to a schema row by column name; index columns that the
			// reader does not project are skipped.
			foreach (DataRow row in tblIndexSchema.Rows) {
				// Single quotes are doubled so a column name containing a quote does not break the
				// Select filter expression.
				rows = tbl.Select("ColumnName='" + row["ColumnName"].ToString().Replace("'", "''") + "'");
				if (rows.Length == 0)
					continue;
				// Only the first matching schema row is updated; a primary-key entry sets
				// IsKeyColumn, an index entry sets IsUnique, and other index types change nothing.
				switch ((Int16)(row["IndexType"])) {
					case (Int16)IndexType.itPRIMARYKEY:
						rows[0].BeginEdit();
						rows[0]["IsKeyColumn"] = 0x1;
						rows[0].EndEdit();
						break;
					case (Int16)IndexType.itINDEX:
						rows[0].BeginEdit();
						rows[0]["IsUnique"] = 0x1;
						rows[0].EndEdit();
						break;
				}
			}
			// Commits the added and edited rows so the returned table has no pending changes.
			tbl.AcceptChanges();
		}
	}
}
