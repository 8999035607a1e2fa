using System;
using Common.Infrastructure.Interfaces.Cursors;

namespace Common.GLImageView.Cursors
{
    /// <summary>
    /// The cursor over an image that can be moved: the open hand.
    /// </summary>
    public class MoveDynamicCursor : IDynamicCursor
    {
        public IDisposable Cursor => Common.Cursors.Helpers.CursorHelper.Instance.HandOpen;
    }
}
