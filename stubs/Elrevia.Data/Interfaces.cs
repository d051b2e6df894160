// Stand-in for the outside data-provider framework (Elrevia.Data): the driver interfaces, in the
// shape 002's classes implement them. Every int result is a status, 0 = success.
using System;
using System.Collections;
using System.Data;
using System.Text;
using Elrevia.Data.Schema;

namespace Elrevia.Data.Common
{
	public interface ISQLConnection
	{
		int SetOptions(string ConnOptions);
		int Connect(string szDatabase, string szUser, string szPasswd, string szHost);
		int Disconnect();
		int FreeConnect();
		int ChangeDatabase(string szDatabase, string szUser, string szPasswd, bool bConnected);
		ISQLCommand GetSQLCommand();
		ISQLMetaData GetMetaData();
		ISQLResolver GetResolver();
		int BeginTransaction(int ilTransID, int IsolationLevel);
		int Commit(int ilTransID);
		int Rollback(int ilTransID);
		int GetErrorMessage(ref StringBuilder ErrorMessage);
		void SetProperty(ConnectionProps eConnProp, object Value);
		void GetProperty(ConnectionProps eConnProp, out object Value);
	}

	public interface ISQLCommand
	{
		int Prepare(string szSQL, short iParamCount);
		int PrepareProc(string szSQL, short iParamCount);
		int GetStoredProcedureSQL(StringBuilder SQL, ArrayList ParamList);
		int Execute(out ISQLCursor SQLCur, ref short nResultCols);
		int GetRowsAffected(ref int lRowsAffected);
		int GetErrorMessage(ref StringBuilder ErrorMessage);
		int SetOptions(string[] CommOptions);
		int SetParameter(short uParamNumber, short uChildPos, ParameterDirection eParamDir, BdpType uType,
			BdpType subType, int lMaxPrecision, int lMaxScale, int Length, object Value, bool bIsNull);
		int GetParameter(short uParamNumber, short uChildPos, ref object Value, ref bool bIsNull);
		int Close();
		int Release();
	}

	public interface ISQLCursor
	{
		int GetRowsAffected(ref int lRowsAffected);
		int Next();
		int GetNextResult(out ISQLCursor SQLCur, ref short nResultCols);
		int Release();
		short GetColumnCount();
		int GetErrorMessage(ref StringBuilder ErrorMessage);
		int GetColumnName(short uCol, ref string szColName);
		int GetColumnTypeName(short uCol, ref string szTypeName);
		int GetColumnType(short uCol, ref short uType, ref short uSubType);
		int GetColumnLength(short uCol, ref int ulLength);
		int GetIsNull(short uColumn, ref int iInd);
		int GetShort(short uColumn, ref short Data, ref int iInd);
		int GetLong(short uColumn, ref int Data, ref int iInd);
		int GetInt64(short uColumn, ref long Data, ref int iInd);
		int GetGuid(short uColumn, ref Guid Data, ref int iInd);
		int GetDouble(short uColumn, ref double Data, ref int iInd);
		int GetFloat(short uColumn, ref float Data, ref int iInd);
		int GetString(short uColumn, ref StringBuilder Data, ref int iInd);
		int GetString(short uColumn, ref string Data, ref int iInd);
		int GetByte(short uColumn, ref byte Data, ref int iInd);
		int GetChar(short uColumn, ref char Data, ref int iInd);
		int GetDecimalAsString(short uColumn, StringBuilder Data, ref int iInd);
		int GetTimeStamp(short uColumn, ref DateTime Data, ref int iInd);
		int GetBlobSize(short uColumn, ref long lBlobSize, ref int iInd);
		int GetBlob(short uColumn, ref byte[] buffer, ref int iInd, int iLength);
		int GetVarBytes(short uColumn, ref byte[] buffer, ref int iInd, int iLength);
		void GetProperty(CursorProps eCurProp, out object Value);
		void SetProperty(CursorProps eCurProp, object Value);
	}

	public interface ISQLResolver
	{
		string QuotePrefix { get; set; }
		string QuoteSuffix { get; set; }
		string GetInsertSQL(IDbConnection Conn, IDbCommand Command, DataRowCollection columns, string TableName);
		string GetUpdateSQL(IDbConnection Conn, IDbCommand Command, DataRowCollection columns, string TableName, BdpUpdateMode UpdateMode);
		string GetDeleteSQL(IDbConnection Conn, IDbCommand Command, DataRowCollection columns, string TableName, BdpUpdateMode UpdateMode);
		string GetSelectSQL(IDbConnection Conn, DataRowCollection columns, string TableName);
		string GetRefreshSQL(IDbConnection Conn, IDbCommand Command, DataRowCollection columns, string TableName);
	}
}

namespace Elrevia.Data.Schema
{
	using Elrevia.Data.Common;

	public interface ISQLMetaData
	{
		void SetProperty(MetaDataProps eMetaProp, object Value);
		void GetProperty(MetaDataProps eMetaProp, out object Value);
		DataTable GetObjectList(ObjectType eObj);
		ISQLSchemaCreate GetSchemaCreate();
		DataTable GetTables(string szTableName, TableType eTable);
		DataTable GetColumns(string szTableName, string szColumnName, ColumnType eCol);
		ISQLExtendedMetaData GetExtendedMetaData();
		DataTable GetIndices(string szTableName, IndexType uIndexType);
		DataTable GetProcedures(string szProcName, ProcedureType eProc);
		DataTable GetProcedureParams(string szProcName, string szParamName);
		DataTable GetSchemaTable(IDataReader reader, IDbCommand command);
	}

	/// <summary>No provider here offers extended metadata; the type is only handed back as null.</summary>
	public interface ISQLExtendedMetaData
	{
	}

	public interface ISQLSchemaCreate
	{
		bool AutoCommitDDL { get; }
		bool BatchExecute { get; }
		string SchemaName { get; set; }
		void CreateObject(ObjectType ObjType, string ObjectName, string BaseObject, BdpColumnCollection BdpColumns);
		void CreateObject(ObjectType ObjType, string ObjectName, string BaseObject, DataTable dataTable);
		void DropObject(ObjectType ObjType, string ObjectName, string BaseObject);
		DataTable GetDataTypes();
		string GetDDL(ObjectType ObjType, string ObjectName, string BaseObject, BdpColumnCollection BdpColumns);
		string[] GetDDL(ObjectType ObjType, string ObjectName, string BaseObject, DataTable dataTable);
		DataTable FillSQLTypeMapping(string Destination, bool bDefault);
	}
}
