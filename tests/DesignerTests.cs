/*
 * Hosts an XRPictureBox on a DesignSurface so that its designer is created the way a designer host
 * creates it, with a UrlResolver whose base is "/reports/images" registered before the component
 * exists. Every ComponentChanged notification lands in m_changed, so the tests can see what the
 * designer reports to the host. Properties are changed through TypeDescriptor, plain assignment or
 * action lists. The tests then check the stored values, the selection rules and the
 * report-explorer flag. Disposing the surface ends each test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Design;
using DevExpress.XtraReports.Native.Data;
using DevExpress.XtraReports.UI;
using Xunit;

namespace Weldetra.Tests
{
	/// <summary>The picture-box designer as a design surface creates it.</summary>
	public sealed class DesignerTests : IDisposable
	{
		readonly DesignSurface m_surface = new DesignSurface(typeof(UserControl));
		readonly IDesignerHost m_host;
		readonly IComponentChangeService m_changes;
		readonly XRPictureBox m_picture;
		readonly XRPictureBoxDesigner m_designer;
		readonly List<ComponentChangedEventArgs> m_changed = new List<ComponentChangedEventArgs>();

		public DesignerTests()
		{
			((IServiceContainer)m_surface.GetService(typeof(IServiceContainer))).AddService(typeof(UrlResolver), new UrlResolver("/reports/images"));
			m_host = (IDesignerHost)m_surface.GetService(typeof(IDesignerHost));
			m_changes = (IComponentChangeService)m_surface.GetService(typeof(IComponentChangeService));
			// The handler is attached before the component is created, so no change is missed.
			m_changes.ComponentChanged += (sender, e) => m_changed.Add(e);
			m_picture = (XRPictureBox)m_host.CreateComponent(typeof(XRPictureBox));
			m_designer = (XRPictureBoxDesigner)m_host.GetDesigner(m_picture);
		}

		public void Dispose()
		{
			m_surface.Dispose();
		}

		void Set(String p_property, Object p_value)
		{
			// Going through the component's property descriptors, unlike plain assignment, lets
			// any descriptor the designer supplies take part.
			TypeDescriptor.GetProperties(m_picture)[p_property].SetValue(m_picture, p_value);
		}

		[Fact]
		public void ImageUrlIsStoredRelativeToTheResolverBaseWhereItCanBe()
		{
			// A path under the resolver base is stored relative to it ("logos/a b.png"), a path
			// outside the base stays absolute, and a relative path is kept as given.
			Set("ImageUrl", "/reports/images/logos/a b.png");
			Assert.Equal("logos/a b.png", m_picture.ImageUrl);
			Set("ImageUrl", "/reports/other/b.png");
			Assert.Equal("/reports/other/b.png", m_picture.ImageUrl);
			Set("ImageUrl", "c.png");
			Assert.Equal("c.png", m_picture.ImageUrl);
			Assert.Equal("ImageUrl", m_changed.Last().Member.Name);
		}

		[Fact]
		public void SelectionRulesFollowSizing()
		{
			// With the default sizing, the box can be moved and resized on every side; AutoSize
			// leaves only moving, since the size then follows the image.
			Assert.Equal(SelectionRules.Moveable | SelectionRules.AllSizeable, m_designer.SelectionRules);
			m_picture.Sizing = ImageSizeMode.AutoSize;
			Assert.Equal(SelectionRules.Moveable, m_designer.SelectionRules);
		}

		[Fact]
		public void OffersFourActionListsThatChangeThroughTheDesigner()
		{
			List<DesignerActionList> lists = m_designer.ActionLists.Cast<DesignerActionList>().ToList();
			// The action items across all lists come in this order, and the casts below rely on
			// the lists' positions.
			Assert.Equal(new[] { "ImageSource", "ImageUrl", "Sizing", "ForeColor", "BackColor" },
				lists.SelectMany(list => list.GetSortedActionItems().Cast<DesignerActionPropertyItem>()).Select(item => item.MemberName));
			((XRPictureBoxImageUrlDesignerActionList)lists[1]).ImageUrl = "/reports/images/x.png";
			((XRFormattingControlDesignerActionList)lists[3]).ForeColor = Color.Red;
			Assert.Equal("x.png", m_picture.ImageUrl);
			Assert.Equal(new[] { "ImageUrl", "ForeColor" }, m_changed.Select(e => e.Member.Name));
		}

		[Fact]
		public void ReportExplorerImageOnlyWithoutImageSourceOrWhenBound()
		{
			// The flag is on with no image, off once an ImageSource is set, and on again once
			// ImageBinding is set.
			Assert.True(m_designer.DrawsReportExplorerImage);
			m_picture.ImageSource = new ImageSource(new Bitmap(4, 4));
			Assert.False(m_designer.DrawsReportExplorerImage);
			m_picture.ImageBinding = "[Logo]";
			Assert.True(m_designer.DrawsReportExplorerImage);
		}

		[Fact]
		public void SizingChangeRecordsTheSizeChangeAndDisposeUnsubscribes()
		{
			m_picture.ImageSource = new ImageSource(new Bitmap(48, 32));
			Set("Sizing", ImageSizeMode.AutoSize);
			// Switching to AutoSize with a 48x32 image reports exactly one SizeF change, from the
			// default 100x100 to 48x32.
			ComponentChangedEventArgs size = m_changed.Single(e => e.Member.Name == "SizeF");
			Assert.Equal(new SizeF(100, 100), size.OldValue);
			Assert.Equal(new SizeF(48, 32), size.NewValue);

			// A disposed designer has no component: a handler left behind would fail on this change.
			PropertyDescriptor sizing = TypeDescriptor.GetProperties(m_picture)["Sizing"];
			// Destroying the component disposes its designer, which the null Component confirms.
			m_host.DestroyComponent(m_picture);
			Assert.Null(m_designer.Component);
			// The test passes only if this raise completes without an exception.
			m_changes.OnComponentChanging(null, sizing);
		}
	}
}
