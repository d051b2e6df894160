using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.Classes
{
    /// <summary>
    /// The Classes unit's routines: the registry of streamable classes, hex conversion, collection
    /// comparison and the application's exception hook.
    /// </summary>
    public partial class Unit
    {
        /// <summary>
        /// Mode for TFileStream: create the file (or empty it when it exists).
        /// </summary>
        public const ushort fmCreate = 0xFFFF;

        /// <summary>
        /// Set by the application object; components that catch an exception they cannot report
        /// themselves hand it on here.
        /// </summary>
        public static TNotifyEvent ApplicationHandleException;

        static readonly Dictionary<string, DelphiClass> ClassRegistry = new Dictionary<string, DelphiClass>(StringComparer.OrdinalIgnoreCase);

        static Unit()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysUtils.Unit).TypeHandle);
        }

        //-- class registry ------------------------------------------------------------------------

        /// <summary>
        /// Makes a class known by name to the component reader.
        /// </summary>
        public static void RegisterClass(DelphiClass AClass)
        {
            if (AClass == null) return;
            lock (ClassRegistry) ClassRegistry[AClass.InstanceType.Name] = AClass;
        }

        public static void RegisterClasses(DelphiClass[] AClasses)
        {
            if (AClasses != null) foreach (DelphiClass C in AClasses) RegisterClass(C);
        }

        /// <summary>
        /// A registered class by name; else a component or persistent class of that name in the
        /// loaded Elrevia assemblies and the program's own; null when there is none.
        /// </summary>
        public static DelphiClass GetClass(string AClassName)
        {
            if (string.IsNullOrEmpty(AClassName)) return null;
            lock (ClassRegistry)
                if (ClassRegistry.TryGetValue(AClassName, out DelphiClass Found)) return Found;
            int Dot = AClassName.LastIndexOf('.');
            string Short = Dot >= 0 ? AClassName.Substring(Dot + 1) : AClassName;
            foreach (Assembly Asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (Asm.IsDynamic || Asm.GlobalAssemblyCache) continue;
                Type[] Types;
                try { Types = Asm.GetTypes(); } catch (ReflectionTypeLoadException E) { Types = E.Types; }
                foreach (Type T in Types)
                    if (T != null && !T.IsAbstract && typeof(MarshalByRefObject).IsAssignableFrom(T)
                        && (string.Equals(T.Name, Short, StringComparison.OrdinalIgnoreCase) || string.Equals(T.FullName, AClassName, StringComparison.OrdinalIgnoreCase)))
                    {
                        DelphiClass Result = DelphiClass.Of(T);
                        RegisterClass(Result);
                        return Result;
                    }
            }
            return null;
        }

        public static DelphiClass FindClass(string AClassName)
        {
            DelphiClass Result = GetClass(AClassName);
            if (Result == null)
                throw new EFilerError(SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SClassNotFound), new object[] { AClassName }));
            return Result;
        }

        //-- hex -------------------------------------------------------------------------------------

        const string HexDigits = "0123456789ABCDEF";

        /// <summary>
        /// Writes BufSize bytes of Buffer (from Index) as two hex digits each into Text (from
        /// TextIndex); Text grows when it is too short.
        /// </summary>
        public static void BinToHex(byte[] Buffer, int Index, ref byte[] Text, int TextIndex, int BufSize)
        {
            if (Text == null || Text.Length < TextIndex + BufSize * 2) Array.Resize(ref Text, TextIndex + BufSize * 2);
            for (int I = 0; I < BufSize; I++)
            {
                byte B = Buffer[Index + I];
                Text[TextIndex + I * 2] = (byte)HexDigits[B >> 4];
                Text[TextIndex + I * 2 + 1] = (byte)HexDigits[B & 15];
            }
        }

        static int HexValue(byte C)
        {
            if (C >= '0' && C <= '9') return C - '0';
            if (C >= 'A' && C <= 'F') return C - 'A' + 10;
            if (C >= 'a' && C <= 'f') return C - 'a' + 10;
            return -1;
        }

        /// <summary>
        /// Reads pairs of hex digits from Text into Buffer; stops at the first character that is no
        /// hex digit and gives the number of bytes written.
        /// </summary>
        public static int HexToBin(byte[] Text, int TextIndex, byte[] Buffer, int Index, int BufSize)
        {
            int I = 0;
            for (; I < BufSize; I++)
            {
                int P = TextIndex + I * 2;
                if (Text == null || P + 1 >= Text.Length) break;
                int Hi = HexValue(Text[P]), Lo = HexValue(Text[P + 1]);
                if (Hi < 0 || Lo < 0) break;
                Buffer[Index + I] = (byte)((Hi << 4) + Lo);
            }
            return I;
        }

        //-- collections -----------------------------------------------------------------------------

        /// <summary>
        /// Whether two collections stream to the same bytes (each written with its owner as the
        /// root).
        /// </summary>
        public static bool CollectionsEqual(TCollection C1, TCollection C2, Component Owner1, Component Owner2)
        {
            if (C1 == C2) return true;
            if (C1 == null || C2 == null || TObjectHelper.ClassType(C1) != TObjectHelper.ClassType(C2) || C1.Count != C2.Count) return false;
            return StreamCollection(C1, Owner1).SequenceEqualTo(StreamCollection(C2, Owner2));
        }

        static byte[] StreamCollection(TCollection C, Component Owner)
        {
            TMemoryStream S = new TMemoryStream();
            try
            {
                TWriter W = new TWriter(S, 1024);
                try
                {
                    W.Root = Owner;
                    W.LookupRoot = Owner;
                    W.WriteCollection(C);
                }
                finally { W.Free(); }
                byte[] Result = new byte[S.Size];
                Array.Copy(S.Memory, Result, Result.Length);
                return Result;
            }
            finally { S.Free(); }
        }

        //-- identifiers -----------------------------------------------------------------------------

        /// <summary>
        /// A Pascal identifier: a letter or underscore, then letters, digits or underscores.
        /// </summary>
        internal static bool IsValidIdent(string Ident)
        {
            if (string.IsNullOrEmpty(Ident)) return false;
            for (int I = 0; I < Ident.Length; I++)
            {
                char C = Ident[I];
                bool Ok = C == '_' || (C >= 'A' && C <= 'Z') || (C >= 'a' && C <= 'z') || (I > 0 && C >= '0' && C <= '9');
                if (!Ok) return false;
            }
            return true;
        }
    }

    internal static class ByteArrayCompare
    {
        public static bool SequenceEqualTo(this byte[] A, byte[] B)
        {
            if (A.Length != B.Length) return false;
            for (int I = 0; I < A.Length; I++) if (A[I] != B[I]) return false;
            return true;
        }
    }
}
