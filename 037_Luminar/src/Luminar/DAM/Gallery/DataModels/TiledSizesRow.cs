/*
 * A finished row of the layout: its height, its top offset including row spacing, and the tiles it
 * holds, in order.
 */
using System.Collections.Generic;

namespace Luminar.DAM.Gallery.DataModels
{
    public struct TiledSizesRow
    {
        public TiledSizesRow(double height, List<TileItem> sizes, double verticalOffset)
        {
            Height = height;
            ItemsSizes = sizes;
            VerticalOffset = verticalOffset;
        }

        public double Height { get; set; }
        public double VerticalOffset { get; set; }

        public List<TileItem> ItemsSizes { get; set; }
    }
}
