/*
 * Lets a drag proceed only when the dragged data holds an HdrMergeItemViewModel.
 */
using System.Windows;
using Luminar.UI.Behaviors;
using Luminar5.UI.ViewModels.RightPanel.Library;

namespace Luminar5.UI.Behaviors;

public class HdrDragAndDropBehavior : DragAndDropBehavior
{
    public override bool CanDrag(DragEventArgs e)
    {
        return e.Data.GetData(typeof(HdrMergeItemViewModel)) is HdrMergeItemViewModel;
    }
}
