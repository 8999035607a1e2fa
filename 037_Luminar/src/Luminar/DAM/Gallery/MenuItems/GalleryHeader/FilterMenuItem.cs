/*
 * Menu entry for a gallery header filter that keeps the FilterTypeEnum it was built with and also
 * passes it as the first argument to MenuSelectableItem.
 */
using System.Windows;
using Common.MVVM.DataModels;
using Luminar.DAM.Infrastructure.Enums;
using Prism.Commands;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader
{
    public class FilterMenuItem: MenuSelectableItem
    {
        public FilterTypeEnum FilterType { get; }

        public FilterMenuItem(FilterTypeEnum filterType, string name, DelegateCommandBase command, FrameworkElement image = null) 
            : base(filterType, name, command, image)
        {
            FilterType = filterType;
        }

        /// <summary>
        /// Convenience overload that passes an empty name and requires an image.
        /// </summary>
        public FilterMenuItem(FilterTypeEnum filterType,DelegateCommandBase command, FrameworkElement image) 
            : this(filterType, "",command, image)
        {
        }
    }
}
