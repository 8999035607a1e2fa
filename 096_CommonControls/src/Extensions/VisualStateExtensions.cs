using System.Windows;

namespace Common.Controls.Extensions
{
    public static class VisualStateExtensions
    {
        /// <summary>
        /// Moves the element to the visual state of that name, with its transitions.
        /// </summary>
        public static bool VSMGoToState(this FrameworkElement element, string stateName)
        {
            return VisualStateManager.GoToElementState(element, stateName, true);
        }
    }
}
