/*
 * Prints bitmaps through the WPF print dialog and scales each one uniformly, so it fills as much
 * of the printable area as it can without cropping. The single-image overload draws into one
 * visual and prints it. The list overload builds one fixed page per image and sends the document
 * as one job. Both return without printing when there is nothing to print or the dialog is not
 * confirmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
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
            // ShowDialog returns a nullable bool, so != true treats both false and null as a
            // cancel.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            var pageWidth = dialog.PrintableAreaWidth;
            var pageHeight = dialog.PrintableAreaHeight;
            // Picks one scale that fits both sides: a 1632 by 1000 image on an 816 by 1056 area
            // gives min(0.5, 1.056) = 0.5 and prints at 816 by 500. A smaller image is enlarged
            // the same way.
            var scale = Math.Min(pageWidth / image.Width, pageHeight / image.Height);
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                // The image is drawn at the top-left of the printable area and is not centred.
                context.DrawImage(image, new Rect(0, 0, image.Width * scale, image.Height * scale));
            }

            dialog.PrintVisual(visual, "Image");
        }

        /// <summary>
        /// Prints the images on the printer the user picks, one a page, each fitted to it.
        /// </summary>
        public static void Print(IEnumerable<BitmapSource> images)
        {
            // Nulls are dropped before the emptiness check, so a list holding only nulls returns
            // before any dialog opens.
            var pages = images?.Where(x => x != null).ToList();
            if (pages == null || pages.Count == 0)
            {
                return;
            }

            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            var document = new FixedDocument();
            foreach (var image in pages)
            {
                var page = new FixedPage { Width = dialog.PrintableAreaWidth, Height = dialog.PrintableAreaHeight };
                var scale = Math.Min(page.Width / image.Width, page.Height / image.Height);
                page.Children.Add(new Image { Source = image, Width = image.Width * scale, Height = image.Height * scale });
                document.Pages.Add(new PageContent { Child = page });
            }

            dialog.PrintDocument(document.DocumentPaginator, "Images");
        }
    }
}
