// Stand-in for the UI suite's report engine (see README.md): only what this project calls. Its
// layout is a plain XML file of its own:
//   <Report Title="...">
//     <Table DataMember="table in the DataSet">
//       <Column Field="column name" Caption="heading (optional)" />
//     </Table>
//   </Report>
// The report lists the rows of each table in its columns, under the title.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
	public class XtraReport : IDisposable
	{
		/// <summary>
		/// Pages break every 50 text lines here, whatever the paper; the UI suite's report
		/// paginates by its page settings and band heights.
		/// </summary>
		const int LinesPerPage = 50;
		XElement layout;

		public object DataSource { get; set; }

		public void LoadLayout(Stream stream)
		{
			layout = XElement.Load(stream);
		}

		string Title => (string)layout.Attribute("Title") ?? "";

		/// <summary>Each table of the layout: its captions and the rows of its DataSet table.</summary>
		IEnumerable<(string[] Captions, List<string[]> Rows)> Tables()
		{
			// DataSource must be a DataSet here, and a DataMember it lacks falls back to its first
			// table; the UI suite's report also binds to lists and single tables.
			DataSet data = (DataSet)DataSource;
			foreach (XElement table in layout.Elements("Table"))
			{
				DataTable source = data.Tables[(string)table.Attribute("DataMember")] ?? data.Tables[0];
				XElement[] columns = table.Elements("Column").ToArray();
				yield return (columns.Select(c => (string)c.Attribute("Caption") ?? (string)c.Attribute("Field")).ToArray(),
					source.Rows.Cast<DataRow>().Select(row => columns.Select(c => Convert.ToString(row[(string)c.Attribute("Field")], CultureInfo.InvariantCulture)).ToArray()).ToList());
			}
		}

		/// <summary>The report as text lines, cut into pages.</summary>
		List<List<string>> Pages()
		{
			List<string> lines = new List<string> { Title, "" };
			foreach (var table in Tables())
			{
				int[] widths = table.Captions.Select((caption, i) => table.Rows.Select(r => r[i].Length).Concat(new[] { caption.Length }).Max()).ToArray();
				string Line(string[] texts) => string.Join("  ", texts.Select((text, i) => text.PadRight(widths[i])));
				lines.Add(Line(table.Captions));
				lines.Add(string.Join("  ", widths.Select(w => new string('-', w))));
				lines.AddRange(table.Rows.Select(Line));
				lines.Add("");
			}
			return Enumerable.Range(0, (lines.Count + LinesPerPage - 1) / LinesPerPage).Select(p => lines.Skip(p * LinesPerPage).Take(LinesPerPage).ToList()).ToList();
		}

		public void ExportToHtml(Stream stream)
		{
			StringBuilder html = new StringBuilder("<html><body>\n<h1>" + WebUtility.HtmlEncode(Title) + "</h1>\n");
			foreach (var table in Tables())
			{
				html.Append("<table border=\"1\">\n<tr>" + string.Concat(table.Captions.Select(c => "<th>" + WebUtility.HtmlEncode(c) + "</th>")) + "</tr>\n");
				foreach (string[] row in table.Rows)
					html.Append("<tr>" + string.Concat(row.Select(c => "<td>" + WebUtility.HtmlEncode(c) + "</td>")) + "</tr>\n");
				html.Append("</table>\n");
			}
			byte[] bytes = Encoding.UTF8.GetBytes(html.Append("</body></html>\n").ToString());
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>A PDF of A4 pages with the report's lines in Courier.</summary>
		public void ExportToPdf(Stream stream)
		{
			List<List<string>> pages = Pages();
			List<string> objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>" };
			List<int> pageIds = new List<int>();
			foreach (List<string> page in pages)
			{
				string content = "BT /F1 10 Tf 40 800 Td 14 TL\n" + string.Concat(page.Select(line =>
					"(" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*\n")) + "ET";
				objects.Add("<< /Length " + Encoding.GetEncoding(1252).GetByteCount(content) + " >>\nstream\n" + content + "\nendstream");
				objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + objects.Count + " 0 R >>");
				pageIds.Add(objects.Count);
			}
			objects[1] = "<< /Type /Pages /Kids [" + string.Join(" ", pageIds.Select(id => id + " 0 R")) + "] /Count " + pageIds.Count + " >>";
			MemoryStream pdf = new MemoryStream();
			Encoding encoding = Encoding.GetEncoding(1252);
			void Write(string text) { byte[] bytes = encoding.GetBytes(text); pdf.Write(bytes, 0, bytes.Length); }
			Write("%PDF-1.4\n");
			List<long> offsets = new List<long>();
			for (int i = 0; i < objects.Count; i++)
			{
				offsets.Add(pdf.Position);
				Write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
			}
			long xref = pdf.Position;
			Write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n" + string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
			Write("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
			pdf.WriteTo(stream);
		}

		/// <summary>All pages, one under the other, in one image.</summary>
		public void ExportToImage(Stream stream, ImageExportOptions options)
		{
			// The options' ExportMode is not read, so all pages always go into one image; the UI
			// suite's report follows the export mode.
			List<List<string>> pages = Pages();
			using (Font font = new Font(FontFamily.GenericMonospace, 10))
			using (Bitmap image = new Bitmap(800, Math.Max(1, pages.Count) * (LinesPerPage * 16 + 40)))
			using (Graphics graphics = Graphics.FromImage(image))
			{
				graphics.Clear(Color.White);
				for (int page = 0; page < pages.Count; page++)
				{
					int top = page * (LinesPerPage * 16 + 40);
					graphics.DrawRectangle(Pens.Gray, 0, top, 799, LinesPerPage * 16 + 39);
					for (int line = 0; line < pages[page].Count; line++)
						graphics.DrawString(pages[page][line], font, Brushes.Black, 20, top + 20 + line * 16);
				}
				image.Save(stream, options.Format);
			}
		}

		public void Dispose()
		{
			layout = null;
		}
	}
}
