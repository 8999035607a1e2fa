using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace Luminar.UI.Services
{
    /// <summary>
    /// Lays the print's images on pages, one a page, by the print parameters (zoom to fill, rotate
    /// to fill) inside the page's margins, for an XPS print job. The renderer must already stand on
    /// its first page; later pages are made when the job asks for them.
    /// </summary>
    public sealed class PrintPagePaginator : DocumentPaginator
    {
        private readonly PrintPageRenderer _pages;
        private readonly Thickness _margins;
        private readonly bool _isZoomToFill;
        private readonly bool _isRotateToFill;
        private readonly CancellationToken _token;
        private readonly List<BitmapSource> _images = new List<BitmapSource>();
        private bool _isComplete;

        public PrintPagePaginator(PrintPageRenderer pages, Size pageSize, Thickness margins, bool isZoomToFill, bool isRotateToFill, CancellationToken token)
        {
            _pages = pages ?? throw new ArgumentNullException(nameof(pages));
            PageSize = pageSize;
            _margins = margins;
            _isZoomToFill = isZoomToFill;
            _isRotateToFill = isRotateToFill;
            _token = token;

            if (pages.Current is not null)
                _images.Add(pages.Current);
            else
                _isComplete = true;
        }

        public override bool IsPageCountValid => _isComplete;

        /// <summary>Makes the pages not made yet, to count them.</summary>
        public override int PageCount
        {
            get
            {
                while (TryMakeNext())
                {
                }

                return _images.Count;
            }
        }

        public override Size PageSize { get; set; }

        public override IDocumentPaginatorSource Source => null;

        public override DocumentPage GetPage(int pageNumber)
        {
            _token.ThrowIfCancellationRequested();
            // One page is made ahead, so the count is known when the last page is given.
            while (pageNumber + 1 >= _images.Count && TryMakeNext())
            {
            }

            if (pageNumber < 0 || pageNumber >= _images.Count)
                return DocumentPage.Missing;

            FixedPage page = PrintDocumentBuilder.CreatePage(_images[pageNumber], PageSize, _margins, _isZoomToFill, _isRotateToFill);
            var bounds = new Rect(PageSize);
            return new DocumentPage(page, PageSize, bounds, bounds);
        }

        private bool TryMakeNext()
        {
            if (_isComplete)
                return false;

            _token.ThrowIfCancellationRequested();
            if (_pages.MoveNext())
            {
                _images.Add(_pages.Current);
                return true;
            }

            _isComplete = true;
            return false;
        }
    }
}
