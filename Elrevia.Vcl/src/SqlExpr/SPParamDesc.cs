/*
 * Holds one parameter's number, name, argument and data types, two unit values and length as
 * public fields that start at their defaults.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.SqlExpr {
	/// <remarks>
	/// SPParamDesc is a class that contains a description of a stored procedure parameter.
	/// </remarks>
	public class SPParamDesc : Object {
		[CLSCompliantAttribute(false), ComVisibleAttribute(false)]
		public class ParamDescMetaclass : DelphiClass {
			/// <summary>
			/// Shared metaclass, whose CreateInstance builds an SPParamDesc with every field at its
			/// default.
			/// </summary>
			public static ParamDescMetaclass Instance = new ParamDescMetaclass();
			public ParamDescMetaclass() {
				FInstanceTypeHandle = typeof(SPParamDesc).TypeHandle;
			}
			static ParamDescMetaclass() {
				// Forces SPParamDesc's static initialisation to run before the metaclass is first
				// used.
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(SPParamDesc).TypeHandle);
			}
			public virtual System.Object CreateInstance() {
				return new SPParamDesc();
			}
		}

		public UInt16 iParamNum = default;
		public String szName = default;
		public TParamType iArgType = default;
		public TFieldType iDataType = default;
		public Int16 iUnits1 = default;
		public Int16 iUnits2 = default;
		public UInt32 iLen = default;
	}
}
