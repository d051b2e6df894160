/*
 * Runs the ConsoleSimple program's non-public static Main through reflection with console output
 * captured, and checks what it prints against the data SampleData.Use sets up, once with the
 * sample library and once without it.
 */
using System;
using System.IO;
using System.Reflection;
using Elrevia.Data.Common;
using Xunit;

namespace Tests.Console
{
	public class ConsoleTests
	{
		static string RunMain()
		{
			MethodInfo main = Type.GetType("ConsoleSimple.ConsoleTestiSeries, ConsoleSimple")
				.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
			TextWriter old = System.Console.Out;
			StringWriter output = new StringWriter();
			System.Console.SetOut(output);
			// Restoring the old writer in finally keeps a failing Main from leaving later tests
			// writing into this StringWriter; an exception thrown by Main arrives wrapped in
			// TargetInvocationException, which the second test unwraps.
			try { main.Invoke(null, new object[] { new string[0] }); }
			finally { System.Console.SetOut(old); }
			return output.ToString();
		}

		[Fact]
		public void PrintsEveryCustomerOfTheSampleLibrary()
		{
			SampleData.Use();
			string[] lines = RunMain().TrimEnd().Split('\n');
			Assert.Equal("Connection to iSeries database system...Done.", lines[0].TrimEnd());
			Assert.Equal("CustNo: Name (Street)", lines[1].TrimEnd());
			Assert.Equal(14, lines.Length);
			Assert.Contains("204518: Halvorsn (41 Birchwood)", lines);
			// The customer without a street prints it as empty text.
			Assert.Contains("278115: Tanaka ()", lines);
		}

		[Fact]
		public void FailsWithTheDriversTextWithoutTheLibrary()
		{
			SampleData.Use(withSample: false);
			TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => RunMain());
			Assert.IsType<BdpException>(e.InnerException);
			Assert.Contains("QCUSTCDT", e.InnerException.Message);
		}
	}
}
