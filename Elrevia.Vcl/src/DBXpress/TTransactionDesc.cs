/*
 * Describes a transaction as a packed sequential record, without padding, for marshalling to
 * unmanaged code.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.DBXpress {
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct TTransactionDesc {
		public UInt32 TransactionID;
		public UInt32 GlobalID;
		public TTransIsolationLevel IsolationLevel;
		public UInt32 CustomIsolation;
	};
}
