/*
 * A toggle button with a DropDownArrowColor brush, stored as a dependency property so templates
 * and styles can bind or set it; its default is null.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Luminar.DAM.Gallery.Controls
{
    public class SortImagesButton : ToggleButton
    {
        public Brush DropDownArrowColor
        {
            get => (Brush)GetValue(DropDownArrowColorProperty);
            set => SetValue(DropDownArrowColorProperty, value);
        }

        public static readonly DependencyProperty DropDownArrowColorProperty =
            DependencyProperty.Register("DropDownArrowColor", typeof(Brush), typeof(SortImagesButton), null);
    }
}
