/*
 * Holds the string keys under which the database layer's messages are looked up, each paired with
 * a matching TResourceKeyString attribute. None of the message text is produced here. The class
 * holds only constants, a static constructor and an empty hook. The static constructor makes sure
 * the System unit is initialised and then calls that hook.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using TVarRec = Elrevia.Delphi.System.TVarRec;
namespace Elrevia.Vcl.SqlConst
{
	/// <summary>
	/// Holds the lookup keys for the localised messages of the database access layer. Each
	/// constant's value equals the key in its TResourceKeyString attribute, always as
	/// "Elrevia.Vcl.SqlConst:" plus the constant's own name. A new entry must keep the value and
	/// the attribute the same, or the key used to look up the text will not match the one
	/// registered for it.
	/// </summary>
	public class Unit
	{
		/// <summary>
		/// These are const fields, so C# copies each value into every assembly that reads it at
		/// compile time. Changing a key's value therefore means rebuilding those callers as well as
		/// registering the text under the new key.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SLoginError")]
		public const string SLoginError = "Elrevia.Vcl.SqlConst:SLoginError";

		[TResourceKeyString("Elrevia.Vcl.SqlConst:SMonitorActive")]
		public const string SMonitorActive = "Elrevia.Vcl.SqlConst:SMonitorActive";

		[TResourceKeyString("Elrevia.Vcl.SqlConst:SDatabaseOpen")]
		public const string SDatabaseOpen = "Elrevia.Vcl.SqlConst:SDatabaseOpen";

		[TResourceKeyString("Elrevia.Vcl.SqlConst:SDatabaseClosed")]
		public const string SDatabaseClosed = "Elrevia.Vcl.SqlConst:SDatabaseClosed";

		/// <summary>
		/// SMissingSQLConnection and SConnectionNameMissing are separate keys with separate text. A
		/// new entry reusing an existing name will not compile, which keeps names, and so keys,
		/// unique within the class.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SMissingSQLConnection")]
		public const string SMissingSQLConnection = "Elrevia.Vcl.SqlConst:SMissingSQLConnection";
		
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SConnectionNameMissing")]
		public const string SConnectionNameMissing = "Elrevia.Vcl.SqlConst:SConnectionNameMissing";
		
		/// <summary>
		/// SEmptySQLStatement and SNoSqlStatement differ in more than letter case, so each needs
		/// its own registered text.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SEmptySQLStatement")]
		public const string SEmptySQLStatement = "Elrevia.Vcl.SqlConst:SEmptySQLStatement";
		
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SNoParameterValue")]
		public const string SNoParameterValue = "Elrevia.Vcl.SqlConst:SNoParameterValue";
		
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SNoSqlStatement")]
		public const string SNoSqlStatement = "Elrevia.Vcl.SqlConst:SNoSqlStatement";
		
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SMissingDataBaseName")]
		public const string SMissingDataBaseName = "Elrevia.Vcl.SqlConst:SMissingDataBaseName";

		[TResourceKeyString("Elrevia.Vcl.SqlConst:SMissingDriverName")]
		public const string SMissingDriverName = "Elrevia.Vcl.SqlConst:SMissingDriverName";
		
		/// <summary>
		/// Worked example of the pattern: the name SPrepareError gives both the value and the
		/// attribute key "Elrevia.Vcl.SqlConst:SPrepareError", which is the namespace, a colon,
		/// then the name.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SPrepareError")]
		public const string SPrepareError = "Elrevia.Vcl.SqlConst:SPrepareError";

		[TResourceKeyString("Elrevia.Vcl.SqlConst:SObjectNameError")]
		public const string SObjectNameError = "Elrevia.Vcl.SqlConst:SObjectNameError";

		[TResourceKeyString("Elrevia.Vcl.SqlConst:SSQLDataSetOpen")]
		public const string SSQLDataSetOpen = "Elrevia.Vcl.SqlConst:SSQLDataSetOpen";

		[TResourceKeyString("Elrevia.Vcl.SqlConst:SNoActiveTrans")]
		public const string SNoActiveTrans = "Elrevia.Vcl.SqlConst:SNoActiveTrans";

		[TResourceKeyString("Elrevia.Vcl.SqlConst:SActiveTrans")]
		public const string SActiveTrans = "Elrevia.Vcl.SqlConst:SActiveTrans";

		/// <summary>
		/// C# gives no meaning to the order in which const fields are declared, so entries can be
		/// grouped or moved without changing any key.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SDllLoadError")]
		public const string SDllLoadError = "Elrevia.Vcl.SqlConst:SDllLoadError";
		
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SMissingDLLName")]
		public const string SMissingDLLName = "Elrevia.Vcl.SqlConst:SMissingDLLName";

		[TResourceKeyString("Elrevia.Vcl.SqlConst:SMissingDriverRegFile")]
		public const string SMissingDriverRegFile = "Elrevia.Vcl.SqlConst:SMissingDriverRegFile";
		
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SNoCursor")]
		public const string SNoCursor = "Elrevia.Vcl.SqlConst:SNoCursor";

		[TResourceKeyString("Elrevia.Vcl.SqlConst:SErrorMappingError")]
		public const string SErrorMappingError = "Elrevia.Vcl.SqlConst:SErrorMappingError";
		
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SStoredProcsNotSupported")]
		public const string SStoredProcsNotSupported = "Elrevia.Vcl.SqlConst:SStoredProcsNotSupported";
		
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SPackagesNotSupported")]
		public const string SPackagesNotSupported = "Elrevia.Vcl.SqlConst:SPackagesNotSupported";

		//DBX error code resourcestrings
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SDBXUNKNOWNERROR")]
		public const string SDBXUNKNOWNERROR = "Elrevia.Vcl.SqlConst:SDBXUNKNOWNERROR";
		/// <summary>
		/// In this group the names are written in capitals, and each key copies those capitals
		/// exactly; for example SNOERROR gives "Elrevia.Vcl.SqlConst:SNOERROR".
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SNOERROR")]
		public const string SNOERROR = "Elrevia.Vcl.SqlConst:SNOERROR";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SWARNING")]
		public const string SWARNING = "Elrevia.Vcl.SqlConst:SWARNING";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SNOMEMORY")]
		public const string SNOMEMORY = "Elrevia.Vcl.SqlConst:SNOMEMORY";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SINVALIDFLDTYPE")]
		public const string SINVALIDFLDTYPE = "Elrevia.Vcl.SqlConst:SINVALIDFLDTYPE";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SINVALIDHNDL")]
		public const string SINVALIDHNDL = "Elrevia.Vcl.SqlConst:SINVALIDHNDL";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SNOTSUPPORTED")]
		public const string SNOTSUPPORTED = "Elrevia.Vcl.SqlConst:SNOTSUPPORTED";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SINVALIDTIME")]
		public const string SINVALIDTIME = "Elrevia.Vcl.SqlConst:SINVALIDTIME";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SINVALIDXLATION")]
		public const string SINVALIDXLATION = "Elrevia.Vcl.SqlConst:SINVALIDXLATION";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SOUTOFRANGE")]
		public const string SOUTOFRANGE = "Elrevia.Vcl.SqlConst:SOUTOFRANGE";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SINVALIDPARAM")]
		public const string SINVALIDPARAM = "Elrevia.Vcl.SqlConst:SINVALIDPARAM";
		/// <summary>
		/// There are no blank lines between these pairs, yet each attribute still applies only to
		/// the field declared directly below it.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SEOF")]
		public const string SEOF = "Elrevia.Vcl.SqlConst:SEOF";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SSQLPARAMNOTSET")]
		public const string SSQLPARAMNOTSET = "Elrevia.Vcl.SqlConst:SSQLPARAMNOTSET";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SINVALIDUSRPASS")]
		public const string SINVALIDUSRPASS = "Elrevia.Vcl.SqlConst:SINVALIDUSRPASS";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SINVALIDPRECISION")]
		public const string SINVALIDPRECISION = "Elrevia.Vcl.SqlConst:SINVALIDPRECISION";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SINVALIDLEN")]
		public const string SINVALIDLEN = "Elrevia.Vcl.SqlConst:SINVALIDLEN";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SINVALIDXISOLEVEL")]
		public const string SINVALIDXISOLEVEL = "Elrevia.Vcl.SqlConst:SINVALIDXISOLEVEL";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SINVALIDTXNID")]
		public const string SINVALIDTXNID = "Elrevia.Vcl.SqlConst:SINVALIDTXNID";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SDUPLICATETXNID")]
		public const string SDUPLICATETXNID = "Elrevia.Vcl.SqlConst:SDUPLICATETXNID";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SDRIVERRESTRICTED")]
		public const string SDRIVERRESTRICTED = "Elrevia.Vcl.SqlConst:SDRIVERRESTRICTED";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SLOCALTRANSACTIVE")]
		public const string SLOCALTRANSACTIVE = "Elrevia.Vcl.SqlConst:SLOCALTRANSACTIVE";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SMULTIPLETRANSNOTENABLED")]
		public const string SMULTIPLETRANSNOTENABLED = "Elrevia.Vcl.SqlConst:SMULTIPLETRANSNOTENABLED";
		/// <summary>
		/// SCONNECTIONFAILED and SDRIVERINITFAILED follow the same capitalised form, and their keys
		/// keep it unchanged.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SCONNECTIONFAILED")]
		public const string SCONNECTIONFAILED = "Elrevia.Vcl.SqlConst:SCONNECTIONFAILED";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SDRIVERINITFAILED")]
		public const string SDRIVERINITFAILED = "Elrevia.Vcl.SqlConst:SDRIVERINITFAILED";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SOPTLOCKFAILED")]
		public const string SOPTLOCKFAILED = "Elrevia.Vcl.SqlConst:SOPTLOCKFAILED";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SINVALIDREF")]
		public const string SINVALIDREF = "Elrevia.Vcl.SqlConst:SINVALIDREF";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SNOTABLE")]
		public const string SNOTABLE = "Elrevia.Vcl.SqlConst:SNOTABLE";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SNODATA")]
		public const string SNODATA = "Elrevia.Vcl.SqlConst:SNODATA";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SSQLERROR")]
		public const string SSQLERROR = "Elrevia.Vcl.SqlConst:SSQLERROR";
		/// <summary>
		/// SDBXError and SSQLServerError sit in the capitalised group but use mixed case, and their
		/// keys carry that mixed case exactly as written.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SDBXError")]
		public const string SDBXError = "Elrevia.Vcl.SqlConst:SDBXError";
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SSQLServerError")]
		public const string SSQLServerError = "Elrevia.Vcl.SqlConst:SSQLServerError";
		
		/// <summary>
		/// The entries after the error-code group return to the mixed-case naming of the first
		/// group, with the same namespace prefix.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SDriverNotInConfigFile")]
		public const string SDriverNotInConfigFile = "Elrevia.Vcl.SqlConst:SDriverNotInConfigFile";
		
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SObjectTypenameRequired")]
		public const string SObjectTypenameRequired = "Elrevia.Vcl.SqlConst:SObjectTypenameRequired";

		/// <summary>
		/// This is the last key declared; a new entry with its attribute can follow it, ahead of
		/// the static constructor.
		/// </summary>
		[TResourceKeyString("Elrevia.Vcl.SqlConst:SCannotCreateFile")]
		public const string SCannotCreateFile = "Elrevia.Vcl.SqlConst:SCannotCreateFile";

		/// <summary>
		/// Runs once, before the first access to a static member that is not a constant. Reading a
		/// const field does not trigger it, because the value is already compiled into the caller.
		/// </summary>
		static Unit()
		{
			// Runs the System unit's static constructor first if it has not run yet, so that
			// unit's setup comes before this class's hook.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
			// Called only after the dependency above is initialised, so code placed in the hook
			// can rely on that unit.
			InitializeSqlConst();
		}
		
		/// <summary>
		/// Empty hook. Calling it is one way to force the static constructor above to run, since
		/// reading the constants alone does not.
		/// </summary>
		public static void InitializeSqlConst()
		{
		} // InitializeSqlConst
	}
}
