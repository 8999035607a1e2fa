using System;
using System.Windows;

namespace Common.UI.DragDrop
{
    /// <summary>
    /// Starts an element's drag and drop and tells who listens that a drag is running: while the
    /// data is dragged, <see cref="IsDragging"/> is true and <see cref="Drag"/> is raised as the
    /// cursor moves; <see cref="DragCompleted"/> is raised when the data is dropped or the drag is
    /// cancelled.
    /// </summary>
    public static class DragDropHelper
    {
        public static bool IsDragging { get; private set; }

        public static event EventHandler Drag;

        public static event EventHandler DragCompleted;

        /// <summary>
        /// Drags the data from the element until it is dropped; the start point is where the press
        /// was, relative to the main window (the drag shows no image of its own).
        /// </summary>
        public static void BeginDragDrop(this FrameworkElement element, DataObject data, Point startPoint)
        {
            if (element is null || data is null || IsDragging)
            {
                return;
            }

            IsDragging = true;
            element.GiveFeedback += OnGiveFeedback;
            try
            {
                System.Windows.DragDrop.DoDragDrop(element, data, DragDropEffects.Move | DragDropEffects.Copy);
            }
            finally
            {
                element.GiveFeedback -= OnGiveFeedback;
                IsDragging = false;
                DragCompleted?.Invoke(element, EventArgs.Empty);
            }
        }

        private static void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            Drag?.Invoke(sender, EventArgs.Empty);
        }
    }
}
