/*
 * Turns a text form description into the binary component stream: ObjectTextToBinary decodes the
 * rest of the input stream as text, writes the stream signature, and hands the text to a
 * recursive-descent parser that emits each object, property and value straight to a TWriter as it
 * reads them. The parser keeps one position and a line counter over the whole text; SkipBlanks
 * advances both, Peek, Ident and IsKeyword build on it, and a parse error throws EParserError
 * naming the current line. ConvertObject calls ConvertProperty and itself, and ConvertValue calls
 * itself for lists and ConvertProperty for collection items.
 */
using System;
using System.Globalization;
using System.Text;

namespace Elrevia.Vcl.Classes
{
    /// <summary>A text form file that cannot be read: the message names the line.</summary>
    public class EParserError : global::System.Exception
    {
        public EParserError(string Msg) : base(Msg) { }
    }

    /// <summary>A resource (a form's layout, for one) that is not there.</summary>
    public class EResNotFound : global::System.Exception
    {
        public EResNotFound(string Msg) : base(Msg) { }
    }

    public partial class Unit
    {
        /// <summary>
        /// Converts a text form file into the binary component format TReader reads (see TFiler):
        /// "object Name: TClass" (or "inherited", "inline") ... "end" blocks, one "Name = value" per
        /// property. A value is an integer, a float, a string ('quoted' parts and #nn characters,
        /// joined by +), an identifier (True, False and nil included), a set [a, b], a list ( ... ),
        /// binary data { hex } or a collection &lt; item ... end &gt;.
        /// </summary>
        public static void ObjectTextToBinary(TStream Input, TStream Output)
        {
            // Only the bytes after the stream's current position are read and converted.
            long Size = Input.Size - Input.Position;
            byte[] Bytes = new byte[Size];
            Input.ReadBuffer(Bytes, (int)Size);
            string Text;
            // A UTF-8 byte order mark selects UTF-8 and is dropped; any other input is decoded
            // with the platform's default encoding.
            if (Bytes.Length >= 3 && Bytes[0] == 0xEF && Bytes[1] == 0xBB && Bytes[2] == 0xBF) Text = Encoding.UTF8.GetString(Bytes, 3, Bytes.Length - 3);
            else Text = Encoding.Default.GetString(Bytes);
            TWriter Writer = new TWriter(Output, 4096);
            try
            {
                ObjectTextParser P = new ObjectTextParser(Text, Writer);
                // The signature comes first, then exactly one top-level object; anything after
                // that object's end is not read.
                Writer.WriteSignature();
                P.ConvertObject();
            }
            finally { Writer.Free(); }
        }

        sealed class ObjectTextParser
        {
            readonly string S;
            readonly TWriter W;
            /// <summary>
            /// Pos indexes S; Line starts at 1 and is raised only by SkipBlanks, so an error
            /// reports the line of the last newline skipped.
            /// </summary>
            int Pos, Line = 1;

            public ObjectTextParser(string AText, TWriter AWriter) { S = AText; W = AWriter; }

            void Error() => throw new EParserError(SysUtils.Unit.Format("%s (%d)",
                new object[] { Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), "Elrevia.Vcl.RTLConsts:SParseError"), Line }));

            void SkipBlanks()
            {
                while (Pos < S.Length)
                {
                    char C = S[Pos];
                    if (C == '\n') { Line++; Pos++; }
                    else if (char.IsWhiteSpace(C)) Pos++;
                    else if (C == '/' && Pos + 1 < S.Length && S[Pos + 1] == '/') { while (Pos < S.Length && S[Pos] != '\n') Pos++; }
                    else break;
                }
            }

            char Peek() { SkipBlanks(); return Pos < S.Length ? S[Pos] : '\0'; }

            void Expect(char C) { if (Peek() != C) Error(); Pos++; }

            string Ident()
            {
                SkipBlanks();
                int Start = Pos;
                while (Pos < S.Length && (char.IsLetterOrDigit(S[Pos]) || S[Pos] == '_' || S[Pos] == '.')) Pos++;
                if (Start == Pos) Error();
                return S.Substring(Start, Pos - Start);
            }

            public void ConvertObject()
            {
                string Kind = Ident();
                TFilerFlags Flags = 0;
                if (SysUtils.Unit.SameText(Kind, "inherited")) Flags = TFilerFlags.ffInherited;
                else if (SysUtils.Unit.SameText(Kind, "inline")) Flags = TFilerFlags.ffInline;
                else if (!SysUtils.Unit.SameText(Kind, "object")) Error();
                string Name = "", ClassName = Ident();
                // With a colon the first identifier was the name: 'object Button1: TButton' gives
                // Name Button1 and class TButton; without one the name stays empty.
                if (Peek() == ':') { Pos++; Name = ClassName; ClassName = Ident(); }
                int ChildPos = 0;
                // An optional [n] after the class records a child position and adds ffChildPos;
                // the prefix is written only when some flag is set.
                if (Peek() == '[') { Pos++; ChildPos = (int)ParseInteger(); Expect(']'); Flags |= TFilerFlags.ffChildPos; }
                if (Flags != 0) W.WritePrefix(Flags, ChildPos);
                W.WriteStr(ClassName);
                W.WriteStr(Name);
                // Properties, then the child objects, each list ended by vaNull.
                while (!IsKeyword("end") && !IsKeyword("object") && !IsKeyword("inherited") && !IsKeyword("inline")) ConvertProperty();
                W.WriteListEnd();
                while (!IsKeyword("end")) ConvertObject();
                W.WriteListEnd();
                Ident();
            }

            bool IsKeyword(string K)
            {
                SkipBlanks();
                // Running out of text before end is a parse error rather than a false result.
                if (Pos >= S.Length) Error();
                if (string.Compare(S, Pos, K, 0, K.Length, StringComparison.OrdinalIgnoreCase) != 0) return false;
                int E = Pos + K.Length;
                // The next character must not continue an identifier: in EndDate = 1 the letters
                // End match, but D follows, so it is a property, not end.
                return E >= S.Length || !(char.IsLetterOrDigit(S[E]) || S[E] == '_' || S[E] == '.');
            }

            void ConvertProperty()
            {
                string Name = Ident();
                Expect('=');
                W.WriteStr(Name);
                ConvertValue();
            }

            long ParseInteger()
            {
                SkipBlanks();
                int Start = Pos;
                if (Pos < S.Length && (S[Pos] == '-' || S[Pos] == '+')) Pos++;
                if (Pos < S.Length && S[Pos] == '$')
                {
                    Pos++;
                    int H = Pos;
                    while (Pos < S.Length && Uri.IsHexDigit(S[Pos])) Pos++;
                    long V = long.Parse(S.Substring(H, Pos - H), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    // A $ prefix reads hex digits; a leading minus negates the parsed value, and a
                    // plus is skipped.
                    return S[Start] == '-' ? -V : V;
                }
                while (Pos < S.Length && char.IsDigit(S[Pos])) Pos++;
                if (Pos == Start) Error();
                return long.Parse(S.Substring(Start, Pos - Start), CultureInfo.InvariantCulture);
            }

            void ConvertValue()
            {
                char C = Peek();
                if (C == '\'' || C == '#')
                {
                    StringBuilder B = new StringBuilder();
                    for (;;)
                    {
                        ReadStringPart(B);
                        // Parts joined by + and parts written side by side build one string: 'ab'
                        // + #nn 'cd' gives ab, the character with code nn, then cd.
                        if (Peek() == '+') { Pos++; Peek(); continue; }
                        if (Peek() == '\'' || Peek() == '#') continue;
                        break;
                    }
                    W.WriteString(B.ToString());
                }
                else if (C == '-' || C == '+' || C == '$' || char.IsDigit(C))
                {
                    int Start = Pos;
                    long V = ParseInteger();
                    // An integer followed by a dot or exponent is reparsed from its start as a
                    // double: for 1.5, ParseInteger reads 1 and stops at the dot, the scan then
                    // takes .5, and 1.5 is written as a float.
                    if (Pos < S.Length && (S[Pos] == '.' || S[Pos] == 'e' || S[Pos] == 'E'))
                    {
                        Pos++;
                        while (Pos < S.Length && (char.IsDigit(S[Pos]) || S[Pos] == 'e' || S[Pos] == 'E' || S[Pos] == '-' || S[Pos] == '+')) Pos++;
                        double D = double.Parse(S.Substring(Start, Pos - Start), CultureInfo.InvariantCulture);
                        if (Pos < S.Length && char.IsLetter(S[Pos])) Pos++;   // a type suffix (s, c, d) reads as a float
                        W.WriteFloat(D);
                    }
                    else W.WriteInteger(V);
                }
                else if (C == '[')
                {
                    Pos++;
                    W.WriteValue(TValueType.vaSet);
                    // Set members are written as names and the set is closed by an empty name;
                    // commas between them are optional.
                    while (Peek() != ']') { W.WriteStr(Ident()); if (Peek() == ',') Pos++; }
                    Pos++;
                    W.WriteStr("");
                }
                else if (C == '(')
                {
                    Pos++;
                    W.WriteListBegin();
                    while (Peek() != ')') ConvertValue();
                    Pos++;
                    W.WriteListEnd();
                }
                else if (C == '{')
                {
                    Pos++;
                    StringBuilder Hex = new StringBuilder();
                    while (Peek() != '}') { if (!Uri.IsHexDigit(S[Pos])) Error(); Hex.Append(S[Pos++]); }
                    Pos++;
                    // Two hex digits make each byte; the data is written after vaBinary as a
                    // four-byte length from BitConverter, then the bytes.
                    byte[] Data = new byte[Hex.Length / 2];
                    for (int I = 0; I < Data.Length; I++) Data[I] = byte.Parse(Hex.ToString(I * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    W.WriteValue(TValueType.vaBinary);
                    W.Write(BitConverter.GetBytes(Data.Length), 4);
                    W.Write(Data, Data.Length);
                }
                else if (C == '<')
                {
                    Pos++;
                    W.WriteValue(TValueType.vaCollection);
                    while (Peek() != '>')
                    {
                        string Item = Ident();
                        if (!SysUtils.Unit.SameText(Item, "item")) Error();
                        // An optional [n] after item is written as an integer before the item's
                        // property list.
                        if (Peek() == '[') { Pos++; W.WriteInteger(ParseInteger()); Expect(']'); }
                        W.WriteListBegin();
                        while (!IsKeyword("end")) ConvertProperty();
                        Ident();
                        W.WriteListEnd();
                    }
                    Pos++;
                    W.WriteListEnd();
                }
                else W.WriteIdent(Ident());
            }

            void ReadStringPart(StringBuilder B)
            {
                // Reads a run of quoted parts and #nn codes with no blanks between them; blanks
                // and + are handled by ConvertValue.
                while (Pos < S.Length && (S[Pos] == '\'' || S[Pos] == '#'))
                {
                    if (S[Pos] == '#')
                    {
                        Pos++;
                        B.Append((char)ParseInteger());
                    }
                    else
                    {
                        Pos++;
                        for (;;)
                        {
                            // A quoted part may not run past the end of a line or the text.
                            if (Pos >= S.Length || S[Pos] == '\n') Error();
                            if (S[Pos] == '\'')
                            {
                                // Two quotes in a row stand for one quote character inside the
                                // string.
                                if (Pos + 1 < S.Length && S[Pos + 1] == '\'') { B.Append('\''); Pos += 2; continue; }
                                Pos++;
                                break;
                            }
                            B.Append(S[Pos++]);
                        }
                    }
                }
            }
        }
    }
}
