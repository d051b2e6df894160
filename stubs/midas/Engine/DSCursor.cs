// Stand-in for midas.dll's cursor object (IDSCursor, part of MidasEngine.dll): one view of a dataset, in the order
// of an index, limited by a range, filters (expression buffers from DBCommon and callbacks) and a status filter; its
// position (BOF, a record, between records, EOF), key search, record editing with the change log, blobs and
// aggregates over groups of the index.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.DSIntf;

namespace MidasEngine
{
	/// <summary>
	/// Keeps one cursor over a DSBase. View rebuilds, on demand, the list of live rows that pass
	/// the status filter, the key range and every filter, sorted by the current index with ties
	/// kept in list order. It caches that list until the dataset version, the cursor's config
	/// counter or the row list changes. The position is a state (BOF, a row, a crack between rows,
	/// EOF) plus an index into that list, and Settle turns a current row that has left the list
	/// into a crack. Edits go through the dataset's row list and change log, then After rebuilds
	/// the view, lands on the edited row and notifies the dataset.
	/// </summary>
	[ComVisible(true)]
	public sealed class DSCursor : IDSCursor
	{
		const int BOF = 0, ONROW = 1, EOF = 2, CRACK = 3;

		sealed class Filter
		{
			public IntPtr Handle;
			public Expr Expr;
			public pfDSFilter Func;
			public uint Data;
		}

		sealed class Agg
		{
			public int Handle, Level;
			public Expr Expr;
			public DSFLDDesc Desc;
		}

		internal DSBase B;
		internal Idx Index;
		internal pfCHANGECallBack NotifyCallBack;
		internal uint NotifyData;
		List<Filter> filters = new List<Filter>();
		List<Agg> aggs = new List<Agg>();
		byte[] rangeLo, rangeHi;
		bool loIncl, hiIncl;
		int rangeFields, statusFilter, config, state, pos;
		Row cur;
		List<Row> view, viewSrc;
		int viewVersion = -1, viewConfig = -1;
		bool building, appendNext;
		IntPtr scratch;
		static int nextHandle = 1;

		~DSCursor()
		{
			if (scratch != IntPtr.Zero) Marshal.FreeHGlobal(scratch);
		}

		List<Row> View()
		{
			List<Row> src = B.List();
			if (building || (view != null && viewVersion == B.Version && viewConfig == config && viewSrc == src)) return view ?? new List<Row>();
			building = true;
			try
			{
				var v = new List<Row>();
				if (src != null)
				{
					int ord = 0;
					foreach (Row r in src)
					{
						r.Ord = ord++;
						if (Visible(r) && InRange(r.Data) && Accepts(r.Data)) v.Add(r);
					}
					if (Index.F.Length > 0)
						v.Sort((a, b) => { int c = Rec.CompareKey(B, Index, Index.F.Length, a.Data, b.Data); return c != 0 ? c : a.Ord - b.Ord; });
				}
				view = v;
				viewSrc = src;
				viewVersion = B.Version;
				viewConfig = config;
			}
			finally { building = false; }
			Settle();
			return view;
		}

		/// <summary>After the view changed, a current record that left it becomes a place between records.</summary>
		void Settle()
		{
			if (state != ONROW) return;
			if (pos >= 0 && pos < view.Count && view[pos] == cur) return;
			int i = view.IndexOf(cur);
			if (i >= 0) pos = i;
			else { state = CRACK; pos = Math.Min(Math.Max(pos, 0), view.Count); }
		}

		bool Visible(Row r)
		{
			if (r.Dead) return false;
			if (statusFilter == 0) return B.IsDelta || (r.Attr & 2) == 0;
			int bit = r.Attr == 8 ? 2 : r.Attr == 4 ? 4 : r.Attr == 2 ? 8 : 1;
			return (statusFilter & bit) != 0;
		}

		bool InRange(byte[] img)
		{
			if (rangeLo != null)
			{
				int c = Rec.CompareKey(B, Index, rangeFields, img, rangeLo);
				if (c < 0 || (c == 0 && !loIncl)) return false;
			}
			if (rangeHi != null)
			{
				int c = Rec.CompareKey(B, Index, rangeFields, img, rangeHi);
				if (c > 0 || (c == 0 && !hiIncl)) return false;
			}
			return true;
		}

		bool Accepts(byte[] img)
		{
			foreach (Filter f in filters)
			{
				if (f.Expr != null && !f.Expr.Test(B, img)) return false;
				if (f.Func != null)
				{
					if (scratch == IntPtr.Zero) scratch = Marshal.AllocHGlobal(Math.Max(B.RecSize, 1));
					Rec.Write(img, scratch);
					if ((int)f.Func((int)f.Data, scratch) == 0) return false;
				}
			}
			return true;
		}

		void Changed() => config++;

		void Land(List<Row> v, int i)
		{
			appendNext = false;
			state = ONROW;
			pos = i;
			cur = v[i];
			B.ActiveRow = cur;
		}

		ushort Status() => state == ONROW ? (ushort)0 : state == BOF ? DBIErrorConsts.DBIERR_BOF
			: state == EOF ? DBIErrorConsts.DBIERR_EOF : DBIErrorConsts.DBIERR_NOCURRREC;

		Row Current()
		{
			View();
			return state == ONROW ? cur : null;
		}

		byte[] Key(IntPtr p) => p == IntPtr.Zero ? null : Rec.Read(p, B.RecSize);

		void After(Row r)
		{
			B.Changed();
			List<Row> v = View();
			int i = r == null ? -1 : v.IndexOf(r);
			if (i >= 0) Land(v, i);
			B.Notify(this);
		}

		// IDSCursor

		public ushort InitCursor(IDSBase DataSet)
		{
			B = DataSet as DSBase;
			if (B == null) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			Index = B.Indexes[0];
			B.AddCursor(this);
			state = BOF;
			return 0;
		}

		public ushort CloneCursor(IDSCursor Cursor)
		{
			var c = Cursor as DSCursor;
			if (c == null) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			InitCursor(c.B);
			Index = c.Index;
			filters = new List<Filter>(c.filters);
			rangeLo = c.rangeLo; rangeHi = c.rangeHi; loIncl = c.loIncl; hiIncl = c.hiIncl; rangeFields = c.rangeFields;
			statusFilter = c.statusFilter;
			state = c.state; pos = c.pos; cur = c.cur;
			return 0;
		}

		public ushort GetCursorProps(ref DSProps Props)
		{
			B.FillProps(ref Props);
			return 0;
		}

		public ushort GetIndexDescs(LongBool bCurrentOnly, ref DSIDXDesc IdxDesc)
		{
			IdxDesc = DSBase.IdxDesc(B, Index);
			return 0;
		}

		public ushort GetCurrentRecord(IntPtr pRecBuf)
		{
			Row r = Current();
			if (r == null) return Status();
			B.ActiveRow = r;
			Rec.Write(r.Data, pRecBuf);
			return 0;
		}

		public ushort GetCurrentBookMark(IntPtr pBookMark)
		{
			View();
			var bm = new DSBOOKMRK { iPos = pos, iState = state, iRecNo = state == ONROW ? cur.Id : 0, iSeqNo = pos + 1, iOrderID = B.Indexes.IndexOf(Index) };
			Marshal.StructureToPtr(bm, pBookMark, false);
			return 0;
		}

		public ushort GetSequenceNumber(ref uint piSeqNo)
		{
			View();
			piSeqNo = state == ONROW || state == CRACK ? (uint)(pos + 1) : 0;
			return Status();
		}

		public ushort GetRecordAttribute(ref byte pAttr)
		{
			Row r = Current();
			pAttr = r?.Attr ?? 0;
			return Status();
		}

		public ushort GetRecordCount(ref int piRecs)
		{
			piRecs = View().Count;
			return 0;
		}

		public ushort GetRecordNumber(ref uint piRecNo)
		{
			Row r = Current();
			piRecNo = (uint)(r?.Id ?? 0);
			return Status();
		}

		public ushort MoveToBOF()
		{
			appendNext = false;
			state = BOF;
			pos = -1;
			return 0;
		}

		public ushort MoveToEOF()
		{
			appendNext = false;
			state = EOF;
			pos = View().Count;
			return 0;
		}

		public ushort MoveRelative(int i)
		{
			List<Row> v = View();
			if (i == 0) return Status();
			int at = state == BOF ? -1 : state == EOF ? v.Count : pos;
			int target = state == CRACK ? (i > 0 ? pos + i - 1 : pos + i) : at + i;
			if (target < 0) { MoveToBOF(); return DBIErrorConsts.DBIERR_BOF; }
			if (target >= v.Count) { MoveToEOF(); return DBIErrorConsts.DBIERR_EOF; }
			Land(v, target);
			return 0;
		}

		public ushort MoveToSeqNo(uint i)
		{
			List<Row> v = View();
			if (i < 1 || i > v.Count) return DBIErrorConsts.DBIERR_RECNOTFOUND;
			Land(v, (int)i - 1);
			return 0;
		}

		public ushort MoveToBookMark(IntPtr pBookMark)
		{
			if (pBookMark == IntPtr.Zero) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			var bm = (DSBOOKMRK)Marshal.PtrToStructure(pBookMark, typeof(DSBOOKMRK));
			List<Row> v = View();
			if (bm.iState == BOF) return MoveToBOF();
			if (bm.iState == EOF) return MoveToEOF();
			int i = bm.iPos >= 0 && bm.iPos < v.Count && v[bm.iPos].Id == bm.iRecNo ? bm.iPos : v.FindIndex(r => r.Id == bm.iRecNo);
			if (bm.iState == ONROW && i >= 0) { Land(v, i); return 0; }
			appendNext = false;
			state = CRACK;
			pos = Math.Min(Math.Max(bm.iPos, 0), v.Count);
			return bm.iState == CRACK ? (ushort)0 : DBIErrorConsts.DBIERR_RECNOTFOUND;
		}

		/// <summary>A key field count of 0 means all fields of the index.</summary>
		int KeyFields(uint n) => n == 0 || n > Index.F.Length ? Index.F.Length : (int)n;

		int FindKey(List<Row> v, DBSearchCond cond, int n, int partLen, byte[] key)
		{
			switch (cond)
			{
				case DBSearchCond.keySEARCHEQ: return v.FindIndex(r => Rec.CompareKey(B, Index, n, r.Data, key, partLen) == 0);
				case DBSearchCond.keySEARCHGT: return v.FindIndex(r => Rec.CompareKey(B, Index, n, r.Data, key, partLen) > 0);
				default: return v.FindIndex(r => Rec.CompareKey(B, Index, n, r.Data, key, partLen) >= 0);
			}
		}

		public ushort MoveToKey(DBSearchCond SearchCond, uint iFields, uint iPartLen, IntPtr pRecBuf)
		{
			List<Row> v = View();
			int i = FindKey(v, SearchCond, KeyFields(iFields), (int)iPartLen, Key(pRecBuf));
			if (i >= 0) { Land(v, i); return 0; }
			if (SearchCond == DBSearchCond.keySEARCHEQ) return DBIErrorConsts.DBIERR_RECNOTFOUND;
			MoveToEOF();
			return 0;
		}

		public ushort GetRecordForKey(uint iFields, uint iPartLen, IntPtr pKey, IntPtr pRecBuf)
		{
			List<Row> v = View();
			int i = FindKey(v, DBSearchCond.keySEARCHEQ, KeyFields(iFields), (int)iPartLen, Key(pKey));
			if (i < 0) return DBIErrorConsts.DBIERR_RECNOTFOUND;
			Land(v, i);
			Rec.Write(cur.Data, pRecBuf);
			return 0;
		}

		public ushort CompareBookMarks(IntPtr pBookMark1, IntPtr pBookMark2, ref int piCmp)
		{
			List<Row> v = View();
			var b1 = (DSBOOKMRK)Marshal.PtrToStructure(pBookMark1, typeof(DSBOOKMRK));
			var b2 = (DSBOOKMRK)Marshal.PtrToStructure(pBookMark2, typeof(DSBOOKMRK));
			int i1 = b1.iState == ONROW ? v.FindIndex(r => r.Id == b1.iRecNo) : -1, i2 = b2.iState == ONROW ? v.FindIndex(r => r.Id == b2.iRecNo) : -1;
			piCmp = b1.iState == ONROW && b2.iState == ONROW && b1.iRecNo == b2.iRecNo ? 0 : i1 < 0 || i2 < 0 ? 2 : Math.Sign(i1 - i2);
			return 0;
		}

		public ushort InitRecord(IntPtr pRecBuf)
		{
			Rec.Write(B.NewImage(), pRecBuf);
			return 0;
		}

		public ushort InsertRecord(IntPtr pRecBuf)
		{
			if (B.ReadOnly) return DBIErrorConsts.DBIERR_NOTSUPPORTED;
			List<Row> list = B.List();
			if (list == null) return DBIErrorConsts.DBIERR_NOCURRREC;
			byte[] img = Rec.Read(pRecBuf, B.RecSize);
			B.CalcFields(img);
			B.AutoInc(list, img);
			if (B.KeyViolation(list, img, null)) return DBIErrorConsts.DBIERR_KEYVIOL;
			Row row = B.NewRow(img);
			List<Row> v = View();
			// after curpropSETCRACK (a record begun with Insert or Append) the record goes to the end unless the cursor
			// was placed again since; otherwise it goes before the current record
			Row before = appendNext ? null : state == ONROW ? cur : state == CRACK && pos < v.Count ? v[pos] : state == BOF && v.Count > 0 ? v[0] : null;
			appendNext = false;
			int at = before == null ? -1 : list.IndexOf(before);
			if (at >= 0) list.Insert(at, row); else list.Add(row);
			if (B.LogChanges)
			{
				row.Attr = 4;
				B.Log.Add(new LogEntry { Kind = LogEntry.Insert, Row = row });
			}
			After(row);
			return 0;
		}

		public ushort ModifyRecord(IntPtr pRecBuf)
		{
			Row r = Current();
			if (r == null) return Status();
			if (B.ReadOnly) return DBIErrorConsts.DBIERR_NOTSUPPORTED;
			byte[] img = Rec.Read(pRecBuf, B.RecSize);
			B.CalcFields(img);
			if (B.KeyViolation(B.List(), img, r)) return DBIErrorConsts.DBIERR_KEYVIOL;
			if (B.LogChanges && !B.Unchanged(img, r.Data))
			{
				B.Log.Add(new LogEntry { Kind = LogEntry.Modify, Row = r, Before = r.Data, PrevAttr = r.Attr, PrevOrig = r.Orig });
				if (r.Attr == 0) { r.Orig = r.Data; r.Attr = 8; }
			}
			r.Data = img;
			After(r);
			return 0;
		}

		public ushort DeleteRecord()
		{
			Row r = Current();
			if (r == null) return Status();
			if (B.ReadOnly) return DBIErrorConsts.DBIERR_NOTSUPPORTED;
			if (B.LogChanges)
			{
				B.Log.Add(new LogEntry { Kind = LogEntry.Delete, Row = r, PrevAttr = r.Attr });
				if (r.Attr == 4) r.Dead = true; else r.Attr = 2;
			}
			else r.Dead = true;
			After(null);
			return 0;
		}

		public ushort VerifyField(uint iFldNo, IntPtr pFldBuf) => B.Field(iFldNo) == null ? DBIErrorConsts.DBIERR_OUTOFRANGE : (ushort)0;

		public ushort PutField(IntPtr pRecBuf, uint iFldNo, IntPtr pFldBuf)
		{
			Fld f = B.Field(iFldNo);
			if (f == null || pRecBuf == IntPtr.Zero) return DBIErrorConsts.DBIERR_OUTOFRANGE;
			if (pFldBuf == IntPtr.Zero) { Marshal.WriteByte(pRecBuf, f.NullOfs, 1); return 0; }
			var v = new byte[f.Len];
			switch (f.Type)
			{
				case T.ZSTRING:
					for (int i = 0; i < f.Len - 1; i++) { byte c = Marshal.ReadByte(pFldBuf, i); if (c == 0) break; v[i] = c; }
					break;
				case T.WIDE: case T.VARBYTES:
					int n = Math.Min((ushort)Marshal.ReadInt16(pFldBuf), f.Len - 2);
					Array.Copy(BitConverter.GetBytes((ushort)n), v, 2);
					if (n > 0) Marshal.Copy(pFldBuf + 2, v, 2, n);
					break;
				default:
					if (f.Len > 0) Marshal.Copy(pFldBuf, v, 0, f.Len);
					break;
			}
			if (f.Len > 0) Marshal.Copy(v, 0, pRecBuf + f.Ofs, f.Len);
			Marshal.WriteByte(pRecBuf, f.NullOfs, 0);
			return 0;
		}

		public ushort GetField(IntPtr pRecBuf, uint iFldNo, IntPtr pFldBuf, ref int pbBlank)
		{
			Fld f = B.Field(iFldNo);
			if (f == null || pRecBuf == IntPtr.Zero) return DBIErrorConsts.DBIERR_OUTOFRANGE;
			pbBlank = Marshal.ReadByte(pRecBuf, f.NullOfs);
			if (pbBlank == 0 && pFldBuf != IntPtr.Zero && f.Len > 0)
			{
				var v = new byte[f.Len];
				Marshal.Copy(pRecBuf + f.Ofs, v, 0, f.Len);
				Marshal.Copy(v, 0, pFldBuf, f.Len);
			}
			return 0;
		}

		ushort BlobOf(IntPtr pRecBuf, uint iFldNo, out byte[] data, out int id)
		{
			data = null;
			id = 0;
			Fld f = B.Field(iFldNo);
			if (f == null || f.Type != T.BLOB || pRecBuf == IntPtr.Zero) return DBIErrorConsts.DBIERR_OUTOFRANGE;
			if (Marshal.ReadByte(pRecBuf, f.NullOfs) != 0) return 0;
			id = Marshal.ReadInt32(pRecBuf, f.Ofs);
			data = B.BlobData(id) ?? new byte[0];
			return B.Unfetched.ContainsKey(id) ? DBIErrorConsts.DBIERR_BLOBNOTFETCHED : (ushort)0;
		}

		public ushort GetBlobLen(IntPtr pRecBuf, uint iFldNo, ref uint piLength)
		{
			ushort s = BlobOf(pRecBuf, iFldNo, out byte[] data, out int id);
			piLength = s == DBIErrorConsts.DBIERR_BLOBNOTFETCHED ? (uint)B.Unfetched[id] : (uint)(data?.Length ?? 0);
			return s;
		}

		public ushort GetBlob(IntPtr pRecBuf, uint iFldNo, uint iOffSet, IntPtr pBuf, ref uint piLength)
		{
			ushort s = BlobOf(pRecBuf, iFldNo, out byte[] data, out _);
			if (s != 0) return s;
			int n = data == null || iOffSet >= data.Length ? 0 : (int)Math.Min(piLength, data.Length - iOffSet);
			if (n > 0) Marshal.Copy(data, (int)iOffSet, pBuf, n);
			piLength = (uint)n;
			return 0;
		}

		public ushort PutBlob(IntPtr pRecBuf, uint iFldNo, uint iOffSet, IntPtr pBuf, uint iLength)
		{
			ushort s = BlobOf(pRecBuf, iFldNo, out byte[] old, out _);
			if (s == DBIErrorConsts.DBIERR_OUTOFRANGE) return s;
			var data = new byte[iOffSet + iLength];
			if (old != null) Array.Copy(old, data, Math.Min(old.Length, (int)iOffSet));
			if (iLength > 0) Marshal.Copy(pBuf, data, (int)iOffSet, (int)iLength);
			Fld f = B.Field(iFldNo);
			Marshal.WriteInt32(pRecBuf, f.Ofs, B.AddBlob(data));
			Marshal.WriteByte(pRecBuf, f.NullOfs, 0);
			return 0;
		}

		public ushort UseIndexOrder(IntPtr pszName)
		{
			string name = DSBase.Ansi(pszName);
			Idx x = name == "" ? B.Indexes[0] : B.Indexes.FirstOrDefault(y => string.Equals(y.Name, name, StringComparison.OrdinalIgnoreCase));
			if (x == null) return DBIErrorConsts.DBIERR_NOSUCHINDEX;
			if (x != Index) { Index = x; rangeLo = rangeHi = null; Changed(); }
			return 0;
		}

		public ushort SetRange(uint iFields, IntPtr pKey1, LongBool bKey1Incl, IntPtr pKey2, LongBool bKey2Incl)
		{
			if (iFields > Index.F.Length) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			rangeFields = KeyFields(iFields);
			rangeLo = Key(pKey1);
			rangeHi = Key(pKey2);
			loIncl = bKey1Incl;
			hiIncl = bKey2Incl;
			Changed();
			MoveToBOF();
			return 0;
		}

		public ushort DropRange()
		{
			rangeLo = rangeHi = null;
			Changed();
			return 0;
		}

		public ushort AddFilter(IntPtr pcanExpr, uint iLen, ref IntPtr hFilter)
		{
			Expr e = Expr.Parse(B, Rec.Read(pcanExpr, (int)iLen));
			if (e == null) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			hFilter = (IntPtr)nextHandle++;
			filters.Add(new Filter { Handle = hFilter, Expr = e });
			Changed();
			return 0;
		}

		public ushort AddFilterCallBack(uint iClientData, pfDSFilter pfFilter, ref IntPtr hFilter)
		{
			if (pfFilter == null) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			hFilter = (IntPtr)nextHandle++;
			filters.Add(new Filter { Handle = hFilter, Func = pfFilter, Data = iClientData });
			Changed();
			return 0;
		}

		public ushort DropFilter(IntPtr hFilter)
		{
			if (filters.RemoveAll(f => f.Handle == hFilter) == 0) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			Changed();
			return 0;
		}

		public ushort LocateWithFilter(IntPtr pcanExpr, uint iLen)
		{
			Expr e = Expr.Parse(B, Rec.Read(pcanExpr, (int)iLen));
			if (e == null) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			List<Row> v = View();
			int from = state == BOF ? 0 : state == EOF ? v.Count : pos;
			for (int i = Math.Max(from, 0); i < v.Count; i++)
				if (e.Test(B, v[i].Data)) { Land(v, i); return 0; }
			return DBIErrorConsts.DBIERR_RECNOTFOUND;
		}

		public ushort UndoLastChange(LongBool bFollowChange)
		{
			if (B.Log.Count == 0) return DBIErrorConsts.DBIERR_RECNOTFOUND;
			LogEntry e = B.Log[B.Log.Count - 1];
			B.Log.RemoveAt(B.Log.Count - 1);
			B.Undo(e);
			if (bFollowChange) After(e.Row); else { View(); B.Notify(this); }
			return 0;
		}

		public ushort RevertRecord()
		{
			Row r = Current();
			if (r == null) return Status();
			B.Revert(r);
			After(r);
			return 0;
		}

		public ushort AddAggregate(uint iFlds, uint iCanLen, IntPtr pCanExpr, ref int phAgg)
		{
			var a = new Agg { Handle = nextHandle++, Level = (int)iFlds };
			if (iCanLen > 0 && pCanExpr != IntPtr.Zero)
			{
				a.Expr = Expr.Parse(B, Rec.Read(pCanExpr, (int)iCanLen));
				if (a.Expr == null) return DBIErrorConsts.DBIERR_INVALIDPARAM;
				a.Expr.ResultDesc(B, ref a.Desc);
			}
			aggs.Add(a);
			phAgg = a.Handle;
			return 0;
		}

		public ushort DropAggregate(int hAgg) => aggs.RemoveAll(a => a.Handle == hAgg) > 0 ? (ushort)0 : DBIErrorConsts.DBIERR_INVALIDPARAM;

		/// <summary>The records of the current record's group: those equal on the first level fields of the index.</summary>
		List<Row> Group(int level)
		{
			List<Row> v = View();
			if (level <= 0) return v;
			Row r = Current();
			if (r == null) return null;
			return v.Where(x => Rec.CompareKey(B, Index, level, x.Data, r.Data) == 0).ToList();
		}

		public ushort GetAggregateValue(int hAgg, IntPtr pValue, ref LongBool pbBlank)
		{
			Agg a = aggs.FirstOrDefault(x => x.Handle == hAgg);
			if (a == null) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			pbBlank = true;
			if (a.Expr == null || a.Level > Index.F.Length) return 0;
			List<Row> g = Group(a.Level);
			if (g == null) return 0;
			object v = a.Expr.Aggregate(B, g);
			if (v != null && pValue != IntPtr.Zero && Expr.WriteValue(v, a.Desc, pValue)) pbBlank = false;
			return 0;
		}

		public ushort GetAggregateDesc(int hAgg, ref DSFLDDesc Desc)
		{
			Agg a = aggs.FirstOrDefault(x => x.Handle == hAgg);
			if (a == null) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			Desc = a.Desc;
			return 0;
		}

		public ushort GetSubGroupState(uint iFields, ref GROUPSTATE iSubGroupState)
		{
			Row r = Current();
			if (r == null) return Status();
			if (iFields > Index.F.Length) return DBIErrorConsts.DBIERR_INVALIDPARAM;
			int n = (int)iFields;
			bool first = pos == 0 || Rec.CompareKey(B, Index, n, view[pos - 1].Data, r.Data) != 0;
			bool last = pos == view.Count - 1 || Rec.CompareKey(B, Index, n, view[pos + 1].Data, r.Data) != 0;
			iSubGroupState = first && last ? GROUPSTATE.grSTATEFIRSTLAST : first ? GROUPSTATE.grSTATEFIRST
				: last ? GROUPSTATE.grSTATELAST : GROUPSTATE.grSTATEMIDDLE;
			return 0;
		}

		/// <summary>
		/// This stub ignores all four flags and always packs the whole current row with metadata,
		/// while midas.dll shapes the request by them, for example sending only key fields when
		/// bKeysOnly is set.
		/// </summary>
		public ushort GetRowRequestPacket(LongBool bKeysOnly, LongBool bFetchAllBlobs, LongBool bFetchAllDetails, LongBool bInclMetaData, out IntPtr ppDataPacket)
		{
			ppDataPacket = IntPtr.Zero;
			Row r = Current();
			if (r == null) return Status();
			DSBase p = B.CloneStructure(0, true);
			p.Rows.Add(p.CopyRow(B, r, false));
			ppDataPacket = Packets.ToSafeArray(Packets.Write(p));
			return 0;
		}

		public ushort RefreshRecord(IntPtr pDataPacket)
		{
			Row r = Current();
			if (r == null) return Status();
			DSBase p;
			try { p = Packets.Read(Packets.FromSafeArray(pDataPacket)); }
			catch (Exception) { return DBIErrorConsts.DBIERR_INVALIDPARAM; }
			Row src = p.Rows.FirstOrDefault(x => !x.Dead);
			if (src == null || p.Fields.Count != B.Fields.Count) return DBIErrorConsts.DBIERR_RECNOTFOUND;
			Row n = B.CopyRow(p, src, false);
			r.Data = n.Data;
			for (int i = 0; i < B.Fields.Count; i++) if (n.Det[i] != null && n.Det[i].Count > 0) r.Det[i] = n.Det[i];
			After(r);
			return 0;
		}

		public ushort GetProp(CURProp eProp, IntPtr piPropValue)
		{
			switch (eProp)
			{
				case CURProp.curpropGETORG_RECBUF:
					Row r = Current();
					if (r == null || r.Orig == null) return DBIErrorConsts.DBIERR_NOTSUPPORTED;
					Rec.Write(r.Orig, piPropValue);
					return 0;
				case CURProp.curpropSTATUS_FILTER:
					Marshal.WriteInt32(piPropValue, statusFilter);
					return 0;
				default:
					return DBIErrorConsts.DBIERR_NOTSUPPORTED;
			}
		}

		public ushort SetProp(CURProp eProp, uint iPropValue)
		{
			switch (eProp)
			{
				case CURProp.curpropSETCRACK:
					View();
					if (state == ONROW) state = CRACK;
					appendNext = true;
					return 0;
				case CURProp.curpropSTATUS_FILTER:
					statusFilter = (int)iPropValue;
					Changed();
					return 0;
				default:
					return DBIErrorConsts.DBIERR_NOTSUPPORTED;
			}
		}

		public ushort SetNotifyCallBack(uint iClientData, pfCHANGECallBack pfCallBack)
		{
			NotifyData = iClientData;
			NotifyCallBack = pfCallBack;
			return 0;
		}
	}
}
