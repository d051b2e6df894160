using System;
using System.ComponentModel;
using System.Drawing;
using Elrevia.Vcl.Buttons;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.ExtCtrls;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Mask;
using Elrevia.Vcl.StdCtrls;
using Xunit;
using MU = Elrevia.Vcl.Messages.Unit;
using WU = Elrevia.Vcl.Windows.Unit;

namespace Tests.Vcl
{
	/// <summary>A form of standard controls whose layout comes from its text form file TStdForm.dfm.</summary>
	public class TStdForm : TForm
	{
		public TPanel LeftPanel, RightPanel;
		public TSplitter Splitter1;
		public TEdit Edit1;
		public TMemo Memo1;
		public TCheckBox CheckBox1;
		public TSpeedButton SpeedButton1;
		public TMaskEdit MaskEdit1;
		public TButton Button1;
		public TBevel Bevel1;
		public TGroupBox GroupBox1;
		public int Changes, CheckClicks, SpeedClicks, ButtonClicks, Moves;

		public TStdForm(Component AOwner) : base(AOwner) { }

		public void Edit1Change(object Sender) { Changes++; }
		public void CheckBox1Click(object Sender) { CheckClicks++; }
		public void SpeedButton1Click(object Sender) { SpeedClicks++; }
		public void Button1Click(object Sender) { ButtonClicks++; }
		public void Splitter1Moved(object Sender) { Moves++; }

		public class FormClassFactory : TForm.kp
		{
			public static FormClassFactory Instance = new FormClassFactory();
			public FormClassFactory() { FInstanceTypeHandle = typeof(TStdForm).TypeHandle; FClassParent = TForm.kp.asz; }
			public override object CreateInstance(Component AOwner) => new TStdForm(AOwner);
		}
	}

	public class StdControlsTests
	{
		static int XY(int X, int Y) => (X & 0xFFFF) | (Y << 16);

		[Fact]
		public void StandardControlsTakeInputByMessages()
		{
			TApplication app = Elrevia.Vcl.Forms.Unit.Application;
			app.Initialize();
			// Made by its class factory as Application.CreateForm makes it, but without becoming the main form:
			// FormTests' form must be the one whose closing ends Application.Run.
			TStdForm form = (TStdForm)TStdForm.FormClassFactory.Instance.CreateInstance(app);
			form.Show();
			app.ProcessMessages();

			// Typing into the edit: a sent WM_CHAR ends in the stand-in's DefWindowProc and never reaches the
			// TextBox, so the typed text goes in as the edit control inserts it, by EM_REPLACESEL at the caret;
			// the edit's EN_CHANGE comes back as CN_COMMAND and fires OnChange once per insertion.
			Assert.Equal("abc", form.Edit1.Text);
			WU.SendMessage(form.Edit1.Handle, (uint)MU.EM_SETSEL, 3, 3);
			MU.SendTextMessage(form.Edit1.Handle, (uint)MU.EM_REPLACESEL, 0, "x");
			MU.SendTextMessage(form.Edit1.Handle, (uint)MU.EM_REPLACESEL, 0, "y");
			Assert.Equal("abcxy", form.Edit1.Text);
			Assert.Equal(2, form.Changes);

			// The memo takes several lines.
			MU.SendTextMessage(form.Memo1.Handle, (uint)MU.EM_REPLACESEL, 0, "first line\r\nsecond line\r\nthird line");
			Assert.Equal(3, form.Memo1.Lines.Count);
			Assert.Equal("second line", form.Memo1.Lines[1]);

			// A click on the check box (BM_CLICK; the button's BN_CLICKED comes back as CN_COMMAND) toggles Checked.
			WU.SendMessage(form.CheckBox1.Handle, (uint)MU.BM_CLICK, 0, 0);
			Assert.True(form.CheckBox1.Checked);
			Assert.Equal(1, form.CheckClicks);

			// A click inside the speed button (a graphic control) on its parent's window fires OnClick.
			WU.SendMessage(form.RightPanel.Handle, (uint)MU.WM_LBUTTONDOWN, 1, XY(60, 189));
			WU.SendMessage(form.RightPanel.Handle, (uint)MU.WM_LBUTTONUP, 0, XY(60, 189));
			Assert.Equal(1, form.SpeedClicks);

			// Characters typed into the mask edit (WM_CHAR, taken by TCustomMaskEdit's KeyPress): digits go in, the letter is refused.
			WU.SendMessage(form.MaskEdit1.Handle, (uint)MU.EM_SETSEL, 0, 0);
			foreach (char c in "12") WU.SendMessage(form.MaskEdit1.Handle, (uint)MU.WM_CHAR, c, 0);
			Assert.Equal("12_-__", form.MaskEdit1.Text);
			WU.SendMessage(form.MaskEdit1.Handle, (uint)MU.WM_CHAR, 'a', 0);
			Assert.Equal("12_-__", form.MaskEdit1.Text);

			// Dragging the splitter 60 pixels to the right widens the left panel.
			Assert.Equal(120, form.LeftPanel.Width);
			WU.SendMessage(form.Handle, (uint)MU.WM_LBUTTONDOWN, 1, XY(123, 150));
			WU.SendMessage(form.Handle, (uint)MU.WM_MOUSEMOVE, 1, XY(153, 150));
			WU.SendMessage(form.Handle, (uint)MU.WM_MOUSEMOVE, 1, XY(183, 150));
			WU.SendMessage(form.Handle, (uint)MU.WM_LBUTTONUP, 0, XY(183, 150));
			Assert.Equal(180, form.LeftPanel.Width);
			Assert.Equal(186, form.RightPanel.Left);
			Assert.True(form.Moves > 0);   // as in Delphi, both UpdateControlSize and StopSizing fire OnMoved on the release

			app.ProcessMessages();
			System.Threading.Thread.Sleep(300);
			app.ProcessMessages();
			Elrevia.Vcl.Types.TPoint origin = new Elrevia.Vcl.Types.TPoint();
			WU.ClientToScreen(form.Handle, ref origin);
			using (Bitmap shot = new Bitmap(520, 300))
			{
				using (Graphics g = Graphics.FromImage(shot)) g.CopyFromScreen(origin.X, origin.Y, 0, 0, shot.Size);
				shot.Save(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "stdcontrols-test.png"));
				// The left panel (clAqua) now reaches past its old width of 120.
				Assert.Equal(Color.FromArgb(0, 255, 255).ToArgb(), shot.GetPixel(150, 40).ToArgb());
			}

			// A top-aligned splitter counts only the visible top-aligned controls against its drag.
			TPanel host = new TPanel(form) { Parent = form.RightPanel, BevelOuter = TBevelCut.bvNone, Left = 0, Top = 0, Width = 100, Height = 300 };
			TPanel top = new TPanel(form) { Parent = host, Align = TAlign.alTop, Height = 100 };
			new TPanel(form) { Parent = host, Align = TAlign.alTop, Top = 100, Height = 150 }.Hide();
			new TSplitter(form) { Parent = host, Align = TAlign.alTop, Top = 200, Height = 3 };
			WU.SendMessage(host.Handle, (uint)MU.WM_LBUTTONDOWN, 1, XY(50, 101));
			WU.SendMessage(host.Handle, (uint)MU.WM_MOUSEMOVE, 1, XY(50, 201));
			WU.SendMessage(host.Handle, (uint)MU.WM_LBUTTONUP, 0, XY(50, 201));
			Assert.Equal(200, top.Height);
			form.Free();
		}
	}
}
