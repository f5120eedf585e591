/*
 * Wraps message boxes and builds small modal dialogs in code: a text prompt, export options, a
 * column editor and a property editor for a grid view. Each dialog hands its content control to
 * the OkCancelDialog base, which fills the form with it above a strip of OK and Cancel buttons.
 * The private constructors take controls made by the public entry points, so the base constructor
 * can lay them out and the subclass can still keep them in fields. The grid dialogs read or edit
 * the GridView they are given, so it must be set before the dialog is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Weldetra.Framework.BaseObjects;

namespace Weldetra.DeveloperExpress.Dialogs
{
	/// <summary>Message boxes for texts, results and exceptions.</summary>
	public static class MessageBox
	{
		public static DialogResult Show(string p_text)
		{
			return System.Windows.Forms.MessageBox.Show(p_text);
		}

		public static DialogResult Show(string p_text, string p_caption, MessageBoxButtons p_buttons, MessageBoxIcon p_icon)
		{
			return System.Windows.Forms.MessageBox.Show(p_text, p_caption, p_buttons, p_icon);
		}

		/// <summary>The result's message, as an error when the result is invalid.</summary>
		public static DialogResult Show(BaseResult p_result)
		{
			// Only ResultsAreInvalid gets the error caption and icon; every other result type is
			// shown as information.
			bool invalid = p_result.ResultType == BaseResult.ResultTypes.ResultsAreInvalid;
			return Show(p_result.Message, invalid ? "Error" : "Information", MessageBoxButtons.OK, invalid ? MessageBoxIcon.Error : MessageBoxIcon.Information);
		}

		public static DialogResult Show(Exception p_exception)
		{
			return Show(p_exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}

	/// <summary>A dialog with OK and Cancel buttons under its content.</summary>
	public class OkCancelDialog : Form
	{
		protected OkCancelDialog(string p_title, Control p_content)
		{
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30, Padding = new Padding(4) };
			buttons.Controls.AddRange(new Control[] { ok, cancel });
			// The content is added first, so it sits at index 0 and is docked last, filling
			// whatever space the bottom button panel leaves.
			p_content.Dock = DockStyle.Fill;
			Controls.AddRange(new Control[] { p_content, buttons });
			Text = p_title;
			// Both buttons carry a DialogResult, so Enter and Escape close the dialog with OK or
			// Cancel without any click handlers.
			AcceptButton = ok;
			CancelButton = cancel;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 150);
		}
	}

	/// <summary>Asks for one line of text.</summary>
	public class InputBox : OkCancelDialog
	{
		readonly TextBox m_input;

		/// <summary>
		/// The base constructor runs before this body, so the TextBox is created by Show and passed
		/// in; that way it can go into the content and also be kept in m_input.
		/// </summary>
		InputBox(string p_prompt, string p_title, TextBox p_input) : base(p_title, Column(new Label { Text = p_prompt, AutoSize = true }, p_input))
		{
			m_input = p_input;
			ClientSize = new Size(320, 90);
		}

		/// <summary>The text entered, or "" when the dialog is cancelled.</summary>
		public static string Show(string p_prompt, string p_title, string p_default)
		{
			// The text is read before the using block disposes the form; Cancel, Escape or closing
			// the window all return "".
			using (InputBox box = new InputBox(p_prompt, p_title, new TextBox { Text = p_default, Width = 300 }))
				return box.ShowDialog() == DialogResult.OK ? box.m_input.Text : "";
		}

		/// <summary>
		/// Stacks the controls from top to bottom with a small margin; ExportOptionsDialog builds
		/// its content with it too.
		/// </summary>
		internal static Control Column(params Control[] p_controls)
		{
			FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Padding = new Padding(6) };
			panel.Controls.AddRange(p_controls);
			return panel;
		}
	}

	/// <summary>Asks for an export type (XLS, XLSX, HTML, TXT or CSV) and a file name.</summary>
	public class ExportOptionsDialog : OkCancelDialog
	{
		static readonly string[] s_types = { "XLSX", "XLS", "HTML", "TXT", "CSV" };
		readonly ComboBox m_type;
		readonly TextBox m_fileName;

		public ExportOptionsDialog() : this(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 }, new TextBox { Width = 300 })
		{
		}

		ExportOptionsDialog(ComboBox p_type, TextBox p_fileName) : base("Export", InputBox.Column(new Label { Text = "Export type", AutoSize = true }, p_type, new Label { Text = "File", AutoSize = true }, p_fileName))
		{
			m_type = p_type;
			m_fileName = p_fileName;
			m_type.Items.AddRange(s_types);
			// The first type is selected before the handler below is attached, so this initial
			// selection does not rewrite the file name.
			m_type.SelectedIndex = 0;
			// Changing the type swaps the extension: "Report.xlsx" becomes "Report.csv" when CSV
			// is picked.
			m_type.SelectedIndexChanged += (sender, e) => m_fileName.Text = Path.ChangeExtension(m_fileName.Text, ExportType.ToLowerInvariant());
		}

		/// <summary>The file name offered, without folder or extension; the file goes into the documents folder.</summary>
		public string DefaultFilename
		{
			get { return Path.GetFileNameWithoutExtension(m_fileName.Text); }
			// The value "Orders" with XLSX selected becomes Orders.xlsx in the documents folder,
			// while the getter gives back just "Orders".
			set { m_fileName.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), value + "." + ExportType.ToLowerInvariant()); }
		}

		public string ExportType
		{
			get { return (string)m_type.SelectedItem; }
			// Upper-casing lets "csv" match the "CSV" item in the list.
			set { m_type.SelectedItem = value.ToUpperInvariant(); }
		}

		public string ExportFilename
		{
			get { return m_fileName.Text; }
		}
	}

	/// <summary>Shows, hides and orders the columns of a grid view.</summary>
	public class AdvancedGridColumnEditorDialog : OkCancelDialog
	{
		readonly CheckedListBox m_columns;

		public AdvancedGridColumnEditorDialog() : this(new CheckedListBox { CheckOnClick = true })
		{
		}

		AdvancedGridColumnEditorDialog(CheckedListBox p_columns) : base("Edit Columns", p_columns)
		{
			m_columns = p_columns;
			ClientSize = new Size(300, 300);
			FlowLayoutPanel moves = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 70, FlowDirection = FlowDirection.TopDown };
			moves.Controls.Add(MoveButton("Up", -1));
			moves.Controls.Add(MoveButton("Down", 1));
			Controls.Add(moves);
		}

		/// <summary>The view whose columns are listed: shown ones first, in their order.</summary>
		public GridView GridView
		{
			get; set;
		}

		Button MoveButton(string p_text, int p_step)
		{
			Button button = new Button { Text = p_text };
			button.Click += (sender, e) => MoveColumn(p_step);
			return button;
		}

		/// <summary>Moves the selected column up or down the list.</summary>
		void MoveColumn(int p_step)
		{
			int index = m_columns.SelectedIndex, target = index + p_step;
			// SelectedIndex is -1 when nothing is selected; that case and any move past either end
			// of the list do nothing.
			if (index < 0 || target < 0 || target >= m_columns.Items.Count)
				return;
			object column = m_columns.Items[index];
			// Removing and reinserting an item loses its check mark, so it is saved here and
			// restored after the insert.
			bool shown = m_columns.GetItemChecked(index);
			m_columns.Items.RemoveAt(index);
			m_columns.Items.Insert(target, column);
			m_columns.SetItemChecked(target, shown);
			m_columns.SelectedIndex = target;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Shown columns sort by VisibleIndex and hidden ones by int.MaxValue, so hidden
			// columns come after all shown ones.
			foreach (GridColumn column in GridView.Columns.OrderBy(c => c.Visible ? c.VisibleIndex : int.MaxValue))
				m_columns.Items.Add(column, column.Visible);
		}

		/// <summary>On OK, the checked columns are shown in the listed order and the others hidden.</summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			if (DialogResult != DialogResult.OK)
				return;
			// Checked columns get consecutive indexes in list order and unchecked ones get -1,
			// which hides them: A checked, B unchecked, C checked gives A=0, B=-1, C=1.
			int visibleIndex = 0;
			for (int i = 0; i < m_columns.Items.Count; i++)
				((GridColumn)m_columns.Items[i]).VisibleIndex = m_columns.GetItemChecked(i) ? visibleIndex++ : -1;
			GridView.RefreshData();
		}
	}

	/// <summary>Edits the options of a grid view in a property grid.</summary>
	public class AdvancedGridPropertiesEditor : Form
	{
		readonly PropertyGrid m_properties = new PropertyGrid { Dock = DockStyle.Fill };

		public AdvancedGridPropertiesEditor()
		{
			Text = "Advanced Configuration";
			ClientSize = new Size(400, 450);
			StartPosition = FormStartPosition.CenterParent;
			Controls.Add(m_properties);
			// The PropertyGrid changes the view directly, so the view is refreshed however the
			// form is closed.
			FormClosed += (sender, e) => GridView.RefreshData();
		}

		public GridView GridView
		{
			// The view is kept only as the PropertyGrid's SelectedObject, with no separate field.
			get { return (GridView)m_properties.SelectedObject; }
			set { m_properties.SelectedObject = value; }
		}
	}
}
