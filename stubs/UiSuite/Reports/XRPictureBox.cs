// Stand-in for the UI suite's report picture box (see README.md): only what this project calls.
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.XtraPrinting
{
	/// <summary>How a picture box sizes its image, or itself to its image.</summary>
	public enum ImageSizeMode
	{
		Normal,
		StretchImage,
		ZoomImage,
		AutoSize
	}

	/// <summary>An image that a report control shows.</summary>
	public class ImageSource
	{
		public ImageSource(Image image)
		{
			Image = image;
		}

		public Image Image { get; }
	}
}

namespace DevExpress.XtraReports.UI
{
	using DevExpress.XtraPrinting;

	/// <summary>A report control that shows an image, from its source or its URL. With Sizing
	/// AutoSize, its size is that of its image. Its designer is named by assembly-qualified name.</summary>
	[Designer("DevExpress.XtraReports.Design.XRPictureBoxDesigner, DevExpress.XtraReports.Design")]
	public class XRPictureBox : Component
	{
		ImageSizeMode sizing;
		ImageSource imageSource;

		public string ImageUrl { get; set; }

		/// <summary>The expression that binds the image to data; empty when it is not bound.</summary>
		public string ImageBinding { get; set; }

		public bool IsBound => !string.IsNullOrEmpty(ImageBinding);

		public SizeF SizeF { get; set; } = new SizeF(100, 100);

		public Color ForeColor { get; set; } = Color.Black;

		public Color BackColor { get; set; } = Color.Transparent;

		public ImageSource ImageSource
		{
			get => imageSource;
			set { imageSource = value; FitToImage(); }
		}

		public ImageSizeMode Sizing
		{
			get => sizing;
			set { sizing = value; FitToImage(); }
		}

		void FitToImage()
		{
			if (sizing == ImageSizeMode.AutoSize && imageSource?.Image != null)
				SizeF = imageSource.Image.Size;
		}
	}
}
