/*
 * Publishes the client dataset for placement on a form. TClientDataSet has no state of its own. It
 * redeclares properties and events of TCustomClientDataSet with new, and each forwards to the base
 * member, so reading, writing or subscribing through either type reaches the same state and
 * setters. The nested TClientDataSetClass is its class reference: a static instance, parented to
 * TCustomClientDataSetClass.Metaclass, that builds TClientDataSet objects from an owner.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.DBClient {
	/// <summary>
	/// The client dataset as it is placed on a form: TCustomClientDataSet with its properties and
	/// events published.
	/// </summary>
	public class TClientDataSet : TCustomClientDataSet {
		/// <summary>
		/// Class reference for TClientDataSet, hidden from COM; code that works with a
		/// TCustomClientDataSetClass can get a TClientDataSet through the CreateInstance override
		/// without naming the type.
		/// </summary>
		[ComVisible(false)]
		public class TClientDataSetClass : TCustomClientDataSetClass {
			/// <summary>
			/// The instance the static constructor makes.
			/// </summary>
			public static TClientDataSetClass ClientDataSetMetaclass;

			/// <summary>
			/// FInstanceTypeHandle names the type the metaclass creates; reading
			/// TCustomClientDataSetClass.Metaclass for FClassParent makes that class's static
			/// initialization run before the parent is stored.
			/// </summary>
			public TClientDataSetClass() {
				FInstanceTypeHandle = typeof(TClientDataSet).TypeHandle;
				FClassParent = TCustomClientDataSetClass.Metaclass;
			}

			/// <summary>
			/// Runs once, on the first use of TClientDataSetClass: it builds
			/// ClientDataSetMetaclass, then forces TClientDataSet's own type initializer, so both
			/// are in place when the metaclass is used.
			/// </summary>
			static TClientDataSetClass() {
				ClientDataSetMetaclass = new TClientDataSetClass();
				RuntimeHelpers.RunClassConstructor(typeof(TClientDataSet).TypeHandle);
			}

			/// <summary>
			/// The owner is passed straight on to the TCustomClientDataSet constructor through the
			/// constructor below.
			/// </summary>
			public override object CreateInstance(Component AOwner) { return new TClientDataSet(AOwner); }
		}

		/// <summary>
		/// The body is empty: every step of construction is TCustomClientDataSet's.
		/// </summary>
		public TClientDataSet(Component AOwner) : base(AOwner) { }

		/// <summary>
		/// Each property hides the base one with new but reads and writes the base member, so the
		/// base getter and setter logic runs unchanged, and a caller holding a TCustomClientDataSet
		/// reference sees the same value.
		/// </summary>
		public new bool Active { get { return base.Active; } set { base.Active = value; } }
		public new TAggregates Aggregates { get { return base.Aggregates; } set { base.Aggregates = value; } }
		public new bool AggregatesActive { get { return base.AggregatesActive; } set { base.AggregatesActive = value; } }
		public new bool AutoCalcFields { get { return base.AutoCalcFields; } set { base.AutoCalcFields = value; } }
		public new string CommandText { get { return base.CommandText; } set { base.CommandText = value; } }
		public new TCheckConstraints Constraints { get { return base.Constraints; } set { base.Constraints = value; } }
		public new TDataSetField DataSetField { get { return base.DataSetField; } set { base.DataSetField = value; } }
		public new bool DisableStringTrim { get { return base.DisableStringTrim; } set { base.DisableStringTrim = value; } }
		/// <summary>
		/// FileName, Filter and the other string properties keep whatever the base setters do with
		/// empty or null values; nothing is checked here.
		/// </summary>
		public new string FileName { get { return base.FileName; } set { base.FileName = value; } }
		public new string Filter { get { return base.Filter; } set { base.Filter = value; } }
		public new bool Filtered { get { return base.Filtered; } set { base.Filtered = value; } }
		public new TFilterOptions FilterOptions { get { return base.FilterOptions; } set { base.FilterOptions = value; } }
		public new TFieldDefs FieldDefs { get { return base.FieldDefs; } set { base.FieldDefs = value; } }
		public new TIndexDefs IndexDefs { get { return base.IndexDefs; } set { base.IndexDefs = value; } }
		public new string IndexName { get { return base.IndexName; } set { base.IndexName = value; } }
		public new bool FetchOnDemand { get { return base.FetchOnDemand; } set { base.FetchOnDemand = value; } }
		public new TDataSource MasterSource { get { return base.MasterSource; } set { base.MasterSource = value; } }
		public new bool ObjectView { get { return base.ObjectView; } set { base.ObjectView = value; } }
		public new TParams Params { get { return base.Params; } set { base.Params = value; } }
		public new string ProviderName { get { return base.ProviderName; } set { base.ProviderName = value; } }
		public new bool ReadOnly { get { return base.ReadOnly; } set { base.ReadOnly = value; } }
		public new bool StoreDefs { get { return base.StoreDefs; } set { base.StoreDefs = value; } }
		/// <summary>
		/// Each event forwards add and remove to the base event, so a handler attached through this
		/// class sits where TCustomClientDataSet raises it, and removing it through either type
		/// detaches it.
		/// </summary>
		public new event TDataSetNotifyEvent BeforeOpen { add { base.BeforeOpen += value; } remove { base.BeforeOpen -= value; } }
		public new event TDataSetNotifyEvent AfterOpen { add { base.AfterOpen += value; } remove { base.AfterOpen -= value; } }
		public new event TDataSetNotifyEvent BeforeClose { add { base.BeforeClose += value; } remove { base.BeforeClose -= value; } }
		public new event TDataSetNotifyEvent AfterClose { add { base.AfterClose += value; } remove { base.AfterClose -= value; } }
		public new event TDataSetNotifyEvent BeforeInsert { add { base.BeforeInsert += value; } remove { base.BeforeInsert -= value; } }
		public new event TDataSetNotifyEvent AfterInsert { add { base.AfterInsert += value; } remove { base.AfterInsert -= value; } }
		public new event TDataSetNotifyEvent BeforeEdit { add { base.BeforeEdit += value; } remove { base.BeforeEdit -= value; } }
		public new event TDataSetNotifyEvent AfterEdit { add { base.AfterEdit += value; } remove { base.AfterEdit -= value; } }
		public new event TDataSetNotifyEvent BeforePost { add { base.BeforePost += value; } remove { base.BeforePost -= value; } }
		public new event TDataSetNotifyEvent AfterPost { add { base.AfterPost += value; } remove { base.AfterPost -= value; } }
		public new event TDataSetNotifyEvent BeforeCancel { add { base.BeforeCancel += value; } remove { base.BeforeCancel -= value; } }
		public new event TDataSetNotifyEvent AfterCancel { add { base.AfterCancel += value; } remove { base.AfterCancel -= value; } }
		public new event TDataSetNotifyEvent BeforeDelete { add { base.BeforeDelete += value; } remove { base.BeforeDelete -= value; } }
		public new event TDataSetNotifyEvent AfterDelete { add { base.AfterDelete += value; } remove { base.AfterDelete -= value; } }
		public new event TDataSetNotifyEvent BeforeScroll { add { base.BeforeScroll += value; } remove { base.BeforeScroll -= value; } }
		public new event TDataSetNotifyEvent BeforeRefresh { add { base.BeforeRefresh += value; } remove { base.BeforeRefresh -= value; } }
		public new event TDataSetNotifyEvent AfterRefresh { add { base.AfterRefresh += value; } remove { base.AfterRefresh -= value; } }
		public new event TDataSetNotifyEvent OnCalcFields { add { base.OnCalcFields += value; } remove { base.OnCalcFields -= value; } }
		public new event TDataSetNotifyEvent OnNewRecord { add { base.OnNewRecord += value; } remove { base.OnNewRecord -= value; } }
		/// <summary>
		/// The three error events take TDataSetErrorEvent handlers rather than TDataSetNotifyEvent;
		/// they forward in the same way.
		/// </summary>
		public new event TDataSetErrorEvent OnDeleteError { add { base.OnDeleteError += value; } remove { base.OnDeleteError -= value; } }
		public new event TDataSetErrorEvent OnEditError { add { base.OnEditError += value; } remove { base.OnEditError -= value; } }
		public new event TDataSetErrorEvent OnPostError { add { base.OnPostError += value; } remove { base.OnPostError -= value; } }
		/// <summary>
		/// OnFilterRecord is forwarded like the others; whether it is called depends on the base
		/// dataset's filtering.
		/// </summary>
		public new event TFilterRecordEvent OnFilterRecord { add { base.OnFilterRecord += value; } remove { base.OnFilterRecord -= value; } }
		public new event TReconcileErrorEvent OnReconcileError { add { base.OnReconcileError += value; } remove { base.OnReconcileError -= value; } }
		/// <summary>
		/// The paired Before and After remote events forward to the base in the same way as the
		/// dataset events above.
		/// </summary>
		public new event TRemoteEvent BeforeApplyUpdates { add { base.BeforeApplyUpdates += value; } remove { base.BeforeApplyUpdates -= value; } }
		public new event TRemoteEvent AfterApplyUpdates { add { base.AfterApplyUpdates += value; } remove { base.AfterApplyUpdates -= value; } }
		public new event TRemoteEvent BeforeGetRecords { add { base.BeforeGetRecords += value; } remove { base.BeforeGetRecords -= value; } }
		public new event TRemoteEvent AfterGetRecords { add { base.AfterGetRecords += value; } remove { base.AfterGetRecords -= value; } }
		public new event TRemoteEvent BeforeRowRequest { add { base.BeforeRowRequest += value; } remove { base.BeforeRowRequest -= value; } }
		public new event TRemoteEvent AfterRowRequest { add { base.AfterRowRequest += value; } remove { base.AfterRowRequest -= value; } }
		public new event TRemoteEvent BeforeExecute { add { base.BeforeExecute += value; } remove { base.BeforeExecute -= value; } }
		public new event TRemoteEvent AfterExecute { add { base.AfterExecute += value; } remove { base.AfterExecute -= value; } }
		public new event TRemoteEvent BeforeGetParams { add { base.BeforeGetParams += value; } remove { base.BeforeGetParams -= value; } }
		public new event TRemoteEvent AfterGetParams { add { base.AfterGetParams += value; } remove { base.AfterGetParams -= value; } }
	}
}
