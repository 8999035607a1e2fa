/*
 * Holds a dragged item and the item it was moved over, passed together as one reorder argument.
 */
namespace Luminar.Layers.DataModels
{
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
