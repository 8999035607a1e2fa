using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Asks for the survey to be shown.
    /// </summary>
    public class ShowSurvey : PubSubEvent
    {
    }
}
