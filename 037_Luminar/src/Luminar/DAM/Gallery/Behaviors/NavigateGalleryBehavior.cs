/*
 * Runs a connected animation between a gallery thumbnail and the image view. On attach, the
 * behavior stores its own two methods as Action values in dependency properties. When the
 * DataContext becomes a GalleryImageViewModel, OneWayToSource bindings push those delegates into
 * the view model's NavigateToGallery and NavigateToImage properties, so the view model can trigger
 * them. NavigateToImage snapshots the element into a bitmap and starts an animation from its first
 * visual child. NavigateToGallery waits for the next Loaded event and gives the pending animation
 * its destination.
 */
using Common.MVVM.Behaviors.Animation;
using Luminar.DAM.Gallery.ViewModels;
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Luminar.DAM.Gallery.Behaviors
{
    public class NavigateGalleryBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Filled in OnAttached through SetCurrentValue, so a OneWayToSource binding carries the
        /// delegate to the view model.
        /// </summary>
        public static readonly DependencyProperty NavigateToGalleryActionProperty = DependencyProperty.Register(
            nameof(NavigateToGalleryAction), typeof(Action), typeof(NavigateGalleryBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty NavigateToImageActionProperty = DependencyProperty.Register(
            nameof(NavigateToImageAction), typeof(Action), typeof(NavigateGalleryBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Only checked when starting the outgoing animation; BeginConnectedAnimation ignores it.
        /// </summary>
        public static readonly DependencyProperty IsAnimationAllowedProperty = DependencyProperty.Register(
            nameof(IsAnimationAllowed), typeof(bool), typeof(NavigateGalleryBehavior), new PropertyMetadata(true));

        public Action? NavigateToGalleryAction
        {
            get => (Action)GetValue(NavigateToGalleryActionProperty);
            set => SetValue(NavigateToGalleryActionProperty, value);
        }

        public Action? NavigateToImageAction
        {
            get => (Action)GetValue(NavigateToImageActionProperty);
            set => SetValue(NavigateToImageActionProperty, value);
        }

        public bool IsAnimationAllowed
        {
            get => (bool)GetValue(IsAnimationAllowedProperty);
            set => SetValue(IsAnimationAllowedProperty, value);
        }

        /// <summary>
        /// The delegates are assigned with SetCurrentValue so that any binding on the property is
        /// kept. This method also runs again from OnDataContextChanged.
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.DataContextChanged += OnDataContextChanged;
            SetCurrentValue(NavigateToImageActionProperty, new Action(NavigateToImage));
            SetCurrentValue(NavigateToGalleryActionProperty, new Action(NavigateToGallery));
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
            base.OnDetaching();
        }

        /// <summary>
        /// Only a GalleryImageViewModel context creates bindings; other contexts leave existing
        /// bindings as they are. OnDetaching removes the DataContextChanged handler and OnAttached
        /// adds it back, so the handler stays subscribed once. Re-running OnAttached sets the
        /// delegates again, which pushes them through the new bindings into the model.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AssociatedObject?.DataContext is GalleryImageViewModel model)
            {
                OnDetaching();
                var toGalleryBinding = new Binding(nameof(GalleryImageViewModel.NavigateToGallery))
                {
                    Source = model, Mode = BindingMode.OneWayToSource
                };
                BindingOperations.SetBinding(this, NavigateToGalleryActionProperty, toGalleryBinding);

                var toImageBinding = new Binding(nameof(GalleryImageViewModel.NavigateToImage))
                {
                    Source = model, Mode = BindingMode.OneWayToSource
                };
                BindingOperations.SetBinding(this, NavigateToImageActionProperty, toImageBinding);

                OnAttached();
            }
        }

        /// <summary>
        /// Does not animate at once. It subscribes to Loaded so the destination is set when the
        /// element is loaded again, and OnLoaded removes the handler after the first Loaded.
        /// </summary>
        private void NavigateToGallery()
        {
            AssociatedObject.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.Loaded -= OnLoaded;
            BeginConnectedAnimation(AssociatedObject);
        }

        private void NavigateToImage()
        {
            CreateConnectedAnimation(AssociatedObject);
        }

        /// <summary>
        /// The animation starts only when the first visual child and the service both exist, a
        /// non-empty bitmap can be rendered, and IsAnimationAllowed is true.
        /// </summary>
        private void CreateConnectedAnimation(FrameworkElement source)
        {
            UIElement? sourceElement = VisualTreeHelper.GetChild(source, 0) as UIElement;
            var connectedAnimationService = ConnectedAnimationService.GetForCurrentView(source);

            if (sourceElement is not null && connectedAnimationService is not null)
            {
                var bitmapSource = GetBitmapSource(source);
                if (bitmapSource != null && IsAnimationAllowed)
                {
                    connectedAnimationService
                        .CreateAnimation(sourceElement, bitmapSource)
                        ?.TryStart(source);
                }
            }
        }

        /// <summary>
        /// Retrieves the animation that the service is holding and gives it this element's first
        /// child and snapshot as the destination. Nothing happens if the service returns no
        /// animation.
        /// </summary>
        private void BeginConnectedAnimation(FrameworkElement destination)
        {
            UIElement? destinationElement = VisualTreeHelper.GetChild(destination, 0) as UIElement;
            var connectedAnimationService = ConnectedAnimationService.GetForCurrentView(destination);

            if (destinationElement != null && connectedAnimationService != null)
            {
                var bitmapSource = GetBitmapSource(destination);
                if (bitmapSource != null)
                {
                    var animation = connectedAnimationService?.GetAnimation();
                    animation?.SetDestination(destinationElement, bitmapSource, null);
                }
            }
        }

        /// <summary>
        /// Renders at 96 DPI using the truncated ActualWidth and ActualHeight. For example, 150.7
        /// by 100.2 gives a 150 by 100 pixel bitmap. Returns null for a null element or a zero
        /// size.
        /// </summary>
        private BitmapSource? GetBitmapSource(FrameworkElement? destination)
        {
            RenderTargetBitmap? renderBitmap = null;
            if (destination != null)
            {
                if (destination.ActualWidth > 0 && destination.ActualHeight > 0)
                {
                    renderBitmap
                        = new RenderTargetBitmap((int)destination.ActualWidth, (int)destination.ActualHeight,
                            96,
                            96, PixelFormats.Pbgra32);
                    renderBitmap.Render(destination);
                }
            }

            return renderBitmap;
        }
    }
}
