using System;
using System.Windows;

namespace Common.Core.Interfaces.Brush
{
    /// <summary>
    /// A mask tool's model: the size of the image grid the tool draws over.
    /// </summary>
    public interface IBrushModel
    {
        event Action<Size> ImageSizeChanged;

        Size GetImageSize();
    }
}
