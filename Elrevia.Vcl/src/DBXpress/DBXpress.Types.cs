using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.DBXpress {
	// The option numbers are shared with the driver in stubs/dbexpca400 (dbxdriver.c); keep both in step.
	public enum TSQLDriverOption {
		eDrvRestrict = 0
	}
	public enum TSQLConnectionOption {
		eConnAutoCommit = 0,
		eConnBlockingMode = 1,
		eConnBlobSize = 2,
		eConnRoleName = 3,
		eConnWaitOnLocks = 4,
		eConnCommitRetain = 5,
		eConnTxnIsoLevel = 6,
		eConnCallBack = 7,
		eConnHostName = 8,
		eConnCallBackInfo = 9,
		eConnMaxActiveComm = 10,
		eConnServerCharSet = 11,
		eConnSqlDialect = 12,
		eConnOSAuthentication = 13,
		eConnMultipleTransaction = 14,
		eConnServerPort = 15,
		eConnTrimChar = 16,
		/// <summary>
		/// Set a possibly qualified name here; eConnCatalogName, eConnSchemaName, eConnObjectName and
		/// eConnQuotedObjectName then read back its parts and its quoted form.
		/// </summary>
		eConnQualifiedName = 17,
		eConnCatalogName = 18,
		eConnSchemaName = 19,
		eConnObjectName = 20,
		eConnQuotedObjectName = 21,
		eConnCustomInfo = 22,
		eConnTimeOut = 23,
		eConnConnectionString = 24
	}
	public enum TSQLCommandOption {
		eCommRowsetSize = 0,
		eCommBlobSize = 1,
		eCommStoredProc = 2,
		eCommTransactionID = 3
	}
	public enum TSQLCursorOption {
		eCurObjectTypeName = 0
	}
	public enum TSQLMetaDataOption {
		eMetaCatalogName = 0,
		eMetaSchemaName = 1,
		eMetaPackageName = 2,
		eMetaObjectQuoteChar = 3,
		/// <summary>
		/// A LongBool: the driver supports transactions; eMetaSupportsTransactions: several at once.
		/// </summary>
		eMetaSupportsTransaction = 4,
		eMetaSupportsTransactions = 5
	}
	public enum TSQLObjectType {
		eObjTypePackage = 0
	}
	/// <summary>
	/// Four bytes, as the IsolationLevel field of TTransactionDesc.
	/// </summary>
	public enum TTransIsolationLevel {
		xilREADCOMMITTED = 0,
		xilREPEATABLEREAD = 1,
		xilDIRTYREAD = 2
	}
	public enum FLDRights {
		fldrREADWRITE = 0,
		fldrREADONLY = 1
	}
	public enum FLDVchk {
		fldvNOCHECKS = 0
	}
	/// <summary>
	/// In the order of TParamType, so a TParamType value casts to the matching member.
	/// </summary>
	public enum TSTMTParamType {
		paramUNKNOWN = 0,
		paramIN = 1,
		paramOUT = 2,
		paramINOUT = 3,
		paramRET = 4
	}
	/// <summary>
	/// Trace callback set through eConnCallBack: CallType is the trace category (the bits of
	/// TSQLTraceFlags) and CBInfo points at an SQLTRACEDesc. The caller keeps the delegate alive while
	/// it is set.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate int TSQLCallbackEvent(uint CallType, IntPtr CBInfo);
}
