/*
 * Design-time behaviour for a picture box report control. Image URLs are stored as relative paths
 * when a UrlResolver service can supply one, resize handles are withheld in AutoSize mode, and
 * four action lists are registered. A change to Sizing is reported as a SizeF change too.
 * Initialize subscribes to ComponentChanging and Dispose unsubscribes; OnComponentChanging records
 * the size before the change and OnComponentChanged reports it as the old value.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms.Design;

using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Native.Data;

namespace DevExpress.XtraReports.Design {
	public class XRPictureBoxDesigner : XRControlDesigner {
		#region properties
		public string ImageUrl {
			get {
				return PictureBox.ImageUrl;
			}
			// With no UrlResolver service, or when it finds no relative path, the value is stored
			// exactly as given.
			set {
				UrlResolver urlResolver = GetService(typeof(UrlResolver)) as UrlResolver;
				string relPath;
				if(urlResolver != null && urlResolver.TryGetRelativePath(value, out relPath))
					PictureBox.ImageUrl = relPath;
				else
					PictureBox.ImageUrl = value;
			}
		}
		protected XRPictureBox PictureBox {
			get {
				return (XRPictureBox)Component;
			}
		}
		#endregion
		protected override void PreFilterProperties(IDictionary properties) {
			base.PreFilterProperties(properties);
			// Swaps in this designer's ImageUrl so property-grid edits pass through the setter
			// above.
			ReplaceProperty(properties, typeof(XRPictureBoxDesigner), "ImageUrl");
		}
		protected override SelectionRules GetSelectionRulesCore() {
			if(PictureBox != null) {
				// AutoSize permits moving only; every other mode also gets all four edge handles.
				if (PictureBox.Sizing == ImageSizeMode.AutoSize)
					return SelectionRules.Moveable;
				return SelectionRules.Moveable | SelectionRules.TopSizeable | SelectionRules.BottomSizeable | SelectionRules.LeftSizeable | SelectionRules.RightSizeable;
			}
			return base.GetSelectionRulesCore();
		}
		protected override void RegisterActionLists(DesignerActionListCollection list) {
			list.Add(new XRPictureBoxImageSourceDesignerActionList(this));
			list.Add(new XRPictureBoxImageUrlDesignerActionList(this));
			list.Add(new XRPictureBoxSizingAlignmentDesignerActionList(this));
			list.Add(new XRFormattingControlDesignerActionList(this));
		}
		protected override bool ShouldDrawReportExplorerImage { get { return PictureBox.ImageSource == null || PictureBox.IsBound; } }
		#region implementation
		/// <summary>
		/// Holds the SizeF captured just before Sizing changes, used as the old value in
		/// OnComponentChanged.
		/// </summary>
		SizeF previousSize;
		public override void Initialize(IComponent component) {
			base.Initialize(component);
			IComponentChangeService service = GetService<IComponentChangeService>();
			if (service != null) {
				service.ComponentChanging += OnComponentChanging;
			}
		}
		private void OnComponentChanging(object sender, ComponentChangingEventArgs e) {
			// The change service is shared, so events for other components are ignored.
			if (e.Component != Component) return;
			if (e.Member != null && e.Member.Name == "Sizing") {
				previousSize = PictureBox.SizeF;
				// Announces SizeF as changing alongside Sizing, before the new mode is applied.
				RaiseComponentChanging(PictureBox, "SizeF");
			}
		}
		public override void OnComponentChanged(ComponentChangedEventArgs e) {
			if (e.Member != null && e.Member.Name == "Sizing") {
				RaiseComponentChanged(PictureBox, "SizeF", previousSize, PictureBox.SizeF);
			}
			base.OnComponentChanged(e);
		}
		protected override void Dispose(bool disposing) {
			if (disposing) {
				IComponentChangeService service = GetService<IComponentChangeService>();
				if (service != null) {
					// Removes the handler added in Initialize so the service no longer calls a
					// disposed designer.
					service.ComponentChanging -= OnComponentChanging;
				}
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}
