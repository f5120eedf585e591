/*
 * Calls the DataAccess web service's Execute three times with a UTF-8 SQL query and a password:
 * first synchronously, then asynchronously with a handler that sets an event the caller waits on
 * for up to 30 seconds, then with a wrong password. A SOAP fault from any call ends the sequence
 * at the catch. Each answer is read as DataSet XML with its schema and printed row by row.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using Weldetra.DeveloperExpress.wsDataAccess;

namespace Weldetra.Examples
{
	/// <summary>The DataAccess web-service client, against the DataAccess service stand-in that App.config names.</summary>
	static class ServiceExample
	{
		public static int Run(String p_password)
		{
			DataAccess service = new DataAccess();
			Console.WriteLine("Service: " + service.Url);
			byte[] request = Encoding.UTF8.GetBytes("SELECT LayoutID, LayoutTitle, LayoutKey FROM Layouts ORDER BY LayoutID");
			try
			{
				Print("Execute", service.Execute(ref request, "Weldetra", p_password));
				Console.WriteLine("Request handed back: " + Encoding.UTF8.GetString(request));

				ManualResetEvent done = new ManualResetEvent(false);
				service.ExecuteCompleted += (sender, e) =>
				{
					if (e.Error != null)
						Console.WriteLine("ExecuteAsync failed: " + e.Error.Message);
					else
						Print("ExecuteAsync", e.Result);
					done.Set();
				};
				service.ExecuteAsync(request, "Weldetra", p_password);
				done.WaitOne(TimeSpan.FromSeconds(30));

				// A wrong password draws a SOAP fault with code Client, which the catch prints.
				service.Execute(ref request, "Weldetra", p_password + "-wrong");
			}
			catch (SoapException e)
			{
				Console.WriteLine("Fault: {0} ({1})", e.Message, e.Code.Name);
			}
			return 0;
		}

		static void Print(String p_call, byte[] p_result)
		{
			DataSet rows = new DataSet();
			rows.ReadXml(new MemoryStream(p_result), XmlReadMode.ReadSchema);
			Console.WriteLine("{0}: {1} rows", p_call, rows.Tables.Count == 0 ? 0 : rows.Tables[0].Rows.Count);
			foreach (DataTable table in rows.Tables)
				foreach (DataRow row in table.Rows)
					Console.WriteLine("  " + String.Join(" | ", row.ItemArray));
		}
	}
}
