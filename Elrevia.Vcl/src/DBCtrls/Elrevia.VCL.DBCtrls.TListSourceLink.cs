/*
 * Forwards events from the list dataset to the lookup control that owns this link. Activation and
 * layout changes make the control re-resolve its key and list fields, and a dataset change calls
 * its ListLinkDataChanged hook. The back-pointer is null after the control is disposed, so each
 * override checks it first.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Elrevia.Vcl;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.DBCtrls
{
	public class TListSourceLink : Elrevia.Vcl.Db.TDataLink
	{
		public TListSourceLink() : base()
		{
			VisualControl = true;
		}
		
		/// <summary>
		/// Set by the owning control right after it creates the link, and cleared by
		/// TDBLookupControl.Dispose before the link is freed.
		/// </summary>
		internal Elrevia.Vcl.DBCtrls.TDBLookupControl FDBLookupControl;
		
		protected internal override void ActiveChanged()
		{
			if ((FDBLookupControl != null))
			{
				FDBLookupControl.UpdateListFields();
			};
		}
		
		protected internal override void DataSetChanged()
		{
			if ((FDBLookupControl != null))
			{
				FDBLookupControl.ListLinkDataChanged();
			};
		}
		
		protected internal override void LayoutChanged()
		{
			if ((FDBLookupControl != null))
			{
				FDBLookupControl.UpdateListFields();
			};
		}
		
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class ListSourceLinkFactory : Elrevia.Vcl.Db.TDataLink.DataLinkClass
		{
			/// <summary>
			/// Shared descriptor whose parent is the base data-link descriptor; CreateInstance
			/// returns a link with no back-pointer, which the caller must set.
			/// </summary>
			public static ListSourceLinkFactory Instance = new ListSourceLinkFactory();
			public ListSourceLinkFactory()
			{
				FInstanceTypeHandle = typeof(TListSourceLink).TypeHandle;
				FClassParent = Elrevia.Vcl.Db.TDataLink.DataLinkClass.DataLinkInstance;
			}
			static ListSourceLinkFactory()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TListSourceLink).TypeHandle);
			}
			
			public override object CreateInstance()
			{
				return new TListSourceLink();
			}
		}
		
		static TListSourceLink()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
	}
}
