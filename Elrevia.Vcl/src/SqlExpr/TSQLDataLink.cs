/*
 * Forwards data-link notifications to the TCustomSQLDataSet passed to the constructor. Activation
 * and whole-record changes refresh its parameters, and browse-mode checks are passed on, each only
 * while that dataset is active.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.SqlExpr {
	/// <remarks>
	/// TSQLDataLink is an implementation class. Typically, you will not use this class directly;
	/// instead use TCustomSQLDataSet and its descendants.
	/// </remarks>
	public class TSQLDataLink : TDetailDataLink {
		[CLSCompliantAttribute(false), ComVisibleAttribute(false)]
		public class SQLDataLinkMetaclass : Elrevia.Vcl.Db.TDetailDataLink.DetailDataLinkFactory {
			public static SQLDataLinkMetaclass Instance11 = new SQLDataLinkMetaclass();
			public SQLDataLinkMetaclass() {
				FInstanceTypeHandle = typeof(TSQLDataLink).TypeHandle;
				// Chains this metaclass to the TDetailDataLink metaclass as its parent.
				FClassParent = TDetailDataLink.DetailDataLinkFactory.Instance;
			}
			static SQLDataLinkMetaclass() {
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TSQLDataLink).TypeHandle);
			}
			public virtual System.Object CreateInstance(TCustomSQLDataSet ADataSet) {
				return new TSQLDataLink(ADataSet);
			}
		}

		/// <summary>
		/// Set once by the constructor and dereferenced without a null check in every override.
		/// </summary>
		internal TCustomSQLDataSet FSQLDataSet;

		protected internal override void ActiveChanged() {
			if (FSQLDataSet.Active) {
				FSQLDataSet.RefreshParams();
			}
		}

		protected internal override void CheckBrowseMode() {
			if (FSQLDataSet.Active) {
				FSQLDataSet.CheckBrowseMode();
			}
		}

		protected internal override TDataSet GetDetailDataSet() {
			return FSQLDataSet;
		}

		protected internal override void RecordChanged(TField Field) {
			// Only a notification without a field refreshes the parameters; changes reported for a
			// single field are ignored.
			if (Field == null && FSQLDataSet.Active) {
				FSQLDataSet.RefreshParams();
			}
		}

		public TSQLDataLink(TCustomSQLDataSet ADataSet) : base() {
			FSQLDataSet = ADataSet;
		}
	}
}
