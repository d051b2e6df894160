using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.ExtCtrls;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.StdCtrls;
using Xunit;
using MU = Elrevia.Vcl.Messages.Unit;
using WU = Elrevia.Vcl.Windows.Unit;

namespace Tests.Vcl
{
	/// <summary>A form whose layout comes from its text form file TTestForm.dfm: a top-aligned panel holding a label.</summary>
	public class TTestForm : TForm
	{
		public TPanel Panel1;
		public TLabel Label1;
		public readonly List<string> Log = new List<string>();

		public TTestForm(Component AOwner) : base(AOwner) { }

		public void FormCreate(object Sender)
		{
			Log.Add("create " + (Label1 != null && Label1.Parent == Panel1 && Panel1.Align == TAlign.alTop));
		}

		public void Panel1Click(object Sender) { Log.Add("click " + (Sender == Panel1)); }

		public void Label1Click(object Sender) { Log.Add("label click"); }

		public class FormClassFactory : TForm.kp
		{
			public static FormClassFactory Instance = new FormClassFactory();
			public FormClassFactory() { FInstanceTypeHandle = typeof(TTestForm).TypeHandle; FClassParent = TForm.kp.asz; }
			public override object CreateInstance(Component AOwner) => new TTestForm(AOwner);
		}
	}

	public class FormTests
	{
		[Fact]
		public void FormFromItsFileShowsRunsItsHandlersAndEndsTheLoopWhenClosed()
		{
			TApplication app = Elrevia.Vcl.Forms.Unit.Application;
			app.Initialize();
			object f = null;
			app.CreateForm(TTestForm.FormClassFactory.Instance, ref f);
			TTestForm form = (TTestForm)f;
			// OnCreate ran once the components stood, with the label inside the top-aligned panel.
			Assert.Equal(new[] { "create True" }, form.Log);
			Assert.Equal(360, form.Panel1.Width);
			form.Show();
			app.ProcessMessages();
			System.Threading.Thread.Sleep(300);
			app.ProcessMessages();

			Elrevia.Vcl.Types.TPoint origin = new Elrevia.Vcl.Types.TPoint();
			WU.ClientToScreen(form.Handle, ref origin);
			using (Bitmap shot = new Bitmap(360, 200))
			{
				using (Graphics g = Graphics.FromImage(shot)) g.CopyFromScreen(origin.X, origin.Y, 0, 0, shot.Size);
				shot.Save(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "form-test.png"));
				Assert.Equal(Color.FromArgb(0, 255, 255).ToArgb(), shot.GetPixel(300, 45).ToArgb());
			}

			// A click on the panel reaches the OnClick the form file binds by name.
			WU.SendMessage(form.Panel1.Handle, (uint)MU.WM_LBUTTONDOWN, 1, (300 & 0xFFFF) | (30 << 16));
			WU.SendMessage(form.Panel1.Handle, (uint)MU.WM_LBUTTONUP, 0, (300 & 0xFFFF) | (30 << 16));
			Assert.Contains("click True", form.Log);

			// Closing the main form ends the message loop.
			WU.PostMessage(form.Handle, (uint)MU.WM_CLOSE, 0, 0);
			app.Run();
			Assert.False(WU.IsWindowVisible(form.Handle));
		}
	}
}
