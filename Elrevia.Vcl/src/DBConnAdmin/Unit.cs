/*
 * Makes the static constructors of the units it depends on run in a fixed order, then calls its
 * own initialization hook, which is empty.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.IniFiles;
using Elrevia.Vcl.SqlConst;
using Elrevia.Vcl.SqlExpr;
using Elrevia.Vcl.Db;
using TVarRec = Elrevia.Delphi.System.TVarRec;

namespace Elrevia.Vcl.DBConnAdmin
{
	public class Unit
	{
		/// <summary>
		/// Runs once before this class is first used; each RunClassConstructor call runs that
		/// unit's static constructor only if it has not run yet, so the listed units are set up
		/// first, in this order.
		/// </summary>
		static Unit()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysUtils.Unit).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Classes.Unit).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.IniFiles.Unit).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SqlConst.Unit).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SqlExpr.Unit).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
			// Called last, so any code added to the hook can rely on every unit above already
			// being initialised.
			InitializeDbConnAdmin();
		}
		
		/// <summary>
		/// Empty; since it is a static method, calling it also triggers the static constructor
		/// above first.
		/// </summary>
		public static void InitializeDbConnAdmin()
		{
		} // InitializeDbConnAdmin
	}
}
