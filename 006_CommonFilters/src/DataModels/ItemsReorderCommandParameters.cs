namespace Common.Filters.DataModels
{
    /// <summary>
    /// Payload of a drag reorder that a list's MoveCommand receives: the dragged item and the item
    /// it was dropped over (null when the drop lands outside an item).
    /// </summary>
    public class ItemsReorderCommandParameters
    {
        public object Item { get; set; }

        public object MovedOver { get; set; }

        public ItemsReorderCommandParameters(object item, object movedOver)
        {
            Item = item;
            MovedOver = movedOver;
        }
    }
}
