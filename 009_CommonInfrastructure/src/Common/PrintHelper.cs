using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Common.Infrastructure.Common
{
    /// <summary>
    /// Prints an image on the printer the user picks, fitted to the page.
    /// </summary>
    public static class PrintHelper
    {
        public static void Print(BitmapSource image)
        {
            if (image == null)
            {
                return;
            }

            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            var pageWidth = dialog.PrintableAreaWidth;
            var pageHeight = dialog.PrintableAreaHeight;
            var scale = Math.Min(pageWidth / image.Width, pageHeight / image.Height);
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawImage(image, new Rect(0, 0, image.Width * scale, image.Height * scale));
            }

            dialog.PrintVisual(visual, "Image");
        }
    }
}
