/*
 * Smart-tag action lists for report controls' designers. Each subclass hands the base the names of
 * the properties it shows and declares public properties of the same names, whose getters and
 * setters call GetValue and SetValue. GetSortedActionItems turns each name into an item in the
 * order given, and the host binds each item to this list's property of that name.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;

using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.Design {
	/// <summary>
	/// A smart-tag action list that offers some properties of the designer's component. Values
	/// are read and written through the component's property descriptors, so they pass through
	/// the designer and the host records each change.
	/// </summary>
	public abstract class XRControlDesignerActionList : DesignerActionList {
		/// <summary>
		/// The order here is the order of the smart tag's items. Each name must also be a public
		/// property of the subclass, since the host binds an item to the list's member of that
		/// name.
		/// </summary>
		readonly string[] propertyNames;
		protected XRControlDesignerActionList(XRControlDesigner designer, params string[] propertyNames) : base(designer.Component) {
			this.propertyNames = propertyNames;
		}
		public override DesignerActionItemCollection GetSortedActionItems() {
			DesignerActionItemCollection items = new DesignerActionItemCollection();
			// The name serves both as the bound member and as the shown caption.
			foreach (string name in propertyNames)
				items.Add(new DesignerActionPropertyItem(name, name));
			return items;
		}
		protected T GetValue<T>(string name) {
			// The name must be a property of the component. The cast unboxes value types, so T
			// must be the property's exact type, for example Color for ForeColor.
			return (T)TypeDescriptor.GetProperties(Component)[name].GetValue(Component);
		}
		protected void SetValue(string name, object value) {
			TypeDescriptor.GetProperties(Component)[name].SetValue(Component, value);
		}
	}
	public class XRPictureBoxImageSourceDesignerActionList : XRControlDesignerActionList {
		public XRPictureBoxImageSourceDesignerActionList(XRControlDesigner designer) : base(designer, "ImageSource") { }
		public ImageSource ImageSource { get { return GetValue<ImageSource>("ImageSource"); } set { SetValue("ImageSource", value); } }
	}
	public class XRPictureBoxImageUrlDesignerActionList : XRControlDesignerActionList {
		public XRPictureBoxImageUrlDesignerActionList(XRControlDesigner designer) : base(designer, "ImageUrl") { }
		public string ImageUrl { get { return GetValue<string>("ImageUrl"); } set { SetValue("ImageUrl", value); } }
	}
	public class XRPictureBoxSizingAlignmentDesignerActionList : XRControlDesignerActionList {
		public XRPictureBoxSizingAlignmentDesignerActionList(XRControlDesigner designer) : base(designer, "Sizing") { }
		public ImageSizeMode Sizing { get { return GetValue<ImageSizeMode>("Sizing"); } set { SetValue("Sizing", value); } }
	}
	public class XRFormattingControlDesignerActionList : XRControlDesignerActionList {
		/// <summary>
		/// Two names give two items, ForeColor listed above BackColor.
		/// </summary>
		public XRFormattingControlDesignerActionList(XRControlDesigner designer) : base(designer, "ForeColor", "BackColor") { }
		public Color ForeColor { get { return GetValue<Color>("ForeColor"); } set { SetValue("ForeColor", value); } }
		public Color BackColor { get { return GetValue<Color>("BackColor"); } set { SetValue("BackColor", value); } }
	}
}
