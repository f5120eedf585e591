using System;
using System.Drawing;
using Weldetra.Framework.BaseObjects;

namespace Weldetra.DeveloperExpress
{
	/// <summary>
	/// Summary description for AppearanceSetting.
	/// </summary>
	[Serializable]
	[System.CLSCompliant(true)]
	public class AppearanceSetting : BaseClass
	{
		#region Private Variables
		/// <summary>
		/// An Empty colour or a null font means no value is set. Clear and the parameterless
		/// constructor leave every field at these defaults.
		/// </summary>
		private string							m_themeName = "";
		private System.Drawing.Color			m_foreColor = System.Drawing.Color.Empty;
		private System.Drawing.Color			m_backColor = System.Drawing.Color.Empty;
		private Font							m_font = null;
		#endregion

		#region Public Properties

		public string ThemeName
		{
			get
			{
				return(m_themeName);
			}
			set
			{
				// PropertyChanging fires before the store and PropertyChanged after Modified is
				// set, so PropertyChanged listeners already see Modified as true. Setting an equal
				// value still marks the item modified.
				NotifyPropertyChanging("ThemeName");
				m_themeName = value;
				Modified = true;
				NotifyPropertyChanged("ThemeName");
			}
		}
		
		public System.Drawing.Font Font
		{
			get
			{
				return(m_font);
			}
			set
			{
				NotifyPropertyChanging("Font");
				m_font = value;
				Modified = true;
				NotifyPropertyChanged("Font");
			}
		}

		public System.Drawing.Color ForeColor
		{
			get
			{
				return(m_foreColor);
			}
			set
			{
				NotifyPropertyChanging("ForeColor");
				m_foreColor = value;
				Modified = true;
				NotifyPropertyChanged("ForeColor");
			}
		}
		
		public System.Drawing.Color BackColor
		{
			get
			{
				return(m_backColor);
			}
			set
			{
				NotifyPropertyChanging("BackColor");
				m_backColor = value;
				Modified = true;
				NotifyPropertyChanged("BackColor");
			}
		}
		
		#endregion
	
		#region Construction and Destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="AppearanceSetting"/> class.
		/// </summary>
		public AppearanceSetting() : base() { }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AppearanceSetting"/> class.
		/// </summary>
		/// <param name="p_themeName">Name of the _theme.</param>
		/// <param name="p_foreColor">Color of the _fore.</param>
		/// <param name="p_backColor">Color of the _back.</param>
		/// <param name="p_font">The font.</param>
		public AppearanceSetting(string p_themeName, System.Drawing.Color p_foreColor, System.Drawing.Color p_backColor, System.Drawing.Font p_font) : base()
		{
			// The constructors write fields directly, so they raise no notifications and do not
			// set Modified.
			m_themeName = p_themeName;
			m_foreColor = p_foreColor;
			m_backColor = p_backColor;
			m_font = p_font;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AppearanceSetting"/> class.
		/// </summary>
		/// <param name="p_foreColor">Color of the _fore.</param>
		public AppearanceSetting(System.Drawing.Color p_foreColor) : base()
		{
			// Only the fore colour is set. ThemeName stays "", BackColor stays Empty and Font
			// stays null.
			m_foreColor = p_foreColor;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AppearanceSetting"/> class.
		/// </summary>
		/// <param name="p_themeName">Name of the _theme.</param>
		/// <param name="p_foreColor">Color of the _fore.</param>
		/// <param name="p_backColor">Color of the _back.</param>
		public AppearanceSetting(string p_themeName, System.Drawing.Color p_foreColor, System.Drawing.Color p_backColor) : base()
		{
			m_themeName = p_themeName;
			m_foreColor = p_foreColor;
			m_backColor = p_backColor;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public override void Clear()
		{
			// The fields are reset directly, so no change notifications fire. Modified is cleared
			// last so the reset itself does not count as a change.
			base.Clear();
		
			m_themeName = "";
			m_foreColor = System.Drawing.Color.Empty;
			m_backColor = System.Drawing.Color.Empty;
			m_font = null;
			Modified = false;
		}
		
		/// <summary>
		/// Assigns the specified p_item.
		/// </summary>
		/// <param name="p_item">The p_item.</param>
		public override void Assign(BaseClass p_item)
		{
			base.Assign(p_item);
			
			if(!(p_item is AppearanceSetting))
				throw new BaseException("Invalid type of object passed to the assign method.");
			
			m_themeName = ((AppearanceSetting)p_item).ThemeName;
			m_foreColor = ((AppearanceSetting)p_item).ForeColor;
			m_backColor = ((AppearanceSetting)p_item).BackColor;
			// Font is a reference type, so the copy and the source share one Font object.
			m_font = ((AppearanceSetting)p_item).Font;
			// Modified is taken from the source rather than set to true, so a copy of an
			// unmodified item also reads as unmodified.
			Modified = p_item.Modified;
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			// The clone gets the source's Modified flag through Assign.
			AppearanceSetting asSetting = new AppearanceSetting();
			asSetting.Assign(this);
			return(asSetting);
		}


		/// <summary>
		/// Determines whether this instance is valid.
		/// </summary>
		/// <returns></returns>
		public override bool IsValid()
		{
			bool	valid = true;
			
			// Errors is emptied and the result is always true, because no field is checked.
			Errors.Clear();
			return(valid);
		}
		
		/// <summary>
		/// Determines whether this instance is new.
		/// </summary>
		/// <returns></returns>
		public override bool IsNew()
		{
			return(true);		// never attempt to save
		}
		#endregion

	}
}
