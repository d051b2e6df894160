using System;

namespace Elrevia.Vcl.Db
{
	public partial class TField
	{
		public partial class TFieldClass
		{
			/// <summary>
			/// Makes a field of the class this reference stands for; CreateComponent comes here
			/// unless a class overrides it.
			/// </summary>
			public virtual object CreateInstance(System.ComponentModel.Component AOwner)
			{
				return System.Activator.CreateInstance(InstanceType, AOwner);
			}
		}
	}
}
