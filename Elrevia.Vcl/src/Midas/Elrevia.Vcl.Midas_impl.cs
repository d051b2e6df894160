/*
 * The static constructor records the library identifier and forces the System, Variants and DSIntf
 * units to initialise first, so the DSIntf lock and exit handler exist. It then calls
 * InitializeMidas, whose body has no statements.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl;
using Elrevia.Vcl.ActiveX;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBCommon;
using Elrevia.Vcl.DSIntf;
using Elrevia.Vcl.MidConst;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Variants;

namespace Elrevia.Vcl.Midas
{
	public class Unit
	{
		public static readonly string LIBID_Midas;
		static Unit()
		{
LIBID_Midas = "83F57D68-CA9A-11D2-9088-00C04FA35CFA";
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Variants.Unit).TypeHandle);
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DSIntf.Unit).TypeHandle);
InitializeMidas();
		}
		
		public static void InitializeMidas()
		{
		}
	} // Unit
} // Elrevia.Vcl.Midas
