// Stands in for the Windows API (user32: the Windows Forms controls behind the windows, and the
// predefined window classes EDIT, LISTBOX and BUTTON). EDIT is a TextBox, LISTBOX a ListBox and
// BUTTON a CheckBox; their window procedures answer the EM_, LB_ and BM_ messages and the controls
// tell their parent window of changes with WM_COMMAND (EN_CHANGE, LBN_SELCHANGE, LBN_DBLCLK,
// BN_CLICKED), as the Windows controls do.
namespace Elrevia.Vcl.Windows
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Elrevia.Vcl.Types;

    /// <summary>A control behind a window: its messages go through Unit.Route.</summary>
    internal interface IWnd
    {
        Unit.Wnd W { get; }
        void Base(ref Message M);
    }

    internal sealed class ChildWnd : Control, IWnd
    {
        public Unit.Wnd W { get; }
        internal ChildWnd(Unit.Wnd AW) { W = AW; SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.Selectable, true); }
        protected override void WndProc(ref Message M) { if (!Unit.Route(W, ref M)) base.WndProc(ref M); }
        public void Base(ref Message M) => base.WndProc(ref M);
        protected override void OnPaint(PaintEventArgs E) => Unit.Paint(W, E);
        protected override void OnClientSizeChanged(EventArgs E) { base.OnClientSizeChanged(E); Unit.Resized(W); }
    }

    internal sealed class FormWnd : Form, IWnd
    {
        public Unit.Wnd W { get; }
        internal FormWnd(Unit.Wnd AW)
        {
            W = AW;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
            StartPosition = FormStartPosition.Manual;
            FormBorderStyle = (W.Style & Const.WS_CAPTION) != Const.WS_CAPTION ? FormBorderStyle.None
                : (W.Style & Const.WS_THICKFRAME) != 0 ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
            ShowInTaskbar = (W.ExStyle & Const.WS_EX_TOOLWINDOW) == 0 && (W.Style & Const.WS_POPUP) == 0;
            TopMost = (W.ExStyle & Const.WS_EX_TOPMOST) != 0;
        }
        protected override void WndProc(ref Message M) { if (!Unit.Route(W, ref M)) base.WndProc(ref M); }
        public void Base(ref Message M) => base.WndProc(ref M);
        protected override void OnPaint(PaintEventArgs E) => Unit.Paint(W, E);
        protected override void OnClientSizeChanged(EventArgs E) { base.OnClientSizeChanged(E); Unit.Resized(W); }
    }

    internal sealed class EditWnd : TextBox, IWnd
    {
        public Unit.Wnd W { get; }
        internal EditWnd(Unit.Wnd AW) { W = AW; }
        protected override void WndProc(ref Message M) { if (!Unit.Route(W, ref M)) base.WndProc(ref M); }
        public void Base(ref Message M) => base.WndProc(ref M);
    }

    internal sealed class ListWnd : ListBox, IWnd
    {
        public Unit.Wnd W { get; }
        internal ListWnd(Unit.Wnd AW) { W = AW; }
        protected override void WndProc(ref Message M) { if (!Unit.Route(W, ref M)) base.WndProc(ref M); }
        public void Base(ref Message M) => base.WndProc(ref M);
    }

    internal sealed class ButtonWnd : CheckBox, IWnd
    {
        public Unit.Wnd W { get; }
        internal ButtonWnd(Unit.Wnd AW) { W = AW; }
        protected override void WndProc(ref Message M) { if (!Unit.Route(W, ref M)) base.WndProc(ref M); }
        public void Base(ref Message M) => base.WndProc(ref M);
        internal void Press() => OnClick(EventArgs.Empty);
    }

    public partial class Unit
    {
        /// <summary>A list box item: its text and its item data.</summary>
        sealed class Item { internal string Text; internal int Data; public override string ToString() => Text; }

        const uint ES_PASSWORD = 0x20, ES_READONLY = 0x800, ES_UPPERCASE = 8, ES_LOWERCASE = 0x10, ES_CENTER = 1, ES_RIGHT = 2, ES_AUTOHSCROLL = 0x80,
            LBS_NOTIFY = 1, LBS_SORT = 2, LBS_MULTIPLESEL = 8, LBS_NOINTEGRALHEIGHT = 0x100, LBS_MULTICOLUMN = 0x200, LBS_EXTENDEDSEL = 0x800, LBS_NODATA = 0x2000;

        /// <summary>Applies the class styles to the new control and hooks up the parent notifications.</summary>
        static void SetupControl(Wnd W)
        {
            uint S = W.Style;
            BorderStyle Border = (S & Const.WS_BORDER) != 0 || (W.ExStyle & Const.WS_EX_CLIENTEDGE) != 0 ? BorderStyle.Fixed3D : BorderStyle.None;
            EditWnd E = W.Ctl as EditWnd;
            if (E != null)
            {
                E.Multiline = (S & ES_MULTILINE) != 0;
                E.WordWrap = E.Multiline && (S & ES_AUTOHSCROLL) == 0;
                E.ScrollBars = (ScrollBars)(((S & Const.WS_HSCROLL) != 0 ? 1 : 0) | ((S & Const.WS_VSCROLL) != 0 ? 2 : 0));
                if ((S & ES_PASSWORD) != 0) E.PasswordChar = '*';
                E.ReadOnly = (S & ES_READONLY) != 0;
                E.CharacterCasing = (S & ES_UPPERCASE) != 0 ? CharacterCasing.Upper : (S & ES_LOWERCASE) != 0 ? CharacterCasing.Lower : CharacterCasing.Normal;
                E.TextAlign = (S & ES_CENTER) != 0 ? HorizontalAlignment.Center : (S & ES_RIGHT) != 0 ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                E.BorderStyle = Border;
                E.TextChanged += (Sender, A) => Notify(W, 0x300);               // EN_CHANGE
            }
            ListWnd L = W.Ctl as ListWnd;
            if (L != null)
            {
                L.Sorted = (S & LBS_SORT) != 0;
                L.SelectionMode = (S & LBS_EXTENDEDSEL) != 0 ? SelectionMode.MultiExtended : (S & LBS_MULTIPLESEL) != 0 ? SelectionMode.MultiSimple : SelectionMode.One;
                L.MultiColumn = (S & LBS_MULTICOLUMN) != 0;
                L.IntegralHeight = (S & LBS_NOINTEGRALHEIGHT) == 0;
                L.BorderStyle = Border;
                if ((S & LBS_NOTIFY) != 0)
                {
                    L.SelectedIndexChanged += (Sender, A) => { if (!W.Quiet) Notify(W, 1); };   // LBN_SELCHANGE
                    L.DoubleClick += (Sender, A) => Notify(W, 2);                               // LBN_DBLCLK
                }
            }
            ButtonWnd B = W.Ctl as ButtonWnd;
            if (B != null)
            {
                // Kinds 0 and 1 (push buttons) become toggle-style buttons and every other kind a
                // check box, so radio buttons and group boxes are drawn as check boxes; an auto
                // radio button here neither clears the rest of its group nor stays checked when
                // clicked again, as a Windows one does.
                uint Kind = S & 0xF;
                B.Appearance = Kind <= 1 ? Appearance.Button : Appearance.Normal;
                B.AutoCheck = Kind == 3 || Kind == 6 || Kind == 9;
                B.ThreeState = Kind == 5 || Kind == 6;
                B.Click += (Sender, A) => Notify(W, 0);                                     // BN_CLICKED
            }
        }

        static void Notify(Wnd W, int Code)
        {
            if (W.Parent != 0) Send(W.Parent, WM_COMMAND, (IntPtr)MakeLong((ushort)W.Id, (ushort)Code), (IntPtr)W.Handle);
        }

        static int Int(IntPtr P) => (int)(long)P;

        /// <summary>The start of each line of a text.</summary>
        static List<int> LineStarts(string S)
        {
            List<int> L = new List<int> { 0 };
            for (int I = 0; I < S.Length; I++) if (S[I] == '\n') L.Add(I + 1);
            return L;
        }

        static int LineOf(List<int> L, int Index)
        {
            int N = L.Count - 1;
            while (N > 0 && L[N] > Index) N--;
            return N;
        }

        static string Line(string S, List<int> L, int N)
        {
            int End = N + 1 < L.Count ? L[N + 1] - 1 : S.Length;
            if (End > L[N] && S[End - 1] == '\r') End--;
            return S.Substring(L[N], End - L[N]);
        }

        static int EditProc(uint hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
        {
            Wnd W = Find(hWnd);
            TextBox T = W?.Ctl as TextBox;
            if (T == null) return DefWindowProc(hWnd, Msg, wParam, lParam);
            string S = T.Text;
            List<int> L = LineStarts(S);
            int WP = Int(wParam), LP = Int(lParam);
            switch (Msg)
            {
                case WM_SETTEXT: T.Text = Marshal.PtrToStringAuto(lParam) ?? ""; T.Modified = false; return 1;
                case 0xB0:                                                          // EM_GETSEL
                    int Start = T.SelectionStart, End = Start + T.SelectionLength;
                    if (wParam != IntPtr.Zero) Marshal.WriteInt32(wParam, Start);
                    if (lParam != IntPtr.Zero) Marshal.WriteInt32(lParam, End);
                    return MakeLong((ushort)Start, (ushort)End);
                case 0xB1:                                                          // EM_SETSEL
                    if (WP < 0) { T.SelectionLength = 0; return 1; }
                    int From = global::System.Math.Min(WP, S.Length), To = LP < 0 || LP > S.Length ? S.Length : LP;
                    T.Select(global::System.Math.Min(From, To), global::System.Math.Abs(To - From));
                    return 1;
                case 0xB7: T.ScrollToCaret(); return 1;                             // EM_SCROLLCARET
                case 0xB8: return T.Modified ? 1 : 0;                               // EM_GETMODIFY
                case 0xB9: T.Modified = WP != 0; return 0;                          // EM_SETMODIFY
                case 0xBA: return L.Count;                                          // EM_GETLINECOUNT
                case 0xBB:                                                          // EM_LINEINDEX
                    int N = WP < 0 ? LineOf(L, T.SelectionStart) : WP;
                    return N < L.Count ? L[N] : -1;
                case 0xC1:                                                          // EM_LINELENGTH
                    // A negative index returns 0 here, whereas Windows returns the number of
                    // unselected characters on the lines that hold the selection.
                    return WP < 0 || WP > S.Length ? 0 : Line(S, L, LineOf(L, WP)).Length;
                case 0xC4:                                                          // EM_GETLINE
                    if (WP < 0 || WP >= L.Count) return 0;
                    return PutText(lParam, (ushort)Marshal.ReadInt16(lParam), Line(S, L, WP), false);
                case 0xC2: T.SelectedText = Marshal.PtrToStringAuto(lParam) ?? ""; return 0;   // EM_REPLACESEL
                case 0xC5: T.MaxLength = WP == 0 ? int.MaxValue : WP; return 0;    // EM_LIMITTEXT
                case 0xC6: return T.CanUndo ? 1 : 0;                               // EM_CANUNDO
                case 0xC7: case 0x304: T.Undo(); return 1;                          // EM_UNDO, WM_UNDO
                case 0xC9: return LineOf(L, WP < 0 ? T.SelectionStart : WP);        // EM_LINEFROMCHAR
                case 0xCC: T.PasswordChar = (char)WP; return 0;                     // EM_SETPASSWORDCHAR
                case 0xCD: T.ClearUndo(); return 0;                                 // EM_EMPTYUNDOBUFFER
                case 0xCF:                                                          // EM_SETREADONLY
                    T.ReadOnly = WP != 0;
                    if (WP != 0) W.Style |= ES_READONLY; else W.Style &= ~ES_READONLY;
                    return 1;
                // These messages are accepted and ignored, so the formatting rectangle and the
                // margins stay as the TextBox lays them out, whereas Windows changes them.
                case 0xB3: case 0xB4: case 0xD3: return 0;                          // EM_SETRECT, EM_SETRECTNP, EM_SETMARGINS
                case 0xD7:                                                          // EM_CHARFROMPOS
                    int I = T.GetCharIndexFromPosition(new Point((short)(LP & 0xFFFF), (short)(LP >> 16)));
                    return MakeLong((ushort)I, (ushort)LineOf(L, I));
                case 0x300: T.Cut(); return 0;                                      // WM_CUT
                case 0x301: T.Copy(); return 0;                                     // WM_COPY
                case 0x302: T.Paste(); return 0;                                    // WM_PASTE
                case 0x303: T.SelectedText = ""; return 0;                          // WM_CLEAR
                case 0x102:                                                         // WM_CHAR sent, not typed
                    Held H = W.Pending;
                    if (H != null && !H.Done && H.M.Msg == (int)Msg) break;
                    // Only printable characters are inserted, so a sent backspace does not delete
                    // as it does in a Windows edit control, and Enter does not break a line in a
                    // multiline one.
                    if (WP >= 32 && !T.ReadOnly) T.SelectedText = ((char)WP).ToString();
                    return 0;
            }
            return DefWindowProc(hWnd, Msg, wParam, lParam);
        }

        static int Find(ListBox B, int After, string S, bool Exact)
        {
            int N = B.Items.Count;
            for (int K = 1; K <= N; K++)
            {
                int I = ((After < 0 || After >= N ? -1 : After) + K) % N;
                string T = B.Items[I].ToString();
                if (Exact ? string.Equals(T, S, StringComparison.OrdinalIgnoreCase) : T.StartsWith(S, StringComparison.OrdinalIgnoreCase)) return I;
            }
            return -1;
        }

        static int ListBoxProc(uint hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
        {
            Wnd W = Find(hWnd);
            ListBox B = W?.Ctl as ListBox;
            if (B == null) return DefWindowProc(hWnd, Msg, wParam, lParam);
            int WP = Int(wParam), LP = Int(lParam), Count = B.Items.Count;
            bool Multi = B.SelectionMode == SelectionMode.MultiSimple || B.SelectionMode == SelectionMode.MultiExtended;
            bool InRange = WP >= 0 && WP < Count;
            W.Quiet = true;
            try
            {
                switch (Msg)
                {
                    case 0x180: return B.Items.Add(new Item { Text = Marshal.PtrToStringAuto(lParam) ?? "" });   // LB_ADDSTRING
                    case 0x181:                                                                                 // LB_INSERTSTRING
                        Item N = new Item { Text = Marshal.PtrToStringAuto(lParam) ?? "" };
                        if (WP < 0 || WP >= Count) return B.Items.Add(N);
                        B.Items.Insert(WP, N);
                        return WP;
                    case 0x182: if (!InRange) return -1; B.Items.RemoveAt(WP); return Count - 1;               // LB_DELETESTRING
                    case 0x184: B.Items.Clear(); return 0;                                                      // LB_RESETCONTENT
                    case 0x185:                                                                                 // LB_SETSEL
                        if (!Multi) return -1;
                        for (int I = 0; I < Count; I++) if (LP < 0 || I == LP) B.SetSelected(I, WP != 0);
                        return 0;
                    case 0x186:                                                                                 // LB_SETCURSEL
                        if (Multi) return -1;
                        B.SelectedIndex = InRange ? WP : -1;
                        return InRange ? WP : -1;
                    case 0x187: return InRange ? (B.GetSelected(WP) ? 1 : 0) : -1;                            // LB_GETSEL
                    case 0x188: return Multi ? (W.Caret >= 0 ? W.Caret : B.SelectedIndex) : B.SelectedIndex;  // LB_GETCURSEL
                    case 0x189: if (!InRange) return -1; string T = B.Items[WP].ToString(); return PutText(lParam, T.Length + 1, T, true); // LB_GETTEXT
                    case 0x18A: return InRange ? B.Items[WP].ToString().Length : -1;                           // LB_GETTEXTLEN
                    case 0x18B: return Count;                                                                   // LB_GETCOUNT
                    case 0x18C:                                                                                 // LB_SELECTSTRING
                        int F = Find(B, WP, Marshal.PtrToStringAuto(lParam) ?? "", false);
                        if (F >= 0 && !Multi) B.SelectedIndex = F;
                        return F;
                    case 0x18E: return B.TopIndex;                                                              // LB_GETTOPINDEX
                    case 0x18F: return Find(B, WP, Marshal.PtrToStringAuto(lParam) ?? "", false);               // LB_FINDSTRING
                    case 0x1A2: return Find(B, WP, Marshal.PtrToStringAuto(lParam) ?? "", true);                // LB_FINDSTRINGEXACT
                    case 0x190: return Multi ? B.SelectedIndices.Count : -1;                                   // LB_GETSELCOUNT
                    case 0x191:                                                                                 // LB_GETSELITEMS
                        int K = 0;
                        foreach (int I in B.SelectedIndices) if (K < WP) Marshal.WriteInt32(lParam, 4 * K++, I);
                        return K;
                    // Tab stops are not set and the call only reports success, whereas Windows
                    // sets them for a list box with LBS_USETABSTOPS.
                    case 0x192: return 1;                                                                       // LB_SETTABSTOPS
                    case 0x193: return B.HorizontalExtent;                                                      // LB_GETHORIZONTALEXTENT
                    case 0x194: B.HorizontalExtent = WP; B.HorizontalScrollbar = WP > 0; return 0;             // LB_SETHORIZONTALEXTENT
                    case 0x195: if (B.MultiColumn && WP > 0) B.ColumnWidth = WP; return 0;                      // LB_SETCOLUMNWIDTH
                    case 0x197: if (!InRange) return -1; B.TopIndex = WP; return 0;                             // LB_SETTOPINDEX
                    case 0x198:                                                                                 // LB_GETITEMRECT
                        if (!InRange) return -1;
                        Rectangle R = B.GetItemRectangle(WP);
                        Marshal.StructureToPtr(TRect.Create(R.Left, R.Top, R.Right, R.Bottom), lParam, false);
                        return 0;
                    case 0x199: return InRange ? ((Item)B.Items[WP]).Data : -1;                                 // LB_GETITEMDATA
                    case 0x19A: if (!InRange) return -1; ((Item)B.Items[WP]).Data = LP; return 0;               // LB_SETITEMDATA
                    case 0x19B:                                                                                 // LB_SELITEMRANGE
                        if (!Multi) return -1;
                        for (int I = LP & 0xFFFF; I <= (LP >> 16 & 0xFFFF) && I < Count; I++) B.SetSelected(I, WP != 0);
                        return 0;
                    case 0x19E: if (!InRange) return -1; W.Caret = WP; if (!Multi) B.SelectedIndex = WP; return 0; // LB_SETCARETINDEX
                    case 0x19F: return Multi && W.Caret >= 0 && W.Caret < Count ? W.Caret : B.SelectedIndex;    // LB_GETCARETINDEX
                    case 0x1A0: if (LP > 0 && LP < 256) B.ItemHeight = LP; return 0;                           // LB_SETITEMHEIGHT
                    case 0x1A1: return B.ItemHeight;                                                            // LB_GETITEMHEIGHT
                    case 0x1A7:                                                                                 // LB_SETCOUNT
                        if ((W.Style & LBS_NODATA) == 0) return -1;
                        B.BeginUpdate();
                        while (B.Items.Count > WP) B.Items.RemoveAt(B.Items.Count - 1);
                        while (B.Items.Count < WP) B.Items.Add(new Item { Text = "" });
                        B.EndUpdate();
                        return 0;
                    // This returns the item under the point, or -1 when there is none, whereas
                    // Windows returns the nearest item in the low word and 1 in the high word when
                    // the point lies outside the client area.
                    case 0x1A9: return B.IndexFromPoint((short)(LP & 0xFFFF), (short)(LP >> 16));              // LB_ITEMFROMPOINT
                }
            }
            finally { W.Quiet = false; }
            return DefWindowProc(hWnd, Msg, wParam, lParam);
        }

        static int ButtonProc(uint hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
        {
            Wnd W = Find(hWnd);
            ButtonWnd B = W?.Ctl as ButtonWnd;
            if (B == null) return DefWindowProc(hWnd, Msg, wParam, lParam);
            switch (Msg)
            {
                case 0xF0: return (int)B.CheckState;                                                           // BM_GETCHECK
                case 0xF1: B.CheckState = (CheckState)global::System.Math.Min(Int(wParam), 2); return 0;      // BM_SETCHECK
                // Only the check state and the focus bit are reported; the pushed bit that Windows
                // sets while the button is held down is never set here.
                case 0xF2: return (int)B.CheckState | (B.Focused ? 8 : 0);                                    // BM_GETSTATE
                // Both messages are ignored, so neither the highlight state nor the button style
                // changes, unlike in Windows.
                case 0xF3: case 0xF4: return 0;                                                               // BM_SETSTATE, BM_SETSTYLE
                case 0xF5: B.Press(); return 0;                                                               // BM_CLICK
            }
            return DefWindowProc(hWnd, Msg, wParam, lParam);
        }
    }
}
