/*
 * Reads and writes component trees in a binary stream. TFiler holds the state both directions
 * share; TWriter turns a component, its published properties, nested objects, collections and
 * children into tagged values; and TReader turns them back, making components through reflection.
 * ReadData reads a component's properties and then its children through ReadComponent. Component
 * references met along the way are kept as fixups and resolved when the outermost ReadData ends,
 * and ReadRootComponent calls Loaded for every component read once the whole stream is done.
 * Properties an object defines itself are matched by name through DefineProperty while FPropName
 * holds the name being read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Classes
{
    /// <summary>
    /// What TReader and TWriter share: the stream, the root component and the ancestor, and the
    /// way an object defines properties of its own (DefineProperty, DefineBinaryProperty).
    ///
    /// The binary component format: the signature "TPF0"; a component is an optional prefix byte
    /// (0xF0 | filer flags, then the child position as an integer when ffChildPos is set), the class
    /// name and the component name as short strings (a length byte and ANSI characters), its
    /// properties, vaNull, its child components, vaNull. A property is its name (a short string,
    /// dotted for a property of a nested object) and a value: a TValueType byte and the data —
    /// vaInt8/16/32/64 little-endian integers, vaString (a length byte) and vaLString (a 32-bit
    /// length) of ANSI characters, vaWString (a 32-bit count of UTF-16 characters), vaUTF8String,
    /// vaIdent (a short string), vaFalse/vaTrue/vaNil/vaNull alone, vaExtended (80-bit), vaDouble,
    /// vaSingle, vaCurrency (a 64-bit count of ten-thousandths), vaDate (a double), vaSet (short
    /// strings ended by an empty one), vaBinary (a 32-bit length and the bytes), vaList (values
    /// until vaNull) and vaCollection (items until vaNull, each an optional integer, vaList, its
    /// properties and vaNull).
    /// </summary>
    public abstract class TFiler : IDisposable
    {
        /// <summary>
        /// Every read and write goes directly to this stream. NextValue and the skips seek on it,
        /// so it must support seeking backwards.
        /// </summary>
        internal TStream FStream;
        internal Component FRoot;
        /// <summary>
        /// The component against which reference names are resolved when reading and qualified when
        /// writing.
        /// </summary>
        internal Component FLookupRoot;
        /// <summary>
        /// Object whose property values count as defaults when writing; the writer clears it for
        /// nested objects, collection items and children.
        /// </summary>
        internal MarshalByRefObject FAncestor;
        internal bool FIgnoreChildren;

        /// <summary>
        /// Written first and checked byte by byte on read.
        /// </summary>
        internal static readonly byte[] FilerSignature = { (byte)'T', (byte)'P', (byte)'F', (byte)'0' };

        static TFiler()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        protected TFiler(TStream Stream, int BufSize)
        {
            FStream = Stream;
        }

        public virtual void Dispose() { }

        public void Free() { TObjectHelper.Free(this); }

        public virtual Component Root
        {
            get { return FRoot; }
            set { FRoot = value; }
        }

        public Component LookupRoot
        {
            get { return FLookupRoot; }
            set { FLookupRoot = value; }
        }

        public MarshalByRefObject Ancestor
        {
            get { return FAncestor; }
            set { FAncestor = value; }
        }

        public bool IgnoreChildren
        {
            get { return FIgnoreChildren; }
            set { FIgnoreChildren = value; }
        }

        public long Position
        {
            get { return FStream.Position; }
            set { FStream.Position = value; }
        }

        public abstract void DefineProperty([In] string Name, TReaderProc ReadData, TWriterProc WriteData, bool HasData);

        public abstract void DefineBinaryProperty([In] string Name, TStreamProc ReadData, TStreamProc WriteData, bool HasData);

        /// <summary>
        /// Nothing is held back: values go to the stream as they are written.
        /// </summary>
        public virtual void FlushBuffer() { }

        internal static string ResStr(string Key) => Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), Key);

        /// <summary>
        /// The .NET type name without namespace; TWriter writes this as the class name, and
        /// FindComponentClass matches against it.
        /// </summary>
        internal static string ClassNameOf(object Instance) => Instance.GetType().Name;

        internal static void CallReadState(Component C, TReader Reader)
        {
            // The service interface implementation is preferred so a component's own override
            // runs; other components go through the helper.
            if (C is IComponentService S) S.ReadState(Reader); else TComponentHelper.ReadState(C, Reader);
        }

        internal static void CallLoaded(Component C)
        {
            if (C is IComponentService S) S.Loaded(); else TComponentHelper.Loaded(C);
        }
    }

    /// <summary>
    /// Reads components and their properties from a stream in the format TWriter writes.
    /// </summary>
    public class TReader : TFiler
    {
        internal Component FOwner;
        /// <summary>
        /// Owner and parent given to child components while reading; ReadData swaps them for each
        /// level and restores them afterwards.
        /// </summary>
        internal Component FParent;
        /// <summary>
        /// Name of a property being read that no published property matched. DefineProperty and
        /// DefineBinaryProperty read the value and clear this when their name matches it.
        /// </summary>
        internal string FPropName;
        /// <summary>
        /// Components read during ReadRootComponent, root first and each once; Loaded runs for each
        /// at the end. Null outside a root read.
        /// </summary>
        internal List<Component> FLoaded;
        /// <summary>
        /// Pending component references. It is non-null while a ReadData is in progress, which
        /// tells nested calls they are not the outermost.
        /// </summary>
        internal List<Fixup> FFixups;
        internal TFindComponentClassEvent FOnFindComponentClass;
        internal TSetNameEvent FOnSetName;
        internal TReaderError FOnError;

        /// <summary>
        /// A property that names a component, kept until the referenced component can be looked up;
        /// LookupRoot is the one that was current when the name was read.
        /// </summary>
        internal class Fixup
        {
            public object Instance;
            public PropertyInfo Prop;
            public string Name;
            public Component LookupRoot;
        }

        [ComVisible(false), CLSCompliant(false)]
        public class fw : DelphiClass
        {
            public static TReader.fw aol;
            public fw() { FInstanceTypeHandle = typeof(TReader).TypeHandle; }
            static fw()
            {
                aol = new TReader.fw();
                RuntimeHelpers.RunClassConstructor(typeof(TReader).TypeHandle);
            }
            public virtual object __n44d8890f883820620ec58307(TStream Stream, int BufSize) { return new TReader(Stream, BufSize); }
        }

        static TReader()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TReader(TStream Stream, int BufSize) : base(Stream, BufSize) { }

        public Component Owner
        {
            get { return FOwner; }
            set { FOwner = value; }
        }

        public Component Parent
        {
            get { return FParent; }
            set { FParent = value; }
        }

        public override Component Root
        {
            get { return FRoot; }
            // Setting the root also makes it the lookup root.
            set { FRoot = value; FLookupRoot = value; }
        }

        public TFindComponentClassEvent OnFindComponentClass { get { return FOnFindComponentClass; } set { FOnFindComponentClass = value; } }
        public TSetNameEvent OnSetName { get { return FOnSetName; } set { FOnSetName = value; } }
        public TReaderError OnError { get { return FOnError; } set { FOnError = value; } }

        //-- raw values ------------------------------------------------------------------------------

        byte ReadByte()
        {
            byte B = 0;
            FStream.ReadBuffer(ref B, 1);
            return B;
        }

        byte[] ReadBytes(int Count)
        {
            byte[] B = new byte[Count];
            FStream.ReadBuffer(B, Count);
            return B;
        }

        int ReadInt32Raw()
        {
            int I = 0;
            FStream.ReadBuffer(ref I, 4);
            return I;
        }

        public void Read(byte[] Buffer, int Count) => FStream.ReadBuffer(Buffer, Count);

        public TValueType ReadValue() => (TValueType)ReadByte();

        public TValueType NextValue()
        {
            TValueType Result = ReadValue();
            // Peeks: reads the tag and steps back one byte, so the next read sees it again.
            FStream.Seek(-1L, TSeekOrigin.soCurrent);
            return Result;
        }

        /// <summary>
        /// vaNull closes every list, property run and child run in the format.
        /// </summary>
        public bool EndOfList() => NextValue() == TValueType.vaNull;

        internal void PropValueError()
        {
            throw new EReadError(ResStr(RTLConsts.Unit.SInvalidPropertyValue));
        }

        internal void PropertyError(string Name)
        {
            throw new EReadError(SysUtils.Unit.Format(ResStr(RTLConsts.Unit.SUnknownProperty), new object[] { Name }));
        }

        public void CheckValue(TValueType Value)
        {
            if (ReadValue() != Value)
            {
                // On a wrong tag the stream steps back and skips the whole value before raising,
                // so the position ends after the offending value.
                FStream.Seek(-1L, TSeekOrigin.soCurrent);
                SkipValue();
                PropValueError();
            }
        }

        public void ReadListBegin() => CheckValue(TValueType.vaList);

        public void ReadListEnd() => CheckValue(TValueType.vaNull);

        /// <summary>
        /// A short string: a length byte and ANSI characters.
        /// </summary>
        public string ReadStr()
        {
            // E.g. bytes 3, 'A', 'B', 'C' give ABC; a length byte of 0 gives an empty string.
            int L = ReadByte();
            return Elrevia.Delphi.System.Unit.StringOf(ReadBytes(L));
        }

        public void ReadSignature()
        {
            byte[] S = ReadBytes(4);
            // Any difference in the four bytes raises EReadError before anything else is read.
            for (int I = 0; I < 4; I++)
                if (S[I] != FilerSignature[I]) throw new EReadError(ResStr(RTLConsts.Unit.SInvalidImage));
        }

        public void ReadPrefix(ref TFilerFlags Flags, ref int AChildPos)
        {
            Flags = 0;
            // A byte whose high four bits are all set is taken as a prefix, and its low four bits
            // are the flags, e.g. 0xF4 gives flags 4. Any other byte stays unread. AChildPos
            // changes only when ffChildPos is set.
            if (((byte)NextValue() & 0xF0) == 0xF0)
            {
                int Prefix = ReadByte();
                Flags = (TFilerFlags)(Prefix & 0x0F);
                if ((Flags & TFilerFlags.ffChildPos) != 0) AChildPos = ReadInteger();
            }
        }

        //-- typed values ----------------------------------------------------------------------------

        long ReadIntegerValue(TValueType T)
        {
            switch (T)
            {
                // vaInt8 is sign-extended: byte 0xFF reads as -1.
                case TValueType.vaInt8: return (sbyte)ReadByte();
                case TValueType.vaInt16: { short S = 0; FStream.ReadBuffer(ref S, 2); return S; }
                case TValueType.vaInt32: return ReadInt32Raw();
                case TValueType.vaInt64: { long L = 0; FStream.ReadBuffer(ref L, 8); return L; }
            }
            PropValueError();
            return 0;
        }

        public int ReadInteger()
        {
            TValueType T = ReadValue();
            // ReadInteger refuses 64-bit values rather than truncate them; ReadInt64 accepts every
            // integer size.
            if (T == TValueType.vaInt64) PropValueError();
            return (int)ReadIntegerValue(T);
        }

        public long ReadInt64() => ReadIntegerValue(ReadValue());

        public bool ReadBoolean()
        {
            TValueType T = ReadValue();
            if (T == TValueType.vaTrue) return true;
            if (T == TValueType.vaFalse) return false;
            PropValueError();
            return false;
        }

        string ReadStringValue(TValueType T)
        {
            switch (T)
            {
                // Lengths count bytes, except for vaWString, whose length counts UTF-16
                // characters, so twice as many bytes are read: a count of 3 reads 6 bytes.
                case TValueType.vaString: return Elrevia.Delphi.System.Unit.StringOf(ReadBytes(ReadByte()));
                case TValueType.vaLString: return Elrevia.Delphi.System.Unit.StringOf(ReadBytes(ReadInt32Raw()));
                case TValueType.vaWString: return Encoding.Unicode.GetString(ReadBytes(ReadInt32Raw() * 2));
                case TValueType.vaUTF8String: return Encoding.UTF8.GetString(ReadBytes(ReadInt32Raw()));
            }
            PropValueError();
            return "";
        }

        public string ReadString() => ReadStringValue(ReadValue());

        public string ReadWideString() => ReadString();

        public char ReadChar()
        {
            string S = ReadString();
            // Exactly one character is required; empty or longer strings raise.
            if (S.Length != 1) PropValueError();
            return S[0];
        }

        /// <summary>
        /// An identifier; vaFalse, vaTrue, vaNil and vaNull read as False, True, nil and Null.
        /// </summary>
        public string ReadIdent()
        {
            // These are the inverse of WriteIdent's special cases, so the four words come back
            // with this exact casing.
            switch (ReadValue())
            {
                case TValueType.vaIdent: return ReadStr();
                case TValueType.vaFalse: return "False";
                case TValueType.vaTrue: return "True";
                case TValueType.vaNil: return "nil";
                case TValueType.vaNull: return "Null";
            }
            PropValueError();
            return "";
        }

        static double ExtendedToDouble(byte[] B)
        {
            // 80-bit extended: a 64-bit mantissa with an explicit leading bit, then a sign bit and
            // a 15-bit exponent biased by 16383. E.g. 1.0 is mantissa 2^63 with exponent 16383:
            // 2^63 × 2^(16383−16383−63) = 1.
            ulong Mantissa = BitConverter.ToUInt64(B, 0);
            int SignExp = B[8] | (B[9] << 8);
            int Exp = SignExp & 0x7FFF;
            // A zero mantissa and exponent give 0; the sign is not applied in that case, so
            // negative zero reads as 0.
            if (Mantissa == 0 && Exp == 0) return 0.0;
            double Result = Mantissa * global::System.Math.Pow(2, Exp - 16383 - 63);
            return (SignExp & 0x8000) != 0 ? -Result : Result;
        }

        double ReadFloatValue(TValueType T)
        {
            switch (T)
            {
                case TValueType.vaExtended: return ExtendedToDouble(ReadBytes(10));
                case TValueType.vaDouble:
                case TValueType.vaDate: { double D = 0; FStream.ReadBuffer(ref D, 8); return D; }
                case TValueType.vaSingle: return BitConverter.ToSingle(ReadBytes(4), 0);
                // Currency is a 64-bit count of ten-thousandths: 12345 reads as 1.2345.
                case TValueType.vaCurrency: { long L = 0; FStream.ReadBuffer(ref L, 8); return L / 10000.0; }
                // Integers are accepted where a float is expected; e.g. vaInt8 5 reads as 5.0.
                case TValueType.vaInt8:
                case TValueType.vaInt16:
                case TValueType.vaInt32:
                case TValueType.vaInt64: return ReadIntegerValue(T);
            }
            PropValueError();
            return 0;
        }

        public double ReadFloat() => ReadFloatValue(ReadValue());

        public double ReadDouble() => ReadFloat();

        public float ReadSingle() => (float)ReadFloat();

        public Currency ReadCurrency()
        {
            // A vaCurrency value is taken as stored, without going through double; anything else
            // is read as a float and converted.
            if (NextValue() == TValueType.vaCurrency)
            {
                ReadValue();
                long L = 0;
                FStream.ReadBuffer(ref L, 8);
                return Currency.FromOACurrency(L);
            }
            return (Currency)ReadFloat();
        }

        public TDateTime ReadDate() => new TDateTime(ReadFloat());

        /// <summary>
        /// Any value as an object: integers, floats, strings, booleans; vaNil gives null (an
        /// unassigned variant) and vaNull DBNull (a null one).
        /// </summary>
        public object ReadVariant()
        {
            // Dispatches on a peeked tag so each typed reader consumes the tag itself; vaIdent,
            // vaSet, lists, collections and binary data are refused.
            TValueType T = NextValue();
            switch (T)
            {
                case TValueType.vaNil: ReadValue(); return null;
                case TValueType.vaNull: ReadValue(); return DBNull.Value;
                case TValueType.vaInt8:
                case TValueType.vaInt16:
                case TValueType.vaInt32: return ReadInteger();
                case TValueType.vaInt64: return ReadInt64();
                case TValueType.vaExtended:
                case TValueType.vaDouble:
                case TValueType.vaSingle: return ReadFloat();
                case TValueType.vaCurrency: return ReadCurrency();
                case TValueType.vaDate: return ReadDate();
                case TValueType.vaString:
                case TValueType.vaLString:
                case TValueType.vaWString:
                case TValueType.vaUTF8String: return ReadString();
                case TValueType.vaFalse:
                case TValueType.vaTrue: return ReadBoolean();
            }
            PropValueError();
            return null;
        }

        /// <summary>
        /// Passes over one value of any kind.
        /// </summary>
        public void SkipValue()
        {
            TValueType T = ReadValue();
            switch (T)
            {
                case TValueType.vaNull: case TValueType.vaFalse: case TValueType.vaTrue: case TValueType.vaNil: break;
                // Lists recurse: each element is skipped until the closing vaNull, which is then
                // consumed.
                case TValueType.vaList: while (!EndOfList()) SkipValue(); ReadListEnd(); break;
                case TValueType.vaInt8: FStream.Seek(1L, TSeekOrigin.soCurrent); break;
                case TValueType.vaInt16: FStream.Seek(2L, TSeekOrigin.soCurrent); break;
                case TValueType.vaInt32: case TValueType.vaSingle: FStream.Seek(4L, TSeekOrigin.soCurrent); break;
                case TValueType.vaInt64: case TValueType.vaDouble: case TValueType.vaDate: case TValueType.vaCurrency: FStream.Seek(8L, TSeekOrigin.soCurrent); break;
                case TValueType.vaExtended: FStream.Seek(10L, TSeekOrigin.soCurrent); break;
                // Short strings and identifiers skip the count in their length byte, longer forms
                // skip a 32-bit count, and vaWString skips twice its count.
                case TValueType.vaString: case TValueType.vaIdent: FStream.Seek(ReadByte(), TSeekOrigin.soCurrent); break;
                case TValueType.vaLString: case TValueType.vaBinary: case TValueType.vaUTF8String: FStream.Seek(ReadInt32Raw(), TSeekOrigin.soCurrent); break;
                case TValueType.vaWString: FStream.Seek(ReadInt32Raw() * 2L, TSeekOrigin.soCurrent); break;
                // A set is a run of names that ends at the empty one.
                case TValueType.vaSet: while (ReadStr() != "") { } break;
                case TValueType.vaCollection:
                    // Each item is an optional order integer, vaList, name and value pairs, and
                    // vaNull; a final vaNull ends the collection.
                    while (!EndOfList())
                    {
                        TValueType N = NextValue();
                        if (N == TValueType.vaInt8 || N == TValueType.vaInt16 || N == TValueType.vaInt32) ReadInteger();
                        ReadListBegin();
                        while (!EndOfList()) { ReadStr(); SkipValue(); }
                        ReadListEnd();
                    }
                    ReadListEnd();
                    break;
                // An unknown tag raises, since its size cannot be known.
                default: PropValueError(); break;
            }
        }

        //-- defined properties ----------------------------------------------------------------------

        public override void DefineProperty([In] string Name, TReaderProc ReadData, TWriterProc WriteData, bool HasData)
        {
            // Called from the instance's DefineProperties for every property it defines. Only the
            // one whose name matches FPropName, case-insensitively, reads, and clearing FPropName
            // tells ReadProperty the value was handled. WriteData is not used when reading.
            if (FPropName != "" && SysUtils.Unit.SameText(Name, FPropName) && ReadData != null)
            {
                ReadData(this);
                FPropName = "";
            }
        }

        public override void DefineBinaryProperty([In] string Name, TStreamProc ReadData, TStreamProc WriteData, bool HasData)
        {
            if (FPropName != "" && SysUtils.Unit.SameText(Name, FPropName) && ReadData != null)
            {
                // The value must be vaBinary: a 32-bit byte count and the bytes, which are copied
                // into a memory stream that ReadData gets and that is freed afterwards.
                if (ReadValue() != TValueType.vaBinary)
                {
                    FStream.Seek(-1L, TSeekOrigin.soCurrent);
                    SkipValue();
                    PropValueError();
                }
                TMemoryStream Stream = new TMemoryStream();
                try
                {
                    int Count = ReadInt32Raw();
                    Stream.SetSize(Count);
                    FStream.ReadBuffer(Stream.Memory, Count);
                    ReadData(Stream);
                }
                finally { Stream.Free(); }
                FPropName = "";
            }
        }

        //-- properties ------------------------------------------------------------------------------

        /// <summary>
        /// Reads one property (a name, dotted for a nested object, and its value) into the
        /// instance: a published property of its class, else one the instance defines in
        /// DefineProperties.
        /// </summary>
        protected internal void ReadProperty(MarshalByRefObject AInstance)
        {
            string FullName = ReadStr();
            object Instance = AInstance;
            // Dotted names walk nested objects: Font.Color reads the Font property's object, then
            // sets Color on it. Every part but the last must name a property that holds a
            // MarshalByRefObject.
            string[] Parts = FullName.Split('.');
            for (int I = 0; I < Parts.Length - 1; I++)
            {
                // Published properties are looked up first, then method-pair properties.
                MemberInfo P = TypInfo.Unit.GetPropInfo(Instance.GetType(), Parts[I]) ?? TMethodPairProperty.Find(Instance.GetType(), Parts[I]);
                if (P == null) PropertyError(FullName);
                object Sub = TypInfo.Unit.GetPropValue(Instance, P);
                if (!(Sub is MarshalByRefObject)) PropertyError(FullName);
                Instance = Sub;
            }
            // FPropName is set before DefineProperties runs, so a matching DefineProperty can
            // claim the value.
            FPropName = Parts[Parts.Length - 1];
            MemberInfo PropInfo = TypInfo.Unit.GetPropInfo(Instance.GetType(), FPropName) ?? TMethodPairProperty.Find(Instance.GetType(), FPropName);
            if (PropInfo != null)
            {
                ReadPropValue(Instance, (PropertyInfo)PropInfo);
                FPropName = "";
            }
            else
            {
                TPersistentHelper.CallDefineProperties(Instance, this);
                // If it is still set, no defined property claimed the name; the value stays unread
                // and an unknown-property error is raised.
                if (FPropName != "") PropertyError(FPropName);
            }
        }

        internal void ReadPropValue(object Instance, PropertyInfo P)
        {
            Type T = P.PropertyType;
            TTypeKindsShim Kind = TTypeKindsShim.Of(T);
            if (Kind.IsOrdinal)
            {
                long V;
                // Ordinals: booleans come from vaTrue or vaFalse; flag enums from a set of names;
                // other enums not marked as subranges from an identifier matched
                // case-insensitively; chars from an integer or a one-character string. Everything
                // else is read as a 64-bit integer and converted by OrdToValue.
                if (T == typeof(bool)) V = ReadBoolean() ? 1 : 0;
                else if (T.IsEnum && T.IsDefined(typeof(FlagsAttribute), false)) V = ReadSet(T);
                else if (T.IsEnum && !T.IsDefined(typeof(TSubrangeAttribute), false))
                {
                    string Ident = ReadIdent();
                    try { V = Convert.ToInt64(Enum.Parse(T, Ident, true)); }
                    catch (ArgumentException) { PropValueError(); V = 0; }
                }
                else if (T == typeof(char))
                {
                    TValueType N = NextValue();
                    // E.g. vaInt8 65 and the one-character string A both give the character A.
                    V = (N == TValueType.vaInt8 || N == TValueType.vaInt16 || N == TValueType.vaInt32) ? ReadInteger() : ReadChar();
                }
                else V = ReadInt64();
                TypInfo.Unit.SetPropValue(Instance, P, TypInfo.Unit.OrdToValue(T, V));
            }
            else if (T == typeof(string)) TypInfo.Unit.SetPropValue(Instance, P, ReadString());
            else if (T == typeof(double) || T == typeof(float) || T == typeof(decimal))
                TypInfo.Unit.SetPropValue(Instance, P, Convert.ChangeType(ReadFloat(), T));
            else if (T == typeof(TDateTime)) TypInfo.Unit.SetPropValue(Instance, P, ReadDate());
            else if (T == typeof(Currency)) TypInfo.Unit.SetPropValue(Instance, P, ReadCurrency());
            else if (T == typeof(object)) TypInfo.Unit.SetPropValue(Instance, P, ReadVariant());
            else if (typeof(Delegate).IsAssignableFrom(T)) TypInfo.Unit.SetPropValue(Instance, P, FindMethodDelegate(T, ReadIdent()));
            else if (T.IsClass || T.IsInterface)
            {
                // A collection is filled in place through the existing property value; the
                // property itself is never set.
                if (NextValue() == TValueType.vaCollection)
                {
                    ReadValue();
                    object C = TypInfo.Unit.GetPropValue(Instance, P);
                    if (!(C is TCollection)) PropValueError();
                    ReadCollection((TCollection)C);
                }
                else
                {
                    string Name = ReadIdent();
                    // nil or an empty name clears the reference at once.
                    if (Name == "nil" || Name == "") TypInfo.Unit.SetPropValue(Instance, P, null);
                    else
                    {
                        if (FFixups == null) FFixups = new List<Fixup>();
                        // Other names are deferred, because the component may only appear later in
                        // the stream. The current lookup root is recorded because it can differ by
                        // the time the fixups are resolved.
                        FFixups.Add(new Fixup { Instance = Instance, Prop = P, Name = Name, LookupRoot = FLookupRoot });
                    }
                }
            }
            else PropValueError();
        }

        /// <summary>
        /// Ordinal property types: integers, enumerations, sets, characters and booleans.
        /// </summary>
        internal struct TTypeKindsShim
        {
            public bool IsOrdinal;
            public static TTypeKindsShim Of(Type T)
            {
                return new TTypeKindsShim
                {
                    IsOrdinal = T.IsEnum || T == typeof(bool) || T == typeof(char) || T == typeof(int) || T == typeof(short)
                        || T == typeof(sbyte) || T == typeof(byte) || T == typeof(ushort) || T == typeof(uint) || T == typeof(long) || T == typeof(ulong)
                };
            }
        }

        long ReadSet(Type T)
        {
            // Names are matched case-insensitively and OR-ed together: with members A=1 and C=4,
            // the names A and C give 5. An unknown name raises.
            CheckValue(TValueType.vaSet);
            long Result = 0;
            while (true)
            {
                string S = ReadStr();
                if (S == "") break;
                try { Result |= Convert.ToInt64(Enum.Parse(T, S, true)); }
                catch (ArgumentException) { PropValueError(); }
            }
            return Result;
        }

        /// <summary>
        /// The root's method of that name as a handler of the delegate type; null for nil or none.
        /// </summary>
        Delegate FindMethodDelegate(Type T, string Name)
        {
            if (Name == "nil" || Name == "" || FRoot == null) return null;
            // Searched from the root's own class up through its bases, with names compared
            // case-insensitively; a method whose signature does not fit the delegate is passed
            // over and the search goes on.
            for (Type RT = FRoot.GetType(); RT != null; RT = RT.BaseType)
                foreach (MethodInfo M in RT.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (string.Equals(M.Name, Name, StringComparison.OrdinalIgnoreCase))
                    {
                        Delegate D = Delegate.CreateDelegate(T, FRoot, M, false);
                        if (D != null) return D;
                    }
            // If no fitting method is found, EReadError is raised, so a stored handler name must
            // match a method of the root.
            throw new EReadError(SysUtils.Unit.Format(ResStr(RTLConsts.Unit.SInvalidPropertyValue), new object[] { Name }));
        }

        /// <summary>
        /// The items of a collection (after its vaCollection): each an optional order number, then
        /// a list of properties.
        /// </summary>
        public void ReadCollection(TCollection Collection)
        {
            // The whole collection is read inside one update batch, so Update runs once at the
            // end.
            Collection.BeginUpdate();
            try
            {
                // An existing collection is cleared only when the stream has items; an empty
                // stored collection keeps the current items.
                if (!EndOfList()) Collection.Clear();
                while (!EndOfList())
                {
                    TValueType N = NextValue();
                    // The order number is read and dropped; items are added in stream order.
                    if (N == TValueType.vaInt8 || N == TValueType.vaInt16 || N == TValueType.vaInt32) ReadInteger();
                    TCollectionItem Item = Collection.Add();
                    ReadListBegin();
                    while (!EndOfList()) ReadProperty(Item);
                    ReadListEnd();
                }
                ReadListEnd();
            }
            finally { Collection.EndUpdate(); }
        }

        //-- components ------------------------------------------------------------------------------

        /// <summary>
        /// A component's properties, then its children (owned by its child owner, or the root).
        /// Component references are resolved when the outermost call ends.
        /// </summary>
        public void ReadData(Component Instance)
        {
            // Only the outermost ReadData owns the fixup list; nested calls made while children
            // are read add to it. The list is dropped in finally, so a failure leaves no stale
            // fixups.
            bool Outer = FFixups == null;
            if (Outer) FFixups = new List<Fixup>();
            try
            {
                while (!EndOfList()) ReadProperty(Instance);
                ReadListEnd();
                Component OldParent = FParent, OldOwner = FOwner;
                // Children get the instance's child parent, and its child owner or else the root;
                // the previous values are restored even if a child fails.
                FParent = Instance is IComponentService S1 ? S1.GetChildParent() : TComponentHelper.GetChildParent(Instance);
                try
                {
                    FOwner = Instance is IComponentService S2 ? S2.GetChildOwner() : TComponentHelper.GetChildOwner(Instance);
                    if (FOwner == null) FOwner = FRoot;
                    while (!EndOfList()) ReadComponent(null);
                    ReadListEnd();
                }
                finally
                {
                    FParent = OldParent;
                    FOwner = OldOwner;
                }
                // References are resolved only after every component of the tree exists.
                if (Outer) DoFixupReferences();
            }
            finally
            {
                if (Outer) FFixups = null;
            }
        }

        void DoFixupReferences()
        {
            foreach (Fixup F in FFixups)
            {
                // A failed lookup, or a component of the wrong type, leaves the property as it
                // was.
                Component Found = FindComponentRef(F.LookupRoot ?? FRoot, F.Name);
                if (Found != null && F.Prop.PropertyType.IsInstanceOfType(Found)) TypInfo.Unit.SetPropValue(F.Instance, F.Prop, Found);
            }
            FFixups.Clear();
        }

        static Component FindComponentRef(Component Root, string Name)
        {
            if (Root == null) return null;
            string[] Parts = Name.Split('.');
            Component C = Root;
            int I = 0;
            // A first part equal to the root's name is skipped. In root Main, Main.Edit1 finds
            // Edit1 in Main, while Other.Edit1 finds Other in Main, then Edit1 in Other. A single
            // name equal to the root's name gives the root.
            if (Parts.Length > 1 && SysUtils.Unit.SameText(TComponentHelper.get_Name(Root), Parts[0])) I = 1;
            else if (Parts.Length == 1 && SysUtils.Unit.SameText(TComponentHelper.get_Name(Root), Name)) return Root;
            // Any step that finds nothing gives null.
            for (; I < Parts.Length && C != null; I++) C = TComponentHelper.FindComponent(C, Parts[I]);
            return C;
        }

        /// <summary>
        /// The class of a component in the stream: from OnFindComponentClass, the type of a field
        /// of the root, or the registered and loaded classes.
        /// </summary>
        protected internal DelphiClass FindComponentClass([In] string ClassName)
        {
            DelphiClass Result = null;
            // The event may supply the class; a null result lets the search go on.
            FOnFindComponentClass?.Invoke(this, ClassName, ref Result);
            if (Result != null) return Result;
            // Fields of the root's class and its bases below Component are checked: a field whose
            // type is a component with that name, compared case-insensitively, gives its field
            // type.
            if (FRoot != null)
                for (Type T = FRoot.GetType(); T != null && T != typeof(Component); T = T.BaseType)
                    foreach (FieldInfo F in T.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (string.Equals(F.FieldType.Name, ClassName, StringComparison.OrdinalIgnoreCase) && typeof(Component).IsAssignableFrom(F.FieldType))
                            return DelphiClass.Of(F.FieldType);
            // Last come the registered classes; no match raises EReadError.
            Result = Unit.GetClass(ClassName);
            if (Result == null)
                throw new EReadError(SysUtils.Unit.Format(ResStr(RTLConsts.Unit.SClassNotFound), new object[] { ClassName }));
            return Result;
        }

        static Component CreateComponent(DelphiClass AClass, Component AOwner)
        {
            try
            {
                // The constructor that takes an owner is called through reflection, non-public
                // ones included.
                return (Component)Activator.CreateInstance(AClass.InstanceType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { AOwner }, null);
            }
            catch (TargetInvocationException E) when (E.InnerException != null)
            {
                // Rethrows the constructor's own exception with its stack trace instead of the
                // reflection wrapper; the return is never reached.
                global::System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(E.InnerException).Throw();
                return null;
            }
        }

        /// <summary>
        /// Reads one component: made of its class with the current owner (an inherited one is
        /// looked up by name instead), named, then its state read.
        /// </summary>
        public Component ReadComponent(Component Component)
        {
            TFilerFlags Flags = 0;
            int Position = 0;
            ReadPrefix(ref Flags, ref Position);
            string CompClass = ReadStr();
            string CompName = ReadStr();
            Component Result = Component;
            if (Result == null)
            {
                // An inherited component already exists under its owner and is reused by name; if
                // it is not found, a new one is made.
                if ((Flags & TFilerFlags.ffInherited) != 0 && FOwner != null) Result = TComponentHelper.FindComponent(FOwner, CompName);
                if (Result == null)
                {
                    Result = CreateComponent(FindComponentClass(CompClass), FOwner);
                    // csLoading is set before renaming, and OnSetName may replace the stored name
                    // through its ref argument.
                    TComponentHelper.SetState(Result, TComponentState.csLoading, 0);
                    string Name = CompName;
                    FOnSetName?.Invoke(this, Result, ref Name);
                    TComponentHelper.ChangeComponentName(Result, Name);
                }
            }
            // csReading lasts only while the component's ReadState runs and is cleared in finally;
            // csLoading is not cleared here.
            TComponentHelper.SetState(Result, TComponentState.csLoading | TComponentState.csReading, 0);
            Component OldLookupRoot = FLookupRoot;
            try
            {
                CallReadState(Result, this);
            }
            finally
            {
                // ReadState may change the lookup root, so it is put back for the sibling
                // components that follow.
                FLookupRoot = OldLookupRoot;
                TComponentHelper.SetState(Result, 0, TComponentState.csReading);
            }
            // With ffChildPos the child is moved to the stored position in its parent, and the
            // parent's own SetChildOrder is preferred.
            if ((Flags & TFilerFlags.ffChildPos) != 0 && FParent != null)
            {
                if (FParent is IComponentService PS) PS.SetChildOrder(Result, Position); else TComponentHelper.SetChildOrder(FParent, Result, Position);
            }
            // Each component is listed once, so Loaded runs once per component. Outside
            // ReadRootComponent FLoaded is null and nothing is listed.
            if (FLoaded != null && !FLoaded.Contains(Result)) FLoaded.Add(Result);
            return Result;
        }

        /// <summary>
        /// Reads a whole stream: the signature and the root component, made of its class when Root
        /// is null; then Loaded runs for every component read.
        /// </summary>
        public Component ReadRootComponent(Component Root)
        {
            ReadSignature();
            TFilerFlags Flags = 0;
            int I = 0;
            ReadPrefix(ref Flags, ref I);
            Component Result;
            if (Root == null)
            {
                // With no root given, the root class comes from FindClass; the root is made with
                // no owner and then named.
                Result = CreateComponent(Unit.FindClass(ReadStr()), null);
                TComponentHelper.SetState(Result, TComponentState.csLoading | TComponentState.csReading, 0);
                TComponentHelper.ChangeComponentName(Result, ReadStr());
            }
            else
            {
                Result = Root;
                // With a given root, the stored class name is skipped, and a root in design state
                // keeps its own name.
                ReadStr();
                string Name = ReadStr();
                if ((TComponentHelper.get_ComponentState(Result) & TComponentState.csDesigning) == 0)
                {
                    TComponentHelper.SetState(Result, TComponentState.csLoading | TComponentState.csReading, 0);
                    TComponentHelper.ChangeComponentName(Result, Name);
                }
            }
            FRoot = Result;
            FLookupRoot = Result;
            // FLoaded starts with the root. It and FOwner are set before ReadState, so children
            // are owned by the root and recorded.
            FLoaded = new List<Component>();
            try
            {
                FLoaded.Add(FRoot);
                FOwner = FRoot;
                // Set again here because a designing root skipped it above.
                TComponentHelper.SetState(FRoot, TComponentState.csLoading | TComponentState.csReading, 0);
                CallReadState(FRoot, this);
                TComponentHelper.SetState(FRoot, 0, TComponentState.csReading);
                // A copy of the list is walked, so changes to FLoaded during a Loaded call do not
                // disturb the loop. If reading fails, no Loaded call is made and FLoaded is
                // dropped.
                foreach (Component C in FLoaded.ToArray()) CallLoaded(C);
            }
            finally
            {
                FLoaded = null;
            }
            return Result;
        }
    }

    /// <summary>
    /// Writes components and their properties to a stream (the format is described at TFiler).
    /// </summary>
    public class TWriter : TFiler
    {
        /// <summary>
        /// Prefix of dotted property names for the nested object being written, e.g. Font. while
        /// Font's properties are written; it is empty at component level.
        /// </summary>
        internal string FPropPath = "";
        internal MarshalByRefObject FRootAncestor;

        static TWriter()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TWriter(TStream Stream, int BufSize) : base(Stream, BufSize) { }

        //-- raw values ------------------------------------------------------------------------------

        public void Write(byte[] Buffer, int Count) => FStream.WriteBuffer(Buffer, Count);

        void WriteByte(byte B) => FStream.WriteBuffer(B, 1);

        public void WriteValue(TValueType Value) => WriteByte((byte)Value);

        public void WriteStr([In] string Value)
        {
            byte[] B = Elrevia.Delphi.System.Unit.BytesOf(Value);
            // Short strings hold at most 255 bytes; longer text is cut to its first 255 bytes.
            int L = global::System.Math.Min(B.Length, 255);
            WriteByte((byte)L);
            FStream.WriteBuffer(B, L);
        }

        public void WriteSignature() => FStream.WriteBuffer(FilerSignature, 4);

        public void WritePrefix(TFilerFlags Flags, int AChildPos)
        {
            // No flags means no prefix at all. Otherwise the byte is 0xF0 OR the flags (flags 4
            // give 0xF4), followed by the child position if ffChildPos is set.
            if (Flags != 0)
            {
                WriteByte((byte)(0xF0 | (byte)Flags));
                if ((Flags & TFilerFlags.ffChildPos) != 0) WriteInteger(AChildPos);
            }
        }

        public void WriteListBegin() => WriteValue(TValueType.vaList);

        public void WriteListEnd() => WriteValue(TValueType.vaNull);

        /// <summary>
        /// The smallest of vaInt8, vaInt16 and vaInt32 that holds the value.
        /// </summary>
        public void WriteInteger(int Value)
        {
            // E.g. 100 is vaInt8 and one byte, 300 is vaInt16 and two, 70000 is vaInt32 and four.
            if (Value >= sbyte.MinValue && Value <= sbyte.MaxValue) { WriteValue(TValueType.vaInt8); WriteByte((byte)(sbyte)Value); }
            else if (Value >= short.MinValue && Value <= short.MaxValue) { WriteValue(TValueType.vaInt16); FStream.WriteBuffer((short)Value, 2); }
            else { WriteValue(TValueType.vaInt32); FStream.WriteBuffer(Value, 4); }
        }

        public void WriteInteger(long Value)
        {
            // Values that fit 32 bits use the smaller forms; e.g. 5,000,000,000 is vaInt64 and
            // eight bytes.
            if (Value >= int.MinValue && Value <= int.MaxValue) WriteInteger((int)Value);
            else { WriteValue(TValueType.vaInt64); FStream.WriteBuffer(Value, 8); }
        }

        public void WriteBoolean(bool Value) => WriteValue(Value ? TValueType.vaTrue : TValueType.vaFalse);

        /// <summary>
        /// ANSI text as vaString (up to 255 bytes) or vaLString; text that ANSI cannot hold as
        /// vaWString.
        /// </summary>
        public void WriteString([In] string Value)
        {
            Value = Value ?? "";
            byte[] B = Elrevia.Delphi.System.Unit.BytesOf(Value);
            // A string that does not survive the round trip through ANSI bytes is written as
            // UTF-16, with its character count as the 32-bit length.
            if (Elrevia.Delphi.System.Unit.StringOf(B) != Value)
            {
                WriteValue(TValueType.vaWString);
                FStream.WriteBuffer(Value.Length, 4);
                byte[] W = Encoding.Unicode.GetBytes(Value);
                FStream.WriteBuffer(W, W.Length);
                return;
            }
            // E.g. 200 bytes give vaString with a length byte; 300 bytes give vaLString with a
            // 32-bit length.
            if (B.Length <= 255) { WriteValue(TValueType.vaString); WriteByte((byte)B.Length); }
            else { WriteValue(TValueType.vaLString); FStream.WriteBuffer(B.Length, 4); }
            FStream.WriteBuffer(B, B.Length);
        }

        public void WriteWideString([In] string Value) => WriteString(Value);

        public void WriteChar(char Value) => WriteString(Value.ToString());

        /// <summary>
        /// An identifier; False, True, nil and Null are written as their own value types.
        /// </summary>
        public void WriteIdent([In] string Ident)
        {
            // Matched case-insensitively; the reader gives these four words back with fixed
            // casing.
            if (SysUtils.Unit.SameText(Ident, "False")) WriteValue(TValueType.vaFalse);
            else if (SysUtils.Unit.SameText(Ident, "True")) WriteValue(TValueType.vaTrue);
            else if (SysUtils.Unit.SameText(Ident, "Null")) WriteValue(TValueType.vaNull);
            else if (SysUtils.Unit.SameText(Ident, "nil")) WriteValue(TValueType.vaNil);
            else { WriteValue(TValueType.vaIdent); WriteStr(Ident); }
        }

        public void WriteFloat(double Value)
        {
            // Always vaDouble; the reader also accepts vaExtended and the other float forms.
            WriteValue(TValueType.vaDouble);
            FStream.WriteBuffer(Value, 8);
        }

        public void WriteDouble(double Value) => WriteFloat(Value);

        public void WriteSingle(float Value)
        {
            WriteValue(TValueType.vaSingle);
            FStream.WriteBuffer(BitConverter.GetBytes(Value), 4);
        }

        public void WriteCurrency(Currency Value)
        {
            WriteValue(TValueType.vaCurrency);
            // The reader turns the same 64-bit value back with FromOACurrency.
            FStream.WriteBuffer(Value.ToOACurrency(), 8);
        }

        public void WriteDate(TDateTime Value)
        {
            WriteValue(TValueType.vaDate);
            FStream.WriteBuffer(Value.Value, 8);
        }

        /// <summary>
        /// vaNil for null (unassigned), vaNull for DBNull, else the value as its type gives
        /// (integers, floats, strings, booleans, dates, currency).
        /// </summary>
        public void WriteVariant(object Value)
        {
            // The order of cases matters: char and bool are primitives and would otherwise fall to
            // the integer default. A char is written as a one-character string and reads back as a
            // string; a decimal is written as a double.
            switch (Value)
            {
                case null: WriteValue(TValueType.vaNil); break;
                case DBNull _: WriteValue(TValueType.vaNull); break;
                case DateTime DT: WriteDate((TDateTime)DT); break;
                case char Ch: WriteString(Ch.ToString()); break;
                case bool B: WriteBoolean(B); break;
                case string S: WriteString(S); break;
                case TDateTime D: WriteDate(D); break;
                case Currency C: WriteCurrency(C); break;
                case double F: WriteFloat(F); break;
                case float F: WriteSingle(F); break;
                case decimal M: WriteFloat((double)M); break;
                case long L: WriteInteger(L); break;
                case ulong L: WriteInteger((long)L); break;
                default:
                    // Remaining primitives such as int, short or byte are written as integers in
                    // the smallest form; any other type raises EWriteError.
                    if (Value is IConvertible && Value.GetType().IsPrimitive) WriteInteger(Convert.ToInt64(Value));
                    else throw new EWriteError(ResStr(RTLConsts.Unit.SWriteError));
                    break;
            }
        }

        //-- defined properties ----------------------------------------------------------------------

        void WritePropName([In] string PropName) => WriteStr(FPropPath + PropName);

        public override void DefineProperty([In] string Name, TReaderProc ReadData, TWriterProc WriteData, bool HasData)
        {
            // Nothing is written when the instance reports no data or gives no writer. The name
            // goes first so the reader can route the value to the matching DefineProperty.
            if (HasData && WriteData != null)
            {
                WritePropName(Name);
                WriteData(this);
            }
        }

        public override void DefineBinaryProperty([In] string Name, TStreamProc ReadData, TStreamProc WriteData, bool HasData)
        {
            if (HasData && WriteData != null)
            {
                WritePropName(Name);
                WriteBinary(WriteData);
            }
        }

        public void WriteBinary(TStreamProc WriteData)
        {
            // The data is collected in a memory stream first so its length can be written before
            // the bytes.
            TMemoryStream Stream = new TMemoryStream();
            try
            {
                WriteData(Stream);
                WriteValue(TValueType.vaBinary);
                FStream.WriteBuffer((int)Stream.Size, 4);
                FStream.WriteBuffer(Stream.Memory, (int)Stream.Size);
            }
            finally { Stream.Free(); }
        }

        //-- properties ------------------------------------------------------------------------------

        /// <summary>
        /// The published properties that are stored and differ from their default (or the
        /// ancestor's value), then those the instance defines itself.
        /// </summary>
        public void WriteProperties(MarshalByRefObject Instance)
        {
            foreach (PropertyInfo P in TypInfo.Unit.GetPropList(Instance.GetType()))
                if (P.CanWrite || typeof(MarshalByRefObject).IsAssignableFrom(P.PropertyType))
                    if (TypInfo.Unit.IsStoredProp(Instance, P)) WriteProperty(Instance, P);
            // Defined properties come after the published ones and use the same FPropPath prefix.
            TPersistentHelper.CallDefineProperties(Instance, this);
        }

        static bool IsDefaultValue(PropertyInfo P, object Value, object AncestorValue, bool HasAncestor)
        {
            // With an ancestor, the value is compared with the ancestor's value and nothing else.
            if (HasAncestor) return Equals(Value, AncestorValue);
            Type T = P.PropertyType;
            DefaultValueAttribute D = (DefaultValueAttribute)Attribute.GetCustomAttribute(P, typeof(DefaultValueAttribute), true);
            if (TReader.TTypeKindsShim.Of(T).IsOrdinal)
            {
                // An ordinal without a default attribute is always written: an int 0 with no
                // [DefaultValue] is stored, while with [DefaultValue(0)] it is left out.
                if (D == null || D.Value == null) return false;
                // Booleans accept a default given as a bool or as a number, where non-zero means
                // true.
                if (T == typeof(bool)) return (D.Value is bool DB ? DB : Convert.ToInt64(D.Value) != 0) == (bool)Value;
                long V = Value is char C ? C : Convert.ToInt64(Value);
                long DV = D.Value is char DC ? DC : D.Value is bool DB2 ? (DB2 ? 1 : 0) : Convert.ToInt64(D.Value);
                return V == DV;
            }
            // For other types, an attribute matches by Equals or by equal ToString text.
            if (D != null) return Equals(D.Value, Value) || (D.Value != null && Value != null && D.Value.ToString() == Value.ToString());
            // Without an attribute, empty strings, zero floats, zero dates and currency, and null
            // count as defaults.
            if (T == typeof(string)) return string.IsNullOrEmpty((string)Value);
            if (T == typeof(double) || T == typeof(float) || T == typeof(decimal)) return Convert.ToDouble(Value) == 0;
            if (T == typeof(TDateTime)) return ((TDateTime)Value).Value == 0;
            if (T == typeof(Currency)) return ((Currency)Value).FValue == 0;
            return Value == null;
        }

        /// <summary>
        /// Writes one property, its name prefixed by the path of the nested object it belongs to.
        /// </summary>
        protected internal void WriteProperty(MarshalByRefObject Instance, MemberInfo PropInfo)
        {
            PropertyInfo P = (PropertyInfo)PropInfo;
            Type T = P.PropertyType;
            object Value = TypInfo.Unit.GetPropValue(Instance, P);
            object AncestorValue = null;
            // The ancestor applies only to the top-level properties of an instance of exactly its
            // type; nested paths have none.
            bool HasAncestor = FAncestor != null && FAncestor.GetType() == Instance.GetType() && FPropPath == "";
            if (HasAncestor) AncestorValue = TypInfo.Unit.GetPropValue(FAncestor, P);

            if (Value is TCollection Coll && !(Value is Component))
            {
                // An empty collection is left out unless there is an ancestor.
                if (Coll.Count == 0 && !HasAncestor) return;
                WritePropName(P.Name);
                WriteCollection(Coll);
                return;
            }
            if (Value is MarshalByRefObject Sub && !(Value is Component) && !typeof(Delegate).IsAssignableFrom(T))
            {
                // A nested persistent object is written as its own properties under a dotted
                // prefix and with no ancestor; the path and ancestor are restored even on failure.
                string OldPath = FPropPath;
                MarshalByRefObject OldAncestor = FAncestor;
                FPropPath = FPropPath + P.Name + ".";
                FAncestor = null;
                try { WriteProperties(Sub); }
                finally { FPropPath = OldPath; FAncestor = OldAncestor; }
                return;
            }
            // A subcomponent owned by this instance is written inline like a nested object; a
            // component owned elsewhere falls through and is written as a reference.
            if (Value is Component Ref && (TComponentHelper.get_ComponentStyle(Ref) & TComponentStyle.csSubComponent) != 0 && TComponentHelper.get_Owner(Ref) == Instance)
            {
                string OldPath = FPropPath;
                FPropPath = FPropPath + P.Name + ".";
                try { WriteProperties(Ref); }
                finally { FPropPath = OldPath; }
                return;
            }
            // Read-only values and values equal to their default are left out.
            if (!P.CanWrite || IsDefaultValue(P, Value, AncestorValue, HasAncestor)) return;
            WritePropName(P.Name);
            // The order mirrors ReadPropValue: booleans, flag sets, enums by name (or by number
            // text when the value has no name, which Enum.Parse reads back), chars as strings,
            // other ordinals as integers, then floats, text, dates, currency, variants, handlers
            // by method name, nil, and component references.
            if (T == typeof(bool)) WriteBoolean((bool)Value);
            else if (T.IsEnum && T.IsDefined(typeof(FlagsAttribute), false))
            {
                WriteValue(TValueType.vaSet);
                long Bits = Convert.ToInt64(Value);
                foreach (object E in Enum.GetValues(T))
                {
                    long B = Convert.ToInt64(E);
                    // Only single-bit members are written, since B & (B-1) is zero only for powers
                    // of two. E.g. value 5 with A=1, B=2, C=4 writes A, C, then the empty name; a
                    // combined member such as AC=5 is never written.
                    if (B != 0 && (B & (B - 1)) == 0 && (Bits & B) != 0) WriteStr(Enum.GetName(T, E));
                }
                WriteStr("");
            }
            else if (T.IsEnum && !T.IsDefined(typeof(TSubrangeAttribute), false)) WriteIdent(Enum.GetName(T, Value) ?? Convert.ToInt64(Value).ToString());
            else if (T == typeof(char)) WriteChar((char)Value);
            else if (TReader.TTypeKindsShim.Of(T).IsOrdinal) WriteInteger(Convert.ToInt64(Value));
            else if (T == typeof(string)) WriteString((string)Value);
            else if (T == typeof(double) || T == typeof(decimal)) WriteFloat(Convert.ToDouble(Value));
            else if (T == typeof(float)) WriteSingle((float)Value);
            else if (T == typeof(TDateTime)) WriteDate((TDateTime)Value);
            else if (T == typeof(Currency)) WriteCurrency((Currency)Value);
            else if (T == typeof(object)) WriteVariant(Value);
            else if (Value is Delegate D) WriteIdent(D.Method.Name);
            else if (Value == null) WriteValue(TValueType.vaNil);
            else if (Value is Component C) WriteIdent(GetComponentRefName(C));
            else throw new EWriteError(SysUtils.Unit.Format(ResStr(RTLConsts.Unit.SInvalidPropertyType), new object[] { P.Name }));
        }

        string GetComponentRefName(Component C)
        {
            string Name = TComponentHelper.get_Name(C);
            Component Owner = TComponentHelper.get_Owner(C);
            // Names stay unqualified for the lookup root itself, unowned components and components
            // owned by the lookup root; others get their owner's name. E.g. Button1 owned by
            // Form2, with lookup root Form1, gives Form2.Button1, which FindComponentRef resolves
            // from the root.
            if (C == FLookupRoot || Owner == null || Owner == FLookupRoot) return Name;
            return TComponentHelper.get_Name(Owner) + "." + Name;
        }

        /// <summary>
        /// vaCollection, then each item as a list of its properties, then vaNull; null writes an
        /// empty collection.
        /// </summary>
        public void WriteCollection(TCollection Value)
        {
            WriteValue(TValueType.vaCollection);
            // Null still gives vaCollection and vaNull, the same as an empty collection.
            if (Value != null)
                for (int I = 0; I < Value.Count; I++)
                {
                    WriteListBegin();
                    string OldPath = FPropPath;
                    MarshalByRefObject OldAncestor = FAncestor;
                    // Each item's properties start at top level with no ancestor, whatever the
                    // surrounding path; no order number is written.
                    FPropPath = "";
                    FAncestor = null;
                    try { WriteProperties(Value[I]); }
                    finally { FPropPath = OldPath; FAncestor = OldAncestor; }
                    WriteListEnd();
                }
            WriteListEnd();
        }

        //-- components ------------------------------------------------------------------------------

        /// <summary>
        /// The component's header (class and name), its properties and its children.
        /// </summary>
        public void WriteData(Component Instance)
        {
            // Flags 0, so no prefix byte is written.
            WritePrefix(0, 0);
            // FindComponentClass in the reader searches for this short type name.
            WriteStr(ClassNameOf(Instance));
            WriteStr(TComponentHelper.get_Name(Instance));
            string OldPath = FPropPath;
            FPropPath = "";
            try { WriteProperties(Instance); }
            finally { FPropPath = OldPath; }
            WriteListEnd();
            if (!FIgnoreChildren)
            {
                MarshalByRefObject OldAncestor = FAncestor;
                // Children are compared with their defaults, not with the ancestor of their
                // parent.
                FAncestor = null;
                try
                {
                    // Each child goes back through WriteComponent, so the tree is written
                    // depth-first.
                    if (Instance is IComponentService S) S.GetChildren(WriteComponent, FRoot);
                    else TComponentHelper.GetChildren(Instance, WriteComponent, FRoot);
                }
                finally { FAncestor = OldAncestor; }
            }
            WriteListEnd();
        }

        public void WriteComponent(Component Component)
        {
            // csWriting is set only while the component writes its state, and it is cleared even
            // on failure.
            TComponentHelper.SetState(Component, TComponentState.csWriting, 0);
            try
            {
                if (Component is IComponentService S) S.WriteState(this); else TComponentHelper.WriteState(Component, this);
            }
            finally { TComponentHelper.SetState(Component, 0, TComponentState.csWriting); }
        }

        public void WriteDescendent(Component Root, Component AAncestor)
        {
            // The ancestor's values serve as defaults for the root's top-level properties; with a
            // null ancestor, as WriteRootComponent passes, the declared defaults apply.
            FRootAncestor = AAncestor;
            FAncestor = AAncestor;
            FRoot = Root;
            FLookupRoot = Root;
            // The signature comes first, then the root component, the order ReadRootComponent
            // reads them in.
            WriteSignature();
            WriteComponent(Root);
        }

        public void WriteRootComponent(Component Root) => WriteDescendent(Root, null);
    }
}
