using System;

namespace Elrevia.Vcl.Db
{
	public partial class TParams
	{
		/// <summary>
		/// Params that belong to Owner (a dataset, for instance); GetDataSet returns it when it is one.
		/// </summary>
		public TParams(MarshalByRefObject Owner) : base(TParam.TParamFactory.Instance)
		{
			FOwner = Owner;
		}

		public TParams(Elrevia.Vcl.Classes.TCollectionItem.CollectionItemMetaClass ItemClass) : base(ItemClass)
		{
		}
	}
}
