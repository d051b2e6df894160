/*
 * Opens a provider connection on a fresh copy of the sample library and reads one customer row. It
 * checks that each column comes back as a typed value: decimals for numeric columns, a string for
 * the name, DBNull for a null column and a long for a computed expression.
 */
using System;
using Elrevia.Data.Provider;
using Xunit;

namespace Tests.Provider
{
	public class ReaderTests
	{
		const string Assembly = "PS.Data.iSeries, Version=1.0.0.0, Culture=neutral, PublicKeyToken=df047b757d3f379a";

		internal static BdpConnection Open()
		{
			// Keys in any letter case; the assembly name holds commas.
			BdpConnection conn = new BdpConnection("DATABASE=*;username=;PassWord= ;assembly=" + Assembly);
			conn.Open();
			return conn;
		}

		[Fact]
		public void ValuesComeTypedByColumnAndNullAsDBNull()
		{
			SampleData.Use();
			BdpConnection conn = Open();
			BdpDataReader rdr = new BdpCommand("select CUSNUM, lstnam, STREET, BALDUE, CHGCOD * 2 AS TWICE from QIWS.QCUSTCDT where CUSNUM = 278115", conn).ExecuteReader();
			Assert.True(rdr.Read());
			Assert.Equal(278115m, rdr["cusnum"]);
			Assert.Equal("Tanaka", rdr["LSTNAM"]);
			Assert.Equal(DBNull.Value, rdr["STREET"]);
			Assert.Equal(33.90m, rdr["BALDUE"]);
			Assert.Equal(2L, rdr["TWICE"]);
			// Only one row has CUSNUM 278115, so a second Read returns false.
			Assert.False(rdr.Read());
			rdr.Close();
			conn.Close();
		}
	}
}
