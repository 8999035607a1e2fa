/*
 * One laid-out tile: its position within its row, its x offset from the row start, and its width
 * in pixels.
 */
using System;

namespace Luminar.DAM.Gallery.DataModels
{
    public struct TileItem
    {
        public TileItem(int index, double horizontalOffset, double width)
        {
            Index = index;
            HorizontalOffset = horizontalOffset;
            Width = width;
        }

        public int Index { get; set; }
        public double HorizontalOffset { get; set; }
        public double Width { get; set; }
    }
}
