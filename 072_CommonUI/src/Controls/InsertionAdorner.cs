using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Common.UI.Controls
{
    /// <summary>
    /// The line drawn over a list item where a dragged item would be dropped: along its top edge
    /// when the drop goes before it, else along its bottom edge.
    /// </summary>
    public class InsertionAdorner : Adorner
    {
        private static readonly Pen LinePen = CreatePen();
        private readonly bool _insertBefore;

        public InsertionAdorner(UIElement adornedElement, bool insertBefore) : base(adornedElement)
        {
            _insertBefore = insertBefore;
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var size = AdornedElement.RenderSize;
            var y = _insertBefore ? 0 : size.Height;
            drawingContext.DrawLine(LinePen, new Point(0, y), new Point(size.Width, y));
        }

        private static Pen CreatePen()
        {
            var pen = new Pen(SystemColors.HighlightBrush, 2);
            pen.Freeze();
            return pen;
        }
    }
}
