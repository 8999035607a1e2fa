/*
 * Positions each gallery item at its GalleryBounds; a null child gets an empty rect.
 */
using System.Windows;

namespace Luminar.DAM.Gallery.VirtualCanvas
{
    public class VirtualCanvasGallery : VirtualCanvasBase
    {
        protected override Rect GetChildBounds(IVirtualChild child) => child?.GalleryBounds ?? new Rect();
    }
}
