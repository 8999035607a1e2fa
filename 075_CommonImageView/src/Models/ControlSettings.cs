using Common.Core.Interfaces.ImageView;
using Common.Infrastructure.Enums;

namespace Common.ImageView.Models
{
    /// <summary>
    /// The image view settings a tool sets when it opens: which view it is and what compare and
    /// zoom the view allows.
    /// </summary>
    public class ControlSettings : IControlSettings
    {
        public NavigationToViewEnum ControlType { get; set; }

        public bool IsCanCompare { get; set; }

        public bool IsCanQuickCompare { get; set; }

        public ZoomModeEnum? StartZoomMode { get; set; }
    }
}
