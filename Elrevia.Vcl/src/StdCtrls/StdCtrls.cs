/*
 * Implements a multi-line edit control whose lines live in the native Windows edit control.
 * TCustomMemo turns its alignment, scroll bar and word-wrap settings into window style bits in
 * CreateParams and recreates the window when any of them changes. WantTabs and WantReturns instead
 * act at run time through WM_GETDLGCODE and KeyPress. Its Lines property is a TMemoStrings holding
 * a back-reference to the memo, and line reads and edits go to Memo.Handle as line-index,
 * line-length, selection and replace-selection messages. The nested class-info types create
 * instances for the framework's class registry.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl;

using Elrevia.Vcl.Consts;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.WinUtils;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.StdCtrls
{
	public class TCustomMemo : TCustomEdit
	{
		#region Field definitions

		/// <summary>
		/// Owned by the memo: created in the constructor and freed in Dispose.
		/// </summary>
		internal	TStrings							FLines;
		/// <summary>
		/// FAlignment, FScrollBars and FWordWrap feed window style bits, so their setters call
		/// RecreateWnd.
		/// </summary>
		internal	TAlignment							FAlignment;
		internal	TScrollStyle						FScrollBars;
		internal	bool								FWordWrap;
		internal	bool								FWantReturns;
		internal	bool								FWantTabs;
		
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Starts from the default dialog code and then adjusts two flags: DLGC_WANTTAB (2) follows
		/// FWantTabs, and DLGC_WANTALLKEYS (4) is cleared when returns are not wanted. The message
		/// is unboxed back into Message so the result the default handler set is kept before the
		/// bits are changed.
		/// </summary>
		public virtual void WMGetDlgCode(ref TWMNoParams Message)
		{                                   
			object tempRef_Message = Message;
			DefaultHandler(ref tempRef_Message);
			Message = (TWMNoParams) tempRef_Message;
			if (FWantTabs)
				Message.Result |= 2;
			else
				Message.Result &= ~2;
			if (!FWantReturns)
				Message.Result &= ~4;
		}
		
		public virtual void WMNCDestroy(ref TWMNoParams Message)
		{                                   
			base.WMNCDestroy(ref Message);
		}
		
		static TCustomMemo()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class MemoClassInfo : TCustomEdit.TCustomEditFactory
		{
			public static MemoClassInfo Instance14;
			
			public MemoClassInfo()
			{
				FInstanceTypeHandle = typeof(TCustomMemo).TypeHandle;
				FClassParent = TCustomEdit.TCustomEditFactory.Instance;
			}
			
			static MemoClassInfo()
			{
				Instance14 = new MemoClassInfo();
				RuntimeHelpers.RunClassConstructor(typeof(TCustomMemo).TypeHandle);
			}

			public override object CreateInstance(System.ComponentModel.Component AOwner)
			{
				return new TCustomMemo(AOwner);
			}
		}
		
		protected internal virtual TPoint GetCaretPos()
		{
			TPoint Result = default(TPoint);
			Result.X = Elrevia.Vcl.Windows.Unit.SendMessage(Handle, 176, 0, 0) >> 16 & 65535;
			Result.Y = Elrevia.Vcl.Windows.Unit.SendMessage(Handle, 201, Result.X, 0);
			Result.X = Result.X - Elrevia.Vcl.Windows.Unit.SendMessage(Handle, 187, -1, 0);
			return Result;
		}
		
		/// <summary>
		/// Converts line and column to a character offset and selects an empty range there, which
		/// places the caret.
		/// </summary>
		protected internal virtual void SetCaretPos([In] TPoint Value)
		{
			int VOffset = Elrevia.Vcl.Windows.Unit.SendMessage(Handle, 187, Value.Y, 0) + Value.X;
			Elrevia.Vcl.Windows.Unit.SendMessage(Handle, 177, VOffset, VOffset);
		}
		
		/// <summary>
		/// Clears the bits from the word-wrap table picked by FWordWrap, adds ES_MULTILINE (4),
		/// then ORs in alignment bits chosen by right-to-left reading and FAlignment, plus the
		/// scroll bar bits.
		/// </summary>
		protected internal override void CreateParams(ref TCreateParams Params)
		{
			base.CreateParams(ref Params);
			Params.Style = Params.Style & ~Unit.MemoWordWraps[FWordWrap?1:0] | Convert.ToUInt32(4) | Unit.MemoAlignments[UseRightToLeftAlignment()?1:0, (int)FAlignment] | Unit.ScrollBar[(int)FScrollBars];
		}
		
		protected internal override void CreateWindowHandle([In] TCreateParams Params)
		{
			// On a Far East locale off the NT platform, a read-only memo is created without
			// ES_READONLY (2048). It is then made read-only with EM_SETREADONLY, but only if the
			// handle was created.
			if (Elrevia.Vcl.SysUtils.Unit.SysLocale.FarEast && Elrevia.Vcl.SysUtils.Unit.Win32Platform != Elrevia.Vcl.Windows.Unit.VER_PLATFORM_WIN32_NT && (Params.Style & 2048) != 0)
			{
				WindowHandle = Elrevia.Vcl.Windows.Unit.CreateWindowEx(Params.ExStyle, Params.WinClassName, "", Params.Style & ~2048u, Params.X, Params.Y, Params.Width, Params.Height, Params.WndParent, 0, Elrevia.Vcl.WinUtils.Unit.HInstance(), Params.Param);
				if (WindowHandle != 0)
					Elrevia.Vcl.Windows.Unit.SendMessage(WindowHandle, 207, 1, 0);
			}
			else
				WindowHandle = Elrevia.Vcl.Windows.Unit.CreateWindowEx(Params.ExStyle, Params.WinClassName, "", Params.Style, Params.X, Params.Y, Params.Width, Params.Height, Params.WndParent, 0, Elrevia.Vcl.WinUtils.Unit.HInstance(), Params.Param);
			// The caption is set with WM_SETTEXT after creation, because CreateWindowEx received
			// an empty title.
			Elrevia.Vcl.Messages.Unit.SendTextMessage(WindowHandle, 12, 0, Params.Caption);
		}
		
		protected internal override void KeyPress(ref char Key)
		{
			base.KeyPress(ref Key);
			// A carriage return is dropped when WantReturns is false.
			if (Key == 13 & !FWantReturns)
				Key = '\0';
		}
		
		protected internal override void Loaded()
		{
			base.Loaded();
			// Clears the modified flag raised by text streamed in during loading.
			Modified = false;
		}
		
		protected internal void SetAlignment(TAlignment Value)
		{
			if (FAlignment != Value)
			{
				FAlignment = Value;
				RecreateWnd();
			}
		}
		
		protected internal void SetLines(TStrings Value)
		{
			FLines.Assign(Value);
		}
		
		protected internal void SetScrollBars(TScrollStyle Value)
		{
			if (FScrollBars != Value)
			{
				FScrollBars = Value;
				RecreateWnd();
			}
		}
		
		protected internal void SetWordWrap(bool Value)
		{
			if (Value != FWordWrap)
			{
				FWordWrap = Value;
				RecreateWnd();
			}
		}
		
		public TCustomMemo(Component AOwner)
		: base(AOwner)
		{
			Width = 185;
			Height = 89;
			AutoSize = false;
			FWordWrap = true;
			FWantReturns = true;
			// Every TMemoStrings method dereferences Memo, so the back-reference is set right
			// after creation.
			FLines = new TMemoStrings();
			(FLines as TMemoStrings).Memo = this;
			ParentBackground = false;
		}
		
		public override void Dispose()
		{
			// Disposed_ makes repeated calls do nothing; the lines object is freed before the base
			// class tears down the control.
			if (!Disposed_)
			{
				FLines.Free();
				base.Dispose();
				Disposed_ = true;
			}
		}
		
		public override TAlignment GetControlsAlignment()
		{
			return FAlignment;
		}
		#endregion
		
		#region Properties
		
		[Browsable(false)]
		public TPoint CaretPos
		{
			get
			{
				return GetCaretPos();

			}
			set
			{
				SetCaretPos((TPoint) value);

			}
		}
		
		[Browsable(false)]
		public TStrings Lines
		{
			get
			{
				return FLines;

			}
			set
			{
				SetLines((TStrings) value);

			}
		}
		
		protected internal TAlignment Alignment
		{
			get
			{
				return FAlignment;

			}
			set
			{
				SetAlignment((TAlignment) value);

			}
		}
		
		protected internal TScrollStyle ScrollBars
		{
			get
			{
				return FScrollBars;

			}
			set
			{
				SetScrollBars((TScrollStyle) value);

			}
		}
		
		protected internal bool WantReturns
		{
			get
			{
				return FWantReturns;

			}
			// No window recreation is needed here: WantReturns and WantTabs are read on each
			// WM_GETDLGCODE and key press.
			set
			{
				FWantReturns = value;

			}
		}
		
		protected internal bool WantTabs
		{
			get
			{
				return FWantTabs;

			}
			set
			{
				FWantTabs = value;

			}
		}
		
		protected internal bool WordWrap
		{
			get
			{
				return FWordWrap;

			}
			set
			{
				SetWordWrap((bool) value);

			}
		}
		#endregion
	}
	
	internal class TMemoStrings : TStrings
	{
		#region Field definitions

		internal	TCustomMemo							Memo;
		
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Reads line Index with EM_GETLINE through SendGetTextMessage, passing 8192 as the size
		/// argument.
		/// </summary>
		protected internal override string Get(int Index)
		{
			string Result = null;
			Elrevia.Vcl.Messages.Unit.SendGetTextMessage(Memo.Handle, 196, Index, ref Result, 8192, true);
			return Result;
		}
		
		protected internal override int GetCount()
		{
			int Result = 0;
			// Without a handle and when the bgv check on WindowText yields zero, the count is 0
			// and Memo.Handle is not read.
			if (Memo.HandleAllocated() || Elrevia.Delphi.System.Unit.bgv(Memo.WindowText, "") != 0)
			{
				Result = Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 186, 0, 0);
				// An empty last line is not counted. For example, "a\r\nb\r\n" reports 3 lines,
				// the third of length 0, so 2 is returned; an empty control reports 1 line and
				// gives 0.
				if (Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 193, Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 187, Result - 1, 0), 0) == 0)
					Result--;
			}
			return Result;
		}
		
		protected internal override string GetTextStr()
		{
			return Memo.Text;
		}
		
		public override void Clear()
		{
			Memo.Clear();
		}
		
		public override void Delete(int Index)
		{
			int VOffset = Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 187, Index, 0);
			if (VOffset >= 0)
			{
				int VNextOffset = Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 187, Index + 1, 0);
				// For the last line there is no next start (-1), so the range ends at its text end
				// and the preceding line break stays. For lines "a","b", Delete(0) selects offsets
				// 0 to 3, which is "a\r\n".
				if (VNextOffset < 0)
					VNextOffset = VOffset + Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 193, VOffset, 0);
				Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 177, VOffset, VNextOffset);
				Elrevia.Vcl.Messages.Unit.SendTextMessage(Memo.Handle, 194, 0, "");
			}
		}
		
		protected internal override void Put(int Index, [In] string S)
		{
			int VOffset = Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 187, Index, 0);
			if (VOffset >= 0)
			{
				// Selects only the line's text, without its line break, and replaces it with S.
				Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 177, VOffset, VOffset + Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 193, VOffset, 0));
				Elrevia.Vcl.Messages.Unit.SendTextMessage(Memo.Handle, 194, 0, S);
			}
		}
		
		public override void Insert(int Index, [In] string S)
		{
			if (Index >= 0)
			{
				int VOffset = Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 187, Index, 0);
				string VLine;
				// An existing line gets S plus a line break inserted at its start. Otherwise S is
				// appended after the end of line Index-1 behind a leading break: Insert(1,"b") on
				// "a" gives offset 1 and text "a\r\nb". Nothing is inserted when line Index-1 is
				// missing or empty.
				if (VOffset >= 0)
					VLine = S + "\r\n";
				else
				{
					VOffset = Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 187, Index - 1, 0);
					if (VOffset < 0)
						return ;
					int VLineLength = Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 193, VOffset, 0);
					if (VLineLength == 0)
						return ;
					VOffset = VOffset + VLineLength;
					VLine = "\r\n" + S;
				}
				Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 177, VOffset, VOffset);
				Elrevia.Vcl.Messages.Unit.SendTextMessage(Memo.Handle, 194, 0, VLine);
			}
		}
		
		protected internal override void SetTextStr([In] string Value)
		{
			string S = Elrevia.Vcl.SysUtils.Unit.AdjustLineBreaks(Value, Elrevia.Delphi.System.TTextLineBreakStyle.tlbsCRLF);
			// Line breaks are first normalized to CRLF. The text is written only when it differs,
			// and the length check short-circuits the full comparison.
			if ((S != null ? S.Length : 0) != Memo.GetTextLen() || Elrevia.Delphi.System.Unit.bgv(S, Memo.Text) != 0)
			{
				// A zero WM_SETTEXT result raises EInvalidOperation with the SInvalidMemoSize
				// resource string; otherwise the memo is notified through Perform.
				if (Elrevia.Vcl.Messages.Unit.SendTextMessage(Memo.Handle, 12, 0, S) == 0)
					throw new EInvalidOperation(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SInvalidMemoSize"));
				Memo.Perform(45074, 0, 0);
			}
		}
		
		protected internal override void SetUpdateState(bool Updating)
		{
			if (Memo.HandleAllocated())
			{
				// WM_SETREDRAW is 0 during an update and 1 afterwards; at the end a notification
				// is performed and the memo repainted. Nothing happens without a handle.
				Elrevia.Vcl.Windows.Unit.SendMessage(Memo.Handle, 11, Convert.ToSByte(!Updating), 0);
				if (!Updating)
				{
					Memo.Perform(45081, 0, 0);
					Memo.Refresh();
				}
			}
		}
		
		static TMemoStrings()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		
		[ComVisible(false)]
		[CLSCompliant(false)]
		protected internal class MemoStringsClassInfo : TStrings.jt
		{
			public static MemoStringsClassInfo Instance;
			
			public MemoStringsClassInfo()
			{
				FInstanceTypeHandle = typeof(TMemoStrings).TypeHandle;
				FClassParent = TStrings.jt.asd;
			}
			
			static MemoStringsClassInfo()
			{
				Instance = new MemoStringsClassInfo();
				RuntimeHelpers.RunClassConstructor(typeof(TMemoStrings).TypeHandle);
			}

			public override object CreateInstance()
			{
				return new TMemoStrings();
			}
		}
		#endregion
	}
}
