using System;
using System.Windows;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Cursors;

namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// What a tool allows the image view while the tool is shown: compare modes, the zoom mode
    /// it starts in, and the callbacks that receive its strokes.
    /// </summary>
    public interface IControlSettings
    {
        bool IsCanCompare { get; }

        /// <summary>
        /// The cursor the control shows over the image (null: the default one).
        /// </summary>
        IDynamicCursor Cursor { get; }

        bool IsCanQuickCompare { get; }

        /// <summary>
        /// Null keeps the zoom mode the view already has.
        /// </summary>
        ZoomModeEnum? StartZoomMode { get; }

        /// <summary>
        /// Stroke callbacks, with points in image pixels; any of them may be null.
        /// </summary>
        Action<Point> StartDraw { get; }

        Action<Point> Drawing { get; }

        Action StopDraw { get; }

        /// <summary>
        /// The pointer moving over the image while no stroke is drawn.
        /// </summary>
        Action<Point> Moving { get; }
    }
}
