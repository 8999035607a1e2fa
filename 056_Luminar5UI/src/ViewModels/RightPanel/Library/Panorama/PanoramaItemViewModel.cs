/*
 * Wraps a library image as a panorama source item. It exposes the image's size, file name and
 * exposure value from the underlying image model, and holds settable EXIF data. It raises Moved
 * whenever OnItemMoved is called.
 */
using System;
using System.Windows;
using Luminar.DAM.Core.Extensions.Interfaces;
using MiplWrapper;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

public class PanoramaItemViewModel : ExtensionItemViewModel, IBracketExtensionItem
{
    public event EventHandler Moved;

    public BatchExifData ExifData { get; set; }

    public Size ImageSize => new(ImageModel.Width, ImageModel.Height);

    public bool IsSelected { get; set; }

    public string Name => ImageModel.GetFileName();


    public double EV
    {
        get => ImageModel.ImageAttributesModel.ExposureValue;
        set { }
    }

    public void OnItemMoved()
    {
        Moved?.Invoke(this, EventArgs.Empty);
    }
}
