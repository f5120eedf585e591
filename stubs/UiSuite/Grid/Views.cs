// Stand-in for the UI suite's grid views and columns (see README.md): only what this project
// calls. A grid view keeps a focused row and a multi-row selection over its grid's rows, paints
// them in its visible columns, and saves and restores its columns as a layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Columns
{
	/// <summary>
	/// Rows are painted here as plain text in data-source order, with no sorting or grouping; the
	/// UI suite's grid view can sort and group rows.
	/// </summary>
	public class OptionsColumn
	{
		public bool AllowEdit { get; set; } = true;
	}

	/// <summary>A column; hidden columns have VisibleIndex -1, shown ones are ordered by it.</summary>
	public class GridColumn
	{
		int visibleIndex = -1;

		public string FieldName { get; set; } = "";
		public string Name { get; set; } = "";
		public string Caption { get; set; }
		public int Width { get; set; } = 120;
		public string ColumnEditName { get; set; } = "";
		public OptionsColumn OptionsColumn { get; } = new OptionsColumn();

		public bool Visible
		{
			get => visibleIndex >= 0;
			set { if (value != Visible) visibleIndex = value ? int.MaxValue : -1; }
		}

		public int VisibleIndex
		{
			get => visibleIndex;
			set => visibleIndex = Math.Max(-1, value);
		}

		public string GetCaption() => string.IsNullOrEmpty(Caption) ? FieldName : Caption;

		public override string ToString() => GetCaption();
	}

	public class GridColumnCollection : List<GridColumn>
	{
	}
}

namespace DevExpress.XtraGrid.Views.Base
{
	public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);
	public delegate void FocusedRowObjectChangedEventHandler(object sender, FocusedRowObjectChangedEventArgs e);

	public class RowCellCustomDrawEventArgs : EventArgs
	{
		public RowCellCustomDrawEventArgs(int rowHandle, GridColumn column, string displayText, AppearanceObject appearance)
		{
			RowHandle = rowHandle;
			Column = column;
			DisplayText = displayText;
			Appearance = appearance;
		}

		public int RowHandle { get; }
		public GridColumn Column { get; }
		public string DisplayText { get; set; }
		public AppearanceObject Appearance { get; }
	}

	public class FocusedRowObjectChangedEventArgs : EventArgs
	{
		public FocusedRowObjectChangedEventArgs(int rowHandle, object row)
		{
			RowHandle = rowHandle;
			Row = row;
		}

		public int RowHandle { get; }
		public object Row { get; }
	}

	public abstract class BaseView : Component
	{
		public GridControl GridControl { get; set; }
		public string Name { get; set; } = "";

		public abstract void SaveLayoutToStream(Stream stream, OptionsLayoutBase options);
		public abstract void RestoreLayoutFromStream(Stream stream, OptionsLayoutBase options);
	}

	public abstract class ColumnView : BaseView
	{
		public GridColumnCollection Columns { get; } = new GridColumnCollection();

		/// <summary>Each column's name, field, visibility, order, width and editability, as XML.</summary>
		public override void SaveLayoutToStream(Stream stream, OptionsLayoutBase options)
		{
			// The options argument is not read, and only these column attributes are written; the
			// UI suite's view lets the options choose what a layout stores, and a full layout
			// there also keeps view settings beyond the columns.
			new XElement("Layout", Columns.Select(c => new XElement("Column", new XAttribute("Name", c.Name), new XAttribute("FieldName", c.FieldName),
				new XAttribute("VisibleIndex", c.VisibleIndex), new XAttribute("Width", c.Width), new XAttribute("AllowEdit", c.OptionsColumn.AllowEdit)))).Save(stream);
		}

		/// <summary>Makes the columns those of the layout, in its order, with its settings.</summary>
		public override void RestoreLayoutFromStream(Stream stream, OptionsLayoutBase options)
		{
			// Restoring ignores the options argument as well; the UI suite's view reads it.
			List<GridColumn> restored = new List<GridColumn>();
			foreach (XElement saved in XElement.Load(stream).Elements("Column"))
			{
				string field = (string)saved.Attribute("FieldName");
				GridColumn column = Columns.FirstOrDefault(c => c.FieldName == field) ?? new GridColumn { FieldName = field, Name = (string)saved.Attribute("Name") };
				column.VisibleIndex = (int)saved.Attribute("VisibleIndex");
				column.Width = (int)saved.Attribute("Width");
				column.OptionsColumn.AllowEdit = (bool)saved.Attribute("AllowEdit");
				restored.Add(column);
			}
			Columns.Clear();
			Columns.AddRange(restored);
			GridControl?.Invalidate();
		}
	}
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	public class GridHitInfo
	{
		public int RowHandle { get; set; } = GridControl.InvalidRowHandle;
		public GridColumn Column { get; set; }
		public bool InDataRow { get; set; }
	}
}

namespace DevExpress.XtraGrid.Views.Grid
{
	public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);

	public class RowClickEventArgs : EventArgs
	{
		public RowClickEventArgs(int rowHandle)
		{
			RowHandle = rowHandle;
		}

		public int RowHandle { get; }
		public bool Handled { get; set; }
	}

	[TypeConverter(typeof(ExpandableObjectConverter))] public class GridOptionsBehavior { public bool Editable { get; set; } = true; }
	[TypeConverter(typeof(ExpandableObjectConverter))] public class GridOptionsCustomization { public bool AllowFilter { get; set; } = true; }
	[TypeConverter(typeof(ExpandableObjectConverter))] public class GridOptionsFilter { public bool AllowColumnMRUFilterList { get; set; } = true; }
	[TypeConverter(typeof(ExpandableObjectConverter))] public class GridOptionsSelection { public bool EnableAppearanceFocusedCell { get; set; } = true; }

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class GridOptionsView
	{
		public bool ShowDetailButtons { get; set; } = true;
		public bool ShowGroupPanel { get; set; } = true;
		public bool ShowIndicator { get; set; } = true;
		public bool ShowColumnHeaders { get; set; } = true;
	}

	public class GridView : ColumnView, ISupportInitialize
	{
		/// <summary>
		/// Every row is 20 pixels high, whatever the font; the UI suite's view sizes rows to their
		/// font unless a row height is set.
		/// </summary>
		const int RowHeight = 20;
		readonly SortedSet<int> selected = new SortedSet<int>();
		int focusedRowHandle = GridControl.InvalidRowHandle;
		int topRow;

		public GridView()
		{
		}

		public GridView(GridControl grid)
		{
			GridControl = grid;
		}

		public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
		public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
		public GridOptionsFilter OptionsFilter { get; } = new GridOptionsFilter();
		public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
		public GridOptionsView OptionsView { get; } = new GridOptionsView();

		public event RowClickEventHandler RowClick;
		public event RowCellCustomDrawEventHandler CustomDrawCell;
		public event FocusedRowObjectChangedEventHandler FocusedRowObjectChanged;

		/// <summary>
		/// Both do nothing here; in the UI suite they hold back the view's updates between the two
		/// calls.
		/// </summary>
		public void BeginInit() { }
		public void EndInit() { }

		IList Rows => GridControl?.DataList;
		public int RowCount => Rows?.Count ?? 0;

		public bool IsDataRow(int rowHandle) => rowHandle >= 0 && rowHandle < RowCount;
		public object GetRow(int rowHandle) => IsDataRow(rowHandle) ? Rows[rowHandle] : null;
		/// <summary>Rows are not sorted or grouped here, so a row's handle is its index in the source.</summary>
		public int GetRowHandle(int dataSourceIndex) => IsDataRow(dataSourceIndex) ? dataSourceIndex : GridControl.InvalidRowHandle;

		/// <summary>The focused row; setting it to another row raises FocusedRowObjectChanged.</summary>
		public int FocusedRowHandle
		{
			get => focusedRowHandle;
			set
			{
				int handle = IsDataRow(value) ? value : RowCount == 0 ? GridControl.InvalidRowHandle : Math.Max(0, Math.Min(RowCount - 1, value));
				if (handle == focusedRowHandle)
					return;
				focusedRowHandle = handle;
				ScrollTo(handle);
				FocusedRowObjectChanged?.Invoke(this, new FocusedRowObjectChangedEventArgs(handle, GetRow(handle)));
				GridControl?.Invalidate();
			}
		}

		public void MoveNext() => FocusedRowHandle = IsDataRow(focusedRowHandle) ? focusedRowHandle + 1 : 0;
		public void MovePrev() => FocusedRowHandle = IsDataRow(focusedRowHandle) ? focusedRowHandle - 1 : 0;
		public void MoveNextPage() => FocusedRowHandle = Math.Max(0, focusedRowHandle) + PageRows;
		public void MovePrevPage() => FocusedRowHandle = Math.Max(0, focusedRowHandle - PageRows);
		public void MoveFirst() => FocusedRowHandle = 0;
		public void MoveLast() => FocusedRowHandle = RowCount - 1;

		public int[] GetSelectedRows() => selected.Where(IsDataRow).ToArray();

		public void SelectRow(int rowHandle)
		{
			if (IsDataRow(rowHandle))
				selected.Add(rowHandle);
			GridControl?.Invalidate();
		}

		public void RefreshData() => GridControl?.Invalidate();

		/// <summary>The data has changed: no row is focused or selected until one is chosen.</summary>
		internal void OnDataChanged()
		{
			// Once the data is replaced, no row is focused here; the UI suite's view focuses the
			// first row of new data.
			selected.Clear();
			topRow = 0;
			focusedRowHandle = GridControl.InvalidRowHandle;
		}

		/// <summary>The visible columns by VisibleIndex; without columns, one per public property.</summary>
		List<GridColumn> DisplayColumns()
		{
			List<GridColumn> columns = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
			// These columns are made again on each call and never added to Columns, so Columns
			// stays empty; the UI suite's view fills Columns itself when it is bound without any.
			if (Columns.Count == 0 && Rows != null)
				foreach (PropertyDescriptor property in ListBindingHelper.GetListItemProperties(Rows))
					columns.Add(new GridColumn { FieldName = property.Name, VisibleIndex = columns.Count });
			return columns;
		}

		string GetDisplayText(PropertyDescriptorCollection properties, int rowHandle, GridColumn column)
		{
			object row = GetRow(rowHandle);
			PropertyDescriptor property = row == null ? null : properties.Find(column.FieldName, true);
			object value = property?.GetValue(row);
			// A bool shows as the text "[x]" or "[ ]" here; the UI suite's view shows a check box.
			return value is bool flag ? (flag ? "[x]" : "[ ]") : Convert.ToString(value);
		}

		internal GridTable GetTable()
		{
			List<GridColumn> columns = DisplayColumns();
			PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties(Rows);
			return new GridTable(columns.Select(c => c.GetCaption()).ToArray(),
				Enumerable.Range(0, RowCount).Select(row => columns.Select(c => GetDisplayText(properties, row, c)).ToArray()).ToList());
		}

		int HeaderHeight => OptionsView.ShowColumnHeaders ? RowHeight + 2 : 0;
		int PageRows => Math.Max(1, ((GridControl?.ClientSize.Height ?? RowHeight) - HeaderHeight) / RowHeight);

		void ScrollTo(int rowHandle)
		{
			if (rowHandle < topRow)
				topRow = Math.Max(0, rowHandle);
			else if (rowHandle >= topRow + PageRows)
				topRow = rowHandle - PageRows + 1;
		}

		internal void Scroll(int rows)
		{
			topRow = Math.Max(0, Math.Min(Math.Max(0, RowCount - PageRows), topRow + rows));
			GridControl?.Invalidate();
		}

		/// <summary>The row and column painted at a point of the grid.</summary>
		public GridHitInfo CalcHitInfo(Point point)
		{
			GridHitInfo info = new GridHitInfo();
			int x = 0;
			foreach (GridColumn column in DisplayColumns())
			{
				if (point.X >= x && point.X < x + column.Width)
					info.Column = column;
				x += column.Width;
			}
			if (point.Y >= HeaderHeight)
			{
				int row = topRow + (point.Y - HeaderHeight) / RowHeight;
				info.RowHandle = IsDataRow(row) ? row : GridControl.InvalidRowHandle;
				info.InDataRow = IsDataRow(row);
			}
			return info;
		}

		/// <summary>Focuses the row under the mouse: Ctrl adds or removes it from the selection,
		/// Shift selects the range, a plain press selects it alone unless it is selected already.</summary>
		internal void OnMouseDown(Point point, Keys modifiers)
		{
			GridHitInfo hit = CalcHitInfo(point);
			if (!hit.InDataRow)
				return;
			int row = hit.RowHandle;
			// Ctrl and Shift build a multi-row selection here with no option to allow it; the UI
			// suite's view selects one row unless multi-select is turned on in its selection
			// options.
			if ((modifiers & Keys.Control) != 0)
			{
				if (!selected.Remove(row))
					selected.Add(row);
			}
			else if ((modifiers & Keys.Shift) != 0 && IsDataRow(focusedRowHandle))
			{
				for (int i = Math.Min(row, focusedRowHandle); i <= Math.Max(row, focusedRowHandle); i++)
					selected.Add(i);
			}
			else if (!selected.Contains(row))
			{
				selected.Clear();
				selected.Add(row);
			}
			FocusedRowHandle = row;
			GridControl?.Invalidate();
		}

		internal void OnClick(Point point)
		{
			GridHitInfo hit = CalcHitInfo(point);
			if (hit.InDataRow)
				RowClick?.Invoke(this, new RowClickEventArgs(hit.RowHandle));
		}

		internal void Paint(Graphics graphics, Rectangle bounds)
		{
			List<GridColumn> columns = DisplayColumns();
			PropertyDescriptorCollection properties = Rows == null ? null : ListBindingHelper.GetListItemProperties(Rows);
			Font font = GridControl.Font;
			int x = 0;
			if (OptionsView.ShowColumnHeaders)
			{
				foreach (GridColumn column in columns)
				{
					Rectangle cell = new Rectangle(x, 0, column.Width, HeaderHeight - 1);
					graphics.FillRectangle(SystemBrushes.Control, cell);
					graphics.DrawRectangle(SystemPens.ControlDark, cell);
					TextRenderer.DrawText(graphics, column.GetCaption(), font, cell, SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
					x += column.Width;
				}
			}
			for (int row = topRow; row < RowCount && (row - topRow) * RowHeight + HeaderHeight < bounds.Height; row++)
			{
				x = 0;
				bool highlighted = selected.Contains(row) || row == focusedRowHandle;
				foreach (GridColumn column in columns)
				{
					Rectangle cell = new Rectangle(x, HeaderHeight + (row - topRow) * RowHeight, column.Width, RowHeight);
					Color back = highlighted ? SystemColors.Highlight : SystemColors.Window, fore = highlighted ? SystemColors.HighlightText : SystemColors.WindowText;
					AppearanceObject appearance = new AppearanceObject { BackColor = back, ForeColor = fore };
					RowCellCustomDrawEventArgs e = new RowCellCustomDrawEventArgs(row, column, GetDisplayText(properties, row, column), appearance);
					CustomDrawCell?.Invoke(this, e);
					// An empty colour keeps the one the cell would have had.
					using (SolidBrush brush = new SolidBrush(appearance.BackColor.IsEmpty ? back : appearance.BackColor))
						graphics.FillRectangle(brush, cell);
					graphics.DrawRectangle(SystemPens.ControlLight, cell);
					TextRenderer.DrawText(graphics, e.DisplayText, font, cell, appearance.ForeColor.IsEmpty ? fore : appearance.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
					x += column.Width;
				}
			}
		}
	}
}
