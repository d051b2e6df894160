/*
 * Wraps one native command handle so the shared provider can prepare SQL, bind and read
 * parameters, execute into a cursor and fetch error text. The constructor obtains the handle from
 * the owning connection and throws if it cannot. Prepare records the result column count, which
 * Execute later reports and hands to the new cursor, so Prepare must come before Execute.
 * Parameter binding dispatches on the declared BdpType, while reading a parameter back dispatches
 * on the runtime type of the value passed in. Most methods return the native status code, with 0
 * meaning success.
 */
using System;
using System.Text;
using System.Data;
using System.Collections;
using Elrevia.Data.Common;

namespace ZENRIVAN.Data.iSeries
{
	/// <summary>
	/// Holds only the native command handle and bookkeeping; the cursor it creates reads its column
	/// count back through GetColCount.
	/// </summary>
	public class iSeriesCommand : ISQLCommand
	{
		/// <summary>
		/// Set once in the constructor by ConGetCommand and passed to every Cmd* call made by this
		/// object.
		/// </summary>
		private int 	CommHandle;
		private iSeriesConnection FiSeriesConn;
		/// <summary>
		/// Zero until Prepare succeeds; CmdPrepare overwrites it with the statement's result column
		/// count.
		/// </summary>
		private int 	FColCount;
		/// <summary>
		/// Reused buffer of 4096 characters for native error text; its Capacity is the length limit
		/// passed to CmdGetError.
		/// </summary>
		private StringBuilder FErrorText;
     
		internal int GetColCount()
		{
			return FColCount;
		}

		public iSeriesCommand( iSeriesConnection iSeriesConn )
		{
			FColCount = 0;
			FErrorText=new  StringBuilder(4096);
			FiSeriesConn = iSeriesConn;
			// The connection must already hold a valid ConnHandle; a nonzero status throws a
			// BdpException with the localized "CommandFailed" text instead of leaving CommHandle
			// unset.
			if( BdpiSeries.ConGetCommand( FiSeriesConn.ConnHandle, out CommHandle ) != 0 )
				throw new BdpException(BdpResources.GetString("CommandFailed"));
		}
		
		public virtual int Prepare( string szSQL, short iParamCount )
		{
			// Writes the native column count into FColCount even when the status is nonzero, so a
			// failed prepare can leave a stale or changed count.
			return BdpiSeries.CmdPrepare(CommHandle, szSQL, iParamCount, out FColCount);
		}
		
		public virtual int PrepareProc( string szSQL, short iParamCount )
		{
			// Only a successful prepare (status 0) goes on to set the option; otherwise the
			// prepare status is returned as is.
			int ret = Prepare( szSQL, iParamCount );
			if( ret == 0 )
				ret = BdpiSeries.CmdSetOption( CommHandle, (int)StatementAttrs.PARAM_HAS_RESULT, 1 );
			return ret;
		}

		/// <summary>
		/// Builds a CALL statement around the procedure name already in SQL: with "P" and three
		/// parameters the result is "CALL P(?,?,?)", and with no parameters it is "CALL P" with no
		/// parentheses; it always returns 0.
		/// </summary>
		public virtual int GetStoredProcedureSQL(StringBuilder SQL, ArrayList ParamList)
		{
			SQL.Insert(0,"CALL ");
			if (ParamList.Count > 0)
			{
				SQL.Append("(?");
				for (int i = 1; i < ParamList.Count; i++)
					SQL.Append(",?");
				SQL.Append(")");
			}
			return 0;
		}
 

		public virtual int Execute(out  ISQLCursor SQLCur, ref short nResultCols)
		{
			// The count comes from the last Prepare, not from the execution itself.
			nResultCols = (short)FColCount;
			SQLCur = new iSeriesCursor(this);
			// The cursor is created before execution and returned even when the status is nonzero,
			// so callers must check the status before using it.
			return BdpiSeries.CmdExecute(CommHandle, out ((iSeriesCursor)SQLCur).CursorHandle);
		}
		
		public virtual int GetRowsAffected(ref int lRowsAffected)
		{
			// Reports the count for the most recent execution on this command handle.
			return BdpiSeries.CmdRowsAffected(CommHandle, out lRowsAffected);
		}
		
		public virtual int GetErrorMessage( ref StringBuilder ErrorMessage )
		{
			// Passing Capacity as the length keeps the native text within the 4096-character
			// buffer.
			int iRetCode = BdpiSeries.CmdGetError(CommHandle,FErrorText,FErrorText.Capacity);
			if( iRetCode == 0 ) 
				ErrorMessage.Insert(0, FErrorText.ToString());
			return iRetCode;
		}
     
		public virtual int SetOptions(string[] CommOptions)
		{
			return 0;
		}
               
		/// <summary>
		/// Picks the typed native setter from uType, not from Value's runtime type, converting
		/// Value with Convert; a null Value converts to 0, false or an empty string, leaving
		/// bIsNull to mark it as null.
		/// </summary>
		public virtual int SetParameter( short uParamNumber, 
                                         short uChildPos,
                                         ParameterDirection eParamDir,
                                         BdpType uType,	   
                                         BdpType subType,
                                         int lMaxPrecision,
                                         int lMaxScale,
                                         int Length,
                                         Object Value,
                                         bool bIsNull )
		{
			switch(uType)
			{
				case BdpType.String:
					return BdpiSeries.CmdSetParameterString(CommHandle, 
													uParamNumber,
													uChildPos,
													eParamDir,
													uType,
													subType,
													lMaxPrecision,
													lMaxScale,
													Length,
													Convert.ToString(Value),
													bIsNull);
				case BdpType.Boolean:
					return BdpiSeries.CmdSetParameterBool(CommHandle, 
													uParamNumber,
													uChildPos,
													eParamDir,
													uType, 
													subType,
													lMaxPrecision, 
													lMaxScale,
													Length, 
													Convert.ToBoolean(Value),
													bIsNull);
				case BdpType.Int16:
					return BdpiSeries.CmdSetParameterInt16(CommHandle, 
													uParamNumber,
													uChildPos,
													eParamDir,
													uType, 
													subType,
													lMaxPrecision, 
													lMaxScale,
													Length, 
													Convert.ToInt16(Value),
													bIsNull);
				case BdpType.Int32:
					return BdpiSeries.CmdSetParameterInt32(CommHandle, 
													uParamNumber,
													uChildPos,
													eParamDir,
													uType, 
													subType,
													lMaxPrecision, 
													lMaxScale,
													Length, 
													Convert.ToInt32(Value),
													bIsNull);
				case BdpType.Int64:
					return BdpiSeries.CmdSetParameterInt64(CommHandle, 
													uParamNumber,
													uChildPos,
													eParamDir,
													uType, 
													subType,
													lMaxPrecision, 
													lMaxScale,
													Length, 
													Convert.ToInt64(Value),
													bIsNull);
				case BdpType.Float:
					return BdpiSeries.CmdSetParameterFloat(CommHandle, 
													uParamNumber,
													uChildPos,
													eParamDir,
													uType, 
													subType,
													lMaxPrecision, 
													lMaxScale,
													Length, 
													Convert.ToSingle(Value),
													bIsNull);
				case BdpType.Double:
					return BdpiSeries.CmdSetParameterDouble(CommHandle, 
													uParamNumber,
													uChildPos,
													eParamDir,
													uType, 
													subType,
													lMaxPrecision, 
													lMaxScale,
													Length, 
													Convert.ToDouble(Value),
													bIsNull);
				// Decimal values are sent in string form through Convert.ToString, matching the
				// native setter that takes text.
				case BdpType.Decimal:
					return BdpiSeries.CmdSetParameterDecimal(CommHandle, 
													uParamNumber,
													uChildPos,
													eParamDir,
													uType, 
													subType,
													lMaxPrecision, 
													lMaxScale,
													Length, 
													Convert.ToString(Value),
													bIsNull);				
				// Any BdpType outside these eight cases throws, naming the unsupported type.
				default: throw new BdpException(String.Format(BdpResources.GetString("InvalidBdpType"), uType.ToString()));
			}			
		}
                                         
		public virtual int GetParameter( short uParamNumber, 
                                         short uChildPos,
                                         ref Object Value, 
                                         ref bool bIsNull )
		{
			// Value must be non-null on entry because its runtime type chooses the native getter;
			// calling GetType on null throws NullReferenceException.
			Type valueType = Value.GetType();
			// Starts at 1 so a runtime type not matched below, for example DateTime, yields a
			// nonzero status and leaves Value and bIsNull unchanged.
			int retVal = 1;
			if (valueType == typeof(string))
				retVal = BdpiSeries.CmdGetParameterString(CommHandle, 
				                            uParamNumber, 
				                            uChildPos,
				                            out Value,
				                            out bIsNull);
			else if (valueType == typeof(short) || valueType == typeof(UInt16))
				retVal = BdpiSeries.CmdGetParameterInt16(CommHandle, 
				                            uParamNumber, 
				                            uChildPos,
				                            out Value,
				                            out bIsNull);
			else if (valueType == typeof(int) || valueType == typeof(UInt32))
				retVal = BdpiSeries.CmdGetParameterInt32(CommHandle, 
				                            uParamNumber, 
				                            uChildPos,
				                            out Value,
				                            out bIsNull);
			else if (valueType == typeof(Int64) || valueType == typeof(UInt64))
				retVal = BdpiSeries.CmdGetParameterInt64(CommHandle, 
				                            uParamNumber, 
				                            uChildPos,
				                            out Value,
				                            out bIsNull);
			else if (valueType == typeof(bool))
				retVal = BdpiSeries.CmdGetParameterBool(CommHandle, 
				                            uParamNumber, 
				                            uChildPos,
				                            out Value,
				                            out bIsNull);
			else if (valueType == typeof(float))
				retVal = BdpiSeries.CmdGetParameterFloat(CommHandle, 
				                            uParamNumber, 
				                            uChildPos,
				                            out Value,
				                            out bIsNull);
			else if (valueType == typeof(double))
				retVal = BdpiSeries.CmdGetParameterDouble(CommHandle, 
				                            uParamNumber, 
				                            uChildPos,
				                            out Value,
				                            out bIsNull);
			else if (valueType == typeof(decimal))
				retVal = BdpiSeries.CmdGetParameterDecimal(CommHandle, 
				                            uParamNumber, 
				                            uChildPos,
				                            out Value,
				                            out bIsNull);
			return retVal;
		}
		
		public virtual int Close()
		{
			const int iRetOk=0;
			return iRetOk;
		}
		
		public virtual int Release()
		{
			const int iRetOk=0;
			return iRetOk;
		}
	}
}
