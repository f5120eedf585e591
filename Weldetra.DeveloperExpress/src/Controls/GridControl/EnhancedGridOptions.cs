using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;

namespace Weldetra.DeveloperExpress.Controls.GridControl
{
	/// <summary>
	/// What an EnhancedGridControl allows and how it finds its layouts. Everything is allowed and
	/// layouts load automatically; with UseGlobalSecurity the grid takes the Allow flags from
	/// GlobalOptions.GridSecurity. Blank keys fall back to the global ones.
	/// </summary>
	[Serializable]
	public class EnhancedGridOptions
	{
		public bool UseGlobalSecurity { get; set; } = true;
		public bool AllowLayoutLoading { get; set; } = true;
		public bool AllowLayoutSaving { get; set; } = true;
		public bool AllowLayoutDeleting { get; set; } = true;
		public bool AllowAdvancedGridSettings { get; set; } = true;
		public bool AllowColumnEditing { get; set; } = true;
		public bool AllowExporting { get; set; } = true;
		public bool AllowPrinting { get; set; } = true;
		public bool AutomaticLayoutLoading { get; set; } = true;
		public bool AllowMultiSelectCheckEditing { get; set; } = true;
		/// <summary>The bool fields that a click toggles on every selected row.</summary>
		public List<string> CheckEditFields { get; set; } = new List<string>();
		public string CustomLayoutKey { get; set; } = "";
		public string UserKey { get; set; } = "";
		public string MachineKey { get; set; } = "";

		public override string ToString()
		{
			return "Options";
		}
	}

	/// <summary>The view that an EnhancedGridControl creates by default.</summary>
	public class EnhancedGridView : GridView
	{
		public EnhancedGridView() { }

		public EnhancedGridView(DevExpress.XtraGrid.GridControl p_grid) : base(p_grid) { }
	}

	/// <summary>Registers EnhancedGridView, so that CreateView("EnhancedGridView") creates one.</summary>
	public class EnhancedGridViewInfoRegistrator : GridInfoRegistrator
	{
		public override string ViewName
		{
			get { return "EnhancedGridView"; }
		}

		public override BaseView CreateView(DevExpress.XtraGrid.GridControl p_grid)
		{
			return new EnhancedGridView(p_grid);
		}
	}

	/// <summary>The link that prints the grid, for adding headers and footers before it is built.</summary>
	public class CreateHeaderAndFooterEventArgs : EventArgs
	{
		public CreateHeaderAndFooterEventArgs(PrintableComponentLink p_link)
		{
			Link = p_link;
		}

		public PrintableComponentLink Link { get; private set; }
	}

	/// <summary>Where and how to export. Without a handler, the user is asked.</summary>
	public class ExportInformationEventArgs : EventArgs
	{
		public bool CancelExport { get; set; }
		public bool AskUserForInformation { get; set; } = true;
		/// <summary>XLS, XLSX, HTML, TXT or CSV.</summary>
		public string ExportType { get; set; } = "XLSX";
		public string FullFileName { get; set; } = "";
	}
}
