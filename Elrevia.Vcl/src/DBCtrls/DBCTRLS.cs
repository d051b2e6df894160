/*
 * Connects a dataset to its navigator, makes navigator buttons repeat their click while held down,
 * and lets the user resize a neighbouring control by dragging a splitter bar. TNavDataLink passes
 * its dataset notifications on to the TDBNavigator it was built for. TNavButton starts a timer on
 * mouse down, fires Click from it while the button stays pressed, and stops it on mouse up.
 * TSplitter handles a drag in a fixed order: MouseDown finds the neighbour and its size limits and
 * draws an inverted line, MouseMove moves the line or resizes live, and MouseUp applies the size
 * and calls StopSizing to release everything. Each type has a small factory class whose static
 * constructor makes sure the type's own static constructor has run.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Buttons;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.ExtCtrls;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System;
// TNavDataLink joins with TDBNavigator (DBCtrls); TSplitter below builds too.
namespace Elrevia.Vcl.DBCtrls
{
	public class TNavDataLink : TDataLink
	{
		/// <summary>
		/// Navigator that receives the notifications; each override does nothing while this is
		/// null, as it is after Dispose.
		/// </summary>
		internal TDBNavigator FNavigator;

		protected internal override void EditingChanged()
		{
			if (FNavigator != null)
			{
				FNavigator.EditingChanged();
			}
		}

		protected internal override void DataSetChanged()
		{
			if (FNavigator != null)
			{
				FNavigator.DataChanged();
			}
		}

		protected internal override void ActiveChanged()
		{
			if (FNavigator != null)
			{
				FNavigator.ActiveChanged();
			}
		}

		/// <summary>
		/// The navigator is stored as given; a null ANav gives a link that ignores every
		/// notification.
		/// </summary>
		public TNavDataLink(TDBNavigator ANav) : base()
		{
			FNavigator = ANav;
			VisualControl = true;
		}

		public override void Dispose()
		{
			// Disposed_ makes repeated Dispose calls no-ops; the navigator reference is cleared
			// first so notifications that come later are dropped by the null checks.
			if (!Disposed_)
			{
				FNavigator = null;
				base.Dispose();
				Disposed_ = true;
			}
		}

		[CLSCompliant(false)]
		[ComVisible(false)]
		public class NavDataLinkFactory : TDataLink.DataLinkClass
		{
			public static NavDataLinkFactory Instance = new NavDataLinkFactory();

			public NavDataLinkFactory() : base()
			{
				FInstanceTypeHandle = typeof(TNavDataLink).TypeHandle;
				FClassParent = Elrevia.Vcl.Db.TDataLink.DataLinkClass.DataLinkInstance;
			}

			static NavDataLinkFactory()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TNavDataLink).TypeHandle);
			}

			/// <summary>
			/// This is virtual rather than an override because it takes a TDBNavigator instead of a
			/// Component owner.
			/// </summary>
			public virtual object CreateInstance(TDBNavigator ANav)
			{
				return new TNavDataLink(ANav);
			}
		}
		static TNavDataLink()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
	}
    public class TNavButton : TSpeedButton
    {
        /// <summary>
        /// Which navigator action this button stands for; Paint compares it with the navigator's
        /// FocusedButton.
        /// </summary>
        internal TNavigateBtn FIndex;
        internal TNavButtonStyle FNavStyle;
        /// <summary>
        /// Created on the first mouse down that allows repeating, owned by this button, and reused
        /// after that.
        /// </summary>
        internal TTimer FRepeatTimer;

        /// <summary>
        /// MouseDown sets the first delay to 400 ms; from the first tick on, the interval is 100
        /// ms, so held buttons repeat faster after the initial pause.
        /// </summary>
        internal void TimerExpired(object Sender)
        {
            FRepeatTimer.Interval = 100;
            // Clicks only while the button is still drawn down and holds the mouse capture; if the
            // pointer has left, ticks do nothing until the button is released.
            if
            (
                FState == Elrevia.Vcl.Buttons.TButtonState.bsDown && MouseCapture
            )
            {
                try
                {
                    Click();
                }
                catch (Exception ex)
                {
                    // Non-Exception throws arrive wrapped in RuntimeWrappedException, so the inner
                    // object is taken out before it is stored in Unit.bfr.
                    object E = ex is RuntimeWrappedException ? ((RuntimeWrappedException)ex).WrappedException : ex;
                    Elrevia.Delphi.System.Unit.bfr = E;
                    // Stops the repeat so the failing click is not retried every 100 ms, then
                    // rethrows the original exception.
                    FRepeatTimer.Enabled = false;
                    throw;
                }
            }
        }

        protected internal override void Paint()
        {
            base.Paint();

            // Draws the focus mark only when the navigator's window has keyboard focus and this is
            // its focused button.
            if
            (
                Elrevia.Vcl.Windows.Unit.GetFocus() == Parent.Handle && FIndex == (Parent as TDBNavigator).FocusedButton
            )
            {
                // Example: on a 25x25 button the rectangle becomes (3,3)-(22,22), and
                // (4,4)-(23,23) while pressed, so it moves with the pressed face.
                Elrevia.Vcl.Types.TRect R = Elrevia.Vcl.Types.Unit.Bounds(0, 0, Width, Height);
                
                Elrevia.Vcl.Windows.Unit.InflateRect(ref R, -3, -3);

                if (FState == Elrevia.Vcl.Buttons.TButtonState.bsDown)
                {
                    Elrevia.Vcl.Types.Unit.OffsetRect(ref R, 1, 1);
                }

                Canvas.Brush.Style = Elrevia.Vcl.Graphics.TBrushStyle.bsSolid;
                
                Font.Color = Elrevia.Vcl.Graphics.TColor.clBtnShadow;
                
                Elrevia.Vcl.Windows.Unit.DrawFocusRect(Canvas.Handle, ref R);
            }
        }

        protected internal override void MouseDown(Elrevia.Vcl.Controls.TMouseButton Button, Elrevia.Vcl.Classes.TShiftState Shift, int X, int Y)
        {
            base.MouseDown(Button, Shift, X, Y);
            // Only buttons whose style has the nsAllowTimer flag repeat; other buttons click once
            // through the base class.
            if ((FNavStyle & TNavButtonStyle.nsAllowTimer) != 0)
            {
                if (FRepeatTimer == null)
                {
                    FRepeatTimer = new TTimer(this);
                }

                // The handler and the 400 ms first delay are set again on every press, because
                // TimerExpired changes the interval to 100.
                FRepeatTimer.set_OnTimer(TimerExpired);
                FRepeatTimer.Interval = 400;
                FRepeatTimer.Enabled = true;
            }
        }

        protected internal override void MouseUp(Elrevia.Vcl.Controls.TMouseButton Button, Elrevia.Vcl.Classes.TShiftState Shift, int X, int Y)
        {
            base.MouseUp(Button, Shift, X, Y);
            // Releasing the mouse ends the repeat; the timer is kept for the next press.
            if (FRepeatTimer != null)
            {
                FRepeatTimer.Enabled = false;
            }
        }

		public override void Dispose()
		{
			if (!Disposed_)
			{
				if (FRepeatTimer != null)
				{
					// FreeAndNil takes an object by reference, so the field goes through a
					// temporary and is then assigned the result, which leaves it null.
					object tempRef_FRepeatTimer = FRepeatTimer;
					Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref tempRef_FRepeatTimer);
					FRepeatTimer = tempRef_FRepeatTimer as TTimer;
				}
				base.Dispose();
				Disposed_ = true;
			}
		}

        /// <summary>
        /// Set by the owning navigator; hidden from the property browser.
        /// </summary>
        [Browsable(false)]
		public TNavButtonStyle NavStyle
		{
			get
			{
				return FNavStyle;
			}
			set
			{
				FNavStyle = value;
			}
		}
        [Browsable(false)]
		public TNavigateBtn Index
		{
			get
			{
				return FIndex;
			}
			set
			{
				FIndex = value;
			}
		}

		public TNavButton(Component AOwner) : base(AOwner)
		{
		}

		[ComVisible(false)]
		[CLSCompliant(false)]
		public class NavButtonFactory : TSpeedButton.SpeedButtonFactory
        {
            public static NavButtonFactory Instance3 = new NavButtonFactory();

			public NavButtonFactory() : base()
            {
                FInstanceTypeHandle = typeof(TNavButton).TypeHandle;
				FClassParent = Elrevia.Vcl.Buttons.TSpeedButton.SpeedButtonFactory.SharedInstance;
            }

			static NavButtonFactory()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TNavButton).TypeHandle);
			}

			public override object CreateInstance(Component AOwner)
			{
				return new TNavButton(AOwner);
			}
        }
        static TNavButton()
        {
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
    }
}

namespace Elrevia.Vcl.ExtCtrls
{
	public class TSplitter : TGraphicControl
	{
		/// <summary>
		/// Win32 values: cache, clip-sibling and lock-update flags for GetDCEx, the PATINVERT
		/// raster operation, and the Escape key code.
		/// </summary>
		private const uint DCX_CACHE = 0x2;
		private const uint DCX_CLIPSIBLINGS = 0x10;
		private const uint DCX_LOCKWINDOWUPDATE = 0x400;
		private const uint PATINVERT = 0x005A0049;
		private const ushort VK_ESCAPE = 27;

		/// <summary>
		/// Control that was active on the form when the drag started; it carries the Escape hook
		/// until StopSizing removes it.
		/// </summary>
		internal TWinControl FActiveControl;
		internal bool FAutoSnap;
		internal bool FBeveled;
		internal TBrush FBrush;
		/// <summary>
		/// Neighbour being resized; it is non-null only while a drag is in progress, and every drag
		/// step checks this.
		/// </summary>
		internal TControl FControl;
		/// <summary>
		/// Mouse position in splitter coordinates at the press; CalcSplitSize measures the drag
		/// from it.
		/// </summary>
		internal TPoint FDownPos;
		internal uint FLineDC;
		/// <summary>
		/// PATINVERT inverts pixels, so drawing the line twice erases it; this flag records whether
		/// it is currently shown.
		/// </summary>
		internal bool FLineVisible;
		internal NaturalNumber FMinSize;
		internal int FMaxSize;
		internal int FNewSize;
		/// <summary>
		/// Size last applied; it starts at -1 so the first UpdateControlSize runs unless the new
		/// size is also -1.
		/// </summary>
		internal int FOldSize;
		internal uint FPrevBrush;
		internal TResizeStyle FResizeStyle;
		/// <summary>
		/// Offset of the drag line from the splitter's own position along the drag axis.
		/// </summary>
		internal int FSplit;
		internal TCanResizeEvent FOnCanResize;
		internal TNotifyEvent FOnMoved;
		internal TNotifyEvent FOnPaint;
		internal TKeyEvent FKeyDownHook;

		/// <summary>
		/// The DC belongs to the parent window, because the drag line is drawn over the neighbours
		/// in parent client coordinates.
		/// </summary>
		internal void AllocateLineDC()
		{
			FLineDC = Elrevia.Vcl.Windows.Unit.GetDCEx(Parent.Handle, 0, DCX_CACHE | DCX_CLIPSIBLINGS | DCX_LOCKWINDOWUPDATE);
			if (ResizeStyle == TResizeStyle.rsPattern)
			{
				// The pattern brush is built only once per DC allocation and is selected in; the
				// brush it replaces is saved for ReleaseLineDC.
				if (FBrush == null)
				{
					FBrush = new TBrush();

					FBrush.Bitmap = Elrevia.Vcl.Graphics.Unit.AllocPatternBitmap(TColor.clBlack, TColor.clWhite);
				}
				FPrevBrush = Elrevia.Vcl.Windows.Unit.SelectObject(FLineDC, FBrush.Handle);
			}
		}

		/// <summary>
		/// Example with alLeft, neighbour Width 100, MinSize 30: a drag of -90 gives Size 10,
		/// clamped to NewSize 30; Size becomes 30-10=20 and Split -90+20=-70, so line and size
		/// agree at width 30.
		/// </summary>
		internal void CalcSplitSize(int X, int Y, ref int NewSize, ref int Split)
		{
			int Size;
			if (Align == TAlign.alLeft || Align == TAlign.alRight)
			{
				Split = X - FDownPos.X;
			}
			else
			{
				Split = Y - FDownPos.Y;
			}
			Size = 0;
			// For alignments other than the four sides Size stays 0; FindControl returns null for
			// those, so a drag never starts with them.
			switch (Align)
			{
				case TAlign.alLeft:
					Size = FControl.Width + Split;
					break;
				case TAlign.alRight:
					Size = FControl.Width - Split;
					break;
				case TAlign.alTop:
					Size = FControl.Height + Split;
					break;
				case TAlign.alBottom:
					Size = FControl.Height - Split;
					break;
			}
			NewSize = Size;
			// The minimum is checked first, so when MinSize exceeds FMaxSize the result is
			// MinSize.
			if (Size < (int)FMinSize)
			{
				NewSize = (int)FMinSize;
			}
			else if (Size > FMaxSize)
			{
				NewSize = FMaxSize;
			}
			if (Size != NewSize)
			{
				// For right and bottom a larger control means a negative split, so the correction
				// is subtracted the other way; example alRight Width 100, Split 90: Size 10
				// becomes 30 and Split 90-20=70.
				if (Align == TAlign.alBottom || Align == TAlign.alRight)
				{
					Size = Size - NewSize;
				}
				else
				{
					Size = NewSize - Size;
				}
				Split = Split + Size;
			}
		}

		internal void DrawLine()
		{
			Elrevia.Vcl.Types.TPoint P;
			// The flag is flipped before drawing because every call toggles the line on or off.
			FLineVisible = !FLineVisible;
			P = Elrevia.Vcl.Types.Unit.Point(Left, Top);
			if (Align == TAlign.alLeft || Align == TAlign.alRight)
			{
				P.X = Left + FSplit;
			}
			else
			{
				P.Y = Top + FSplit;
			}
			// The inverted block is the splitter's own width and height, moved FSplit pixels along
			// the drag axis.
			Elrevia.Vcl.Windows.Unit.PatBlt(FLineDC, P.X, P.Y, Width, Height, PATINVERT);
		}

		/// <summary>
		/// Finds the neighbour by probing one point just outside the splitter on its aligned side:
		/// one pixel left of or above it for left and top, and just past its right or bottom edge
		/// for right and bottom.
		/// </summary>
		internal TControl FindControl()
		{
			TControl C;
			int I;
            int tempLoopVar_I;
			Elrevia.Vcl.Types.TRect R;
			Elrevia.Vcl.Types.TPoint P;
			
			P = Elrevia.Vcl.Types.Unit.Point(Left, Top);
			switch (Align)
			{
				case TAlign.alLeft:
					P.X = P.X - 1;
					break;
				case TAlign.alRight:
					P.X = P.X + Width;
					break;
				case TAlign.alTop:
					P.Y = P.Y - 1;
					break;
				case TAlign.alBottom:
					P.Y = P.Y + Height;
					break;
				default:
					return null;
			}
			tempLoopVar_I = Parent.ControlCount - 1;

			// Only visible, enabled controls count, and the first one in the parent's list that
			// contains the probe point wins.
			for (I = 0; I <= tempLoopVar_I; I++)
			{
				C = Parent.get_Controls(I);
				if (C.Visible && C.Enabled)
				{
					R = C.BoundsRect;
					// A zero-width or zero-height control contains no point, so it is widened by
					// one pixel toward the probe; a neighbour that has snapped to 0 can then still
					// be dragged open.
					if (R.Right - R.Left == 0)
					{
						if (Align == TAlign.alTop || Align == TAlign.alLeft)
						{
							R.Left = R.Left - 1;
						}
						else
						{
							R.Right = R.Right + 1;
						}
					}
					if (R.Bottom - R.Top == 0)
					{
						if (Align == TAlign.alTop || Align == TAlign.alLeft)
						{
							R.Top = R.Top - 1;
						}
						else
						{
							R.Bottom = R.Bottom + 1;
						}
					}
					if (Elrevia.Vcl.Types.Unit.PtInRect(R, P))
					{
						return C;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Hooked onto the form's active control during a drag, so Escape ends the drag through
		/// StopSizing without applying the new size.
		/// </summary>
		internal void FocusKeyDown(
			object Sender, 
			ref ushort Key, 
			TShiftState Shift)
		{
			if (Key == VK_ESCAPE)
			{
				StopSizing();
			}
		}

		internal void ReleaseLineDC()
		{
			// The saved brush is put back before the DC is released; in rsLine mode nothing was
			// selected, so FPrevBrush is left as it was.
			if (FPrevBrush != 0)
			{
				Elrevia.Vcl.Windows.Unit.SelectObject(FLineDC, FPrevBrush);
			}
			Elrevia.Vcl.Windows.Unit.ReleaseDC(Parent.Handle, FLineDC);
			// The pattern brush is freed with the DC, so the next AllocateLineDC builds it again.
			if (FBrush != null)
			{
				FBrush.Free();
				FBrush = null;
			}
		}

		internal void SetBeveled(bool Value)
		{
			FBeveled = Value;
			Repaint();
		}

		internal void UpdateControlSize()
		{
			// Does nothing unless the size differs from the one last applied, which also keeps
			// OnMoved from firing for no change.
			if (FNewSize != FOldSize)
			{
				switch (Align)
				{
					case TAlign.alLeft:
						FControl.Width = FNewSize;
						break;
					case TAlign.alTop:
						FControl.Height = FNewSize;
						break;
					case TAlign.alRight:
						// For right and bottom the near edge moves while the far edge stays in
						// place; alignment is paused so the parent does not rearrange between the
						// two assignments. Example: Left 300, Width 100, new size 60 gives Left
						// 340 and Width 60.
						Parent.DisableAlign();
						try
						{
							FControl.Left = FControl.Left + (FControl.Width - FNewSize);
							FControl.Width = FNewSize;
						}
						finally
						{
							Parent.EnableAlign();
						}
						break;
					case TAlign.alBottom:
						Parent.DisableAlign();
						try
						{
							FControl.Top = FControl.Top + (FControl.Height - FNewSize);
							FControl.Height = FNewSize;
						}
						finally
						{
							Parent.EnableAlign();
						}
						break;
				}
				Update();
				if (FOnMoved != null)
				{
					FOnMoved(this);
				}
				FOldSize = FNewSize;
			}
		}

		/// <summary>
		/// Called at mouse down so FNewSize and FSplit are valid before the first move; at the
		/// press point Split is 0 unless clamping shifts it.
		/// </summary>
		internal void UpdateSize(int X, int Y)
		{
			CalcSplitSize(X, Y, ref FNewSize, ref FSplit);
		}

		/// <summary>
		/// Returns true by default; an OnCanResize handler may change NewSize or veto the resize
		/// through its ref arguments.
		/// </summary>
		protected internal virtual bool CanResize(ref int NewSize)
		{
			bool CanResize_result = true;
			if (FOnCanResize != null)
			{
				FOnCanResize(this, ref NewSize, ref CanResize_result);
			}
			return CanResize_result;
		}

		protected internal virtual bool DoCanResize(ref int NewSize)
		{
			bool DoCanResize_result = CanResize(ref NewSize);
			// With AutoSnap, a size at or under MinSize collapses the neighbour to 0; because
			// CalcSplitSize clamps to MinSize, dragging down to the limit snaps.
			if (DoCanResize_result && NewSize <= (int)MinSize && FAutoSnap)
			{
				NewSize = 0;
			}
			return DoCanResize_result;
		}

		protected internal override void MouseDown(TMouseButton Button, TShiftState Shift, int X, int Y)
		{
			int I;
            int tempLoopVar_I;
			TControl C;
			TCustomForm Form;
			TAlign CountVar1;
			TAlign CountVar2;
			int tempLoopVar_I2;
			base.MouseDown(Button, Shift, X, Y);
			if (Button == TMouseButton.mbLeft)
			{
				FControl = FindControl();
				FDownPos = Elrevia.Vcl.Types.Unit.Point(X, Y);
				if (FControl != null)
				{
					// FMaxSize is the client extent minus MinSize minus every visible control
					// aligned on the same axis, including this splitter, with the neighbour's own
					// size added back. Example: client width 500, MinSize 30, neighbour 100,
					// splitter 3, right panel 150 gives 500-30-253+100=317.
					if (Align == TAlign.alLeft || Align == TAlign.alRight)
					{
						FMaxSize = Parent.ClientWidth - (int)FMinSize;
						tempLoopVar_I = Parent.ControlCount - 1;
						for (I = 0; I <= tempLoopVar_I; I++)
						{
							C = Parent.get_Controls(I);
							if (C.Visible)
							{
								CountVar1 = C.Align;
								if (CountVar1 == TAlign.alLeft || CountVar1 == TAlign.alRight)
								{
									FMaxSize = FMaxSize - C.Width;
								}
							}
						}
						FMaxSize = FMaxSize + FControl.Width;
					}
					else
					{
						FMaxSize = Parent.ClientHeight - (int)FMinSize;
						tempLoopVar_I2 = Parent.ControlCount - 1;
						for (I = 0; I <= tempLoopVar_I2; I++)
						{
							C = Parent.get_Controls(I);
							CountVar2 = C.Align;
							if (C.Visible && (CountVar2 == TAlign.alTop || CountVar2 == TAlign.alBottom))
							{
								FMaxSize = FMaxSize - C.Height;
							}
						}
						FMaxSize = FMaxSize + FControl.Height;
					}
					UpdateSize(X, Y);
					AllocateLineDC();
					// Escape is caught through the form's active control, because the splitter
					// never takes keyboard focus itself.
					Form = Elrevia.Vcl.Forms.Unit.ValidParentForm(this, true);
					if (Form.ActiveControl != null)
					{
						FKeyDownHook = FocusKeyDown;
						FActiveControl = Form.ActiveControl;
						((IControl)FActiveControl).HookDelegate("OnKeyDown", FKeyDownHook);
					}
					if (ResizeStyle == TResizeStyle.rsLine || ResizeStyle == TResizeStyle.rsPattern)
					{
						DrawLine();
					}
				}
			}
		}

		protected internal override void MouseMove(TShiftState Shift, int X, int Y)
		{
			// Results go into locals first, so a vetoed resize leaves FNewSize, FSplit and the
			// drawn line unchanged.
			int NewSize = default, Split = default;
			base.MouseMove(Shift, X, Y);
			if ((Shift & TShiftState.ssLeft) != 0 && FControl != null)
			{
				CalcSplitSize(X, Y, ref NewSize, ref Split);
				if (DoCanResize(ref NewSize))
				{
					// The old line is erased before FSplit changes and redrawn afterwards, since
					// DrawLine inverts at the current FSplit.
					if (ResizeStyle == TResizeStyle.rsLine || ResizeStyle == TResizeStyle.rsPattern)
					{
						DrawLine();
					}
					FNewSize = NewSize;
					FSplit = Split;
					// Only rsUpdate resizes live; with line styles, and with any other style, the
					// size is applied in MouseUp.
					if (ResizeStyle == TResizeStyle.rsUpdate)
					{
						UpdateControlSize();
					}
					if (ResizeStyle == TResizeStyle.rsLine || ResizeStyle == TResizeStyle.rsPattern)
					{
						DrawLine();
					}
				}
			}
		}

		protected internal override void MouseUp(TMouseButton Button, TShiftState Shift, int X, int Y)
		{
			base.MouseUp(Button, Shift, X, Y);
			if (FControl != null)
			{
				if (ResizeStyle == TResizeStyle.rsLine || ResizeStyle == TResizeStyle.rsPattern)
				{
					// The line is erased here, which clears FLineVisible, so StopSizing does not
					// draw it again. OnMoved fires from UpdateControlSize when the size changed
					// and again from StopSizing.
					DrawLine();
				}
				UpdateControlSize();
				StopSizing();
			}
		}

		protected internal override void Paint()
		{
			uint Region;
			Elrevia.Vcl.Types.TRect R;
			TCanvas Wk;
			
			R = ClientRect;
			Canvas.Brush.Color = Color;
			Canvas.FillRect(ClientRect);
			// The bevel is a highlight frame shifted down-right by one pixel and a shadow frame
			// shifted up-left from there; each brush is deleted right after use.
			if (Beveled)
			{
				if (Align == TAlign.alLeft || Align == TAlign.alRight)
				{
					Elrevia.Vcl.Windows.Unit.InflateRect(ref R, -1, 2);
				}
				else
				{
					Elrevia.Vcl.Windows.Unit.InflateRect(ref R, 2, -1);
				}
				Elrevia.Vcl.Types.Unit.OffsetRect(ref R, 1, 1);
				Region = Elrevia.Vcl.Windows.Unit.CreateSolidBrush((uint)Elrevia.Vcl.Graphics.Unit.ColorToRGB(TColor.clBtnHighlight));
				Elrevia.Vcl.Windows.Unit.FrameRect(Canvas.Handle, ref R, Region);
				Elrevia.Vcl.Windows.Unit.DeleteObject(Region);
				Elrevia.Vcl.Types.Unit.OffsetRect(ref R, -2, -2);
                Region = Elrevia.Vcl.Windows.Unit.CreateSolidBrush((uint)Elrevia.Vcl.Graphics.Unit.ColorToRGB(TColor.clBtnShadow));
				Elrevia.Vcl.Windows.Unit.FrameRect(Canvas.Handle, ref R, Region);
				Elrevia.Vcl.Windows.Unit.DeleteObject(Region);
			}
			// At design time a dotted XOR outline marks the bounds, since the splitter may
			// otherwise blend into its parent.
			if ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)
			{
				Wk = Canvas;
				Wk.Pen.Style = TPenStyle.psDot;
				Wk.Pen.Mode = TPenMode.pmXor;
				Wk.Pen.Color = (TColor)0x00FFD8CE;
				Wk.Brush.Style = TBrushStyle.bsClear;
				Wk.Rectangle(0, 0, ClientWidth, ClientHeight);
			}
			if (FOnPaint != null)
			{
				FOnPaint(this);
			}
		}
		[Browsable(false)]
		public TCanvas Canvas
		{
			get
			{
				return base.Canvas;
			}
		}

		[DefaultValue((short)3)]
		[Browsable(true)]
		public new TAlign Align
		{
			get
			{
				return base.Align;
			}
			set
			{
				base.Align = value;
			}
		}

		[DefaultValue((short)(-1))]
		[Browsable(true)]
		public bool AutoSnap
		{
			get
			{
				return FAutoSnap;
			}
			set
			{
				FAutoSnap = value;
			}
		}

		[DefaultValue((short)0)]
		[Browsable(true)]
		public bool Beveled
		{
			get
			{
				return FBeveled;
			}
			set
			{
				SetBeveled(value);
			}
		}
		
		public new TColor Color
		{
			get
			{
				return base.Color;
			}
			set
			{
				base.Color = value;
			}
		}

		public new bool stored_Color()
		{
			return base.stored_Color();
		}

		[DefaultValue((short)(-14))]
		[Browsable(true)]
		public new TCursor Cursor
		{
			get
			{
				return base.Cursor;
			}
			set
			{
				base.Cursor = value;
			}
		}

		[Browsable(true)]
		public new TSizeConstraints Constraints
		{
			get
			{
				return base.Constraints;
			}
			set
			{
				base.Constraints = value;
			}
		}

		[DefaultValue(30)]
		[Browsable(true)]
		public NaturalNumber MinSize
		{
			get
			{
				return FMinSize;
			}
			set
			{
				FMinSize = value;
			}
		}

		[DefaultValue((short)(-1))]
		[Browsable(true)]
		public new bool ParentColor
		{
			get
			{
				return base.ParentColor;
			}
			set
			{
				base.ParentColor = value;
			}
		}

		[DefaultValue((short)3)]
		[Browsable(true)]
		public TResizeStyle ResizeStyle
		{
			get
			{
				return FResizeStyle;
			}
			set
			{
				FResizeStyle = value;
			}
		}

		public new bool Visible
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

		public new bool stored_Visible()
		{
			return base.stored_Visible();
		}

		[DefaultValue(3)]
		[Browsable(true)]
		public new int Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
			}
		}

        /// <summary>
        /// Holds one handler only: adding replaces the current handler, and removing clears it only
        /// if the same delegate is passed.
        /// </summary>
        public event TCanResizeEvent OnCanResize
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnCanResize(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if (get_OnCanResize() == value)
				{
					set_OnCanResize(null);
				}
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TCanResizeEvent get_OnCanResize()
		{
			return FOnCanResize;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnCanResize(TCanResizeEvent Value)
		{
			FOnCanResize = Value;
		}

        public event TNotifyEvent OnMoved
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnMoved(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if (get_OnMoved() == value)
				{
					set_OnMoved(null);
				}
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnMoved()
		{
			return FOnMoved;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnMoved(TNotifyEvent Value)
		{
			FOnMoved = Value;
		}

        public event TNotifyEvent OnPaint
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnPaint(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if (get_OnPaint() == value)
				{
					set_OnPaint(null);
				}
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnPaint()
		{
			return FOnPaint;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnPaint(TNotifyEvent Value)
		{
			FOnPaint = Value;
		}

		/// <summary>
		/// The cursor is changed only if it is already one of the two split cursors, so a custom
		/// cursor survives realignment.
		/// </summary>
		protected internal override void RequestAlign()
		{
			base.RequestAlign();
			if (Cursor == Elrevia.Vcl.Controls.TCursor.crVSplit || Cursor == Elrevia.Vcl.Controls.TCursor.crHSplit)
			{
				if (Align == TAlign.alTop || Align == TAlign.alBottom)
				{
					Cursor = Elrevia.Vcl.Controls.TCursor.crVSplit;
				}
				else
				{
					Cursor = Elrevia.Vcl.Controls.TCursor.crHSplit;
				}
			}
		}

		/// <summary>
		/// Can be called without an active drag; the cleanup is then skipped, but OnMoved still
		/// fires.
		/// </summary>
		protected internal virtual void StopSizing()
		{
			if (FControl != null)
			{
				if (FLineVisible)
				{
					DrawLine();
				}
				// FControl is cleared before the DC is released, so a drag event arriving later
				// cannot draw on the released DC.
				FControl = null;
				ReleaseLineDC();
				if (FActiveControl != null && FKeyDownHook != null)
				{
					((IControl)FActiveControl).UnhookDelegate("OnKeyDown", FKeyDownHook);
					FActiveControl = null;
					FKeyDownHook = null;
				}
			}
			if (FOnMoved != null)
			{
				FOnMoved(this);
			}
		}

        /// <summary>
        /// Defaults: a left-aligned, 3-pixel bar with the horizontal-split cursor, MinSize 30,
        /// pattern resize style and AutoSnap on.
        /// </summary>
        public TSplitter(Component AOwner) : base(AOwner)
		{
			FAutoSnap = true;
			Align = TAlign.alLeft;
			Width = 3;
			Cursor = Elrevia.Vcl.Controls.TCursor.crHSplit;
			FMinSize = (NaturalNumber)30;
			FResizeStyle = TResizeStyle.rsPattern;
			FOldSize = -1;
		}

		public override void Dispose()
		{
			if (!Disposed_)
			{
				// Frees the pattern brush in case the control is disposed during a drag, before
				// ReleaseLineDC has run.
				FBrush?.Free();
				base.Dispose();
				Disposed_ = true;
			}
		}

		[CLSCompliant(false)]
		[ComVisible(false)]
		public class SplitterFactory : TGraphicControl.ControlFactory
		{
			public static SplitterFactory Instance9 = new SplitterFactory();

			public SplitterFactory() : base()
			{
				FInstanceTypeHandle = typeof(TSplitter).TypeHandle;
				FClassParent = Elrevia.Vcl.Controls.TGraphicControl.ControlFactory.Instance;
			}

			/// <summary>
			/// Makes sure TSplitter's static constructor, and through it the Unit type's, has run
			/// before the factory creates any instance.
			/// </summary>
			static SplitterFactory()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TSplitter).TypeHandle);
			}

			public override object CreateInstance(Component AOwner)
			{
				return new TSplitter(AOwner);
			}
		}
		static TSplitter()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
	}
}
