/*
 * Adapts a native iSeries cursor, addressed by an integer handle, to the ISQLCursor interface.
 * Column calls take zero-based indices from callers and add one before passing them to BdpiSeries
 * functions, which return an Int32 status where zero means success. Row count, column count, error
 * text and release are delegated to the owning iSeriesCommand instead of the handle. CursorHandle
 * is not assigned here, so the owner sets it before Next or any column read.
 */
using System;
using System.Text;
using Elrevia.Data.Common;

namespace ZENRIVAN.Data.iSeries
{
	public class iSeriesCursor : ISQLCursor
	{
		#region Variables

		/// <summary>
		/// Passed unchanged to every BdpiSeries call, so it has to name the live native cursor
		/// behind the command.
		/// </summary>
		public Int32 CursorHandle;
		iSeriesCommand FiSeriesComm;
		/// <summary>
		/// Shared buffer for GetColumnName, GetColumnTypeName and the String overload of GetString,
		/// so each result is copied out with ToString before the next call overwrites it.
		/// </summary>
		StringBuilder		Fsb;

		#endregion Variables

		public iSeriesCursor( iSeriesCommand iSeriesComm )
		{
			FiSeriesComm = iSeriesComm;
			// The capacity of 4096 set here is what gets passed as the buffer size for column
			// names and type names.
			Fsb = new StringBuilder(4096);
		}

		#region ISqlCursor Implementation

		public virtual Int32 GetRowsAffected( ref Int32 lRowsAffected )
		{
			return FiSeriesComm.GetRowsAffected( ref lRowsAffected );

		}

		public virtual Int32 Next()
		{
			return BdpiSeries.CurNext( CursorHandle);
		}

		public virtual Int32 GetNextResult( out ISQLCursor SQLCur, ref Int16 nResultCols )
		{
			// The out parameter is cleared and -1 returned, so callers see no further result set;
			// nResultCols is left untouched.
			SQLCur = null;
			return -1;
		}

		public virtual Int32 Release()
		{
			// Releasing the cursor closes the whole command rather than just the handle.
			return FiSeriesComm.Close();
		}

		public virtual Int16 GetColumnCount()
		{
			Int16 c = (Int16)FiSeriesComm.GetColCount();
			return c;
		}

		public virtual Int32 GetErrorMessage( ref StringBuilder ErrorMessage )
		{
			return FiSeriesComm.GetErrorMessage( ref ErrorMessage );
		}

		public virtual Int32 GetColumnName( Int16 uCol, ref string szColName )
		{
			Int32 r;
			// For example, uCol 0 asks the native side for column 1. On a nonzero status szColName
			// keeps whatever value the caller passed in.
			r = BdpiSeries.CurGetColumnName( CursorHandle, (Int16)(uCol+1), Fsb, Fsb.Capacity);
			if( r == 0 )
				szColName = Fsb.ToString();
			return r;

		}

		public virtual Int32 GetColumnTypeName( Int16 uCol, ref string szTypeName )
		{
			Int32 r;
			r = BdpiSeries.CurGetColumnTypeName( CursorHandle, (Int16)(uCol+1), Fsb, Fsb.Capacity);
			if( r == 0 )
				szTypeName = Fsb.ToString();
			return r;

		}

		public virtual Int32 GetColumnType( Int16 uCol, ref Int16 uType, ref Int16 uSubType )
		{
			Int32 r;
			// The native call writes uType and uSubType directly through the ref parameters,
			// whatever status it returns.
			r = BdpiSeries.CurGetColumnType(CursorHandle, (Int16)(uCol+1), out uType, out uSubType);

			return r;

		}

		public virtual Int32 GetColumnLength( Int16 uCol, ref Int32 ulLength )
		{
			Int32 r;
			r = BdpiSeries.CurGetColumnLength( CursorHandle, (Int16)(uCol+1), out ulLength);
			return r;

		}

		public virtual Int32 GetIsNull( Int16 uColumn, ref Int32 iInd )
		{
			Int32 r;
			r = BdpiSeries.CurGetIsNull( CursorHandle, (Int16)(uColumn+1), out iInd);
			return r;

		}

		public virtual Int32 GetShort( Int16 uColumn, ref Int16 Data, ref Int32 iInd )
		{
			Int32 r;
			r = BdpiSeries.CurGetInt16( CursorHandle, (Int16)(uColumn+1), out Data, out iInd);
			return r;

		}

		public virtual Int32 GetLong( Int16 uColumn, ref Int32 Data, ref Int32 iInd )
		{
			Int32 r;
			r = BdpiSeries.CurGetInt32( CursorHandle, (Int16)(uColumn+1), out Data, out iInd);
			return r;

		}

		public virtual Int32 GetInt64( Int16 uColumn, ref Int64 Data, ref Int32 iInd )
		{
			Int32 r;
			r = BdpiSeries.CurGetInt64( CursorHandle, (Int16)(uColumn+1), out Data, out iInd);
			return r;

		}
		
		public virtual Int32 GetGuid( Int16 uColumn, ref Guid Data, ref Int32 iInd )
		{
			// not supported
			return 0;
		}

		public virtual Int32 GetDouble( Int16 uColumn, ref Double Data, ref Int32 iInd )
		{
			Int32 r;
			r = BdpiSeries.CurGetDouble( CursorHandle, (Int16)(uColumn+1), out Data, out iInd);
			return r;

		}

		public virtual Int32 GetFloat( Int16 uColumn, ref Single Data, ref Int32 iInd )
		{
			Int32 r;
			r = BdpiSeries.CurGetFloat( CursorHandle, (Int16)(uColumn+1), out Data, out iInd);
			return r;

		}

		public virtual Int32 GetString( Int16 uColumn, ref StringBuilder Data, ref Int32 iInd )
		{
			Int32 r;
			// This overload fills the caller's own builder, so no copy is made, unlike the String
			// overload below.
			r = BdpiSeries.CurGetString( CursorHandle, (Int16)(uColumn+1), Data, out iInd);
			return r;

		}

		public Int32 GetString( Int16 uColumn, ref String Data, ref Int32 iInd )
		{
			Int32 r;
			// Reads into the shared Fsb and assigns Data only when the status is zero.
			r = BdpiSeries.CurGetString( CursorHandle, (Int16)(uColumn+1), Fsb, out iInd);
			if( r == 0 )
				Data = Fsb.ToString();
			return r;

		}

		public Int32 GetByte( Int16 uColumn, ref Byte Data, ref Int32 iInd )
		{
			return 0;
		}

		public Int32 GetChar( Int16 uColumn, ref Char Data, ref Int32 iInd )
		{
			return 0;
		}

		public virtual Int32 GetDecimalAsString( Int16 uColumn, StringBuilder Data, ref Int32 iInd )
		{
			Int32 r;
			// The decimal's text is written into the caller's builder, and iInd receives the
			// native null indicator.
			r = BdpiSeries.CurGetDecimalAsString( CursorHandle, (Int16)(uColumn+1), Data, out iInd);
			return r;

		}

		public virtual Int32 GetTimeStamp( Int16 uColumn, ref DateTime Data, ref Int32 iInd )
		{
			Int32 r = 0;
			return r;

		}

		public virtual Int32 GetBlobSize( Int16 uColumn, ref Int64 lBlobSize, ref Int32 iInd )
		{
            Int32 r = 0;
			return r;

		}

		public virtual Int32 GetBlob( Int16 uColumn, ref Byte[] buffer, ref Int32 iInd, Int32 iLength )
		{
            Int32 r = 0;
			return r;

		}

		public virtual Int32 GetVarBytes( Int16  uColumn, ref Byte[] buffer, ref Int32 iInd, Int32 iLength )
		{
			Int32 r = 0;
			return r;

		}

		public void GetProperty(CursorProps eCurProp, out object Value)
		{
			Value = null;
			// Only CUR_CACHED yields a value (true), and every other property yields null.
			if( eCurProp == CursorProps.CUR_CACHED )
				Value = true;

		}

		/// <summary>
		/// Every property and value is ignored.
		/// </summary>
		public virtual void SetProperty(CursorProps eCurProp, object Value)
		{
		}
		#endregion ISqlCursor Implementation

	}
}
