using Prism.Events;

namespace Luminar.DAM.Core.DAMEvents
{
    /// <summary>
    /// The gallery's search was shown (true) or hidden (false).
    /// </summary>
    public class SearchDialogVisibilityChanged : PubSubEvent<bool>
    {
    }
}
