using System.Collections.Generic;

namespace Common.Infrastructure.Events.EventArgs
{
    /// <summary>
    /// The lights the studio light tool shows, one spot each.
    /// </summary>
    public class StudioLightInitializingEventArgs
    {
        public IEnumerable<object> LightSpots { get; set; }
    }
}
