using System;

namespace Common.Infrastructure.Interfaces.Cursors
{
    /// <summary>
    /// The cursor a tool shows over the image (a System.Windows.Input.Cursor).
    /// </summary>
    public interface IDynamicCursor
    {
        IDisposable Cursor { get; }
    }
}
