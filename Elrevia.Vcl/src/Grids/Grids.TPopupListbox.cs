/*
 * Implements the popup list owned by a TInplaceEditList. It creates its window with adjusted
 * styles and no parent, then passes one further message straight to the default window procedure.
 * Typed characters become an incremental search: keys arriving close together add to FSearchText,
 * capped at 32 characters, and the text is sent to the window each time. Backspace and escape
 * reset the search. Releasing the mouse tells the owner to close up and says whether the release
 * fell inside the list.
 */
using System;
using System.Runtime.CompilerServices;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.StdCtrls;
namespace Elrevia.Vcl.Grids
{

	internal class TPopupListbox : TCustomListBox
	{
		internal string FSearchText;
		internal int FSearchTickCount;
		protected internal override void CreateParams(ref Elrevia.Vcl.Controls.TCreateParams Params)
		{
			base.CreateParams(ref Params);
			// Ors an extra bit into the inherited style but replaces the extended style outright,
			// then adds any bidi extended bits on top of that replacement.
			Params.Style = Params.Style | 8388608;
			Params.ExStyle = 136;
			AddBiDiModeExStyle(ref Params.ExStyle);
			Params.WindowClass.style = 2048;
		}

		protected internal override void CreateWnd(
		)
		{
			base.CreateWnd();
			// A zero parent handle detaches the new window from any parent window.
			Elrevia.Vcl.Windows.Unit.SetParent(Handle, 0u);
			Elrevia.Vcl.Windows.Unit.CallWindowProc(DefWndProc, Handle, 7, 0, 0);
		}

		protected internal override void KeyPress(ref char Key)
		{
			int TickCount;
			char V3 = default(char);
			V3 = Key;
			switch (V3)
			{
				case (char)8: // '\b'
				case (char)27: // '\x1B'
					FSearchText = "";
					break;
				default:
					// This is an unsigned compare, so codes below 32 wrap to huge values and codes
					// from 256 up give at least 224. Only codes 32 to 255 reach the search; e.g.
					// '\x1F' gives 0xFFFFFFFF and is ignored.
					if (((uint)((int)V3 - 32) >= 224U))
					{
					}
					else
					{
						TickCount = (int)Elrevia.Vcl.Windows.Unit.GetTickCount();
						if (TickCount - FSearchTickCount > 2000) // 2000ms => 2sec
							FSearchText = "";
						FSearchTickCount = TickCount;
						// A null FSearchText counts as length 0. Once 32 characters are held,
						// further keys are not appended, but the existing text is still sent
						// again.
						if (((FSearchText != null ? FSearchText.Length : 0) < 32))
							FSearchText = FSearchText + Key;
						Elrevia.Vcl.Messages.Unit.SendTextMessage(Handle, 396, 65535, FSearchText);
						// Clearing Key keeps the base handler from acting on a character already
						// used for the search.
						Key = '\0';
					}
					break;
			}

			base.KeyPress(ref Key);
		}

		protected internal override void MouseUp(Elrevia.Vcl.Controls.TMouseButton Button, TShiftState Shift, int X, int Y)
		{
			// After base handling, the owner is cast to TInplaceEditList and closed up, with true
			// only when X is in 0..Width-1 and Y is in 0..Height-1.
			base.MouseUp(Button, Shift, X, Y);
			(TComponentHelper.get_Owner(this) as TInplaceEditList).CloseUp(((X >= 0) && (Y >= 0) && (X < Width) && (Y < Height)));
		}

		static TPopupListbox()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		public TPopupListbox(System.ComponentModel.Component AOwner) : base(AOwner)
		{
		}

		[System.CLSCompliant(false), System.Runtime.InteropServices.ComVisible(false)]
		new protected internal class PopupListboxFactory : TCustomListBox.ListBoxFactory
		{
			public static TPopupListbox.PopupListboxFactory SharedFactory3;
			public PopupListboxFactory() : base()
			{
				FInstanceTypeHandle = typeof(TPopupListbox).TypeHandle;
				FClassParent = TCustomListBox.ListBoxFactory.Default;
			}

			static PopupListboxFactory()
			{
				SharedFactory3 = new TPopupListbox.PopupListboxFactory();
				RuntimeHelpers.RunClassConstructor(typeof(TPopupListbox).TypeHandle);
			}

			public override object CreateInstance(
				System.ComponentModel.Component AOwner  
			)
			{ return new TPopupListbox(AOwner); }
		}
	}
}
