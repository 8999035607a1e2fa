using System;

namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// Tells when the brush drawn over the image comes onto the image and leaves it.
    /// </summary>
    public interface IBrushStateReporter
    {
        event Action MouseEnter;

        event Action MouseLeave;
    }
}
