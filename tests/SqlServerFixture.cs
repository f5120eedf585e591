using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Weldetra.Tests
{
	/// <summary>Starts the SQL Server stand-in on a free loopback port, with the layouts schema
	/// applied to a new data file, and stops it after the tests.</summary>
	public sealed class SqlServerFixture : IDisposable
	{
		readonly Process m_process;
		readonly String m_dataFile = Path.Combine(Path.GetTempPath(), "weldetra-tests-" + Guid.NewGuid().ToString("N") + ".db");

		public SqlServerFixture()
		{
			m_process = Start("dotnet", "stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll", String.Format("--port 0 --data \"{0}\" --schema \"{1}\"",
				m_dataFile, Path.Combine(Root, "Weldetra.DeveloperExpress/Database/Layouts.sql")), out String port);
			ConnectionString = "Data Source=127.0.0.1," + port + ";Initial Catalog=Weldetra;User ID=sa;Password=standin";
		}

		static String Root
		{
			get
			{
				String root = AppDomain.CurrentDomain.BaseDirectory;
				// Walks up from the output directory to the folder that holds Weldetra.slnx;
				// trimming the slash makes GetDirectoryName drop a whole folder.
				while (!File.Exists(Path.Combine(root, "Weldetra.slnx")))
					root = Path.GetDirectoryName(root.TrimEnd('/'));
				return root;
			}
		}

		/// <summary>Starts a stand-in of the repository and reads the loopback port it prints.</summary>
		public static Process Start(String p_host, String p_program, String p_arguments, out String p_port)
		{
			Process process = Process.Start(new ProcessStartInfo(p_host, String.Format("\"{0}\" {1}", Path.Combine(Root, p_program), p_arguments))
			{
				UseShellExecute = false,
				RedirectStandardOutput = true
			});
			String line = process.StandardOutput.ReadLine() ?? throw new InvalidOperationException(p_program + " did not start.");
			p_port = line.Substring(line.IndexOf("127.0.0.1:") + 10).Split(',')[0];
			return process;
		}

		public String ConnectionString { get; }

		public void Dispose()
		{
			m_process.Kill();
			m_process.WaitForExit();
			// Deletes the data file and any file whose name begins with it.
			foreach (String file in Directory.GetFiles(Path.GetDirectoryName(m_dataFile), Path.GetFileName(m_dataFile) + "*"))
				File.Delete(file);
		}
	}

	[CollectionDefinition("SqlServer")]
	public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
	{
	}
}
