using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Asks the image view to show (true) or hide (false) its grid lines.
    /// </summary>
    public class ShowGridLines : PubSubEvent<bool>
    {
    }
}
