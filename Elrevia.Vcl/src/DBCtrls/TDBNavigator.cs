/*
 * Provides a panel of ten record buttons that move through and edit the data set behind a data
 * source: first, prior, next, last, insert, delete, edit, post, cancel and refresh. The
 * constructor creates the data link and hint lists, then calls InitButtons and InitHints, so those
 * two depend on the fields already existing. ActiveChanged, DataChanged and EditingChanged turn
 * the buttons on and off from the data set's state; ActiveChanged runs when the data source or
 * Enabled changes and after loading. Size requests from SetBounds, WMSize, WMWindowPosChanging,
 * Loaded and SetVisible go through SetSize and CalcMinSize, which split the width evenly among the
 * visible buttons. FocusedButton tracks the keyboard focus and is shared by the mouse, key and
 * focus handlers.
 */
#pragma warning disable 109

using Elrevia.Delphi;
using Elrevia.Delphi.System;

using Elrevia.Vcl.Buttons;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.Dialogs;
using Elrevia.Vcl.ExtCtrls;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Math;
using Elrevia.Vcl.Menus;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.VDBConsts;
using Elrevia.Vcl.Windows;

using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.DBCtrls
{
	public class TDBNavigator : TCustomPanel
	{
		new internal TNavDataLink FDataLink;
		new internal TButtonSet FVisibleButtons;
		new internal TStrings FHints;
		new internal TStrings FDefHints;
		new internal int ButtonWidth;
		new internal TPoint MinBtnSize;
		new internal ENavClick FOnNavClick;
		new internal ENavClick FBeforeAction;
		new internal TNavigateBtn FocusedButton;
		new internal bool FConfirmDelete;
		new internal bool FFlat;
		new protected internal TNavButton[] Buttons;

		/// <summary>
		/// Maps each button to its localized default hint through bft. Any value outside the ten
		/// known buttons yields an empty string.
		/// </summary>
		internal string BtnHintId(TNavigateBtn AButton)
		{
			switch (AButton)
			{
				case TNavigateBtn.nbFirst:
					return Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), "Elrevia.Vcl.VDBConsts:SFirstRecord");
				case TNavigateBtn.nbPrior:
					return Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), "Elrevia.Vcl.VDBConsts:SPriorRecord");
				case TNavigateBtn.nbNext:
					return Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), "Elrevia.Vcl.VDBConsts:SNextRecord");
				case TNavigateBtn.nbLast:
					return Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), "Elrevia.Vcl.VDBConsts:SLastRecord");
				case TNavigateBtn.nbInsert:
					return Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), "Elrevia.Vcl.VDBConsts:SInsertRecord");
				case TNavigateBtn.nbDelete:
					return Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), "Elrevia.Vcl.VDBConsts:SDeleteRecord");
				case TNavigateBtn.nbEdit:
					return Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), "Elrevia.Vcl.VDBConsts:SEditRecord");
				case TNavigateBtn.nbPost:
					return Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), "Elrevia.Vcl.VDBConsts:SPostEdit");
				case TNavigateBtn.nbCancel:
					return Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), "Elrevia.Vcl.VDBConsts:SCancelEdit");
				case TNavigateBtn.nbRefresh:
					return Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), "Elrevia.Vcl.VDBConsts:SRefreshRecord");
			}
			return "";
		}

		/// <summary>
		/// Records the pressed button as the keyboard-focused one before the click runs. If the
		/// navigator is a tab stop without focus, it takes focus, and it stops if focus was
		/// refused. If it already had focus and the focused button changed, both buttons are
		/// repainted so the focus mark moves.
		/// </summary>
		internal void BtnMouseDown(object Sender, TMouseButton Button, TShiftState Shift, int X, int Y)
		{
			var OldFocus = FocusedButton;
			FocusedButton = (Sender as TNavButton).Index;
			if (TabStop && Elrevia.Vcl.Windows.Unit.GetFocus() != Handle && CanFocus())
			{
				SetFocus();
				if (Elrevia.Vcl.Windows.Unit.GetFocus() != Handle)
					return;
			}
			else if (TabStop && (Elrevia.Vcl.Windows.Unit.GetFocus() == Handle) && (OldFocus != FocusedButton))
			{
				// The old button is repainted first, which clears its focus mark; the new one then
				// draws it.
				Buttons[(int)OldFocus].Invalidate();
				Buttons[(int)FocusedButton].Invalidate();
			}
		}

		internal void ClickHandler(object Sender)
		{
			// Every button shares this handler; the button's Index says which action BtnClick
			// runs.
			BtnClick((Sender as TNavButton).Index);
		}

		internal TDataSource GetDataSource()
		{
			return FDataLink.DataSource;
		}

		internal TStrings GetHints()
		{
			// At design time with no custom hints, the defaults are returned so the designer shows
			// them. While the component is being read or written, the real FHints list is returned
			// instead, so only custom hints are streamed.
			if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) && ((TComponentHelper.get_ComponentState(this) & TComponentState.csWriting) == 0) && ((TComponentHelper.get_ComponentState(this) & TComponentState.csReading) == 0) && (FHints.Count == 0))
				return FDefHints;
			else
				return FHints;
		}

		internal void HintsChanged(object Sender)
		{
			// Wired to FHints.OnChange in the constructor, so any change to the custom list
			// reapplies the hints to the buttons.
			InitHints();
		}

		/// <summary>
		/// Builds one button per TNavigateBtn value, from nbFirst to nbRefresh, placed side by side
		/// at the minimum size of 20 by 18. For example, the third button starts at X = 40. SetSize
		/// later moves and widens them.
		/// </summary>
		internal void InitButtons()
		{
			TNavButton Btn = default;
			TNavigateBtn B = default;
			int X = 0;
			Assembly ThisModule = Assembly.GetExecutingAssembly();

			MinBtnSize = Elrevia.Vcl.Types.Unit.Point(20, 18);
			for (B = TNavigateBtn.nbFirst; (int)B <= (int)(TNavigateBtn.nbRefresh); B++)
			{
				Btn = new TNavButton(this);
				Btn.Flat = Flat;
				Btn.Index = B;
				// Bit B of FVisibleButtons decides visibility, so bit 0 is nbFirst, and so on by
				// ordinal. Ordinals of 16 or more always test false and never shift past the low
				// word.
				Btn.Visible = ((int)B < 16 ? (int)FVisibleButtons & (1 << (int)B) : 0) != 0;
				Btn.Enabled = true;
				Btn.SetBounds(X, 0, MinBtnSize.X, MinBtnSize.Y);
				string vTempString1 = "DBN_%s";
				string vTempString2;
				object[] vTempValue3 = new object[1];
				vTempValue3[0] = Unit.BtnTypeName[(int)B];
				// The glyph resource name is the format string filled with this button's entry in
				// BtnTypeName, loaded from this assembly.
				vTempString2 = Elrevia.Vcl.SysUtils.Unit.Format(vTempString1, vTempValue3);
				Btn.Glyph.LoadFromResourceName(vTempString2, "Elrevia.Vcl.DBCtrls", ThisModule, (System.Globalization.CultureInfo)null);
				// Two glyphs per bitmap, the second of which is used for the disabled look.
				Btn.NumGlyphs = (TNumGlyphs)2;
				Btn.Enabled = false;
				Btn.Enabled = true;
				// Click and mouse-down handlers go to the navigator, so the panel, not the button,
				// decides what each click does.
				Btn.OnClick += this.ClickHandler;
				Btn.OnMouseDown += this.BtnMouseDown;
				Btn.Parent = this;
				// The array slot matches the enum ordinal. Every other method indexes Buttons by
				// (int)TNavigateBtn, and relies on this.
				Buttons[(int)B] = Btn;
				X += MinBtnSize.X;
			}
			// Only Prior and Next get the timer style flag; the other eight keep the default
			// style.
			Buttons[(int)TNavigateBtn.nbPrior].NavStyle = Buttons[(int)TNavigateBtn.nbPrior].NavStyle | TNavButtonStyle.nsAllowTimer;
			Buttons[(int)TNavigateBtn.nbNext].NavStyle = Buttons[(int)TNavigateBtn.nbNext].NavStyle | TNavButtonStyle.nsAllowTimer;
		}

		/// <summary>
		/// Sets each button's hint in two passes. The defaults are built once, on the first call,
		/// and written to all ten buttons. Then each non-empty entry of FHints overrides the button
		/// at the same position. For example, FHints = ["", "Back"] keeps the default for nbFirst
		/// and sets nbPrior to "Back".
		/// </summary>
		internal void InitHints()
		{
			TNavigateBtn B = default;

			if (FDefHints == null)
			{
				FDefHints = new TStringList();
				for (B = TNavigateBtn.nbFirst; (int)B <= (int)(TNavigateBtn.nbRefresh); B++)
					FDefHints.Add(BtnHintId(B));
			}
			for (B = TNavigateBtn.nbFirst; (int)B <= (int)(TNavigateBtn.nbRefresh); B++)
				Buttons[(int)B].Hint = FDefHints[(int)B];
			B = TNavigateBtn.nbFirst;
			int I = 0;
			for (int vTempValue2 = FHints.Count - 1; I <= vTempValue2; I++)
			{
				if (FHints[I] != "")
					Buttons[(int)B].Hint = FHints[I];
				// Entries past the tenth are ignored. The loop returns on nbRefresh, so B never
				// steps beyond the last button.
				if (B == TNavigateBtn.nbRefresh)
				    return;
				B = (TNavigateBtn)((int)B + 1);
			}
		}

		/// <summary>
		/// Rebinds the data link. While the form is loading, the enable-state update is left to
		/// Loaded. FreeNotification makes the new source report its removal back through
		/// Notification.
		/// </summary>
		internal void SetDataSource(TDataSource Value)
		{

            FDataLink.DataSource = Value;
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
				ActiveChanged();
			Value?.FreeNotification(this);
		}

		/// <summary>
		/// Only acts on a real change, then pushes the flat style to all ten buttons.
		/// </summary>
		internal void SetFlat(bool Value)
		{
            TNavigateBtn B = default;
			if (FFlat != Value)
			{
				FFlat = Value;
				for (B = TNavigateBtn.nbFirst; (int)B <= (int)(TNavigateBtn.nbRefresh); B++)
					Buttons[(int)B].Flat = Value;
			}
		}

		/// <summary>
		/// A list whose text equals the defaults is stored as an empty FHints, so default hints are
		/// not kept as custom ones. Clear or Assign then reaches InitHints through the OnChange
		/// handler.
		/// </summary>
		internal void SetHints(TStrings Value)
		{
			if (Value.Text == FDefHints.Text)
				FHints.Clear();
			else
				FHints.Assign(Value);
		}

		/// <summary>
		/// Adjusts W and H to a valid size and lays the buttons out across it. The width is split
		/// as ButtonWidth = W / count, and the leftover pixels go one at a time to some buttons.
		/// For example, with W = 243 and 10 visible buttons under non-none Align, ButtonWidth is
		/// 24, Delta is 3 and Rem starts at 5. The running Rem - Delta goes below zero three times,
		/// so three buttons get 25 pixels.
		/// </summary>
		internal void SetSize(ref int W, ref int H)
		{
            int X = 0;
            int I = 0;
            int Rem = 0;
            TNavigateBtn B = default;

			// Skipped while loading and before InitButtons has filled the array. Loaded calls it
			// again once streaming is done.
			if ((((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)) && (Buttons[(int)TNavigateBtn.nbFirst] != null))
			{
				CalcMinSize(ref W, ref H);
				I = 0;
				for (B = TNavigateBtn.nbFirst; (int)B <= (int)(TNavigateBtn.nbRefresh); B++)
					if (Buttons[(int)B].Visible) I++;
				// With every button hidden the count is forced to 1, which avoids dividing by
				// zero.
				if (I == 0) I = I + 1;
				ButtonWidth = W / I;
				int MinWidth = I * ButtonWidth;
				// With no alignment the width shrinks to an exact multiple of the button width,
				// leaving Delta at 0. Aligned controls keep their width and spread the leftover
				// instead.
				if (Align == TAlign.alNone) W = MinWidth;
				X = 0;
				int Delta = W - MinWidth;
				// Starting Rem at half the count spreads the extra pixels toward the middle rather
				// than bunching them at one end.
				Rem = I / 2;
				for (B = TNavigateBtn.nbFirst; (int)B <= (int)(TNavigateBtn.nbRefresh); B++)
				{
					if (Buttons[(int)B].Visible)
					{
						int Spread = 0;
						if (Delta != 0)
						{
                            Rem = Rem - Delta;
							if (Rem < 0)
							{
								Rem = Rem + I;
								Spread = 1;
							}
						}
						Buttons[(int)B].SetBounds(X, 0, ButtonWidth + Spread, Height);
						X = X + ButtonWidth + Spread;
					}
					else
						Buttons[(int)B].SetBounds(Width + 1, 0, ButtonWidth, Height);
				}
			}
		}

		/// <summary>
		/// Stores the new button set, updates each button's visibility from its bit, and resizes
		/// the panel if the new layout needs a different size.
		/// </summary>
		internal void SetVisible(TButtonSet Value)
		{
			TNavigateBtn B = default;
			int NewWidth = Width;
			int NewHeight = Height;

			FVisibleButtons = Value;
			for (B = TNavigateBtn.nbFirst; (int)B <= (int)(TNavigateBtn.nbRefresh); B++)
				Buttons[(int)B].Visible = ((int)B < 16 ? (int)FVisibleButtons & (1 << (int)B) : 0) != 0;
			SetSize(ref NewWidth, ref NewHeight);
			if ((NewWidth != Width) || (NewHeight != Height))
				base.SetBounds(Left, Top, NewWidth, NewHeight);
			Invalidate();
		}

		/// <summary>
		/// After the base resize, the buttons are laid out again for the new size. Any changed W or
		/// H values are thrown away here, because WMWindowPosChanging already clamped the size.
		/// </summary>
		new public virtual void WMSize(ref TWMSize Message)
		{
			base.WMSize(ref Message);
            int NewWidth = Width;
            int NewHeight = Height;
			SetSize(ref NewWidth, ref NewHeight);
		}

		/// <summary>
		/// Repaints the focused button so its focus mark appears; WMKillFocus does the same to
		/// remove it.
		/// </summary>
		new public virtual void WMSetFocus(ref TWMSetFocus Message)
		{
			Buttons[(int)FocusedButton].Invalidate();
		}

		new public virtual void WMKillFocus(ref TWMKillFocus Message)
		{
			Buttons[(int)FocusedButton].Invalidate();
		}

		new public virtual void WMGetDlgCode(ref TWMNoParams Message)
		{
			// Sets a fixed dialog code so that KeyDown handles the arrow and space keys on the
			// focused button.
			Message.Result = 1;
		}

		/// <summary>
		/// Enabling or disabling the panel re-derives every button's state, because ActiveChanged
		/// checks Enabled. During loading this is left to Loaded.
		/// </summary>
		new public virtual void CMEnabledChanged(ref TMessage Message)
		{
			base.CMEnabledChanged(ref Message);
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
				ActiveChanged();
		}

		/// <summary>
		/// Unless the move carries SWP_NOSIZE, the proposed size is raised to the minimum before
		/// Windows applies it, so a user resize can't squeeze the buttons below 20 by 18 each.
		/// </summary>
		new public virtual void WMWindowPosChanging(ref TWMWindowPosMsg Message)
		{
            tagWINDOWPOS P = default;
			base.WMWindowPosChanging(ref Message);
			if ((Message.WindowPos.flags & Elrevia.Vcl.Windows.Unit.SWP_NOSIZE) == 0)
			{
				P = Message.WindowPos;
				CalcMinSize(ref P.cx, ref P.cy);
				Message.WindowPos = P;
			}
		}

		/// <summary>
		/// Sets the buttons that depend on the cursor position. First and Prior are off at BOF, and
		/// Next and Last are off at EOF. Delete needs a modifiable data set that is not empty; Bof
		/// and Eof both being true means it has no records. The checks short-circuit, so DataSet is
		/// only read while the link is active.
		/// </summary>
		protected internal void DataChanged()
		{
			bool B1 = Enabled && FDataLink.Active && !FDataLink.DataSet.Bof;
			bool B2 = Enabled && FDataLink.Active && !FDataLink.DataSet.Eof;
			Buttons[(int)TNavigateBtn.nbFirst].Enabled = B1;
			Buttons[(int)TNavigateBtn.nbPrior].Enabled = B1;
			Buttons[(int)TNavigateBtn.nbNext].Enabled = B2;
			Buttons[(int)TNavigateBtn.nbLast].Enabled = B2;
			Buttons[(int)TNavigateBtn.nbDelete].Enabled = Enabled && FDataLink.Active && FDataLink.DataSet.CanModify && !(FDataLink.DataSet.Bof && FDataLink.DataSet.Eof);
		}

		/// <summary>
		/// Sets the buttons that depend on edit mode. Edit is only on while not editing, and Post
		/// and Cancel are only on while editing. Insert and Refresh only need a modifiable, active
		/// data set.
		/// </summary>
		protected internal void EditingChanged()
		{
			bool CanModify = Enabled && FDataLink.Active && FDataLink.DataSet.CanModify;
			Buttons[(int)TNavigateBtn.nbInsert].Enabled = CanModify;
			Buttons[(int)TNavigateBtn.nbEdit].Enabled = CanModify && !FDataLink.Editing;
			Buttons[(int)TNavigateBtn.nbCancel].Enabled = CanModify && FDataLink.Editing;
			Buttons[(int)TNavigateBtn.nbPost].Enabled = CanModify && FDataLink.Editing;
			Buttons[(int)TNavigateBtn.nbRefresh].Enabled = CanModify;
		}

		/// <summary>
		/// Between them, DataChanged and EditingChanged set all ten buttons, so every button ends
		/// up in a defined state on either branch.
		/// </summary>
		protected internal void ActiveChanged()
		{
			if (!Enabled || !FDataLink.Active)
				for (TNavigateBtn I = TNavigateBtn.nbFirst; I <= TNavigateBtn.nbRefresh; I++)
					Buttons[(int)I].Enabled = false;
			else
			{
				DataChanged();
				EditingChanged();
			}
		}

		/// <summary>
		/// Sizing, hints and enable state are skipped or left unfinished while streaming. This runs
		/// them once the stored properties, custom hints and data source are all in place.
		/// </summary>
		protected internal override void Loaded()
		{
			base.Loaded();
            int NewWidth = Width;
            int NewHeight = Height;
            SetSize(ref NewWidth, ref NewHeight);
			if (NewWidth != Width || NewHeight != Height)
				base.SetBounds(Left, Top, NewWidth, NewHeight);
			InitHints();
			ActiveChanged();
		}

		protected internal override void KeyDown(ref ushort Key, TShiftState Shift)
		{
            // B keeps the old focused button, so it can be repainted after FocusedButton moves.
            TNavigateBtn B = FocusedButton;
			switch (Key)
			{
				case Elrevia.Vcl.Windows.Unit.VK_LEFT:
					// Walks left past hidden buttons and stops at nbFirst whether or not it is
					// visible. If nothing changed, such as already being on the first button, it
					// returns without repainting.
					TNavigateBtn Index = FocusedButton;
					do
					{
						if (Index > TNavigateBtn.nbFirst)
							Index--;
					} while (!(Index == TNavigateBtn.nbFirst || Buttons[(int)Index].Visible));
					if (Index == FocusedButton)
					    return;
					FocusedButton = Index;
					Buttons[(int)B].Invalidate();
					Buttons[(int)FocusedButton].Invalidate();
					break;
				case Elrevia.Vcl.Windows.Unit.VK_RIGHT:
					// Already at the last button, so there is nowhere to move.
					if (B >= TNavigateBtn.nbRefresh)
						return;
					Index = B;
					do
					{
						Index = Index + 1;
					} while (!(Index == TNavigateBtn.nbRefresh || Buttons[(int)Index].Visible));
					// If only hidden buttons lie to the right, the walk stops on a hidden
					// nbRefresh and the focus stays where it was.
					if (!Buttons[(int)Index].Visible)
						return;
					FocusedButton = Index;
					Buttons[(int)B].Invalidate();
					Buttons[(int)Index].Invalidate();
					break;
				case Elrevia.Vcl.Windows.Unit.VK_SPACE:
					// Space clicks the focused button, which runs the same path as a mouse click
					// through ClickHandler and BtnClick. A disabled button ignores it.
					if (Buttons[(int)FocusedButton].Enabled)
						Buttons[(int)FocusedButton].Click();
					break;
			}
		}

		protected internal override void Notification(Component AComponent, TOperation Operation)
		{
			base.Notification(AComponent, Operation);
			if (Operation == TOperation.opRemove)
			{
				// Clearing the property when its data source is removed keeps the link from
				// holding a freed component. The FDataLink check covers notifications that arrive
				// after Dispose has released the link.
				if (FDataLink != null && object.Equals(AComponent, DataSource))
					DataSource = null;
			}
		}

		/// <summary>
		/// Raises W and H to at least the minimum button size times the visible count. With no
		/// alignment, W is also rounded down to a multiple of that count. For example, W = 241 with
		/// 10 buttons stays above 200, then rounds to 240.
		/// </summary>
		protected internal void CalcMinSize(ref int W, ref int H)
		{
			if ((((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)) && (Buttons[(int)TNavigateBtn.nbFirst] != null))
			{
				int I = 0;
				for (TNavigateBtn B = TNavigateBtn.nbFirst; B <= TNavigateBtn.nbRefresh; B++)
					if (Buttons[(int)(B)].Visible) I++;
				if (I == 0) I++;
				W = Elrevia.Vcl.Math.Unit.Max(W, I * MinBtnSize.X);
				H = Elrevia.Vcl.Math.Unit.Max(H, MinBtnSize.Y);
				if (Align == TAlign.alNone) W = W / I * I;
			}
		}

		public override void Dispose()
		{
			if (!Disposed_)
			{
			    // Each field is passed through a temporary object so FreeAndNil can take it by
			    // ref. The cast back stores the resulting null in the field.
			    object vTempValue1 = FDefHints;
				Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref vTempValue1);
				FDefHints = (TStrings)vTempValue1;
				object vTempValue2 = FDataLink;
				Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref vTempValue2);
				FDataLink = (TNavDataLink)vTempValue2;
				object vTempValue3 = FHints;
				Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref vTempValue3);
				FHints = (TStrings)vTempValue3;
				base.Dispose();
				// The flag makes a second Dispose call a no-op.
				Disposed_ = true;
			}
		}

		/// <summary>
		/// The buttons are made by the constructor, so they are kept out of child streaming;
		/// otherwise loading a form would create a second set.
		/// </summary>
		protected internal override void GetChildren(TGetChildProc Proc, Component Root)
		{
            //do not call base
		}

		public override void SetBounds(int ALeft, int ATop, int AWidth, int AHeight)
		{
			int NewWidth = AWidth;
			int NewHeight = AHeight;
			// Once a handle exists, WMWindowPosChanging and WMSize adjust the size. Before that,
			// SetSize is applied here directly.
			if (!HandleAllocated())
				SetSize(ref NewWidth, ref NewHeight);
			base.SetBounds(ALeft, ATop, NewWidth, NewHeight);
		}

		/// <summary>
		/// Runs one button's action. BeforeAction fires first, then the data set call, then
		/// OnClick. With no data source or an inactive one, nothing is done to the data, but
		/// OnClick still fires. Both events are skipped at design time.
		/// </summary>
		new public virtual void BtnClick(TNavigateBtn Index)
		{
			if ((DataSource != null) && (DataSource.State != TDataSetState.dsInactive))
			{
				if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) && (FBeforeAction != null))
					FBeforeAction(this, Index);
				TDataSet DataSet = DataSource.DataSet;
                switch (Index)
                {
                    case TNavigateBtn.nbPrior:
                        DataSet.Prior();
                        break;
                    case TNavigateBtn.nbNext:
                        DataSet.Next();
                        break;
                    case TNavigateBtn.nbFirst:
                        DataSet.First();
                        break;
                    case TNavigateBtn.nbLast:
                        DataSet.Last();
                        break;
                    case TNavigateBtn.nbInsert:
                        DataSet.Insert();
                        break;
                    case TNavigateBtn.nbEdit:
                        DataSet.Edit();
                        break;
                    case TNavigateBtn.nbCancel:
                        DataSet.Cancel();
                        break;
                    case TNavigateBtn.nbPost:
                        DataSet.Post();
                        break;
                    case TNavigateBtn.nbRefresh:
                        DataSet.Refresh();
                        break;
                    case TNavigateBtn.nbDelete:
                        // Deletion asks for confirmation only when ConfirmDelete is set, and any
                        // dialog result other than Cancel proceeds.
                        if ((!FConfirmDelete) || (Elrevia.Vcl.Dialogs.Unit.MessageDlg(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.VDBConsts.Unit), "Elrevia.Vcl.VDBConsts:SDeleteRecordQuestion"), TMsgDlgType.mtConfirmation, TMsgDlgButtons.mbOK | TMsgDlgButtons.mbCancel, 0) != Elrevia.Vcl.Controls.Unit.mrCancel))
                            DataSet.Delete();
                        break;
                }
			}
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0 && FOnNavClick != null) FOnNavClick(this, Index);
		}

		/// <summary>
		/// Forces this namespace's Unit class constructor to run first, so tables such as
		/// BtnTypeName are ready before InitButtons reads them.
		/// </summary>
		static TDBNavigator() => RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		public TDBNavigator(Component AOwner)
			: base(AOwner)
		{
			// One slot per enum ordinal, from nbFirst through nbRefresh, matching the index used
			// everywhere else.
			Buttons = new TNavButton[(int)TNavigateBtn.nbRefresh + 1];
			// Removes the accepts-controls and caption styles and adds opaque, so nothing can be
			// dropped onto the panel and no caption is drawn behind the buttons.
			ControlStyle = (TControlStyle)(((uint)ControlStyle & ~((uint)TControlStyle.csAcceptsControls | (uint)TControlStyle.csSetCaption)) | (uint)TControlStyle.csOpaque);
			if (!Elrevia.Vcl.Controls.Unit.NewStyleControls)
				ControlStyle = ControlStyle | TControlStyle.csFramed;
			// The data link and FHints must exist before InitButtons and InitHints, because
			// InitHints reads FHints.
			FDataLink = new TNavDataLink(this);
			// All ten buttons start visible, which is the 1023 default declared on VisibleButtons.
			FVisibleButtons = TButtonSet.nbFirst | TButtonSet.nbPrior | TButtonSet.nbNext | TButtonSet.nbLast | TButtonSet.nbInsert | TButtonSet.nbDelete | TButtonSet.nbEdit | TButtonSet.nbPost | TButtonSet.nbCancel | TButtonSet.nbRefresh;
			FHints = new TStringList();
			((TStringList)FHints).OnChange += this.HintsChanged;
			InitButtons();
			InitHints();
			BevelOuter = TBevelCut.bvNone;
			BevelInner = TBevelCut.bvNone;
			// Set after the buttons exist, so the layout code in SetBounds and SetSize can size
			// them.
			Width = 241;
			Height = 25;
			// The width becomes 0 here; SetSize sets it again on the next layout.
			ButtonWidth = 0;
			FocusedButton = TNavigateBtn.nbFirst;
			FConfirmDelete = true;
			FullRepaint = false;
		}

		[Browsable(true)]
		[DefaultValue((short)0)]
		public TAlign Align
		{
			get => base.Align;
			set => base.Align = value;
		}

		[SpecialName]
		public TAnchors get_Anchors() => base.Anchors;
		[SpecialName]
		public void set_Anchors(TAnchors Value) => base.Anchors = Value;
		public bool stored_Anchors() => base.stored_Anchors();

		[Browsable(true)]
		public TSizeConstraints Constraints
		{
			get => base.Constraints;
			set => base.Constraints = value;
		}

		[Browsable(true)]
		[DefaultValue((short)(-12))]
		public TCursor DragCursor
		{
			get => base.DragCursor;
			set => base.DragCursor = value;
		}

		[DefaultValue((short)0)]
		[Browsable(true)]
		public TDragKind DragKind
		{
			get => base.DragKind;
			set => base.DragKind = value;
		}

		[DefaultValue((short)0)]
		[Browsable(true)]
		public TDragMode DragMode
		{
			get => base.DragMode;
			set => base.DragMode = value;
		}

		[SpecialName]
		public bool get_Enabled() => base.Enabled;
		[SpecialName]
		public void set_Enabled(bool Value) => base.Enabled = Value;
		public bool stored_Enabled() => base.stored_Enabled();

		[SpecialName]
		public bool get_Ctl3D() => base.Ctl3D;
		[SpecialName]
		public void set_Ctl3D(bool Value) => base.Ctl3D = Value;
		public bool stored_Ctl3D() => base.stored_Ctl3D();

		[DefaultValue((short)(-1))]
		[Browsable(true)]
		public bool ParentCtl3D
		{
			get => base.ParentCtl3D;
			set => base.ParentCtl3D = value;
		}

		[DefaultValue((short)(-1))]
		[Browsable(true)]
		public bool ParentShowHint
		{
			get => base.ParentShowHint;
			set => base.ParentShowHint = value;
		}

		[Browsable(true)]
		public TPopupMenu PopupMenu
		{
			get => base.PopupMenu;
			set => base.PopupMenu = value;
		}

		[SpecialName]
		public bool get_ShowHint() => base.ShowHint;
		[SpecialName]
		public void set_ShowHint(bool Value) => base.ShowHint = Value;
		public bool stored_ShowHint() => base.stored_ShowHint();

		[DefaultValue((short)(-1))]
		[Browsable(true)]
		public TTabOrder TabOrder
		{
			get => base.TabOrder;
			set => base.TabOrder = value;
		}

		[Browsable(true)]
		[DefaultValue((short)0)]
		public bool TabStop
		{
			get => base.TabStop;
			set => base.TabStop = value;
		}

		[SpecialName]
		public bool get_Visible() => base.Visible;
		[SpecialName]
		public void set_Visible(bool Value) => base.Visible = Value;
		public bool stored_Visible() => base.stored_Visible();

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TContextPopupEvent get_OnContextPopup() => base.get_OnContextPopup();
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnContextPopup(TContextPopupEvent Value) => base.set_OnContextPopup(Value);
		public event TContextPopupEvent OnContextPopup
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add => base.OnContextPopup += value;
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove => base.OnContextPopup -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnDblClick() => base.get_OnDblClick();
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnDblClick(TNotifyEvent Value) => base.set_OnDblClick(Value);
		public event TNotifyEvent OnDblClick
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add => base.OnDblClick += value;
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove => base.OnDblClick -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TDragDropEvent get_OnDragDrop() => base.get_OnDragDrop();
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnDragDrop(TDragDropEvent Value) => base.set_OnDragDrop(Value);
		public event TDragDropEvent OnDragDrop
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add => base.OnDragDrop += value;
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove => base.OnDragDrop -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TDragOverEvent get_OnDragOver() => base.get_OnDragOver();
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnDragOver(TDragOverEvent Value) => base.set_OnDragOver(Value);
		public event TDragOverEvent OnDragOver
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add => base.OnDragOver += value;
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove => base.OnDragOver -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TEndDragEvent get_OnEndDock() => base.get_OnEndDock();
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnEndDock(TEndDragEvent Value) => base.set_OnEndDock(Value);
		public event TEndDragEvent OnEndDock
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add => base.OnEndDock += value;
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove => base.OnEndDock -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TEndDragEvent get_OnEndDrag() => base.get_OnEndDrag();
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnEndDrag(TEndDragEvent Value) => base.set_OnEndDrag(Value);
		public event TEndDragEvent OnEndDrag
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add => base.OnEndDrag += value;
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove => base.OnEndDrag -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnEnter() => base.get_OnEnter();
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnEnter(TNotifyEvent Value) => base.set_OnEnter(Value);
		public event TNotifyEvent OnEnter
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add => base.OnEnter += value;
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove => base.OnEnter -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnExit() => base.get_OnExit();
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnExit(TNotifyEvent Value) => base.set_OnExit(Value);
		public event TNotifyEvent OnExit
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add => base.OnExit += value;
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove => base.OnExit -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnResize() => base.get_OnResize();
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnResize(TNotifyEvent Value) => base.set_OnResize(Value);
		public event TNotifyEvent OnResize
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add => base.OnResize += value;
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove => base.OnResize -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TStartDockEvent get_OnStartDock() => base.get_OnStartDock();
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnStartDock(TStartDockEvent Value) => base.set_OnStartDock(Value);
		public event TStartDockEvent OnStartDock
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add => base.OnStartDock += value;
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove => base.OnStartDock -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TStartDragEvent get_OnStartDrag() => base.get_OnStartDrag();
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnStartDrag(TStartDragEvent Value) => base.set_OnStartDrag(Value);
		public event TStartDragEvent OnStartDrag
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add => base.OnStartDrag += value;
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove => base.OnStartDrag -= value;
		}

		[Browsable(true)]
		public TDataSource DataSource
		{
			get => GetDataSource();
			set => SetDataSource(value);
		}

		[Browsable(true)]
		[DefaultValue((short)1023)]
		public TButtonSet VisibleButtons
		{
			get => FVisibleButtons;
			set => SetVisible(value);
		}

		[DefaultValue((short)0)]
		[Browsable(true)]
		public bool Flat
		{
			get => FFlat;
			set => SetFlat(value);
		}

		[Browsable(true)]
		public TStrings Hints
		{
			get => GetHints();
			set => SetHints(value);
		}

		[DefaultValue((short)(-1))]
		[Browsable(true)]
		public bool ConfirmDelete
		{
			get => FConfirmDelete;
			set => FConfirmDelete = value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public ENavClick get_BeforeAction() => FBeforeAction;
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_BeforeAction(ENavClick Value) => FBeforeAction = Value;
		/// <summary>
		/// Holds a single handler. Adding replaces any earlier one instead of combining them, and
		/// removing clears it only if the given handler is the current one.
		/// </summary>
		public event ENavClick BeforeAction
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add => set_BeforeAction(value);
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if (get_BeforeAction() == value)
					set_BeforeAction(null);
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public ENavClick get_OnClick() => FOnNavClick;
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnClick(ENavClick Value) => FOnNavClick = Value;
		/// <summary>
		/// The same single-handler rules as BeforeAction. This OnClick gets the TNavigateBtn that
		/// was pressed, and BtnClick raises it after the data set action.
		/// </summary>
		public event ENavClick OnClick
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add => set_OnClick(value);
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if (get_OnClick() == value)
					set_OnClick(null);
			}
		}

		[ComVisible(false)]
		[CLSCompliant(false)]
		public class DBNavigatorFactory : TCustomPanel.PanelFactoryBase
		{
			public static DBNavigatorFactory DefaultFactory;

			public DBNavigatorFactory()
			{
				FInstanceTypeHandle = typeof(TDBNavigator).TypeHandle;
				FClassParent = TCustomPanel.PanelFactoryBase.bbd;
			}

			/// <summary>
			/// DefaultFactory is built once per process. Running TDBNavigator's class constructor
			/// makes sure its Unit tables are initialized before CreateInstance is used.
			/// </summary>
			static DBNavigatorFactory()
			{
				DefaultFactory = new DBNavigatorFactory();
				RuntimeHelpers.RunClassConstructor(typeof(TDBNavigator).TypeHandle);
			}

			public override object CreateInstance(Component AOwner)
			{
				return new TDBNavigator(AOwner);
			}
		}
	}

}
