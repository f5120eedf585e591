// A stand-in for the DataAccess.asmx web service, for this project's tests and examples on
// loopback. It answers the SOAP 1.1 call wtWebServices/Execute: with the configured password, it
// runs the request (SQL text in UTF-8) on the named catalog of the SQL Server (stand-in) and
// answers the rows as a DataSet written as XML, handing the request back; any other password
// gets a SOAP fault.
//
// mono DataService.exe --port PORT --password PASSWORD --sql "CONNECTION STRING"
//   PORT 0 takes a free port; the port is printed once it listens on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

static class Program
{
	static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
	static readonly XNamespace Service = "wtWebServices";

	static void Main(string[] args)
	{
		Dictionary<string, string> options = new Dictionary<string, string>();
		for (int i = 0; i + 1 < args.Length; i += 2)
			options[args[i].TrimStart('-')] = args[i + 1];
		int port = int.Parse(options.TryGetValue("port", out string given) ? given : "8731");
		if (port == 0)
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
		}
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("DataAccess service stand-in listening on 127.0.0.1:" + port);
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			try
			{
				Answer(context, options["password"], options["sql"]);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("request failed: " + e.Message);
			}
		}
	}

	static void Answer(HttpListenerContext p_context, string p_password, string p_sql)
	{
		XElement response;
		try
		{
			XElement call = XDocument.Load(p_context.Request.InputStream).Descendants(Service + "Execute").Single();
			byte[] request = Convert.FromBase64String((string)call.Element(Service + "p_request") ?? "");
			if ((string)call.Element(Service + "p_webservicePassword") != p_password)
				throw new UnauthorizedAccessException("The web service password is not valid.");
			response = new XElement(Service + "ExecuteResponse",
				new XElement(Service + "ExecuteResult", Convert.ToBase64String(Execute(Encoding.UTF8.GetString(request), (string)call.Element(Service + "p_catalog"), p_sql))),
				new XElement(Service + "p_request", Convert.ToBase64String(request)));
		}
		catch (Exception e)
		{
			p_context.Response.StatusCode = 500;
			response = new XElement(Soap + "Fault", new XElement("faultcode", e is UnauthorizedAccessException ? "soap:Client" : "soap:Server"), new XElement("faultstring", e.Message), new XElement("detail"));
		}
		byte[] body = Encoding.UTF8.GetBytes(new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", response))).ToString());
		p_context.Response.ContentType = "text/xml; charset=utf-8";
		p_context.Response.OutputStream.Write(body, 0, body.Length);
		p_context.Response.Close();
	}

	/// <summary>The rows that the SQL gives on the catalog, as a DataSet's XML with its schema.</summary>
	static byte[] Execute(string p_sql, string p_catalog, string p_connectionString)
	{
		SqlConnectionStringBuilder connection = new SqlConnectionStringBuilder(p_connectionString) { InitialCatalog = p_catalog };
		DataSet result = new DataSet("Result");
		using (SqlDataAdapter adapter = new SqlDataAdapter(p_sql, connection.ConnectionString))
			adapter.Fill(result);
		MemoryStream xml = new MemoryStream();
		result.WriteXml(xml, XmlWriteMode.WriteSchema);
		return xml.ToArray();
	}
}
