/*
 * Tests two settings types from the framework's base objects, covering property-change events, the
 * Modified flag, cloning and clearing. In AppearanceSetting, Modified flips between its changing
 * and changed events. GridSecurityOptions raises events only when a value really changes.
 */
using System.Collections.Generic;
using System.Drawing;
using Weldetra.DeveloperExpress;
using Weldetra.Framework.BaseObjects;
using Xunit;

namespace Weldetra.Tests
{
	/// <summary>The settings objects on BaseClass.</summary>
	public class SettingsTests
	{
		[Fact]
		public void AppearanceSettingNotifiesAssignsClonesAndClears()
		{
			AppearanceSetting setting = new AppearanceSetting("Plain", Color.Black, Color.White);
			List<string> events = new List<string>();
			// Each handler records Modified as it fires, so the expected list shows false during
			// PropertyChanging and true by PropertyChanged.
			setting.PropertyChanging += (sender, e) => events.Add("changing " + e.PropertyName + " " + setting.Modified);
			setting.PropertyChanged += (sender, e) => events.Add("changed " + e.PropertyName + " " + setting.Modified);
			setting.ForeColor = Color.Red;
			Assert.Equal(new[] { "changing ForeColor False", "changed ForeColor True" }, events);

			AppearanceSetting copy = (AppearanceSetting)setting.Clone();
			Assert.Equal(new object[] { "Plain", Color.Red, Color.White, true }, new object[] { copy.ThemeName, copy.ForeColor, copy.BackColor, copy.Modified });
			copy.Clear();
			Assert.Equal(new object[] { "", Color.Empty, false }, new object[] { copy.ThemeName, copy.ForeColor, copy.Modified });
			// Assigning from a different settings type throws BaseException.
			Assert.Throws<BaseException>(() => setting.Assign(new GridSecurityOptions()));
		}

		[Fact]
		public void GridSecurityOptionsNotifyOnlyRealChanges()
		{
			GridSecurityOptions options = new GridSecurityOptions();
			List<string> changed = new List<string>();
			options.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
			// Setting true raises no event and leaves Modified false, so true is the default,
			// which Clear restores.
			options.AllowPrinting = true;
			Assert.False(options.Modified);
			options.AllowPrinting = false;
			Assert.Equal(new[] { "AllowPrinting" }, changed);

			GridSecurityOptions copy = (GridSecurityOptions)options.Clone();
			Assert.False(copy.AllowPrinting);
			// Clone carries Modified along with the values.
			Assert.True(copy.Modified);
			copy.Clear();
			Assert.True(copy.AllowPrinting);
			Assert.False(copy.Modified);
		}
	}
}
