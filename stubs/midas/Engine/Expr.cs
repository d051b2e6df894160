// Stand-in for midas.dll's expression evaluator (part of MidasEngine.dll): reads the filter, locate and aggregate
// expression buffers that DBCommon's TFilterExpr builds and evaluates them on records or groups of records.
// Buffer: a 10-byte header (ushort version, total size, 65535, node start 10, data start), then the nodes (int node
// class, int operator, one ushort operand each; node offsets count from the node start), then the data area
// (constants, field names and function names; data offsets count from the data start).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Elrevia.Vcl.DSIntf;

namespace MidasEngine
{
	/// <summary>
	/// Parses a DBCommon expression buffer into a tree of nodes, resolves field nodes against the
	/// dataset and turns constants into .NET values, with numbers as doubles. It evaluates that
	/// tree on one record image, or on a group of rows for aggregates. A comparison with a blank
	/// side gives false, and any exception during evaluation gives false from Test and null from
	/// Aggregate.
	/// </summary>
	sealed class Expr
	{
		// node classes and operators: the ordinals of DBCommon's NODEClass and TCANOperator
		const int nUNARY = 1, nBINARY = 2, nCOMPARE = 3, nFIELD = 4, nCONST = 5, nFUNC = 10, nLISTELEM = 11;
		const int coISBLANK = 1, coNOTBLANK = 2, coEQ = 3, coNE = 4, coGT = 5, coLT = 6, coGE = 7, coLE = 8, coNOT = 9, coAND = 10,
			coOR = 11, coMINUS = 15, coADD = 16, coSUB = 17, coMUL = 18, coDIV = 19, coMOD = 20, coREM = 21, coLIKE = 30, coIN = 31,
			coUPPER = 33, coLOWER = 34, coASSIGN = 37;

		sealed class Node
		{
			public int Cls, Op, NoCase, Part;
			public Node L, R;
			public List<Node> Args = new List<Node>();
			public object Const;
			public Fld Field;
			public string Func;
		}

		sealed class Ctx
		{
			public DSBase B;
			public byte[] Img;
			public List<Row> Group;
		}

		byte[] buf;
		int dataStart;
		Node root;

		/// <summary>Reads an expression buffer; null when it is malformed or names a field the dataset lacks.</summary>
		public static Expr Parse(DSBase b, byte[] buf)
		{
			try
			{
				if (buf.Length < 10) return null;
				var e = new Expr { buf = buf, dataStart = BitConverter.ToUInt16(buf, 8) };
				e.root = e.Read(b, 0, 0);
				return e;
			}
			catch (Exception) { return null; }
		}

		int Op(int node, int i) => BitConverter.ToUInt16(buf, 10 + node + 8 + 2 * i);

		string Text(int ofs) => Rec.Str(buf, dataStart + ofs, buf.Length - dataStart - ofs);

		Node Read(DSBase b, int node, int depth)
		{
			if (depth > 200) throw new FormatException();
			var n = new Node { Cls = BitConverter.ToInt32(buf, 10 + node), Op = BitConverter.ToInt32(buf, 14 + node) };
			switch (n.Cls)
			{
				case nUNARY: n.L = Read(b, Op(node, 0), depth + 1); break;
				case nBINARY:
					n.L = Read(b, Op(node, 0), depth + 1);
					if (n.Op == coIN) n.Args = List(b, Op(node, 1), depth); else n.R = Read(b, Op(node, 1), depth + 1);
					break;
				case nCOMPARE:
					n.NoCase = Op(node, 0);
					n.Part = Op(node, 1);
					n.L = Read(b, Op(node, 2), depth + 1);
					n.R = Read(b, Op(node, 3), depth + 1);
					break;
				case nFIELD:
					int no = Op(node, 0);
					string name = Text(Op(node, 1));
					n.Field = no >= 1 && no <= b.Fields.Count && string.Equals(b.Fields[no - 1].Name, name, StringComparison.OrdinalIgnoreCase)
						? b.Fields[no - 1] : b.Fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
					if (n.Field == null) throw new FormatException();
					break;
				case nCONST: n.Const = Constant(Op(node, 0), Op(node, 1), dataStart + Op(node, 2)); break;
				case nFUNC:
					n.Func = Text(Op(node, 0)).ToUpperInvariant();
					n.Args = Op(node, 1) == 0 ? new List<Node>() : List(b, Op(node, 1), depth);
					break;
				default: throw new FormatException();
			}
			return n;
		}

		List<Node> List(DSBase b, int elem, int depth)
		{
			var l = new List<Node>();
			while (true)
			{
				if (BitConverter.ToInt32(buf, 10 + elem) != nLISTELEM) throw new FormatException();
				l.Add(Read(b, Op(elem, 0), depth + 1));
				elem = Op(elem, 1);
				if (elem == 0 || l.Count > 1000) return l;
			}
		}

		object Constant(int type, int size, int o)
		{
			switch (type)
			{
				case T.ZSTRING: return Rec.Str(buf, o, size);
				case T.DATE: return Rec.FromMSecs(BitConverter.ToInt32(buf, o) * 86400000.0);
				case T.TIME: return DateTime.MinValue.AddMilliseconds(BitConverter.ToInt32(buf, o));
				case T.DATETIME: return Rec.FromMSecs(BitConverter.ToInt64(buf, o));
				case T.BOOL: return BitConverter.ToInt16(buf, o) != 0;
				case T.INT16: return (double)BitConverter.ToInt16(buf, o);
				case T.UINT16: return (double)BitConverter.ToUInt16(buf, o);
				case T.INT32: return (double)BitConverter.ToInt32(buf, o);
				case T.INT64: return (double)BitConverter.ToInt64(buf, o);
				case T.FLOAT: return BitConverter.ToDouble(buf, o);
				case T.BCD: case T.FMTBCD:
					var b = new byte[34];
					Array.Copy(buf, o, b, 0, Math.Min(size, 34));
					return (double)Rec.Bcd(b, 0);
				case T.SQLTS:
					var f = new Fld { Type = T.SQLTS, Ofs = 0, NullOfs = 16, Len = 16 };
					var r = new byte[17];
					Array.Copy(buf, o, r, 0, 16);
					return Rec.Val(null, r, f);
				default: throw new FormatException();
			}
		}

		public bool Test(DSBase b, byte[] img)
		{
			try { return Eval(root, new Ctx { B = b, Img = img }) is bool v && v; }
			catch (Exception) { return false; }
		}

		public object Aggregate(DSBase b, List<Row> group)
		{
			try { return Eval(root, new Ctx { B = b, Img = group.Count > 0 ? group[0].Data : b.NewImage(), Group = group }); }
			catch (Exception) { return null; }
		}

		static bool Agg(string f) => f == "SUM" || f == "COUNT" || f == "MIN" || f == "MAX" || f == "AVG";

		object Eval(Node n, Ctx c)
		{
			switch (n.Cls)
			{
				case nFIELD: return Rec.Val(c.B, c.Img, n.Field);
				case nCONST: return n.Const;
				case nUNARY:
					object u = Eval(n.L, c);
					switch (n.Op)
					{
						case coISBLANK: return u == null;
						case coNOTBLANK: return u != null;
						case coNOT: return u is bool ub ? (object)!ub : null;
						case coMINUS: return u == null ? null : (object)(-Convert.ToDouble(u));
						case coUPPER: return u?.ToString().ToUpperInvariant();
						case coLOWER: return u?.ToString().ToLowerInvariant();
						default: throw new NotSupportedException();
					}
				case nCOMPARE:
					object fv = Eval(n.L, c), cv = Eval(n.R, c);
					if (fv == null || cv == null) return false;
					string s = Convert.ToString(fv), p = Convert.ToString(cv);
					if (n.Op == coLIKE) return Like(s, p, n.NoCase != 0);
					if (n.Part > 0 && s.Length > n.Part) s = s.Substring(0, n.Part);
					return Relate(n.Op, Rec.Compare(s, p, n.NoCase != 0));
				case nFUNC: return Func(n, c);
			}
			if (n.Op == coAND || n.Op == coOR)
			{
				bool l = Eval(n.L, c) is bool lb && lb;
				if (n.Op == coAND && !l) return false;
				if (n.Op == coOR && l) return true;
				return Eval(n.R, c) is bool rb && rb;
			}
			object a = Eval(n.L, c);
			if (n.Op == coIN) return a != null && n.Args.Any(x => { object v = Eval(x, c); return v != null && Rec.Compare(a, v, false) == 0; });
			object bv = Eval(n.R, c);
			if (n.Op == coASSIGN) return bv;
			if (a == null || bv == null) return n.Op >= coEQ && n.Op <= coLE ? (object)false : null;
			switch (n.Op)
			{
				case coEQ: case coNE: case coGT: case coLT: case coGE: case coLE: return Relate(n.Op, Rec.Compare(a, bv, false));
				case coLIKE: return Like(Convert.ToString(a), Convert.ToString(bv), false);
				case coADD:
					if (a is string || bv is string) return Convert.ToString(a) + Convert.ToString(bv);
					if (a is DateTime da) return da.AddDays(Convert.ToDouble(bv));
					return Convert.ToDouble(a) + Convert.ToDouble(bv);
				case coSUB:
					if (a is DateTime d1 && bv is DateTime d2) return (d1 - d2).TotalDays;
					if (a is DateTime d3) return d3.AddDays(-Convert.ToDouble(bv));
					return Convert.ToDouble(a) - Convert.ToDouble(bv);
				case coMUL: return Convert.ToDouble(a) * Convert.ToDouble(bv);
				case coDIV: return Convert.ToDouble(bv) == 0 ? null : (object)(Convert.ToDouble(a) / Convert.ToDouble(bv));
				case coMOD: case coREM: return Convert.ToDouble(bv) == 0 ? null : (object)(Convert.ToDouble(a) % Convert.ToDouble(bv));
				default: throw new NotSupportedException();
			}
		}

		static bool Relate(int op, int c) =>
			op == coEQ ? c == 0 : op == coNE ? c != 0 : op == coGT ? c > 0 : op == coLT ? c < 0 : op == coGE ? c >= 0 : c <= 0;

		object Func(Node n, Ctx c)
		{
			if (Agg(n.Func))
			{
				if (c.Group == null) throw new NotSupportedException();
				Node arg = n.Args.Count > 0 ? n.Args[0] : null;
				var values = new List<object>();
				foreach (Row r in c.Group)
				{
					object v = arg == null || arg.Cls == nCONST ? 1.0 : Eval(arg, new Ctx { B = c.B, Img = r.Data });
					if (v != null) values.Add(v);
				}
				switch (n.Func)
				{
					case "COUNT": return (double)values.Count;
					case "SUM": return values.Count == 0 ? null : (object)values.Sum(v => Convert.ToDouble(v));
					case "AVG": return values.Count == 0 ? null : (object)values.Average(v => Convert.ToDouble(v));
					default:
						object best = null;
						foreach (object v in values)
							if (best == null || (Rec.Compare(v, best, false) < 0) == (n.Func == "MIN")) best = v;
						return best;
				}
			}
			object[] a = n.Args.Select(x => Eval(x, c)).ToArray();
			if (n.Func == "GETDATE") return DateTime.Now;
			if (a.Length == 0 || a[0] == null) return null;
			string s = Convert.ToString(a[0]);
			DateTime d = a[0] is DateTime dt ? dt : DateTime.MinValue;
			switch (n.Func)
			{
				case "UPPER": return s.ToUpperInvariant();
				case "LOWER": return s.ToLowerInvariant();
				case "TRIM": return s.Trim();
				case "TRIMLEFT": return s.TrimStart();
				case "TRIMRIGHT": return s.TrimEnd();
				case "SUBSTRING":
					int from = Math.Max(1, a.Length > 1 ? Convert.ToInt32(a[1]) : 1) - 1;
					if (from >= s.Length) return "";
					int len = a.Length > 2 ? Convert.ToInt32(a[2]) : s.Length - from;
					return s.Substring(from, Math.Max(0, Math.Min(len, s.Length - from)));
				case "YEAR": return (double)d.Year;
				case "MONTH": return (double)d.Month;
				case "DAY": return (double)d.Day;
				case "HOUR": return (double)d.Hour;
				case "MINUTE": return (double)d.Minute;
				case "SECOND": return (double)d.Second;
				case "DATE": return d.Date;
				case "TIME": return DateTime.MinValue + d.TimeOfDay;
				default: throw new NotSupportedException();
			}
		}

		/// <summary>SQL LIKE: % matches any run of characters, _ one character.</summary>
		static bool Like(string s, string p, bool noCase)
		{
			if (noCase) { s = s.ToUpperInvariant(); p = p.ToUpperInvariant(); }
			int si = 0, pi = 0, star = -1, mark = 0;
			while (si < s.Length)
			{
				if (pi < p.Length && (p[pi] == '_' || p[pi] == s[si])) { si++; pi++; }
				else if (pi < p.Length && p[pi] == '%') { star = pi++; mark = si; }
				else if (star >= 0) { pi = star + 1; si = ++mark; }
				else return false;
			}
			while (pi < p.Length && p[pi] == '%') pi++;
			return pi == p.Length;
		}

		/// <summary>The type of an aggregate's result: COUNT an integer, MIN and MAX the type of their field, the rest a
		/// float.</summary>
		public void ResultDesc(DSBase b, ref DSFLDDesc d)
		{
			d.szName = "";
			d.iFldType = T.FLOAT;
			if (root.Cls == nFUNC && root.Func == "COUNT") d.iFldType = T.INT32;
			else if (root.Cls == nFUNC && (root.Func == "MIN" || root.Func == "MAX") && root.Args.Count > 0 && root.Args[0].Cls == nFIELD)
			{
				Fld f = root.Args[0].Field;
				switch (f.Type)
				{
					case T.ZSTRING: d.iFldType = T.ZSTRING; d.iUnits1 = f.Units1; break;
					case T.DATE: case T.TIME: case T.DATETIME: d.iFldType = f.Type; break;
					case T.INT16: case T.INT32: case T.UINT16: d.iFldType = T.INT32; break;
				}
			}
			d.iFldLen = Fld.LenOf(d.iFldType, d.iUnits1);
		}

		public static bool WriteValue(object v, DSFLDDesc d, IntPtr p)
		{
			try
			{
				switch (d.iFldType)
				{
					case T.INT32: Marshal.WriteInt32(p, Convert.ToInt32(v)); return true;
					case T.ZSTRING:
						byte[] s = T.Ansi.GetBytes(Convert.ToString(v));
						int n = Math.Min(s.Length, d.iFldLen - 1);
						Marshal.Copy(s, 0, p, n);
						Marshal.WriteByte(p, n, 0);
						return true;
					case T.DATE: Marshal.WriteInt32(p, (int)(Rec.ToMSecs((DateTime)v) / 86400000.0)); return true;
					case T.TIME: Marshal.WriteInt32(p, (int)((DateTime)v).TimeOfDay.TotalMilliseconds); return true;
					case T.DATETIME: Marshal.WriteInt64(p, BitConverter.DoubleToInt64Bits(Rec.ToMSecs((DateTime)v))); return true;
					default:
						if (v is DateTime) return false;
						Marshal.WriteInt64(p, BitConverter.DoubleToInt64Bits(Convert.ToDouble(v)));
						return true;
				}
			}
			catch (Exception) { return false; }
		}
	}
}
