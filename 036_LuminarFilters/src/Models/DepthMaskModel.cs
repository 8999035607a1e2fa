/*
 * Relays depth-mask updates from the composer storage as bitmaps, subscribing in the constructor
 * so the DepthMaskChanged event fires for every usable update the storage raises after
 * construction.
 */
using System;
using System.Windows.Media.Imaging;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using ImageProcessing;

namespace Luminar.Filters.Models;

public class DepthMaskModel
{
    private readonly IImageComposerStorage _composerStorage;

    public event Action<BitmapSource>? DepthMaskChanged;

    public DepthMaskModel(IImageComposerStorage composerStorage)
    {
        _composerStorage = composerStorage;
        _composerStorage.DepthMaskChanged += OnDepthMaskChanged;
    }

    private void OnDepthMaskChanged(ICommonImageInfo info)
    {
        // Only a CreatedImageInfo carrying a non-null bitmap is forwarded; any other info type, or
        // one without a bitmap, is dropped silently.
        if (info is CreatedImageInfo { Bitmap: not null } imageInfo)
        {
            DepthMaskChanged?.Invoke(imageInfo.Bitmap);
        }
    }
}
