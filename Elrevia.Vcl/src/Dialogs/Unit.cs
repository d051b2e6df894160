using System;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.StdCtrls;

namespace Elrevia.Vcl.Dialogs
{
    public enum TMsgDlgType : byte { mtWarning = 0, mtError = 1, mtInformation = 2, mtConfirmation = 3, mtCustom = 4 }

    /// <summary>The buttons of a message dialog: bit n is button n.</summary>
    [Serializable, Flags]
    public enum TMsgDlgButtons : ushort
    {
        mbYes = 1, mbNo = 2, mbOK = 4, mbCancel = 8, mbAbort = 16, mbRetry = 32, mbIgnore = 64, mbAll = 128,
        mbNoToAll = 256, mbYesToAll = 512, mbHelp = 1024
    }

    /// <summary>The Dialogs unit: message dialogs.</summary>
    public class Unit
    {
        static readonly string[] ButtonCaptions = { "&Yes", "&No", "OK", "Cancel", "&Abort", "&Retry", "&Ignore", "&All", "N&o to All", "Yes to &All", "&Help" };
        static readonly int[] ModalResults = { Controls.Unit.mrYes, Controls.Unit.mrNo, Controls.Unit.mrOk, Controls.Unit.mrCancel,
            Controls.Unit.mrAbort, Controls.Unit.mrRetry, Controls.Unit.mrIgnore, Controls.Unit.mrAll, Controls.Unit.mrNoToAll,
            Controls.Unit.mrYesToAll, 0 };

        /// <summary>
        /// A form with the message and one button per flag in Buttons (in the order of the flags);
        /// the caption names the type.
        /// </summary>
        public static TForm CreateMessageDialog(string Msg, TMsgDlgType DlgType, TMsgDlgButtons Buttons)
        {
            TForm F = new TForm(null);
            F.BorderStyle = TFormBorderStyle.bsDialog;
            F.Caption = DlgType == TMsgDlgType.mtCustom ? Elrevia.Vcl.Forms.Unit.Application.Title : DlgType.ToString().Substring(2);
            TLabel L = new TLabel(F);
            L.Parent = F;
            L.Caption = Msg ?? "";
            L.SetBounds(16, 16, 300, 40);
            int N = 0;
            for (int I = 0; I < ButtonCaptions.Length; I++) if (((int)Buttons & (1 << I)) != 0) N++;
            int W = global::System.Math.Max(340, N * 83 + 16), X = (W - N * 83 + 8) / 2;
            F.ClientWidth = W;
            F.ClientHeight = 100;
            for (int I = 0; I < ButtonCaptions.Length; I++)
            {
                if (((int)Buttons & (1 << I)) == 0) continue;
                TButton B = new TButton(F);
                B.Parent = F;
                B.set_Caption(ButtonCaptions[I]);
                B.ModalResult = (TModalResult)ModalResults[I];
                B.SetBounds(X, 64, 75, 25);
                X += 83;
            }
            return F;
        }

        /// <summary>Shows the message dialog modally; the result is the modal result of the button pressed.</summary>
        public static int MessageDlg(string Msg, TMsgDlgType DlgType, TMsgDlgButtons Buttons, int HelpCtx)
        {
            TForm F = CreateMessageDialog(Msg, DlgType, Buttons);
            try { return F.ShowModal(); }
            finally { F.Free(); }
        }
    }
}
