using System.Windows.Input;

namespace Common.Cursors.Helpers
{
    /// <summary>
    /// The cursors the image views show: an open hand over an image that can be panned, a closed
    /// hand while it is dragged, and the zoom cursor where a click zooms instead.
    /// </summary>
    public class CursorHelper
    {
        public static CursorHelper Instance { get; } = new CursorHelper();

        public Cursor HandOpen => System.Windows.Input.Cursors.Hand;

        public Cursor HandClosed => System.Windows.Input.Cursors.ScrollAll;

        public Cursor Zoom => System.Windows.Input.Cursors.Cross;
    }
}
