/*
 * Renders a stored report layout against supplied data as HTML text, PDF bytes or a PNG image.
 * Each method loads the layout bytes into a new report, binds the DataSet, exports into a second
 * memory stream and returns that stream's contents. Calls share no state, and each report is
 * disposed before its method returns.
 */
using System.IO;
using System.Text;
using System.Data;
using System.Drawing.Imaging;

using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
	
namespace Weldetra.DeveloperExpress.Reports
{
	public class XtraReportsHelper
	{
		public string GetReportAsHTML(byte[] p_report, DataSet p_data)
		{														  
			string rtnValue;
			XtraReport xrReport = new XtraReport();
			MemoryStream dataStream = new MemoryStream();
			dataStream.Write(p_report, 0, p_report.Length);
			// Writing leaves the position at the end, so the stream is rewound for LoadLayout to
			// read from the first byte.
			dataStream.Seek(0, SeekOrigin.Begin);
			xrReport.LoadLayout(dataStream);
			xrReport.DataSource = p_data;
			dataStream.Close();

			dataStream = new MemoryStream();
			xrReport.ExportToHtml(dataStream);
			// ToArray copies the whole buffer whatever the stream position, and those bytes are
			// decoded as UTF-8.
			rtnValue = System.Text.Encoding.UTF8.GetString(dataStream.ToArray());
			dataStream.Close();
			dataStream.Dispose();

			xrReport.Dispose();
			return(rtnValue);
		}
		
		public byte[] GetReportAsPDF(byte[] p_report, DataSet p_data)
		{
			XtraReport xrReport = new XtraReport();
			MemoryStream dataStream = new MemoryStream();
			dataStream.Write(p_report, 0, p_report.Length);
			dataStream.Seek(0, SeekOrigin.Begin);
			xrReport.LoadLayout(dataStream);
			xrReport.DataSource = p_data;
			dataStream.Close();

			dataStream = new MemoryStream();
			xrReport.ExportToPdf(dataStream);
			byte[] rtnValue = dataStream.ToArray();
			dataStream.Close();
			dataStream.Dispose();

			xrReport.Dispose();
			return(rtnValue);
		}
		
		
		public byte[] GetReportAsImage(byte[] p_report, DataSet p_data)
		{
			XtraReport xrReport = new XtraReport();
			MemoryStream dataStream = new MemoryStream();
			dataStream.Write(p_report, 0, p_report.Length);
			dataStream.Seek(0, SeekOrigin.Begin);
			xrReport.LoadLayout(dataStream);
			xrReport.DataSource = p_data;
			dataStream.Close();

			dataStream = new MemoryStream();
			
			ImageExportOptions exportOptions = new ImageExportOptions();
			exportOptions.Format = ImageFormat.Png;
			// Single-file mode puts every page into one image.
			exportOptions.ExportMode = ImageExportMode.SingleFile;
			
			xrReport.ExportToImage(dataStream, exportOptions);
			byte[] rtnValue = dataStream.ToArray();
			dataStream.Close();
			dataStream.Dispose();

			xrReport.Dispose();
			return(rtnValue);
		}
		
	}
}
