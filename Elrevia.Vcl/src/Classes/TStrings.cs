/*
 * Every operation beyond the abstract storage members is composed from Get, GetCount, Insert,
 * Delete, Clear, GetObject and PutObject, so name=value access, line text, delimited text, files,
 * streams and component streaming all pass through them. Multi-step operations wrap their calls in
 * BeginUpdate and EndUpdate. FUpdateCount counts open batches, and SetUpdateState is called only
 * when the count leaves zero or returns to it. Delimiter, QuoteChar and NameValueSeparator take
 * their defaults on first read, and FDefined records which of them have been set.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Classes
{
    /// <summary>
    /// A list of strings with an object beside each; subclasses keep the strings (Get, GetCount,
    /// Insert, Delete, Clear) and this class builds the rest on them: name=value pairs, the text
    /// forms, files and streams.
    /// </summary>
    public abstract class TStrings : MarshalByRefObject, IPersistentComponent, IStreamPersist
    {
        /// <summary>
        /// Bit flags for the three characters below; a clear bit makes the getter install the
        /// default.
        /// </summary>
        internal TStringsDefined FDefined;
        internal char FDelimiter;
        internal char FQuoteChar;
        internal char FNameValueSeparator;
        /// <summary>
        /// Depth of nested BeginUpdate calls; subclasses read it to hold back change notifications.
        /// </summary>
        internal int FUpdateCount;

        [ComVisible(false), CLSCompliant(false)]
        public class jt : DelphiClass
        {
            public static TStrings.jt asd;
            public jt() { FInstanceTypeHandle = typeof(TStrings).TypeHandle; }
            static jt()
            {
                // Set once when the metaclass type is first used, after which TStrings' own class
                // constructor is run.
                asd = new TStrings.jt();
                RuntimeHelpers.RunClassConstructor(typeof(TStrings).TypeHandle);
            }
            public override object CreateInstance()
            {
                // TStrings is abstract, so its metaclass refuses to build an instance and throws
                // with the class name.
                throw new EInvalidOperation(TObjectHelper.ClassName(this));
            }
        }

        static TStrings()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        protected TStrings() { }

        //-- what subclasses keep --------------------------------------------------------------------

        protected internal abstract string Get(int Index);
        protected internal abstract int GetCount();
        public abstract void Clear();
        public abstract void Delete(int Index);
        public abstract void Insert(int Index, [In] string S);

        protected internal virtual object GetObject(int Index) => null;

        protected internal virtual void PutObject(int Index, object AObject) { }

        /// <summary>
        /// Replaces an item by deleting it and reinserting at the same index, carrying its object
        /// across.
        /// </summary>
        protected internal virtual void Put(int Index, [In] string S)
        {
            object TempObject = GetObject(Index);
            Delete(Index);
            InsertObject(Index, S, TempObject);
        }

        /// <summary>
        /// With no storage of its own, the capacity is taken to be the count.
        /// </summary>
        protected internal virtual int GetCapacity() => GetCount();

        protected internal virtual void SetCapacity(int NewCapacity) { }

        protected internal virtual void SetUpdateState(bool Updating) { }

        /// <summary>
        /// Case-insensitive by default. IndexOf and IndexOfName compare through this.
        /// </summary>
        protected internal virtual int CompareStrings([In] string S1, [In] string S2) => SysUtils.Unit.AnsiCompareText(S1, S2);

        protected internal void Error(string Msg, int Data)
        {
            // Always throws an EListError built from Msg with Data as its format argument.
            throw EListError.CreateFmt(EListError.fk.anz, Msg, new object[] { Data });
        }

        //-- settings --------------------------------------------------------------------------------

        [Browsable(false)]
        public char Delimiter
        {
            // Reading an unset delimiter stores ',' through the setter, so the first read also
            // marks it defined. QuoteChar and NameValueSeparator do the same with '"' and '='.
            get { if ((FDefined & TStringsDefined.sdDelimiter) == 0) Delimiter = ','; return FDelimiter; }
            set { FDelimiter = value; FDefined |= TStringsDefined.sdDelimiter; }
        }

        [Browsable(false)]
        public char QuoteChar
        {
            get { if ((FDefined & TStringsDefined.sdQuoteChar) == 0) QuoteChar = '"'; return FQuoteChar; }
            set { FQuoteChar = value; FDefined |= TStringsDefined.sdQuoteChar; }
        }

        [Browsable(false)]
        public char NameValueSeparator
        {
            get { if ((FDefined & TStringsDefined.sdNameValueSeparator) == 0) NameValueSeparator = '='; return FNameValueSeparator; }
            set { FNameValueSeparator = value; FDefined |= TStringsDefined.sdNameValueSeparator; }
        }

        [Browsable(false)]
        public int Count => GetCount();

        [Browsable(false)]
        public int Capacity
        {
            get { return GetCapacity(); }
            set { SetCapacity(value); }
        }

        protected internal int UpdateCount => FUpdateCount;

        //-- items -----------------------------------------------------------------------------------

        public string get_Strings(int Index) => Get(Index);

        public void set_Strings(int Index, [In] string Value) => Put(Index, Value);

        [IndexerName("Items")]
        public string this[int Index]
        {
            get { return Get(Index); }
            set { Put(Index, value); }
        }

        public object get_Objects(int Index) => GetObject(Index);

        public void set_Objects(int Index, object Value) => PutObject(Index, Value);

        /// <summary>
        /// The part before the name-value separator, or "" when the item has none.
        /// </summary>
        public string ExtractName([In] string S)
        {
            // Null is read as empty, and IndexOf then returns -1, so Substring is never called on
            // null. With '=': "key=val" gives "key", "=x" gives "", and "plain" gives "".
            int P = (S ?? "").IndexOf(NameValueSeparator);
            return P >= 0 ? S.Substring(0, P) : "";
        }

        public string get_Names(int Index) => ExtractName(Get(Index));

        public string get_Values([In] string Name)
        {
            int I = IndexOfName(Name);
            // Gives "" when no item carries that name.
            return I >= 0 ? Elrevia.Delphi.System.Unit.bha(Get(I), (Name ?? "").Length + 2, int.MaxValue) : "";
        }

        /// <summary>
        /// An empty value deletes the pair; a new name is added at the end.
        /// </summary>
        public void set_Values([In] string Name, [In] string Value)
        {
            int I = IndexOfName(Name);
            // A null or empty Value deletes the pair if present; a missing name is left missing.
            if (!string.IsNullOrEmpty(Value))
            {
                // A new name gets a placeholder item at the end, then Put writes the whole pair
                // into it. Example: Name "a" and Value "1" on an empty list: Add returns 0, and
                // item 0 becomes "a=1".
                if (I < 0) I = Add("");
                Put(I, Name + NameValueSeparator + Value);
            }
            else if (I >= 0) Delete(I);
        }

        public string get_ValueFromIndex(int Index)
        {
            // A negative index gives "" instead of an error. Only the first separator splits, so
            // "k=v=w" gives "v=w"; an item with no separator gives "".
            if (Index < 0) return "";
            string S = Get(Index);
            int P = S.IndexOf(NameValueSeparator);
            return P >= 0 ? S.Substring(P + 1) : "";
        }

        public void set_ValueFromIndex(int Index, [In] string Value)
        {
            if (!string.IsNullOrEmpty(Value))
            {
                // A negative index means a new item. Add("") appends a placeholder whose name is
                // "", so the stored string starts with the separator.
                if (Index < 0) Index = Add("");
                Put(Index, get_Names(Index) + NameValueSeparator + Value);
            }
            else if (Index >= 0) Delete(Index);
        }

        public virtual int Add([In] string S)
        {
            // Appends by inserting at Count, so a subclass only has to implement Insert.
            int Result = GetCount();
            Insert(Result, S);
            return Result;
        }

        public virtual int AddObject([In] string S, object AObject)
        {
            // Two separate calls, so a subclass that reports each change reports both.
            int Result = Add(S);
            PutObject(Result, AObject);
            return Result;
        }

        public void Append([In] string S) => Add(S);

        public virtual void AddStrings(TStrings Strings)
        {
            // One batch around the loop, so a subclass reports the whole import as a single
            // change. Objects are copied along with the strings.
            BeginUpdate();
            try
            {
                for (int I = 0; I < Strings.Count; I++) AddObject(Strings.Get(I), Strings.GetObject(I));
            }
            finally { EndUpdate(); }
        }

        public virtual void InsertObject(int Index, [In] string S, object AObject)
        {
            Insert(Index, S);
            PutObject(Index, AObject);
        }

        public virtual int IndexOf([In] string S)
        {
            // Linear scan through CompareStrings; -1 when nothing matches, including on an empty
            // list.
            for (int I = 0; I < GetCount(); I++) if (CompareStrings(Get(I), S) == 0) return I;
            return -1;
        }

        public virtual int IndexOfName([In] string Name)
        {
            char Sep = NameValueSeparator;
            for (int I = 0; I < GetCount(); I++)
            {
                // Null items are read as empty. Items without the separator never match, and only
                // the text before the first separator is compared to Name.
                string S = Get(I) ?? "";
                int P = S.IndexOf(Sep);
                if (P >= 0 && CompareStrings(S.Substring(0, P), Name) == 0) return I;
            }
            return -1;
        }

        public virtual int IndexOfObject(object AObject)
        {
            // Compares object references; the first match wins.
            for (int I = 0; I < GetCount(); I++) if (GetObject(I) == AObject) return I;
            return -1;
        }

        public virtual void Exchange(int Index1, int Index2)
        {
            // Index1's string and object are saved first because the first Put and PutObject
            // overwrite them. All four writes fall in one batch.
            BeginUpdate();
            try
            {
                string TempString = Get(Index1);
                object TempObject = GetObject(Index1);
                Put(Index1, Get(Index2));
                PutObject(Index1, GetObject(Index2));
                Put(Index2, TempString);
                PutObject(Index2, TempObject);
            }
            finally { EndUpdate(); }
        }

        public virtual void Move(int CurIndex, int NewIndex)
        {
            // Equal indices return early, with no events.
            if (CurIndex == NewIndex) return;
            BeginUpdate();
            try
            {
                string TempString = Get(CurIndex);
                object TempObject = GetObject(CurIndex);
                // NewIndex applies to the list after the delete. Example: Move(0, 2) on
                // ["a","b","c"] leaves ["b","c"], then inserts at 2, giving ["b","c","a"].
                Delete(CurIndex);
                InsertObject(NewIndex, TempString, TempObject);
            }
            finally { EndUpdate(); }
        }

        /// <summary>
        /// Same strings in the same order (objects are not compared).
        /// </summary>
        public bool Equals(TStrings Strings)
        {
            if (Strings == null) return false;
            int Count = GetCount();
            if (Count != Strings.GetCount()) return false;
            // Uses the string != operator, which is ordinal and case-sensitive, not
            // CompareStrings.
            for (int I = 0; I < Count; I++) if (Get(I) != Strings.Get(I)) return false;
            return true;
        }

        public void BeginUpdate()
        {
            // Only the outermost call reaches SetUpdateState, and it does so before the count is
            // raised.
            if (FUpdateCount == 0) SetUpdateState(true);
            FUpdateCount++;
        }

        public void EndUpdate()
        {
            // SetUpdateState(false) follows only when the decrement brings the count back to zero.
            FUpdateCount--;
            if (FUpdateCount == 0) SetUpdateState(false);
        }

        //-- text forms ------------------------------------------------------------------------------

        /// <summary>
        /// The items, each ended by a line break (CR LF).
        /// </summary>
        protected internal virtual string GetTextStr()
        {
            StringBuilder Result = new StringBuilder();
            // Every item, the last included, is followed by CR LF. An empty list gives "", and
            // ["a","b"] gives "a", CR LF, "b", CR LF.
            for (int I = 0; I < GetCount(); I++) Result.Append(Get(I)).Append("\r\n");
            return Result.ToString();
        }

        /// <summary>
        /// One item per line; CR LF, CR and LF all end a line.
        /// </summary>
        protected internal virtual void SetTextStr([In] string Value)
        {
            // Clear and all the adds fall in one batch, so subclasses see one change.
            BeginUpdate();
            try
            {
                Clear();
                string S = Value ?? "";
                int P = 0;
                // A break at the very end adds no empty item, so GetTextStr's output reads back to
                // the same items. Two CRs in a row give two empty items, since each CR ends a
                // line.
                while (P < S.Length)
                {
                    int Start = P;
                    while (P < S.Length && S[P] != '\r' && S[P] != '\n') P++;
                    Add(S.Substring(Start, P - Start));
                    // CR followed by LF counts as one break, but LF followed by CR counts as two.
                    if (P < S.Length && S[P] == '\r') P++;
                    if (P < S.Length && S[P] == '\n') P++;
                }
            }
            finally { EndUpdate(); }
        }

        [Browsable(false)]
        public string Text
        {
            get { return GetTextStr(); }
            set { SetTextStr(value); }
        }

        public string GetText() => GetTextStr();

        public void SetText(string Text) => SetTextStr(Text);

        static string QuotedStr(string S, char Quote)
        {
            // Wraps S in Quote and doubles each Quote inside, so with '"' the text a"b becomes
            // "a""b". Null becomes an empty quoted pair.
            return Quote + (S ?? "").Replace(Quote.ToString(), new string(Quote, 2)) + Quote;
        }

        /// <summary>
        /// The items joined by the delimiter; an item holding a space, a control character, the
        /// delimiter or the quote is quoted (its quotes doubled).
        /// </summary>
        [Browsable(false)]
        public string DelimitedText
        {
            get
            {
                char Delim = Delimiter, Quote = QuoteChar;
                int Count = GetCount();
                // A lone empty item is written as two quote characters, because an empty result
                // would read back as no items.
                if (Count == 1 && Get(0) == "") return new string(Quote, 2);
                StringBuilder Result = new StringBuilder();
                for (int I = 0; I < Count; I++)
                {
                    string S = Get(I) ?? "";
                    bool NeedQuote = false;
                    // Any character at or below space, the quote or the delimiter forces quoting.
                    // With ',' and '"', the items "x y" and "z" give "x y" in quotes, then ",z".
                    foreach (char C in S) if (C <= ' ' || C == Quote || C == Delim) { NeedQuote = true; break; }
                    Result.Append(NeedQuote ? QuotedStr(S, Quote) : S).Append(Delim);
                }
                // Drops the delimiter after the last item; with no items the result stays "".
                if (Result.Length > 0) Result.Length--;
                return Result.ToString();
            }
            set
            {
                char Delim = Delimiter, Quote = QuoteChar;
                BeginUpdate();
                try
                {
                    Clear();
                    string S = value ?? "";
                    int P = 0;
                    while (P < S.Length && S[P] > '\0' && S[P] <= ' ') P++;
                    while (P < S.Length)
                    {
                        string Item;
                        if (S[P] == Quote)
                        {
                            StringBuilder B = new StringBuilder();
                            P++;
                            while (P < S.Length)
                            {
                                if (S[P] == Quote)
                                {
                                    // Inside quotes a doubled quote stands for one quote, and a
                                    // single quote closes the item. An unclosed quote takes the
                                    // rest of the text.
                                    if (P + 1 < S.Length && S[P + 1] == Quote) { B.Append(Quote); P += 2; continue; }
                                    P++;
                                    break;
                                }
                                B.Append(S[P++]);
                            }
                            Item = B.ToString();
                        }
                        else
                        {
                            int Start = P;
                            while (P < S.Length && S[P] > ' ' && S[P] != Delim) P++;
                            Item = S.Substring(Start, P - Start);
                        }
                        Add(Item);
                        while (P < S.Length && S[P] > '\0' && S[P] <= ' ') P++;
                        if (P < S.Length && S[P] == Delim)
                        {
                            P++;
                            // A delimiter at the very end stands for one more, empty, item: "a,"
                            // gives ["a",""].
                            if (P >= S.Length) Add("");
                            while (P < S.Length && S[P] > '\0' && S[P] <= ' ') P++;
                        }
                    }
                }
                finally { EndUpdate(); }
            }
        }

        /// <summary>
        /// DelimitedText with a comma and a double quote, whatever Delimiter and QuoteChar are.
        /// </summary>
        [Browsable(false)]
        public string CommaText
        {
            get
            {
                // The raw fields and FDefined are saved and then restored after reading, so
                // Delimiter and QuoteChar come back exactly as they were, defined or not.
                TStringsDefined OldDefined = FDefined;
                char OldDelimiter = FDelimiter, OldQuoteChar = FQuoteChar;
                Delimiter = ','; QuoteChar = '"';
                try { return DelimitedText; }
                finally { FDelimiter = OldDelimiter; FQuoteChar = OldQuoteChar; FDefined = OldDefined; }
            }
            set
            {
                // Unlike the getter, this leaves comma and double quote in place as Delimiter and
                // QuoteChar.
                Delimiter = ','; QuoteChar = '"';
                DelimitedText = value;
            }
        }

        //-- files and streams ---------------------------------------------------------------------

        public virtual void LoadFromFile([In] string FileName)
        {
            TFileStream Stream = new TFileStream(FileName, (ushort)(SysUtils.Unit.fmOpenRead | 0x20));
            // The stream is freed in finally even when reading throws.
            try { LoadFromStream(Stream); }
            finally { Stream.Free(); }
        }

        /// <summary>
        /// The rest of the stream as ANSI text.
        /// </summary>
        public virtual void LoadFromStream(TStream Stream)
        {
            // Nests with the batch inside SetTextStr, so the load raises one change.
            BeginUpdate();
            try
            {
                // Reads from the current position to the end, not from the start, in a single
                // ReadBuffer call. The text is then split by SetTextStr, as Text is.
                int Size = (int)(Stream.Size - Stream.Position);
                byte[] Buffer = new byte[Size];
                Stream.ReadBuffer(Buffer, Size);
                SetTextStr(Elrevia.Delphi.System.Unit.StringOf(Buffer));
            }
            finally { EndUpdate(); }
        }

        public virtual void SaveToFile([In] string FileName)
        {
            TFileStream Stream = new TFileStream(FileName, Unit.fmCreate);
            // The stream is freed in finally even when writing throws.
            try { SaveToStream(Stream); }
            finally { Stream.Free(); }
        }

        public virtual void SaveToStream(TStream Stream)
        {
            // Writes the Text form at the stream's current position.
            byte[] Buffer = Elrevia.Delphi.System.Unit.BytesOf(GetTextStr());
            Stream.WriteBuffer(Buffer, Buffer.Length);
        }

        //-- persistence -----------------------------------------------------------------------------

        public virtual void Assign(MarshalByRefObject Source)
        {
            // The raw separator, quote and delimiter fields are copied together with FDefined, so
            // a source still on lazy defaults stays on them here. The items and objects are then
            // appended after Clear. Non-TStrings sources go to TPersistentHelper.
            if (Source is TStrings S)
            {
                BeginUpdate();
                try
                {
                    Clear();
                    FDefined = S.FDefined;
                    FNameValueSeparator = S.FNameValueSeparator;
                    FQuoteChar = S.FQuoteChar;
                    FDelimiter = S.FDelimiter;
                    AddStrings(S);
                }
                finally { EndUpdate(); }
                return;
            }
            TPersistentHelper.Assign(this, Source);
        }

        protected internal virtual void AssignTo(MarshalByRefObject Dest) => TPersistentHelper.AssignTo(this, Dest);

        void ReadData(TReader Reader)
        {
            // The list start is read before the batch opens and the list end after it closes. Each
            // string goes through Add, so objects are not restored.
            Reader.ReadListBegin();
            BeginUpdate();
            try
            {
                Clear();
                while (!Reader.EndOfList()) Add(Reader.ReadString());
            }
            finally { EndUpdate(); }
            Reader.ReadListEnd();
        }

        void WriteData(TWriter Writer)
        {
            Writer.WriteListBegin();
            // Writes only strings, between the list markers.
            for (int I = 0; I < GetCount(); I++) Writer.WriteString(Get(I));
            Writer.WriteListEnd();
        }

        /// <summary>
        /// The items stream as the list property "Strings"; they are written when there are any
        /// and they differ from the ancestor's.
        /// </summary>
        protected internal virtual void DefineProperties(TFiler Filer)
        {
            bool HasData;
            // Against an ancestor that is not a TStrings, or whose strings differ by Equals, the
            // items are written. With no ancestor, only a non-empty list is written.
            if (Filer.Ancestor != null)
                HasData = !(Filer.Ancestor is TStrings A) || !Equals(A);
            else
                HasData = GetCount() > 0;
            Filer.DefineProperty("Strings", ReadData, WriteData, HasData);
        }

        protected internal virtual MarshalByRefObject GetOwner() => null;

        public virtual string GetNamePath() => TPersistentHelper.GetNamePath(this);

        public virtual IDesignerNotify GetRootDesigner() => TPersistentHelper.GetRootDesigner(this);

        /// <summary>
        /// These forward to the protected virtual methods, so subclass overrides also apply through
        /// the interface.
        /// </summary>
        void IPersistentComponent.AssignTo(MarshalByRefObject Dest) => AssignTo(Dest);
        void IPersistentComponent.DefineProperties(TFiler Filer) => DefineProperties(Filer);
        MarshalByRefObject IPersistentComponent.GetOwner() => GetOwner();

        public void Free() { TObjectHelper.Free(this); }

        public DelphiClass ClassType() { return TObjectHelper.ClassType(this); }
    }
}
