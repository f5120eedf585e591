using System;
using Weldetra.Framework.BaseObjects.Security;
using Weldetra.Framework.BaseObjects;

namespace Weldetra.DeveloperExpress
{
	/// <summary>
	/// Summary description for GridSecurityOptions.
	/// </summary>
	[Serializable]
	[System.CLSCompliant(true)]
	public class GridSecurityOptions : BaseSecurityOptions
	{
		/// <summary>
		/// Gets or sets a value indicating whether [allow layout loading].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [allow layout loading]; otherwise, <c>false</c>.
		/// </value>
		public bool AllowLayoutLoading
		{
			get
			{
				return(m_allowLayoutLoading);
			}
			set
			{
				// An equal value returns early, so it neither sets Modified nor raises
				// PropertyChanged. No PropertyChanging is raised either way.
				if(m_allowLayoutLoading == value)
					return;
				m_allowLayoutLoading = value;
				Modified = true;
				NotifyPropertyChanged("AllowLayoutLoading");
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether [allow layout saving].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [allow layout saving]; otherwise, <c>false</c>.
		/// </value>
		public bool AllowLayoutSaving
		{
			get
			{
				return(m_allowLayoutSaving);
			}
			set
			{
				if(m_allowLayoutSaving == value)
					return;
				m_allowLayoutSaving = value;
				Modified = true;
				NotifyPropertyChanged("AllowLayoutSaving");
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether [allow layout deleting].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [allow layout deleting]; otherwise, <c>false</c>.
		/// </value>
		public bool AllowLayoutDeleting
		{
			get
			{
				return(m_allowLayoutDeleting);
			}
			set
			{
				if(m_allowLayoutDeleting == value)
					return;
				m_allowLayoutDeleting = value;
				Modified = true;
				NotifyPropertyChanged("AllowLayoutDeleting");
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether [allow advanced grid settings].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [allow advanced grid settings]; otherwise, <c>false</c>.
		/// </value>
		public bool AllowAdvancedGridSettings
		{
			get
			{
				return(m_allowAdvancedGridSettings);
			}
			set
			{
				if(m_allowAdvancedGridSettings == value)
					return;
				m_allowAdvancedGridSettings = value;
				Modified = true;
				NotifyPropertyChanged("AllowAdvancedGridSettings");
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether [allow column editing].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [allow column editing]; otherwise, <c>false</c>.
		/// </value>
		public bool AllowColumnEditing
		{
			get
			{
				return(m_allowColumnEditing);
			}
			set
			{
				if(m_allowColumnEditing == value)
					return;
				m_allowColumnEditing = value;
				Modified = true;
				NotifyPropertyChanged("AllowColumnEditing");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [allow exporting].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [allow exporting]; otherwise, <c>false</c>.
		/// </value>
		public bool AllowExporting
		{
			get
			{
				return(m_allowExporting);
			}
			set
			{
				if(m_allowExporting == value)
					return;
				m_allowExporting = value;
				Modified = true;
				NotifyPropertyChanged("AllowExporting");
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether [allow printing].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [allow printing]; otherwise, <c>false</c>.
		/// </value>
		public bool AllowPrinting
		{
			get
			{
				return(m_allowPrinting);
			}
			set
			{
				if(m_allowPrinting == value)
					return;
				m_allowPrinting = value;
				Modified = true;
				NotifyPropertyChanged("AllowPrinting");
			}
		}

		/// <summary>
		/// Every permission defaults to true, so a new instance grants loading, saving, deleting,
		/// advanced settings, column editing, exporting and printing.
		/// </summary>
		private bool m_allowLayoutLoading = true;
		private bool m_allowLayoutSaving = true;
		private bool m_allowLayoutDeleting = true;
		private bool m_allowAdvancedGridSettings = true;
		private bool m_allowColumnEditing = true;
		private bool m_allowExporting = true;
		private bool m_allowPrinting = true;

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			// Clear restores the all-true defaults by writing fields directly, so no notifications
			// fire. Modified is cleared last.
			m_allowLayoutLoading = true;
			m_allowLayoutSaving = true;
			m_allowLayoutDeleting = true;
			m_allowAdvancedGridSettings = true;
			m_allowColumnEditing = true;
			m_allowExporting = true;
			m_allowPrinting = true;
			Modified = false;
		}

		/// <summary>
		/// Assigns the specified p_item.
		/// </summary>
		/// <param name="p_item">The p_item.</param>
		public override void Assign(BaseClass p_item)
		{
			base.Assign(p_item);
			
			if(!(p_item is GridSecurityOptions))
				throw new BaseException("Invalid type of object passed to the assign method.");
			
			// Fields are copied directly and bypass the setters, so no PropertyChanged is raised
			// for the copied permissions.
			m_allowLayoutLoading = ((GridSecurityOptions)p_item).AllowLayoutLoading;
			m_allowLayoutSaving = ((GridSecurityOptions)p_item).AllowLayoutSaving;
			m_allowLayoutDeleting = ((GridSecurityOptions)p_item).AllowLayoutDeleting;
			m_allowAdvancedGridSettings = ((GridSecurityOptions)p_item).AllowAdvancedGridSettings;
			m_allowColumnEditing = ((GridSecurityOptions)p_item).AllowColumnEditing;
			m_allowExporting = ((GridSecurityOptions)p_item).AllowExporting;
			m_allowPrinting = ((GridSecurityOptions)p_item).AllowPrinting;
			// Modified is copied from the source instead of being set, so a clone of an unchanged
			// object is also unchanged.
			Modified = p_item.Modified;
		}

		/// <summary>
		/// Determines whether this instance is new.
		/// </summary>
		/// <returns></returns>
		public override bool IsNew()
		{
			return(true);		// never attempt to save
		}


		/// <summary>
		/// Determines whether this instance is valid.
		/// </summary>
		/// <returns></returns>
		public override bool IsValid()
		{
			// This always returns true, because no combination of permissions is rejected.
			bool	valid = true;
			
			return(valid);
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns></returns>
		override public Object Clone()
		{
			// The clone starts from the defaults and then takes every permission plus Modified
			// from this instance.
			GridSecurityOptions item = new GridSecurityOptions();
			item.Assign(this);
			return(item);
		}


	}
}
