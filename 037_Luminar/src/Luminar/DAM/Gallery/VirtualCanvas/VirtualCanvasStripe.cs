namespace Luminar.DAM.Gallery.VirtualCanvas
{
    using System.Windows;

    /// <summary>
    /// This is a specialized VirtualCanvasBase for stripe canvases.
    /// Its ScrollIntoView method brings the specified item to the vertical center of the viewport.
    /// </summary>
    public class VirtualCanvasStripe : VirtualCanvasBase
    {
        #region Private Methods
        /// <summary>
        /// Centers the item vertically by scrolling; items that are not IVirtualChild are ignored.
        /// Example: item Top 500, Height 100, viewport 400 gives offset 500 - 200 + 50 = 350.
        /// </summary>
        public override void ScrollIntoView(object item)
        {
            IVirtualChild virtualChild = item as IVirtualChild;
            if (virtualChild != null)
            {
                Rect bounds = GetChildBounds(virtualChild);

                double halfVisibleViewportHeight = ViewportHeight / 2;

                // Following is done to position the item to the center of the viewport
                double newVerticalOffset = bounds.Top - halfVisibleViewportHeight + bounds.Height / 2;
                // Items near the top cannot be centered, so the offset is clamped to the start of
                // the extent.
                if (newVerticalOffset < 0)
                {
                    newVerticalOffset = 0;
                }

                // When the centered offset would fall within half a viewport of the extent end, no
                // scroll happens at all, leaving the current offset as is.
                if (newVerticalOffset < ExtentHeight - halfVisibleViewportHeight)
                {
                    SetVerticalOffset(newVerticalOffset);
                }
            }
        }

        /// <summary>
        /// Stripe canvases lay children out by StripeBounds rather than the grid bounds; a null
        /// child yields an empty rect.
        /// </summary>
        protected override Rect GetChildBounds(IVirtualChild child)
        {
            if (child == null)
            {
                return new Rect();
            }

            return child.StripeBounds;
        }
        #endregion
    }
}
