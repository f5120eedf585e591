using System;
using System.Collections.Generic;
using Weldetra.Framework.BaseObjects;
using SortOrder = Weldetra.Framework.Enums.SortOrder;

namespace Weldetra.DeveloperExpress.BusinessObjects
{
	/// <summary>
	/// A saved grid layout: the grid (LayoutKey), user and machine it belongs to, and the layout
	/// data. It is new while it has no LayoutID.
	/// </summary>
	[Serializable]
	[System.CLSCompliant(true)]
	public class Layout : BaseClass
	{
		#region Public Properties

		public int LayoutID { get; set; }
		public string LayoutTitle { get; set; } = "";
		public string LayoutKey { get; set; } = "";
		public string UserKey { get; set; } = "";
		public string MachineKey { get; set; } = "";
		public bool DefaultLayout { get; set; }
		public byte[] LayoutData { get; set; }
		public DateTime DateCreated { get; set; }
		public string CreatedBy { get; set; } = "";
		public string UpdatedBy { get; set; } = "";

		#endregion

		#region Public Methods

		public override void Clear()
		{
			base.Clear();
			Assign(new Layout());
			Modified = false;
		}

		public override void Assign(BaseClass p_item)
		{
			base.Assign(p_item);

			if(!(p_item is Layout))
				throw new BaseException("Invalid type of object passed to the assign method.");

			Layout layout = (Layout)p_item;
			LayoutID = layout.LayoutID;
			LayoutTitle = layout.LayoutTitle;
			LayoutKey = layout.LayoutKey;
			UserKey = layout.UserKey;
			MachineKey = layout.MachineKey;
			DefaultLayout = layout.DefaultLayout;
			LayoutData = layout.LayoutData;
			DateCreated = layout.DateCreated;
			CreatedBy = layout.CreatedBy;
			UpdatedBy = layout.UpdatedBy;
			Modified = p_item.Modified;
		}

		public override bool IsNew()
		{
			return(LayoutID == 0);
		}

		#endregion
	}

	/// <summary>The layouts of a grid.</summary>
	[Serializable]
	public class LayoutCollection : List<Layout>
	{
		/// <summary>Makes this collection hold the layouts of another.</summary>
		public void Assign(LayoutCollection p_layouts)
		{
			Clear();
			AddRange(p_layouts);
		}

		/// <summary>Sorts by the named property's value.</summary>
		public void Sort(string p_propertyName, SortOrder p_sortOrder)
		{
			Comparer<object> comparer = Comparer<object>.Default;
			Sort((first, second) => (p_sortOrder == SortOrder.Ascending ? 1 : -1) *
				comparer.Compare(first.GetPropertyValue(p_propertyName), second.GetPropertyValue(p_propertyName)));
		}
	}
}
