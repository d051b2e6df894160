using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace Elrevia.Vcl.MaskUtils
{
    /// <summary>
    /// Edit masks: "mask;save;blank". In the mask, ! fills from the right, &gt; and &lt; turn the
    /// following characters to upper or lower case (&lt;&gt; turns that off), \ makes the next
    /// character a literal, L/l a letter, A/a a letter or digit, C/c any character, 0/9 a digit and
    /// # a digit or sign (upper case required, lower case optional), : and / the time and date
    /// separators, _ a space; any other character is a literal. The save field "0" means the text
    /// holds no literals; the blank field is the character shown for an empty position ('_' when
    /// not given).
    /// </summary>
    public class Unit
    {
        internal const char MaskFieldSeparator = ';';
        internal const char MaskNoSave = '0';
        internal const char DefaultBlank = '_';

        static Unit()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysUtils.Unit).TypeHandle);
        }

        struct MaskItem
        {
            public TMaskCharType Kind;
            public char Char;
            public TMaskDirectives Directives;
        }

        /// <summary>
        /// The mask's fields split at unescaped separators.
        /// </summary>
        static List<string> SplitFields(string EditMask)
        {
            List<string> Fields = new List<string>();
            StringBuilder B = new StringBuilder();
            for (int I = 0; I < EditMask.Length; I++)
            {
                char C = EditMask[I];
                if (C == '\\' && I + 1 < EditMask.Length) { B.Append(C).Append(EditMask[++I]); continue; }
                if (C == MaskFieldSeparator && Fields.Count < 2) { Fields.Add(B.ToString()); B.Clear(); continue; }
                B.Append(C);
            }
            Fields.Add(B.ToString());
            return Fields;
        }

        static List<MaskItem> ParseMask(string Mask, out bool Reverse)
        {
            List<MaskItem> Items = new List<MaskItem>();
            TMaskDirectives Dir = 0;
            Reverse = false;
            for (int I = 0; I < Mask.Length; I++)
            {
                char C = Mask[I];
                switch (C)
                {
                    case '!': Reverse = true; Dir |= TMaskDirectives.mdReverseDir; continue;
                    case '>':
                        Dir = (Dir & ~(TMaskDirectives.mdUpperCase | TMaskDirectives.mdLowerCase)) | TMaskDirectives.mdUpperCase;
                        continue;
                    case '<':
                        if (I + 1 < Mask.Length && Mask[I + 1] == '>') { Dir &= ~(TMaskDirectives.mdUpperCase | TMaskDirectives.mdLowerCase); I++; continue; }
                        Dir = (Dir & ~(TMaskDirectives.mdUpperCase | TMaskDirectives.mdLowerCase)) | TMaskDirectives.mdLowerCase;
                        continue;
                    case '\\':
                        if (I + 1 < Mask.Length) Items.Add(new MaskItem { Kind = TMaskCharType.mcLiteral, Char = Mask[++I], Directives = Dir | TMaskDirectives.mdLiteralChar });
                        continue;
                    case 'L': case 'A': case 'C': case '0':
                        Items.Add(new MaskItem { Kind = TMaskCharType.mcMask, Char = C, Directives = Dir });
                        continue;
                    case 'l': case 'a': case 'c': case '9': case '#':
                        Items.Add(new MaskItem { Kind = TMaskCharType.mcMaskOpt, Char = C, Directives = Dir });
                        continue;
                    case ':':
                    case '/':
                    {
                        string Sep = C == ':' ? Elrevia.Vcl.SysUtils.Unit.TimeSeparator : Elrevia.Vcl.SysUtils.Unit.DateSeparator;
                        Items.Add(new MaskItem { Kind = TMaskCharType.mcIntlLiteral, Char = string.IsNullOrEmpty(Sep) ? C : Sep[0], Directives = Dir });
                        continue;
                    }
                    case '_':
                        Items.Add(new MaskItem { Kind = TMaskCharType.mcLiteral, Char = ' ', Directives = Dir });
                        continue;
                }
                Items.Add(new MaskItem { Kind = TMaskCharType.mcLiteral, Char = C, Directives = Dir });
            }
            return Items;
        }

        static char ApplyCase(char C, TMaskDirectives Dir)
        {
            if ((Dir & TMaskDirectives.mdUpperCase) != 0) return char.ToUpper(C);
            if ((Dir & TMaskDirectives.mdLowerCase) != 0) return char.ToLower(C);
            return C;
        }

        /// <summary>
        /// Value laid into the mask: each mask position takes the next character of Value (in the
        /// mask's case), the literals are put in (when the save field is not "0" Value holds them
        /// too, and its character at a literal's place is skipped), and positions left over show
        /// the blank character. With ! the characters are laid in from the right. An empty mask
        /// gives Value unchanged.
        /// </summary>
        public static string FormatMaskText(string EditMask, string Value)
        {
            if (string.IsNullOrEmpty(EditMask)) return Value ?? "";
            Value = Value ?? "";
            List<string> Fields = SplitFields(EditMask);
            bool Save = Fields.Count < 2 || Fields[1].Length == 0 || Fields[1][0] != MaskNoSave;
            char Blank = Fields.Count > 2 && Fields[2].Length > 0 ? Fields[2][0] : DefaultBlank;
            List<MaskItem> Items = ParseMask(Fields[0], out bool Reverse);
            char[] Result = new char[Items.Count];
            int Count = Items.Count;
            int V = Reverse ? Value.Length - 1 : 0;
            for (int K = 0; K < Count; K++)
            {
                int I = Reverse ? Count - 1 - K : K;
                MaskItem Item = Items[I];
                bool HaveValue = Reverse ? V >= 0 : V < Value.Length;
                if (Item.Kind == TMaskCharType.mcLiteral || Item.Kind == TMaskCharType.mcIntlLiteral)
                {
                    Result[I] = Item.Char;
                    if (Save && HaveValue) V += Reverse ? -1 : 1;
                    continue;
                }
                if (HaveValue)
                {
                    Result[I] = ApplyCase(Value[V], Item.Directives);
                    V += Reverse ? -1 : 1;
                }
                else Result[I] = Blank;
            }
            return new string(Result);
        }
    }
}
