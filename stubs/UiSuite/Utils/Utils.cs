// Stand-in for the UI suite's utilities (see README.md): only what this project calls.
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Utils
{
	/// <summary>Which parts of a view a saved layout holds.</summary>
	public class OptionsLayoutBase
	{
		/// <summary>Everything: each column's visibility, order, width and editability.</summary>
		public static readonly OptionsLayoutBase FullLayout = new OptionsLayoutBase();
	}

	/// <summary>Colours a cell is painted with.</summary>
	public class AppearanceObject
	{
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
	}

	/// <summary>A tool tip of titled lines of text.</summary>
	public class SuperToolTip
	{
		public List<string> Items { get; } = new List<string>();

		public override string ToString() => string.Join("\n", Items);
	}
}
