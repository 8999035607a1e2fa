/*
 * Overlays an element with a fixed picture: the constructor wraps the source in one Image
 * stretched to fill, adds it as the only visual child, and disables hit testing so input reaches
 * the element below.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Luminar.DAM.Gallery.Behaviors
{
    internal sealed class SnapshotAdorner : Adorner
    {
        private readonly Image _image;

        public SnapshotAdorner(UIElement adornedElement, ImageSource source)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
            _image = new Image
            {
                Source = source,
                Stretch = Stretch.Fill,
                Opacity = 1d
            };
            AddVisualChild(_image);
        }

        protected override int VisualChildrenCount => 1;

        /// <summary>
        /// Returns the image for any index, since exactly one child is reported.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _image;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _image.Arrange(new Rect(new Point(0d, 0d), finalSize));
            return finalSize;
        }
    }
}
