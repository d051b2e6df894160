using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;

namespace Elrevia.Delphi.System
{
    /// <summary>
    /// The runtime's unit-level routines: strings and their one-based positions, short and ANSI
    /// strings held as byte arrays, small bit sets, class references, resource-string lookup and the
    /// exception slots that the translated handlers fill.
    /// </summary>
    public class Unit
    {
        /// <summary>
        /// The exception object being handled; the handlers set and clear these slots themselves.
        /// </summary>
        public static object bfr;
        public static object CurrentException;
        public static object LastException;
        public static object ExceptObject;
        /// <summary>
        /// The result of the last text I/O operation (0 when it went well).
        /// </summary>
        public static int InOutRes;

        public static Encoding AnsiEncoding = Encoding.Default;

        static readonly List<_FinalizeHandler> ExitProcs = new List<_FinalizeHandler>();
        static readonly Dictionary<string, ResourceManager> ResourceManagers = new Dictionary<string, ResourceManager>();

        static Unit()
        {
            // Exit procedures run in reverse order of registration when the process ends.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => RunExitProcs();
        }

        static void RunExitProcs()
        {
            _FinalizeHandler[] Procs;
            lock (ExitProcs) { Procs = ExitProcs.ToArray(); ExitProcs.Clear(); }
            for (int I = Procs.Length - 1; I >= 0; I--)
                try { Procs[I](); } catch (global::System.Exception) { }
        }

        public static void AddExitProc(_FinalizeHandler Proc)
        {
            if (Proc != null) lock (ExitProcs) ExitProcs.Add(Proc);
        }

        public static void bhn(_FinalizeHandler Proc) => AddExitProc(Proc);

        //-- resource strings ------------------------------------------------------------

        /// <summary>
        /// Looks the key up in the resources of the unit's assembly (a resource named after the
        /// unit's namespace); with no such resource, or no entry for the key, the key itself comes
        /// back.
        /// </summary>
        public static string LoadResString(global::System.Type AUnit, string Key)
        {
            if (Key == null) return null;
            string Result = null;
            if (AUnit != null)
            {
                try
                {
                    ResourceManager Manager = GetResourceManager(AUnit);
                    if (Manager != null) Result = Manager.GetString(Key);
                }
                catch (global::System.Exception) { Result = null; }
            }
            return Result ?? Key;
        }

        static ResourceManager GetResourceManager(global::System.Type AUnit)
        {
            string BaseName = AUnit.Namespace ?? AUnit.Name;
            lock (ResourceManagers)
            {
                if (ResourceManagers.TryGetValue(BaseName, out ResourceManager Manager)) return Manager;
                Assembly Asm = AUnit.Assembly;
                if (Array.IndexOf(Asm.GetManifestResourceNames(), BaseName + ".resources") >= 0)
                    Manager = new ResourceManager(BaseName, Asm);
                ResourceManagers[BaseName] = Manager;
                return Manager;
            }
        }

        public static string LoadResourceString(global::System.Type AUnit, string Key) => LoadResString(AUnit, Key);

        public static string bft(global::System.Type AUnit, string Key) => LoadResString(AUnit, Key);

        //-- strings -------------------------------------------------------------------------

        /// <summary>
        /// Ordinal comparison in which null equals the empty string: below zero, zero or above zero.
        /// </summary>
        public static int bgv(string S1, string S2) => string.CompareOrdinal(S1 ?? "", S2 ?? "");

        public static int StringsVcl(string S1, string S2) => bgv(S1, S2);

        /// <summary>
        /// Like bgv; Comparison may ask for another kind of comparison (the optional argument also
        /// lets a call that imports both this unit and SysUtils bind to SysUtils.CompareStr).
        /// </summary>
        public static int CompareStr(string S1, string S2, StringComparison Comparison = StringComparison.Ordinal) => string.Compare(S1 ?? "", S2 ?? "", Comparison);

        /// <summary>
        /// One-based copy that clamps its range: Copy("abcdef", 5, 10) gives "ef".
        /// </summary>
        public static string bha(string S, int Index, int Count)
        {
            int Len = S?.Length ?? 0;
            if (Index < 1) Index = 1;
            if (Index > Len || Count <= 0) return "";
            if (Count > Len - Index + 1) Count = Len - Index + 1;
            return S.Substring(Index - 1, Count);
        }

        /// <summary>
        /// One-based delete; an index outside the string leaves it as it is.
        /// </summary>
        public static void bhb(ref string S, int Index, int Count)
        {
            int Len = S?.Length ?? 0;
            if (Index < 1 || Index > Len || Count <= 0) return;
            if (Count > Len - Index + 1) Count = Len - Index + 1;
            S = S.Remove(Index - 1, Count);
        }

        /// <summary>
        /// One-based insert of Source into S, the position clamped to 1..Length+1.
        /// </summary>
        public static void bhd(string Source, ref string S, int Index)
        {
            if (string.IsNullOrEmpty(Source)) return;
            if (S == null) S = "";
            if (Index < 1) Index = 1;
            if (Index > S.Length + 1) Index = S.Length + 1;
            S = S.Insert(Index - 1, Source);
        }

        /// <summary>
        /// Puts C at the zero-based Index of S, lengthening S with spaces when it is too short.
        /// </summary>
        public static void bhc(ref string S, int Index, char C)
        {
            if (S == null) S = "";
            if (Index < 0) return;
            if (Index >= S.Length) S = S.PadRight(Index + 1);
            char[] Chars = S.ToCharArray();
            Chars[Index] = C;
            S = new string(Chars);
        }

        public static string bhf(char C) => C.ToString();

        public static string CharToStr(char C) => C.ToString();

        public static char UpCase(char C) => (C >= 'a' && C <= 'z') ? (char)(C - 32) : C;

        /// <summary>
        /// One-based position of SubStr in S; 0 when it is absent or either is empty.
        /// </summary>
        public static int Pos(string SubStr, string S)
        {
            if (string.IsNullOrEmpty(SubStr) || string.IsNullOrEmpty(S)) return 0;
            return S.IndexOf(SubStr, StringComparison.Ordinal) + 1;
        }

        public static string StringOfChar(char Ch, int Count) => Count > 0 ? new string(Ch, Count) : "";

        public static byte[] BytesOf(string Value) => AnsiEncoding.GetBytes(Value ?? "");

        public static byte[] BytesOf(char Value) => AnsiEncoding.GetBytes(new[] { Value });

        public static byte[] WideBytesOf(string Value) => Encoding.Unicode.GetBytes(Value ?? "");

        public static byte[] PlatformBytesOf(string Value) => BytesOf(Value);

        public static string StringOf(byte[] Value) => Value == null ? "" : AnsiEncoding.GetString(Value);

        public static string ParamStr(int Index)
        {
            string[] Args = Environment.GetCommandLineArgs();
            if (Index == 0)
            {
                Assembly Entry = Assembly.GetEntryAssembly();
                return Entry != null ? Entry.Location : (Args.Length > 0 ? Args[0] : "");
            }
            return Index > 0 && Index < Args.Length ? Args[Index] : "";
        }

        //-- ANSI and short strings held as byte arrays -----------------------------------------

        /// <summary>
        /// A string as ANSI bytes.
        /// </summary>
        public static byte[] bhh(string S) => BytesOf(S);

        /// <summary>
        /// ANSI bytes as a string.
        /// </summary>
        public static string bhi(byte[] A) => StringOf(A);

        public static string bhj(byte[] A) => StringOf(A);

        /// <summary>
        /// One-based copy out of ANSI bytes, clamped like bha.
        /// </summary>
        public static byte[] bgz(byte[] A, int Index, int Count)
        {
            int Len = A?.Length ?? 0;
            if (Index < 1) Index = 1;
            if (Index > Len || Count <= 0) return new byte[0];
            if (Count > Len - Index + 1) Count = Len - Index + 1;
            byte[] Result = new byte[Count];
            Array.Copy(A, Index - 1, Result, 0, Count);
            return Result;
        }

        /// <summary>
        /// A short string's text: byte 0 holds the length, the characters follow.
        /// </summary>
        public static string bhg(byte[] S)
        {
            if (S == null || S.Length == 0) return "";
            int Len = global::System.Math.Min(S[0], S.Length - 1);
            return AnsiEncoding.GetString(S, 1, Len);
        }

        static void SetShort(ref byte[] Dest, int MaxLen, byte[] Chars, int Start, int Count)
        {
            if (Count > MaxLen) Count = MaxLen;
            if (Count > 255) Count = 255;
            if (Count < 0) Count = 0;
            if (Dest == null || Dest.Length < Count + 1) Dest = new byte[global::System.Math.Max(MaxLen + 1, Count + 1)];
            Dest[0] = (byte)Count;
            if (Count > 0) Array.Copy(Chars, Start, Dest, 1, Count);
        }

        /// <summary>
        /// Short string from ANSI bytes, cut to MaxLen characters.
        /// </summary>
        public static void bhl(ref byte[] Dest, int MaxLen, byte[] A) => SetShort(ref Dest, MaxLen, A ?? new byte[0], 0, A?.Length ?? 0);

        /// <summary>
        /// Short string from a string, cut to MaxLen characters.
        /// </summary>
        public static void bhm(ref byte[] Dest, int MaxLen, string S) => bhl(ref Dest, MaxLen, BytesOf(S));

        /// <summary>
        /// Short string assigned from another, cut to MaxLen characters.
        /// </summary>
        public static void bgw(ref byte[] Dest, byte[] Source, int MaxLen)
        {
            int Len = (Source == null || Source.Length == 0) ? 0 : global::System.Math.Min(Source[0], Source.Length - 1);
            SetShort(ref Dest, MaxLen, Source ?? new byte[1], 1, Len);
        }

        public static void bgx(ref byte[] Dest, byte[] Source) => bgw(ref Dest, Source, 255);

        /// <summary>
        /// Copy(Source, Index, Count) of a short string into Dest, cut to MaxLen characters.
        /// </summary>
        public static void bgy(ref byte[] Dest, int MaxLen, byte[] Source, int Index, int Count)
        {
            int Len = (Source == null || Source.Length == 0) ? 0 : global::System.Math.Min(Source[0], Source.Length - 1);
            if (Index < 1) Index = 1;
            if (Index > Len || Count <= 0) { SetShort(ref Dest, MaxLen, new byte[0], 0, 0); return; }
            if (Count > Len - Index + 1) Count = Len - Index + 1;
            SetShort(ref Dest, MaxLen, Source, Index, Count);
        }

        //-- sets held as byte arrays ----------------------------------------------------------

        /// <summary>
        /// Copies a set of Size bytes (a null source is the empty set).
        /// </summary>
        public static void bgm(ref byte[] Dest, byte[] Source, int Size)
        {
            byte[] Result = new byte[Size];
            if (Source != null) Array.Copy(Source, Result, global::System.Math.Min(Size, Source.Length));
            Dest = Result;
        }

        /// <summary>
        /// Whether the character's ordinal is in a set of Size bytes.
        /// </summary>
        public static bool bgl(byte[] ASet, char C, int Size)
        {
            int N = C;
            if (ASet == null || N >= Size * 8 || (N >> 3) >= ASet.Length) return false;
            return (ASet[N >> 3] & (1 << (N & 7))) != 0;
        }

        /// <summary>
        /// Moves a small set held in an integer between two set types: the bits are re-based from
        /// the source's lowest element to the target's and cut to the target's size in bytes.
        /// </summary>
        public static uint bgj(uint Value, int SourceSize, int SourceLow, int DestSize, int DestLow)
        {
            int Shift = SourceLow - DestLow;
            ulong V = Value;
            V = Shift >= 0 ? V << Shift : V >> -Shift;
            if (DestSize < 4) V &= (1UL << (DestSize * 8)) - 1;
            return (uint)V;
        }

        //-- arrays ------------------------------------------------------------------------------

        /// <summary>
        /// SetLength for a one-dimensional array: a new array of the element type with the kept
        /// elements copied over.
        /// </summary>
        public static Array bgb(Array Source, RuntimeTypeHandle ElementType, int Dimension, int NewLength)
        {
            Array Result = Array.CreateInstance(global::System.Type.GetTypeFromHandle(ElementType), NewLength < 0 ? 0 : NewLength);
            if (Source != null) Array.Copy(Source, Result, global::System.Math.Min(Source.Length, Result.Length));
            return Result;
        }

        //-- numbers -----------------------------------------------------------------------------

        /// <summary>
        /// A double truncated toward zero to a whole number (Trunc; Variants' Trunc relies on it).
        /// </summary>
        public static long bfv(double Value) => (long)global::System.Math.Truncate(Value);

        static bool ValCore(string S, ref int Code, out decimal Value, bool Signed)
        {
            Value = 0;
            string T = (S ?? "").TrimStart(' ');
            int I = 0;
            bool Neg = false;
            if (I < T.Length && (T[I] == '+' || T[I] == '-')) { Neg = T[I] == '-'; I++; }
            bool Hex = false;
            if (I < T.Length && T[I] == '$') { Hex = true; I++; }
            else if (I + 1 < T.Length && T[I] == '0' && (T[I + 1] == 'x' || T[I + 1] == 'X')) { Hex = true; I += 2; }
            int Start = I;
            for (; I < T.Length; I++)
            {
                int D = Hex ? Uri.IsHexDigit(T[I]) ? Convert.ToInt32(T[I].ToString(), 16) : -1 : (T[I] >= '0' && T[I] <= '9' ? T[I] - '0' : -1);
                if (D < 0) break;
                if (Value > 1e20m) { Code = I + 1 + ((S ?? "").Length - T.Length); return false; }
                Value = Value * (Hex ? 16 : 10) + D;
            }
            if (I == Start || I < T.Length) { Code = I + 1 + ((S ?? "").Length - T.Length); return false; }
            if (Neg) Value = -Value;
            if (Neg && !Signed) { Code = 1; return false; }
            Code = 0;
            return true;
        }

        /// <summary>
        /// Val for an integer: Code is 0 on success, else the one-based position of the first bad
        /// character.
        /// </summary>
        public static int bfw(string S, ref int Code)
        {
            if (!ValCore(S, ref Code, out decimal V, true)) return 0;
            // Only hexadecimal text may reach past int.MaxValue (up to $FFFFFFFF), and wraps.
            bool Hex = (S ?? "").IndexOfAny(new[] { '$', 'x', 'X' }) >= 0;
            if (V < int.MinValue || V > (Hex ? uint.MaxValue : int.MaxValue)) { Code = (S ?? "").Length; return 0; }
            return V > int.MaxValue ? unchecked((int)(uint)V) : (int)V;
        }

        public static long bfy(string S, ref int Code)
        {
            if (!ValCore(S, ref Code, out decimal V, true)) return 0;
            bool Hex = (S ?? "").IndexOfAny(new[] { '$', 'x', 'X' }) >= 0;
            if (V < long.MinValue || V > (Hex ? ulong.MaxValue : long.MaxValue)) { Code = (S ?? "").Length; return 0; }
            return V > long.MaxValue ? unchecked((long)(ulong)V) : (long)V;
        }

        public static ulong ValUInt64Cvt(string S, ref int Code, ulong MaxValue)
        {
            if (!ValCore(S, ref Code, out decimal V, false)) return 0;
            if (V > MaxValue) { Code = (S ?? "").Length; return 0; }
            return (ulong)V;
        }

        //-- class references --------------------------------------------------------------------

        public static DelphiClass bgf(object AObject) => AObject == null ? null : DelphiClass.Of(AObject.GetType());

        public static DelphiClass ClassOf(object AObject) => bgf(AObject);

        public static DelphiClass bge(RuntimeTypeHandle AType) => DelphiClass.Of(global::System.Type.GetTypeFromHandle(AType));

        public static DelphiClass ClassOf(RuntimeTypeHandle AType) => bge(AType);

        //-- errors ------------------------------------------------------------------------------

        public static global::System.Exception CreateOverflowError() => new OverflowException();

        public static global::System.Exception CreateRangeError() => new ERangeError();

        public static void SetInOutRes(int Code) { InOutRes = Code; }

        public static void Assert(string Message, string FileName, int LineNumber)
        {
            throw new global::System.Exception(string.Format("{0} ({1}, {2})", Message, FileName, LineNumber));
        }
    }
}
