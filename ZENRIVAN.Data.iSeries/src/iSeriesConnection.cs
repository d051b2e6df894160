/*
 * Provides the connection side of the driver: a connection-string class holding the provider's
 * option defaults, and a connection class wrapping one native connection handle. The connection
 * string stores every option as text in the base class's OptionsDictionary and converts numeric
 * and boolean options on each read and write. The connection class initialises the native library
 * once across all live instances through a locked static counter, allocates its own handle, and
 * forwards connect, option, transaction and error calls to the native layer. It also keeps two
 * settings of its own, a default schema and a QuoteObjects flag, and passes them to the metadata
 * and resolver objects it creates.
 */
using System;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using Elrevia.Data.Common;
using Elrevia.Data.Schema;

namespace ZENRIVAN.Data.iSeries
{
	[Serializable]
	public class iSeriesConnectionString : BdpConnectionString 
	{
		/// <summary>
		/// Provider name registered with the base class; the keys below are the names under which
		/// each option is stored in OptionsDictionary.
		/// </summary>
		protected const string SProvider = "ISERIES";
		protected const string VendorClientName = "cwbdb.dll";
		protected const string SRole = "Role";
		protected const string SServerCharset = "ServerCharset";
		protected const string STrace = "Trace";
		protected const string STrimChar = "TrimChar";
		protected const string SSysNaming = "SysNaming";
		protected const string SLibs = "Libs";
		protected const string SLimitMD = "limitmd";
		protected const string SLOBThreshold = "lobthreshold";
		protected const string SDescribe = "describe";
		protected const string SSortType = "sorttype";
		protected const string SSortTable = "sorttable";
		protected const string SSortLib = "sortlib";

		public iSeriesConnectionString() : base()
		{
			// Sets the provider and the default for every option through the property setters, so
			// each key is present in OptionsDictionary as a string before any caller reads it.
			SetProvider(SProvider);
			DefaultVendorClient = VendorClientName;
			Database = "*";
			UserName = "";
			Password = "";
			Role = "";
			ServerCharset = "";
			Trace = 0;
			TrimChar = false;
			SysNaming = false;
			Libs = "";
			LimitMD = 300;
			LOBThreshold = 16384;
			Describe = 0;
			SortType = -1;
			SortTable = "";
			SortLib = "";
		}

		[LocalizableCategory("BDPCS.Options"), 
		DefaultValue("")]
		public string Role 
		{
			get 
			{
				return OptionsDictionary[SRole];
			}
			set 
			{
				OptionsDictionary[SRole] = value;
			}
		}

		[LocalizableCategory("BDPCS.Options"), 
		DefaultValue("")]
		public string ServerCharset
		{
			get 
			{
				return OptionsDictionary[SServerCharset];
			}
			set 
			{
				OptionsDictionary[SServerCharset] = value;
			}
		}

		[LocalizableCategory("BDPCS.Options"),
		DefaultValue(0)]
		public int Trace
		{
			get 
			{
				// Numeric options are stored as decimal strings and parsed back on each read; for
				// example setting 300 stores "300" and reading returns 300.
				return Convert.ToInt32(OptionsDictionary[STrace]);
			}
			set 
			{
				OptionsDictionary[STrace] = value.ToString();
			}
		}

		[LocalizableCategory("BDPCS.Options"),
		DefaultValue(false)]
		public bool TrimChar
		{
			get 
			{
				// Booleans are stored via ToString as "True" or "False", which Convert.ToBoolean
				// parses back without regard to case.
				return Convert.ToBoolean(OptionsDictionary[STrimChar]);
			}
			set 
			{
				OptionsDictionary[STrimChar] = value.ToString();
			}
		}

		[LocalizableCategory("BDPCS.Options"),
		DefaultValue(false)]
		public bool SysNaming
		{
			get 
			{
				return Convert.ToBoolean(OptionsDictionary[SSysNaming]);
			}
			set 
			{
				OptionsDictionary[SSysNaming] = value.ToString();
			}
		}

		[LocalizableCategory("BDPCS.Options"),
		DefaultValue("")]
		public string Libs
		{
			get 
			{
				return OptionsDictionary[SLibs];
			}
			set 
			{
				OptionsDictionary[SLibs] = value;
			}
		}

		[LocalizableCategory("BDPCS.Options"),
		DefaultValue(300)]
		public int LimitMD
		{
			get 
			{
				return Convert.ToInt32(OptionsDictionary[SLimitMD]);
			}
			set 
			{
				OptionsDictionary[SLimitMD] = value.ToString();
			}
		}

		[LocalizableCategory("BDPCS.Options"),
		DefaultValue(16384)]
		public int LOBThreshold
		{
			get 
			{
				return Convert.ToInt32(OptionsDictionary[SLOBThreshold]);
			}
			set 
			{
				OptionsDictionary[SLOBThreshold] = value.ToString();
			}
		}

		[LocalizableCategory("BDPCS.Options"),
		DefaultValue(0)]
		public int Describe
		{
			get 
			{
				return Convert.ToInt32(OptionsDictionary[SDescribe]);
			}
			set 
			{
				OptionsDictionary[SDescribe] = value.ToString();
			}
		}



		[LocalizableCategory("BDPCS.Options"),
		DefaultValue(-1)]
		public int SortType
		{
			get 
			{
				return Convert.ToInt32(OptionsDictionary[SSortType]);
			}
			set 
			{
				OptionsDictionary[SSortType] = value.ToString();
			}
		}

		[LocalizableCategory("BDPCS.Options"),
		DefaultValue("")]
		public string SortTable
		{
			get 
			{
				return OptionsDictionary[SSortTable];
			}
			set 
			{
				OptionsDictionary[SSortTable] = value;
			}
		}

		[LocalizableCategory("BDPCS.Options"),
		DefaultValue("")]
		public string SortLib
		{
			get 
			{
				return OptionsDictionary[SSortLib];
			}
			set 
			{
				OptionsDictionary[SSortLib] = value;
			}
		}

		[LocalizableCategory("BDPCS.ProviderSettings"),
		DefaultValue("")]
		public string RealVersion 
		{
			get
			{
				// Always returns this fixed string; there is no setter and nothing in
				// OptionsDictionary backs it.
				return "2.0.0.0";
			}
		}
	}

	public class iSeriesConnection : ISQLConnection
	{

		/// <summary>
		/// Filled by ConAlloc in the constructor and passed to every native connection call,
		/// including ConGetCommand when a command is created from this connection.
		/// </summary>
		public int ConnHandle;
		/// <summary>
		/// Counts live instances so ConInit runs only for the first and ConExit only after the
		/// last; the counter is read and changed only under iDriverLock.
		/// </summary>
		private static short iDriverInit=0;
		private static readonly object iDriverLock = new object();
		private string FSchemaName = "";
		private bool FQuoteObjects = false;
		/// <summary>
		/// Reused 4096-character buffer for connection error text; its Capacity is the length given
		/// to ConGetConnError.
		/// </summary>
		private StringBuilder FErrorText=null;
		
		public iSeriesConnection()
		{
			FErrorText = new StringBuilder(4096);
			// Only the first instance across the process calls ConInit; if ConInit fails the
			// exception leaves the counter at zero so the next instance tries again.
			lock (iDriverLock)
			{
				if (iDriverInit==0)
					if (BdpiSeries.ConInit("cwbdb.dll","")!=0)
						throw new BdpException("BdpiSeries.ConInit failed");
				++iDriverInit;
			}
			// Handle allocation happens outside the lock, since only the shared counter needs it.
			if (BdpiSeries.ConAlloc(out ConnHandle)!=0)
				throw new BdpException("BdpiSeries.ConAlloc failed");
		}

		/// <summary>
		/// Runs on the finalizer thread, so the same lock protects the counter; the
		/// greater-than-zero check keeps it from going negative, and ConExit runs only when the
		/// last counted instance is finalized.
		/// </summary>
		~iSeriesConnection()
		{
			lock (iDriverLock)
			{
				if (iDriverInit>0)
					iDriverInit--;
				if (iDriverInit==0)
					BdpiSeries.ConExit();
			}
			
		}

		/// <summary>
		/// For "Database=X; QuoteObjects=True" the second segment, once trimmed, matches
		/// "QuoteObjects" in its first 12 characters ignoring case and contains "true", so
		/// FQuoteObjects becomes true; nothing here ever sets it back to false.
		/// </summary>
		private void SplitPrivate(String ConnOptions)
		{
			String SBig = ConnOptions;
			char [] splitter = {';'};
			// Use the Split method to isolate each field
			// in a semicolon delimited string.
			String[] SArray;
			SArray = SBig.Split(splitter);
			foreach (String s in SArray)
				if (String.Compare(s.Trim(),0,"QuoteObjects",0,12,true) == 0)
					if (s.ToLower().IndexOf("true")!= -1)
						FQuoteObjects = true;
		}

		public virtual int SetOptions(string ConnOptions)
		{
			// The private scan runs first, then the full string goes to the native side unchanged.
			SplitPrivate(ConnOptions);
			return BdpiSeries.ConSetOptions(ConnHandle, ConnOptions);
		}
		
		public virtual int Connect(String szDatabase, String szUser, String szPasswd, String szHost)
		{
			return BdpiSeries.ConConnect(ConnHandle, szDatabase, szUser, szPasswd);
		}
		
		public virtual int Disconnect()
		{
			return BdpiSeries.ConDisConnect(ConnHandle);
		}
		
		public virtual int FreeConnect()
		{
			return BdpiSeries.ConFree(ConnHandle);
		}
		
		public virtual int ChangeDatabase(string szDatabase, string szUser, 
		                                  string szPasswd, bool bConnected)
		{
			// Starts at 0 so that when bConnected is false the connect step still runs; a failed
			// disconnect skips the connect and returns its status.
			int ret = 0;
			if( bConnected )
				ret = Disconnect();
			if( ret == 0 )
				ret = Connect(szDatabase, szUser, szPasswd, "");
			return ret;
		}
		
		public virtual ISQLCommand GetSQLCommand()
		{
			return new iSeriesCommand(this);
		}
		
		public virtual ISQLMetaData GetMetaData()
		{
			// The new metadata object receives the schema set through SetProperty and the
			// QuoteObjects flag as they stand at this call.
			ISQLMetaData imd = new iSeriesMetaData(this);
			imd.SetProperty(MetaDataProps.OWNERPREFIX,FSchemaName);
			imd.SetProperty(MetaDataProps.QUOTEOBJECTS,FQuoteObjects);
			return imd;
		}
 
		public virtual  ISQLResolver  GetResolver()
		{
			ISQLResolver ires = new iSeriesResolver(this);
			// With QuoteObjects on, the resolver wraps object names in double quotes; otherwise
			// its quote settings are left as the resolver sets them.
			if (FQuoteObjects)
			{
				ires.QuotePrefix = "\"";
				ires.QuoteSuffix = "\"";
			}
			return ires;
		}
		
		/// <summary>
		/// Each transaction call maps to one ConTransact mode, 1 here, 2 for Commit and 5 for
		/// Rollback, all carrying the caller's transaction id.
		/// </summary>
		public virtual int BeginTransaction(int ilTransID, int IsolationLevel)
		{
			return BdpiSeries.ConTransact(ConnHandle,1,ilTransID);
		}
		
		public virtual int Commit(int ilTransID)
		{
			return BdpiSeries.ConTransact(ConnHandle,2,ilTransID);
		}
		
		public virtual int Rollback(int ilTransID)
		{
			return BdpiSeries.ConTransact(ConnHandle,5,ilTransID);
		}
		
		public virtual int GetErrorMessage( ref StringBuilder ErrorMessage )
		{
			int iRetCode = BdpiSeries.ConGetConnError(ConnHandle,FErrorText,FErrorText.Capacity);
			if( iRetCode == 0 ) 
				ErrorMessage.Insert(0, FErrorText.ToString());
			return iRetCode;
		}

		public virtual void SetProperty(ConnectionProps eConnProp, Object Value)
		{
			// Only DEFAULTSCHEMA is stored, and the value must be a string or the cast throws;
			// every other property is ignored.
			if (eConnProp == ConnectionProps.DEFAULTSCHEMA)
				FSchemaName = (string)Value;
		}

		public virtual void GetProperty( ConnectionProps eConnProp,out object Value )
		{
			// Any property other than DEFAULTSCHEMA reads back as null.
			if (eConnProp == ConnectionProps.DEFAULTSCHEMA)
				Value = FSchemaName;
			else 
				Value = null;
				
		}		
                                   
	}
}
