/*
 * Tests parameters, field conversion and query-text helpers without a database. OneRecordDataSet
 * never opens a cursor and keeps one byte array per field, which is enough for fields to store,
 * read back and format values. The constructor pins the decimal and thousand separators, and the
 * tests check results as text or expect the matching error.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBCommon;
using Elrevia.Vcl.FMTBcd;
using Xunit;

namespace Tests.Vcl
{
	/// <summary>A dataset of one record, enough for fields to read and write their values.</summary>
	class OneRecordDataSet : TDataSet
	{
		/// <summary>
		/// Raw value bytes per field; a missing key and a null entry both mean the field is null.
		/// </summary>
		readonly Dictionary<TField, byte[]> values = new Dictionary<TField, byte[]>();
		public OneRecordDataSet() : base(null) { }
		protected override TGetResult GetRecord(IntPtr Buffer, TGetMode GetMode, bool DoCheck) => TGetResult.grEOF;
		protected override void InternalClose() { }
		protected override void InternalInitFieldDefs() { }
		protected override void InternalOpen() { }
		protected override bool IsCursorOpen() => false;
		/// <summary>
		/// Returns false for a null field; a zero buffer only asks whether a value exists, so
		/// nothing is copied.
		/// </summary>
		public override bool GetFieldData(TField Field, IntPtr Buffer)
		{
			byte[] b;
			if (!values.TryGetValue(Field, out b) || b == null) return false;
			if (Buffer != IntPtr.Zero) Marshal.Copy(b, 0, Buffer, b.Length);
			return true;
		}
		/// <summary>
		/// Copies Field.DataSize bytes from the buffer; a zero buffer stores null, which is how a
		/// field is cleared.
		/// </summary>
		protected override void SetFieldData(TField Field, IntPtr Buffer)
		{
			byte[] b = null;
			if (Buffer != IntPtr.Zero) Marshal.Copy(Buffer, b = new byte[Field.DataSize], 0, b.Length);
			values[Field] = b;
		}

		/// <summary>
		/// Names the field, sets its size only when one is given, then attaches it to this dataset;
		/// it returns the same field so the caller keeps a typed reference.
		/// </summary>
		public T Add<T>(T field, string name, int size = 0) where T : TField
		{
			field.FieldName = name;
			if (size > 0) field.Size = size;
			field.DataSet = this;
			return field;
		}
	}

	public class DbTests
	{
		public DbTests() { Elrevia.Vcl.SysUtils.Unit.DecimalSeparator = "."; Elrevia.Vcl.SysUtils.Unit.ThousandSeparator = ","; }

		[Fact]
		public void ParamsAreParsedFromSqlAndConvertValues()
		{
			TParams ps = new TParams();
			// Named markers become ? in the order they appear, while the colons inside the quoted
			// literal are left as they are.
			Assert.Equal("select * from QIWS.QCUSTCDT where STATE = ? and CDTLMT > ? and X = '::a:b'",
				ps.ParseSQL("select * from QIWS.QCUSTCDT where STATE = :STATE and CDTLMT > :LIMIT and X = '::a:b'", true));
			Assert.Equal("STATE,LIMIT", ps[0].Name + "," + ps[1].Name);
			// The name lookup ignores case, so limit finds LIMIT.
			TParam p = ps.ParamByName("limit");
			p.AsInteger = 500;
			Assert.Equal("500", p.AsString);
			Assert.Equal(TFieldType.ftInteger, p.DataType);
			p.AsFloat = 1234.5;
			Assert.Equal(1234, p.AsInteger);
			p.AsDateTime = new TDateTime(2020, 5, 17, 10, 30, 0, 0);
			// 10:30 is 630 of 1440 minutes, or 0.4375 of a day, added to 43968, the day serial of
			// 17 May 2020.
			Assert.Equal(43968.4375, p.AsFloat);
			p.AsBCD = TBcd.Parse("12345.678");
			Assert.Equal("12345.678", p.AsBCD.ToString());
			p.Clear();
			Assert.True(p.IsNull);
			// A parameter of no type takes its type from the value.
			ps[0].Value = new TDateTime(2020, 5, 17, 0, 0, 0, 0);
			Assert.Equal(TFieldType.ftDateTime, ps[0].DataType);
			Assert.Throws<EDatabaseError>(() => ps.ParamByName("NOPE"));
		}

		[Fact]
		public void FieldsConvertValidateAndFormat()
		{
			OneRecordDataSet ds = new OneRecordDataSet();
			TStringField name = ds.Add(new TStringField(null), "LSTNAM", 5);
			// Size 5 cuts Henderson to its first five characters.
			name.AsString = "Henderson";
			Assert.Equal("Hende", name.AsString);
			TIntegerField num = ds.Add(new TIntegerField(null), "CUSNUM");
			num.AsString = "938472";
			Assert.Equal(938472, num.AsInteger);
			Assert.Throws<EDatabaseError>(() => num.AsString = "abc");
			// 3e9 is past the Int32 range, so the integer field refuses it.
			Assert.Throws<OverflowException>(() => num.AsFloat = 3e9);
			num.MaxValue = 1000;
			Assert.Throws<EDatabaseError>(() => num.AsInteger = 5000);
			TFloatField limit = ds.Add(new TFloatField(null), "CDTLMT");
			limit.AsFloat = 1234.5;
			limit.DisplayFormat = "#,##0.00";
			Assert.Equal("1,234.50", limit.DisplayText);
			TBCDField due = ds.Add(new TBCDField(null), "BALDUE");
			due.AsFloat = 37.125;
			due.DisplayFormat = "0.00";
			// The two-decimal format rounds 37.125 up to 37.13.
			Assert.Equal("37.13", due.DisplayText);
			Assert.Same(limit, ds.FieldByName("cdtlmt"));
			TFMTBCDField amount = ds.Add(new TFMTBCDField(null), "AMOUNT", 8);
			amount.AsFloat = 1234.123456;
			Assert.Equal("1234.123456", amount.AsString);
		}

		[Fact]
		public void DetailClauseIndexAndTableCountComeFromTheQueryText()
		{
			TParams ps = new TParams();
			ps.CreateParam(TFieldType.ftString, "STATE", TParamType.ptInput);
			// The STATE condition is quoted with the given character and put first. The old where
			// clause follows after and, wrapped in parentheses, and order by stays at the end.
			Assert.Equal("select * from QIWS.QCUSTCDT  where \"STATE\" = ? and ( CDTLMT > 5 or CDTDUE > 0) order by LSTNAM",
				Elrevia.Vcl.DBCommon.Unit.AddParamSQLForDetail(ps, "select * from QIWS.QCUSTCDT where CDTLMT > 5 or CDTDUE > 0 order by LSTNAM", true, "\""));
			Assert.False(Elrevia.Vcl.DBCommon.Unit.IsMultiTableQuery("select * from QCUSTCDT where STATE = :STATE"));
			// A comma in the from list counts as more than one table.
			Assert.True(Elrevia.Vcl.DBCommon.Unit.IsMultiTableQuery("select * from A, B where A.X = B.X"));
			OneRecordDataSet ds = new OneRecordDataSet();
			ds.Add(new TStringField(null), "STATE", 2);
			ds.Add(new TIntegerField(null), "CDTLMT");
			TIndexDef index = Elrevia.Vcl.DBCommon.Unit.GetIndexForOrderBy("select * from T order by STATE, 2 desc", ds);
			// The ordinal 2 in order by means the dataset's second field, CDTLMT, which desc also
			// places in the descending list.
			Assert.Equal("STATE;CDTLMT", index.Fields);
			Assert.Equal("CDTLMT", index.DescFields);
		}

		// Field type to engine type, as DBClient passes it (38 entries in TFieldType order).
		static readonly byte[] Map = { 0, 1, 5, 6, 12, 4, 7, 7, 8, 2, 10, 11, 9, 15, 6, 3, 3, 3, 3, 3, 3, 3, 17, 1, 1, 18, 20, 21, 22, 23, 3, 3, 0, 0, 0, 1, 24, 25 };

		[Fact]
		public void FilterTextBecomesAnExpressionBufferOrAnError()
		{
			OneRecordDataSet ds = new OneRecordDataSet();
			ds.Add(new TStringField(null), "STATE", 2);
			ds.Add(new TIntegerField(null), "CDTLMT");
			// The parser turns the filter text into a buffer that records its own size; Map
			// supplies each field type's code for that buffer.
			TExprParser ep = new TExprParser(ds, "STATE = 'TX' and CDTLMT > 500", 0, 0, "", null, Map);
			Assert.Equal(ep.DataSize, ep.FilterData.Length);
			Assert.Equal(ep.DataSize, BitConverter.ToUInt16(ep.FilterData, 2));
			Assert.Equal(2, BitConverter.ToInt32(ep.FilterData, 10)); // root: a binary node (AND)
			// A dangling operator, an open string, an unclosed parenthesis, an unknown field and
			// an aggregate each raise EDatabaseError.
			foreach (string bad in new[] { "STATE = 'TX' and", "STATE = 'TX", "(CDTLMT > 5", "NOSUCH = 1", "SUM(CDTLMT) > 5" })
				Assert.Throws<EDatabaseError>(() => new TExprParser(ds, bad, 0, 0, "", null, Map));
		}
	}
}
