using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Common.Infrastructure.DataModels.Print.Enums;
using Luminar.UI.DataModels.Print;

namespace Luminar.UI.Services
{
    /// <summary>
    /// The pages of one print, one image a page, made as they are enumerated: each image is made on
    /// the thread that moves to it, so its WPF objects belong to that thread. The paginator and the
    /// writers share one enumeration; it can be run once.
    /// </summary>
    public sealed class PrintPageRenderer : IEnumerator<BitmapSource>
    {
        private readonly IEnumerator<BitmapSource> _images;

        public PrintPageRenderer(IEnumerable<BitmapSource> images)
        {
            _images = (images ?? Array.Empty<BitmapSource>()).GetEnumerator();
        }

        /// <summary>The image of the page moved to last.</summary>
        public BitmapSource Current { get; private set; }

        /// <summary>The number of pages moved to so far.</summary>
        public int PageCount { get; private set; }

        object IEnumerator.Current => Current;

        /// <summary>Moves to the next page's image; images that are missing are skipped.</summary>
        public bool MoveNext()
        {
            while (_images.MoveNext())
            {
                if (_images.Current is null)
                    continue;

                Current = _images.Current;
                PageCount++;
                return true;
            }

            Current = null;
            return false;
        }

        public void Reset()
        {
            throw new NotSupportedException("The pages of a print are made once.");
        }

        public void Dispose()
        {
            _images.Dispose();
        }

        /// <summary>
        /// The page's size as it is printed: the paper's size turned to the orientation.
        /// </summary>
        public static Size GetOrientedPageSize(Size paperSize, PrintOrientations orientation)
        {
            bool isLandscape = orientation == PrintOrientations.Landscape;
            return paperSize.Width > paperSize.Height == isLandscape || paperSize.Width == paperSize.Height
                ? paperSize
                : new Size(paperSize.Height, paperSize.Width);
        }

        /// <summary>
        /// The margins of a page written to a file: none when borderless, else the default margins.
        /// </summary>
        public static Thickness GetFileMargins(bool isBorderless)
        {
            return isBorderless ? PrintPageLayout.NoMargins : PrintPageLayout.DefaultMargins;
        }
    }
}
