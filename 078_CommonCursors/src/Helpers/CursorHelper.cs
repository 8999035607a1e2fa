using System.Windows.Input;

namespace Common.Cursors.Helpers
{
    /// <summary>
    /// The cursors the image views show: an open hand over an image that can be panned, a closed
    /// hand while it is dragged, the zoom cursor where a click zooms instead, and the colour picker.
    /// </summary>
    public class CursorHelper
    {
        public static CursorHelper Instance { get; } = new CursorHelper();

        public Cursor HandOpen => System.Windows.Input.Cursors.Hand;

        public Cursor HandClosed => System.Windows.Input.Cursors.ScrollAll;

        public Cursor Zoom => System.Windows.Input.Cursors.Cross;

        /// <summary>
        /// The colour picker's cursor.
        /// </summary>
        public Cursor Picker => System.Windows.Input.Cursors.Pen;

        /// <summary>
        /// The rotate cursor of the given cursor file, one for each corner of a crop frame. The cursor
        /// files are not part of this build: every corner shows the system's four-way arrow.
        /// </summary>
        public Cursor GetRotateCursor(string cursorFileName) => System.Windows.Input.Cursors.SizeAll;
    }
}
