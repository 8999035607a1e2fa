using System.Windows;

namespace Luminar.DAM.Gallery.VirtualCanvas
{
    /// <summary>
    /// The idea was to create interface with all necessary properties and methods,
    /// but without generic to avoid problems
    /// with binding settings inside base virtual item.
    /// Seems that if we will place interface with generics IVirtualChild to
    /// Virtual Item we'll be not able to get value from
    /// ItemToLayoutTableMapping collection in style by binding.
    /// </summary>
    public interface IVirtualChild
    {
        /// <summary>
        /// Position of the child in the virtualised list, which can be set.
        /// </summary>
        int Index { get; set; }

        /// <summary>
        /// Size of zoomable frame to fit it on the place
        /// Position of the top - left corner by X and Y and size by X and Y.
        /// </summary>
        Rect GalleryBounds { get; }

        /// <summary>
        /// Quadratic template zone with relative margins
        /// about background size of this background stripe.
        /// </summary>
        Rect StripeBounds { get; }

        /// <summary>
        /// Both are called as the child enters or leaves the visible range, so work for a child can
        /// be limited to while it is visible.
        /// </summary>
        void AppearInVisibleRange();
        void DisappearFromVisibleRange();
    }
}
