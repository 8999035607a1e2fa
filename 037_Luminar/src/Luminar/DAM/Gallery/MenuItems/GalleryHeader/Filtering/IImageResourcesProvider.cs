/*
 * Looks up a FrameworkElement by its string resource key.
 */
using System.Windows;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering
{
    public interface IImageResourcesProvider
    {
        FrameworkElement GetResourceByKey(string imageKey);
    }
}
