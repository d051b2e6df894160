using System;
using System.Runtime.InteropServices;
using Elrevia.Vcl.DSIntf;

namespace Elrevia.Vcl.Provider
{
    /// <summary>
    /// Base of TDataPacketWriter: holds the engine's packet writer, turns its status codes into
    /// EDSWriter and writes named attributes (encoded as TCustomClientDataSet.SetOptionalParam
    /// encodes its optional parameters).
    /// </summary>
    public class TCustomPacketWriter : IDisposable
    {
        protected internal IDSWriter FIDSWriter;
        protected internal bool Disposed_;

        public TCustomPacketWriter() { }

        protected internal void Check(ushort Status)
        {
            if (Status != 0)
                throw new EDSWriter(Status.ToString("X4"), Status);
        }

        /// <summary>
        /// Writes one attribute into the given area. Byte arrays go out with a 4-byte length
        /// prefix, strings as bytes plus a trailing zero, other scalars through
        /// WriteVariantToPointer. Null, empty and other variant arrays write nothing.
        /// </summary>
        protected internal void AddAttribute(TPcktAttrArea Area, string ParamName, object Value, bool IncludeInDelta)
        {
            if (Value == null || Value is DBNull || Elrevia.Vcl.Variants.Unit.VarIsNull(Value) || Elrevia.Vcl.Variants.Unit.VarIsClear(Value))
                return;
            int VType = Elrevia.Vcl.Variants.Unit.VarType(Value);
            uint Dt = (uint)Elrevia.Vcl.DBClient.Unit.ParamTypeFromVarType(VType & 4095);
            uint Len = (uint)Elrevia.Vcl.DBClient.Unit.ParamLenFromVarType(VType & 4095);
            IntPtr P = IntPtr.Zero;
            if (Value is byte[] Bytes)
            {
                Dt = 11;
                Len = (uint)Bytes.Length + 4;
                P = Marshal.AllocHGlobal((int)Len);
                Marshal.WriteInt32(P, Bytes.Length);
                Marshal.Copy(Bytes, 0, P + 4, Bytes.Length);
            }
            else if (Value is string S)
            {
                byte[] Temp = Elrevia.Delphi.System.Unit.BytesOf(S + "\0");
                Len = (uint)Temp.Length;
                P = Marshal.AllocHGlobal((int)Len);
                Marshal.Copy(Temp, 0, P, (int)Len);
            }
            else if (Value is Array)
                return;
            else
            {
                if (Len == 0) return;
                P = Marshal.AllocHGlobal((int)Len);
                if (!Elrevia.Vcl.DBClient.Unit.WriteVariantToPointer(Value, VType & 4095, P))
                {
                    Marshal.FreeHGlobal(P);
                    return;
                }
            }
            IntPtr Name = Marshal.StringToHGlobalAnsi(ParamName);
            try
            {
                uint AttrType = Dt << 16 | Len;
                if (IncludeInDelta) AttrType |= 0x80000000;
                Check(FIDSWriter.AddAttribute(Area, Name, AttrType, Len, P));
            }
            finally
            {
                Marshal.FreeHGlobal(Name);
                Marshal.FreeHGlobal(P);
            }
        }

        protected internal static object IntToOleVariant(int Value) => Value;
        protected internal static object DoubleToOleVariant(double Value) => Value;
        protected internal static object CurrToOleVariant(Elrevia.Delphi.System.Currency Value) => Value;
        protected internal static object FMTBcdToOleVariant(object Value) => Value;
        /// <summary>A bound of a TFMTBCDField is kept as its text.</summary>
        protected internal static object VarFMTBcdCreate(string Value, ushort Precision, ushort Scale) => Value;
        /// <summary>Stores into a variant array, converting to its element type (VarArrayCreate(.., 2) makes 16-bit items).</summary>
        protected internal static void SetItem(object VarArray, int[] Indices, object Value)
        {
            Type T = ((Array)VarArray).GetType().GetElementType();
            ((Array)VarArray).SetValue(T == typeof(object) || Value == null ? Value : Convert.ChangeType(Value, T), Indices);
        }

        public virtual void Dispose()
        {
            if (!Disposed_)
            {
                FIDSWriter = null;
                Disposed_ = true;
            }
        }

        public void Free() { Elrevia.Delphi.System.TObjectHelper.Free(this); }

        [ComVisible(false)]
        [CLSCompliant(false)]
        public class PacketWriterClass : Elrevia.Delphi.System.DelphiClass
        {
            public static PacketWriterClass Instance;
            public PacketWriterClass() { FInstanceTypeHandle = typeof(TCustomPacketWriter).TypeHandle; }
            static PacketWriterClass() { Instance = new PacketWriterClass(); }
            public virtual object CreateInstance() => new TCustomPacketWriter();
        }
    }
}
