using System;
using System.Collections.Generic;

namespace Weldetra.DeveloperExpress.BusinessObjects
{
	/// <summary>Text that editors replace as it is typed, by the text typed.</summary>
	[Serializable]
	public class AutoCorrectionCollection : Dictionary<string, string>
	{
		/// <summary>Makes this collection hold the corrections of another.</summary>
		public void Assign(AutoCorrectionCollection p_corrections)
		{
			Clear();
			foreach (KeyValuePair<string, string> correction in p_corrections)
				Add(correction.Key, correction.Value);
		}
	}

	/// <summary>The plug-ins of the application.</summary>
	public class PluginCollection : List<object>
	{
	}
}
