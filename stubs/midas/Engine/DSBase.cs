// Stand-in for midas.dll's dataset object (IDSBase, part of MidasEngine.dll): the fields and records of one dataset,
// its change log with the originals of changed records, its indexes, optional parameters and blobs. A nested
// dataset keeps its records in the records of its parent (Row.Det) and shows those of the parent's current record.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.DSIntf;

namespace MidasEngine
{
	[ComVisible(true)]
	public sealed class DSBase : IDSBase
	{
		internal List<Fld> Fields = new List<Fld>();
		internal int RecSize;
		internal string Name = "";
		internal List<Row> Rows = new List<Row>();
		internal DSBase Parent;
		internal int ParentField;
		internal Row ActiveRow;
		internal List<LogEntry> Log = new List<LogEntry>();
		internal Dictionary<int, byte[]> Blobs = new Dictionary<int, byte[]>();
		internal Dictionary<int, int> Unfetched = new Dictionary<int, int>();
		internal List<Idx> Indexes = new List<Idx> { new Idx { Name = "DEFAULT_ORDER" } };
		internal List<Param> Params = new List<Param>();
		internal bool LogChanges = true, ReadOnly, IsDelta, Partial, AutoIncDisabled, ConstraintsDisabled, DontInclMetaData, DataChanged;
		internal uint XmlMode, MdSemantics;
		internal int Version, NextId = 1, NextBlob = 1;
		readonly List<WeakReference<DSCursor>> cursors = new List<WeakReference<DSCursor>>();
		internal pfDSCalcField CalcField;
		internal uint CalcData;

		/// <summary>Places the fields in the record buffer: the values one after another, then one status byte each.</summary>
		internal void Layout()
		{
			int ofs = 0;
			for (int i = 0; i < Fields.Count; i++)
			{
				Fld f = Fields[i];
				f.Id = i + 1;
				f.Len = Fld.LenOf(f.Type, f.Units1);
				f.Ofs = ofs;
				ofs += f.Len;
			}
			foreach (Fld f in Fields) f.NullOfs = ofs++;
			RecSize = ofs;
		}

		internal byte[] NewImage()
		{
			var r = new byte[RecSize];
			foreach (Fld f in Fields) r[f.NullOfs] = 1;
			return r;
		}

		internal Row NewRow(byte[] data)
		{
			var row = new Row { Id = NextId++, Data = data, Det = new List<Row>[Fields.Count] };
			for (int i = 0; i < Fields.Count; i++) if (Fields[i].Nested != null) row.Det[i] = new List<Row>();
			return row;
		}

		/// <summary>The records this dataset shows now: its own, or for a nested dataset those of the parent's current
		/// record (none when the parent has no current record).</summary>
		internal List<Row> List()
		{
			if (Parent == null) return Rows;
			Row p = Parent.ActiveRow;
			return p == null || p.Dead ? null : p.Det[ParentField];
		}

		internal IEnumerable<List<Row>> AllLists()
		{
			if (Parent == null) { yield return Rows; yield break; }
			foreach (List<Row> pl in Parent.AllLists())
				foreach (Row p in pl) yield return p.Det[ParentField];
		}

		internal IEnumerable<DSBase> NestedBases() => Fields.Where(f => f.Nested != null).Select(f => f.Nested);

		internal byte[] BlobData(int id) => Blobs.TryGetValue(id, out byte[] d) ? d : null;

		internal int AddBlob(byte[] data)
		{
			Blobs[NextBlob] = data;
			return NextBlob++;
		}

		internal void Changed()
		{
			Version++;
			DataChanged = true;
		}

		internal ushort CalcFields(byte[] img)
		{
			if (CalcField == null || !Fields.Any(f => f.Calc)) return 0;
			IntPtr p = Marshal.AllocHGlobal(RecSize);
			try
			{
				Rec.Write(img, p);
				CalcField((int)CalcData, p);
				Marshal.Copy(p, img, 0, RecSize);
			}
			finally { Marshal.FreeHGlobal(p); }
			return 0;
		}

		/// <summary>A record breaks a unique index when another live record has the same key.</summary>
		internal bool KeyViolation(List<Row> list, byte[] img, Row self)
		{
			foreach (Idx x in Indexes)
				if (x.Unique && x.F.Length > 0)
					foreach (Row r in list)
						if (r != self && !r.Dead && (r.Attr & 2) == 0 && Rec.CompareKey(this, x, x.F.Length, r.Data, img) == 0) return true;
			return false;
		}

		internal void AutoInc(List<Row> list, byte[] img)
		{
			if (AutoIncDisabled) return;
			foreach (Fld f in Fields)
				if (f.Type == T.INT32 && f.SubType == T.ST_AUTOINC && img[f.NullOfs] != 0)
				{
					int max = 0;
					foreach (List<Row> l in AllLists())
						foreach (Row r in l) if (r.Data[f.NullOfs] == 0) max = Math.Max(max, Rec.I32(r.Data, f.Ofs));
					Rec.SetI32(img, f.Ofs, max + 1);
					img[f.NullOfs] = 0;
				}
		}

		internal void Undo(LogEntry e)
		{
			switch (e.Kind)
			{
				case LogEntry.Insert: e.Row.Dead = true; break;
				case LogEntry.Modify: e.Row.Data = e.Before; e.Row.Attr = e.PrevAttr; e.Row.Orig = e.PrevOrig; break;
				case LogEntry.Delete: e.Row.Attr = e.PrevAttr; e.Row.Dead = false; break;
			}
			Changed();
		}

		/// <summary>Undoes every logged change of one record, leaving the other records' changes in the log.</summary>
		internal void Revert(Row row)
		{
			for (int i = Log.Count - 1; i >= 0; i--)
				if (Log[i].Row == row) { Undo(Log[i]); Log.RemoveAt(i); }
		}

		/// <summary>Makes the change of one record final: it leaves the log and becomes unmodified (or goes, if deleted).</summary>
		internal void Accept(Row row)
		{
			Log.RemoveAll(e => e.Row == row);
			if ((row.Attr & 2) != 0) row.Dead = true;
			row.Attr = 0;
			row.Orig = null;
			Version++;
		}

		internal int ChangeCount()
		{
			int n = 0;
			foreach (List<Row> l in AllLists())
				foreach (Row r in l) if (!r.Dead && r.Attr != 0) n++;
			return n + NestedBases().Sum(b => b.ChangeCount());
		}

		/// <summary>The cursors opened on this dataset that are still in use.</summary>
		internal List<DSCursor> Cursors
		{
			get
			{
				cursors.RemoveAll(w => !w.TryGetTarget(out _));
				return cursors.Select(w => w.TryGetTarget(out DSCursor c) ? c : null).Where(c => c != null).ToList();
			}
		}

		internal void AddCursor(DSCursor c) => cursors.Add(new WeakReference<DSCursor>(c));

		internal void Notify(DSCursor source)
		{
			foreach (DSCursor c in Cursors)
				if (c != source && c.NotifyCallBack != null) c.NotifyCallBack((int)c.NotifyData);
		}

		internal Fld Field(uint no) => no >= 1 && no <= Fields.Count ? Fields[(int)no - 1] : null;

		internal static string Ansi(IntPtr p) => p == IntPtr.Zero ? "" : Marshal.PtrToStringAnsi(p);

		internal static DSIDXDesc IdxDesc(DSBase b, Idx x)
		{
			var d = new DSIDXDesc();
			d.__Initialize__();
			d.szName = x.Name;
			d.iFields = x.F.Length;
			d.bUnique = x.Unique;
			for (int i = 0; i < x.F.Length && i < 16; i++)
			{
				d.iKeyFields[i] = x.F[i];
				d.bDescending[i] = x.Desc[i] ? 1 : 0;
				d.bCaseInsensitive[i] = x.NoCase[i] ? 1 : 0;
				d.iKeyLen += b.Fields[x.F[i] - 1].Len;
			}
			return d;
		}

		internal void FillProps(ref DSProps p)
		{
			p.__Initialize__();
			p.szName = Name;
			p.iFields = Fields.Count;
			p.iRecBufSize = RecSize;
			p.iBookMarkSize = Marshal.SizeOf(typeof(DSBOOKMRK));
			p.bReadOnly = ReadOnly;
			p.iIndexes = Indexes.Count;
			p.iOptParams = Params.Count(x => x.Fld == 0);
			p.bDelta = IsDelta;
		}

		/// <summary>Builds the fields from a flat descriptor list; a nested dataset's descriptors follow its own and
		/// their count is in its iUnits2.</summary>
		internal static List<Fld> FromDescs(DSFLDDesc[] d, ref int i, int count)
		{
			var list = new List<Fld>();
			int end = i + count;
			while (i < end)
			{
				DSFLDDesc x = d[i++];
				var f = new Fld { Name = (x.szName ?? "").TrimEnd(), Type = x.iFldType, SubType = x.iFldSubType, Units1 = x.iUnits1,
					Units2 = x.iUnits2, Attr = x.iFldAttr, Calc = (int)x.bCalculated != 0, ParentId = x.iFieldIDParent };
				if (f.Type == T.TABLE)
				{
					var nb = new DSBase { Name = f.Name, ParentField = list.Count };
					nb.Adopt(FromDescs(d, ref i, x.iUnits2));
					f.Nested = nb;
				}
				list.Add(f);
			}
			return list;
		}

		internal void Adopt(List<Fld> fields)
		{
			Fields = fields;
			Layout();
			foreach (Fld f in Fields)
				if (f.Nested != null) { f.Nested.Parent = this; f.Nested.ParentField = f.Id - 1; }
		}

		/// <summary>A dataset with the same fields (mode 2: prefixed with the error fields of a reconcile error packet).</summary>
		internal DSBase CloneStructure(uint mode, bool recurse)
		{
			var c = new DSBase { Name = Name, ReadOnly = ReadOnly, MdSemantics = MdSemantics };
			var fields = new List<Fld>();
			if (mode == 2)
			{
				fields.Add(new Fld { Name = "ERROR_RECORDNO", Type = T.INT32 });
				fields.Add(new Fld { Name = "ERROR_RESPONSE", Type = T.INT32 });
				fields.Add(new Fld { Name = "ERROR_MESSAGE", Type = T.ZSTRING, Units1 = 255 });
				fields.Add(new Fld { Name = "ERROR_CONTEXT", Type = T.ZSTRING, Units1 = 255 });
				fields.Add(new Fld { Name = "ERROR_CATEGORY", Type = T.INT32 });
				fields.Add(new Fld { Name = "ERROR_SUBCODE", Type = T.INT32 });
			}
			int shift = fields.Count;
			foreach (Fld f in Fields)
			{
				Fld g = f.Copy();
				if (g.ParentId > 0) g.ParentId += shift;
				if (f.Nested != null) g.Nested = recurse || mode != 2 ? f.Nested.CloneStructure(mode, recurse) : f.Nested.CloneStructure(0, false);
				fields.Add(g);
			}
			c.Adopt(fields);
			foreach (Param p in Params) c.Params.Add(new Param { Fld = p.Fld == 0 ? 0 : p.Fld + shift, Name = p.Name, Type = p.Type, Value = p.Value });
			if (mode != 2)
				foreach (Idx x in Indexes.Skip(1)) c.Indexes.Add(x);
			return c;
		}

		/// <summary>Copies a record of another dataset with the same fields into this one (blobs and nested rows too).</summary>
		internal Row CopyRow(DSBase src, Row r, bool keepState)
		{
			Row n = NewRow(CopyImage(src, r.Data));
			if (keepState)
			{
				n.Attr = r.Attr;
				n.Orig = r.Orig == null ? null : CopyImage(src, r.Orig);
				n.SrcId = r.SrcId;
			}
			for (int i = 0; i < Fields.Count && i < src.Fields.Count; i++)
				if (Fields[i].Nested != null && r.Det[i] != null)
					foreach (Row d in r.Det[i]) if (!d.Dead) n.Det[i].Add(Fields[i].Nested.CopyRow(src.Fields[i].Nested, d, keepState));
			return n;
		}

		internal byte[] CopyImage(DSBase src, byte[] img)
		{
			var r = (byte[])img.Clone();
			foreach (Fld f in Fields)
				if (f.Type == T.BLOB && r[f.NullOfs] == 0)
				{
					int id = Rec.I32(img, f.Ofs);
					if (src.Unfetched.TryGetValue(id, out int size)) { int n = AddBlob(new byte[0]); Unfetched[n] = size; Rec.SetI32(r, f.Ofs, n); }
					else Rec.SetI32(r, f.Ofs, AddBlob(src.BlobData(id) ?? new byte[0]));
				}
			return r;
		}

		/// <summary>Fields of a modified record that equal the original get the status "unchanged" (2) in a delta.</summary>
		internal byte[] ChangedOnly(byte[] cur, byte[] orig)
		{
			var r = (byte[])cur.Clone();
			foreach (Fld f in Fields)
			{
				if (f.Type == T.TABLE || cur[f.NullOfs] != orig[f.NullOfs]) continue;
				bool same = cur[f.NullOfs] != 0;
				if (!same)
					same = f.Type == T.BLOB
						? (BlobData(Rec.I32(cur, f.Ofs)) ?? new byte[0]).SequenceEqual(BlobData(Rec.I32(orig, f.Ofs)) ?? new byte[0])
						: cur.Skip(f.Ofs).Take(f.Len).SequenceEqual(orig.Skip(f.Ofs).Take(f.Len));
				if (same) r[f.NullOfs] = 2;
			}
			return r;
		}

		/// <summary>A record image whose fields all equal those of another: a Post that changes nothing.</summary>
		internal bool Unchanged(byte[] cur, byte[] old)
		{
			byte[] c = ChangedOnly(cur, old);
			return Fields.All(f => f.Type == T.TABLE || c[f.NullOfs] == 2);
		}

		/// <summary>Builds the delta rows of a list: a modified record as its original followed by its changed values, an
		/// inserted or deleted record once; a record whose nested rows changed is included with those changes.</summary>
		internal void DeltaRows(DSBase delta, List<Row> src, List<Row> dst)
		{
			foreach (Row r in src)
			{
				if (r.Dead) continue;
				var nested = new List<Row>[Fields.Count];
				bool detail = false;
				for (int i = 0; i < Fields.Count; i++)
					if (Fields[i].Nested != null)
					{
						nested[i] = new List<Row>();
						Fields[i].Nested.DeltaRows(delta.Fields[i].Nested, r.Det[i], nested[i]);
						detail |= nested[i].Count > 0;
					}
				if (r.Attr == 0 && !detail) continue;
				Row last;
				if (r.Attr == 8)
				{
					Row o = delta.NewRow(delta.CopyImage(this, r.Orig));
					o.SrcId = r.Id;
					dst.Add(o);
					last = delta.NewRow(delta.CopyImage(this, ChangedOnly(r.Data, r.Orig)));
					last.Attr = 8;
				}
				else
				{
					last = delta.NewRow(delta.CopyImage(this, r.Attr == 2 && r.Orig != null ? r.Orig : r.Data));
					last.Attr = r.Attr;
				}
				last.SrcId = r.Id;
				for (int i = 0; i < Fields.Count; i++) if (nested[i] != null) last.Det[i] = nested[i];
				dst.Add(last);
			}
		}

		internal Row FindRow(int id)
		{
			foreach (List<Row> l in AllLists())
				foreach (Row r in l) if (r.Id == id) return r;
			return null;
		}

		// IDSBase

		public ushort Create(uint iFields, IntPtr pFldDes, string pszName)
		{
			int size = Marshal.SizeOf(typeof(DSFLDDesc)), i = 0;
			var d = new DSFLDDesc[iFields];
			for (int k = 0; k < iFields; k++) d[k] = (DSFLDDesc)Marshal.PtrToStructure(pFldDes + k * size, typeof(DSFLDDesc));
			Name = pszName ?? "";
			Adopt(FromDescs(d, ref i, (int)iFields));
			Rows.Clear();
			Log.Clear();
			Changed();
			return 0;
		}

		public ushort AppendData(IntPtr Packet, LongBool bLast)
		{
			if (Packet == IntPtr.Zero) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			DSBase p;
			try { p = Packets.Read(Packets.FromSafeArray(Packet)); }
			catch (Exception) { return DBIErrorConsts.DBIERR_INVALIDPARAM; }
			if (Fields.Count == 0) Packets.Adopt(this, p);
			else
			{
				if (p.Fields.Count != Fields.Count) return DBIErrorConsts.DBIERR_INVALIDPARAM;
				List<Row> list = List();
				if (list == null) return DBIErrorConsts.DBIERR_NOCURRREC;
				foreach (Row r in p.Rows) if (!r.Dead) list.Add(CopyRow(p, r, false));
			}
			Partial = !bLast;
			Version++;
			return 0;
		}

		public ushort GetOptParameter(uint iAttr, uint iFldNo, ref IntPtr ppName, ref uint piType, ref uint piLen, ref IntPtr ppValue)
		{
			Param p;
			if (iAttr == 0)
			{
				string name = Ansi(ppName);
				p = Params.FirstOrDefault(x => x.Fld == iFldNo && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
			}
			else p = Params.Where(x => x.Fld == iFldNo).Skip((int)iAttr - 1).FirstOrDefault();
			if (p == null) return DBIErrorConsts.DBIERR_RECNOTFOUND;
			if (p.ValuePtr == IntPtr.Zero)
			{
				p.NamePtr = Marshal.StringToHGlobalAnsi(p.Name);
				p.ValuePtr = Marshal.AllocHGlobal(Math.Max(1, p.Value.Length));
				Rec.Write(p.Value, p.ValuePtr);
			}
			if (iAttr != 0) ppName = p.NamePtr;
			piType = p.Type;
			piLen = (uint)p.Value.Length;
			ppValue = p.ValuePtr;
			return 0;
		}

		public ushort AddOptParameter(uint iFldNo, IntPtr pszAttr, uint iType, uint iLen, IntPtr pValue)
		{
			string name = Ansi(pszAttr);
			if (name == "") return DBIErrorConsts.DBIERR_INVALIDPARAM;
			DropOptParameter(iFldNo, pszAttr);
			Params.Add(new Param { Fld = (int)iFldNo, Name = name, Type = iType, Value = Rec.Read(pValue, (int)iLen) });
			return 0;
		}

		public ushort DropOptParameter(uint iFldNo, IntPtr pName)
		{
			string name = Ansi(pName);
			return Params.RemoveAll(x => x.Fld == iFldNo && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)) > 0
				? (ushort)0 : DBIErrorConsts.DBIERR_RECNOTFOUND;
		}

		public ushort GetProps(ref DSProps Props)
		{
			FillProps(ref Props);
			return 0;
		}

		public ushort GetFieldDescs(IntPtr pFldDes)
		{
			int size = Marshal.SizeOf(typeof(DSFLDDesc));
			foreach (Fld f in Fields)
			{
				var d = new DSFLDDesc { szName = f.Name, iFldType = f.Type, iFldSubType = f.SubType, iUnits1 = f.Units1,
					iUnits2 = f.Units2, iFldLen = f.Len, iFldOffsInRec = f.Ofs, iNullOffsInRec = f.NullOfs, iFieldID = (ushort)f.Id,
					iFieldIDParent = (ushort)f.ParentId, bCalculated = f.Calc, iFldAttr = f.Attr,
					iOptParameters = Params.Count(x => x.Fld == f.Id) };
				Marshal.StructureToPtr(d, pFldDes + (f.Id - 1) * size, false);
			}
			return 0;
		}

		public ushort GetIndexDescs(IntPtr pIdxDesc)
		{
			int size = Marshal.SizeOf(typeof(DSIDXDesc));
			for (int i = 0; i < Indexes.Count; i++) Marshal.StructureToPtr(IdxDesc(this, Indexes[i]), pIdxDesc + i * size, false);
			return 0;
		}

		public ushort GetDelta(out IDSBase DsDelta)
		{
			DSBase d = CloneStructure(0, true);
			d.MarkDelta();
			DeltaRows(d, Rows, d.Rows);
			int id = 1;
			foreach (Row r in d.Rows) r.Id = id++;
			d.NextId = id;
			DsDelta = d;
			return 0;
		}

		internal void MarkDelta()
		{
			IsDelta = true;
			LogChanges = false;
			foreach (DSBase n in NestedBases()) n.MarkDelta();
		}

		public ushort StreamDS(out IntPtr ppDataPacket)
		{
			ppDataPacket = Packets.ToSafeArray(Packets.Write(this));
			return ppDataPacket == IntPtr.Zero ? DBIErrorConsts.DBIERR_INVALIDPARAM : (ushort)0;
		}

		public ushort AcceptChanges()
		{
			foreach (List<Row> l in AllLists())
			{
				l.RemoveAll(r => r.Dead || (r.Attr & 2) != 0);
				foreach (Row r in l) { r.Attr = 0; r.Orig = null; }
			}
			Log.Clear();
			foreach (DSBase n in NestedBases()) n.AcceptChanges();
			Version++;
			return 0;
		}

		public ushort PutBlank(IntPtr pRecBuf, uint iRecNo, uint iFldNo, uint iBlankValue)
		{
			Fld f = Field(iFldNo);
			if (f == null || pRecBuf == IntPtr.Zero) return DBIErrorConsts.DBIERR_OUTOFRANGE;
			Marshal.WriteByte(pRecBuf, f.NullOfs, (byte)iBlankValue);
			return 0;
		}

		public ushort CreateIndex(ref DSIDXDesc IdxDesc)
		{
			string name = (IdxDesc.szName ?? "").Trim();
			int n = IdxDesc.iFields;
			if (n < 0 || n > 16 || IdxDesc.iKeyFields == null) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			var x = new Idx { Name = name, F = new int[n], Desc = new bool[n], NoCase = new bool[n], Unique = (int)IdxDesc.bUnique != 0 };
			for (int i = 0; i < n; i++)
			{
				x.F[i] = IdxDesc.iKeyFields[i];
				if (x.F[i] < 1 || x.F[i] > Fields.Count) return DBIErrorConsts.DBIERR_INVALIDPARAM;
				x.Desc[i] = IdxDesc.bDescending != null && IdxDesc.bDescending[i] != 0;
				x.NoCase[i] = IdxDesc.bCaseInsensitive != null && IdxDesc.bCaseInsensitive[i] != 0;
			}
			int at = Indexes.FindIndex(y => string.Equals(y.Name, name, StringComparison.OrdinalIgnoreCase));
			if (at == 0) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			if (at > 0)
			{
				foreach (DSCursor c in Cursors) if (c.Index == Indexes[at]) c.Index = x;
				Indexes[at] = x;
			}
			else Indexes.Add(x);
			Version++;
			return 0;
		}

		public ushort RemoveIndex(IntPtr pszName)
		{
			string name = Ansi(pszName);
			int at = Indexes.FindIndex(y => string.Equals(y.Name, name, StringComparison.OrdinalIgnoreCase));
			if (at <= 0) return DBIErrorConsts.DBIERR_NOSUCHINDEX;
			foreach (DSCursor c in Cursors) if (c.Index == Indexes[at]) c.Index = Indexes[0];
			Indexes.RemoveAt(at);
			Version++;
			return 0;
		}

		public ushort GetErrorString(ushort iErrCode, IntPtr pString)
		{
			string s;
			switch (iErrCode)
			{
				case DBIErrorConsts.DBIERR_BOF: s = "At beginning of table"; break;
				case DBIErrorConsts.DBIERR_EOF: s = "At end of table"; break;
				case DBIErrorConsts.DBIERR_NOCURRREC: s = "No current record"; break;
				case DBIErrorConsts.DBIERR_RECNOTFOUND: s = "Record not found"; break;
				case DBIErrorConsts.DBIERR_KEYVIOL: s = "Key violation"; break;
				case DBIErrorConsts.DBIERR_INVALIDPARAM: s = "Invalid parameter"; break;
				case DBIErrorConsts.DBIERR_NOSUCHINDEX: s = "Index not found"; break;
				case DBIErrorConsts.DBIERR_OUTOFRANGE: s = "Field number out of range"; break;
				case DBIErrorConsts.DBIERR_NOTSUPPORTED: s = "Capability not supported"; break;
				case DBIErrorConsts.DBIERR_BLOBNOTFETCHED: s = "Blob has not been fetched"; break;
				case DBIErrorConsts.DBIERR_DETAILSNOTFETCHED: s = "Details have not been fetched"; break;
				default: s = "Dataset engine error " + iErrCode; break;
			}
			if (pString != IntPtr.Zero)
			{
				byte[] b = T.Ansi.GetBytes(s + "\0");
				Marshal.Copy(b, 0, pString, b.Length);
			}
			return 0;
		}

		public ushort GetEmbeddedDS(uint iFieldID, out IDSBase DsEmbedded)
		{
			Fld f = Field(iFieldID);
			DsEmbedded = f?.Nested;
			return f?.Nested == null ? DBIErrorConsts.DBIERR_INVALIDPARAM : (ushort)0;
		}

		public ushort Reset()
		{
			List<Row> l = List();
			l?.Clear();
			if (Parent == null) { Log.Clear(); Blobs.Clear(); Unfetched.Clear(); }
			else Log.RemoveAll(e => l == null || !AllLists().Any(x => x.Contains(e.Row)));
			Changed();
			return 0;
		}

		/// <summary>
		/// This stub ignores the blob id, frees nothing and always returns success, whereas
		/// midas.dll releases the blob data it holds for that id.
		/// </summary>
		public ushort ReleaseBlobs(uint iBlobId) => 0;

		public ushort GetProp(DSProp eProp, IntPtr piPropValue)
		{
			int v;
			switch (eProp)
			{
				case DSProp.dspropLOGCHANGES: v = LogChanges ? 1 : 0; break;
				case DSProp.dspropNOOFCHANGES: v = ChangeCount(); break;
				case DSProp.dspropCONSTRAINTS_DISABLED: v = ConstraintsDisabled ? 1 : 0; break;
				case DSProp.dspropDSISPARTIAL: v = Partial ? 1 : 0; break;
				case DSProp.dspropRECORDSINDS: v = List()?.Count(r => !r.Dead && (r.Attr & 2) == 0) ?? 0; break;
				case DSProp.dspropAUTOINC_DISABLED: v = AutoIncDisabled ? 1 : 0; break;
				case DSProp.dspropISDELTA: v = IsDelta ? 1 : 0; break;
				case DSProp.dspropDONTINCLMETADATA: v = DontInclMetaData ? 1 : 0; break;
				case DSProp.dspropXML_STREAMMODE: v = (int)XmlMode; break;
				case DSProp.dspropGETSAVEPOINT: v = Log.Count; break;
				case DSProp.dspropMD_SEMANTICS: v = (int)MdSemantics; break;
				case DSProp.dspropDATAHASCHANGED: v = DataChanged ? 1 : 0; break;
				case DSProp.dspropCOMPRESSARRAYS: v = 1; break;
				default: return DBIErrorConsts.DBIERR_NOTSUPPORTED;
			}
			if (piPropValue == IntPtr.Zero) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			Marshal.WriteInt32(piPropValue, v);
			return 0;
		}

		public ushort SetProp(DSProp eProp, uint iPropValue)
		{
			bool on = iPropValue != 0;
			switch (eProp)
			{
				case DSProp.dspropLOGCHANGES: LogChanges = on; foreach (DSBase n in NestedBases()) n.SetProp(eProp, iPropValue); break;
				case DSProp.dspropCONSTRAINTS_DISABLED: ConstraintsDisabled = on; break;
				case DSProp.dspropDSISPARTIAL: Partial = on; break;
				case DSProp.dspropAUTOINC_DISABLED: AutoIncDisabled = on; break;
				case DSProp.dspropDONTINCLMETADATA: DontInclMetaData = on; break;
				case DSProp.dspropXML_STREAMMODE: XmlMode = iPropValue; break;
				case DSProp.dspropMD_SEMANTICS: MdSemantics = iPropValue; break;
				case DSProp.dspropDATAHASCHANGED: DataChanged = on; break;
				case DSProp.dspropCOMPRESSARRAYS: break;
				default: return DBIErrorConsts.DBIERR_NOTSUPPORTED;
			}
			return 0;
		}

		public ushort Clone(uint iPcktMode, LongBool bRecurse, LongBool bCloneLog, ref IDSBase DsClone)
		{
			DSBase c = CloneStructure(iPcktMode, bRecurse);
			if (iPcktMode == 1)
			{
				foreach (Row r in Rows) if (!r.Dead) c.Rows.Add(c.CopyRow(this, r, bCloneLog));
				c.IsDelta = IsDelta;
			}
			DsClone = c;
			return 0;
		}

		public ushort Reconcile_MD(IDSBase DsRec, IntPtr pDeltaPckt, IntPtr pErrPckt, uint iClientData, pfDSReconcile_MD pfReconcile)
		{
			DSBase delta, err;
			try
			{
				delta = Packets.Read(Packets.FromSafeArray(pDeltaPckt));
				err = Packets.Read(Packets.FromSafeArray(pErrPckt));
			}
			catch (Exception) { return DBIErrorConsts.DBIERR_INVALIDPARAM; }
			return Reconciler.Run(this, DsRec as DSBase, delta, err, iClientData, pfReconcile);
		}

		public ushort SetFieldCalculation(uint iClientData, pfDSCalcField pfCalc)
		{
			CalcData = iClientData;
			CalcField = pfCalc;
			return 0;
		}

		public ushort RollBack(int iSavePoint)
		{
			if (iSavePoint < 0 || iSavePoint > Log.Count) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			while (Log.Count > iSavePoint)
			{
				Undo(Log[Log.Count - 1]);
				Log.RemoveAt(Log.Count - 1);
			}
			if (iSavePoint == 0) foreach (DSBase n in NestedBases()) n.RollBack(0);
			Notify(null);
			return 0;
		}
	}
}
