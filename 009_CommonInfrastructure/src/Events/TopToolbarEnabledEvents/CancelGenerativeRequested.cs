using Prism.Events;

namespace Common.Infrastructure.Events.TopToolbarEnabledEvents
{
    /// <summary>
    /// The top toolbar asks the generative tool at work to cancel its request.
    /// </summary>
    public class CancelGenerativeRequested : PubSubEvent
    {
    }
}
