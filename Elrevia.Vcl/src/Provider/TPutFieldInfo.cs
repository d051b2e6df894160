using System;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.Provider
{
    /// <summary>
    /// One column as TDataPacketWriter writes it: the field (null for a detail dataset), its
    /// dataset and field number, the size of the last value, and the descriptors of its children.
    /// </summary>
    public struct TPutFieldInfo
    {
        public int FieldNo;
        public TField Field;
        public TDataSet DataSet;
        public int Size;
        public bool IsDetail;
        public bool Opened;
        public Array FieldInfos;
        public int LocalFieldIndex;
    }

    /// <summary>The constraint attribute names and type word, as DBClient reads them back.</summary>
    internal static class ConstraintAttrs
    {
        internal static readonly string[] TypeStr = global::System.Enum.GetNames(typeof(Elrevia.Vcl.DBClient.TConstraintType));
        internal const int Attr = (9 << 16) | 0x400000;
    }

    /// <summary>Writes field properties into the FIELDPROPS attribute; TPropReader reads them back.</summary>
    internal class TPropWriter : Elrevia.Vcl.Classes.TWriter
    {
        public TPropWriter(Elrevia.Vcl.Classes.TStream Stream, int BufSize) : base(Stream, BufSize) { }
        protected internal new void WriteProperty(MarshalByRefObject Instance, System.Reflection.MemberInfo PropInfo)
        {
            base.WriteProperty(Instance, PropInfo);
        }
    }
}
