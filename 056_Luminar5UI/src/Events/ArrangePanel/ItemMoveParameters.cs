namespace Luminar5.UI.Events.ArrangePanel
{
    /// <summary>
    /// An item dragged to another place in an arrange panel: the item, and its place before and
    /// after.
    /// </summary>
    public class ItemMoveParameters
    {
        public object Item { get; set; }

        public int FromIndex { get; set; }

        public int ToIndex { get; set; }
    }
}
