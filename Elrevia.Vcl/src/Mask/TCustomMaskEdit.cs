/*
 * Keeps a masked edit's text in step with its mask. ParseMask turns EditMask into two arrays
 * indexed by text position: the mask character, or '\0' for a literal, and a case flag. KeyPress
 * uses these arrays to put a typed character at the next editable position, or to blank the
 * previous one on backspace. SetMaskedText then writes the text and caret and sets Modified.
 * Setting EditMask parses the mask again and resets Text to the blank-filled mask. Cut and paste
 * are passed on only when there is no mask.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.StdCtrls;

namespace Elrevia.Vcl.Mask
{
    /// <summary>
    /// An edit whose text follows an edit mask (MaskUtils' mask characters: L l A a C c 0 9 #, literals,
    /// \ escapes, &gt; &lt; case, the ;save;blank fields). While a mask is set the text always holds
    /// every mask position: typing overwrites the position at the caret when the character fits it
    /// (and is refused with a beep when it does not), literals are stepped over, backspace blanks.
    /// </summary>
    public partial class TCustomMaskEdit : TCustomEdit
    {
        /// <summary>
        /// The setter turns null into "", so this is never null and IsMasked can test its length.
        /// </summary>
        internal string FEditMask = "";
        internal TMaskedState FMaskState;
        /// <summary>
        /// ParseMask changes this only when the mask has a blank field, so otherwise the value from
        /// an earlier mask stays.
        /// </summary>
        internal char FMaskBlank = Elrevia.Vcl.MaskUtils.Unit.DefaultBlank;
        /// <summary>Per text position: the mask character, or '\0' for a literal.</summary>
        internal char[] FMaskChars = new char[0];
        /// <summary>Per text position: 1 upper case, 2 lower case.</summary>
        internal byte[] FCase = new byte[0];

        static TCustomMaskEdit()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TCustomMaskEdit(Component AOwner) : base(AOwner) { }

        public bool IsMasked => FEditMask.Length != 0;

        protected internal string EditMask
        {
            get { return FEditMask; }
            // ParseMask runs before Text is set, so FMaskChars and FCase match the new blank text
            // position for position. For the mask "(000)" the text becomes "(___)".
            set
            {
                FEditMask = value ?? "";
                ParseMask();
                if (IsMasked) { FMaskState |= TMaskedState.msMasked; Text = Elrevia.Vcl.MaskUtils.Unit.FormatMaskText(FEditMask, ""); }
                else FMaskState &= ~TMaskedState.msMasked;
            }
        }

        void ParseMask()
        {
            StringBuilder Chars = new StringBuilder();
            System.Collections.Generic.List<byte> Cases = new System.Collections.Generic.List<byte>();
            string M = FEditMask;
            int Semi = -1;
            // This finds the first ';' that is not escaped; a character after '\' is skipped, so
            // "\;" stays part of the mask.
            for (int I = 0; I < M.Length; I++) { if (M[I] == '\\') { I++; continue; } if (M[I] == ';') { Semi = I; break; } }
            if (Semi >= 0)
            {
                // The blank is the character after the last ';', and only when that ';' is not the
                // first one. With "000;1;*" Semi is 3 and Last is 5, so the blank is '*'. With
                // "000;0" Last equals Semi, and the blank does not change.
                int Last = M.LastIndexOf(';');
                if (Last > Semi && Last + 1 < M.Length) FMaskBlank = M[Last + 1];
                M = M.Substring(0, Semi);
            }
            byte Case = 0;
            for (int I = 0; I < M.Length; I++)
            {
                char C = M[I];
                switch (C)
                {
                    // '!' and the case signs take no text position. '>' sets flag 1, '<' sets flag
                    // 2, and "<>" sets it back to 0.
                    case '!': continue;
                    case '>': Case = 1; continue;
                    case '<': if (I + 1 < M.Length && M[I + 1] == '>') { Case = 0; I++; } else Case = 2; continue;
                    // An escaped character becomes one literal position, and the character itself
                    // is skipped. For example, ">LL\-00" gives L, L, '\0', 0, 0 with the cases 1,
                    // 1, 0, 0, 0.
                    case '\\': if (I + 1 < M.Length) { Chars.Append('\0'); Cases.Add(0); I++; } continue;
                    case 'L': case 'l': case 'A': case 'a': case 'C': case 'c': case '0': case '9': case '#':
                        Chars.Append(C); Cases.Add(Case); continue;
                }
                // ':', '/', '_' and any other character each take one literal position, as in
                // FormatMaskText.
                Chars.Append('\0'); Cases.Add(0);
            }
            FMaskChars = Chars.ToString().ToCharArray();
            FCase = Cases.ToArray();
        }

        /// <summary>Whether Key may stand at a position of mask character M.</summary>
        internal static bool CharFits(char M, char Key)
        {
            // Required and optional forms are tested alike. A literal ('\0') fits nothing.
            switch (M)
            {
                case 'L': case 'l': return char.IsLetter(Key);
                case 'A': case 'a': return char.IsLetterOrDigit(Key);
                case 'C': case 'c': return true;
                case '0': case '9': return char.IsDigit(Key);
                case '#': return char.IsDigit(Key) || Key == '+' || Key == '-';
            }
            return false;
        }

        /// <summary>
        /// This walks by Step past literals. It returns -1 or FMaskChars.Length when there is no
        /// editable position that way. For "(000)", NextEditable(0, 1) gives 1 and NextEditable(4,
        /// 1) gives 5.
        /// </summary>
        int NextEditable(int P, int Step)
        {
            while (P >= 0 && P < FMaskChars.Length && FMaskChars[P] == '\0') P += Step;
            return P;
        }

        protected internal virtual bool EditCanModify() => true;

        protected internal override void KeyPress(ref char Key)
        {
            // The base runs first, so an OnKeyPress handler can change the key or cancel it with
            // '\0' before the mask sees it.
            base.KeyPress(ref Key);
            if (!IsMasked || Key == '\0' || ReadOnly) return;
            if (Key == '\r' || Key == '\x1b') return;
            string S = Text;
            // A text whose length does not match the mask is replaced by the blank mask, so T
            // lines up with FMaskChars.
            if (S.Length != FMaskChars.Length) S = Elrevia.Vcl.MaskUtils.Unit.FormatMaskText(FEditMask, "");
            char[] T = S.ToCharArray();
            int P = SelStart;
            if (Key == '\b')
            {
                // Backspace blanks the nearest editable position left of the caret and leaves the
                // caret there. When there is none, P is -1 and the text stays as it is, but the
                // key is still swallowed.
                P = NextEditable(P - 1, -1);
                if (P >= 0 && EditCanModify()) { T[P] = FMaskBlank; SetMaskedText(new string(T), P); }
                Key = '\0';
                return;
            }
            // Other control characters go on to normal handling.
            if (Key < ' ') return;
            P = NextEditable(P, 1);
            if (P >= FMaskChars.Length || !CharFits(FMaskChars[P], Key) || !EditCanModify())
            {
                Elrevia.Vcl.Windows.Unit.MessageBeep(0);
                Key = '\0';
                return;
            }
            // The case flag of the position is applied. With "(000)", text "(___)" and the caret
            // at 0, typing '5' gives P = 1, the text "(5__)" and the caret at 2.
            T[P] = FCase[P] == 1 ? char.ToUpper(Key) : FCase[P] == 2 ? char.ToLower(Key) : Key;
            SetMaskedText(new string(T), NextEditable(P + 1, 1));
            Key = '\0';
        }

        void SetMaskedText(string S, int CaretPos)
        {
            Text = S;
            // The caret is clamped to the text length. Modified is set so that Reset can later put
            // back FOldValue.
            SelStart = global::System.Math.Min(CaretPos, S.Length);
            SelLength = 0;
            Modified = true;
        }

        /// <summary>
        /// While a mask is set, cut and paste never reach DefaultHandler, so the text keeps every
        /// mask position.
        /// </summary>
        public virtual void WMCut(ref TMessage Message) { if (!IsMasked) { object O = Message; DefaultHandler(ref O); } }
        public virtual void WMPaste(ref TMessage Message) { if (!IsMasked) { object O = Message; DefaultHandler(ref O); } }

        [CLSCompliant(false), ComVisible(false)]
        public class MaskEditRegistration : TCustomEdit.TCustomEditFactory
        {
            public static new MaskEditRegistration Instance;
            /// <summary>
            /// The factory chains to the TCustomEdit factory as its parent; CreateInstance builds a
            /// TCustomMaskEdit.
            /// </summary>
            public MaskEditRegistration() { FInstanceTypeHandle = typeof(TCustomMaskEdit).TypeHandle; FClassParent = TCustomEdit.TCustomEditFactory.Instance; }
            static MaskEditRegistration() { Instance = new MaskEditRegistration(); RuntimeHelpers.RunClassConstructor(typeof(TCustomMaskEdit).TypeHandle); }
            public override object CreateInstance(Component AOwner) => new TCustomMaskEdit(AOwner);
        }
    }

    /// <summary>TCustomMaskEdit with its properties published.</summary>
    public class TMaskEdit : TCustomMaskEdit
    {
        public TMaskEdit(Component AOwner) : base(AOwner) { }

        /// <summary>
        /// Each member hides the protected or inherited one with a public one that forwards to the
        /// base, which publishes the property without changing how it works.
        /// </summary>
        public new string EditMask { get { return base.EditMask; } set { base.EditMask = value; } }
        public new TAlign Align { get { return base.Align; } set { base.Align = value; } }
        public new TAnchors Anchors { get { return base.Anchors; } set { base.Anchors = value; } }
        public new TColor Color { get { return base.Color; } set { base.Color = value; } }
        public new TFont Font { get { return base.Font; } set { base.Font = value; } }
        public new int MaxLength { get { return base.MaxLength; } set { base.MaxLength = value; } }
        public new bool ReadOnly { get { return base.ReadOnly; } set { base.ReadOnly = value; } }
        public new TTabOrder TabOrder { get { return base.TabOrder; } set { base.TabOrder = value; } }
        public new bool Visible { get { return base.Visible; } set { base.Visible = value; } }
        /// <summary>
        /// OnChange is published as a get and set method pair that forwards to the base accessors.
        /// </summary>
        public new TNotifyEvent get_OnChange() => base.get_OnChange();
        public new void set_OnChange(TNotifyEvent Value) { base.set_OnChange(Value); }
    }
}
