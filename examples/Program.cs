/*
 * Picks an example by the first argument and returns its exit code, 0 for examples that return
 * nothing; a missing or unknown argument prints usage and returns 2. report needs LAYOUT and OUT
 * after it, and service defaults its password to standin.
 */
using System;

namespace Weldetra.Examples
{
	/// <summary>Runs the example of one part, chosen by the first argument.</summary>
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			switch (args.Length > 0 ? args[0] : "")
			{
				case "scheduler":
					SchedulerExample.Run();
					return 0;
				case "designer":
					DesignerExample.Run();
					return 0;
				case "grid":
					GridExample.Run();
					return 0;
				case "report":
					GridExample.Report(args[1], args[2]);
					return 0;
				case "service":
					return ServiceExample.Run(args.Length > 1 ? args[1] : "standin");
				case "data":
					return DataAccessExample.Run();
				default:
					Console.Error.WriteLine("usage: Examples.exe designer|scheduler|grid|report LAYOUT OUT|data|service [PASSWORD]");
					return 2;
			}
		}
	}
}
