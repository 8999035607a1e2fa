using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Asks for the feedback prompt about a feature, with the name of the image it was used on.
    /// </summary>
    public class ShowFeedback : PubSubEvent<(string featureName, string imageName)>
    {
    }
}
