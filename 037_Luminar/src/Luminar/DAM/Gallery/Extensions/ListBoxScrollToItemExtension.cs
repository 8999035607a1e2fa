/*
 * Three private helpers compute a scroll offset, clamped between 0 and extent minus viewport. They
 * centre a point, align a top edge, or align a bottom edge to the viewport.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Luminar.DAM.Gallery.Extensions
{
    public static class ListBoxScrollToItemExtension
    {
        private static double CenteringOffset(double center, double viewport, double extent)
        {
            // Example: centre 500, viewport 200 and extent 1000 give 400, so the point sits in the
            // middle of the view.
            return Math.Min(extent - viewport, Math.Max(0.0, center - (viewport / 2)));
        }
        private static double FitInOffsetTop(double top, double viewport, double extent)
        {
            return Math.Min(extent - viewport, Math.Max(0.0, top));
        }

        private static double FitInOffsetBottom(double bottom, double viewport, double extent)
        {
            // Example: bottom 900 with viewport 200 gives 700, putting the bottom edge at the
            // bottom of the view.
            return Math.Min(extent - viewport, Math.Max(0.0, bottom - viewport));
        }
    }
}
