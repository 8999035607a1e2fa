using System;
using System.Windows;
using Common.Core.Interfaces.ImageView;
using Common.Infrastructure.Enums;

namespace Common.ImageView.Models
{
    /// <summary>
    /// The image view settings a tool sets when it opens: which view it is, what compare and
    /// zoom the view allows, and where its strokes go.
    /// </summary>
    public class ControlSettings : IControlSettings
    {
        public NavigationToViewEnum ControlType { get; set; }

        public bool IsCanCompare { get; set; }

        public bool IsCanQuickCompare { get; set; }

        public ZoomModeEnum? StartZoomMode { get; set; }

        public Action<Point> StartDraw { get; set; }

        public Action<Point> Drawing { get; set; }

        public Action StopDraw { get; set; }

        public Action<Point> Moving { get; set; }
    }
}
