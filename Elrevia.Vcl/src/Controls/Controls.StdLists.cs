/*
 * Defines the abstract base for windowed list controls. Item count, current index, adding,
 * clearing, selection and deletion are all abstract, so each concrete list supplies them.
 * ItemIndex is a thin property over GetItemIndex and SetItemIndex. MoveSelection is the one
 * concrete operation, built from CopySelection and DeleteSelected.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Elrevia.Vcl.Controls
{

	public abstract class TCustomListControl : TWinControl
	{
		protected internal abstract int GetCount();
		protected internal abstract int GetItemIndex();
		protected internal abstract void SetItemIndex([In] int Value);
		[Browsable(false)]
		public int ItemIndex 
		{
			get { return GetItemIndex(); }
			[param: In] set { SetItemIndex(value); }
		}
		public abstract void AddItem(string Item, object AObject);
		public virtual void MoveSelection(TCustomListControl Destination) 
			{
				// The copy has to come first; deleting first would leave nothing selected to copy
				// into Destination.
				CopySelection(Destination);
				DeleteSelected();
			}

		public abstract void Clear();
		public abstract void ClearSelection();
		public abstract void CopySelection(TCustomListControl Destination);
		public abstract void DeleteSelected();
		public abstract void SelectAll();
		static TCustomListControl()
		{
			// Forces Unit's static constructor to run before this type is used.
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		public TCustomListControl(System.ComponentModel.Component AOwner) : base(AOwner)
		{
		}

		[System.CLSCompliant(false), System.Runtime.InteropServices.ComVisible(false)]
		new public class ListControlFactory : TWinControl.jw
		{
			public static TCustomListControl.ListControlFactory SharedFactory;
			public ListControlFactory() : base()
			{
				FInstanceTypeHandle = typeof(TCustomListControl).TypeHandle;
				// Links this factory to the shared windowed-control factory as its class parent.
				FClassParent = TWinControl.jw.asg;
			}

			static ListControlFactory()
			{
				// Creates the one shared instance before any other use of the factory.
				SharedFactory = new TCustomListControl.ListControlFactory();
				RuntimeHelpers.RunClassConstructor(typeof(TCustomListControl).TypeHandle);
			}

			public override object CreateInstance(
				System.ComponentModel.Component AOwner  
			)
			{ return Activator.CreateInstance(typeof(TCustomListControl), new object[] { AOwner }); }
		}
	}
}
