using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Gives user input back to the views.
    /// </summary>
    public class UnblockUI : PubSubEvent
    {
    }
}
