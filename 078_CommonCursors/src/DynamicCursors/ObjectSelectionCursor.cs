using System;
using Common.Infrastructure.Enums.Cursors;
using Common.Infrastructure.Interfaces.Cursors;

namespace Common.Cursors.DynamicCursors
{
    /// <summary>
    /// The object selection tool's cursor; its hotspot follows the brush mode (centre to add,
    /// lower left corner to subtract).
    /// </summary>
    public class ObjectSelectionCursor : IDynamicCursor
    {
        public HotspotType Hotspot { get; private set; } = HotspotType.MiddleCenter;

        public IDisposable Cursor => Hotspot == HotspotType.MiddleCenter ? System.Windows.Input.Cursors.Cross : System.Windows.Input.Cursors.Arrow;

        public void SetHotspot(HotspotType hotspot)
        {
            Hotspot = hotspot;
        }
    }
}
