/*
 * Drives a window made straight through the library's Windows layer: a registered class whose
 * procedure is a PaintedWindow's WndProc, a message pump, and a screen grab of what its paint
 * handler drew. Sent messages reach the procedure at once, but posted ones arrive only when Pump
 * drains the queue, and the arrival order of user messages is read from the window's log. The
 * pixel checks rely on the fixed coordinates and colours WMPaint draws with.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Types;
using Xunit;
using W = Elrevia.Vcl.Windows;
using WU = Elrevia.Vcl.Windows.Unit;
using MU = Elrevia.Vcl.Messages.Unit;

namespace Tests.Vcl
{
	/// <summary>A window written the library's way: its procedure dispatches each message to a handler by number.</summary>
	class PaintedWindow
	{
		/// <summary>
		/// Set from hWnd on every call of WndProc, so the handlers, which take no handle, can call
		/// BeginPaint and DefWindowProc on it.
		/// </summary>
		public uint Handle;
		public readonly List<string> Log = new List<string>();
		/// <summary>
		/// One delegate, made in the constructor and given to the class as lpfnWndProc, so
		/// registration and every call use the same instance.
		/// </summary>
		public readonly W.WNDPROC Proc;
		readonly TCanvas Canvas = new TCanvas();

		public PaintedWindow() { Proc = WndProc; }

		int WndProc(uint hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
		{
			Handle = hWnd;
			TMessage M = new TMessage(Msg, (int)(long)wParam, lParam);
			object O = M;
			// Dispatch picks the handler by message number, and the user messages here, which have
			// no handler, end in DefaultHandler.
			TObjectHelper.Dispatch(this, ref O);
			return M.Result;
		}

		public void DefaultHandler(ref object Message)
		{
			TMessage M = MU.UnwrapMessage(Message);
			// Records a user message by its offset from WM_USER, so WM_USER + 3 logs "user 3",
			// while every message goes on to DefWindowProc.
			if (M.Msg >= MU.WM_USER) Log.Add("user " + (M.Msg - MU.WM_USER));
			M.Result = WU.DefWindowProc(Handle, M.Msg, (IntPtr)M.WParam, M.LParam);
		}

		public void WMPaint(ref TWMPaint Message)
		{
			W.tagPAINTSTRUCT PS;
			// The canvas draws on the device context from BeginPaint only until its handle is
			// cleared before EndPaint.
			Canvas.Handle = WU.BeginPaint(Handle, out PS);
			Canvas.Brush.Color = TColor.clWhite;
			Canvas.FillRect(TRect.Create(0, 0, 400, 300));
			Canvas.Pen.Color = TColor.clBlue;
			Canvas.Pen.Width = 3;
			Canvas.Brush.Color = TColor.clYellow;
			// Draws a yellow fill inside a 3-pixel blue outline from (20,20) to (180,120), and the
			// test reads blue at x=21 and yellow at (100,70).
			Canvas.Rectangle(20, 20, 180, 120);
			Canvas.Pen.Color = TColor.clRed;
			Canvas.Pen.Width = 1;
			Canvas.MoveTo(20, 150);
			Canvas.LineTo(380, 150);
			// A clear brush keeps the white background behind the text instead of filling its cell
			// with the yellow still set on the brush.
			Canvas.Brush.Style = TBrushStyle.bsClear;
			Canvas.Font.Height = -20;
			Canvas.TextOut(20, 170, "Hello TCanvas");
			Canvas.Handle = 0;
			WU.EndPaint(Handle, ref PS);
		}
	}

	public class WindowTests
	{
		static void Pump(int ms)
		{
			// Drains every queued message, then sleeps 10 ms, until ms milliseconds have passed,
			// so posted messages and the paint from InvalidateRect get handled.
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end)
			{
				W.tagMSG m;
				while (WU.PeekMessage(out m, 0, 0, 0, W.Const.PM_REMOVE)) { WU.TranslateMessage(ref m); WU.DispatchMessage(ref m); }
				System.Threading.Thread.Sleep(10);
			}
		}

		[Fact]
		public void WindowTakesMessagesInOrderAndShowsWhatItsCanvasPainted()
		{
			PaintedWindow t = new PaintedWindow();
			WU.RegisterClass(new W.tagWNDCLASS { lpszClassName = "TPaintedWindow", lpfnWndProc = t.Proc });
			uint h = WU.CreateWindowEx(0, "TPaintedWindow", "test", W.Const.WS_OVERLAPPED | W.Const.WS_CAPTION | W.Const.WS_VISIBLE, 0, 0, 420, 400, 0, 0, 0, IntPtr.Zero);
			WU.PostMessage(h, (uint)MU.WM_USER + 1, 0, 0);
			WU.PostMessage(h, (uint)MU.WM_USER + 2, 0, 0);
			// SendMessage runs the procedure before returning while the two posted messages wait
			// in the queue, so only "user 3" is logged until Pump delivers them in posting order.
			WU.SendMessage(h, (uint)MU.WM_USER + 3, 0, 0);
			Assert.Equal(new[] { "user 3" }, t.Log);
			WU.InvalidateRect(h, IntPtr.Zero, true);
			Pump(1000);
			Assert.Equal(new[] { "user 3", "user 1", "user 2" }, t.Log);

			// A screenshot of the X display, at the window's client area.
			TPoint origin = new TPoint();
			WU.ClientToScreen(h, ref origin);
			using (Bitmap shot = new Bitmap(400, 300))
			{
				using (Graphics g = Graphics.FromImage(shot)) g.CopyFromScreen(origin.X, origin.Y, 0, 0, shot.Size);
				shot.Save(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "window-test.png"));
				Assert.Equal(Color.FromArgb(255, 255, 0).ToArgb(), shot.GetPixel(100, 70).ToArgb());
				Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), shot.GetPixel(21, 70).ToArgb());
				Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), shot.GetPixel(100, 150).ToArgb());
				int dark = 0;
				// Counts dark pixels in the 160 by 25 box below y=170 where the text is drawn, and
				// more than 50 means glyphs were painted over the white fill.
				for (int x = 20; x < 180; x++)
					for (int y = 170; y < 195; y++)
						if (shot.GetPixel(x, y).GetBrightness() < 0.3) dark++;
				Assert.True(dark > 50, "the text shows");
			}
			WU.DestroyWindow(h);
		}
	}
}
