/*
 * Implements INI-style settings storage: an abstract base class defines string read/write
 * primitives, and builds typed values (integers, booleans, floats, dates, times, hex-encoded
 * binary streams) on top of them. TMemIniFile supplies those primitives from memory. It keeps one
 * outer list of section names in FSections, and each name carries its own list of "name=value"
 * lines as the attached object. The constructor loads the file through LoadValues and SetStrings,
 * and later changes stay in memory until UpdateFile writes them back through GetStrings. The
 * nested class-info types act as per-class descriptors, whose CreateIniFile lets code build an
 * instance from a descriptor.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.IniFiles
{
    public abstract class TCustomIniFile
    {
        /// <summary>
        /// Holds the path given to the constructor; TMemIniFile.Rename replaces it, and LoadValues
        /// and UpdateFile read it.
        /// </summary>
        internal string FFileName;
        [BrowsableAttribute(false)]
        public string FileName
        {
            get { return FFileName; }
        }

        /// <summary>
        /// Runs the static constructor of Unit before this type is first used.
        /// </summary>
        static TCustomIniFile()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        [CLSCompliantAttribute(false), ComVisibleAttribute(false)]
        public class CustomIniFileClassInfo : DelphiClass
        {
            public static TCustomIniFile.CustomIniFileClassInfo CustomIniFileClassRef;
            public CustomIniFileClassInfo()
            {
                FInstanceTypeHandle = typeof(TCustomIniFile).TypeHandle;
            }
            /// <summary>
            /// Creates the shared descriptor and then forces the outer class's static constructor,
            /// so the class ref and Unit are both set up once the descriptor is touched.
            /// </summary>
            static CustomIniFileClassInfo()
            {
                CustomIniFileClassRef = new TCustomIniFile.CustomIniFileClassInfo();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TCustomIniFile).TypeHandle);
            }
            public virtual Object CreateIniFile(string FileName)
            {
                throw new InvalidOperationException("TCustomIniFile is abstract and cannot be created.");
            }
        }

        public abstract string ReadString(string Section, string Ident, string Default);

        public abstract void WriteString(string Section, string Ident, string Value);

        public abstract void ReadSection(string Section, TStrings Strings);
        
        public abstract void ReadSections(TStrings Strings);

        public abstract void ReadSectionValues(string Section, TStrings Strings);

        public abstract void EraseSection(string Section);

        public abstract void DeleteKey(string Section, string Ident);

        public abstract void UpdateFile();

        public TCustomIniFile(string FileName) {
            this.FFileName = FileName;
        }

        /// <summary>
        /// Returns true only when ReadSection puts at least one entry into the list. With
        /// TMemIniFile, a section header that has no lines under it therefore reads as missing.
        /// </summary>
        public bool SectionExists(string Section)
        {
            TStrings List = new Elrevia.Vcl.Classes.TStringList();
            ReadSection(Section, List);
            return List.Count > 0;
        }

        /// <summary>
        /// The value is read with an empty default, so a missing key and an empty value both reach
        /// StrToIntDef together with Default. A text longer than two characters that starts with
        /// "0x" or "0X" is rewritten with a "$" prefix in front of the text from position 3,
        /// counting from 1. For example, "0x1F" becomes "$1F" before the conversion.
        /// </summary>
        public virtual int ReadInteger(string Section, string Ident, int Default)
        {
            string S = ReadString(Section, Ident, "");
            if ((S != null ? S.Length : 0) > 2)
            {
                if (S[0] == '0')
                {
                    if (S[1] == 'X' || S[1] == 'x') S = "$" + Elrevia.Delphi.System.Unit.bha(S, 3, 2147483647);
                }
            }
            return SysUtils.Unit.StrToIntDef(S, Default);
        }

        public virtual void WriteInteger(string Section, string Ident, int Value)
        {
            WriteString(Section, Ident, SysUtils.Unit.IntToStr(Value));
        }

        /// <summary>
        /// The default is passed on as 1 or 0, and any nonzero integer reads as true, so a stored
        /// "2" gives true and "0" gives false.
        /// </summary>
        public virtual bool ReadBool(string Section, String Ident, bool Default)
        {
            return ReadInteger(Section, Ident, (Default ? (sbyte) 1 : (sbyte) 0)) != 0;
        }

        public virtual void WriteBool(string Section, String Ident, bool Value)
        {
            WriteString(Section, Ident, Unit.Values[Value ? 1 : 0]);
        }

        /// <summary>
        /// Treats the stored text as two hex characters per byte, so the byte count is half the
        /// text length; "0A1B" gives 2 bytes. A memory stream passed in is decoded into directly.
        /// Any other stream gets a temporary memory stream, which is decoded and then copied into
        /// Value.
        /// </summary>
        public virtual int ReadBinaryStream(string Section, string Name, TStream Value)
        {
            TMemoryStream MemStream;
            int I;
            string Text = this.ReadString(Section, Name, "");
            // An empty or missing value leaves Value untouched and returns 0.
            if (Elrevia.Delphi.System.Unit.bgv(Text, "") != 0)
            {
                if (Value is Elrevia.Vcl.Classes.TMemoryStream) MemStream = (Elrevia.Vcl.Classes.TMemoryStream)Value; else MemStream = new Elrevia.Vcl.Classes.TMemoryStream();
                try
                {
                    // Remembers the start position so the stream can be rewound after decoding and
                    // the result can be measured from it.
                    I = (int)MemStream.Position;
                    // Grows the buffer by the decoded byte count before HexToBin writes into
                    // Memory at the current position.
                    MemStream.SetSize(MemStream.Size + ((Text != null ? Text.Length : 0) >> 1));
                    Elrevia.Vcl.Classes.Unit.HexToBin(Elrevia.Delphi.System.Unit.BytesOf(Text), 0, MemStream.Memory, (int)MemStream.Position, (Text != null ? Text.Length : 0) >> 1);
                    MemStream.Position = I;
                    if (!object.Equals(Value, MemStream)) Value.CopyFrom(MemStream, (Text != null ? Text.Length : 0) >> 1);
                    // Returns Size minus the starting position, measured on the memory stream
                    // after it has grown.
                    return (int)MemStream.Size - I;
                }
                finally
                {
                    // Only the temporary stream is freed here; a stream supplied by the caller
                    // stays alive.
                    if (!object.Equals(Value, MemStream)) MemStream.Free();
                }
            }
            else return 0;
        }

        /// <summary>
        /// Keeps Default when the key is missing or empty, or when StrToDate raises EConvertError.
        /// Any other exception is stored in Unit.bfr and rethrown with its original stack.
        /// </summary>
        public virtual TDateTime ReadDate(string Section, string Name, TDateTime Default)
        {
            TDateTime Result;
            string S = this.ReadString(Section, Name, "");
            Result = Default;
            if (Elrevia.Delphi.System.Unit.bgv(S, "") != 0)
            {
                try
                {
                    Result = SysUtils.Unit.StrToDate(S);
                }
                catch (EConvertError E)
                {
                    Elrevia.Delphi.System.Unit.bfr = E;
                    Elrevia.Delphi.System.Unit.bfr = null;
                }
                catch (Exception e)
                {
                    object Wrapped = e is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : (object)e;
                    Elrevia.Delphi.System.Unit.bfr = Wrapped;
                    throw;
                }
            }
            return Result;
        }
        
        /// <summary>
        /// Works like ReadDate but parses with StrToDateTime, so text holding both a date and a
        /// time is accepted. Conversion errors fall back to Default, and other exceptions
        /// propagate.
        /// </summary>
        public virtual TDateTime ReadDateTime(string Section, string Name, TDateTime Default)
        {
            TDateTime Result;
            string S = this.ReadString(Section, Name, "");
            Result = Default;
            if (Elrevia.Delphi.System.Unit.bgv(S, "") != 0)
            {
                try
                {
                    Result = SysUtils.Unit.StrToDateTime(S);
                }
                catch (EConvertError E)
                {
                    Elrevia.Delphi.System.Unit.bfr = E;
                    Elrevia.Delphi.System.Unit.bfr = null;
                }
                catch (Exception e)
                {
                    object Wrapped = e is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : (object)e;
                    Elrevia.Delphi.System.Unit.bfr = Wrapped;
                    throw;
                }
            }
            return Result;
        }
        
        /// <summary>
        /// Parses with StrToFloat. A missing value or an EConvertError keeps Default, and any other
        /// exception is stored in Unit.bfr and rethrown.
        /// </summary>
        public virtual double ReadFloat(string Section, string Name, double Default)
        {
            double Result;
            string S = this.ReadString(Section, Name, "");
            Result = Default;
            if (Elrevia.Delphi.System.Unit.bgv(S, "") != 0)
            {
                try
                {
                    Result = SysUtils.Unit.StrToFloat(S);
                }
                catch (EConvertError E)
                {
                    Elrevia.Delphi.System.Unit.bfr = E;
                    Elrevia.Delphi.System.Unit.bfr = null;
                }
                catch (Exception e)
                {
                    object Wrapped = e is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : (object)e;
                    Elrevia.Delphi.System.Unit.bfr = Wrapped;
                    throw;
                }
            }
            return Result;
        }

        /// <summary>
        /// Works like ReadDate but converts with StrToTime, with the same fallback to Default on
        /// EConvertError.
        /// </summary>
        public virtual TDateTime ReadTime(string Section, string Name, TDateTime Default)
        {
            TDateTime Result;
            string Text = this.ReadString(Section, Name, "");
            Result = Default;
            if (Elrevia.Delphi.System.Unit.bgv(Text, "") != 0)
            {
                try
                {
                    Result = SysUtils.Unit.StrToTime(Text);
                }
                catch (EConvertError E)
                {
                    Elrevia.Delphi.System.Unit.bfr = E;
                    Elrevia.Delphi.System.Unit.bfr = null;
                }
                catch (Exception e)
                {
                    object Wrapped = e is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : (object)e;
                    Elrevia.Delphi.System.Unit.bfr = Wrapped;
                    throw;
                }
            }
            return Result;
        }

        /// <summary>
        /// Encodes the bytes from Value's current position to its end as hex text, two characters
        /// per byte; 3 remaining bytes give 6 characters. It then stores that text with
        /// WriteString.
        /// </summary>
        public virtual void WriteBinaryStream(string Section, string Name, TStream Value)
        {
            TMemoryStream MemStream;
            string Text = default(string);
            byte[] Buffer = default(byte[]);
            // This padded text serves only to test whether any bytes remain. When none remain, it
            // stays empty and an empty value is written for the key.
            Text = string.Empty.PadRight((int)((Value.Size - Value.Position) << 1));
            if ((Text != null ? Text.Length : 0) > 0)
            {
                if (Value is Elrevia.Vcl.Classes.TMemoryStream) MemStream = (Elrevia.Vcl.Classes.TMemoryStream)Value; else MemStream = new Elrevia.Vcl.Classes.TMemoryStream();
                try
                {
                    if (!object.Equals(MemStream, Value))
                    {
                        // A stream that is not a memory stream is copied into the temporary one,
                        // which is then rewound to 0 so encoding starts at the copied data.
                        MemStream.CopyFrom(Value, Value.Size - Value.Position);
                        MemStream.Position = 0;
                    }
                    // Only the bytes from the current position onward are encoded.
                    Buffer = new byte[(int)((MemStream.Size - MemStream.Position) << 1)];
                    Elrevia.Vcl.Classes.Unit.BinToHex(MemStream.Memory, (int)MemStream.Position, ref Buffer, 0, (int)(MemStream.Size - MemStream.Position));
                    Text = Elrevia.Delphi.System.Unit.StringOf(Buffer);
                }
                finally
                {
                    // As in ReadBinaryStream, only the temporary stream is freed.
                    if (!object.Equals(Value, MemStream)) MemStream.Free();
                }
            }
            WriteString(Section, Name, Text);
        }

        public virtual void WriteDate(string Section, string Name, TDateTime Value)
        {
            WriteString(Section, Name, SysUtils.Unit.DateToStr(Value));
        }
        
        public virtual void WriteDateTime(string Section, string Name, TDateTime Value)
        {
            WriteString(Section, Name, SysUtils.Unit.DateTimeToStr(Value));
        }
        
        public virtual void WriteFloat(string Section, string Name, double Value)
        {
            WriteString(Section, Name, SysUtils.Unit.FloatToStr(Value));
        }

        public virtual void WriteTime(string Section, string Name, TDateTime Value)
        {
            WriteString(Section, Name, SysUtils.Unit.TimeToStr(Value));
        }
        
        /// <summary>
        /// Fills Strings with every section name and then walks it from last to first. Names whose
        /// text from position 1 over Section's length does not match Section, ignoring case, are
        /// deleted. Walking backwards keeps the indices of the entries not yet visited valid as
        /// entries are removed. An empty list starts at -1 and the loop is skipped.
        /// </summary>
        public virtual void ReadSections(string Section, TStrings Strings)
        {
            int V = 0;
            ReadSections(Strings);
            V = Strings.Count - 1;
            if (V >= 0)
                do {
                    if (!SysUtils.Unit.SameText(Section, Elrevia.Delphi.System.Unit.bha(Strings[V], 1, Section != null ? Section.Length : 0))) Strings.Delete(V);
                    V--;
                } while (V != -1);
        }

        /// <summary>
        /// Looks Ident up among the key names ReadSection returns for the section, so a missing
        /// section also gives false.
        /// </summary>
        public bool ValueExists(string Section, string Ident)
        {
            TStrings List = new Elrevia.Vcl.Classes.TStringList();
            ReadSection(Section, List);
            return (List.IndexOf(Ident) > -1);
        }

        /// <summary>
        /// These members forward to TObjectHelper, passing the instance or the class descriptor.
        /// </summary>
        public void Free() { TObjectHelper.Free(this); }

        public DelphiClass ClassType() { return TObjectHelper.ClassType(this); }

        public static string ClassName(CustomIniFileClassInfo Self) { return TObjectHelper.ClassName(Self); }

        public static bool ClassNameIs(CustomIniFileClassInfo Self, string Name) { return TObjectHelper.ClassNameIs(Self, Name); }

        public static DelphiClass ClassParent(CustomIniFileClassInfo Self) { return TObjectHelper.ClassParent(Self); }

        public static System.Type ClassInfo(CustomIniFileClassInfo Self) { return TObjectHelper.ClassInfo(Self); }

        public static bool InheritsFrom(CustomIniFileClassInfo Self, DelphiClass AClass) { return TObjectHelper.InheritsFrom(Self, AClass); }

        public static System.Reflection.MemberInfo MethodAddress(CustomIniFileClassInfo Self, string AName) { return TObjectHelper.MethodAddress(Self, AName); }

        public static string MethodName(CustomIniFileClassInfo Self, System.Reflection.MemberInfo ACode) { return TObjectHelper.MethodName(Self, ACode); }

        public object FieldAddress(string AName) { return TObjectHelper.FieldAddress(this, AName); }

        public void Dispatch(ref Object Message) { TObjectHelper.Dispatch(this, ref Message); }
    }

    /// <summary>
    /// Keeps the whole INI content in memory. FSections owns one THashedStringList per section,
    /// attached as the object of that section's name, and all reads and writes go through those
    /// lists. The file is only touched by LoadValues and UpdateFile.
    /// </summary>
    public class TMemIniFile : TCustomIniFile, IDisposable
    {
        internal TStringList FSections;
        /// <summary>
        /// Set by Dispose so a second call does nothing.
        /// </summary>
        protected internal bool Disposed_ = false;

        static TMemIniFile()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        /// <summary>
        /// Creates the list for a new section with the file's current case sensitivity and attaches
        /// it to the section name. If adding fails, the new list is freed, the exception is stored
        /// in Unit.bfr and rethrown, so FSections never holds a half-added entry.
        /// </summary>
        internal TStrings AddSection(string Section)
        {
            TStrings Result;
            Result = new THashedStringList();
            try
            {
                (Result as THashedStringList).CaseSensitive = this.CaseSensitive;
                // AddObject appends without checking for an existing name, so callers that must
                // avoid duplicates look the section up first, as WriteString does.
                this.FSections.AddObject(Section, Result);
            }
            catch (Exception e)
            {
                object Wrapped = e is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : (object)e;
                Elrevia.Delphi.System.Unit.bfr = Wrapped;
                Result.Free();
                throw;
            }
            return Result;
        }
        [BrowsableAttribute(false)]
        public bool CaseSensitive
        {
            get { return GetCaseSensitive(); }
            set { SetCaseSensitive(value); }
        }

        [CLSCompliantAttribute(false), ComVisibleAttribute(false)]
        public class MemIniFileClassInfo : TCustomIniFile.CustomIniFileClassInfo
        {
            public static TMemIniFile.MemIniFileClassInfo MemIniFileClassRef;
            public MemIniFileClassInfo()
            {
                FInstanceTypeHandle = typeof(TMemIniFile).TypeHandle;
                FClassParent = TCustomIniFile.CustomIniFileClassInfo.CustomIniFileClassRef;
            }
            static MemIniFileClassInfo()
            {
                MemIniFileClassRef = new TMemIniFile.MemIniFileClassInfo();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TMemIniFile).TypeHandle);
            }
            /// <summary>
            /// Lets a descriptor-based factory produce a TMemIniFile that loads the given file at
            /// once.
            /// </summary>
            public override Object CreateIniFile(string FileName)
            {
                return new TMemIniFile(FileName);
            }
        }

        internal bool GetCaseSensitive()
        {
            return this.FSections.CaseSensitive;
        }

        /// <summary>
        /// Loads the file when a name is set and the file exists; otherwise the content is cleared.
        /// Either way, earlier in-memory content is discarded, because SetStrings also clears
        /// first.
        /// </summary>
        internal void LoadValues()
        {
            TStringList List;
            if ((Elrevia.Delphi.System.Unit.bgv(FileName, "") != 0) && SysUtils.Unit.FileExists(FileName))
            {
                List = new Elrevia.Vcl.Classes.TStringList();
                List.LoadFromFile(FileName);
                SetStrings(List);
            }
            else Clear();
        }

        /// <summary>
        /// Does nothing if the flag is unchanged. Otherwise the new value goes to the outer list
        /// and to every section list, and Changed is called on each of them.
        /// </summary>
        internal void SetCaseSensitive(bool Value)
        {
            THashedStringList Hashed;
            int V = 0;
            if (Value != this.FSections.CaseSensitive)
            {
                this.FSections.CaseSensitive = Value;
                for (V = 0; V <= this.FSections.Count - 1; V++)
                {
                    // The cast holds because AddSection only attaches THashedStringList objects.
                    Hashed = this.FSections.get_Objects(V) as THashedStringList;
                    Hashed.CaseSensitive = Value;
                    Hashed.Changed();
                }
                (this.FSections as THashedStringList).Changed();
            }
        }

        /// <summary>
        /// FSections must exist before LoadValues, because SetStrings and Clear use it.
        /// </summary>
        public TMemIniFile(string FileName) : base(FileName)
        {
            FSections = new THashedStringList();
            LoadValues();
        }

        public virtual void Dispose()
        {
            if (!Disposed_)
            {
                // Section lists are freed through Clear before the outer list is freed.
                if (FSections != null) Clear();
                FSections.Free();
                Disposed_ = true;
            }
        }
        
        /// <summary>
        /// Frees every section list before clearing the names, since FSections owns those objects
        /// and clearing alone would leave them unfreed.
        /// </summary>
        public void Clear()
        {
            int V = 0;
            for (V = 0; V <= this.FSections.Count - 1; V++)
                TObjectHelper.Free(this.FSections.get_Objects(V));
            this.FSections.Clear();
        }

        /// <summary>
        /// Removes the first line in the section whose name equals Ident. A missing section or key
        /// is ignored.
        /// </summary>
        public override void DeleteKey(string Section, string Ident)
        {
            int I = 0;
            int J = 0;
            TStrings Strings;
            I = this.FSections.IndexOf(Section);
            if (I >= 0)
            {
                Strings = this.FSections.get_Objects(I) as Elrevia.Vcl.Classes.TStrings;
                J = Strings.IndexOfName(Ident);
                if (J >= 0) Strings.Delete(J);
            }
        }

        /// <summary>
        /// The section's list is freed before its entry is deleted, because the entry is the only
        /// reference FSections keeps to it.
        /// </summary>
        public override void EraseSection(string Section)
        {
            int I = 0;
            I = this.FSections.IndexOf(Section);
            if (I >= 0)
            {
                (this.FSections.get_Objects(I) as Elrevia.Vcl.Classes.TStrings).Free();
                this.FSections.Delete(I);
            }
        }

        /// <summary>
        /// Appends to List without clearing it. Each section becomes a "[name]" header, its lines
        /// in stored order, then an empty line. EndUpdate runs even if adding fails.
        /// </summary>
        public void GetStrings(TStrings List)
        {
            int V = 0;
            int V2 = 0;
            int I = 0;
            TStrings SectionStrings;
            List.BeginUpdate();
            try
            {
                for (I = 0, V = this.FSections.Count - 1; I <= V; I++)
                {
                    List.Add("[" + this.FSections.get_Strings(I) + "]");
                    SectionStrings = this.FSections.get_Objects(I) as Elrevia.Vcl.Classes.TStrings;
                    
                    for (V2 = 0; V2 <= SectionStrings.Count - 1; V2++)
                        List.Add(SectionStrings.get_Strings(V2));
                    List.Add("");
                }
            }
            finally { List.EndUpdate(); }
        }

        /// <summary>
        /// Replaces the contents of Strings with the key names of the section, in stored order. A
        /// missing section leaves Strings empty.
        /// </summary>
        public override void ReadSection(string Section, TStrings Strings)
        {
            int I = 0;
            int J = 0;
            TStrings SectionStrings;
            Strings.BeginUpdate();
            try
            {
                Strings.Clear();
                I = this.FSections.IndexOf(Section);
                if (I >= 0)
                {
                    SectionStrings = (this.FSections.get_Objects(I) as Elrevia.Vcl.Classes.TStrings);
                    for (J = 0; J <= SectionStrings.Count - 1; J++)
                        Strings.Add(SectionStrings.get_Names(J));
                }
            }
            finally { Strings.EndUpdate(); }
        }

        /// <summary>
        /// Copies the outer list of section names into Strings through Assign.
        /// </summary>
        public override void ReadSections(TStrings Strings)
        {
            Strings.Assign(FSections);
        }

        /// <summary>
        /// Clears Strings and then copies the section's full "name=value" lines; a missing section
        /// leaves it empty.
        /// </summary>
        public override void ReadSectionValues(string Section, TStrings Strings)
        {
            Strings.BeginUpdate();
            try
            {
                Strings.Clear();
                int I = this.FSections.IndexOf(Section);
                if (I >= 0) Strings.Assign(this.FSections.get_Objects(I) as TStrings);
            }
            finally { Strings.EndUpdate(); }
        }

        /// <summary>
        /// Finds the first line named Ident in the first section named Section. Ident.Length + 2
        /// is, counting from 1, the position just after the "=" in a line stored as Ident=Value;
        /// for "Port" in "Port=80" it is 6. A missing section or key returns Default.
        /// </summary>
        public override string ReadString(string Section, string Ident, string Default)
        {
            int I = 0;
            TStrings Strings;
            I = this.FSections.IndexOf(Section);
            if (I >= 0)
            {
                Strings = (this.FSections.get_Objects(I) as Elrevia.Vcl.Classes.TStrings);
                I = Strings.IndexOfName(Ident);
                if (I >= 0) return Elrevia.Delphi.System.Unit.bha(Strings.get_Strings(I), (Ident != null ? Ident.Length : 0) + 2, 2147483647);
            }
            return Default;
        }

        /// <summary>
        /// Only changes the stored path unless Reload is true. Without a reload, the next
        /// UpdateFile writes the current content to the new file name.
        /// </summary>
        public void Rename(string FileName, bool Reload)
        {
            this.FFileName = FileName;
            if (Reload) LoadValues();
        }

        /// <summary>
        /// Replaces all content by parsing List. Each line is trimmed, and blank lines and lines
        /// starting with ";" are skipped.
        /// </summary>
        public void SetStrings(TStrings List)
        {
            int V = 0;
            int I = 0;
            string S = default(string);
            int J = 0;
            TStrings SectionStrings = default(TStrings);
            Clear();
            for (V = 0; V <= List.Count - 1; V++)
            {
                S = SysUtils.Unit.Trim(List.get_Strings(V));
                if ((Elrevia.Delphi.System.Unit.bgv(S, "") != 0) && (S[0] != ';'))
                {
                    // A line wrapped in brackets starts a new section. Its text is cut to one
                    // character less than the length left after bha, trimmed, and used as the
                    // section name. A repeated header adds a second entry, and lookups by name
                    // find the first one.
                    if ((S[0] == '[') && (S[S.Length - 1] == ']')) {
                        S = Elrevia.Delphi.System.Unit.bha(S, 2, S != null ? S.Length : 0);
                        J = ((S != null ? S.Length : 0) - 1);
                        if (S == null) S = string.Empty;
                        if ((J > S.Length)) S = S.PadRight(J);
                        else S = S.Substring(0, J);
                        SectionStrings = this.AddSection(SysUtils.Unit.Trim(S));
                    }
                    else {
                        // Key lines that appear before any section header are dropped, because no
                        // section list exists yet.
                        if (SectionStrings != null)
                        {
                            // Name and value are trimmed around the first "=", so "  Port = 80 "
                            // is stored as "Port=80". A line without "=" is kept as it stands.
                            I = Elrevia.Delphi.System.Unit.Pos("=", S);
                            if (I > 0)
                                SectionStrings.Add(SysUtils.Unit.Trim(Elrevia.Delphi.System.Unit.bha(S, 1, I - 1)) + "=" + SysUtils.Unit.Trim(Elrevia.Delphi.System.Unit.bha(S, I + 1, 2147483647)));
                            else
                                SectionStrings.Add(S);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the GetStrings output into a fresh list, so the file gets exactly the in-memory
        /// content.
        /// </summary>
        public override void UpdateFile()
        {
            TStringList List = new Elrevia.Vcl.Classes.TStringList();
            GetStrings(List);
            List.SaveToFile(FFileName);
        }

        /// <summary>
        /// Creates the section if it does not exist. It then replaces the first line named Ident,
        /// or appends "Ident=Value" if none is found.
        /// </summary>
        public override void WriteString(string Section, string Ident, string Value)
        {
            int I = 0;
            TStrings Strings;
            string S = null;
            I = this.FSections.IndexOf(Section);
            if (I >= 0)
                Strings = this.FSections.get_Objects(I) as TStrings;
            else Strings = AddSection(Section);
            S = Ident + "=" + Value;
            I = Strings.IndexOfName(Ident);
            if (I >= 0) Strings.set_Strings(I, S); else Strings.Add(S);
        }
    }

    /// <summary>
    /// String list used for the outer section list and for every section list. Its descriptor
    /// creates THashedStringList instances, and its Changed override only forwards to the base
    /// list.
    /// </summary>
    public class THashedStringList : TStringList
    {
        static THashedStringList()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public THashedStringList()
        {
        }

        [CLSCompliantAttribute(false), ComVisibleAttribute(false)]
        public class HashedStringListClassInfo : TStringList.lr
        {
            public static THashedStringList.HashedStringListClassInfo HashedStringListClassRef;
            public HashedStringListClassInfo()
            {
                FInstanceTypeHandle = typeof(THashedStringList).TypeHandle;
                FClassParent = Elrevia.Vcl.Classes.TStringList.lr.aub;
            }
            static HashedStringListClassInfo()
            {
                THashedStringList.HashedStringListClassInfo.HashedStringListClassRef = new THashedStringList.HashedStringListClassInfo();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(THashedStringList).TypeHandle);
            }
            public override Object CreateStringList()
            {
                return new THashedStringList();
            }
        }

        /// <summary>
        /// SetCaseSensitive calls this on every list after changing the case flag.
        /// </summary>
        protected internal override void Changed()
        {
            base.Changed();
        }
    }
}
