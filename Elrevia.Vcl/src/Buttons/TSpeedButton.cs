/*
 * Implements a graphic push button that can stand alone or act as one of a set of mutually
 * exclusive toggle buttons sharing a nonzero GroupIndex under the same Parent. Mouse handlers move
 * FState between up, down and exclusive while a press is tracked. MouseUp decides whether a click
 * happened and, for grouped buttons, toggles Down through SetDown, which tells siblings to release
 * via UpdateExclusive and ButtonPressed. Glyph storage, image counts and final drawing go through
 * the TButtonGlyph held in FGlyph, which the constructor creates and Dispose frees. Paint chooses
 * themed or classic drawing from FState, Flat and the hover flag FMouseInControl.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Vcl;
using Elrevia.Vcl.ActnList;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.ImgList;
using Elrevia.Vcl.Menus;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Themes;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Windows;
namespace Elrevia.Vcl.Buttons
{
	public class TSpeedButton : TGraphicControl
	{
		/// <summary>
		/// Win32 flag values for the classic drawing path in Paint; DFCS_ADJUSTRECT makes
		/// DrawFrameControl shrink PaintRect to the area left inside the frame.
		/// </summary>
		private const uint DFC_BUTTON = 4;
		private const int DFCS_BUTTONPUSH = 0x0010;
		private const int DFCS_PUSHED = 0x0200;
		private const int DFCS_ADJUSTRECT = 0x2000;
		private const int BF_RECT = 0x000F;
		
		/// <summary>
		/// Zero means a standalone button that can never stay Down; buttons with the same nonzero
		/// value on one Parent exclude each other.
		/// </summary>
		internal int FGroupIndex;
		/// <summary>
		/// Typed as object but set to a TButtonGlyph in the constructor; every accessor below casts
		/// it back, so it must keep holding that type.
		/// </summary>
		internal object FGlyph;
		internal bool FDown;
		internal bool FDragging;
		internal bool FAllowAllUp;
		internal TButtonLayout FLayout;
		internal int FSpacing;
		internal bool FTransparent;
		internal int FMargin;
		internal bool FFlat;
		internal bool FMouseInControl;
		/// <summary>
		/// Several checks treat the range bsDown..bsExclusive, compared as integers, as "looks
		/// pressed", so they depend on the enum's declared order.
		/// </summary>
		protected internal TButtonState FState;
		
		/// <summary>
		/// Forces the static initializer of Unit to run before any instance touches
		/// Unit.ButtonCount, Unit.DownStyles or Unit.FillStyles.
		/// </summary>
		static TSpeedButton()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		
		/// <summary>
		/// Reached only from ActionChange when the glyph is empty: sizes the Glyph bitmap to the
		/// image list's cell size and draws image Index into it at the origin.
		/// </summary>
		private void CopyImage(TCustomImageList ImageList, int Index)
		{
			TBitmap Bmp;
			Bmp = Glyph;
			Bmp.Width = ImageList.Width;
			Bmp.Height = ImageList.Height;
			// Fills the whole bitmap first, so pixels the image list leaves undrawn hold one known
			// color rather than old contents.
			Bmp.Canvas.Brush.Color = (TColor) 0x00FF00FF;
			Bmp.Canvas.FillRect(Elrevia.Vcl.Types.Unit.Rect(0, 0, Bmp.Width, Bmp.Height));
			ImageList.Draw(Bmp.Canvas, 0, 0, Index, true);
		}
		
		/// <summary>
		/// Attached as the glyph holder's OnChange in the constructor, so any glyph edit schedules
		/// a repaint.
		/// </summary>
		internal void GlyphChanged(Object Sender)
		{
			Invalidate();
		}
		
		/// <summary>
		/// Sends ButtonPressed to every TSpeedButton under Parent, this one included; ButtonPressed
		/// itself skips the sender and other groups. Does nothing for group 0 or with no Parent.
		/// Example: A and B are in group 1, A is down and B goes down, so A receives the call, sees
		/// both down and releases.
		/// </summary>
		internal void UpdateExclusive()
		{
			int I;
			if ((FGroupIndex != 0) && (Parent != null))
			{
				{
					var _ = 0;
					int _2 = (int) (Parent.ControlCount - 1);
					for (I = _; I <= _2; I++)
					{
						if (Parent.get_Controls(I) is TSpeedButton)
						{
							(Parent.get_Controls(I) as TSpeedButton).ButtonPressed(FGroupIndex, this);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// The as cast is dereferenced directly, so this relies on FGlyph never being anything but
		/// a TButtonGlyph.
		/// </summary>
		internal TBitmap GetGlyph()
		{
			Object GlyphObject;
			GlyphObject = FGlyph;
			TButtonGlyph ButtonGlyph = GlyphObject as TButtonGlyph;
			return ButtonGlyph.Glyph;
		}
		
		internal void SetGlyph(TBitmap Value)
		{
			((TButtonGlyph) (FGlyph)).Glyph = Value;
			Invalidate();
		}
		
		internal TNumGlyphs GetNumGlyphs()
		{
			TNumGlyphs Result = default(TNumGlyphs);
			Object GlyphObject;
			GlyphObject = FGlyph;
			TButtonGlyph ButtonGlyph = GlyphObject as TButtonGlyph;
			Result = ButtonGlyph.NumGlyphs;
			return Result;
		}
		
		/// <summary>
		/// Clamps out-of-range input before storing it: a negative value becomes
		/// TNumGlyphs.MinValue and anything above 4, such as 7, becomes TNumGlyphs.MaxValue. It
		/// repaints only when the stored count actually changes.
		/// </summary>
		internal void SetNumGlyphs(TNumGlyphs Value)
		{
			if ((int) Value < 0)
			{
				Value = TNumGlyphs.MinValue;
			}
			else
			{
				if ((int) Value > (int) (4))
				{
					Value = (TNumGlyphs.MaxValue);
				}
			}
			Object GlyphObject;
			GlyphObject = FGlyph;
			TButtonGlyph ButtonGlyph = GlyphObject as TButtonGlyph;
			if (Value != ButtonGlyph.NumGlyphs)
			{
				((TButtonGlyph) (FGlyph)).NumGlyphs = Value;
				Invalidate();
			}
		}
		
		/// <summary>
		/// Group 0 forces the value to false. A change is accepted only if the button is currently
		/// up or AllowAllUp is set, so assigning false to a down grouped button without AllowAllUp
		/// is ignored; such a button is raised only by ButtonPressed when a sibling goes down.
		/// </summary>
		internal void SetDown(bool Value)
		{
			if (FGroupIndex == 0)
			{
				Value = false;
			}
			if (Value != FDown)
				if (!FDown || FAllowAllUp)
				{
					{
						{
							// FDown is set before the sibling broadcast below, so each sibling's
							// ButtonPressed sees Button.Down as true.
							FDown = Value;
						}
						if (Value)
						{
							// Schedules a repaint only when the button was drawn up; FState is set
							// to bsExclusive right after, before painting happens.
							if (FState == TButtonState.bsUp)
							{
								Invalidate();
							}
							{
								FState = TButtonState.bsExclusive;
							}
						}
						else
						{
							{
								FState = TButtonState.bsUp;
							}
							{
								Repaint();
							}
						}
					}
					{
						{
							if (Value)
							{
								UpdateExclusive();
							}
						}
					}
				}
		}
		
		internal void SetFlat(bool Value)
		{
			if (Value != FFlat)
			{
				{
					FFlat = Value;
				}
				Invalidate();
			}
		}
		
		/// <summary>
		/// ButtonPressed copies the sender's AllowAllUp into every button of its group, so this
		/// broadcast makes the new setting apply to the whole group.
		/// </summary>
		internal void SetAllowAllUp(bool Value)
		{
			if (FAllowAllUp != Value)
			{
				FAllowAllUp = Value;
				UpdateExclusive();
			}
		}
		
		/// <summary>
		/// Broadcasting with the new index releases any down buttons in the new group if this one
		/// is down, and hands them this button's AllowAllUp. Setting 0 leaves FDown untouched.
		/// </summary>
		internal void SetGroupIndex(int Value)
		{
			if (FGroupIndex != Value)
			{
				FGroupIndex = Value;
				UpdateExclusive();
			}
		}
		
		internal void SetLayout(TButtonLayout Value)
		{
			if (FLayout != Value)
			{
				FLayout = Value;
				Invalidate();
			}
		}
		
		internal void SetSpacing(int Value)
		{
			if (Value != FSpacing)
			{
				FSpacing = Value;
				Invalidate();
			}
		}
		
		/// <summary>
		/// csOpaque is cleared while transparent and set otherwise, keeping the control style in
		/// step with FTransparent.
		/// </summary>
		internal void SetTransparent(bool Value)
		{
			if (Value != FTransparent)
			{
				{
					FTransparent = Value;
				}
				if (Value)
				{
					ControlStyle = ControlStyle & ~ TControlStyle.csOpaque;
				}
				else
				{
					{
						ControlStyle = ControlStyle | TControlStyle.csOpaque;
					}
				}
				Invalidate();
			}
		}
		
		/// <summary>
		/// Values below -1 are ignored, so -5 leaves the margin as it was; -1 is the value the
		/// constructor sets.
		/// </summary>
		internal void SetMargin(int Value)
		{
			if ((Value != FMargin) && (Value >= -1))
			{
				FMargin = Value;
				Invalidate();
			}
		}
		
		/// <summary>
		/// Only flat, enabled buttons track hover. FMouseInControl is recomputed from the control
		/// that FindDragTarget reports at the cursor, and one of two messages is sent to the button
		/// itself depending on the result.
		/// </summary>
		internal void UpdateTracking()
		{
			if (FFlat && Enabled)
			{
				TPoint CursorPos;
				Elrevia.Vcl.Windows.Unit.GetCursorPos(out CursorPos);
				FMouseInControl = ! Equals(Elrevia.Vcl.Controls.Unit.FindDragTarget(CursorPos, true), this);
				if (FMouseInControl)
				{
					Perform(45076, 0, 0);
				}
				else
				{
					Perform(45075, 0, 0);
				}
			}
		}
		
		/// <summary>
		/// Called on each sibling by the pressing button's UpdateExclusive. When both the sender
		/// and this button are down, this one is raised without a further broadcast, and a linked
		/// TCustomAction is unchecked. AllowAllUp is copied for every other member of the group
		/// either way.
		/// </summary>
		internal void ButtonPressed(int Group, TSpeedButton Button)
		{
			if ((Group == FGroupIndex) && (! object.Equals(Button, this)))
			{
				if (Button.Down && FDown)
				{
					FDown = false;
					FState = (TButtonState.bsUp);
					TCustomAction CustomAction = this.Action as TCustomAction;
					if (CustomAction != null)
					{
						CustomAction.Checked = false;
					}
					Invalidate();
				}
				FAllowAllUp = Button.AllowAllUp;
			}
		}
		
		/// <summary>
		/// A double click is passed on as DblClick only while the button is down.
		/// </summary>
		public virtual void WMLButtonDblClk(ref TWMMouse Message)
		{
			base.WMLButtonDblClk(ref Message);
			if (FDown)
			{
				DblClick();
			}
		}
		
		/// <summary>
		/// Rebuilds the glyph images for the up or disabled state, rechecks hover and repaints at
		/// once instead of waiting for an invalidate.
		/// </summary>
		public virtual void CMEnabledChanged(ref TMessage Message)
		{
			TButtonState NewState;
			if(Enabled)
			{
				NewState = TButtonState.bsUp;
			}
			else
			{
				NewState = TButtonState.bsDisabled;
			}
			((TButtonGlyph) (FGlyph)).CreateButtonGlyph(NewState);
			UpdateTracking();
			Repaint();
		}
		
		/// <summary>
		/// When the key is the caption's accelerator and the button is enabled, visible and on a
		/// showing Parent, it clicks and sets Result to 1 to mark the key as handled. Otherwise the
		/// message goes to DefaultHandler.
		/// </summary>
		public virtual void CMDialogChar(ref TWMKey Message)
		{
			if ((Forms.Unit.IsAccel(Message.CharCode, Caption)) && Enabled && Visible && (Parent != null) && Parent.Showing)
			{
				Click();
				Message.Result = 1;
			}
			else
			{
				// DefaultHandler takes a ref object, so the message goes through an object local
				// and is read back afterwards in case the handler replaced it.
				object MessageObject = Message;
				DefaultHandler(ref MessageObject);
				Message = MessageObject as TWMKey;
			}
		}
		
		public virtual void CMFontChanged(ref TMessage Message)
		{
			Invalidate();
		}
		
		public virtual void CMTextChanged(ref TMessage Message)
		{
			Invalidate();
		}
		
		/// <summary>
		/// Drops the glyph's cached images and rebuilds them for the current FState after a system
		/// color change.
		/// </summary>
		public virtual void CMSysColorChange(ref TMessage Message)
		{
			{
				{
					object GlyphObject;
					GlyphObject = FGlyph;
					TButtonGlyph ButtonGlyph = GlyphObject as TButtonGlyph;
					ButtonGlyph.Invalidate();
					ButtonGlyph.CreateButtonGlyph(FState);
				}
			}
		}
		
		/// <summary>
		/// Hover is taken for a flat, enabled button not yet marked hovered, without automatic drag
		/// mode and with no window holding mouse capture. It is also taken whenever themes are
		/// enabled. It is never taken at design time, and a repaint happens only when the button is
		/// enabled.
		/// </summary>
		public virtual void CMMouseEnter(ref TMessage Message)
		{
			bool MouseOverCheck;
			base.CMMouseEnter(ref Message);
			if (FFlat && (! FMouseInControl) && Enabled && (DragMode != TDragMode.dmAutomatic) && (Elrevia.Vcl.Windows.Unit.GetCapture() == 0))
			{
				MouseOverCheck = true;
			}
			else
			{
				MouseOverCheck = false;
			}
			if (MouseOverCheck || Elrevia.Vcl.Themes.Unit.ThemeServices().ThemesEnabled)
			{
				{
					if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
					{
						FMouseInControl = true;
						if (Enabled)
						{
							Repaint();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Clears hover when a flat, hovered, enabled button is not mid-press, or whenever themes
		/// are enabled. Unlike CMMouseEnter there is no design-time check.
		/// </summary>
		public virtual void CMMouseLeave(ref TMessage Message)
		{
			bool MouseOverCheck;
			base.CMMouseLeave(ref Message);
			{
				if (FFlat && FMouseInControl && Enabled && (! (FDragging)))
				{
					MouseOverCheck = true;
				}
				else
				{
					MouseOverCheck = false;
				}
			}
			if (MouseOverCheck || Elrevia.Vcl.Themes.Unit.ThemeServices().ThemesEnabled)
			{
				{
					FMouseInControl = false;
					if (Enabled)
					{
						Repaint();
					}
				}
			}
		}
		
		/// <summary>
		/// The action's GroupIndex is adopted when defaults are checked or this button has none.
		/// Its image is copied only into an empty glyph and only when ImageIndex is inside the
		/// list. For example, ImageIndex 3 with Count 3 is skipped.
		/// </summary>
		protected internal override void ActionChange(Object Sender, bool CheckDefaults)
		{
			base.ActionChange(Sender, CheckDefaults);
			if (Sender is TCustomAction)
			{
				TCustomAction A = Sender as TCustomAction;
				if (CheckDefaults || (GroupIndex == 0))
				{
					GroupIndex = A.GroupIndex;
				}
				if (Glyph.Empty && (A.ActionList != null) && (A.ActionList.Images != null) && (A.ImageIndex >= 0) && (A.ImageIndex < A.ActionList.Images.Count))
				{
					CopyImage(A.ActionList.Images, A.ImageIndex);
				}
			}
		}
		
		protected internal override TControlActionLink.ActionLinkFactory GetActionLinkClass()
		{
			return TSpeedButtonActionLink.SpeedButtonActionLinkFactory.SharedInstance;
		}
		
		/// <summary>
		/// The button's palette is the glyph bitmap's palette.
		/// </summary>
		[return: Windows.HPALETTE]
		protected internal override uint GetPalette()
		{
			return (Glyph.Palette);
		}
		
		/// <summary>
		/// After streaming, builds the glyph images for the enabled or disabled state, as
		/// CMEnabledChanged does at run time.
		/// </summary>
		protected internal override void Loaded()
		{
			TButtonState NewState;
			base.Loaded();
			if (Enabled)
			{
				NewState = TButtonState.bsUp;
			}
			else
			{
				NewState = (TButtonState.bsDisabled);
			}
			((TButtonGlyph) (FGlyph)).CreateButtonGlyph(NewState);
		}
		
		/// <summary>
		/// Only a left press on an enabled button starts tracking. A button already down keeps its
		/// state, but FDragging is still set so MouseMove and MouseUp handle the press.
		/// </summary>
		protected internal override void MouseDown(TMouseButton Button, TShiftState Shift, int X, int Y)
		{
			base.MouseDown(Button, Shift, X, Y);
			if ((Button == TMouseButton.mbLeft) && Enabled)
			{
				{
					if (! FDown)
					{
						FState = TButtonState.bsDown;
						Invalidate();
					}
				}
				FDragging = true;
			}
		}
		
		/// <summary>
		/// While a press is tracked, the state follows the pointer. An up button shows bsDown
		/// inside its client area and bsUp outside; a down button shows bsExclusive. The repaint
		/// happens only on a real change. Example: press, drag out, bsUp, drag back, bsDown.
		/// </summary>
		protected internal override void MouseMove(TShiftState Shift, int X, int Y)
		{
			base.MouseMove(Shift, X, Y);
			if (FDragging)
			{
				TButtonState NewState;
				if (! FDown)
				{
					NewState = TButtonState.bsUp;
				}
				else
				{
					NewState = (TButtonState.bsExclusive);
				}
				if ((X >= 0) && (X < ClientWidth) && (Y >= 0) && (Y <= ClientHeight))
				{
					if (FDown)
					{
						NewState = TButtonState.bsExclusive;
					}
					else
					{
						NewState = (TButtonState.bsDown);
					}
				}
				if (NewState != FState)
				{
					FState = NewState;
					Invalidate();
				}
			}
			else
			{
				// With no press in progress, hover is rechecked only while the button is not yet
				// marked hovered.
				if (! FMouseInControl)
				{
					UpdateTracking();
				}
			}
		}
		
		/// <summary>
		/// Ends a tracked press. A release inside the client area counts as a click. Standalone
		/// buttons return to bsUp and drop hover. Grouped buttons toggle Down on a click, or go
		/// back to bsExclusive on a cancelled release if they are down. Click fires after the state
		/// is settled, and hover is rechecked last.
		/// </summary>
		protected internal override void MouseUp(TMouseButton Button, TShiftState Shift, int X, int Y)
		{
			bool DoClick;
			base.MouseUp(Button, Shift, X, Y);
			if (FDragging)
			{
				{
					FDragging = false;
					{
						if ((X < 0) || (X >= ClientWidth) || (Y < 0) || (Y > ClientHeight))
						{
							DoClick = false;
						}
						else
						{
							DoClick = true;
						}
					}
					if (FGroupIndex == 0)
					{
						{
							FState = TButtonState.bsUp;
						}
						{
							FMouseInControl = false;
						}
						if (DoClick)
						{
							{
								TButtonState CurrentState;
								CurrentState = this.FState;
								if ((((int) CurrentState < (int) (TButtonState.bsDown))) || (((int) CurrentState > (int) (TButtonState.bsExclusive))))
								{
									Invalidate();
								}
							}
						}
					}
					else
					{
						if (DoClick)
						{
							{
								// SetDown may refuse. With AllowAllUp off, clicking a down grouped
								// button leaves it down, yet Click below still fires.
								SetDown(! FDown);
							}
							{
								if (FDown)
								{
									Repaint();
								}
							}
						}
						else
						{
							{
								if (FDown)
								{
									{
										FState = TButtonState.bsExclusive;
									}
								}
							}
							Repaint();
						}
					}
				}
				{
					{
						if (DoClick)
						{
							Click();
						}
						{
							UpdateTracking();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// FState is first brought in line with Enabled: disabling forces bsDisabled and cancels
		/// any press, and re-enabling restores bsExclusive for a down grouped button, otherwise
		/// bsUp. The frame is then drawn themed or classic, and the glyph and caption are finally
		/// drawn by TButtonGlyph inside whatever PaintRect remains.
		/// </summary>
		protected internal override void Paint()
		{
			TThemedToolBar ToolBar;
			TThemedButton Button;
			int Flags;
			TRect PaintRect;
			TPoint GlyphPos;
			if (! Enabled)
			{
				FState = TButtonState.bsDisabled;
				FDragging = false;
			}
			else if (FState == TButtonState.bsDisabled)
			{
				if (FDown && (GroupIndex != 0))
				{
					FState = TButtonState.bsExclusive;
				}
				else
				{
					FState = TButtonState.bsUp;
				}
			}
			Canvas.Font = Font;
			if (Elrevia.Vcl.Themes.Unit.ThemeServices().ThemesEnabled)
			{
				Elrevia.Vcl.Controls.Unit.PerformEraseBackground(this, Canvas.Handle);
				if (! Enabled)
				{
					Button = TThemedButton.tbPushButtonDisabled;
				}
				else
				{
					{
						TButtonState CurrentState;
						CurrentState = this.FState;
						if ((((int) CurrentState >= (int) (TButtonState.bsDown))) && (((int) CurrentState <= (int) (TButtonState.bsExclusive))))
						{
							Button = (TThemedButton.tbPushButtonPressed);
						}
						else
						{
							if (MouseInControl)
							{
								Button = TThemedButton.tbPushButtonHot;
							}
							else
							{
								Button = TThemedButton.tbPushButtonNormal;
							}
						}
					}
				}
				// Flat buttons map the chosen push-button element to the matching toolbar element;
				// ttbToolBarDontCare means the push-button element is drawn instead.
				ToolBar = TThemedToolBar.ttbToolBarDontCare;
				if (FFlat)
				{
					switch (Button)
					{
						case TThemedButton.tbPushButtonPressed:
							ToolBar = TThemedToolBar.ttbButtonPressed;
							break;
						case TThemedButton.tbPushButtonHot:
							ToolBar = TThemedToolBar.ttbButtonHot;
							break;
						case TThemedButton.tbPushButtonNormal:
							ToolBar = TThemedToolBar.ttbButtonNormal;
							break;
						case TThemedButton.tbPushButtonDisabled:
							ToolBar = TThemedToolBar.ttbButtonDisabled;
							break;
					}
				}
				PaintRect = ClientRect;
				// Whichever element is drawn, PaintRect is replaced by that element's content
				// rectangle so the glyph stays inside the frame.
				if (ToolBar == TThemedToolBar.ttbToolBarDontCare)
				{
					TThemedElementDetails Details;
					Details = (Elrevia.Vcl.Themes.Unit.ThemeServices().GetElementDetails(Button));
					Elrevia.Vcl.Themes.Unit.ThemeServices().DrawElement(Canvas.Handle, Details, PaintRect);
					PaintRect = Elrevia.Vcl.Themes.Unit.ThemeServices().ContentRect(Canvas.Handle, Details, PaintRect);
				}
				else
				{
					{
						TThemedElementDetails Details;
						Details = (Elrevia.Vcl.Themes.Unit.ThemeServices().GetElementDetails(ToolBar));
						Elrevia.Vcl.Themes.Unit.ThemeServices().DrawElement(Canvas.Handle, Details, PaintRect);
						PaintRect = Elrevia.Vcl.Themes.Unit.ThemeServices().ContentRect(Canvas.Handle, Details, PaintRect);
					}
				}
				// A pressed look shifts the glyph one pixel right; a pressed flat toolbar element
				// also switches the font to a fixed system color value.
				if (Button == TThemedButton.tbPushButtonPressed)
				{
					if (ToolBar != TThemedToolBar.ttbToolBarDontCare)
					{
						Canvas.Font.Color = (TColor) (-16777202);
					}
					GlyphPos = Elrevia.Vcl.Types.Unit.Point(1, 0);
				}
				else
				{
					GlyphPos = (Elrevia.Vcl.Types.Unit.Point(0, 0));
				}
				((TButtonGlyph) (FGlyph)).Draw(Canvas, PaintRect, GlyphPos, Caption, FLayout, FMargin, FSpacing, FState, Transparent, DrawTextBiDiModeFlags(0));
			}
			else
			{
				// Classic path: non-flat buttons get a push frame, with DFCS_PUSHED added for
				// states in bsDown..bsExclusive.
				PaintRect = Elrevia.Vcl.Types.Unit.Rect(0, 0, Width, Height);
				if (! FFlat)
				{
					Flags = DFCS_BUTTONPUSH | DFCS_ADJUSTRECT;
					{
						TButtonState CurrentState;
						CurrentState = this.FState;
						if ((((int) CurrentState >= (int) (TButtonState.bsDown))) && (((int) CurrentState <= (int) (TButtonState.bsExclusive))))
						{
							Flags = Flags | DFCS_PUSHED;
						}
					}
					Elrevia.Vcl.Windows.Unit.DrawFrameControl(Canvas.Handle, ref PaintRect, DFC_BUTTON, (uint) Flags);
				}
				else
				{
					{
						// A flat button draws an edge only when pressed, when hovered and not
						// disabled, or at design time; otherwise it fills with Color unless
						// transparent. In both cases PaintRect then shrinks by one pixel per side.
						bool DrawBorder;
						TButtonState CurrentState;
						CurrentState = this.FState;
						if ((((int) CurrentState >= (int) (TButtonState.bsDown))) && (((int) CurrentState <= (int) (TButtonState.bsExclusive))))
						{
							DrawBorder = true;
						}
						else
						{
							if ((FMouseInControl && (FState != TButtonState.bsDisabled)) || ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0))
							{
								DrawBorder = true;
							}
							else
							{
								DrawBorder = false;
							}
						}
						if(DrawBorder)
						{
							int StyleIndex;
							CurrentState = this.FState;
							if ((((int) CurrentState < (int) (TButtonState.bsDown))) || (((int) CurrentState > (int) (TButtonState.bsExclusive))))
							{
								StyleIndex = 0;
							}
							else
							{
								StyleIndex = 1;
							}
							{
								// Entry 0 of Unit.DownStyles is used outside bsDown..bsExclusive
								// and entry 1 inside. Unit.FillStyles is indexed by Transparent
								// and combined with BF_RECT so all four sides are drawn.
								Elrevia.Vcl.Windows.Unit.DrawEdge(Canvas.Handle, ref PaintRect, (uint) Unit.DownStyles[StyleIndex], (uint) (Unit.FillStyles[Transparent ? 1 : 0] | BF_RECT));
							}
						}
						else
						{
							if (! Transparent)
							{
								Canvas.Brush.Color = Color;
								Canvas.FillRect(PaintRect);
							}
						}
						Elrevia.Vcl.Windows.Unit.InflateRect(ref PaintRect, -1, -1);
					}
				}
				{
					TButtonState CurrentState;
					CurrentState = this.FState;
					// A latched (bsExclusive) button is filled with a two-color pattern brush
					// unless it is flat and hovered. Any pressed state offsets the glyph by (1,1).
					if ((((int) CurrentState >= (int) (TButtonState.bsDown))) && (((int) CurrentState <= (int) (TButtonState.bsExclusive))))
					{
						if (FState == TButtonState.bsExclusive)
						{
							if ((! FFlat) || (! FMouseInControl))
							{
								Canvas.Brush.Bitmap = Elrevia.Vcl.Graphics.Unit.AllocPatternBitmap((TColor) (-16777201), (TColor) (-16777196));
								Canvas.FillRect(PaintRect);
							}
						}
						GlyphPos.X = 1;
						GlyphPos.Y = 1;
					}
					else
					{
						GlyphPos.X = 0;
						GlyphPos.Y = 0;
					}
				}
				((TButtonGlyph) (FGlyph)).Draw(Canvas, PaintRect, GlyphPos, Caption, FLayout, FMargin, FSpacing, FState, Transparent, DrawTextBiDiModeFlags(0));
			}
		}
		
		/// <summary>
		/// Read by the themed branch of Paint to choose the hot element.
		/// </summary>
		protected internal bool MouseInControl
		{
			get
			{
				return FMouseInControl;
			}
		}
		
		/// <summary>
		/// Defaults here match the DefaultValue attributes below (Spacing 4, Margin -1). csOpaque
		/// is left out of ControlStyle, in step with FTransparent being true. Each construction
		/// adds one to Unit.ButtonCount.
		/// </summary>
		public TSpeedButton(System.ComponentModel.Component AOwner) : base(AOwner)
		{
			FGlyph = new TButtonGlyph();
			((TButtonGlyph) (FGlyph)).set_OnChange(new TNotifyEvent(GlyphChanged));
			SetBounds(0, 0, 23, 22);
			ControlStyle = (TControlStyle.csCaptureMouse | TControlStyle.csDoubleClicks);
			ParentFont = true;
			Color = (TColor) (-16777201);
			FSpacing = 4;
			FMargin = -1;
			FLayout = TButtonLayout.blGlyphLeft;
			FTransparent = true;
			Unit.ButtonCount++;
		}
		
		/// <summary>
		/// Disposed_ guards the body so Unit.ButtonCount is decremented once even if Dispose is
		/// called again. The base is disposed before the glyph holder is freed.
		/// </summary>
		public override void Dispose()
		{
			if (! Disposed_)
			{
				Unit.ButtonCount = Unit.ButtonCount - 1;
				base.Dispose();
				((TButtonGlyph) (FGlyph)).Free();
				Disposed_ = true;
			}
		}
		
		protected internal override void Click()
		{
			base.Click();
		}
		
		[BrowsableAttribute(true)]
		public TBasicAction Action
		{
			get
			{
				return base.Action;
			}
			set
			{
				base.Action = value;
			}
		}
		
		[BrowsableAttribute(true)]
		[DefaultValueAttribute((short) 0)]
		public bool AllowAllUp
		{
			get
			{
				return FAllowAllUp;
			}
			set
			{
				SetAllowAllUp(value);
			}
		}
		
		public TAnchors Anchors
		{
			get
			{
				return base.Anchors;
			}
			set
			{
				base.Anchors = value;
			}
		}
		
		public bool stored_Anchors()
		{
			return base.stored_Anchors();
		}
		
		public TBiDiMode BiDiMode
		{
			get
			{
				return base.BiDiMode;
			}
			set
			{
				base.BiDiMode = value;
			}
		}
		
		public bool stored_BiDiMode()
		{
			return base.stored_BiDiMode();
		}
		
		[BrowsableAttribute(true)]
		public TSizeConstraints Constraints
		{
			get
			{
				return base.Constraints;
			}
			[param: In]
			set
			{
				base.Constraints = value;
			}
		}
		
		/// <summary>
		/// Setting a new value releases down buttons in the target group when this one is down,
		/// through SetGroupIndex.
		/// </summary>
		[DefaultValueAttribute(0)]
		[BrowsableAttribute(true)]
		public int GroupIndex
		{
			get
			{
				return FGroupIndex;
			}
			set
			{
				SetGroupIndex(value);
			}
		}
		
		/// <summary>
		/// Assignments go through SetDown, so on a group-0 button they always leave it up, and
		/// false is ignored on a down grouped button unless AllowAllUp is set.
		/// </summary>
		[BrowsableAttribute(true)]
		[DefaultValueAttribute((short) 0)]
		public bool Down
		{
			get
			{
				return FDown;
			}
			set
			{
				SetDown(value);
			}
		}
		
		public string Caption
		{
			[return: TCaption]
			get
			{
				return base.Caption;
			}
			[param: In]
			[param: TCaption]
			set
			{
				base.Caption = value;
			}
		}
		
		public bool stored_Caption()
		{
			return base.stored_Caption();
		}
		
		public bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
			}
		}
		
		public bool stored_Enabled()
		{
			return base.stored_Enabled();
		}
		
		[DefaultValueAttribute((short) 0)]
		[BrowsableAttribute(true)]
		public bool Flat
		{
			get
			{
				return FFlat;
			}
			set
			{
				SetFlat(value);
			}
		}
		
		public TFont Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
			}
		}
		
		public bool stored_Font()
		{
			return base.stored_Font();
		}
		
		[BrowsableAttribute(true)]
		public TBitmap Glyph
		{
			get
			{
				return GetGlyph();
			}
			set
			{
				SetGlyph(value);
			}
		}
		
		[BrowsableAttribute(true)]
		[DefaultValueAttribute((short) 0)]
		public TButtonLayout Layout
		{
			get
			{
				return FLayout;
			}
			set
			{
				SetLayout(value);
			}
		}
		
		[BrowsableAttribute(true)]
		[DefaultValueAttribute(-1)]
		public int Margin
		{
			get
			{
				return FMargin;
			}
			set
			{
				SetMargin(value);
			}
		}
		
		/// <summary>
		/// Stored on the glyph holder rather than in a field here, and clamped by SetNumGlyphs.
		/// </summary>
		[BrowsableAttribute(true)]
		[DefaultValueAttribute((short) 1)]
		public TNumGlyphs NumGlyphs
		{
			get
			{
				return GetNumGlyphs();
			}
			set
			{
				SetNumGlyphs(value);
			}
		}
		
		[BrowsableAttribute(true)]
		[DefaultValueAttribute((short) (-1))]
		public bool ParentFont
		{
			get
			{
				return base.ParentFont;
			}
			set
			{
				base.ParentFont = value;
			}
		}
		
		[BrowsableAttribute(true)]
		[DefaultValueAttribute((short) (-1))]
		public bool ParentShowHint
		{
			get
			{
				return base.ParentShowHint;
			}
			set
			{
				base.ParentShowHint = value;
			}
		}
		
		[BrowsableAttribute(true)]
		[DefaultValueAttribute((short) (-1))]
		public bool ParentBiDiMode
		{
			get
			{
				return base.ParentBiDiMode;
			}
			set
			{
				base.ParentBiDiMode = value;
			}
		}
		
		[BrowsableAttribute(true)]
		public TPopupMenu PopupMenu
		{
			get
			{
				return base.PopupMenu;
			}
			set
			{
				base.PopupMenu = value;
			}
		}
		
		public bool ShowHint
		{
			get
			{
				return base.ShowHint;
			}
			set
			{
				base.ShowHint = value;
			}
		}
		
		public bool stored_ShowHint()
		{
			return base.stored_ShowHint();
		}
		
		[DefaultValueAttribute(4)]
		[BrowsableAttribute(true)]
		public int Spacing
		{
			get
			{
				return FSpacing;
			}
			set
			{
				SetSpacing(value);
			}
		}
		
		[DefaultValueAttribute((short) (-1))]
		[BrowsableAttribute(true)]
		public bool Transparent
		{
			get
			{
				return FTransparent;
			}
			set
			{
				SetTransparent(value);
			}
		}
		
		public bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}
		
		public bool stored_Visible()
		{
			return base.stored_Visible();
		}
		
		/// <summary>
		/// These accessors carry MethodImplOptions.Synchronized, so calls on one instance are
		/// serialized by the runtime's lock on that instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnClick()
		{
			return base.get_OnClick();
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnClick(TNotifyEvent Value)
		{
			base.set_OnClick(Value);
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		public bool stored_OnClick()
		{
			return base.stored_OnClick();
		}
		
		public event TNotifyEvent OnClick
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				base.OnClick += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				base.OnClick -= value;
			}
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnDblClick()
		{
			return base.get_OnDblClick();
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnDblClick(TNotifyEvent Value)
		{
			base.set_OnDblClick(Value);
		}
		
		public event TNotifyEvent OnDblClick
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				base.OnDblClick += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				base.OnDblClick -= value;
			}
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		public TMouseEvent get_OnMouseDown()
		{
			return base.get_OnMouseDown();
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnMouseDown(TMouseEvent Value)
		{
			base.set_OnMouseDown(Value);
		}
		
		public event TMouseEvent OnMouseDown
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				base.OnMouseDown += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				base.OnMouseDown -= value;
			}
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		public TMouseMoveEvent get_OnMouseMove()
		{
			return base.get_OnMouseMove();
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnMouseMove(TMouseMoveEvent Value)
		{
			base.set_OnMouseMove(Value);
		}
		
		public event TMouseMoveEvent OnMouseMove
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				base.OnMouseMove += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				base.OnMouseMove -= value;
			}
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		public TMouseEvent get_OnMouseUp()
		{
			return base.get_OnMouseUp();
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnMouseUp(TMouseEvent Value)
		{
			base.set_OnMouseUp(Value);
		}
		
		public event TMouseEvent OnMouseUp
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				base.OnMouseUp += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				base.OnMouseUp -= value;
			}
		}
		
		/// <summary>
		/// Creates TSpeedButton instances for a given owner; FClassParent links it to the
		/// TGraphicControl factory.
		/// </summary>
		[ComVisibleAttribute(false)]
		[CLSCompliantAttribute(false)]
		public class SpeedButtonFactory : TGraphicControl.ControlFactory
		{
			public static SpeedButtonFactory SharedInstance;
			
			public SpeedButtonFactory()
			{
				FInstanceTypeHandle = typeof(TSpeedButton).TypeHandle;
				FClassParent = Elrevia.Vcl.Controls.TGraphicControl.ControlFactory.Instance;
			}
			
			/// <summary>
			/// SharedInstance is built first, then TSpeedButton's static constructor is forced to
			/// run, which in turn runs Unit's initializer.
			/// </summary>
			static SpeedButtonFactory()
			{
				SharedInstance = new SpeedButtonFactory();
				RuntimeHelpers.RunClassConstructor(typeof(TSpeedButton).TypeHandle);
			}
			
			public override object CreateInstance(System.ComponentModel.Component AOwner)
			{
				return new TSpeedButton(AOwner);
			}
			
		}
		
	}
	
}
