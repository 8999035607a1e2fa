using System;
using System.Windows;
using Common.Core.Interfaces.ImageView;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Cursors;

namespace Common.ImageView.Models
{
    /// <summary>
    /// The image view settings a tool sets when it opens: which view it is, what compare and
    /// zoom the view allows, and where its strokes go.
    /// </summary>
    public class ControlSettings : IControlSettings
    {
        public ControlSettings()
        {
        }

        /// <summary>
        /// A tool that shows its own cursor over the image; null for the view's own cursor.
        /// </summary>
        public ControlSettings(IDynamicCursor cursor)
        {
            Cursor = cursor;
        }

        public IDynamicCursor Cursor { get; }

        public NavigationToViewEnum ControlType { get; set; }

        public bool IsCanCompare { get; set; }

        public bool IsCanQuickCompare { get; set; }

        /// <summary>
        /// The split (side by side) compare, which IsCanCompare allows.
        /// </summary>
        public bool IsCanSplitCompare
        {
            get => IsCanCompare;
            set => IsCanCompare = value;
        }

        public bool IsCanZoomOnClick { get; set; }

        public ZoomModeEnum? StartZoomMode { get; set; }

        public Action<Point> StartDraw { get; set; }

        public Action<Point> Drawing { get; set; }

        public Action StopDraw { get; set; }

        public Action<Point> Moving { get; set; }

        /// <summary>
        /// What a double click on the image does.
        /// </summary>
        public Action DoubleClickAction { get; set; }
    }
}
