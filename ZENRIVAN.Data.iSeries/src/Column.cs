/*
 * Holds one column's descriptive values in public, mutable fields with no behavior of its own, so
 * callers assign and read them directly after construction.
 */
namespace ZENRIVAN.Data.iSeries
{
	/// <summary>
	/// Summary description for Column.
	/// </summary>
	internal class Column
	{
		/// <summary>
		/// Sets every string to empty and every number to zero, so the name fields are never null
		/// before a caller fills them.
		/// </summary>
		internal Column()
		{
			uColNum = 0;
			szColName = "";
			szColTypeName = "";
			szTblName = "";
			uLogType = 0;
			uLogSubType = 0;
			iLogPrecision = 0;
			iLogScale  = 0; 
			uLogLength = 0; 
			uPhyType = 0;
			iPrecision = 0;
			iScale = 0;
			uOffset = 0;
			uLength = 0;
			uNullOffset = 0;
			uAttribute = 0;
		}  

		public	short	uColNum;
		public	string	szColName;
		public	string	szColTypeName;
		public	string	szTblName;
		public	short	uLogType;
		public	short	uLogSubType;
		public	short	iLogPrecision;
		public	short	iLogScale; 
		public	uint	uLogLength; 
		public	short	uPhyType;
		public	short	iPrecision;
		public	short	iScale;
		public	uint	uOffset;
		/// <summary>
		/// Unlike the uint offset fields, this is a short, so it tops out at 32767.
		/// </summary>
		public	short	uLength;
		public	uint	uNullOffset;
		public	int	uAttribute;
	} 
}
