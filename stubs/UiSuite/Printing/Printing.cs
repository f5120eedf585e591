// Stand-in for the UI suite's printing (see README.md): only what this project calls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;

namespace DevExpress.XtraPrinting
{
	public class TextExportOptions
	{
		public string Separator { get; set; } = "\t";
		public bool QuoteStringsWithSeparators { get; set; }
	}

	public enum ImageExportMode
	{
		SingleFile,
		SingleFilePageByPage
	}

	public class ImageExportOptions
	{
		public ImageFormat Format { get; set; } = ImageFormat.Png;
		public ImageExportMode ExportMode { get; set; } = ImageExportMode.SingleFile;
	}

	public class PrintingSystem : Component, ISupportInitialize
	{
		public List<object> Links { get; } = new List<object>();
		public void BeginInit() { }
		public void EndInit() { }
	}

	/// <summary>Prints a grid: CreateDocument lays its rows out on pages, ShowPreviewDialog shows them.</summary>
	public class PrintableComponentLink : Component
	{
		List<string[]> pages;

		public object Component { get; set; }
		public PrintingSystem PrintingSystem { get; set; }
		public int PageCount => pages?.Count ?? 0;

		/// <summary>One page of text lines per 50 rows, each page with the column captions.</summary>
		public void CreateDocument()
		{
			// Component must be a GridControl here, and the pages hold its rows as padded text, 50
			// to a page; the UI suite's link prints other components too, in their painted look.
			GridTable table = ((GridControl)Component).Table();
			string Line(string[] texts) => string.Join("  ", texts.Select(text => (text ?? "").PadRight(18)));
			pages = Enumerable.Range(0, (table.Rows.Count + 49) / 50).DefaultIfEmpty(0)
				.Select(page => new[] { Line(table.Captions) }.Concat(table.Rows.Skip(page * 50).Take(50).Select(Line)).ToArray()).ToList();
		}

		public void ShowPreviewDialog()
		{
			if (pages == null)
				CreateDocument();
			int page = 0;
			using (PrintDocument document = new PrintDocument())
			using (Font font = new Font(FontFamily.GenericMonospace, 9))
			using (PrintPreviewDialog preview = new PrintPreviewDialog { Document = document })
			{
				document.BeginPrint += (sender, e) => page = 0;
				document.PrintPage += (sender, e) =>
				{
					e.Graphics.DrawString(string.Join("\n", pages[page]), font, Brushes.Black, e.MarginBounds.Location);
					e.HasMorePages = ++page < pages.Count;
				};
				preview.ShowDialog();
			}
		}
	}
}
