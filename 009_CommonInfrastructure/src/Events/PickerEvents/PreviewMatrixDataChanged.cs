using System.Collections.Generic;
using Prism.Events;

namespace Common.Infrastructure.Events.PickerEvents
{
    /// <summary>
    /// The colours around the picker, row after row, as the image now shows them.
    /// </summary>
    public class PreviewMatrixDataChanged : PubSubEvent<List<ColorData>>
    {
    }
}
