/*
 * Declares string resource keys, each marked TResourceKeyString. Every key is the namespace, a
 * colon and the constant's own name. A key is resolved to its text by passing it with its unit
 * type to bft, as RemoteLoginDialog does with a VDBConsts key. The static constructor forces
 * Delphi.System's class constructor and then calls InitializeMidasResourceKeys.
 */
namespace Elrevia.Vcl.MidConst
{
	using static global::System.Runtime.CompilerServices.RuntimeHelpers;
	using Elrevia.Vcl.SysUtils;
	
	
	public class Unit
	{
		
		/// <summary>
		/// These are const fields, so C# copies each value into the code that uses it; after
		/// changing a key string, every assembly that references it has to be rebuilt, or it keeps
		/// the old key.
		/// </summary>
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SNoDataProvider = @"Elrevia.Vcl.MidConst:SNoDataProvider";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SInvalidDataPacket = @"Elrevia.Vcl.MidConst:SInvalidDataPacket";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SRefreshError = @"Elrevia.Vcl.MidConst:SRefreshError";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SAggsNoSuchLevel = @"Elrevia.Vcl.MidConst:SAggsNoSuchLevel";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SNoCircularReference = @"Elrevia.Vcl.MidConst:SNoCircularReference";
		
		/// <summary>
		/// When adding a key, keep the part after the colon equal to the constant name, as every
		/// key here does.
		/// </summary>
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SErrorLoadingMidas = @"Elrevia.Vcl.MidConst:SErrorLoadingMidas";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SCannotCreateDataSet = @"Elrevia.Vcl.MidConst:SCannotCreateDataSet";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SNoConnectToBroker = @"Elrevia.Vcl.MidConst:SNoConnectToBroker";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SNoParentConnection = @"Elrevia.Vcl.MidConst:SNoParentConnection";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SInvalidResponse = @"Elrevia.Vcl.MidConst:SInvalidResponse";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string STooManyRecordsModified = @"Elrevia.Vcl.MidConst:STooManyRecordsModified";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SInvalidOptParamType = @"Elrevia.Vcl.MidConst:SInvalidOptParamType";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SMissingDataSet = @"Elrevia.Vcl.MidConst:SMissingDataSet";
		
		/// <summary>
		/// The keys from here down to SFieldConstFail cover constraint and key failures; each one
		/// is a separate key, so text for one can change without affecting the others.
		/// </summary>
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SConstraintFailed = @"Elrevia.Vcl.MidConst:SConstraintFailed";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SField = @"Elrevia.Vcl.MidConst:SField";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SReadOnlyProvider = @"Elrevia.Vcl.MidConst:SReadOnlyProvider";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SNoKeySpecified = @"Elrevia.Vcl.MidConst:SNoKeySpecified";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SFieldNameTooLong = @"Elrevia.Vcl.MidConst:SFieldNameTooLong";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SNoDataSets = @"Elrevia.Vcl.MidConst:SNoDataSets";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SRecConstFail = @"Elrevia.Vcl.MidConst:SRecConstFail";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SFieldConstFail = @"Elrevia.Vcl.MidConst:SFieldConstFail";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SDefExprFail = @"Elrevia.Vcl.MidConst:SDefExprFail";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SArrayElementError = @"Elrevia.Vcl.MidConst:SArrayElementError";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SNoTableName = @"Elrevia.Vcl.MidConst:SNoTableName";
		
		/// <summary>
		/// The three no-edits, no-deletes and no-inserts keys are distinct constants, so each kind
		/// of change can be reported with its own text.
		/// </summary>
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SNoEditsAllowed = @"Elrevia.Vcl.MidConst:SNoEditsAllowed";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SNoDeletesAllowed = @"Elrevia.Vcl.MidConst:SNoDeletesAllowed";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SNoInsertsAllowed = @"Elrevia.Vcl.MidConst:SNoInsertsAllowed";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SCannotChangeCommandText = @"Elrevia.Vcl.MidConst:SCannotChangeCommandText";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SConnectionMissing = @"Elrevia.Vcl.MidConst:SConnectionMissing";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SNoCircularConnection = @"Elrevia.Vcl.MidConst:SNoCircularConnection";
		
		// Unit Elrevia.Vcl.MidConst
		static Unit()
		{
			// Delphi.System's class constructor must run first, because bft, which resolves these
			// keys, lives in that unit.
			RunClassConstructor(typeof(global::Elrevia.Delphi.System.Unit).TypeHandle);
			InitializeMidasResourceKeys();
		}
		public static void InitializeMidasResourceKeys()
		{}
	}
}
