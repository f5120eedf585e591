/*
 * Builds a kennel form with a searchable lookup and a grid over an in-memory list of dogs, and
 * renders a report layout to HTML, PDF and PNG from a DataSet built in code. Run sets the global
 * connection and layout user key before it creates any control. It then wires the lookup so that
 * typed text refilters its data source and its buttons and choices show on the status label, and
 * runs the form on the calling thread until the form closes. Report hands the same layout bytes
 * and DataSet to each of the three helper calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using Weldetra.DeveloperExpress;
using Weldetra.DeveloperExpress.Controls.EditControls;
using Weldetra.DeveloperExpress.Controls.GridControl;
using Weldetra.DeveloperExpress.Reports;
using Weldetra.Framework.BaseObjects;
using Weldetra.Framework.BaseObjects.DataAccess;

namespace Weldetra.Examples
{
	/// <summary>Weldetra.DeveloperExpress: its grid and lookup on a form, and its report helper.</summary>
	static class GridExample
	{
		/// <summary>The business objects the form lists.</summary>
		public class Dog : BaseClass
		{
			public int Id { get; set; }
			public string Name { get; set; }
			public bool Vaccinated { get; set; }
		}

		/// <summary>
		/// Ids run 1 to 8 in list order, and Vaccinated is true where the index is a multiple of 3:
		/// Rex, Luna and Molly.
		/// </summary>
		static readonly List<Dog> s_dogs = new[] { "Rex", "Bella", "Max", "Luna", "Rocky", "Daisy", "Molly", "Ruby" }
			.Select((name, i) => new Dog { Id = i + 1, Name = name, Vaccinated = i % 3 == 0 }).ToList();

		public static void Run()
		{
			// Needs a connection string named Weldetra in the config file; without it the indexer
			// gives null and reading ConnectionString throws.
			GlobalOptions.CurrentConnection = new BaseDataAccessOptions { ConnectionString = ConfigurationManager.ConnectionStrings["Weldetra"].ConnectionString };
			GlobalOptions.LayoutUserKey = Environment.UserName;

			Form form = new Form { Name = "KennelForm", Text = "Kennel", ClientSize = new Size(860, 420) };
			Label status = new Label { Dock = DockStyle.Bottom, Height = 22, Text = "Right-click the grid for layouts." };
			LayoutControl layout = new LayoutControl { Name = "layout", Dock = DockStyle.Left, Width = 380 };
			DynamicLookupEdit lookup = new DynamicLookupEdit { Name = "dogLookup", DisplayField = "Name", ValueField = "Id", ShowOptionsPanel = true, ShowAddNewButton = true, ShowClearButton = true };
			lookup.Columns.Add("Name");
			lookup.Columns.Add("Id");
			// Each text change replaces the list with the dogs whose name starts with the text,
			// ignoring case: "ma" gives only Max, and an empty text gives all eight.
			lookup.TextValueChanged += (sender, text) => lookup.DataSource = s_dogs.Where(d => d.Name.StartsWith(text, StringComparison.OrdinalIgnoreCase)).ToList();
			lookup.AddNewButtonClicked += (sender, e) => status.Text = "Add New clicked";
			lookup.ClearButtonClicked += (sender, e) => status.Text = "Clear clicked";
			lookup.PropertyChanged += (sender, e) => { if (e.PropertyName == "EditValue") status.Text = "Chosen dog: " + lookup.EditValue; };

			EnhancedGridControl grid = new EnhancedGridControl { Name = "dogsGrid", Dock = DockStyle.Fill };
			((ISupportInitialize)grid).BeginInit();
			GridView view = (GridView)grid.MainView;
			foreach (string field in new[] { "Id", "Name", "Vaccinated" })
				view.Columns.Add(new GridColumn { FieldName = field, Name = "col" + field, VisibleIndex = view.Columns.Count, Width = 110 });
			grid.Options.CheckEditFields.Add("Vaccinated");
			grid.DataSource = s_dogs;

			// The Fill-docked grid goes in first because WinForms docks from the last-added
			// control backwards, so the status bar and the left panel take their edges before the
			// grid fills the rest.
			form.Controls.Add(grid);
			form.Controls.Add(layout);
			form.Controls.Add(status);
			layout.AddItem("Find dog", lookup);
			lookup.Height = 22;
			layout.AddItem("Notes", new TextBox { Name = "notes" });
			((ISupportInitialize)grid).EndInit();
			Application.Run(form);
		}

		/// <summary>Writes OUT.html, OUT.pdf and OUT.png from the layout file and a small DataSet.</summary>
		public static void Report(String p_layoutFile, String p_out)
		{
			DataSet kennel = new DataSet("Kennel");
			DataTable dogs = kennel.Tables.Add("Dogs");
			dogs.Columns.Add("Id", typeof(int));
			dogs.Columns.Add("Name");
			dogs.Columns.Add("Breed");
			foreach (string[] dog in new[] { new[] { "Rex", "Boxer" }, new[] { "Bella", "Beagle" }, new[] { "Max", "Poodle" } })
				dogs.Rows.Add(dogs.Rows.Count + 1, dog[0], dog[1]);

			byte[] layout = File.ReadAllBytes(p_layoutFile);
			XtraReportsHelper helper = new XtraReportsHelper();
			File.WriteAllText(p_out + ".html", helper.GetReportAsHTML(layout, kennel));
			File.WriteAllBytes(p_out + ".pdf", helper.GetReportAsPDF(layout, kennel));
			File.WriteAllBytes(p_out + ".png", helper.GetReportAsImage(layout, kennel));
			Console.WriteLine("Wrote {0}.html, {0}.pdf and {0}.png", p_out);
		}
	}
}
