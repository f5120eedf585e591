using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Weldetra.Framework.BaseObjects;

namespace Weldetra.Tests
{
	/// <summary>A row of the grids and lookups under test.</summary>
	public class Dog : BaseClass
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public bool Vaccinated { get; set; }

		public static Dog[] Kennel()
		{
			return new[] { "Rex", "Bella", "Max", "Luna, Jr." }.Select((name, i) => new Dog { Id = i + 1, Name = name, Vaccinated = i % 3 == 0 }).ToArray();
		}
	}

	/// <summary>What a user does to a window: answering its dialogs, pressing keys, waiting.</summary>
	static class Ui
	{
		/// <summary>Answers the next modal dialog that opens: sets its text box, if given, makes the
		/// change, if given, and clicks the button with the given text.</summary>
		public static void AnswerDialog(String p_button, String p_text = null, Action<Form> p_change = null)
		{
			OnDialog(dialog =>
			{
				TextBox box = Find<TextBox>(dialog).FirstOrDefault();
				if (p_text != null)
					box.Text = p_text;
				p_change?.Invoke(dialog);
				Click(dialog, p_button);
			});
		}

		/// <summary>Runs the action on the UI thread once the next modal dialog is shown.</summary>
		public static void OnDialog(Action<Form> p_action)
		{
			Timer timer = new Timer { Interval = 20 };
			timer.Tick += (sender, e) =>
			{
				Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal && form.Visible);
				if (dialog == null)
					return;
				timer.Dispose();
				p_action(dialog);
			};
			timer.Start();
		}

		/// <summary>Clicks the button with the given text.</summary>
		public static void Click(Control p_parent, String p_button)
		{
			Find<Button>(p_parent).First(button => button.Text.Replace("&", "") == p_button).PerformClick();
		}

		static Control[] All(Control p_parent)
		{
			return p_parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(All(child))).ToArray();
		}

		public static T[] Find<T>(Control p_parent)
		{
			return All(p_parent).OfType<T>().ToArray();
		}

		/// <summary>Calls a control's own On… method, as its window would on a key or mouse event.</summary>
		public static void Raise(Control p_control, String p_method, EventArgs p_args)
		{
			typeof(Control).GetMethod(p_method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p_control, new object[] { p_args });
		}

		/// <summary>Runs the message loop until the condition holds or the time is up.</summary>
		public static bool Pump(Int32 p_milliseconds, Func<bool> p_until = null)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (watch.ElapsedMilliseconds < p_milliseconds)
			{
				Application.DoEvents();
				if (p_until != null && p_until())
					return true;
				System.Threading.Thread.Sleep(5);
			}
			return p_until == null;
		}
	}
}
