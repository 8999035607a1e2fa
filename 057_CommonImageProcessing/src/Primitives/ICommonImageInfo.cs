/*
 * Disposable image handle that exposes a native pointer through GetImageData, with byte size,
 * stride, and requested, render and visual sizes, plus pixel reads for a rectangle.
 */
using System;
using System.Collections.Generic;

namespace Common.ImageProcessing.Primitives;

public interface ICommonImageInfo : IDisposable
{
    nint GetImageData();

    IntSize Size { get; }

    int SizeInBytes { get; }

    int RawStride { get; }

    uint RequestedImageWidth();

    uint RequestedImageHeight();

    IntSize GetRenderSize();

    IntRect GetRenderRect();

    uint VisualWidth();

    uint VisualHeight();

    uint GetBytesCount();

    bool IsMelissaRGB();

    /// returns MelissaDataFormat value
    int GetDataFormat();

    IEnumerable<ColorPickerData> GetPixels(IntRect rect);
}
