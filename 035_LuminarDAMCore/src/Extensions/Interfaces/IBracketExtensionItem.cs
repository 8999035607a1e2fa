/*
 * Describes one image in a bracket: its batch EXIF data, exposure value, name and selection flag,
 * plus a Moved event alongside an OnItemMoved method.
 */
using MiplWrapper;
using System;

namespace Luminar.DAM.Core.Extensions.Interfaces
{
    public interface IBracketExtensionItem : IExtensionItem
    {
        event EventHandler Moved;

        BatchExifData ExifData { get; set; }
        string Name { get; }
        double EV { get; set; }
        bool IsSelected { get; set; }
        void OnItemMoved();
    }
}
