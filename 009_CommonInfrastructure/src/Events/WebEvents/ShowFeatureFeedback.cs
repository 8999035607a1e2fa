using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Asks for the feedback form about a feature, with the value the user gave it.
    /// </summary>
    public class ShowFeatureFeedback : PubSubEvent<(string FeatureName, string Value)>
    {
    }
}
