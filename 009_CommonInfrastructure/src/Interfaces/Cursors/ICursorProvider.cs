namespace Common.Infrastructure.Interfaces.Cursors
{
    /// <summary>
    /// Picks the cursor an image view shows from its state, over the cursor the active tool set.
    /// </summary>
    public interface ICursorProvider
    {
        void SetCurrentModeCursor(IDynamicCursor cursor);

        IDynamicCursor GetCurrentCursor();
    }
}
