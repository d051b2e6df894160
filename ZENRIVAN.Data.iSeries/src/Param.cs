using System;
using Elrevia.Data.Common;

namespace ZENRIVAN.Data.iSeries
{
	#region Param Class
	/// <summary>
	/// Summary description for Param.
	/// 
	/// This is a class just to hold onto a selected set of
	/// variables that we need to use in our param handling
	/// and in some cases easier to work with than DBXValues
	/// directly.
	/// </summary>
	internal class Param
	{
		/// <summary>
		/// Zeroes every field; pData starts as IntPtr.Zero, so nothing is allocated until a caller
		/// sets both pData and ulLength.
		/// </summary>
		internal Param()
		{
			uParamNumber = 0;			// Parameter number for Bind call.
			szName = "";					// Parameter Name
			eParamType = 0;				// Parameter direction
			uLogType = 0;					// DBX Type
			uPhyType = 0;					// iDB2 Physical Type
			uSubType = 0;				// Sub Type
			lMaxPrecision = 0;				// Parameter Precision
			lMaxScale = 0;					// Parameter Scale
			// Must stay IntPtr.Zero whenever ulLength is zero, since the pair describes one
			// allocation.
			pData = IntPtr.Zero;				// Allocated space to hold parameter data.
			ulLength = 0;					// Size of pData allocated space
			iInd = 0;						// Parameter indicator
			// Zero means not bound; the flag is a short, not bool.
			bBound = 0;					// Is the parameter bound to our command?
		}

		public	short					uParamNumber;			// Parameter number for Bind call.
		public	string					szName;					// Parameter Name
		public	BdpParamType	        eParamType;				// Parameter direction
		public	short					uLogType;				// DBX Type
		public	short					uPhyType;				// iDB2 Physical Type
		public	short					uSubType;				// Sub Type
		/// <summary>
		/// Precision and scale are int here, while Column keeps them as short.
		/// </summary>
		public	int					    lMaxPrecision;			// Parameter Precision
		public	int 					lMaxScale;				// Parameter Scale
		public	IntPtr					pData;					// Allocated space to hold parameter data.
		public	uint					ulLength;				// Size of pData allocated space
		public	short					iInd;					// Parameter indicator
		public	short					bBound;					// Is the parameter bound to our command?
	}
	#endregion
}
