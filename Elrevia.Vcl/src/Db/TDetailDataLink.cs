/*
 * Defines a data link whose DetailDataSet property reads through the overridable GetDetailDataSet,
 * which returns null until a subclass overrides it. A nested factory keeps one shared instance,
 * created by its static constructor, that records the link type and its parent factory and builds
 * new links.
 */
using System.ComponentModel;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.Db
{
	public class TDetailDataLink
		: TDataLink
	{
		protected internal virtual TDataSet GetDetailDataSet()
		{
			return null;
		}

		[Browsable(false)]
		public TDataSet DetailDataSet
		{
			get { return GetDetailDataSet(); }
		}

		public TDetailDataLink()
			: base()
		{
		}

		public class DetailDataLinkFactory : TDataLink.DataLinkClass
		{
			public static DetailDataLinkFactory Instance;

			public DetailDataLinkFactory()
			{
				FInstanceTypeHandle = typeof(TDetailDataLink).TypeHandle;
				FClassParent = TDataLink.DataLinkClass.DataLinkInstance;
			}

			static DetailDataLinkFactory()
			{
				Instance = new DetailDataLinkFactory();
			}
			
			public override object CreateInstance()
			{
				return new TDetailDataLink();
			}
		}
	}
}
