using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Weldetra.DeveloperExpress.Controls.EditControls
{
	/// <summary>What a Weldetra edit control does on entering, on binding and with its tool tip.</summary>
	[Serializable]
	public class Warp10ControlOptions
	{
		/// <summary>Take GlobalOptions' settings (plus for tab) instead of this control's.</summary>
		public bool UseGlobalOptions { get; set; } = true;
		/// <summary>Take GlobalOptions' tool-tip setting instead of this control's.</summary>
		public bool UseGlobalAppearance { get; set; } = true;
		public bool PlusMoveNextControl { get; set; } = true;
		public bool ShowToolTipOnFirstEnter { get; set; } = true;
		/// <summary>Set once the tool tip was shown on a first entering.</summary>
		public bool ToolTipDisplayed { get; set; }
		/// <summary>Set once the control's data binding completed and was checked.</summary>
		public bool BindingsChecked { get; set; }

		public override string ToString()
		{
			return "Options";
		}
	}

	/// <summary>Options of template controls, kept in GlobalOptions.</summary>
	[Serializable]
	public class Warp10TemplateControlOptions
	{
	}

	/// <summary>Colours, binding checks and tool tips of the Weldetra edit controls.</summary>
	public static class Warp10ControlHelper
	{
		static readonly ToolTip s_toolTip = new ToolTip();
		static Control s_toolTipControl;

		/// <summary>Gives the control GlobalAppearance's editor colours, highlighted or normal.</summary>
		public static void SetControlColors(Control p_control, Warp10ControlOptions p_options, bool p_highlighted)
		{
			p_control.BackColor = (p_highlighted ? GlobalAppearance.EditorHighlightColor : GlobalAppearance.EditorNormalColor).ForeColor;
			p_control.ForeColor = (p_highlighted ? GlobalAppearance.EditorHighlightTextColor : GlobalAppearance.EditorNormalTextColor).ForeColor;
		}

		public static void CheckBinding(Control p_control, Warp10ControlOptions p_options)
		{
			p_options.BindingsChecked = true;
		}

		/// <summary>Shows the edit's SuperTip under it.</summary>
		public static void ShowToolTip(TextEdit p_control)
		{
			s_toolTipControl = p_control;
			s_toolTip.Show(p_control.SuperTip.ToString(), p_control, 0, p_control.Height + 2);
		}

		public static void HideToolTip()
		{
			if (s_toolTipControl != null)
				s_toolTip.Hide(s_toolTipControl);
			s_toolTipControl = null;
		}
	}
}
