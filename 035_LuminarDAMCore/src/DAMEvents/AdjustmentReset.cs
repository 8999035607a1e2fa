using Prism.Events;

namespace Luminar.DAM.Core.DAMEvents
{
    /// <summary>
    /// The edits of the selected images were reset to their original state.
    /// </summary>
    public class AdjustmentReset : PubSubEvent
    {
    }
}
