using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Common.UserControls.Controls
{
    /// <summary>
    /// The drag image of a dragged element: a translucent copy of it, drawn in the adorner layer
    /// above a parent element, so it is not clipped by the lists inside that parent. It stands
    /// where the dragged element stands now, moved by OffsetLeft and OffsetTop.
    /// </summary>
    public class DragAdorner : Adorner
    {
        private const double DragImageOpacity = 0.7;

        private readonly UIElement _draggedElement;
        private readonly AdornerLayer _adornerLayer;
        private readonly Rectangle _dragImage;
        private double _offsetTop;
        private double _offsetLeft;
        private Point _origin;

        private DragAdorner(UIElement parent, UIElement draggedElement, AdornerLayer adornerLayer)
            : base(parent)
        {
            _draggedElement = draggedElement;
            _adornerLayer = adornerLayer;
            _dragImage = new Rectangle
            {
                Width = draggedElement.RenderSize.Width,
                Height = draggedElement.RenderSize.Height,
                Fill = new VisualBrush(draggedElement) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top },
                Opacity = DragImageOpacity,
            };
            IsHitTestVisible = false;
            AddVisualChild(_dragImage);
        }

        /// <summary>
        /// Vertical distance of the drag image from the dragged element.
        /// </summary>
        public double OffsetTop
        {
            get => _offsetTop;
            set
            {
                _offsetTop = value;
                _adornerLayer?.Update(AdornedElement);
            }
        }

        /// <summary>
        /// Horizontal distance of the drag image from the dragged element.
        /// </summary>
        public double OffsetLeft
        {
            get => _offsetLeft;
            set
            {
                _offsetLeft = value;
                _adornerLayer?.Update(AdornedElement);
            }
        }

        protected override int VisualChildrenCount => 1;

        /// <summary>
        /// Shows the drag image of draggedElement in the adorner layer above parent. Where parent
        /// has no adorner layer, the adorner is still returned and shows nothing.
        /// </summary>
        public static DragAdorner CreateAdorner(UIElement parent, UIElement draggedElement)
        {
            var adornerLayer = AdornerLayer.GetAdornerLayer(parent);
            var adorner = new DragAdorner(parent, draggedElement, adornerLayer);
            adornerLayer?.Add(adorner);

            return adorner;
        }

        /// <summary>
        /// Takes the drag image off the adorner layer.
        /// </summary>
        public void RemoveSelf()
        {
            _adornerLayer?.Remove(this);
        }

        protected override Visual GetVisualChild(int index)
        {
            return _dragImage;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _dragImage.Measure(constraint);

            return _dragImage.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _dragImage.Arrange(new Rect(_dragImage.DesiredSize));

            return finalSize;
        }

        /// <summary>
        /// Follows the dragged element's current place in the parent, so a list that scrolls
        /// under the drag carries the image along; OffsetLeft and OffsetTop are added on top. Once the element
        /// has left the parent (a drop that rebuilds the list), its last place is kept.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            if (_draggedElement.IsDescendantOf(AdornedElement))
            {
                _origin = _draggedElement.TranslatePoint(new Point(), AdornedElement);
            }

            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(_origin.X + OffsetLeft, _origin.Y + OffsetTop));

            return result;
        }
    }
}
