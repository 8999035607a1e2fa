/*
 * Gallery-specific settings for DragAndDropBehavior.
 */
using LottieSharp.WPF;
using Luminar.DAM.Core.Models;
using Luminar.UI.Behaviors;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Luminar.DAM.Gallery.Behaviors
{
    public class GalleryDragAndDropBehavior : DragAndDropBehavior
    {
        /// <summary>
        /// Uses the first Border descendant of the sender; First throws if there is none.
        /// </summary>
        public override FrameworkElement GetElement(object sender)
            => CustomVisualTreeHelper.FindChildren<Border>(sender as FrameworkElement).First();

        public override bool CanDrag(DragEventArgs e)
        {
            // Returns false when the drag data holds a collection of IDAMImageModel, and true
            // otherwise.
            return e.Data.GetData(typeof(IEnumerable<IDAMImageModel>)) is not IEnumerable<IDAMImageModel>;
        }
    }
}
