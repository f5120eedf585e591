// A stand-in for Microsoft SQL Server, for this project's tests and examples on loopback. It
// speaks TDS 7.4 as far as the SqlClient of Mono needs (pre-login without encryption, login, SQL
// batches, RPC calls of procedures and sp_executesql, transactions, errors) and keeps its data in
// SQLite. It is not SQL Server: it runs the T-SQL that this project sends, nothing more.
//
// dotnet SqlServer.dll --port PORT --data FILE [--schema SCRIPT]
//   PORT 0 takes a free port; the port is printed once the stand-in listens on 127.0.0.1.
//   SCRIPT (batches separated by GO lines) is applied when FILE is new.
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using SqlServerStandIn;

Dictionary<string, string> options = new();
for (int i = 0; i + 1 < args.Length; i += 2)
	options[args[i].TrimStart('-')] = args[i + 1];
string dataFile = Path.GetFullPath(options.GetValueOrDefault("data", "standin.db"));
bool isNew = !File.Exists(dataFile);
if (isNew && options.TryGetValue("schema", out string schema))
{
	using SqlEngine engine = new SqlEngine(dataFile);
	foreach (string batch in Regex.Split(File.ReadAllText(schema), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
		if (batch.Trim() != "")
			engine.ExecuteBatch(batch);
}

TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(options.GetValueOrDefault("port", "1433")));
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}, data in {dataFile}");
while (true)
{
	TcpClient client = listener.AcceptTcpClient();
	client.NoDelay = true;
	new Thread(() =>
	{
		using (client)
		{
			try
			{
				new TdsSession(client.GetStream(), dataFile).Run();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("session ended: " + e.Message);
			}
		}
	}) { IsBackground = true }.Start();
}
