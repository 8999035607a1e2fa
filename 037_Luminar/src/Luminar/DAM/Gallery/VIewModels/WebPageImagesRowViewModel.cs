/*
 * Represents one laid-out row of gallery images with its height and vertical position. It finds
 * images by horizontal offset within the row. Visibility is debounced: entering view starts a
 * one-shot 500 ms timer that then notifies every image, while leaving view stops the timer and
 * notifies the images at once. A row scrolled past in under 500 ms therefore never tells its
 * images they were brought into view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using Common.MVVM;

namespace Luminar.DAM.Gallery.VIewModels
{
    public class WebPageImagesRowViewModel: ObservableItem
    {
        private const int BroughtIntoViewDelayMilliseconds = 500;

        private bool _isVisible = false;
        /// <summary>
        /// Created lazily on the first `BroughtIntoView`, so it is never null while `_isVisible` is
        /// true; `BroughtOutOfView` relies on this when stopping it.
        /// </summary>
        private Timer? _broughtIntoViewTimer;

        public ObservableCollection<WebPagesImageViewModel> Images { get; }

        public double Height { get; }

        public double VerticalOffset { get; }

        public WebPageImagesRowViewModel(double height, double verticalOffset, IEnumerable<WebPagesImageViewModel> images)
        {
            Height = height;
            VerticalOffset = verticalOffset;
            Images = new ObservableCollection<WebPagesImageViewModel>(images);
        }

        public WebPagesImageViewModel? GetImageAtOffset(double horizontalOffset)
        {
            // Picks the image whose start is at or left of the offset; an offset left of every
            // image falls back to the first one. Throws on an empty row.
            return Images.LastOrDefault(image => image.HorizontalOffset <= horizontalOffset) ?? Images.First();
        }

        /// <summary>
        /// Uses a strict comparison. With images starting at 0, 200 and 400, offset 200 returns the
        /// image at 400; it returns null past the last start.
        /// </summary>
        public WebPagesImageViewModel? GetFirstImageAfterOffset(double horizontalOffset)
        {
            return Images.FirstOrDefault(image => image.HorizontalOffset > horizontalOffset);
        }

        /// <summary>
        /// Compares each image's right edge. With 180-wide images starting at 0, 200 and 400,
        /// offset 390 returns the image at 200 (ending at 380).
        /// </summary>
        public WebPagesImageViewModel? GetLastImageBeforeOffset(double horizontalOffset)
        {
            return Images.LastOrDefault(image => (image.HorizontalOffset + image.PreviewWidth) <= horizontalOffset);
        }

        private Timer CreateBringIntoViewTimer()
        {
            var broughtIntoViewTimer = new Timer
            {
                Interval = BroughtIntoViewDelayMilliseconds,
                Enabled = false,
                AutoReset = false
            };
            broughtIntoViewTimer.Elapsed += OnBringIntoViewTimerElapsed;
            return broughtIntoViewTimer;
        }

        /// <summary>
        /// `System.Timers.Timer` raises this on a thread-pool thread, not the UI thread.
        /// </summary>
        private void OnBringIntoViewTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            foreach (var imageViewModel in Images)
            {
                imageViewModel.BroughtIntoView();
            }
        }

        /// <summary>
        /// A row already visible is ignored unless `isForceUpdate` is set, which starts the timer
        /// again so the images are notified once more.
        /// </summary>
        public void BroughtIntoView(bool isForceUpdate = false)
        {
            if (!_isVisible || isForceUpdate)
            {
                _broughtIntoViewTimer ??= CreateBringIntoViewTimer();
                _broughtIntoViewTimer.Start();

                _isVisible = true;
            }
        }

        public void BroughtOutOfView()
        {
            if (_isVisible)
            {
                _broughtIntoViewTimer.Stop();

                foreach (var imageViewModel in Images)
                {
                    imageViewModel.BroughtOutOfView();
                }

                _isVisible = false;
            }
        }
    }
}
