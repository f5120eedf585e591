using System.Drawing;

namespace Weldetra.DeveloperExpress
{
	/// <summary>
	/// Summary description for GlobalAppearance.
	/// </summary>
	public class GlobalAppearance
	{
		
		#region Public Properties


		/// <summary>
		/// Gets or sets the grid selection.
		/// </summary>
		/// <value>The grid selection.</value>
		public static AppearanceSetting GridSelection
		{
			get
			{
				// The shared instance is returned, so a change made through it is seen by every
				// caller.
				return(m_gridSelection);
			}
			set
			{
				// The reference is replaced without a null check. A null stored here is what later
				// readers get.
				m_gridSelection = value;
			}
		}

		#endregion
	
	
		#region Static Private Variables

		/// <summary>
		/// GridSelection starts with no colours and no font.
		/// </summary>
		private static AppearanceSetting	m_gridSelection = new AppearanceSetting();		
		/// <summary>
		/// The single-argument constructor fills ForeColor only, even for background-style entries.
		/// For example, EditorNormalColor holds White in ForeColor and its BackColor stays Empty.
		/// </summary>
		private static AppearanceSetting	m_dialogValidColor = new AppearanceSetting(System.Drawing.Color.Green);
		/// <summary>
		/// These objects are separate from the Color values in GlobalOptions, so changing one set
		/// does not change the other.
		/// </summary>
		private static AppearanceSetting	m_dialogInvalidColor = new AppearanceSetting(System.Drawing.Color.Red);
		private static AppearanceSetting	m_editorNormalColor = new AppearanceSetting(System.Drawing.Color.White);
		private static AppearanceSetting	m_editorNormalTextColor = new AppearanceSetting(System.Drawing.Color.Black);
		private static AppearanceSetting	m_editorHighlightColor = new AppearanceSetting(System.Drawing.Color.AliceBlue);
		private static AppearanceSetting	m_editorHighlightTextColor = new AppearanceSetting(System.Drawing.Color.Blue);
		private static AppearanceSetting	m_editorRequiredNormalColor = new AppearanceSetting(System.Drawing.Color.MistyRose);
		private static AppearanceSetting	m_editorRequiredNormalTextColor = new AppearanceSetting(System.Drawing.Color.Black);
		private static AppearanceSetting	m_editorRequiredHighlightColor = new AppearanceSetting(System.Drawing.Color.LightCoral);
		private static AppearanceSetting	m_editorRequiredHighlightTextColor = new AppearanceSetting(System.Drawing.Color.Black);
		
		#endregion

		#region Public Static Properties

		/// <summary>
		/// Gets or sets the color of the dialog invalid.
		/// </summary>
		/// <value>The color of the dialog invalid.</value>
		public static AppearanceSetting DialogInvalidColor
		{
			get
			{
				return(m_dialogInvalidColor);
			}
			set
			{
				// Code holding the previous instance keeps it, and the new object does not reach
				// that code.
				m_dialogInvalidColor = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the color of the dialog valid.
		/// </summary>
		/// <value>The color of the dialog valid.</value>
		public static AppearanceSetting DialogValidColor
		{
			get
			{
				return(m_dialogValidColor);
			}
			set
			{
				m_dialogValidColor = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the color of the editor highlight text.
		/// </summary>
		/// <value>The color of the editor highlight text.</value>
		public static AppearanceSetting EditorHighlightTextColor
		{
			get
			{
				return(m_editorHighlightTextColor);
			}
			set
			{
				m_editorHighlightTextColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the color of the editor normal.
		/// </summary>
		/// <value>The color of the editor normal.</value>
		public static AppearanceSetting EditorNormalColor
		{
			get
			{
				return(m_editorNormalColor);
			}
			set
			{
				m_editorNormalColor = value;
			}
		}
		
		
		/// <summary>
		/// Gets or sets the color of the editor normal text.
		/// </summary>
		/// <value>The color of the editor normal text.</value>
		public static AppearanceSetting EditorNormalTextColor
		{
			get
			{
				return(m_editorNormalTextColor);
			}
			set
			{
				m_editorNormalTextColor = value;
			}
		}


		/// <summary>
		/// Gets or sets the color of the editor required highlight.
		/// </summary>
		/// <value>The color of the editor required highlight.</value>
		public static AppearanceSetting EditorRequiredHighlightColor
		{
			get
			{
				return(m_editorRequiredHighlightColor);
			}
			set
			{
				m_editorRequiredHighlightColor = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the color of the editor required highlight text.
		/// </summary>
		/// <value>The color of the editor required highlight text.</value>
		public static AppearanceSetting EditorRequiredHighlightTextColor
		{
			get
			{
				return(m_editorRequiredHighlightTextColor);
			}
			set
			{
				m_editorRequiredHighlightTextColor = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the color of the editor required normal.
		/// </summary>
		/// <value>The color of the editor required normal.</value>
		public static AppearanceSetting EditorRequiredNormalColor
		{
			get
			{
				return(m_editorRequiredNormalColor);
			}
			set
			{
				m_editorRequiredNormalColor = value;
			}
		}
		/// <summary>
		/// Gets or sets the color of the editor required normal text.
		/// </summary>
		/// <value>The color of the editor required normal text.</value>
		public static AppearanceSetting EditorRequiredNormalTextColor
		{
			get
			{
				return(m_editorRequiredNormalTextColor);
			}
			set
			{
				m_editorRequiredNormalTextColor = value;
			}
		}
		#endregion

		#region Public Static Properties

		/// <summary>
		/// Gets or sets the color of the editor highlight.
		/// </summary>
		/// <value>The color of the editor highlight.</value>
		public static AppearanceSetting EditorHighlightColor
		{
			get
			{
				return(m_editorHighlightColor);
			}
			set
			{
				m_editorHighlightColor = value;
			}
		}

		#endregion
	}
}
