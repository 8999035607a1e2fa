using System;

namespace Common.UserControls.Consts
{
    /// <summary>
    /// Intervals of the on-image controls.
    /// </summary>
    public static class UITimingConsts
    {
        /// <summary>
        /// Least time between two previews while a gradient tool's handle is dragged.
        /// </summary>
        public static readonly TimeSpan GradientToolPreviewUpdate = TimeSpan.FromMilliseconds(100);
    }
}
