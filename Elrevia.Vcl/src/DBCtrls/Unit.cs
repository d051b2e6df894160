/*
 * Helpers for data-aware controls. They decide whether a field's alignment may be mirrored for
 * right-to-left layouts and compare variants without letting an exception escape.
 * OkToChangeFieldAlignment is the rule that DBUseRightToLeftAlignment applies, together with the
 * locale and the control's BiDiMode. The static constructor forces the static constructors of
 * every listed unit, including Db, Clipbrd and the login and password dialog units, and then
 * installs one shared screen-and-application object in the Db unit.
 */
namespace Elrevia.Vcl.DBCtrls
{
	using global::System;
	using static global::System.Runtime.CompilerServices.RuntimeHelpers;
	using Elrevia.Delphi.System;
	using Elrevia.Vcl.Buttons;
	using Elrevia.Vcl.Classes;
	using Elrevia.Vcl.Clipbrd;
	using Elrevia.Vcl.Contnrs;
	using Elrevia.Vcl.ComCtrls;
	using Elrevia.Vcl.Controls;
	using Elrevia.Vcl.DBConsts;
	using Elrevia.Vcl.DBLogDlg;
	using Elrevia.Vcl.DBPWDlg;
	using Elrevia.Vcl.Db;
	using Elrevia.Vcl.Dialogs;
	using Elrevia.Vcl.ExtCtrls;
	using Elrevia.Vcl.Forms;
	using Elrevia.Vcl.Graphics;
	using Elrevia.Vcl.Mask;
	using Elrevia.Vcl.Math;
	using Elrevia.Vcl.Menus;
	using Elrevia.Vcl.Messages;
	using Elrevia.Vcl.StdCtrls;
	using Elrevia.Vcl.SysUtils;
	using Elrevia.Vcl.Themes;
	using Elrevia.Vcl.Types;
	using Elrevia.Vcl.VDBConsts;
	using Elrevia.Vcl.Variants;
	using Elrevia.Vcl.WinUtils;
	using Elrevia.Vcl.Windows;
	
	
	public class Unit
	{
		/// <summary>
		/// Ten names, in the order FIRST, PRIOR, NEXT, LAST, INSERT, DELETE, EDIT, POST, CANCEL,
		/// REFRESH, which matches the order of the first ten keys in VDBConsts.
		/// </summary>
		internal static string[] BtnTypeName = new string[] { "FIRST", "PRIOR", "NEXT", "LAST", "INSERT", "DELETE", "EDIT", "POST", "CANCEL", "REFRESH"};
		internal static int SearchTickCount = 0;
		
		/// <summary>
		/// Returns false for field types whose alignment must stay as it is, and true otherwise;
		/// the Alignment argument is looked at only when there is no field.
		/// </summary>
		public static bool OkToChangeFieldAlignment(TField AField, TAlignment Alignment)
		{
			bool Result = false;
			if(AField != null)
			{
				var DataType = AField.DataType;
				// Blocked types are the enum range ftSmallint through ftDateTime except ftBoolean,
				// plus ftAutoInc and ftFMTBcd; this depends on the declared order of TFieldType,
				// so reordering that enum changes the result.
				Result = !((DataType >= TFieldType.ftSmallint && DataType <= TFieldType.ftDateTime && DataType != TFieldType.ftBoolean) || DataType == TFieldType.ftAutoInc || DataType == TFieldType.ftFMTBcd);
			}
			else
			{
				// With no field, only centred text is blocked: taCenter gives false, and
				// taLeftJustify gives true.
				Result = !(Alignment == TAlignment.taCenter);
			}
			return Result;
		}
		
		/// <summary>
		/// True only when the locale is Middle Eastern, the control is bdRightToLeft, and
		/// OkToChangeFieldAlignment allows the field.
		/// </summary>
		public static bool DBUseRightToLeftAlignment(TControl AControl, TField AField)
		{
			TAlignment Alignment = default(TAlignment);
			bool Result = false;
			if(AField != null)
			{
				Alignment = AField.Alignment;
			}
			else
			{
				// With a null field this gives taLeftJustify, so OkToChangeFieldAlignment returns
				// true and the result depends only on the locale and BiDiMode.
				Alignment = TAlignment.taLeftJustify;
			}
			// The && chain stops at the first false term, so AControl is dereferenced only when
			// SysLocale.MiddleEast is true.
			Result = global::Elrevia.Vcl.SysUtils.Unit.SysLocale.MiddleEast && (AControl.BiDiMode == TBiDiMode.bdRightToLeft) && OkToChangeFieldAlignment(AField, Alignment);
			return Result;
		}
		
		/// <summary>
		/// Any exception from the variant comparison is caught, and the method then returns false,
		/// so values that cannot be compared are treated as unequal.
		/// </summary>
		internal static bool VarEquals([Variant] object V1, [Variant] object V2)
		{
			bool Result = false;
			try
			{
				Result = VariantHelper.op_Equality(V1, V2);
			}
			catch(global::System.Exception E)
			{
				// A non-Exception object thrown from other code arrives wrapped in
				// RuntimeWrappedException; it is unwrapped so that bfr receives the thrown object
				// itself.
				object e2 = (E is global::System.Runtime.CompilerServices.RuntimeWrappedException) ? (E as global::System.Runtime.CompilerServices.RuntimeWrappedException).WrappedException : E;
				global::Elrevia.Delphi.System.Unit.bfr = e2;
				// bfr holds the caught object only for the moment between these two assignments
				// and is left null afterwards.
				global::Elrevia.Delphi.System.Unit.bfr = null;
			}
			return Result;
		}
		
		// Unit Elrevia.Vcl.DBCtrls
		static Unit()
		{
			// The dependency units are initialized in this listed order, before the screen object
			// is created.
			RunClassConstructor(typeof(global::Elrevia.Delphi.System.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Windows.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Messages.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Contnrs.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Variants.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.SysUtils.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Classes.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Controls.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Forms.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Graphics.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Menus.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.StdCtrls.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.ExtCtrls.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Mask.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Buttons.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.ComCtrls.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Db.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.WinUtils.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Math.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Types.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.DBConsts.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.VDBConsts.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.DBLogDlg.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.DBPWDlg.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Clipbrd.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Dialogs.Unit).TypeHandle);
			RunClassConstructor(typeof(global::Elrevia.Vcl.Themes.Unit).TypeHandle);
			InitializeScreenAndApplication();
		}
		public static void InitializeScreenAndApplication()
		{
			// A single TVCLScreenApplication instance is exposed through the IDBScreen interface.
			global::Elrevia.Vcl.Db.Unit.DBScreen = new TVCLScreenApplication() as IDBScreen;
			// DBApplication refers to that same object; because it uses an as-cast, it becomes
			// null if the object does not implement IDBApplication.
			global::Elrevia.Vcl.Db.Unit.DBApplication = global::Elrevia.Vcl.Db.Unit.DBScreen as IDBApplication;
		}
	}
}
