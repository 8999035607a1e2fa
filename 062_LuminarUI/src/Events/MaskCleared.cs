using Prism.Events;

namespace Luminar.UI.Events
{
    /// <summary>
    /// Tells that the mask of the current edit has been cleared, so the masking tabs start over.
    /// </summary>
    public class MaskCleared : PubSubEvent
    {
    }
}
