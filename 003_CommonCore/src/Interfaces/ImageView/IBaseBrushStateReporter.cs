using System;

namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// Tells when a tool's brush comes onto the image and leaves it.
    /// </summary>
    public interface IBaseBrushStateReporter
    {
        event Action MouseEnter;

        event Action MouseLeave;
    }
}
