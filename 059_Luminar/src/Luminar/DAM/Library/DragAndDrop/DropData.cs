using System.Windows;

namespace Luminar.DAM.Library.DragAndDrop
{
    /// <summary>
    /// A drop on a dragged element: the element dropped on and the drag arguments.
    /// </summary>
    public class DropData
    {
        public object Sender { get; set; }

        public DragEventArgs Args { get; set; }
    }
}
