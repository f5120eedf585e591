using System;
using System.Drawing;
using Weldetra.Framework.BaseObjects.DataAccess;
using Weldetra.DeveloperExpress.BusinessObjects;
using Weldetra.DeveloperExpress.Controls.EditControls;

namespace Weldetra.DeveloperExpress
{
	/// <summary>
	/// Summary description for GlobalOptions.
	/// </summary>
	public class GlobalOptions
	{
		#region Properties

		/// <summary>
		/// Gets or sets the layout user key.
		/// </summary>
		/// <value>The layout user key.</value>
		public static String LayoutUserKey
		{
			get
			{
				return(m_layoutUserKey);
			}
			set
			{
				// Every setter locks the same object, but getters read without the lock. The lock
				// therefore orders writers only.
				lock(m_lockObject)
				{
					m_layoutUserKey = value;
				}		
			}
		}
        
		/// <summary>
		/// Gets or sets the layout machine key.
		/// </summary>
		/// <value>The layout machine key.</value>
		public static String LayoutMachineKey
		{
			get
			{
				return(m_layoutMachineKey);
			}
			set
			{
				lock(m_lockObject)
				{
					m_layoutMachineKey = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the grid security options.
		/// </summary>
		/// <value>The grid security options.</value>
		static public GridSecurityOptions GridSecurity
		{
			// The reference is swapped. Code that read the old options object keeps its old
			// permissions.
			get
			{
				return(m_gridSecurity);
			}
			set
			{
				lock(m_lockObject)
				{
					m_gridSecurity = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [set limits automatically].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [set limits automatically]; otherwise, <c>false</c>.
		/// </value>
		public static bool SetLimitsAutomatically
		{
			get
			{
				return(m_setLimitsAutomatically);
			}
			set
			{
				lock(m_lockObject)
				{
					m_setLimitsAutomatically = value;
				}
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether [set required automatically].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [set required automatically]; otherwise, <c>false</c>.
		/// </value>
		public static bool SetRequiredAutomatically
		{
			get
			{
				return(m_setRequiredAutomatically);
			}
			set
			{
				lock(m_lockObject)
				{
					m_setRequiredAutomatically = value;
				}
			}
		}
		
		
		/// <summary>
		/// Gets or sets a value indicating whether [set tool tips automatically].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [set tool tips automatically]; otherwise, <c>false</c>.
		/// </value>
		public static bool SetToolTipsAutomatically
		{
			get
			{
				return(m_setToolTipsAutomatically);
			}
			set
			{
				lock(m_lockObject)
				{
					m_setToolTipsAutomatically = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the user ID of the current user.
		/// </summary>
		/// <value>The current user id.</value>
		static public String CurrentUserIdentifier
		{
			get
			{
				return(m_currentUserIdentifier);
			}

			set
			{
				lock(m_lockObject)
				{
					m_currentUserIdentifier = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the current connection.
		/// </summary>
		/// <value>The current connection.</value>
		static public BaseDataAccessOptions CurrentConnection
		{
			get
			{
				// The connection is created on first read. Storing null makes the next read return
				// a fresh default BaseDataAccessOptions.
				if(m_currentConnection == null)
				{
					m_currentConnection = new BaseDataAccessOptions();
				}
				return(m_currentConnection);
			}
			set
			{
				lock(m_lockObject)
				{
					m_currentConnection = value;
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the color of the dialog invalid.
		/// </summary>
		/// <value>The color of the dialog invalid.</value>
		public static System.Drawing.Color DialogInvalidColor
		{
			get
			{
				return(m_dialogInvalidColor);
			}
			set
			{
				lock(m_lockObject)
				{
					m_dialogInvalidColor = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the dialog valid.
		/// </summary>
		/// <value>The color of the dialog valid.</value>
		public static System.Drawing.Color DialogValidColor
		{
			get
			{
				return(m_dialogValidColor);
			}
			set
			{
				lock(m_lockObject)
				{
					m_dialogValidColor = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [show tool tips on first enter].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [show tool tips on first enter]; otherwise, <c>false</c>.
		/// </value>
		public static bool ShowToolTipsOnFirstEnter
		{
			get
			{
				return(m_showToolTipsOnFirstEnter);
			}
			set
			{
				lock(m_lockObject)
				{
					m_showToolTipsOnFirstEnter = value;
				}
			}
		}
		

		/// <summary>
		/// Gets or sets a value indicating whether [use plus for tab].
		/// </summary>
		/// <value><c>true</c> if [use plus for tab]; otherwise, <c>false</c>.</value>
		public static bool UsePlusForTab
		{
			get
			{
				return(m_usePlusForTab);
			}
			set
			{
				lock(m_lockObject)
				{
					m_usePlusForTab = value;
				}
			}
		}


		/// <summary>
		/// Gets or sets the auto corrections.
		/// </summary>
		/// <value>
		/// The auto corrections.
		/// </value>
		static public AutoCorrectionCollection AutoCorrections
		{
			get
			{
				// The field is set at declaration and the setter never replaces it, so this branch
				// runs only if the field was somehow left null.
				if(m_autoCorrections == null)
				{
					lock(m_lockObject)
					{
						m_autoCorrections = new AutoCorrectionCollection();
					}
				}
				return(m_autoCorrections);
			}
			set
			{
				// The contents are copied into the existing collection instead of replacing it.
				// References handed out earlier by the getter therefore see the new entries.
				lock(m_lockObject)
				{
					m_autoCorrections.Assign(value);
				}
			}
		}
		
		
		/// <summary>
		/// Gets or sets the template options.
		/// </summary>
		/// <value>
		/// The template options.
		/// </value>
		static public Warp10TemplateControlOptions TemplateOptions
		{
			get
			{
				return(m_templateOptions);
			}
			set
			{
				m_templateOptions = value;
			}
		}
        
        
		#endregion
	
		#region Static Private Variables

		/// <summary>
		/// Layout keys start empty, and all automatic limit, required and tooltip behaviour is on
		/// until changed.
		/// </summary>
		private static String							m_layoutMachineKey = "";
		private static String							m_layoutUserKey = "";
		private static bool								m_setLimitsAutomatically = true;
		private static bool								m_setRequiredAutomatically = true;
		private static bool								m_setToolTipsAutomatically = true;
		/// <summary>
		/// These Color values are kept apart from GlobalAppearance.DialogInvalidColor and
		/// DialogValidColor, and the two sets are never synchronised.
		/// </summary>
		private static System.Drawing.Color				m_dialogInvalidColor = System.Drawing.Color.Red;
		private static System.Drawing.Color				m_dialogValidColor = System.Drawing.Color.Green;
		private static bool								m_showToolTipsOnFirstEnter = true;
		private static bool								m_usePlusForTab = true;

		private	static	AutoCorrectionCollection		m_autoCorrections = new AutoCorrectionCollection();

		#region Locking object

		/// <summary>
		/// This single lock object is shared by all setters in this class.
		/// </summary>
		private static object							m_lockObject = new Object();
		#endregion
		
		#region Current User

		private static String							m_currentUserIdentifier = "";
		/// <summary>
		/// This stays null until CurrentConnection is first read.
		/// </summary>
		private static BaseDataAccessOptions			m_currentConnection = null;

		#endregion
		
		#region Grid Security
		private static GridSecurityOptions				m_gridSecurity = new GridSecurityOptions();
		#endregion
		
		#region Template options
		private static Warp10TemplateControlOptions		m_templateOptions = new Warp10TemplateControlOptions();
		#endregion
		
		#region Plugins
		
		private static PluginCollection					m_plugins = new PluginCollection();
		#endregion
		#endregion

		#region Construction and Destruction

		#region Constructors

		/// <summary>
		/// Static Constructor.
		/// </summary>
		static GlobalOptions()
		{
		}

		#endregion
		
		#endregion
		
		
		#region Methods
		#endregion
	}
}
