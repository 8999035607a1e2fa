using System;
using Common.Infrastructure.Interfaces.Cursors;

namespace Common.GLImageView.Cursors
{
    /// <summary>
    /// The cursor where a click zooms the image.
    /// </summary>
    public class ZoomCursor : IDynamicCursor
    {
        public IDisposable Cursor => Common.Cursors.Helpers.CursorHelper.Instance.Zoom;
    }
}
