/*
 * The height and item count chosen for one row, before any per-tile widths are worked out.
 */
namespace Luminar.DAM.Gallery.DataModels
{
    internal struct TileRow
    {
        public TileRow(double height, int itemsNumber)
        {
            Height = height;
            ItemsNumber = itemsNumber;
        }

        public double Height { get; set; }
        public int ItemsNumber { get; set; }
    }
}
