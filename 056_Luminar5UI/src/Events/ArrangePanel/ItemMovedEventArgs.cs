using System.Windows;

namespace Luminar5.UI.Events.ArrangePanel
{
    /// <summary>
    /// The arrange panel's order-changed event, with the move it was.
    /// </summary>
    public class ItemMovedEventArgs : RoutedEventArgs
    {
        public ItemMoveParameters Parameters { get; set; }
    }
}
