/*
 * Checks the library's variant helper through its conversion, comparison, arithmetic and array
 * entry points, each test calling static members of VH or VU directly. The helper reads shared
 * static settings: the decimal and date separators, the date format, and the null conversion and
 * comparison rules. The constructor sets these, and xUnit runs it before every test, so a test
 * that changes the null rule does not leak it into the next one.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Variants;
using Xunit;
using VH = Elrevia.Vcl.Variants.VariantHelper;
using VU = Elrevia.Vcl.Variants.Unit;

namespace Tests.Vcl
{
	public class VariantTests
	{
		public VariantTests()
		{
			Elrevia.Vcl.SysUtils.Unit.DecimalSeparator = ".";
			Elrevia.Vcl.SysUtils.Unit.ShortDateFormat = "yyyy/mm/dd";
			Elrevia.Vcl.SysUtils.Unit.DateSeparator = "-";
			VH.NullStrictConvert = true;
			VH.NullEqualityRule = TNullCompareRule.ncrLoose;
		}

		/// <summary>Operators are called by name only inside the library (C# takes them as operators here).</summary>
		static object Op(string name, params object[] args)
		{
			// Looks up the overload whose parameters are all object, one per argument, so
			// "op_Equality" with two arguments finds the (object, object) form. An exception
			// thrown inside the operator is rethrown as itself with its stack trace, so
			// Assert.Throws sees the library's exception type, not TargetInvocationException.
			try { return typeof(VH).GetMethod(name, Array.ConvertAll(args, a => typeof(object))).Invoke(null, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
		}

		[Fact]
		public void ConversionsBetweenTheSimpleTypes()
		{
			string s = VH.op_Implicit((object)42); Assert.Equal("42", s);
			int i = VH.op_Implicit((object)"123"); Assert.Equal(123, i);
			// 2.5 converts to 2, not 3, and true later converts to -1, not 1.
			i = VH.op_Implicit((object)2.5); Assert.Equal(2, i);
			double d = VH.op_Implicit((object)"1.5"); Assert.Equal(1.5, d);
			decimal m = VH.op_Implicit((object)"12.34"); Assert.Equal(12.34m, m);
			bool b = VH.op_Implicit((object)"True"); Assert.True(b);
			i = VH.op_Implicit((object)true); Assert.Equal(-1, i);
			// The '/' in ShortDateFormat stands for DateSeparator, set to "-" in the constructor,
			// so "2024-03-01" reads as 1 March 2024.
			TDateTime t = VH.op_Implicit((object)"2024-03-01"); Assert.Equal(new DateTime(2024, 3, 1).ToOADate(), t.Value);
			s = VH.op_Implicit((object)null); Assert.Equal("", s);
			Assert.Equal(8, VU.VarType("s"));
			Assert.True(VU.VarIsNull(VU.Null()));
			Assert.Throws<EVariantTypeCastError>(() => { int x = VH.op_Implicit(VU.Null()); });
			Assert.Throws<EVariantTypeCastError>(() => { int x = VH.op_Implicit((object)"abc"); });
			Assert.Throws<EVariantTypeCastOverflowError>(() => { short x = VH.op_Implicit((object)40000); });
		}

		[Fact]
		public void ComparisonsFollowTheNullRule()
		{
			// Under ncrLoose the string "10" equals the number 10, and Null equals Null. ncrStrict
			// makes Null unequal to Null and Null < 1 false, and ncrError makes the comparison
			// throw.
			Assert.Equal(true, Op("op_Equality", "10", 10));
			Assert.True(VH.op_GreaterThanOrEqual("b", "a"));
			Assert.Equal(TVariantRelationship.vrNotEqual, VU.VarCompareValue(1, VU.Null()));
			Assert.Equal(true, Op("op_Equality", VU.Null(), VU.Null()));
			VH.NullEqualityRule = TNullCompareRule.ncrStrict;
			Assert.Equal(false, Op("op_Equality", VU.Null(), VU.Null()));
			Assert.False(VH.op_LessThan(VU.Null(), 1));
			VH.NullEqualityRule = TNullCompareRule.ncrError;
			Assert.Throws<EVariantInvalidNullOpError>(() => VH.op_LessThan(VU.Null(), 1));
		}

		[Fact]
		public void ArithmeticWidensAndPropagatesNull()
		{
			// int.MaxValue + 1 comes back as the long 2147483648 instead of wrapping to
			// int.MinValue. Adding Null to anything gives DBNull.Value, and / on two integers
			// gives a double (7 / 2 = 3.5), while op_IntDivide truncates to 3.
			Assert.Equal(2147483648L, Op("op_Addition", int.MaxValue, 1));
			Assert.Equal("ab", Op("op_Addition", "a", "b"));
			Assert.Equal(3, Op("op_Addition", "1", 2));
			Assert.Equal(3.3m, Op("op_Addition", 1.1m, 2.2m));
			Assert.Equal(DBNull.Value, Op("op_Addition", VU.Null(), 1));
			Assert.Equal(3.5, Op("op_Division", 7, 2));
			Assert.Equal(3, VH.op_IntDivide(7, 2));
			Assert.Throws<DivideByZeroException>(() => Op("op_Division", 1, 0));
		}

		[Fact]
		public void VariantArraysKeepBoundsAndConvertItems()
		{
			// The bounds 1..5 are kept as given, and items of this array, made with type code 3,
			// turn "7" into 7 and refuse "x".
			object a = VU.VarArrayCreate(new[] { 1, 5 }, 3);
			Assert.Equal(new[] { 1, 5 }, new[] { VU.VarArrayLowBound(a, 1), VU.VarArrayHighBound(a, 1) });
			VH.set_Items(a, new[] { 2 }, "7");
			Assert.Equal(7, VH.get_Items(a, 2));
			Assert.Throws<EVariantTypeCastError>(() => VH.set_Items(a, new[] { 3 }, "x"));
			object of = VU.VarArrayOf(1, "two", 3.0);
			Assert.Equal("two", VH.get_Items(of, 1));
			Assert.Throws<EVariantNotAnArrayError>(() => VU.VarArrayHighBound(5, 1));
			Assert.Equal(new byte[] { 1, 2 }, VH.ToBytes(new byte[] { 1, 2 }));
		}
	}
}
