using Luminar.DAM.Core.Enums;
using Prism.Events;

namespace Luminar.DAM.Core.DAMEvents
{
    /// <summary>
    /// The gallery's item height was changed.
    /// </summary>
    public class PreferredItemHeightChanged : PubSubEvent<PreferredItemHeightEnum>
    {
    }
}
