/*
 * Groups a schema type with object name, pattern and package name strings, with the layout left to
 * the runtime.
 */
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.SqlExpr {
	[StructLayout(LayoutKind.Auto)]
	public struct TSQLSchemaInfo {
		public TSchemaType FType;
		public string ObjectName;
		public string Pattern;
		public string PackageName;
	};
}
