// Stand-in for midas.dll's class objects and reconciliation (part of MidasEngine.dll). The native shim midas.dll
// calls Factory.GetClassObject through Mono's embedding API and returns the IClassFactory pointer it gives;
// the factory creates the engine's IDSBase, IDSCursor and IDSWriter objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.ActiveX;
using Elrevia.Vcl.DSIntf;

namespace MidasEngine
{
	public static class Factory
	{
		internal static readonly Guid DSBaseClass = new Guid("9E8D2FA1-591C-11D0-BF52-0020AF32BD64"),
			DSCursorClass = new Guid("9E8D2FA3-591C-11D0-BF52-0020AF32BD64"), DSWriterClass = new Guid("9E8D2FA5-591C-11D0-BF52-0020AF32BD64");

		/// <summary>The IClassFactory pointer for a class ID (pointed to by clsid), or zero for an unknown class.</summary>
		public static IntPtr GetClassObject(IntPtr clsid)
		{
			var id = (Guid)Marshal.PtrToStructure(clsid, typeof(Guid));
			if (id != DSBaseClass && id != DSCursorClass && id != DSWriterClass) return IntPtr.Zero;
			return Marshal.GetComInterfaceForObject(new ClassFactory(id), typeof(IClassFactory));
		}
	}

	[ComVisible(true)]
	public sealed class ClassFactory : IClassFactory
	{
		const int E_NOINTERFACE = unchecked((int)0x80004002), CLASS_E_NOAGGREGATION = unchecked((int)0x80040110);
		static readonly Guid IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
		readonly Guid clsid;

		public ClassFactory(Guid clsid) => this.clsid = clsid;

		public int CreateInstance(object unkOuter, Guid iid, out object obj)
		{
			obj = null;
			if (unkOuter != null) return CLASS_E_NOAGGREGATION;
			if (clsid == Factory.DSBaseClass) obj = new DSBase();
			else if (clsid == Factory.DSCursorClass) obj = new DSCursor();
			else obj = new DSWriter();
			if (iid != IUnknown && !obj.GetType().GetInterfaces().Any(t => t.GUID == iid)) { obj = null; return E_NOINTERFACE; }
			return 0;
		}

		public int LockServer(LongBool fLock) => 0;
	}

	/// <summary>IDSBase.Reconcile_MD: the changes the error packet does not report become final, unless it reports an
	/// abort (ERROR_RESPONSE 2, rrAbort: the provider rolled the whole batch back); for each reported one the callback
	/// decides (TReconcileAction ordinals: skip, abort, merge, correct, cancel, refresh).</summary>
	static class Reconciler
	{
		public static ushort Run(DSBase b, DSBase rec, DSBase delta, DSBase err, uint clientData, pfDSReconcile_MD callback)
		{
			var errors = new Dictionary<int, Row>();
			if (err.Fields.Count >= 6)
				foreach (Row e in err.Rows)
					if (!e.Dead && e.Data[err.Fields[0].NullOfs] == 0) errors[Rec.I32(e.Data, err.Fields[0].Ofs)] = e;
			bool aborted = errors.Values.Any(e => e.Data[err.Fields[1].NullOfs] == 0 && Rec.I32(e.Data, err.Fields[1].Ofs) == 2);
			var done = new HashSet<Row>();
			foreach (Row d in delta.Rows)
			{
				Row r = b.FindRow(d.SrcId);
				if (r == null || r.Dead || done.Contains(r)) continue;
				var pair = delta.Rows.Where(x => x.SrcId == d.SrcId).ToList();
				Row e = pair.Select(x => errors.TryGetValue(x.Id, out Row y) ? y : null).FirstOrDefault(y => y != null);
				done.Add(r);
				if (e == null) { if (!aborted) AcceptAll(b, r); continue; }
				Fld resp = err.Fields[1], msg = err.Fields[2], code = err.Fields[5];
				if (e.Data[resp.NullOfs] != 0) continue;
				string message = Rec.Str(e.Data, msg.Ofs, msg.Len);
				if (Rec.I32(e.Data, resp.Ofs) == 0 && message == "") { if (!aborted) AcceptAll(b, r); continue; }
				if (callback == null) continue;
				int action = Call(b, rec, err, e, r, message, e.Data[code.NullOfs] == 0 ? Rec.I32(e.Data, code.Ofs) : 0, clientData, callback, out byte[] corrected);
				if (action == 1) break;
				switch (action)
				{
					case 2: b.Accept(r); break;
					case 3: r.Data = corrected; break;
					case 4: b.Revert(r); break;
					case 5:
						b.Revert(r);
						byte[] conflict = Conflict(b, err, e);
						if (conflict != null) r.Data = conflict;
						break;
				}
			}
			b.Version++;
			b.Notify(null);
			return 0;
		}

		static void AcceptAll(DSBase b, Row r)
		{
			b.Accept(r);
			for (int i = 0; i < b.Fields.Count; i++)
				if (b.Fields[i].Nested != null)
					foreach (Row d in r.Det[i].ToList()) AcceptAll(b.Fields[i].Nested, d);
		}

		/// <summary>The values an error row carries, in the dataset's layout (its fields follow the six error fields).</summary>
		static byte[] Conflict(DSBase b, DSBase err, Row e)
		{
			if (err.Fields.Count != b.Fields.Count + 6) return null;
			byte[] img = b.NewImage();
			for (int i = 0; i < b.Fields.Count; i++)
			{
				Fld f = b.Fields[i], g = err.Fields[i + 6];
				if (f.Len != g.Len || f.Type == T.BLOB) continue;
				img[f.NullOfs] = e.Data[g.NullOfs];
				Array.Copy(e.Data, g.Ofs, img, f.Ofs, f.Len);
			}
			return img;
		}

		static int Call(DSBase b, DSBase rec, DSBase err, Row e, Row r, string message, int code, uint clientData, pfDSReconcile_MD callback, out byte[] corrected)
		{
			if (rec != null && rec.Fields.Count == b.Fields.Count)
			{
				rec.Rows.Clear();
				rec.Rows.Add(rec.CopyRow(b, r, true));
				rec.Version++;
			}
			byte[] conflict = Conflict(b, err, e);
			IntPtr upd = Marshal.AllocHGlobal(b.RecSize), org = IntPtr.Zero, cur = IntPtr.Zero;
			IntPtr msg = Marshal.StringToHGlobalAnsi(message), ctx = Marshal.StringToHGlobalAnsi("");
			try
			{
				Rec.Write(r.Data, upd);
				if (r.Orig != null) { org = Marshal.AllocHGlobal(b.RecSize); Rec.Write(r.Orig, org); }
				if (conflict != null) { cur = Marshal.AllocHGlobal(b.RecSize); Rec.Write(conflict, cur); }
				int kind = r.Attr == 4 ? 1 : r.Attr == 2 ? 2 : 0;
				int action = callback((int)clientData, code, kind, 0, msg, ctx, upd, org, cur, 0, IntPtr.Zero);
				corrected = Rec.Read(upd, b.RecSize);
				return action;
			}
			finally
			{
				foreach (IntPtr p in new[] { upd, org, cur, msg, ctx }) if (p != IntPtr.Zero) Marshal.FreeHGlobal(p);
			}
		}
	}
}
