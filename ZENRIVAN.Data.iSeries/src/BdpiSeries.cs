/*
 * Declares the platform-invoke entry points into one native library that every driver class here
 * calls for connections, prepared statements, parameters, result cursors and schema metadata. Each
 * entry point returns an int status; the calling classes treat 0 as success and anything else as
 * failure. Native objects are handled as plain ints: ConAlloc yields a connection handle,
 * ConGetCommand and ConGetMetadata derive command and metadata handles from it, and CmdExecute
 * yields a cursor handle. A caller initialises the library, allocates and configures a connection,
 * connects, prepares a command, binds parameters, executes, then walks the cursor row by row. Text
 * comes back through caller-sized StringBuilder buffers.
 */
using System;
using System.Text;
using System.Data;
using System.Runtime.InteropServices;
using Elrevia.Data.Common;
using Elrevia.Data.Schema;

namespace ZENRIVAN.Data.iSeries
{
	public class BdpiSeries
	{
		/// <summary>
		/// Every DllImport below names this one library, so renaming or relocating the DLL means
		/// changing only this constant; the runtime loads it at the first call of any entry point.
		/// </summary>
		private const string bdpiSeries = "dbexpca400.dll";
		
		//
		// BdpiSeries : Connection Methods
		//
		[DllImport(bdpiSeries)]
		public static extern int ConInit(  String szVendorLib, 
		                                   String szResource );
		
		/// <summary>
		/// Counterpart to ConInit; the connection class calls ConInit only for the first live
		/// instance and ConExit only when its instance counter drops back to zero.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int ConExit();
		
		/// <summary>
		/// Writes a new connection handle into Handle; every Con* call after this takes that
		/// handle, and ConFree releases it.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int ConAlloc( out int Handle );
		
		[DllImport(bdpiSeries)]
		public static extern int ConFree( int Handle );
		
		/// <summary>
		/// Receives database, user and password only; the connection must already be allocated and,
		/// if options are wanted, configured through ConSetOptions.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int ConConnect( int Handle, String szDatabase, 
		                                     String szUser, String szPasswd );
		
		[DllImport(bdpiSeries)]
		public static extern int ConDisConnect( int Handle );
		
		/// <summary>
		/// Receives the caller's whole semicolon-delimited option string unchanged; the connection
		/// class scans its own QuoteObjects setting out of the same string before passing it here.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int ConSetOptions( int      Handle, 
		                                        String  szValue );

		/// <summary>
		/// The mode values the connection class passes are 1 from BeginTransaction, 2 from Commit
		/// and 5 from Rollback, each with the caller's transaction id.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int ConTransact(int Handle, int mode, int 
			ilTransID);

		/// <summary>
		/// Len tells the native side how many characters the StringBuilder can hold; callers pass
		/// the builder's Capacity so the text cannot run past the buffer.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int ConGetConnError( int Handle, StringBuilder Error, 
		                                           int Len );
		
		/// <summary>
		/// Derives a command handle from a connection handle; the command wrapper throws if this
		/// returns nonzero, so a command object never exists without a native handle.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int ConGetCommand( int Handle, out int Command );
		
		/// <summary>
		/// Yields a separate metadata handle from the same connection handle; MetFree releases it.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int ConGetMetadata( int Handle, out int MetaHandle );
		
		//
		// BdpiSeries : Command Methods
		//
		[DllImport(bdpiSeries)]
		public static extern int CmdPrepare( int Handle, String szSQL, 
		                                      int ParamCount, out int ColCount );                  
		
		/// <summary>
		/// PrepareProc calls this only after CmdPrepare returned 0, setting the PARAM_HAS_RESULT
		/// statement attribute to 1.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int CmdSetOption( int Handle, int Option, int ulValue );
		
		/// <summary>
		/// Writes the cursor handle straight into the cursor object's field through the out
		/// argument; the Cur* calls below all take that handle.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int CmdExecute( int Handle, out int CursorHandle );
		
		[DllImport(bdpiSeries)]
		public static extern int CmdRowsAffected( int Handle, out int lRowsAffected );
		
		[DllImport(bdpiSeries)]
		public static extern int CmdGetError( int Handle, 
		                                      StringBuilder Error, int Len );
		
		/// <summary>
		/// All CmdSetParameter* entry points share this shape and differ only in the type of Value;
		/// a C# bool marshals by default as a 4-byte Win32 BOOL, both for Value and for bIsNull.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int CmdSetParameterBool( int Handle, 
		                          short uParamNumber,
		                          short uChildPos,
		                          ParameterDirection eParamDir,
		                          BdpType uType,	   
		                          BdpType subType,
		                          int lMaxPrecision,
		                          int lMaxScale,
		                          int Length,
		                          bool Value,
		                          bool bIsNull );		
		[DllImport(bdpiSeries)]
		public static extern int CmdSetParameterInt16( int Handle, 
		                          short uParamNumber,
		                          short uChildPos,
		                          ParameterDirection eParamDir,
		                          BdpType uType,	   
		                          BdpType subType,
		                          int lMaxPrecision,
		                          int lMaxScale,
		                          int Length,
		                          short Value,
		                          bool bIsNull );
		
		[DllImport(bdpiSeries)]
		public static extern int CmdSetParameterInt32( int Handle, 
		                          short uParamNumber,
		                          short uChildPos,
		                          ParameterDirection eParamDir,
		                          BdpType uType,	   
		                          BdpType subType,
		                          int lMaxPrecision,
		                          int lMaxScale,
		                          int Length,
		                          int Value,
		                          bool bIsNull );
		
		[DllImport(bdpiSeries)]
		public static extern int CmdSetParameterInt64( int Handle, 
		                          short uParamNumber,
		                          short uChildPos,
		                          ParameterDirection eParamDir,
		                          BdpType uType,	   
		                          BdpType subType,
		                          int lMaxPrecision,
		                          int lMaxScale,
		                          int Length,
		                          long Value,
		                          bool bIsNull );
		
		[DllImport(bdpiSeries)]
		public static extern int CmdSetParameterFloat( int Handle, 
		                          short uParamNumber,
		                          short uChildPos,
		                          ParameterDirection eParamDir,
		                          BdpType uType,	   
		                          BdpType subType,
		                          int lMaxPrecision,
		                          int lMaxScale,
		                          int Length,
		                          float Value,
		                          bool bIsNull );
		
		[DllImport(bdpiSeries)]
		public static extern int CmdSetParameterDouble( int Handle, 
		                          short uParamNumber,
		                          short uChildPos,
		                          ParameterDirection eParamDir,
		                          BdpType uType,	   
		                          BdpType subType,
		                          int lMaxPrecision,
		                          int lMaxScale,
		                          int Length,
		                          double Value,
		                          bool bIsNull );
		
		/// <summary>
		/// String values use the default DllImport string marshalling; the command wrapper converts
		/// any object to a string with Convert.ToString before calling.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int CmdSetParameterString( int Handle, 
		                          short uParamNumber,
		                                 short uChildPos,
		                                 ParameterDirection eParamDir,
		                                 BdpType uType,	   
		                                 BdpType subType,
		                                 int lMaxPrecision,
		                                 int lMaxScale,
		                                 int Length,
		                                 string Value,
		                                 bool bIsNull );
		
		/// <summary>
		/// Decimal parameters cross the boundary as text rather than as a binary decimal, so the
		/// native side must parse the string form.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int CmdSetParameterDecimal( int Handle, 
		                                   short uParamNumber,
		                                   short uChildPos,
		                                   ParameterDirection eParamDir,
		                                   BdpType uType,	   
		                                   BdpType subType,
		                                   int lMaxPrecision,
		                                   int lMaxScale,
		                                   int Length,
		                                   string Value,
		                                   bool bIsNull );

		/// <summary>
		/// Each CmdGetParameter* returns its value as an out object, which platform invoke marshals
		/// by default as a COM VARIANT; the command wrapper picks which getter to call from the
		/// runtime type of the value it was handed.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int CmdGetParameterBool(int Handle, 
		                    short uParamNumber, 
		                    short uChildPos,
		                    out object Value,
		                    out bool bIsNull );

		[DllImport(bdpiSeries)]
		public static extern int CmdGetParameterInt16(int Handle, 
		                    short uParamNumber, 
		                    short uChildPos,
		                    out object Value,
		                    out bool bIsNull );

		[DllImport(bdpiSeries)]
		public static extern int CmdGetParameterInt32(int Handle, 
		                    short uParamNumber, 
		                    short uChildPos,
		                    out object Value,
		                    out bool bIsNull );

		[DllImport(bdpiSeries)]
		public static extern int CmdGetParameterInt64(int Handle, 
		                    short uParamNumber, 
		                    short uChildPos,
		                    out object Value,
		                    out bool bIsNull );

		[DllImport(bdpiSeries)]
		public static extern int CmdGetParameterFloat(int Handle, 
		                    short uParamNumber, 
		                    short uChildPos,
		                    out object Value,
		                    out bool bIsNull );

		[DllImport(bdpiSeries)]
		public static extern int CmdGetParameterDouble(int Handle, 
		                    short uParamNumber, 
		                    short uChildPos,
		                    out object Value,
		                    out bool bIsNull );

		[DllImport(bdpiSeries)]
		public static extern int CmdGetParameterString(int Handle, 
		                    short uParamNumber, 
		                    short uChildPos,
		                    out object Value,
		                    out bool bIsNull );

		[DllImport(bdpiSeries)]
		public static extern int CmdGetParameterDecimal(int Handle, 
		                    short uParamNumber, 
		                    short uChildPos,
		                    out object Value,    
		                    out bool bIsNull );

		//
		// BdpiSeries : Cursor Methods
		// 

		[DllImport(bdpiSeries)]
		public static extern int CurNext(int Handle);

		/// <summary>
		/// Fills Value with the column name up to Len characters; ColumnNumber selects the column
		/// within the current cursor row set.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int CurGetColumnName( int Handle, int ColumnNumber,
		                                           StringBuilder Value, int Len);
		
		[DllImport(bdpiSeries)]
		public static extern int CurGetColumnTypeName( int Handle, 
		                                            int ColumnNumber,
		                                            StringBuilder Value, 
		                                               int Len);

		/// <summary>
		/// Reports type and subtype as raw shorts rather than as the BdpType enum the parameter
		/// setters take.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int CurGetColumnType(int Handle, int  ColumnNumber, 
		                                       out short uType, 
		                                           out short uSubType);

		[DllImport(bdpiSeries)]
		public static extern int CurGetColumnLength(int Handle, int  ColumnNumber, 
		                                                out int ulLength);

		/// <summary>
		/// Reports only the iInd indicator for a column, the same out value each typed getter below
		/// also returns alongside its data.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int CurGetIsNull(int Handle, int  ColumnNumber, 
		                                            out int iInd);
		
		[DllImport(bdpiSeries)]
		public static extern int CurGetInt16(int Handle, int ColumnNumber, 
		                                     out short Data, out int iInd);
		
		[DllImport(bdpiSeries)]
		public static extern int CurGetInt32(int Handle, int ColumnNumber, 
		                                     out int Data, out int iInd);

		[DllImport(bdpiSeries)]
		public static extern int CurGetInt64(int Handle, int ColumnNumber, 
		                                     out Int64 Data, out int iInd);
		
		[DllImport(bdpiSeries)]
		public static extern int CurGetDouble(int Handle, int ColumnNumber, 
		                                     out double Data, out int iInd);

		[DllImport(bdpiSeries)]
		public static extern int CurGetFloat(int Handle, int ColumnNumber, 
		                                     out float Data, out int iInd);
		
		[DllImport(bdpiSeries)]
		public static extern int CurGetString(int Handle, int ColumnNumber, 
		                                                StringBuilder Data, out int iInd);

		/// <summary>
		/// Like decimal parameters, decimal column values come back as text in a caller-supplied
		/// StringBuilder.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int CurGetDecimalAsString(int Handle, int ColumnNumber, 
		                                                StringBuilder Data, out int iInd);

		//
		// BdpiSeries : Metadata Methods
		//
		[DllImport(bdpiSeries)]
		public static extern int MetFree( int Handle );
		
		/// <summary>
		/// The MetaDataType enum marshals as its underlying integer; the catalog, owner, object and
		/// column strings plus ObjType select which schema rows are opened.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int MetOpenSchema( int Handle, MetaDataType eMetaDataType,
		                                         string CatalogName, string OwnerName, 
		                                            string ObjectName, string ColName,
		                                            int ObjType );

		[DllImport(bdpiSeries)]
		public static extern int MetCloseSchema( int Handle );
		
		/// <summary>
		/// Advances to the next schema row opened by MetOpenSchema; MetCloseSchema ends that row
		/// set on the same handle.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int MetNext( int Handle );
		
		[DllImport(bdpiSeries)]
		public static extern int MetGetInt32( int Handle, int ColumnNumber, 
		                                       out int Data, out int iInd);

		[DllImport(bdpiSeries)]
		public static extern int MetGetString( int Handle, int ColumnNumber, 
		                                                StringBuilder Data, out int iInd);

		/// <summary>
		/// Returns type and subtype of the current schema row together with the iInd indicator,
		/// without a column number.
		/// </summary>
		[DllImport(bdpiSeries)]
		public static extern int MetGetType(int Handle, out short uType, 
		                                        out short uSubType, out int iInd);

	}
	
}
