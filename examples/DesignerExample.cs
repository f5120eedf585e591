/*
 * Hosts a picture box on a design surface as a report designer would. It registers a URL resolver
 * rooted in a temp folder and logs every component change. It then sets ImageUrl, ImageSource and
 * Sizing through property descriptors and prints what the designer reports for selection rules,
 * smart-tag items and the report explorer image. Leaving the using block disposes the surface
 * along with its host, component and designer.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Design;
using DevExpress.XtraReports.Native.Data;
using DevExpress.XtraReports.UI;

namespace Weldetra.Examples
{
	/// <summary>The designer host's part. A design surface creates a picture box, and so
	/// its designer, and the host edits it as a property grid and smart tags would.</summary>
	static class DesignerExample
	{
		public static void Run()
		{
			String baseFolder = Path.Combine(Path.GetTempPath(), "report-images");
			using (DesignSurface surface = new DesignSurface(typeof(UserControl)))
			{
				((IServiceContainer)surface.GetService(typeof(IServiceContainer))).AddService(typeof(UrlResolver), new UrlResolver(baseFolder));
				IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
				IComponentChangeService changes = (IComponentChangeService)surface.GetService(typeof(IComponentChangeService));
				changes.ComponentChanged += (sender, e) =>
					Console.WriteLine("  change service: {0} {1} -> {2}", e.Member == null ? "?" : e.Member.Name, e.OldValue, e.NewValue);

				// CreateComponent sites the picture box in the host's container, and GetDesigner
				// then returns the designer the host made for it.
				XRPictureBox picture = (XRPictureBox)host.CreateComponent(typeof(XRPictureBox), "picture1");
				XRPictureBoxDesigner designer = (XRPictureBoxDesigner)host.GetDesigner(picture);
				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(picture);

				// The first path lies under baseFolder and the second outside it; the stored value
				// is printed after each set.
				foreach (String url in new[] { Path.Combine(baseFolder, "logos", "logo.png"), "/srv/shared/banner.png" })
				{
					Console.WriteLine("ImageUrl set to {0}:", url);
					// Setting through the descriptor rather than the property goes through the
					// change service, so the handler above prints each change as a property grid
					// edit would.
					properties["ImageUrl"].SetValue(picture, url);
					Console.WriteLine("  stored: {0}", picture.ImageUrl);
				}

				Console.WriteLine("Selection rules, Sizing {0}: {1}", picture.Sizing, designer.SelectionRules);
				foreach (DesignerActionList list in designer.ActionLists)
					foreach (DesignerActionItem item in list.GetSortedActionItems())
						Console.WriteLine("Smart tag {0}: {1}", list.GetType().Name, ((DesignerActionPropertyItem)item).MemberName);
				Console.WriteLine("Report explorer image without an image source: {0}", designer.DrawsReportExplorerImage);

				// Gives the picture an image of known size, 48 by 32, against which the size
				// printed before the AutoSize step can be read.
				properties["ImageSource"].SetValue(picture, new ImageSource(new Bitmap(48, 32)));
				Console.WriteLine("Report explorer image with an image source: {0}", designer.DrawsReportExplorerImage);
				Console.WriteLine("Sizing set to AutoSize on a 48x32 image, size {0}:", picture.SizeF);
				properties["Sizing"].SetValue(picture, ImageSizeMode.AutoSize);
				Console.WriteLine("Selection rules, Sizing {0}: {1}", picture.Sizing, designer.SelectionRules);
			}
			Console.WriteLine("Design surface disposed.");
		}
	}
}
