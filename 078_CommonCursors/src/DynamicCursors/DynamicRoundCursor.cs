using System;
using Common.Infrastructure.Enums.Cursors;
using Common.Infrastructure.Interfaces.Cursors;

namespace Common.Cursors.DynamicCursors
{
    /// <summary>
    /// A brush tool's cursor: a circle of the brush's size around its hotspot, shown as the cross.
    /// </summary>
    public class DynamicRoundCursor : IDynamicCursor
    {
        public HotspotType Hotspot { get; private set; } = HotspotType.MiddleCenter;

        public int Radius { get; private set; }

        /// <summary>
        /// False while the tool cannot paint yet (the clone stamp before its source is picked).
        /// </summary>
        public bool IsEnabled { get; private set; } = true;

        public IDisposable Cursor => System.Windows.Input.Cursors.Cross;

        public void SetHotspot(HotspotType hotspot)
        {
            Hotspot = hotspot;
        }

        public void SetRadius(int radius)
        {
            Radius = radius;
        }

        public void SetEnabled(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }
    }
}
