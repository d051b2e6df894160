// Stand-in for midas.dll's dataset engine (part of MidasEngine.dll): field layout of record buffers, records, the
// change-log entries, index definitions and the reading, writing and comparing of field values.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace MidasEngine
{
	/// <summary>Native field types (the codes of DSIntf.Unit.FieldTypeMap; 4103 is a wide string).</summary>
	static class T
	{
		public const int ZSTRING = 1, DATE = 2, BLOB = 3, BOOL = 4, INT16 = 5, INT32 = 6, FLOAT = 7, BCD = 8, BYTES = 9, TIME = 10,
			DATETIME = 11, UINT16 = 12, UINT32 = 13, VARBYTES = 15, INT64 = 18, UINT64 = 19, ADT = 20, ARRAY = 21, REF = 22,
			TABLE = 23, SQLTS = 24, FMTBCD = 25, WIDE = 4103;
		public const int ST_MONEY = 21, ST_MEMO = 22, ST_AUTOINC = 29;
		public static readonly Encoding Ansi = Encoding.GetEncoding(28591);
	}

	/// <summary>A field: its descriptor values and its place in the record buffer (data at Ofs, status byte at NullOfs:
	/// 0 value, 1 null, 2 unchanged).</summary>
	sealed class Fld
	{
		public string Name;
		public int Type, SubType, Units1, Units2, Attr, Len, Ofs, NullOfs, Id, ParentId;
		public bool Calc;
		public DSBase Nested;

		public Fld Copy() => (Fld)MemberwiseClone();

		public static int LenOf(int type, int units1)
		{
			switch (type)
			{
				case T.ZSTRING: return units1 + 1;
				case T.WIDE: case T.VARBYTES: return units1 + 2;
				case T.BYTES: return units1;
				case T.BCD: case T.FMTBCD: return 34;
				case T.INT16: case T.UINT16: case T.BOOL: return 2;
				case T.FLOAT: case T.DATETIME: case T.INT64: case T.UINT64: return 8;
				case T.SQLTS: return 16;
				case T.ADT: case T.ARRAY: return 0;
				default: return 4;
			}
		}
	}

	/// <summary>A record: its current image, its original image once modified, its change state (the TRecInfo
	/// attribute: 0 unmodified, 2 deleted, 4 inserted, 8 modified) and the rows of its nested dataset fields.</summary>
	sealed class Row
	{
		public int Id, SrcId, Ord;
		public byte[] Data, Orig;
		public byte Attr;
		public bool Dead;
		public List<Row>[] Det;
	}

	/// <summary>One change-log entry: what to restore when the change is undone.</summary>
	sealed class LogEntry
	{
		public const byte Insert = 1, Modify = 2, Delete = 3;
		public byte Kind, PrevAttr;
		public Row Row;
		public byte[] Before, PrevOrig;
	}

	sealed class Idx
	{
		public string Name;
		public int[] F = new int[0];
		public bool[] Desc = new bool[0], NoCase = new bool[0];
		public bool Unique;
	}

	sealed class Param
	{
		public int Fld;
		public string Name;
		public uint Type;
		public byte[] Value;
		public IntPtr NamePtr, ValuePtr;
	}

	static class Rec
	{
		public static byte[] Read(IntPtr p, int size)
		{
			var b = new byte[size];
			if (p != IntPtr.Zero && size > 0) Marshal.Copy(p, b, 0, size);
			return b;
		}

		public static void Write(byte[] b, IntPtr p)
		{
			if (p != IntPtr.Zero && b.Length > 0) Marshal.Copy(b, 0, p, b.Length);
		}

		public static int I32(byte[] r, int o) => BitConverter.ToInt32(r, o);

		public static void SetI32(byte[] r, int o, int v) => Array.Copy(BitConverter.GetBytes(v), 0, r, o, 4);

		public static string Str(byte[] r, int o, int max)
		{
			int n = 0;
			while (n < max && r[o + n] != 0) n++;
			return T.Ansi.GetString(r, o, n);
		}

		/// <summary>TTimeStamp.Date counts 1 for 0001-01-01.</summary>
		public static DateTime FromMSecs(double ms) => DateTime.MinValue.AddMilliseconds(Math.Max(0, ms - 86400000.0));

		public static double ToMSecs(DateTime d) => (d - DateTime.MinValue).TotalMilliseconds + 86400000.0;

		public static decimal Bcd(byte[] r, int o)
		{
			int prec = r[o], places = r[o + 1] & 63;
			decimal v = 0;
			for (int i = 0; i < prec && i < 64; i++)
			{
				byte b = r[o + 2 + i / 2];
				v = v * 10 + ((i & 1) == 0 ? b >> 4 : b & 15);
			}
			for (int i = 0; i < places; i++) v /= 10;
			return (r[o + 1] & 128) != 0 ? -v : v;
		}

		/// <summary>The value of a field as a comparable object: null, string, double, long, bool, decimal, DateTime or
		/// byte[]; a blob gives its bytes (text for memo subtypes).</summary>
		public static object Val(DSBase b, byte[] r, Fld f)
		{
			if (r[f.NullOfs] != 0) return null;
			int o = f.Ofs;
			switch (f.Type)
			{
				case T.ZSTRING: return Str(r, o, f.Len);
				case T.WIDE: return Encoding.Unicode.GetString(r, o + 2, Math.Min(BitConverter.ToUInt16(r, o), f.Len - 2));
				case T.INT16: return (double)BitConverter.ToInt16(r, o);
				case T.UINT16: return (double)BitConverter.ToUInt16(r, o);
				case T.INT32: return (double)BitConverter.ToInt32(r, o);
				case T.UINT32: return (double)BitConverter.ToUInt32(r, o);
				case T.INT64: case T.UINT64: return (double)BitConverter.ToInt64(r, o);
				case T.FLOAT: return BitConverter.ToDouble(r, o);
				case T.BOOL: return BitConverter.ToInt16(r, o) != 0;
				case T.BCD: case T.FMTBCD: return (double)Bcd(r, o);
				case T.DATE: return FromMSecs(BitConverter.ToInt32(r, o) * 86400000.0);
				case T.TIME: return DateTime.MinValue.AddMilliseconds(BitConverter.ToInt32(r, o));
				case T.DATETIME: return FromMSecs(BitConverter.ToDouble(r, o));
				case T.SQLTS:
					try
					{
						return new DateTime(BitConverter.ToInt16(r, o), BitConverter.ToUInt16(r, o + 2), BitConverter.ToUInt16(r, o + 4),
							BitConverter.ToUInt16(r, o + 6), BitConverter.ToUInt16(r, o + 8), BitConverter.ToUInt16(r, o + 10))
							.AddMilliseconds(BitConverter.ToUInt32(r, o + 12) / 1000000.0);
					}
					catch (ArgumentException) { return null; }
				case T.BYTES: return T.Ansi.GetString(r, o, f.Len);
				case T.VARBYTES: return T.Ansi.GetString(r, o + 2, Math.Min(BitConverter.ToUInt16(r, o), f.Len - 2));
				case T.BLOB:
					byte[] data = b.BlobData(I32(r, o));
					return data == null ? null : T.Ansi.GetString(data);
				default: return null;
			}
		}

		/// <summary>Orders two non-null values: numbers, texts (optionally ignoring case), dates and booleans.</summary>
		public static int Compare(object a, object b, bool noCase)
		{
			if (a is string sa && b is string sb)
				return Math.Sign(string.Compare(sa, sb, noCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
			if (a is DateTime da && b is DateTime db) return da.CompareTo(db);
			if (a is bool ba && b is bool bb) return ba.CompareTo(bb);
			if (IsNum(a) && IsNum(b)) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			if (a is DateTime d1 && IsNum(b)) return ToMSecs(d1).CompareTo(Convert.ToDouble(b));
			if (IsNum(a) && b is DateTime d2) return Convert.ToDouble(a).CompareTo(ToMSecs(d2));
			return Math.Sign(string.Compare(Convert.ToString(a), Convert.ToString(b), noCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
		}

		public static bool IsNum(object o) => o is double || o is long || o is int || o is decimal || o is bool;

		/// <summary>Compares two records on the first n fields of an index; null sorts first. partLen limits the last
		/// field, when it is a text, to that many characters.</summary>
		public static int CompareKey(DSBase b, Idx x, int n, byte[] r1, byte[] r2, int partLen = 0)
		{
			for (int i = 0; i < n && i < x.F.Length; i++)
			{
				Fld f = b.Fields[x.F[i] - 1];
				object v1 = Val(b, r1, f), v2 = Val(b, r2, f);
				if (partLen > 0 && i == n - 1 && v1 is string s1 && v2 is string s2)
				{
					v1 = s1.Length > partLen ? s1.Substring(0, partLen) : s1;
					v2 = s2.Length > partLen ? s2.Substring(0, partLen) : s2;
				}
				int c = v1 == null ? (v2 == null ? 0 : -1) : v2 == null ? 1 : Compare(v1, v2, x.NoCase[i]);
				if (c != 0) return x.Desc[i] ? -c : c;
			}
			return 0;
		}
	}
}
