using Luminar.DAM.Core.DataModels;
using Prism.Events;

namespace Luminar.DAM.Core.DAMEvents
{
    /// <summary>
    /// Another image became the gallery's current image.
    /// </summary>
    public class SelectedImageModelChanged : PubSubEvent<SelectedImageChangedParameters>
    {
    }
}
