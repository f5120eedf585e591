/*
 * Puts a DynamicLookupEdit and a following TextBox on a form, then types into the lookup's inner
 * TextEdit as a user would. The lookup raises TextValueChanged with the typed text, and the
 * handler counts each search and rebinds DataSource to the dogs whose names start with it. That
 * count shows when and how often a search runs. Enter and Type simulate focus and keystrokes, and
 * Ui.Pump processes messages until a condition holds. The last test renders a small layout through
 * XtraReportsHelper instead.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Weldetra.DeveloperExpress.Controls.EditControls;
using Weldetra.DeveloperExpress.Reports;
using Xunit;

namespace Weldetra.Tests
{
	/// <summary>DynamicLookupEdit on a form, typed into as a user would.</summary>
	public sealed class LookupTests : IDisposable
	{
		readonly Form m_form = new Form();
		/// <summary>
		/// Name is the text shown, and Id is what EditValue returns.
		/// </summary>
		readonly DynamicLookupEdit m_lookup = new DynamicLookupEdit { DisplayField = "Name", ValueField = "Id", TabIndex = 0 };
		/// <summary>
		/// The next tab stop, where focus goes once a row is chosen.
		/// </summary>
		readonly TextBox m_next = new TextBox { TabIndex = 1, Top = 300 };
		readonly TextEdit m_edit;
		readonly Dog[] m_dogs = Dog.Kennel();
		int m_searches;

		public LookupTests()
		{
			m_lookup.Columns.Add("Name");
			m_lookup.TextValueChanged += (sender, text) =>
			{
				m_searches++;
				m_lookup.DataSource = m_dogs.Where(d => d.Name.StartsWith(text)).ToList();
			};
			m_form.Controls.AddRange(new Control[] { m_lookup, m_next });
			// The inner editor is the one TextEdit among the lookup's child controls.
			m_edit = Ui.Find<TextEdit>(m_lookup).Single();
		}

		public void Dispose()
		{
			m_form.Dispose();
		}

		void Enter()
		{
			// Focusing the other box first makes this a real change of focus into the edit.
			m_next.Focus();
			m_edit.Focus();
			Ui.Pump(50, () => m_edit.Focused);
		}

		void Type(String p_text)
		{
			// Each prefix is set in turn, "B" then "Be", as single keystrokes would leave it.
			for (int i = 1; i <= p_text.Length; i++)
				m_edit.Text = p_text.Substring(0, i);
		}

		/// <summary>
		/// The popup's shown state is read from the grid's parent container.
		/// </summary>
		bool PopupShown => m_lookup.gridControl1.Parent.Visible;

		[Fact]
		public void TypingSearchesOnceAfterThePauseAndEscapeRestoresTheText()
		{
			m_edit.Text = "Old";
			m_form.Show();
			Enter();
			Type("Be");
			Assert.True(PopupShown);
			// Two text changes give one search, run only after typing pauses; pumping longer still
			// leaves one, and "Be" matches one dog.
			Assert.True(Ui.Pump(2000, () => m_searches == 1));
			Ui.Pump(400);
			Assert.Equal(1, m_searches);
			Assert.Equal(1, m_lookup.gridView1.RowCount);

			// Escape (char 27) brings back the text from before typing and closes the popup.
			Ui.Raise(m_edit, "OnKeyPress", new KeyPressEventArgs((char)27));
			Assert.Equal("Old", m_edit.Text);
			Assert.False(PopupShown);
		}

		[Fact]
		public void ArrowsAndEnterOrAClickChooseARowAndMoveOn()
		{
			m_form.Show();
			Enter();
			Type("M");
			Assert.True(Ui.Pump(2000, () => m_searches == 1));
			// Down moves to the first "M" match and Enter picks it, giving the text Max and the
			// value 3, and focus moves on.
			Ui.Raise(m_edit, "OnKeyDown", new KeyEventArgs(Keys.Down));
			Ui.Raise(m_edit, "OnKeyPress", new KeyPressEventArgs('\r'));
			Assert.Equal("Max", m_edit.Text);
			Assert.Equal(3, m_lookup.EditValue);
			Assert.True(Ui.Pump(500, () => m_next.Focused));

			Enter();
			Type("B");
			Assert.True(Ui.Pump(2000, () => m_searches == 2));
			// The point at y 30 falls on the popup grid's first row below its header.
			MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 5, 30, 0);
			Ui.Raise(m_lookup.gridControl1, "OnMouseDown", click);
			Ui.Raise(m_lookup.gridControl1, "OnMouseClick", click);
			Assert.Equal("Bella", m_edit.Text);
			Assert.True(Ui.Pump(500, () => m_next.Focused));
			// Choosing a row keeps the data bound.
			Assert.NotNull(m_lookup.DataSource);
		}

		[Fact]
		public void EditValueSetByValuePicksTheRowAndIsZeroWithNothingChosen()
		{
			// With nothing chosen, EditValue is 0; setting it to 2 finds the row with Id 2 and
			// shows its name.
			Assert.Equal(0, m_lookup.EditValue);
			m_lookup.DataSource = m_dogs;
			m_lookup.EditValue = 2;
			Assert.Equal("Bella", m_edit.Text);
			Assert.Equal(2, m_lookup.EditValue);
		}

		[Fact]
		public void ReportHelperWritesHtmlPdfAndPngFromTheDataSet()
		{
			DataSet data = new DataSet();
			DataTable dogs = data.Tables.Add("Dogs");
			dogs.Columns.Add("Name");
			dogs.Rows.Add("Bella");
			// The layout has a title and a table bound to the Dogs table, with its Name column
			// captioned Dog.
			byte[] layout = Encoding.UTF8.GetBytes("<Report Title=\"Kennel\"><Table DataMember=\"Dogs\"><Column Field=\"Name\" Caption=\"Dog\" /></Table></Report>");
			XtraReportsHelper helper = new XtraReportsHelper();

			Assert.Contains("<h1>Kennel</h1>", helper.GetReportAsHTML(layout, data));
			Assert.Contains("<td>Bella</td>", helper.GetReportAsHTML(layout, data));
			// The PDF bytes are read as ASCII to check the header and the text-drawing operator
			// for the row.
			String pdf = Encoding.ASCII.GetString(helper.GetReportAsPDF(layout, data));
			Assert.StartsWith("%PDF-1.4", pdf);
			Assert.Contains("(Bella) Tj", pdf);
			// A PNG is recognised by the decoded image's format GUID.
			using (Image image = Image.FromStream(new MemoryStream(helper.GetReportAsImage(layout, data))))
				Assert.Equal(System.Drawing.Imaging.ImageFormat.Png.Guid, image.RawFormat.Guid);
		}
	}
}
