// Stand-in for midas.dll's data packets (part of MidasEngine.dll). The engine's own binary format, carried in a
// one-dimensional byte SAFEARRAY made through oleaut32.dll: "MDS1", int flags (1 delta, 2 partial), the metadata
// (name; fields: name, type, subtype, units1, units2, attributes, calculated, parent id, and for a nested dataset
// field its own metadata; optional parameters; indexes; properties), the records (id, source id, state, deleted
// flag, record image, original image, then the records of each nested field), and for the dataset and each nested
// one, depth first: next ids, blobs and the change log. Images have the record-buffer layout the fields give.
// StreamDS, AppendData, GetDelta, IDSWriter, files (SaveToFile/LoadFromFile) and Reconcile all use this format.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace MidasEngine
{
	/// <summary>
	/// Write puts out the metadata, then every row with its nested rows inline, then for each
	/// dataset in Tree order its ids, blobs and change log; Read must consume the same order, and
	/// it resolves each log entry to its row by id through the per-dataset map that ReadRows fills,
	/// throwing InvalidDataException when an id has no row.
	/// </summary>
	static class Packets
	{
		[DllImport("oleaut32.dll")] static extern IntPtr SafeArrayCreate(ushort vt, int cDims, int[] rgsabound);
		[DllImport("oleaut32.dll")] static extern int SafeArrayGetUBound(IntPtr psa, int nDim, out int lUbound);
		[DllImport("oleaut32.dll")] static extern int SafeArrayAccessData(IntPtr psa, out IntPtr pvData);
		[DllImport("oleaut32.dll")] static extern int SafeArrayUnaccessData(IntPtr psa);

		static readonly byte[] Magic = { (byte)'M', (byte)'D', (byte)'S', (byte)'1' };

		public static IntPtr ToSafeArray(byte[] data)
		{
			IntPtr psa = SafeArrayCreate(17, 1, new[] { data.Length });
			if (psa == IntPtr.Zero || SafeArrayAccessData(psa, out IntPtr p) != 0) return IntPtr.Zero;
			Marshal.Copy(data, 0, p, data.Length);
			SafeArrayUnaccessData(psa);
			return psa;
		}

		public static byte[] FromSafeArray(IntPtr psa)
		{
			if (psa == IntPtr.Zero || SafeArrayGetUBound(psa, 1, out int ub) != 0 || SafeArrayAccessData(psa, out IntPtr p) != 0)
				throw new InvalidDataException();
			try { return Rec.Read(p, ub + 1); }
			finally { SafeArrayUnaccessData(psa); }
		}

		static IEnumerable<DSBase> Tree(DSBase b) => new[] { b }.Concat(b.NestedBases().SelectMany(Tree));

		public static byte[] Write(DSBase b)
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(Magic);
			w.Write((b.IsDelta ? 1 : 0) | (b.Partial ? 2 : 0));
			WriteMeta(w, b);
			WriteRows(w, b, b.Rows);
			foreach (DSBase x in Tree(b))
			{
				w.Write(x.NextId);
				w.Write(x.NextBlob);
				w.Write(x.Blobs.Count);
				foreach (KeyValuePair<int, byte[]> kv in x.Blobs)
				{
					w.Write(kv.Key);
					w.Write(x.Unfetched.TryGetValue(kv.Key, out int size) ? size : -1);
					Bytes(w, kv.Value);
				}
				w.Write(x.Log.Count);
				foreach (LogEntry e in x.Log)
				{
					w.Write(e.Kind);
					w.Write(e.Row.Id);
					w.Write(e.PrevAttr);
					Bytes(w, e.Before);
					Bytes(w, e.PrevOrig);
				}
			}
			return ms.ToArray();
		}

		static void Bytes(BinaryWriter w, byte[] b)
		{
			w.Write(b == null ? -1 : b.Length);
			if (b != null) w.Write(b);
		}

		static byte[] Bytes(BinaryReader r)
		{
			int n = r.ReadInt32();
			return n < 0 ? null : r.ReadBytes(n);
		}

		static void WriteMeta(BinaryWriter w, DSBase b)
		{
			w.Write(b.Name ?? "");
			w.Write(b.Fields.Count);
			foreach (Fld f in b.Fields)
			{
				w.Write(f.Name ?? "");
				w.Write(f.Type); w.Write(f.SubType); w.Write(f.Units1); w.Write(f.Units2); w.Write(f.Attr);
				w.Write(f.Calc); w.Write(f.ParentId);
				if (f.Nested != null) WriteMeta(w, f.Nested);
			}
			w.Write(b.Params.Count);
			foreach (Param p in b.Params)
			{
				w.Write(p.Fld); w.Write(p.Name); w.Write(p.Type); Bytes(w, p.Value);
			}
			w.Write(b.Indexes.Count - 1);
			foreach (Idx x in b.Indexes.Skip(1))
			{
				w.Write(x.Name); w.Write(x.F.Length); w.Write(x.Unique);
				for (int i = 0; i < x.F.Length; i++) { w.Write(x.F[i]); w.Write(x.Desc[i]); w.Write(x.NoCase[i]); }
			}
			w.Write(b.LogChanges); w.Write(b.ReadOnly); w.Write(b.MdSemantics);
		}

		static DSBase ReadMeta(BinaryReader r)
		{
			var b = new DSBase { Name = r.ReadString() };
			int n = r.ReadInt32();
			var fields = new List<Fld>();
			for (int i = 0; i < n; i++)
			{
				var f = new Fld { Name = r.ReadString(), Type = r.ReadInt32(), SubType = r.ReadInt32(), Units1 = r.ReadInt32(),
					Units2 = r.ReadInt32(), Attr = r.ReadInt32(), Calc = r.ReadBoolean(), ParentId = r.ReadInt32() };
				if (f.Type == T.TABLE) f.Nested = ReadMeta(r);
				fields.Add(f);
			}
			b.Adopt(fields);
			n = r.ReadInt32();
			for (int i = 0; i < n; i++) b.Params.Add(new Param { Fld = r.ReadInt32(), Name = r.ReadString(), Type = r.ReadUInt32(), Value = Bytes(r) });
			n = r.ReadInt32();
			for (int i = 0; i < n; i++)
			{
				var x = new Idx { Name = r.ReadString() };
				int k = r.ReadInt32();
				x.Unique = r.ReadBoolean();
				x.F = new int[k]; x.Desc = new bool[k]; x.NoCase = new bool[k];
				for (int j = 0; j < k; j++) { x.F[j] = r.ReadInt32(); x.Desc[j] = r.ReadBoolean(); x.NoCase[j] = r.ReadBoolean(); }
				b.Indexes.Add(x);
			}
			b.LogChanges = r.ReadBoolean(); b.ReadOnly = r.ReadBoolean(); b.MdSemantics = r.ReadUInt32();
			return b;
		}

		static void WriteRows(BinaryWriter w, DSBase b, List<Row> rows)
		{
			w.Write(rows.Count);
			foreach (Row x in rows)
			{
				w.Write(x.Id); w.Write(x.SrcId); w.Write(x.Attr); w.Write(x.Dead);
				w.Write(x.Data);
				Bytes(w, x.Orig);
				for (int i = 0; i < b.Fields.Count; i++)
					if (b.Fields[i].Nested != null) WriteRows(w, b.Fields[i].Nested, x.Det[i] ?? new List<Row>());
			}
		}

		static void ReadRows(BinaryReader r, DSBase b, List<Row> rows, Dictionary<DSBase, Dictionary<int, Row>> ids)
		{
			int n = r.ReadInt32();
			if (!ids.TryGetValue(b, out Dictionary<int, Row> map)) ids[b] = map = new Dictionary<int, Row>();
			for (int k = 0; k < n; k++)
			{
				Row x = b.NewRow(null);
				x.Id = r.ReadInt32(); x.SrcId = r.ReadInt32(); x.Attr = r.ReadByte(); x.Dead = r.ReadBoolean();
				x.Data = r.ReadBytes(b.RecSize);
				x.Orig = Bytes(r);
				if (x.Data.Length != b.RecSize) throw new InvalidDataException();
				for (int i = 0; i < b.Fields.Count; i++)
					if (b.Fields[i].Nested != null) ReadRows(r, b.Fields[i].Nested, x.Det[i], ids);
				map[x.Id] = x;
				rows.Add(x);
			}
		}

		public static DSBase Read(byte[] data)
		{
			var r = new BinaryReader(new MemoryStream(data));
			if (!r.ReadBytes(4).SequenceEqual(Magic)) throw new InvalidDataException();
			int flags = r.ReadInt32();
			DSBase b = ReadMeta(r);
			b.IsDelta = (flags & 1) != 0;
			b.Partial = (flags & 2) != 0;
			var ids = new Dictionary<DSBase, Dictionary<int, Row>>();
			ReadRows(r, b, b.Rows, ids);
			foreach (DSBase x in Tree(b))
			{
				if (b.IsDelta) x.MarkDelta();
				x.NextId = r.ReadInt32();
				x.NextBlob = r.ReadInt32();
				int n = r.ReadInt32();
				for (int i = 0; i < n; i++)
				{
					int id = r.ReadInt32(), size = r.ReadInt32();
					x.Blobs[id] = Bytes(r);
					if (size >= 0) x.Unfetched[id] = size;
				}
				n = r.ReadInt32();
				ids.TryGetValue(x, out Dictionary<int, Row> map);
				for (int i = 0; i < n; i++)
				{
					var e = new LogEntry { Kind = r.ReadByte() };
					int rowId = r.ReadInt32();
					e.PrevAttr = r.ReadByte();
					e.Before = Bytes(r);
					e.PrevOrig = Bytes(r);
					if (map == null || !map.TryGetValue(rowId, out e.Row)) throw new InvalidDataException();
					x.Log.Add(e);
				}
			}
			return b;
		}

		/// <summary>Takes over everything a packet read into a fresh dataset holds.</summary>
		public static void Adopt(DSBase t, DSBase p)
		{
			t.Name = p.Name;
			t.Adopt(p.Fields);
			t.Params = p.Params; t.Indexes = p.Indexes; t.Rows = p.Rows; t.Log = p.Log; t.Blobs = p.Blobs; t.Unfetched = p.Unfetched;
			t.NextId = p.NextId; t.NextBlob = p.NextBlob; t.IsDelta = p.IsDelta; t.LogChanges = p.LogChanges; t.ReadOnly = p.ReadOnly;
			t.MdSemantics = p.MdSemantics;
			t.Version++;
		}
	}
}
