/*
 * Class-level object for TField: a shared Instance, built by the static constructor, answers
 * IsBlob, enforces the size rule used by SetSize and creates components through CreateInstance.
 */
using System;
using Elrevia.Vcl;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.Db
{
	public partial class TField
	{
		[CLSCompliant(false)]
		[System.Runtime.InteropServices.ComVisible(false)]
        public partial class TFieldClass : Elrevia.Delphi.System.DelphiClass
		{
            /// <summary>
            /// Zero is always accepted; any other size needs a blob class, so the base TField class
            /// rejects it.
            /// </summary>
            protected internal virtual void CheckTypeSize(int Value)
			{
				if ((Value != 0) && !IsBlob())
					Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidFieldSize"), null);
			}

            public static TFieldClass Instance;

			public TFieldClass()
			{
                FInstanceTypeHandle = typeof(TField).TypeHandle;
			}

            public virtual object CreateComponent(System.ComponentModel.Component AOwner)
			{
				return CreateInstance(AOwner);
			}

			public virtual bool IsBlob()
			{
				return false;
			}

			protected internal virtual void UpdateRegistry(bool Register, string ClassID, string ProgID)
			{
				TComponentHelper.UpdateRegistry(this, Register, ClassID, ProgID);
			}

			/// <summary>
			/// Also runs TField's static constructor, which in turn initialises Unit.
			/// </summary>
			static TFieldClass()
			{
				Instance = new TFieldClass();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TField).TypeHandle);
            }
		}
    }
}
