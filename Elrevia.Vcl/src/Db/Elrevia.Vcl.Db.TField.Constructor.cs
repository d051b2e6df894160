using System;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.Db
{
	public partial class TField
	{
		/// <summary>
		/// A new field is visible, accepts every character, takes part in updates and where
		/// clauses, and generates no value of its own.
		/// </summary>
		public TField(System.ComponentModel.Component AOwner)
		{
			TComponentHelper.Create(this, AOwner);
			FVisible = true;
			FValidChars = new byte[32];
			for (int I = 0; I < 32; I++) FValidChars[I] = 0xFF;
			FProviderFlags = TProviderFlags.pfInWhere | TProviderFlags.pfInUpdate;
			FAutoGenerateValue = TAutoRefreshFlag.arNone;
		}

		/// <summary>
		/// Reports a value outside Min..Max, naming the field; always raises.
		/// </summary>
		protected internal void RangeError(double Value, double Min, double Max)
		{
			Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SFieldRangeError"), new object[] { Value, DisplayName, Min, Max }, null);
		}
	}
}
