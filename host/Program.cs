// The start: plays the host's part (signs the user in, opens the Cashiering Setup window, then reads one browser command a line).
using System;
using Welririx.UI.Web;

namespace CashieringHost
{
	/// <summary>
	/// Console start of the Cashiering Setup: CashieringHost [--db FILE] [--user NAME].
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string sDb = "cashiering.db";
			string sUser = "admin";
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--db")
					sDb = args[i + 1];
				else if (args[i] == "--user")
					sUser = args[i + 1];
				else
				{
					Console.Error.WriteLine("usage: CashieringHost [--db FILE] [--user NAME]");
					return 2;
				}
			}

			Welririx.Core.ServerApplication.Start(sDb, sUser);
			AppHost oHost = new AppHost(Console.Out);
			oHost.Open("Welririx.Cashiering.CashieringSetupApplet");

			string sLine;
			while ((sLine = Console.ReadLine()) != null)
			{
				if (sLine.Trim().Length == 0)
					continue;
				oHost.Execute(sLine);
				if (sLine.Trim() == "quit")
					break;
			}
			return 0;
		}
	}
}
