/*
 * Cross-fades content changes that involve a gallery view. When a gallery view becomes the
 * content, it fades in from transparent. When a gallery view is replaced, a bitmap snapshot of it
 * is painted onto a shared shape from the main window, placed at the old view's position inside
 * that shape's parent grid, faded out and then hidden. OnApplyTemplate has to run before a gallery
 * is replaced, because it fills in the shape and grid that the snapshot path uses. Without the
 * shape, the fade-out is skipped.
 */
using Common.MVVM.Helper;
using Luminar.DAM.Gallery.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Luminar5.UI.Extensions
{
    public class AnimatedContentControl : ContentControl
    {
        /// <summary>
        /// Length in milliseconds of both the fade-in and the fade-out.
        /// </summary>
        private const int _animationTime = 200;

        /// <summary>
        /// Shape looked up by name in the main window and reused for every snapshot; it stays null
        /// when UIHelper.FindChild returns nothing or a non-Shape, which turns off the fade-out
        /// path.
        /// </summary>
        private Shape _paintArea;

        /// <summary>
        /// Parent of the paint area, used as the coordinate reference for placing the snapshot; it
        /// is null when the parent is not a Grid.
        /// </summary>
        private Grid _mainGrid;

        public override void OnApplyTemplate()
        {
            _paintArea = UIHelper.FindChild(Application.Current.MainWindow, "PaintAreaAnimation") as Shape;
            _mainGrid = _paintArea?.Parent as Grid;
            base.OnApplyTemplate();
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            // Setting the same instance again skips all animation and only reaches the base call.
            if (newContent != oldContent)
            {
                if (newContent is GalleryView gallery)
                {
                    ShowAnimation(gallery);
                }
                else if (oldContent is GalleryView view)
                {
                    if (_paintArea is not null && view is not null)
                    {
                        // The snapshot is filled, sized and placed before the fade starts, so the
                        // fade-out animates a visible copy of the outgoing gallery.
                        ShowTemporaryElement(_paintArea, view);
                        HideAnimation(_paintArea);
                    }
                }
            }

            base.OnContentChanged(oldContent, newContent);
        }

        private void ShowTemporaryElement(Shape destination, GalleryView source)
        {
            // Any failure while snapshotting or positioning is swallowed so the content switch
            // still goes ahead; the shape then keeps whatever state it had reached.
            try
            {
                destination.Stretch = Stretch.Fill;
                destination.Width = source.ActualWidth;
                destination.Height = source.ActualHeight;
                destination.Fill = CreateBrushFromVisual(source);
                destination.Visibility = Visibility.Visible;
                destination.RenderTransform = GetTransform(source);
            }
            catch
            {
                // ignored
            }
        }

        private Brush CreateBrushFromVisual(GalleryView gallery)
        {
            Brush brush = null;
            if (gallery is not null)
            {
                // The actual size is truncated to whole pixels at 96 DPI, e.g. 800.6 x 600.2 gives
                // an 800 x 600 bitmap.
                var galleryImage = new RenderTargetBitmap((int)gallery.ActualWidth, (int)gallery.ActualHeight, 96, 96, PixelFormats.Pbgra32);
                galleryImage.Render(gallery);
                brush = new ImageBrush(galleryImage);
                brush.Freeze();
            }

            return brush;
        }

        private TranslateTransform GetTransform(Visual content)
        {
            // Maps the view's top-left corner into grid coordinates so the shape is translated to
            // where the old view sat.
            Point relativePoint = content.TransformToAncestor(_mainGrid)
                .Transform(new Point(0, 0));
            return new TranslateTransform(relativePoint.X, relativePoint.Y);
        }

        private void ShowAnimation(DependencyObject content)
        {
            Storyboard storyboard = new();

            TimeSpan duration = TimeSpan.FromMilliseconds(_animationTime);

            var showAnimation = new DoubleAnimation
            {
                From = 0.0,
                To = 1.0,
                Duration = new(duration)
            };

            Storyboard.SetTarget(showAnimation, content);
            Storyboard.SetTargetProperty(showAnimation, new(OpacityProperty));

            storyboard.Children.Add(showAnimation);
            // This control is the containing object for Begin; the target element is set
            // explicitly on the animation.
            storyboard.Begin(this);
        }

        private void HideAnimation(FrameworkElement element)
        {
            Storyboard storyboard = new();

            TimeSpan duration = TimeSpan.FromMilliseconds(_animationTime);

            // Fading out the old image:
            var hideAnimation = new DoubleAnimation
            {
                From = 1.0,
                To = 0.0,
                Duration = new(duration)
            };

            Storyboard.SetTarget(hideAnimation, element);
            Storyboard.SetTargetProperty(hideAnimation, new(OpacityProperty));
            storyboard.Children.Add(hideAnimation);
            // Once the fade ends, the shape is hidden so it stops drawing; each later fade-out
            // starts again from opacity 1.
            storyboard.Completed += (_, _) => { element.Visibility = Visibility.Hidden; };
            storyboard.Begin(this);
        }
    }
}
