using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Db
{
	public partial class TFieldDefs
	{
		/// <summary>
		/// The owner is the dataset for its top-level definitions, or the parent definition for
		/// children, which then report changes through ChildDefUpdate.
		/// </summary>
		public TFieldDefs(MarshalByRefObject AOwner) : base(OwnerDataSet(AOwner), AOwner, TFieldDef.FieldDefFactory.DefaultInstance)
		{
			if (AOwner is TFieldDef)
			{
				FParentDef = (TFieldDef)AOwner;
				set_OnUpdate(new Elrevia.Vcl.Classes.TNotifyEvent(ChildDefUpdate));
			}
			else
				set_OnUpdate(new Elrevia.Vcl.Classes.TNotifyEvent(FieldDefUpdate));
		}

		private static TDataSet OwnerDataSet(MarshalByRefObject AOwner)
		{
			if (AOwner is TFieldDef Def)
				return (Def.Collection as TDefCollection)?.DataSet;
			return AOwner as TDataSet;
		}
	}
}
