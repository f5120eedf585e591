// Stand-in for the UI suite's grid export (see README.md): writes what the grid shows.
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraGrid
{
	/// <summary>Writes the grid's visible columns and rows: XLSX as an Office Open XML workbook, XLS as
	/// an XML spreadsheet (which spreadsheet programs open), HTML as a table, text with the
	/// separator and quoting that the options say.</summary>
	internal static class GridExport
	{
		static readonly XNamespace Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
		static readonly XNamespace Spreadsheet = "urn:schemas-microsoft-com:office:spreadsheet";

		public static void Write(string path, string type, GridTable table, TextExportOptions options)
		{
			string[][] lines = new[] { table.Captions }.Concat(table.Rows).ToArray();
			switch (type)
			{
				case "XLSX":
					WriteXlsx(path, lines);
					break;
				case "XLS":
					new XDocument(new XProcessingInstruction("mso-application", "progid=\"Excel.Sheet\""),
						new XElement(Spreadsheet + "Workbook", new XAttribute(XNamespace.Xmlns + "ss", Spreadsheet),
							new XElement(Spreadsheet + "Worksheet", new XAttribute(Spreadsheet + "Name", "Sheet1"),
								new XElement(Spreadsheet + "Table", lines.Select(line => new XElement(Spreadsheet + "Row",
									line.Select(text => new XElement(Spreadsheet + "Cell", new XElement(Spreadsheet + "Data", new XAttribute(Spreadsheet + "Type", "String"), text))))))))).Save(path);
					break;
				case "HTML":
					File.WriteAllText(path, "<html><body><table border=\"1\">\n" + string.Join("\n", lines.Select((line, i) =>
						"<tr>" + string.Concat(line.Select(text => string.Format(i == 0 ? "<th>{0}</th>" : "<td>{0}</td>", WebUtility.HtmlEncode(text)))) + "</tr>")) + "\n</table></body></html>\n", Encoding.UTF8);
					break;
				default:
					File.WriteAllLines(path, lines.Select(line => string.Join(options.Separator, line.Select(text =>
						options.QuoteStringsWithSeparators && (text.Contains(options.Separator) || text.Contains("\"")) ? "\"" + text.Replace("\"", "\"\"") + "\"" : text))), Encoding.UTF8);
					break;
			}
		}

		static void WriteXlsx(string path, string[][] lines)
		{
			XNamespace relationships = "http://schemas.openxmlformats.org/package/2006/relationships";
			XNamespace officeRelationships = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
			XNamespace types = "http://schemas.openxmlformats.org/package/2006/content-types";
			File.Delete(path);
			using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
			{
				void Part(string name, XElement content)
				{
					using (Stream stream = zip.CreateEntry(name).Open())
						new XDocument(content).Save(stream);
				}
				Part("[Content_Types].xml", new XElement(types + "Types",
					new XElement(types + "Default", new XAttribute("Extension", "rels"), new XAttribute("ContentType", "application/vnd.openxmlformats-package.relationships+xml")),
					new XElement(types + "Default", new XAttribute("Extension", "xml"), new XAttribute("ContentType", "application/xml")),
					new XElement(types + "Override", new XAttribute("PartName", "/xl/workbook.xml"), new XAttribute("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml")),
					new XElement(types + "Override", new XAttribute("PartName", "/xl/worksheets/sheet1.xml"), new XAttribute("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml"))));
				Part("_rels/.rels", new XElement(relationships + "Relationships", new XElement(relationships + "Relationship", new XAttribute("Id", "rId1"),
					new XAttribute("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument"), new XAttribute("Target", "xl/workbook.xml"))));
				Part("xl/_rels/workbook.xml.rels", new XElement(relationships + "Relationships", new XElement(relationships + "Relationship", new XAttribute("Id", "rId1"),
					new XAttribute("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet"), new XAttribute("Target", "worksheets/sheet1.xml"))));
				Part("xl/workbook.xml", new XElement(Main + "workbook", new XAttribute(XNamespace.Xmlns + "r", officeRelationships),
					new XElement(Main + "sheets", new XElement(Main + "sheet", new XAttribute("name", "Sheet1"), new XAttribute("sheetId", 1), new XAttribute(officeRelationships + "id", "rId1")))));
				Part("xl/worksheets/sheet1.xml", new XElement(Main + "worksheet", new XElement(Main + "sheetData", lines.Select((line, row) =>
					new XElement(Main + "row", new XAttribute("r", row + 1), line.Select(text => new XElement(Main + "c", new XAttribute("t", "inlineStr"),
						new XElement(Main + "is", new XElement(Main + "t", text)))))))));
			}
		}
	}
}
