using System;
using Elrevia.Vcl.Classes;
using WinApi = Elrevia.Vcl.Windows.Unit;

namespace Elrevia.Vcl.Controls
{
    /// <summary>The members of TControl that the standard controls call.</summary>
    public partial class TControl
    {
        internal bool FDragging;


        /// <summary>The text as the control holds it, without asking a window.</summary>
        protected internal string WindowText { get { return FText; } set { FText = value ?? ""; } }

        /// <summary>Tells the control that its value changed (CM_CHANGED with the control in LParam).</summary>
        protected internal void Changed() { Perform((uint)Unit.CM_CHANGED, 0, 0); }

        public int GetTextLen() => GetText().Length;

        public void SetTextBuf(string Buffer) { Perform((uint)Messages.Unit.WM_SETTEXT, 0, Buffer); }

        /// <summary>Drag and drop is not carried out: a drag begins and ends at once.</summary>
        public void BeginDrag(bool Immediate, int Threshold) { }

        public bool Dragging() => FDragging;

        /// <summary>Left-to-right reading only, so the flags stay as they are.</summary>
        public int DrawTextBiDiModeFlags(int Flags) => Flags;
    }

    public partial class TWinControl
    {
        /// <summary>With an edit window, the text is the window's (what the user typed).</summary>
        protected internal override string GetText()
        {
            if (FHandle != 0)
            {
                var W = WinApi.Find(FHandle);
                if (W != null && W.Ctl is global::System.Windows.Forms.TextBoxBase) { FText = W.Ctl.Text; }
            }
            return FText;
        }

        /// <summary>Focuses the first tab stop among the children.</summary>
        public void SelectFirst()
        {
            SelectNext(null, true, true);
        }
    }
}

namespace Elrevia.Vcl.Controls
{
    public partial class TWinControl
    {
        internal bool IsControlMouseMsg(ref Messages.TWMMouse Message)
        {
            Messages.TMessage M = Message.OriginalMessage;
            return IsControlMouseMsg(M);
        }
    }
}
