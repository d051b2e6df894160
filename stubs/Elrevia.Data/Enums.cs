// Stand-in for the outside data-provider framework (Elrevia.Data) that 001 and 002 are written
// against: only the members they use. The int values are shared with the native stand-in
// stubs/dbexpca400 (dbexpca400.h), which reports types and status codes with the same numbers.
using System;

namespace Elrevia.Data.Common
{
	public enum BdpType
	{
		Unknown = 0, String = 1, Boolean = 2, Int16 = 3, Int32 = 4, Int64 = 5, Float = 6, Double = 7,
		Decimal = 8, BCD = 9, Date = 10, Time = 11, DateTime = 12, Binary = 13, VarBinary = 14, Blob = 15,
		Bytea = 16, VarBytea = 17,
		// Subtypes
		Fixed = 30, HBinary = 31, HMemo = 32
	}

	public enum BdpError
	{
		DBIERR_NONE = 0, DBIERR_NOMEMORY = 1, DBIERR_INVALIDHNDL = 3, DBIERR_NOTSUPPORTED = 5,
		DBIERR_INVALIDPARAM = 7, DBIERR_EOF = 10
	}

	public enum BdpParamType { Unknown = 0, Input = 1, Output = 2, InputOutput = 3, ReturnValue = 4 }

	public enum ConnectionProps { DEFAULTSCHEMA = 1 }

	public enum StatementAttrs { PARAM_HAS_RESULT = 1 }

	public enum CursorProps { CUR_CACHED = 1 }

	public enum BdpIsolation { ReadCommitted = 0, RepeatableRead = 1, DirtyRead = 2 }

	public enum BdpUpdateMode { bupWhereAll = 0, bupWhereChanged = 1, bupWhereKeyOnly = 2, bupKeyAndModReadWriteFields = 3 }

	public enum ColumnListType { Plain = 0, Parameter = 1, Assignment = 2 }
}

namespace Elrevia.Data.Schema
{
	public enum MetaDataType { mdTABLE = 1, mdCOLUMN = 2, mdINDEX = 3, mdPRIMARYKEY = 4, mdPROCEDURE = 5, mdPROCPARAMS = 6 }

	public enum MetaDataProps
	{
		mdCATALOGNAME, mdSCHEMANAME, mdDATABASENAME, mdDATABASEVERSION, mdTRANSACTIONISOLEVEL,
		mdSUPPORTSTRANSACTION, mdMAXOBJECTNAMELENGTH, mdMAXCOLUMNSINTABLE, mdMAXCOLUMNSINSELECT,
		mdMAXROWSIZE, mdMAXSQLLENGTH, mdOBJECTQUOTECHAR, mdSQLESCAPECHAR, mdPROCCANCURSOR,
		mdPROCCANMULTIPLECURSORS, mdPROCCANTRANSACT, mdPACKAGENAME, mdOBJECTNAME, mdQUALIFIEDNAME,
		mdQUOTEDOBJECTNAME, mdQUOTEOBJECTS, mdOBJECTQUOTESUFFIX,
		// The names the connection uses for the same two properties.
		OWNERPREFIX = mdSCHEMANAME, QUOTEOBJECTS = mdQUOTEOBJECTS
	}

	public enum ObjectType { Table = 1, View = 2, StoredProcedure = 3, Index = 4 }

	[Flags]
	public enum TableType { ttTABLE = 1, ttVIEW = 2, ttSYSTABLE = 4, ttSYNONYM = 8 }

	public enum ColumnType { ctCOLUMN = 0 }

	[Flags]
	public enum IndexType : short { itALL = 0, itPRIMARYKEY = 1, itFOREIGNKEY = 2, itINDEX = 4, Unique = 8 }

	[Flags]
	public enum ProcedureType { ptALL = 0, ptPROCEDURE = 1, ptFUNCTION = 2 }
}
