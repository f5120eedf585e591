/*
 * Builds EnhancedGridControl instances on one form, each bound to the same Dog array and given a
 * layout key unique to the test, with the global connection pointed at the SQL Server fixture so
 * that saved layouts go to that database. Tests drive each grid through its context-menu items and
 * queue answers to the dialogs those items open with Ui helpers before the click. The static
 * settings LayoutUserKey and GridSecurity are shared by all tests, so Dispose resets them along
 * with the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Weldetra.DeveloperExpress;
using Weldetra.DeveloperExpress.BusinessObjects;
using Weldetra.DeveloperExpress.Controls.GridControl;
using Weldetra.DeveloperExpress.DataAccess;
using Weldetra.Framework.BaseObjects;
using Weldetra.Framework.BaseObjects.DataAccess;
using Xunit;

namespace Weldetra.Tests
{
	/// <summary>EnhancedGridControl on a form, its layouts stored through the SQL stand-in.</summary>
	[Collection("SqlServer")]
	public sealed class GridTests : IDisposable
	{
		readonly Form m_form = new Form { Name = "form" };
		/// <summary>
		/// xUnit makes a new instance for each test, so this key keeps one test's saved layouts out
		/// of every other test's lookups.
		/// </summary>
		readonly String m_key = "Tests." + Guid.NewGuid().ToString("N");
		readonly Dog[] m_dogs = Dog.Kennel();

		public GridTests(SqlServerFixture p_server)
		{
			// The connection is static state and is set before any grid is built, because grids
			// read saved layouts while they initialize.
			GlobalOptions.CurrentConnection = new BaseDataAccessOptions { ConnectionString = p_server.ConnectionString };
		}

		public void Dispose()
		{
			m_form.Dispose();
			// Later tests would otherwise inherit a user key or a security setting.
			GlobalOptions.LayoutUserKey = "";
			GlobalOptions.GridSecurity = new GridSecurityOptions();
		}

		/// <summary>A grid as a form designer sets it up: columns, data, then added and initialized.</summary>
		EnhancedGridControl NewGrid(Action<EnhancedGridControl> p_setUp = null)
		{
			// The name depends on the number of grids already on the form, giving grid0, grid1 and
			// so on, so grids in one test stay distinct.
			EnhancedGridControl grid = new EnhancedGridControl { Name = "grid" + m_form.Controls.Count, Dock = DockStyle.Fill };
			((ISupportInitialize)grid).BeginInit();
			grid.Options.CustomLayoutKey = m_key;
			GridView view = (GridView)grid.MainView;
			foreach (String field in new[] { "Id", "Name", "Vaccinated" })
				view.Columns.Add(new GridColumn { FieldName = field, Name = "col" + field, VisibleIndex = view.Columns.Count });
			grid.DataSource = m_dogs;
			// The setup runs after the data is bound but before the grid joins the form and ends
			// its init, so options set here are in place when the layout loads.
			p_setUp?.Invoke(grid);
			m_form.Controls.Add(grid);
			((ISupportInitialize)grid).EndInit();
			return grid;
		}

		static GridColumn Column(EnhancedGridControl p_grid, String p_field)
		{
			return ((GridView)p_grid.MainView).Columns.Single(c => c.FieldName == p_field);
		}

		static void SaveNew(EnhancedGridControl p_grid, String p_title)
		{
			// The answer is queued first because the click opens the dialog and blocks until the
			// dialog is answered.
			Ui.AnswerDialog("OK", p_title);
			p_grid.SaveNewLayoutToolStripMenuItem.PerformClick();
		}

		[Fact]
		public void LayoutsAreSavedLoadedAtInitLoadedDeletedAndReset()
		{
			EnhancedGridControl grid = NewGrid();
			Column(grid, "Vaccinated").Visible = false;
			SaveNew(grid, "Without vaccinations");
			// The first layout saved for a key becomes the default and is stored, so it is no
			// longer new.
			Layout saved = Assert.Single(grid.Layouts);
			Assert.True(saved.DefaultLayout);
			Assert.False(saved.IsNew());

			// ResetLayout shows Vaccinated again, but a freshly built grid loads the saved default
			// and hides it again. The third grid shows that column settings made in setup, such as
			// AllowEdit false, survive that load.
			grid.ResetLayout();
			Assert.True(Column(grid, "Vaccinated").Visible);
			Assert.False(Column(NewGrid(), "Vaccinated").Visible);
			Assert.False(Column(NewGrid(g => { Column(g, "Name").ColumnEditName = "nameEdit"; Column(g, "Name").OptionsColumn.AllowEdit = false; }), "Name").OptionsColumn.AllowEdit);

			// The first item under Load Layout reapplies the saved layout to this grid.
			grid.LoadLayoutToolStripMenuItem.DropDownItems[0].PerformClick();
			Assert.False(Column(grid, "Vaccinated").Visible);

			// The delete asks for confirmation; after a Yes, both the grid's list and a direct
			// database lookup by key are empty.
			Ui.AnswerDialog("Yes");
			grid.DeleteLayoutToolStripMenuItem.DropDownItems[0].PerformClick();
			Assert.Empty(grid.Layouts);
			Layouts lookup = new Layouts(GlobalOptions.CurrentConnection);
			lookup.SearchParameters.Set("LayoutKey", m_key);
			Assert.Empty((LayoutCollection)lookup.Lookup().Data);
		}

		[Fact]
		public void LookupIsNarrowedByUserKeyWithTheGlobalOneAsFallback()
		{
			// Example: a layout saved under user "anna" is not found with the global user "ben".
			// It is found when the grid's own UserKey "anna" overrides the global one, and the
			// added MachineKey "pc9" narrows the search past it.
			GlobalOptions.LayoutUserKey = "anna";
			SaveNew(NewGrid(), "Anna's");
			GlobalOptions.LayoutUserKey = "ben";
			Assert.Empty(NewGrid().Layouts);
			Assert.Equal("Anna's", Assert.Single(NewGrid(g => g.Options.UserKey = "anna").Layouts).LayoutTitle);
			Assert.Empty(NewGrid(g => { g.Options.UserKey = "anna"; g.Options.MachineKey = "pc9"; }).Layouts);
		}

		[Fact]
		public void ContextMenuFollowsGlobalAndGridSecurity()
		{
			// Export is forbidden globally and printing on the first grid only; the second grid's
			// own AllowExporting overrides the global setting.
			GlobalOptions.GridSecurity = new GridSecurityOptions { AllowExporting = false };
			EnhancedGridControl grid = NewGrid(g => g.Options.AllowPrinting = false);
			EnhancedGridControl own = NewGrid(g => g.Options.AllowExporting = true);
			m_form.Show();
			grid.ContextMenuStrip1.Show(grid, Point.Empty);
			// In order, these show: Save New shown, Export and Print hidden, Edit Columns shown,
			// Load and Save hidden.
			Assert.Equal(new[] { true, false, false, true, false, false }, new ToolStripItem[] { grid.SaveNewLayoutToolStripMenuItem, grid.ExportToolStripMenuItem,
				grid.PrintToolStripMenuItem, grid.EditColumnsToolStripMenuItem, grid.LoadLayoutToolStripMenuItem, grid.SaveLayoutToolStripMenuItem }.Select(item => item.Available));
			grid.ContextMenuStrip1.Close();
			own.ContextMenuStrip1.Show(own, Point.Empty);
			Assert.True(own.ExportToolStripMenuItem.Available);
			own.ContextMenuStrip1.Close();
		}

		[Fact]
		public void EditColumnsAppliesOnOkOnlyAndAdvancedConfigurationEditsTheView()
		{
			EnhancedGridControl grid = NewGrid();
			GridView view = (GridView)grid.MainView;
			// The result gives the visible index of Id, Name and Vaccinated, with -1 for a hidden
			// column.
			Func<IEnumerable<int>> order = () => new[] { "Id", "Name", "Vaccinated" }.Select(field => Column(grid, field).VisibleIndex);
			m_form.Show();
			// In the dialog, Vaccinated is unchecked, Name is selected and moved up, then OK is
			// pressed: Name goes to 0, Id to 1 and Vaccinated to -1.
			Ui.AnswerDialog("OK", p_change: dialog =>
			{
				CheckedListBox columns = Ui.Find<CheckedListBox>(dialog).Single();
				columns.SetItemChecked(2, false);
				columns.SelectedIndex = 1;
				Ui.Click(dialog, "Up");
			});
			grid.EditColumnsToolStripMenuItem.PerformClick();
			Assert.Equal(new[] { 1, 0, -1 }, order());

			// Unchecking Id and then pressing Cancel leaves the order as it was.
			Ui.AnswerDialog("Cancel", p_change: dialog => Ui.Find<CheckedListBox>(dialog).Single().SetItemChecked(0, false));
			grid.EditColumnsToolStripMenuItem.PerformClick();
			Assert.Equal(new[] { 1, 0, -1 }, order());

			// The handler climbs from the selected item to the root, finds OptionsView among the
			// category children, and turns off ShowColumnHeaders on the view's options object
			// before it closes the dialog.
			Ui.OnDialog(dialog =>
			{
				GridItem item = Ui.Find<PropertyGrid>(dialog).Single().SelectedGridItem;
				while (item.Parent != null)
					item = item.Parent;
				item = item.GridItems.Cast<GridItem>().SelectMany(category => category.GridItems.Cast<GridItem>()).Single(option => option.Label == "OptionsView");
				item.Expanded = true;
				GridItem headers = item.GridItems.Cast<GridItem>().Single(option => option.Label == "ShowColumnHeaders");
				headers.PropertyDescriptor.SetValue(item.Value, false);
				dialog.Close();
			});
			grid.AdvancedConfigurationToolStripMenuItem.PerformClick();
			Assert.False(view.OptionsView.ShowColumnHeaders);
			// With no header row, the point (5,5) falls on the first data row, handle 0.
			Assert.Equal(0, view.CalcHitInfo(new Point(5, 5)).RowHandle);
		}

		[Fact]
		public void ExportsEachTypeToItsFile()
		{
			EnhancedGridControl grid = NewGrid();
			// The folder is named after the unique key, so concurrent runs never share files.
			String folder = Path.Combine(Path.GetTempPath(), m_key);
			Directory.CreateDirectory(folder);
			Dictionary<String, String> expected = new Dictionary<String, String> {
				{ "XLS", "<ss:Data ss:Type=\"String\">Bella</ss:Data>" }, { "HTML", "<td>Bella</td>" }, { "TXT", "2\tBella\t[ ]" }, { "CSV", "4,\"Luna, Jr.\",[x]" } };
			String type = null, file = null;
			// The handler skips the prompt and reads the type and the file from locals that the
			// loop updates before each click.
			grid.GetExportInformationEvent += (sender, e) => { e.AskUserForInformation = false; e.ExportType = type; e.FullFileName = file; };
			foreach (String exportType in new[] { "XLSX", "XLS", "HTML", "TXT", "CSV" })
			{
				type = exportType;
				file = Path.Combine(folder, "dogs." + type);
				grid.ExportToolStripMenuItem.PerformClick();
				// XLSX is a zip archive, so its sheet XML is read from the entry; the other
				// formats are plain text and are searched for one cell or line, such as CSV
				// quoting "Luna, Jr." because of its comma.
				if (type == "XLSX")
					using (ZipArchive zip = ZipFile.OpenRead(file))
						Assert.Contains("<t>Bella</t>", new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()).ReadToEnd());
				else
					Assert.Contains(expected[type], File.ReadAllText(file));
			}
			Directory.Delete(folder, true);
		}

		[Fact]
		public void ClickOnACheckFieldSetsEverySelectedRowToTheClickedRowsOpposite()
		{
			// Vaccinated is registered as a check-edit field, which makes a click on that column
			// toggle rows.
			EnhancedGridControl grid = NewGrid(g => g.Options.CheckEditFields.Add("Vaccinated"));
			// A fixed client size keeps the click coordinates below on the first row's Vaccinated
			// cell.
			m_form.ClientSize = new Size(500, 300);
			m_form.Show();
			GridView view = (GridView)grid.MainView;
			view.SelectRow(0);
			view.SelectRow(1);
			view.SelectRow(2);
			// Rex (vaccinated) is clicked in the Vaccinated column: the first row, below the headers.
			MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 250, 30, 0);
			// Down and then Click are raised as a real click would raise them.
			Ui.Raise(grid, "OnMouseDown", click);
			Ui.Raise(grid, "OnMouseClick", click);
			// The clicked row was true, so all three selected rows become false, the unselected
			// fourth stays true, and the selection is kept.
			Assert.Equal(new[] { false, false, false, true }, m_dogs.Select(d => d.Vaccinated));
			Assert.Equal(new[] { 0, 1, 2 }, view.GetSelectedRows());
		}

		[Fact]
		public void AdditionalMenuGoesOnTopInItsOwnOrder()
		{
			EnhancedGridControl grid = NewGrid();
			ContextMenuStrip extra = new ContextMenuStrip();
			extra.Items.Add("First");
			extra.Items.Add("Second");
			grid.AdditionalMenu = extra;
			// The extra items come first in their own order, followed by a separator and then the
			// built-in items.
			Assert.Equal(new[] { "First", "Second", "", "Save New Layout..." }, grid.ContextMenuStrip1.Items.Cast<ToolStripItem>().Take(4).Select(i => i.Text));
			Assert.IsType<ToolStripSeparator>(grid.ContextMenuStrip1.Items[2]);
		}
	}
}
