namespace Weldetra.DeveloperExpress
{
	using System;
	using DevExpress.Utils;
	using DevExpress.XtraLayout.Utils;

	/// <summary>
	/// Summary description for DevExpressHelper.
	/// </summary>
	public class DevExpressHelper
	{
		#region Static methods
		
		/// <summary>
		/// Boolean to visibility.
		/// </summary>
		/// <param name="p_boolValue">if set to <c>true</c> [p_bool value].</param>
		/// <returns></returns>
		public static DevExpress.XtraLayout.Utils.LayoutVisibility BoolToVisibility(bool p_boolValue)
		{
			// True maps to Always and false to Never. This helper returns no other
			// LayoutVisibility value.
			if(p_boolValue)
				return(DevExpress.XtraLayout.Utils.LayoutVisibility.Always);
			else
				return(DevExpress.XtraLayout.Utils.LayoutVisibility.Never);
		}
		
		

		#endregion
	}
}
