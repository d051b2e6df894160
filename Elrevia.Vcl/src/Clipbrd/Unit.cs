/*
 * Registers two named clipboard formats and keeps their ids, plus a TClipboard reference, in
 * static fields. The static constructor first forces the class constructors of the units this one
 * depends on. It then passes Finalization to bhn and calls RegisterClipboardFormats, which fills
 * CF_PICTURE and CF_COMPONENT and resets FClipboard to null.
 */
namespace Elrevia.Vcl.Clipbrd
{
	using global::System;
	using static global::System.Runtime.CompilerServices.RuntimeHelpers;
	using Elrevia.Delphi.System;
	using Elrevia.Vcl.Classes;
	using Elrevia.Vcl.Consts;
	using Elrevia.Vcl.Controls;
	using Elrevia.Vcl.Dialogs;
	using Elrevia.Vcl.Forms;
	using Elrevia.Vcl.Graphics;
	using Elrevia.Vcl.Menus;
	using Elrevia.Vcl.Messages;
	using Elrevia.Vcl.StdCtrls;
	using Elrevia.Vcl.SysUtils;
	using Elrevia.Vcl.Themes;
	using Elrevia.Vcl.WinUtils;
	using Elrevia.Vcl.Windows;
	
	
	public class Unit
	{
		/// <summary>
		/// Set from the id that RegisterClipboardFormat returns for its name; registering the same
		/// name again returns the same id, so every process that registers this name gets this
		/// value.
		/// </summary>
		public static ushort CF_PICTURE;
		public static ushort CF_COMPONENT;
		internal static TClipboard FClipboard;
		public static void Finalization()
		{
			try
			{
				FClipboard.Free();
			}
			finally
			{}
		}
		
		// Unit Elrevia.Vcl.Clipbrd
		static Unit()
		{
			// Forces each listed unit's static constructor to run before this one continues, so
			// their static state is ready before bhn and RegisterClipboardFormats use it;
			// RunClassConstructor does nothing for a type whose constructor has already run.
			RunClassConstructor(typeof(global::Elrevia.Delphi.System.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Windows.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Messages.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Classes.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Graphics.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.SysUtils.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Forms.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Consts.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.WinUtils.Unit).TypeHandle);
			// Finalization is wrapped in a _FinalizeHandler and handed to bhn before the formats
			// are registered.
			global::Elrevia.Delphi.System.Unit.bhn(new global::Elrevia.Delphi.System._FinalizeHandler(Finalization));
			RegisterClipboardFormats();
		}
		public static void RegisterClipboardFormats()
		{
			// The cast to ushort keeps only the low 16 bits of the returned id.
			CF_PICTURE = (ushort)global::Elrevia.Vcl.Windows.Unit.RegisterClipboardFormat("Delphi Picture");
			CF_COMPONENT = (ushort)global::Elrevia.Vcl.Windows.Unit.RegisterClipboardFormat("Delphi Component");
			FClipboard = null;
		}
	}
}
