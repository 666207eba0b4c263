using System;
using System.IO;
using Welririx.Core;
using Welririx.UI.Web;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Cashiering.Tests
{
	/// <summary>
	/// Starts the application as host/ does, on a fresh database, and opens the Cashiering Setup window.
	/// </summary>
	public static class TestHost
	{
		/// <summary>The database of the last Start.</summary>
		public static string DbPath { get; private set; }

		/// <summary>Fresh temp database, the user signed in, the setup window open.</summary>
		public static AppHost Start(string user = "admin")
		{
			DbPath = Path.Combine(Path.GetTempPath(), "cashiering-" + Guid.NewGuid().ToString("N") + ".db");
			return Restart(user);
		}

		/// <summary>Starts again on the same database (what a restart of the host does).</summary>
		public static AppHost Restart(string user = "admin")
		{
			ServerApplication.Start(DbPath, user);
			AppHost host = new AppHost(TextWriter.Null);
			Result res = host.Open("Welririx.Cashiering.CashieringSetupApplet");
			Assert.True(res.IsSuccess, res.Message);
			return host;
		}
	}
}
