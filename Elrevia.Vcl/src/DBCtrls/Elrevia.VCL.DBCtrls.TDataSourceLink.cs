/*
 * Forwards data-link events to the lookup control held in FDBLookupControl. Activation and layout
 * changes make the control re-resolve its data and master fields, record changes go to its
 * DataLinkRecordChanged, and focus requests reach it only for its own field. Each callback checks
 * for a null control, which the control sets while disposing, before the link is freed. A nested
 * factory creates instances for the class registry.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Elrevia.Vcl;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.DBCtrls
{
	public class TDataSourceLink : Elrevia.Vcl.Db.TDataLink
	{
		public TDataSourceLink() : base()
		{
			VisualControl = true;
		}
		
		/// <summary>
		/// Set by the owning control after it creates the link; while null, every override does
		/// nothing.
		/// </summary>
		internal Elrevia.Vcl.DBCtrls.TDBLookupControl FDBLookupControl;
		
		/// <summary>
		/// Focuses the control only when the requested field is the one it shows and it can take
		/// focus.
		/// </summary>
		protected internal override void FocusControl([In] Elrevia.Vcl.Db.TField Field)
		{
			if ((Field != null))
			{
				if (((FDBLookupControl != null) && object.Equals(Field, FDBLookupControl.Field) && FDBLookupControl.CanFocus()))
				{
					FDBLookupControl.SetFocus();
				};
			};
		}
		
		/// <summary>
		/// Activation or layout changes re-resolve the data and master fields.
		/// </summary>
		protected internal override void ActiveChanged()
		{
			if ((FDBLookupControl != null))
			{
				FDBLookupControl.UpdateDataFields();
			};
		}
		
		protected internal override void LayoutChanged()
		{
			if ((FDBLookupControl != null))
			{
				FDBLookupControl.UpdateDataFields();
			};
		}
		
		protected internal override void RecordChanged(Elrevia.Vcl.Db.TField Field)
		{
			if ((FDBLookupControl != null))
			{
				FDBLookupControl.DataLinkRecordChanged(Field);
			};
		}
		
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class DataSourceLinkFactory : Elrevia.Vcl.Db.TDataLink.DataLinkClass
		{
			public static DataSourceLinkFactory Instance = new DataSourceLinkFactory();
			public DataSourceLinkFactory()
			{
				FInstanceTypeHandle = typeof(TDataSourceLink).TypeHandle;
				FClassParent = Elrevia.Vcl.Db.TDataLink.DataLinkClass.DataLinkInstance;
			}
			static DataSourceLinkFactory()
			{
				// Runs TDataSourceLink's static constructor, and through it the unit's, before the
				// factory builds any instance.
				RuntimeHelpers.RunClassConstructor(typeof(TDataSourceLink).TypeHandle);
			}
			
			public override object CreateInstance()
			{
				return new TDataSourceLink();
			}
		}
		
		static TDataSourceLink()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
	}
}
