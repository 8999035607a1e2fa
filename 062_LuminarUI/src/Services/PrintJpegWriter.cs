/*
 * Saves each page of a print as a numbered JPEG file in a folder. TrySaveAsync advances the shared
 * page renderer, and for each page RenderPage draws the image on a white page at the print's
 * resolution and Encode compresses it. The bytes are then written under the next free file name. A
 * cancelled or failed run returns false, and so does a print with no pages.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Files.Print;
using Common.Infrastructure.Logics.Loggers;
using Luminar.UI.DataModels.Print;

namespace Luminar.UI.Services
{
    /// <summary>
    /// Writes each page of a print to a JPEG file in a folder, as it would be printed: the image
    /// laid on the page on white paper, at the print's resolution, through WPF's JPEG encoder.
    /// </summary>
    internal static class PrintJpegWriter
    {
        private const int DefaultPpi = 300;
        private const string FileNamePrefix = "Print";

        public static async Task<bool> TrySaveAsync(string folderPath, PrintParameters parameters, Size paperSize, PrintPageRenderer pages, CancellationToken token)
        {
            try
            {
                Size pageSize = PrintPageRenderer.GetOrientedPageSize(paperSize, parameters.Orientation);
                Thickness margins = PrintPageRenderer.GetFileMargins(parameters.IsBorderless);
                int ppi = parameters.ResolutionPpi > 0 ? parameters.ResolutionPpi : DefaultPpi;
                // Rounded, then kept in the encoder's range: 0.4 becomes 1 and 150 becomes 100.
                int quality = (int)Math.Clamp(Math.Round(parameters.JpegQuality), 1, 100);
                Directory.CreateDirectory(folderPath);

                // The number carries on across pages and skips names already taken. With Print
                // 1.jpg and Print 2.jpg present, the first page becomes Print 3.jpg and the next
                // page tries Print 4.jpg.
                int fileNumber = 0;
                bool isWritten = false;
                while (pages.MoveNext())
                {
                    token.ThrowIfCancellationRequested();
                    // The page is made on this thread; only the file is written in the background.
                    byte[] jpeg = Encode(RenderPage(pages.Current, pageSize, margins, parameters, ppi), quality);
                    string filePath;
                    do
                    {
                        fileNumber++;
                        filePath = Path.Combine(folderPath, $"{FileNamePrefix} {fileNumber}.jpg");
                    }
                    while (File.Exists(filePath));

                    await File.WriteAllBytesAsync(filePath, jpeg, token);
                    isWritten = true;
                }

                // False when the renderer had no page, so no file was written.
                return isWritten;
            }
            catch (OperationCanceledException)
            {
                // Cancellation returns false without logging.
                return false;
            }
            catch (Exception ex)
            {
                Log.Error($"Print: failed to save the pages as JPEG files in '{folderPath}'", ex);
                return false;
            }
        }

        /// <summary>The page with its image on white paper, at the resolution given in pixels per inch.</summary>
        internal static BitmapSource RenderPage(BitmapSource image, Size pageSize, Thickness margins, PrintParameters parameters, int ppi)
        {
            FixedPage page = PrintDocumentBuilder.CreatePage(image, pageSize, margins, parameters.IsZoomToFillEnabled, parameters.IsRotateToFillEnabled);
            page.Background = Brushes.White;
            // The page is measured and arranged here, before it is drawn into the bitmap.
            page.UpdateLayout();

            // At least one pixel on each side, so the bitmap can always be created.
            int width = Math.Max(1, (int)Math.Round(pageSize.Width / PrintPageLayout.DipsPerInch * ppi));
            int height = Math.Max(1, (int)Math.Round(pageSize.Height / PrintPageLayout.DipsPerInch * ppi));
            var bitmap = new RenderTargetBitmap(width, height, ppi, ppi, PixelFormats.Pbgra32);
            bitmap.Render(page);
            // Frozen, the bitmap is read-only and can be used from other threads.
            bitmap.Freeze();
            return bitmap;
        }

        internal static byte[] Encode(BitmapSource image, int quality)
        {
            var encoder = new JpegBitmapEncoder { QualityLevel = quality };
            // JPEG keeps no alpha, so the premultiplied image is converted to 24-bit BGR first.
            encoder.Frames.Add(BitmapFrame.Create(new FormatConvertedBitmap(image, PixelFormats.Bgr24, null, 0)));
            using var stream = new MemoryStream();
            encoder.Save(stream);
            return stream.ToArray();
        }
    }
}
