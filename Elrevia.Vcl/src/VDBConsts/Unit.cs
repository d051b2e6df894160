/*
 * Declares the resource keys for record navigation and editing, and for the remote login caption.
 * Each key follows the pattern namespace, colon, constant name, and is marked TResourceKeyString.
 * Text is obtained by passing the key with this unit's type to bft, as RemoteLoginDialog does with
 * SRemoteLogin.
 */
namespace Elrevia.Vcl.VDBConsts
{
	using static global::System.Runtime.CompilerServices.RuntimeHelpers;
	using Elrevia.Vcl.SysUtils;
	
	
	public class Unit
	{
		
		/// <summary>
		/// The ten keys from SFirstRecord to SRefreshRecord appear in the same order as the names
		/// in DBCtrls' BtnTypeName.
		/// </summary>
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SFirstRecord = @"Elrevia.Vcl.VDBConsts:SFirstRecord";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SPriorRecord = @"Elrevia.Vcl.VDBConsts:SPriorRecord";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SNextRecord = @"Elrevia.Vcl.VDBConsts:SNextRecord";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SLastRecord = @"Elrevia.Vcl.VDBConsts:SLastRecord";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SInsertRecord = @"Elrevia.Vcl.VDBConsts:SInsertRecord";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SDeleteRecord = @"Elrevia.Vcl.VDBConsts:SDeleteRecord";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SEditRecord = @"Elrevia.Vcl.VDBConsts:SEditRecord";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SPostEdit = @"Elrevia.Vcl.VDBConsts:SPostEdit";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SCancelEdit = @"Elrevia.Vcl.VDBConsts:SCancelEdit";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SRefreshRecord = @"Elrevia.Vcl.VDBConsts:SRefreshRecord";
		
		/// <summary>
		/// This key and the two after it are not part of the ten-key run that matches BtnTypeName.
		/// </summary>
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SDeleteRecordQuestion = @"Elrevia.Vcl.VDBConsts:SDeleteRecordQuestion";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SDataSourceFixed = @"Elrevia.Vcl.VDBConsts:SDataSourceFixed";
		
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SPropDefByLookup = @"Elrevia.Vcl.VDBConsts:SPropDefByLookup";
		
		/// <summary>
		/// RemoteLoginDialog passes this key to bft to get its window caption.
		/// </summary>
		[Elrevia.Delphi.System.TResourceKeyString]
		public const string SRemoteLogin = @"Elrevia.Vcl.VDBConsts:SRemoteLogin";
		
		// Unit Elrevia.Vcl.VDBConsts
		static Unit()
		{
			// The Delphi.System constructor is forced before InitializeResourceKeys runs, matching
			// the order used in MidConst.
			RunClassConstructor(typeof(global::Elrevia.Delphi.System.Unit).TypeHandle);
			InitializeResourceKeys();
		}
		public static void InitializeResourceKeys()
		{}
	}
}
