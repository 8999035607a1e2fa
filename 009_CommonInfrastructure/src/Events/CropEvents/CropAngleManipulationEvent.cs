using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Tells that the angle control is held (true) or let go (false).
    /// </summary>
    public class CropAngleManipulationEvent : PubSubEvent<bool>
    {
    }
}
