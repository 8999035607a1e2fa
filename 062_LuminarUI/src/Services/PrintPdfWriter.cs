/*
 * Builds the PDF page by page while pulling images from the page renderer. Page size and margins
 * are fixed once from the paper, orientation and borderless setting, and each image gets its own
 * layout from its pixel size and the zoom- and rotate-to-fill options. Lengths stay in
 * device-independent units until ToPoints converts them to PDF points. Cancellation, an empty
 * print or any failure returns false instead of throwing.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Common.Files.Print;
using Common.Infrastructure.Logics.Loggers;
using Luminar.UI.DataModels.Print;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Luminar.UI.Services
{
    /// <summary>
    /// Writes the pages of a print to one PDF file (through PDFsharp): a page of the paper's size
    /// each, its image laid inside the margins by the print parameters, clipped to them.
    /// </summary>
    internal static class PrintPdfWriter
    {
        private const double PointsPerInch = 72.0;
        private const int ImageQuality = 100;

        public static bool TrySave(string filePath, PrintParameters parameters, Size paperSize, PrintPageRenderer pages, CancellationToken token)
        {
            try
            {
                Size pageSize = PrintPageRenderer.GetOrientedPageSize(paperSize, parameters.Orientation);
                Thickness margins = PrintPageRenderer.GetFileMargins(parameters.IsBorderless);

                using var document = new PdfDocument();
                while (pages.MoveNext())
                {
                    // Checked on every page, so a cancel stops before the next image is encoded;
                    // the check before Save keeps a late cancel from writing the file.
                    token.ThrowIfCancellationRequested();
                    BitmapSource image = pages.Current;
                    PrintPageLayout layout = PrintPageLayout.Create(pageSize, margins, new Size(image.PixelWidth, image.PixelHeight),
                        parameters.IsZoomToFillEnabled, parameters.IsRotateToFillEnabled);

                    PdfPage page = document.AddPage();
                    page.Width = XUnit.FromPoint(ToPoints(pageSize.Width));
                    page.Height = XUnit.FromPoint(ToPoints(pageSize.Height));
                    using XGraphics graphics = XGraphics.FromPdfPage(page);
                    // The clip is set before any rotation, so it stays in page coordinates and
                    // cuts off whatever part of a turned image falls outside the printable area.
                    graphics.IntersectClip(ToPoints(layout.PrintableRect));

                    // The image is drawn unrotated at its place and turned about its own centre, as
                    // the printed page does.
                    Rect imageRect = layout.UnrotatedImageRect;
                    if (layout.IsImageRotated)
                    {
                        graphics.RotateAtTransform(layout.ImageRotationAngle,
                            new XPoint(ToPoints(imageRect.X + imageRect.Width / 2), ToPoints(imageRect.Y + imageRect.Height / 2)));
                    }

                    // Each page image is encoded at ImageQuality and handed to PDFsharp as bytes
                    // in memory.
                    XImage picture = XImage.FromStream(new MemoryStream(PrintJpegWriter.Encode(image, ImageQuality)));
                    graphics.DrawImage(picture, ToPoints(imageRect));
                }

                // A renderer that yields no page leaves no file, since Save is never reached.
                if (document.PageCount == 0)
                    return false;

                token.ThrowIfCancellationRequested();
                document.Save(filePath);
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (Exception ex)
            {
                // Other failures are logged with the path and reported as false, just like a
                // cancel.
                Log.Error($"Print: failed to save the pages to the PDF file '{filePath}'", ex);
                return false;
            }
        }

        /// <summary>
        /// Dividing by DipsPerInch gives inches and multiplying by 72 gives points, so a length of
        /// DipsPerInch dips is one inch, or 72 points.
        /// </summary>
        private static double ToPoints(double dips) => dips / PrintPageLayout.DipsPerInch * PointsPerInch;

        private static XRect ToPoints(Rect rect) =>
            new XRect(ToPoints(rect.X), ToPoints(rect.Y), ToPoints(rect.Width), ToPoints(rect.Height));
    }
}
