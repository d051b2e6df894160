using System;
using System.IO;
using Xunit;

// Tests share the process-wide data-folder setting of the driver stand-in, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Points the iSeries driver stand-in at a fresh copy of the sample library built beside the tests.</summary>
	static class SampleData
	{
		public static string Use(bool withSample = true)
		{
			string dir = Path.Combine(Path.GetTempPath(), "qiws-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			if (withSample)
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "QIWS.db"), Path.Combine(dir, "QIWS.db"));
			Environment.SetEnvironmentVariable("DBEXPCA400_DATA", dir);
			return dir;
		}
	}
}
