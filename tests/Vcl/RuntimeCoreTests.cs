/*
 * Checks text formatting, integer parsing limits, date conversions, the resource-key fallback, and
 * the string, mask and calendar helpers. The constructor pins the separators, date formats and
 * currency settings these results depend on, since they are process-wide.
 */
using System;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysUtils;
using Xunit;
using SU = Elrevia.Vcl.SysUtils.Unit;

namespace Tests.Vcl
{
	/// <summary>The runtime core's jobs, with the locale settings pinned.</summary>
	public class RuntimeCoreTests
	{
		public RuntimeCoreTests()
		{
			SU.DecimalSeparator = "."; SU.ThousandSeparator = ","; SU.DateSeparator = "/"; SU.TimeSeparator = ":";
			SU.ShortDateFormat = "m/d/yyyy"; SU.LongTimeFormat = "hh:nn:ss"; SU.CurrencyString = "$"; SU.CurrencyFormat = 0; SU.NegCurrFormat = 0;
		}

		[Fact]
		public void FormatWritesEachDirective()
		{
			Assert.Equal("Cart has 3 items at 4.50", SU.Format("%s has %d items at %.2f", "Cart", 3, 4.5));
			// %5d pads on the left to width 5, %-5s pads on the right, %x writes upper-case hex,
			// %3.3d pads to three digits, and %% is a literal.
			Assert.Equal("[   42][ab   ][FF][007]%", SU.Format("[%5d][%-5s][%x][%3.3d]%%", 42, "ab", 255, 7));
			// Index specifiers pick the arguments out of order.
			Assert.Equal("b a", SU.Format("%1:s %0:s", "a", "b"));
			// With CurrencyString $ and NegCurrFormat 0, %m writes -12.5 in parentheses.
			Assert.Equal("1,234,567.89|0.1|($12.50)", SU.Format("%n|%g|%m", 1234567.891, 0.1, -12.5));
			Assert.Throws<EConvertError>(() => SU.Format("%d", "x"));
			// Decimal text past the Int32 range is an error, not a wrap.
			Assert.StartsWith("Elrevia.Vcl.SysConst:SInvalidInteger", Assert.Throws<EConvertError>(() => SU.StrToInt("3000000000")).Message);
			// 2147483648 is one past Int32.MaxValue; the Int64 text below is one past
			// Int64.MaxValue.
			Assert.Throws<EConvertError>(() => SU.StrToInt("2147483648"));
			Assert.Throws<EConvertError>(() => SU.StrToInt64("9223372036854775808"));
			// The second section serves negatives, and -2.25 rounds away from zero to (2.3).
			Assert.Equal("(2.3)", SU.FormatFloat("0.0;(0.0);'zero'", -2.25));
		}

		[Fact]
		public void DatesConvertThroughTimeStampsAndText()
		{
			TDateTime d = new TDateTime(2024, 2, 29, 13, 5, 9, 250);
			TTimeStamp ts = SU.DateTimeToTimeStamp(d);
			// Date counts days with 1 January of year 1 as day 1; Time is milliseconds since
			// midnight, so 13 h 5 min 9.25 s is 47109250.
			Assert.Equal(new[] { 738945, 47109250 }, new[] { ts.Date, ts.Time });
			// The form Db's TParam uses: named parameters, milliseconds through Trunc.
			TTimeStamp back = SU.MSecsToTimeStamp(MSecs: Elrevia.Delphi.System.Unit.bfv(SU.TimeStampToMSecs(TimeStamp: ts)));
			Assert.Equal(d.Value, SU.TimeStampToDateTime(TimeStamp: back).Value);
			Assert.Equal("2/29/2024 13:05:09", SU.DateTimeToStr(d));
			// 31 December 1999 is serial day 36525 in the TDateTime value.
			Assert.Equal(36525.0, SU.StrToDate("12/31/1999").Value);
			EConvertError e = Assert.Throws<EConvertError>(() => SU.StrToDate("2/30/2024"));
			Assert.StartsWith("Elrevia.Vcl.SysConst:SInvalidDate", e.Message);
		}

		[Fact]
		public void ResourceLookupWithoutTextGivesTheKey()
		{
			Assert.Equal("Elrevia.Vcl.SqlConst:SMissingDLLName",
				Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SMissingDLLName"));
		}

		[Fact]
		public void MaskStringAndCalendarHelpers()
		{
			// Digits fill the mask's placeholders in order, and places left without input show the
			// blank character _.
			Assert.Equal("(555) 123-4___", Elrevia.Vcl.MaskUtils.Unit.FormatMaskText("(999) 000-0000;0;_", "5551234"));
			// > upper-cases the letters, and the ;1 section keeps the literals in the result.
			Assert.Equal("AB-123", Elrevia.Vcl.MaskUtils.Unit.FormatMaskText(">LL-000;1; ", "ab-123"));
			Assert.Equal("ef", Elrevia.Vcl.StrUtils.Unit.RightStr("abcdef", 2));
			// The search starts at position 3 and finds b at 4, counting positions from 1.
			Assert.Equal(4, Elrevia.Vcl.StrUtils.Unit.PosEx("b", "abcb", 3));
			Assert.Equal("R163", Elrevia.Vcl.StrUtils.Unit.Soundex("ROBERT"));
			Assert.Equal("T522", Elrevia.Vcl.StrUtils.Unit.Soundex("TYMCZAK"));
			Assert.Equal("R163", Elrevia.Vcl.StrUtils.Unit.Soundex("Robert"));
			Assert.Equal(29, Elrevia.Vcl.DateUtils.Unit.DaysInAMonth(2000, 2));
			// 2000 is a leap year because it is a multiple of 400; 1900 is a multiple of 100 only,
			// so it is not.
			Assert.Equal(28, Elrevia.Vcl.DateUtils.Unit.DaysInAMonth(1900, 2));
		}
	}
}
