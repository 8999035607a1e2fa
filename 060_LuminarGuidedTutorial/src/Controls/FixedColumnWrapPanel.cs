/*
 * Lays children out in a grid with ColumnCount columns, filling each row left to right.
 * MeasureOverride and ArrangeOverride both clamp the column count to at least 1 and get the cell
 * width from GetItemWidth, so the two passes agree on cell width. Each row is as tall as its
 * tallest child. Changing either dependency property starts a new measure pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Luminar.GuidedTutorial.Controls
{
    /// <summary>
    /// A wrap panel that always lays children out in a fixed number of columns.
    /// </summary>
    public class FixedColumnWrapPanel : Panel
    {
        /// <summary>
        /// Defaults to 1. Layout treats zero or negative values as 1 instead of rejecting them.
        /// </summary>
        public static readonly DependencyProperty ColumnCountProperty = DependencyProperty.Register(
            nameof(ColumnCount),
            typeof(int),
            typeof(FixedColumnWrapPanel),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// The default 0, or any value not above double.Epsilon, means the cell width is taken from
        /// the available width instead.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(
            nameof(ItemWidth),
            typeof(double),
            typeof(FixedColumnWrapPanel),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public int ColumnCount
        {
            get => (int)GetValue(ColumnCountProperty);
            set => SetValue(ColumnCountProperty, value);
        }

        public double ItemWidth
        {
            get => (double)GetValue(ItemWidthProperty);
            set => SetValue(ItemWidthProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var columns = Math.Max(1, ColumnCount);
            var itemWidth = GetItemWidth(availableSize, columns);
            // Children get a fixed width but unbounded height, so each reports its natural height
            // at that width.
            var childSize = new Size(itemWidth, double.PositiveInfinity);

            var height = 0.0;
            var rowHeight = 0.0;

            for (var i = 0; i < InternalChildren.Count; i++)
            {
                var child = InternalChildren[i];
                child.Measure(childSize);
                rowHeight = Math.Max(rowHeight, child.DesiredSize.Height);

                // Closes a row after every columns-th child. For example, with 3 columns, children
                // 0 to 2 form the first row, and that row's tallest height is added when i is 2.
                if ((i + 1) % columns == 0)
                {
                    height += rowHeight;
                    rowHeight = 0.0;
                }
            }

            // Adds the last, partly filled row. With 7 children and 3 columns, the seventh child's
            // row height is still pending at this point. With no children the height stays 0.
            if (InternalChildren.Count % columns != 0)
            {
                height += rowHeight;
            }

            // The reported width spans all columns even when there are fewer children than
            // columns.
            return new Size(itemWidth * columns, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var columns = Math.Max(1, ColumnCount);
            var itemWidth = GetItemWidth(finalSize, columns);

            var itemIndex = 0;
            var y = 0.0;

            while (itemIndex < InternalChildren.Count)
            {
                // Number of children in this row: a full row of columns, or whatever remains for
                // the last row.
                var rowEnd = Math.Min(columns, InternalChildren.Count - itemIndex);
                var rowHeight = 0.0;

                for (var column = 0; column < rowEnd; column++)
                {
                    rowHeight = Math.Max(rowHeight, InternalChildren[itemIndex + column].DesiredSize.Height);
                }

                for (var column = 0; column < rowEnd; column++)
                {
                    // Every cell in the row gets the row's full height, and its x position is the
                    // column index times the cell width.
                    InternalChildren[itemIndex + column].Arrange(new Rect(column * itemWidth, y, itemWidth, rowHeight));
                }

                y += rowHeight;
                itemIndex += rowEnd;
            }

            return new Size(itemWidth * columns, y);
        }

        private double GetItemWidth(Size availableSize, int columnCount)
        {
            if (ItemWidth > double.Epsilon)
            {
                return ItemWidth;
            }

            // A finite width is split evenly, so 400 across 4 columns gives 100 per cell. An
            // unbounded width leaves no share to compute, so the cell width falls back to 0.
            if (!double.IsInfinity(availableSize.Width))
            {
                return Math.Max(0.0, availableSize.Width / columnCount);
            }

            return 0.0;
        }
    }
}
