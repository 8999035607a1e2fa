using Luminar.DAM.Library.DragAndDrop;
using Prism.Commands;

namespace Luminar.DAM.Library.Interfaces
{
    /// <summary>
    /// A container view model that takes the drops made on its dragged elements.
    /// </summary>
    public interface IDroppingContainerElement
    {
        DelegateCommand<DropData> ItemDroppedCommand { get; }
    }
}
