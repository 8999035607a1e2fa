using Prism.Events;

namespace Common.Infrastructure.Events.CropEvents
{
    /// <summary>
    /// Tells that the angle drag started (true) or ended (false).
    /// </summary>
    public class CropAngleIsChangingEvent : PubSubEvent<bool>
    {
    }
}
