using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// What a tool allows the image view while the tool is shown: compare modes and the zoom mode
    /// it starts in.
    /// </summary>
    public interface IControlSettings
    {
        bool IsCanCompare { get; }

        bool IsCanQuickCompare { get; }

        /// <summary>
        /// Null keeps the zoom mode the view already has.
        /// </summary>
        ZoomModeEnum? StartZoomMode { get; }
    }
}
