using System;
using Common.Infrastructure.Interfaces.Cursors;

namespace Common.GLImageView.Cursors
{
    /// <summary>
    /// The plain arrow cursor.
    /// </summary>
    public class ArrowCursor : IDynamicCursor
    {
        public IDisposable Cursor => System.Windows.Input.Cursors.Arrow;
    }
}
