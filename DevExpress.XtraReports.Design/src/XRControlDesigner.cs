using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows.Forms.Design;

namespace DevExpress.XtraReports.Design {
	/// <summary>
	/// Base of the report controls' designers: the services of the host, the component's change
	/// notifications, and the members that the host reads (selection rules, smart-tag action
	/// lists, the report explorer's image), each filled in by the subclasses.
	/// </summary>
	public class XRControlDesigner : ComponentDesigner {
		public override void Initialize(IComponent component) {
			base.Initialize(component);
			IComponentChangeService service = GetService<IComponentChangeService>();
			if (service != null)
				service.ComponentChanged += OnChangeServiceComponentChanged;
		}
		protected override void Dispose(bool disposing) {
			if (disposing) {
				IComponentChangeService service = GetService<IComponentChangeService>();
				if (service != null)
					service.ComponentChanged -= OnChangeServiceComponentChanged;
			}
			base.Dispose(disposing);
		}
		public T GetService<T>() where T : class {
			return GetService(typeof(T)) as T;
		}
		/// <summary>
		/// How the host lets the user move and size the control.
		/// </summary>
		public SelectionRules SelectionRules { get { return GetSelectionRulesCore(); } }
		protected virtual SelectionRules GetSelectionRulesCore() {
			return SelectionRules.Visible | SelectionRules.Moveable | SelectionRules.AllSizeable;
		}
		/// <summary>
		/// The smart-tag action lists, as the subclass registers them.
		/// </summary>
		public override DesignerActionListCollection ActionLists {
			get {
				DesignerActionListCollection list = new DesignerActionListCollection();
				RegisterActionLists(list);
				return list;
			}
		}
		protected virtual void RegisterActionLists(DesignerActionListCollection list) {
		}
		/// <summary>
		/// Whether the report explorer shows the control's type image for it.
		/// </summary>
		public bool DrawsReportExplorerImage { get { return ShouldDrawReportExplorerImage; } }
		protected virtual bool ShouldDrawReportExplorerImage { get { return true; } }
		/// <summary>
		/// Called for each change of the component, once Initialize has subscribed to them.
		/// </summary>
		public virtual void OnComponentChanged(ComponentChangedEventArgs e) {
		}
		void OnChangeServiceComponentChanged(object sender, ComponentChangedEventArgs e) {
			if (e.Component == Component)
				OnComponentChanged(e);
		}
		protected void RaiseComponentChanging(IComponent component, string memberName) {
			IComponentChangeService service = GetService<IComponentChangeService>();
			if (service != null)
				service.OnComponentChanging(component, TypeDescriptor.GetProperties(component)[memberName]);
		}
		protected void RaiseComponentChanged(IComponent component, string memberName, object oldValue, object newValue) {
			IComponentChangeService service = GetService<IComponentChangeService>();
			if (service != null)
				service.OnComponentChanged(component, TypeDescriptor.GetProperties(component)[memberName], oldValue, newValue);
		}
		/// <summary>
		/// Puts the designer's own property of that name in place of the component's, so that
		/// the host's reads and writes go through the designer.
		/// </summary>
		protected void ReplaceProperty(IDictionary properties, Type designerType, string name) {
			PropertyDescriptor original = (PropertyDescriptor)properties[name];
			if (original != null)
				properties[name] = new DesignerPropertyDescriptor(this, designerType.GetProperty(name), original);
		}
		/// <summary>
		/// A property of the component that the designer reads and writes, with the component's
		/// attributes, announcing each change through the change service.
		/// </summary>
		class DesignerPropertyDescriptor : PropertyDescriptor {
			readonly XRControlDesigner designer;
			readonly PropertyInfo property;
			readonly PropertyDescriptor original;
			public DesignerPropertyDescriptor(XRControlDesigner designer, PropertyInfo property, PropertyDescriptor original) : base(original) {
				this.designer = designer;
				this.property = property;
				this.original = original;
			}
			public override Type ComponentType { get { return original.ComponentType; } }
			public override bool IsReadOnly { get { return !property.CanWrite; } }
			public override Type PropertyType { get { return property.PropertyType; } }
			public override bool CanResetValue(object component) { return false; }
			public override void ResetValue(object component) { }
			public override bool ShouldSerializeValue(object component) { return original.ShouldSerializeValue(component); }
			public override object GetValue(object component) {
				return property.GetValue(designer, null);
			}
			public override void SetValue(object component, object value) {
				IComponentChangeService service = designer.GetService<IComponentChangeService>();
				object oldValue = GetValue(component);
				if (service != null)
					service.OnComponentChanging(component, this);
				property.SetValue(designer, value, null);
				if (service != null)
					service.OnComponentChanged(component, this, oldValue, GetValue(component));
				OnValueChanged(component, EventArgs.Empty);
			}
		}
	}
}
