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
			String root = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "Weldetra.slnx")))
				root = Path.GetDirectoryName(root.TrimEnd('/'));
			String server = Path.Combine(root, "stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll");
			String schema = Path.Combine(root, "003_WeldetraDeveloperExpress/Database/Layouts.sql");
			m_process = Process.Start(new ProcessStartInfo("dotnet", String.Format("\"{0}\" --port 0 --data \"{1}\" --schema \"{2}\"", server, m_dataFile, schema))
			{
				UseShellExecute = false,
				RedirectStandardOutput = true
			});
			String line = m_process.StandardOutput.ReadLine() ?? throw new InvalidOperationException("The SQL Server stand-in did not start.");
			String port = line.Substring(line.IndexOf("127.0.0.1:") + 10).Split(',')[0];
			ConnectionString = "Data Source=127.0.0.1," + port + ";Initial Catalog=Weldetra;User ID=sa;Password=standin";
		}

		public String ConnectionString { get; }

		public void Dispose()
		{
			m_process.Kill();
			m_process.WaitForExit();
			foreach (String file in Directory.GetFiles(Path.GetDirectoryName(m_dataFile), Path.GetFileName(m_dataFile) + "*"))
				File.Delete(file);
		}
	}

	[CollectionDefinition("SqlServer")]
	public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
	{
	}
}
