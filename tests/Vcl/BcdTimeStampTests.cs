/*
 * Checks the BCD number type and the SQL timestamp type. For BCD values it covers arithmetic,
 * comparison, and round trips through text and bytes; for timestamps it covers field-by-field
 * arithmetic that carries or borrows across seconds, days, months and years. The constructor first
 * fixes the process-wide separators and formats, since parsing and formatting read them.
 */
using Elrevia.Delphi.System;
using Elrevia.Vcl.FMTBcd;
using Elrevia.Vcl.SqlTimSt;
using Elrevia.Vcl.SysUtils;
using Xunit;
using SU = Elrevia.Vcl.SysUtils.Unit;

namespace Tests.Vcl
{
	public class BcdTimeStampTests
	{
		public BcdTimeStampTests()
		{
			SU.DecimalSeparator = "."; SU.ThousandSeparator = ","; SU.DateSeparator = "/"; SU.TimeSeparator = ":";
			SU.ShortDateFormat = "m/d/yyyy"; SU.LongTimeFormat = "hh:nn:ss";
		}

		[Fact]
		public void BcdArithmeticAndTextRoundTrip()
		{
			TBcd a = TBcd.Parse("12345.678"), b = TBcd.Parse("-0.022");
			Assert.Equal("12345.656", (a + b).ToString());
			// Decimals add under multiplication: 12345.678 × -0.022 keeps 3 + 3 = 6 places, giving
			// -271.604916.
			Assert.Equal("-271.604916", (a * b).ToString());
			Assert.Equal("2.5", (TBcd.Parse("10") / TBcd.Parse("4")).ToString());
			Assert.Equal("12345.678", TBcd.FromBytes(TBcd.ToBytes(a)).ToString());
			// The pattern rounds to two places, so 12345.678 becomes 12,345.68.
			Assert.Equal("12,345.68", a.Format("#,##0.00"));
			Assert.Throws<EBcdDivByZero>(() => TBcd.Parse("1") / TBcd.Parse("0"));
			// A text divisor that reads as zero raises the same error as a BCD zero.
			Assert.Throws<EBcdDivByZero>(() => TBcd.Parse("5") / "0.00");
			// A carry out of the top digit widens the sum.
			Assert.Equal("100", (TBcd.Parse("99") + TBcd.Parse("1")).ToString());
			// Values of different scales compare by value; text below 1 keeps its leading zero.
			Assert.True(TBcd.Parse("1.5") > TBcd.Parse("1.25"));
			Assert.True(TBcd.Parse("2.50") == TBcd.Parse("2.5"));
			Assert.Equal(0, TBcd.Compare(TBcd.Parse("10"), TBcd.Parse("10.0")));
			Assert.Equal("0.125", TBcd.Parse("0.125").ToString());
			Assert.Equal("0.125", (TBcd.Parse("1") / TBcd.Parse("8")).ToString());
			Assert.Equal("0.999", (TBcd.Parse("1") - TBcd.Parse("0.001")).ToString());
		}

		[Fact]
		public void TimeStampsConvertAndCarryOver()
		{
			TSQLTimeStamp t = new TDateTime(2023, 12, 31, 23, 59, 30, 0);
			TSQLTimeStamp sec = new TSQLTimeStamp(); sec.Second = 45;
			// Adding 45 seconds to 23:59:30 on 31 December gives 00:00:15, and the carry runs
			// through day, month and year to 2024-1-1.
			TSQLTimeStamp sum = t + sec;
			Assert.Equal("2024-1-1 0:0:15", sum.Year + "-" + sum.Month + "-" + sum.Day + " " + sum.Hour + ":" + sum.Minute + ":" + sum.Second);
			// The one-argument timestamp acts here as a one-day amount: 31 January plus it gives 1
			// February.
			TSQLTimeStamp feb1 = (TSQLTimeStamp)new TDateTime(2024, 1, 31, 0, 0, 0, 0) + new TSQLTimeStamp(1);
			Assert.Equal("2/1", feb1.Month + "/" + feb1.Day);
			TSQLTimeStamp dayBefore = (TSQLTimeStamp)new TDateTime(2024, 3, 1, 10, 0, 0, 0) - new TSQLTimeStamp(1);
			Assert.Equal("2024-02-29 10:00:00", dayBefore.ToString("yyyy-mm-dd hh:nn:ss"));
			TSQLTimeStamp thirty = new TSQLTimeStamp(); thirty.Second = 30;
			Assert.Equal("09:59:45", ((TSQLTimeStamp)new TDateTime(2024, 3, 1, 10, 0, 15, 0) - thirty).ToString("hh:nn:ss"));
			TSQLTimeStamp month = new TSQLTimeStamp(); month.Month = 1;
			// One month back from 31 March is 31 February, which does not exist; the two days past
			// 29 February land on 2 March.
			Assert.Equal("2024-03-02", ((TSQLTimeStamp)new TDateTime(2024, 3, 31, 0, 0, 0, 0) - month).ToString("yyyy-mm-dd"));
			TDateTime back = t;
			Assert.Equal(new TDateTime(2023, 12, 31, 23, 59, 30, 0).Value, back.Value);
			Assert.Equal("2024-02-29 10:20:30", TSQLTimeStamp.Parse("2/29/2024 10:20:30").ToString("yyyy-mm-dd hh:nn:ss"));
			// 2024 has no 30 February, so Parse raises EConvertError, and the message is the
			// resource key.
			EConvertError e = Assert.Throws<EConvertError>(() => TSQLTimeStamp.Parse("2/30/2024"));
			Assert.Equal("Elrevia.Vcl.DBConsts:SCouldNotParseTimeStamp", e.Message);
		}
	}
}
