using Prism.Events;

namespace Common.Infrastructure.Events.TopToolbarEnabledEvents
{
    /// <summary>
    /// Turns the top toolbar's zoom on or off.
    /// </summary>
    public class ZoomEnabled : PubSubEvent<bool>
    {
    }
}
