// Stand-in for midas.dll's packet writer (IDSWriter, part of MidasEngine.dll): turns the provider's sequential
// column descriptors, attributes and field values into a dataset and hands it out as a data packet.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Elrevia.Vcl.DSIntf;

namespace MidasEngine
{
	/// <summary>
	/// Builds a dataset from a sequential stream of calls: column descriptors and attributes first,
	/// then field values. A TABLE column opens a nested Level, whose columns follow until a dataset
	/// attribute with an empty name closes it. Values then fill rows column by column, and a value
	/// of -1 in a TABLE field steps into that row's nested rows until EndOfNestedRows. Start lays
	/// out each level's fields once, before the first value or packet, and GetDataPacket writes the
	/// top dataset as a packet.
	/// </summary>
	[ComVisible(true)]
	public sealed class DSWriter : IDSWriter
	{
		sealed class Level
		{
			public DSBase B = new DSBase();
			public List<Fld> Fields = new List<Fld>();
			public Level Parent;
			public List<Row> Target;
			public Row Row;
			public int Col = -1;
		}

		Level top = new Level(), meta, data;
		bool laidOut;
		int xmlMode;

		static string AttrText(byte[] v, uint type)
		{
			if (v == null) return "";
			int skip = ((type >> 16) & 63) == 11 && v.Length >= 4 ? 4 : 0;
			return T.Ansi.GetString(v, skip, v.Length - skip).Trim(Enumerable.Range(0, 32).Select(c => (char)c).ToArray());
		}

		static int AttrInt(byte[] v) =>
			v == null ? 0 : v.Length >= 4 ? BitConverter.ToInt32(v, 0) : v.Length >= 2 ? BitConverter.ToInt16(v, 0) : v.Length == 1 ? v[0] : 0;

		void LayOut(Level l)
		{
			foreach (Fld f in l.Fields.Where(f => f.Nested != null)) LayOut(Levels[f.Nested]);
			l.B.Adopt(l.Fields);
		}

		readonly Dictionary<DSBase, Level> Levels = new Dictionary<DSBase, Level>();

		void Start()
		{
			if (!laidOut) { LayOut(top); laidOut = true; }
			if (data == null) { data = top; top.Target = top.B.Rows; top.Col = -1; }
		}

		public ushort Init_Sequential(uint Flags, ushort iFields)
		{
			top = new Level();
			Levels.Clear();
			Levels[top.B] = top;
			meta = top;
			data = null;
			laidOut = false;
			return 0;
		}

		public ushort AddColumnDesc(ref TDSDataPacketFldDesc FldDes)
		{
			if (meta == null || laidOut) return DBIErrorConsts.DBIERR_NOTSUPPORTED;
			int ft = FldDes.iFieldType, pt = (ft >> 16) & 63, low = ft & 0xFFFF;
			var f = new Fld { Name = FldDes.szFieldName ?? "", Attr = FldDes.iAttributes };
			switch (pt)
			{
				case 1: f.Type = low == 2 ? T.INT16 : low == 8 ? T.INT64 : T.INT32; break;
				case 3: f.Type = T.BOOL; break;
				case 4: f.Type = T.FLOAT; break;
				case 5: f.Type = T.BCD; f.Units1 = 32; break;
				case 6: f.Type = T.DATE; break;
				case 7: f.Type = T.TIME; break;
				case 8: f.Type = T.DATETIME; break;
				case 9: f.Type = T.ZSTRING; break;
				case 10: f.Type = T.WIDE; break;
				case 11:
					if ((ft & 0x400000) == 0) { f.Type = T.BYTES; f.Units1 = low; }
					else if (low == 4) { f.Type = T.BLOB; f.SubType = 23; }
					else { f.Type = T.VARBYTES; f.SubType = 23; }
					break;
				case 12: f.Type = T.ADT; f.Units1 = low; break;
				case 13: f.Type = T.ARRAY; f.Units2 = low; break;
				case 14: f.Type = T.TABLE; break;
				case 17: f.Type = T.SQLTS; break;
				case 18: f.Type = T.FMTBCD; f.Units1 = 32; break;
				default: return DBIErrorConsts.DBIERR_INVALIDPARAM;
			}
			meta.Fields.Add(f);
			if (f.Type == T.TABLE)
			{
				var l = new Level { Parent = meta };
				l.B.Name = f.Name;
				f.Nested = l.B;
				Levels[l.B] = l;
				meta = l;
			}
			return 0;
		}

		public ushort AddAttribute(TPcktAttrArea Area, IntPtr pszAttr, uint iType, uint iLen, IntPtr pValue)
		{
			if (meta == null) return DBIErrorConsts.DBIERR_NOTSUPPORTED;
			string name = DSBase.Ansi(pszAttr);
			if (Area == TPcktAttrArea.pcktAttrArea && name == "")
			{
				if (meta.Parent != null) meta = meta.Parent;
				return 0;
			}
			byte[] v = Rec.Read(pValue, (int)iLen);
			if (Area == TPcktAttrArea.pcktAttrArea)
			{
				if (name == "READONLY") meta.B.ReadOnly = AttrInt(v) != 0;
				else if (name == "MD_SEMANTICS") meta.B.MdSemantics = (uint)AttrInt(v);
				meta.B.Params.Add(new Param { Fld = 0, Name = name, Type = iType, Value = v });
				return 0;
			}
			// a field attribute belongs to the column added last; right after a nested dataset's column that is the
			// column in the level above
			Level owner = meta.Fields.Count == 0 && meta.Parent != null ? meta.Parent : meta;
			Fld f = owner.Fields.LastOrDefault();
			if (f == null) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			switch (name)
			{
				case "WIDTH": f.Units1 = f.Type == T.WIDE ? AttrInt(v) * 2 : AttrInt(v); break;
				case "DECIMALS": f.Units2 = AttrInt(v); break;
				case "SUBTYPE":
					string s = AttrText(v, iType);
					int sub = Array.IndexOf(SubTypeNames, s);
					if (sub >= 0) f.SubType = SubTypeCodes[sub];
					if (s == "Money" && f.Type == T.FLOAT) f.SubType = T.ST_MONEY;
					break;
			}
			owner.B.Params.Add(new Param { Fld = owner.Fields.Count, Name = name, Type = iType, Value = v });
			return 0;
		}

		static readonly string[] SubTypeNames = { "Text", "Binary", "Formatted", "Ole", "Graphics", "dBASEOle", "TypedBinary", "HBinary", "HMemo", "FixedChar", "Autoinc", "Guid", "Reference" };
		static readonly int[] SubTypeCodes = { 22, 23, 24, 25, 26, 27, 28, 34, 33, 31, 29, 38, 70 };

		public ushort PutField(TPcktFldStatus eFldStatus, uint iLen, IntPtr pSrc)
		{
			if (meta == null) return DBIErrorConsts.DBIERR_NOTSUPPORTED;
			Start();
			Level l = data;
			if (l.Col < 0)
			{
				l.Row = l.B.NewRow(l.B.NewImage());
				l.Row.Attr = eFldStatus == TPcktFldStatus.fldIsChanged && iLen >= 1 && pSrc != IntPtr.Zero ? Marshal.ReadByte(pSrc) : (byte)0;
				l.Target.Add(l.Row);
				l.Col = l.B.Fields.Count == 0 ? -1 : 0;
				return 0;
			}
			Fld f = l.B.Fields[l.Col];
			byte[] img = l.Row.Data;
			if (eFldStatus == TPcktFldStatus.fldIsNull) img[f.NullOfs] = 1;
			else
			{
				img[f.NullOfs] = 0;
				int n = (int)(iLen & 0x7FFFFFFF);
				switch (f.Type)
				{
					case T.TABLE:
						if (n >= 4 && Marshal.ReadInt32(pSrc) == -1)
						{
							var nested = Levels[f.Nested];
							nested.Target = l.Row.Det[l.Col];
							nested.Col = -1;
							data = nested;
							return 0;
						}
						break;
					case T.BLOB:
						if ((iLen & 0x80000000) != 0)
						{
							int id = l.B.AddBlob(new byte[0]);
							l.B.Unfetched[id] = Marshal.ReadInt32(pSrc);
							Rec.SetI32(img, f.Ofs, id);
						}
						else Rec.SetI32(img, f.Ofs, l.B.AddBlob(Rec.Read(pSrc, n)));
						break;
					case T.WIDE: case T.VARBYTES:
						n = Math.Min(n, f.Len - 2);
						Array.Copy(BitConverter.GetBytes((ushort)n), 0, img, f.Ofs, 2);
						if (n > 0) Marshal.Copy(pSrc, img, f.Ofs + 2, n);
						break;
					case T.ZSTRING:
						n = Math.Min(n, f.Len - 1);
						if (n > 0) Marshal.Copy(pSrc, img, f.Ofs, n);
						break;
					default:
						n = Math.Min(n, f.Len);
						if (n > 0 && pSrc != IntPtr.Zero) Marshal.Copy(pSrc, img, f.Ofs, n);
						break;
				}
			}
			Next(l);
			return 0;
		}

		static void Next(Level l)
		{
			if (++l.Col >= l.B.Fields.Count) l.Col = -1;
		}

		public ushort EndOfNestedRows()
		{
			if (data?.Parent == null) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			data = data.Parent;
			Next(data);
			return 0;
		}

		public ushort GetDataPacket(ref IntPtr ppPacket)
		{
			if (meta == null) return DBIErrorConsts.DBIERR_NOTSUPPORTED;
			Start();
			ppPacket = Packets.ToSafeArray(Packets.Write(top.B));
			return ppPacket == IntPtr.Zero ? DBIErrorConsts.DBIERR_INVALIDPARAM : (ushort)0;
		}

		public ushort Reset()
		{
			if (meta == null) return DBIErrorConsts.DBIERR_NOTSUPPORTED;
			Start();
			top.B.Rows.Clear();
			foreach (Level l in Levels.Values) { l.B.Blobs.Clear(); l.B.Unfetched.Clear(); }
			data = top;
			top.Col = -1;
			return 0;
		}

		/// <summary>
		/// The mode is stored, but nothing reads it, so packets are always written the same way; in
		/// midas.dll it switches the writer to XML output.
		/// </summary>
		public ushort SetXMLMode(int iMode)
		{
			xmlMode = iMode;
			return 0;
		}
	}
}
