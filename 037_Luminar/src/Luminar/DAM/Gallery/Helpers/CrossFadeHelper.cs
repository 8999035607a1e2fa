/*
 * Cross-fades a WPF element from its current look to the look produced by a caller's replace
 * action. It renders the element into a bitmap and shows that snapshot in an adorner laid over the
 * element. It then hides the element, runs the replace action, and animates the element's opacity
 * from 0 up while the snapshot fades from 1 to 0. A shared Cleanup method restores opacity, clears
 * the cache mode and removes the adorner, whether the fade completes or is cancelled. Awaits on
 * the element's dispatcher at Render priority keep the steps in order, so each change is laid out
 * before the next one starts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Documents;
using Luminar.DAM.Gallery.Behaviors;

namespace Luminar.DAM.Gallery.Helpers
{
    internal static class CrossFadeHelper
    {
        public static async Task CrossFadeAsync(
            FrameworkElement element,
            Action replaceAction,
            TimeSpan duration,
            bool useBitmapCache,
            CancellationToken token)
        {
            // An element that is unloaded or has no size cannot be snapshotted, since a zero
            // dimension would give an empty bitmap, so the replace action runs at once with no
            // animation unless cancellation was already requested.
            if (token.IsCancellationRequested ||
                element == null ||
                !element.IsLoaded ||
                element.ActualWidth <= 0 ||
                element.ActualHeight <= 0)
            {
                if (!token.IsCancellationRequested)
                    replaceAction?.Invoke();
                return;
            }

            // Layout is forced first so that the snapshot matches the element's current size and
            // content.
            element.UpdateLayout();

            // Sizes are rounded up and rendered at 96 DPI, so device-independent units map one to
            // one onto pixels: a width of 100.4 and a height of 50 give a 101 x 50 bitmap.
            var bmp = new RenderTargetBitmap(
                (int)Math.Ceiling(element.ActualWidth),
                (int)Math.Ceiling(element.ActualHeight),
                96, 96, PixelFormats.Pbgra32);
            bmp.Render(element);

            var layer = AdornerLayer.GetAdornerLayer(element);
            // Without an adorner layer there is nowhere to show the snapshot, so this falls back
            // to the same immediate swap as above.
            if (layer == null)
            {
                if (!token.IsCancellationRequested)
                    replaceAction?.Invoke();
                return;
            }

            var adorner = new SnapshotAdorner(element, bmp);
            layer.Add(adorner);

            // The two Render-priority awaits let the adorner be laid out and drawn before the
            // element changes, so the snapshot already covers it when it is hidden and the swap
            // itself is never seen.
            await element.Dispatcher.InvokeAsync(() =>
            {
                layer.UpdateLayout();
                adorner.UpdateLayout();
                adorner.InvalidateVisual();
            }, DispatcherPriority.Render);

            await element.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.Render);

            // Opacity is restored to 1.0, not to whatever value the element had before.
            double originalOpacity = 1.0;

            if (useBitmapCache)
            {
                // The cache is set before the cancellation checks, so every exit path from here on
                // goes through Cleanup, which removes it again.
                element.CacheMode = new BitmapCache();
            }

            if (token.IsCancellationRequested)
            {
                Cleanup(element, layer, adorner, originalOpacity, useBitmapCache);
                return;
            }

            // Hiding the element and running the replacement in one dispatcher operation stops the
            // new content from being drawn at full opacity first.
            await element.Dispatcher.InvokeAsync(() =>
            {
                element.Opacity = 0;
                if (!token.IsCancellationRequested)
                {
                    replaceAction?.Invoke();
                }
            }, DispatcherPriority.Render);

            if (token.IsCancellationRequested)
            {
                Cleanup(element, layer, adorner, originalOpacity, useBitmapCache);
                return;
            }

            await element.Dispatcher.InvokeAsync(element.UpdateLayout, DispatcherPriority.Render);

            if (token.IsCancellationRequested)
            {
                Cleanup(element, layer, adorner, originalOpacity, useBitmapCache);
                return;
            }

            // With FillBehavior.Stop each animated property falls back to its base value when the
            // animation ends, and the element's base opacity is still 0 from the step above, so
            // Cleanup must set it back explicitly.
            var fadeIn = new DoubleAnimation(0, originalOpacity, duration)
            {
                FillBehavior = FillBehavior.Stop
            };
            var fadeOut = new DoubleAnimation(1, 0, duration)
            {
                FillBehavior = FillBehavior.Stop
            };

            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Each animation's Completed handler increments the counter, and only the second
            // increment completes the task, so the await waits for both fades.
            int done = 0; EventHandler onFadeCompleted = (s, e) =>
            {
                if (Interlocked.Increment(ref done) == 2) tcs.TrySetResult(true);
            };
            fadeIn.Completed += onFadeCompleted;
            fadeOut.Completed += onFadeCompleted;

            element.BeginAnimation(UIElement.OpacityProperty, fadeIn);
            adorner.BeginAnimation(UIElement.OpacityProperty, fadeOut);

            // On cancellation the task is set to cancelled, so the await throws and the exception
            // reaches the caller; the finally block still runs Cleanup in both cases.
            using (token.Register(() => tcs.TrySetCanceled(token)))
            {
                try
                {
                    await tcs.Task;
                }
                finally
                {
                    Cleanup(element, layer, adorner, originalOpacity, useBitmapCache);
                }
            }

        }

        /// <summary>
        /// Passing null to BeginAnimation detaches any running animation first. Without that step,
        /// the opacity assigned next would stay hidden behind the animated value.
        /// </summary>
        private static void Cleanup(
            FrameworkElement element,
            AdornerLayer layer,
            Adorner adorner,
            double originalOpacity,
            bool useBitmapCache)
        {
            element.BeginAnimation(UIElement.OpacityProperty, null);
            element.Opacity = originalOpacity;
            if (useBitmapCache)
            {
                element.CacheMode = null;
            }


            if (layer != null && adorner != null)
            {
                adorner.BeginAnimation(UIElement.OpacityProperty, null);
                layer.Remove(adorner);
            }
        }
    }
}
