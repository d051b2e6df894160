/*
 * Turns the lookup list box into a popup list. The constructor hides it at design time and sets
 * the popup flag, mouse clicks do not activate it, and CreateParams makes it a bordered popup tool
 * window. A nested factory creates instances under the list-box descriptor.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Elrevia.Vcl;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Windows;

namespace Elrevia.Vcl.DBCtrls
{
	public class TPopupDataList : Elrevia.Vcl.DBCtrls.TDBLookupListBox
	{
		public TPopupDataList(System.ComponentModel.Component AOwner) : base(AOwner)
		{
			ControlStyle = ((ControlStyle | (Elrevia.Vcl.Controls.TControlStyle.csNoDesignVisible | Elrevia.Vcl.Controls.TControlStyle.csReplicatable)));
			FPopup = true;
		}
		
		public virtual void WMMouseActivate(ref Elrevia.Vcl.Messages.TMessage Message)
		{
			// MA_NOACTIVATE
			Message.Result = 3;
		}
		
		protected internal override void CreateParams(ref Elrevia.Vcl.Controls.TCreateParams Params)
		{
			// The base values are built first, then Style, ExStyle and the class style are
			// replaced outright rather than combined with them.
			base.CreateParams(ref Params);
			// WS_POPUP | WS_BORDER
			Params.Style = 0x80800000u;
			// WS_EX_TOOLWINDOW
			Params.ExStyle = 0x80u;
			// Runs after ExStyle is overwritten, so the bidi bits are added to the new value
			// instead of being lost.
			AddBiDiModeExStyle(ref Params.ExStyle);
			// CS_SAVEBITS
			Params.WindowClass.style = 0x800u;
		}
		
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class PopupDataListFactory : Elrevia.Vcl.DBCtrls.TDBLookupListBox.ClassDescriptor
		{
			public static PopupDataListFactory Instance4 = new PopupDataListFactory();
			public PopupDataListFactory()
			{
				FInstanceTypeHandle = typeof(TPopupDataList).TypeHandle;
				FClassParent = Elrevia.Vcl.DBCtrls.TDBLookupListBox.ClassDescriptor.Instance2;
			}
			static PopupDataListFactory()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TPopupDataList).TypeHandle);
			}
			
			public override object CreateInstance(System.ComponentModel.Component AOwner)
			{
				return new TPopupDataList(AOwner);
			}
		}
		
		static TPopupDataList()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
	}
}
