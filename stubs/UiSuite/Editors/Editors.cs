// Stand-in for the UI suite's editors and layout control (see README.md): only what this project
// calls, on Windows Forms controls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraEditors.Repository
{
	public class RepositoryItemTextEdit : ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
	}
}

namespace DevExpress.XtraEditors
{
	using DevExpress.XtraEditors.Repository;

	/// <summary>A user control that calls OnFirstLoad once, when it is first loaded.</summary>
	public class XtraUserControl : UserControl
	{
		bool loaded;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!loaded)
			{
				loaded = true;
				OnFirstLoad();
			}
		}

		protected virtual void OnFirstLoad()
		{
		}
	}

	/// <summary>A one-line text box with a tool tip.</summary>
	public class TextEdit : TextBox
	{
		public RepositoryItemTextEdit Properties { get; } = new RepositoryItemTextEdit();
		public SuperToolTip SuperTip { get; set; }
	}

	public class PanelControl : Panel, ISupportInitialize
	{
		public PanelControl()
		{
			BorderStyle = BorderStyle.FixedSingle;
		}

		public void BeginInit() { }
		public void EndInit() { }
	}

	public class SimpleButton : Button
	{
	}
}

namespace DevExpress.XtraLayout.Utils
{
	public enum LayoutVisibility
	{
		Always,
		Never
	}
}

namespace DevExpress.XtraLayout
{
	/// <summary>An item of a layout control: a caption and the control beside it.</summary>
	public class LayoutControlItem
	{
		readonly LayoutControl owner;
		LayoutVisibility visibility;

		internal LayoutControlItem(LayoutControl owner, string text, Control control)
		{
			this.owner = owner;
			Text = text;
			Control = control;
		}

		public string Text { get; set; }
		public Control Control { get; }
		public bool Visible => visibility == LayoutVisibility.Always;

		public LayoutVisibility Visibility
		{
			get => visibility;
			set { visibility = value; owner.PerformLayout(); }
		}
	}

	/// <summary>Moves the focus between the items of a layout control.</summary>
	public class LayoutFocusHelper
	{
		readonly LayoutControl owner;

		internal LayoutFocusHelper(LayoutControl owner)
		{
			this.owner = owner;
		}

		/// <summary>Tab focuses the next visible item's control (Shift+Tab the previous one), in item order.</summary>
		public bool ProcessDialogKey(Keys keyData)
		{
			if ((keyData & Keys.KeyCode) != Keys.Tab)
				return false;
			List<LayoutControlItem> items = owner.Items.Where(item => item.Visible && item.Control.CanFocus).ToList();
			if (items.Count == 0)
				return false;
			int current = items.FindIndex(item => item.Control.ContainsFocus);
			int step = (keyData & Keys.Shift) != 0 ? items.Count - 1 : 1;
			items[(current + step + items.Count) % items.Count].Control.Focus();
			return true;
		}
	}

	/// <summary>A container that lays its items out one under the other, each with its caption.</summary>
	public class LayoutControl : Control
	{
		public LayoutControl()
		{
			FocusHelper = new LayoutFocusHelper(this);
		}

		public List<LayoutControlItem> Items { get; } = new List<LayoutControlItem>();
		public LayoutFocusHelper FocusHelper { get; }

		public LayoutControlItem AddItem(string text, Control control)
		{
			LayoutControlItem item = new LayoutControlItem(this, text, control);
			Items.Add(item);
			Controls.Add(control);
			PerformLayout();
			return item;
		}

		public LayoutControlItem GetItemByControl(Control control) => Items.FirstOrDefault(item => item.Control == control);

		/// <summary>Places the items only; other children (a popup, say) keep the bounds they are given.</summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			int top = 4, captionWidth = 100;
			foreach (LayoutControlItem item in Items)
			{
				item.Control.Visible = item.Visible;
				if (!item.Visible)
					continue;
				item.Control.SetBounds(captionWidth + 8, top, Math.Max(20, Width - captionWidth - 12), item.Control.Height);
				top += item.Control.Height + 6;
			}
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			foreach (LayoutControlItem item in Items.Where(item => item.Visible))
				TextRenderer.DrawText(e.Graphics, item.Text, Font, new Point(4, item.Control.Top + 3), ForeColor);
		}
	}
}
