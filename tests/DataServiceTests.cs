/*
 * Starts a separate DataService process for each test, wired to the shared SQL Server fixture's
 * connection string, and points the DataAccess client at the port that the start call reports
 * back. Each test sends a SQL query as UTF-8 bytes, and Row turns the service's byte answer back
 * into a DataSet and returns its first row. Dispose kills the process and waits for it to exit, so
 * no service outlives its test.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using Weldetra.DeveloperExpress.wsDataAccess;
using Xunit;

namespace Weldetra.Tests
{
	/// <summary>The DataAccess web-service client against the DataAccess service stand-in, which runs its
	/// requests on the SQL Server stand-in.</summary>
	[Collection("SqlServer")]
	public sealed class DataServiceTests : IDisposable
	{
		readonly Process m_service;
		readonly DataAccess m_client = new DataAccess();
		/// <summary>
		/// Execute takes the request by ref, so this is an assignable field; the first test checks
		/// that the bytes left in it still equal the ones sent.
		/// </summary>
		byte[] m_request = Encoding.UTF8.GetBytes("SELECT 'Rex' AS Name, 7 AS Age");

		public DataServiceTests(SqlServerFixture p_server)
		{
			// Port 0 is asked for and the real port comes back through the out argument; the
			// connection string is wrapped in quotes so it stays one argument.
			m_service = SqlServerFixture.Start("mono", "stubs/DataService/bin/Debug/net48/DataService.exe",
				"--port 0 --password secret --sql \"" + p_server.ConnectionString + "\"", out String port);
			m_client.Url = "http://127.0.0.1:" + port + "/DataAccess.asmx";
		}

		public void Dispose()
		{
			m_service.Kill();
			m_service.WaitForExit();
		}

		static DataRow Row(byte[] p_result)
		{
			DataSet data = new DataSet();
			// ReadSchema lets the XML's inline schema type the columns, which is why Age compares
			// as the int 7 below.
			data.ReadXml(new MemoryStream(p_result), XmlReadMode.ReadSchema);
			return data.Tables[0].Rows[0];
		}

		[Fact]
		public void ExecuteAnswersTheRowsAndFaultsOnAWrongPassword()
		{
			byte[] sent = m_request;
			DataRow row = Row(m_client.Execute(ref m_request, "Weldetra", "secret"));
			Assert.Equal(new object[] { "Rex", 7 }, row.ItemArray);
			Assert.Equal(sent, m_request);
			// A wrong password surfaces as a SOAP fault, and its message is compared word for
			// word.
			SoapException fault = Assert.Throws<SoapException>(() => m_client.Execute(ref m_request, "Weldetra", "guess"));
			Assert.Equal("The web service password is not valid.", fault.Message);
		}

		[Fact]
		public void ExecuteAsyncRaisesItsCompletionWithTheRows()
		{
			ExecuteCompletedEventArgs completed = null;
			ManualResetEvent done = new ManualResetEvent(false);
			// The handler keeps the event args and releases the wait, and the 20-second bound
			// turns a lost completion into a failure instead of a hang.
			m_client.ExecuteCompleted += (sender, e) => { completed = e; done.Set(); };
			m_client.ExecuteAsync(m_request, "Weldetra", "secret");
			Assert.True(done.WaitOne(TimeSpan.FromSeconds(20)));
			Assert.Equal("Rex", Row(completed.Result)["Name"]);
			// The completion args echo the request that was sent.
			Assert.Equal(m_request, completed.p_request);
		}
	}
}
