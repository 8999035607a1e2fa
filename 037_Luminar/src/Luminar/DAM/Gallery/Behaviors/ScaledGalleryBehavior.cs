/*
 * Stretches the gallery horizontally while the library right panel is hidden. Its layout width
 * stays at the parent width minus the panel width, and a ScaleX above 1 makes it fill the parent.
 * The class subscribes to the panel visibility event and animates ScaleX over 300 ms when the
 * panel is shown or hidden. After the animation, or when the parent resizes, it sets Width and
 * ScaleX directly. It works on the ScaleTransform set as RenderTransform, the parent
 * FrameworkElement and the first ScrollViewer descendant. It keeps RenderTransformOrigin.Y in step
 * with the scroll position, or moves it with the wheel when nothing scrolls.
 */
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.PanelsVisibility;
using Common.Infrastructure.Logics;
using Common.MVVM.Behaviors.Animation;
using Common.MVVM.Helper;
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Luminar.DAM.Gallery.Behaviors
{
    internal class ScaledGalleryBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Width in device-independent pixels that the gallery takes back through scaling while the
        /// panel is hidden.
        /// </summary>
        private const double LibraryRightPanelWidth = 284.0f;
        private const double DefaultDuration = 300.0f;
        /// <summary>
        /// Multiplied by the wheel delta; a standard notch of 120 moves the origin Y by 0.12.
        /// </summary>
        private const double DefaultMouseWheelRatio = 0.001;

        private ScaleTransform? _scaleTransform;
        private DoubleAnimation? _doubleAnimation;
        private bool _isLibraryRightPanelVisible;
        private FrameworkElement? _parent;
        /// <summary>
        /// True from a panel visibility change until the animation completes. While set,
        /// OnParentSizeChanged does not overwrite ScaleX in the middle of the animation.
        /// </summary>
        private bool _isAnimating;
        private ScrollViewer? _scrollViewer;

        protected override void OnAttached()
        {
            Init();
            base.OnAttached();
        }

        private void Init()
        {
            _scaleTransform = AssociatedObject.RenderTransform as ScaleTransform;
            _doubleAnimation = new DoubleAnimation
            {
                Duration = TimeSpan.FromMilliseconds(DefaultDuration), EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
            };

            // When the animation ends, OnParentSizeChanged removes it and applies the final Width
            // and ScaleX as local values.
            _doubleAnimation.Completed += (s, e) => OnAnimationCompleted();

            EventContainer.EventInstance.EventAggregator.GetEvent<LibraryRightPanelVisibilityChanged>()
                                .Subscribe(OnLibraryRightPanelVisibilityChanged);

            _parent = AssociatedObject.Parent as FrameworkElement;
            _parent.SizeChanged += (s, e) => OnParentSizeChanged();
            AssociatedObject.Loaded += (s, e) => OnAssociatedObjectLoaded();
            AssociatedObject.PreviewMouseWheel += (s, e) => OnAssociatedObjectPreviewMouseWheel(e.Delta);
        }

        private void OnAnimationCompleted()
        {
            _isAnimating = false;
            OnParentSizeChanged();
        }

        private void OnAssociatedObjectLoaded()
        {
            _scrollViewer = AssociatedObject.FindChild<ScrollViewer>();

            _scrollViewer.ScrollChanged += (s, e) => CalcScaleCenter();
            _scrollViewer.SizeChanged += (s, e) => CalcScaleCenter();
        }

        /// <summary>
        /// Only acts when the viewer cannot scroll but the extent multiplied by ScaleX exceeds the
        /// viewport. A positive delta lowers the origin Y, and the result is clamped to the range 0
        /// to 1.
        /// </summary>
        private void OnAssociatedObjectPreviewMouseWheel(int delta)
        {
            if (_scrollViewer.ScrollableHeight == 0 && (_scrollViewer.ExtentHeight * _scaleTransform.ScaleX) > _scrollViewer.ViewportHeight)
            {
                AssociatedObject.RenderTransformOrigin = new Point(0,
                    AssociatedObject.RenderTransformOrigin.Y - delta * DefaultMouseWheelRatio);

                if (AssociatedObject.RenderTransformOrigin.Y < 0)
                {
                    AssociatedObject.RenderTransformOrigin = new Point(0, 0);
                }

                if (AssociatedObject.RenderTransformOrigin.Y > 1)
                {
                    AssociatedObject.RenderTransformOrigin = new Point(0, 1);
                }
            }
        }

        /// <summary>
        /// The origin Y is the scroll fraction. For example, an offset of 250 out of 1000
        /// scrollable gives 0.25. With nothing to scroll, the origin is 0.
        /// </summary>
        private void CalcScaleCenter()
        {
            if (_scrollViewer.ScrollableHeight > 0)
            {
                AssociatedObject.RenderTransformOrigin = new Point(0, (1 / _scrollViewer.ScrollableHeight)
                    * _scrollViewer.VerticalOffset);
            }
            else
            {
                AssociatedObject.RenderTransformOrigin = new Point(0, 0);
            }
        }

        /// <summary>
        /// _isAnimating is set before the animation starts. Dispatcher.Invoke runs AnimateScale
        /// synchronously on the behavior's dispatcher.
        /// </summary>
        private void OnLibraryRightPanelVisibilityChanged(LibraryRightPanelVisibilityArgs rightPanelArgs)
        {
            _isAnimating = true;
            _isLibraryRightPanelVisible = rightPanelArgs.IsVisible;
            Dispatcher.Invoke(AnimateScale);
        }

        /// <summary>
        /// The target is 1 when the original scale is kept. Otherwise it is (W + 284) / W; for
        /// example, a width of 1000 gives 1.284.
        /// </summary>
        private void AnimateScale()
        {
            if (ShouldPreserveOriginalScale())
            {
                _doubleAnimation.To = 1.0;
            }
            else
            {
                _doubleAnimation.To = (AssociatedObject.ActualWidth + LibraryRightPanelWidth) / AssociatedObject.ActualWidth;
            }

            _scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, _doubleAnimation);
        }

        private void OnParentSizeChanged()
        {
            if (!_isAnimating)
            {
                // Passing null removes the running animation so that the local ScaleX set below
                // takes effect.
                _scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, null);

                if (ShouldPreserveOriginalScale())
                {
                    AssociatedObject.Width = _parent.ActualWidth;
                    _scaleTransform.ScaleX = 1;
                }
                else
                {
                    // Example: a parent of 1284 gives a width of 1000 and a ScaleX of 1.284, so
                    // the rendered width fills all 1284.
                    AssociatedObject.Width = _parent.ActualWidth - LibraryRightPanelWidth;
                    _scaleTransform.ScaleX = (AssociatedObject.Width + LibraryRightPanelWidth) / AssociatedObject.Width;
                }
            }
        }

        /// <summary>
        /// The scale stays at 1 when the panel is visible, or when the gallery itself is not
        /// visible.
        /// </summary>
        private bool ShouldPreserveOriginalScale()
        {
            return _isLibraryRightPanelVisible || !AssociatedObject.IsVisible;
        }
    }
}
