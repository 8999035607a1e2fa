using Luminar.UI.DataModels.Print;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Luminar.UI.Services
{
	/// <summary>Builds fixed pages with images for printing.</summary>
	public static class PrintDocumentBuilder
	{
		/// <summary>Builds a fixed page with image for printing based on provided settings.</summary>
		/// <param name="image">Originally rendered image.</param>
		/// <param name="pageSize">Size of the page set in print dialog.</param>
		/// <param name="margins">The margins of the printer area.</param>
		/// <param name="isZoomToFill">True if the image should be scaled to fill containter, fals otherwise.</param>
		/// <param name="isRotateToFill">True if the image should be rotated to fill containter, fals otherwise.</param>
		/// <returns>The fixed page with image on it.</returns>
		public static FixedPage CreatePage(BitmapSource image, Size pageSize, Thickness margins, bool isZoomToFill, bool isRotateToFill)
		{
			// Layout is based on pixel dimensions, so the bitmap's DPI does not affect placement.
			PrintPageLayout layout = PrintPageLayout.Create(pageSize, margins, new Size(image.PixelWidth, image.PixelHeight), isZoomToFill, isRotateToFill);

			Rect imageRect = layout.UnrotatedImageRect;

			// RenderTransform does not affect layout, so the unrotated rect positions the image
			// and rotation turns it about its own centre.
			Image elem = new Image
			{
				Source = image,
				Stretch = Stretch.Fill,
				Width = imageRect.Width,
				Height = imageRect.Height,
				RenderTransformOrigin = new Point(0.5, 0.5),
				RenderTransform = new RotateTransform(layout.ImageRotationAngle),
			};
			Canvas.SetLeft(elem, imageRect.X);
			Canvas.SetTop(elem, imageRect.Y);

			Canvas canvas = new Canvas
			{
				Width = pageSize.Width,
				Height = pageSize.Height,
				Clip = new RectangleGeometry(layout.PrintableRect),
			};
			canvas.Children.Add(elem);

			FixedPage page = new FixedPage
			{
				Width = pageSize.Width,
				Height = pageSize.Height,
			};

			page.Children.Add(canvas);

			// The page is not hosted in a window, so layout is forced here before the page is
			// returned for printing.
			page.Measure(pageSize);
			page.Arrange(new Rect(pageSize));
			page.UpdateLayout();

			return page;
		}
	}
}
