using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Published when images dropped on or added to an extension panel are refused.
    /// </summary>
    public class DropError : PubSubEvent
    {
    }
}
