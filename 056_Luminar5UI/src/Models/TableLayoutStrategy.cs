using System;
using System.Windows;

namespace Luminar5.UI.Models
{
    /// <summary>
    /// Lays items out in a table of equal cells, in order, row by row, for ArrangePanel.
    /// The cell is as large as the largest item; as many columns as fit the available width
    /// (at least one), and a single column takes the whole width.
    /// </summary>
    public class TableLayoutStrategy
    {
        private int _columns = 1;
        private int _count;
        private Size _cell;

        public Size ResultSize { get; private set; }

        public void Calculate(Size availableSize, Size[] measures)
        {
            _count = measures.Length;
            double width = 0;
            double height = 0;
            foreach (var size in measures)
            {
                width = Math.Max(width, size.Width);
                height = Math.Max(height, size.Height);
            }

            var fixedWidth = !double.IsInfinity(availableSize.Width) && !double.IsNaN(availableSize.Width);
            _columns = fixedWidth && width > 0 ? Math.Max(1, Math.Min(_count, (int)(availableSize.Width / width))) : 1;
            _cell = new Size(fixedWidth ? Math.Max(width, availableSize.Width / _columns) : width, height);
            var rows = (_count + _columns - 1) / _columns;
            ResultSize = new Size(_cell.Width * _columns, _cell.Height * rows);
        }

        public Rect GetPosition(int index)
        {
            return new Rect(index % _columns * _cell.Width, index / _columns * _cell.Height, _cell.Width, _cell.Height);
        }

        /// <summary>
        /// The index of the cell under the point, kept within the items.
        /// </summary>
        public int GetIndex(Point position)
        {
            if (_count == 0)
            {
                return 0;
            }

            var column = _cell.Width > 0 ? Math.Clamp((int)(position.X / _cell.Width), 0, _columns - 1) : 0;
            var row = _cell.Height > 0 ? Math.Max(0, (int)(position.Y / _cell.Height)) : 0;
            return Math.Min(row * _columns + column, _count - 1);
        }
    }
}
