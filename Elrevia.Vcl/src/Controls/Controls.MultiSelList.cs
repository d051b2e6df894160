/*
 * Declares an abstract list control whose multi-select flag and selected-item count are public
 * properties but are resolved by descendants. The MultiSelect getter reads the FMultiSelect field
 * directly, while its setter and SelCount defer to the abstract SetMultiSelect and GetSelCount. A
 * nested factory records this type's handle and chains to the list-control factory as its class
 * parent.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Elrevia.Vcl.Controls
{

	public abstract class TCustomMultiSelectListControl : TCustomListControl
	{
		/// <summary>
		/// The MultiSelect getter returns this field without calling any descendant, so a
		/// SetMultiSelect override has to store the new value here for MultiSelect to report it.
		/// </summary>
		protected internal bool FMultiSelect;
		protected internal abstract void SetMultiSelect(bool Value);
		protected internal abstract int GetSelCount();
		[Browsable(false)]
		public bool MultiSelect 
		{
			get { return FMultiSelect; }
			set { SetMultiSelect(value); }
		}
#pragma warning disable 108
		[Browsable(false)]
		public int SelCount 
		{
			get { return GetSelCount(); }
		}
#pragma warning restore 108
		static TCustomMultiSelectListControl()
		{
			// Forces Unit's static constructor to run before this type is used.
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		public TCustomMultiSelectListControl(System.ComponentModel.Component AOwner) : base(AOwner)
		{
		}

		[System.CLSCompliant(false), System.Runtime.InteropServices.ComVisible(false)]
		new public class MultiSelectListControlFactory : TCustomListControl.ListControlFactory
		{
			public static TCustomMultiSelectListControl.MultiSelectListControlFactory SharedFactory2;
			public MultiSelectListControlFactory() : base()
			{
				FInstanceTypeHandle = typeof(TCustomMultiSelectListControl).TypeHandle;
				// Reading this static field runs the list-control factory's static constructor
				// first, so the parent instance exists when it is read.
				FClassParent = TCustomListControl.ListControlFactory.SharedFactory;
			}

			static MultiSelectListControlFactory()
			{
				SharedFactory2 = new TCustomMultiSelectListControl.MultiSelectListControlFactory();
				RuntimeHelpers.RunClassConstructor(typeof(TCustomMultiSelectListControl).TypeHandle);
			}

			public override object CreateInstance(
				System.ComponentModel.Component AOwner  
			)
			{ return Activator.CreateInstance(typeof(TCustomMultiSelectListControl), new object[] { AOwner }); }
		}
	}
}
