using Common.Infrastructure.DataModels;
using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Shows the progress indicator, or updates it, with the given progress.
    /// </summary>
    public class ShowProgress : PubSubEvent<ProgressInfo>
    {
    }
}
