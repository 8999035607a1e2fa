using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// The document can be edited (true), or only previewed while it loads (false).
    /// </summary>
    public class EditingEnabledChanged : PubSubEvent<bool>
    {
    }
}
