using Common.Infrastructure.Events.EventArgs;
using Prism.Events;

namespace Common.Infrastructure.Events
{
    /// <summary>
    /// The events between the studio light tool's panel and the light spots drawn over the image.
    /// </summary>
    public static class StudioLightEvents
    {
        /// <summary>
        /// The panel's lights, for the spots to be drawn again.
        /// </summary>
        public class Initializing : PubSubEvent<StudioLightInitializingEventArgs>
        {
        }

        /// <summary>
        /// A light was switched on or off, or another light was chosen.
        /// </summary>
        public class LightSpotChanged : PubSubEvent<LightSpotChangedEventArgs>
        {
        }
    }
}
