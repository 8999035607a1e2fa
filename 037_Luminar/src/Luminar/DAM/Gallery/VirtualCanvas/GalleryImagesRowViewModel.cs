/*
 * Groups the image view models that share one row of the gallery canvas, together with the row's
 * height and vertical offset, and looks up images by horizontal offset. It also drives each
 * image's visibility notifications. Entering view starts a one-shot 500 ms timer that notifies
 * every image when it fires, and leaving view stops the timer and notifies them at once.
 * _isVisible turns repeated enter or leave calls into no-ops unless an update is forced.
 */
using Common.MVVM;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;

namespace Luminar.DAM.Gallery.VirtualCanvas
{
    public class GalleryImagesRowViewModel : ObservableItem
    {
        private const int BroughtIntoViewDelayMilliseconds = 500;

        public ObservableCollection<GalleryImageViewModel> Images { get; }
        public double Height { get; }
        public double VerticalOffset { get; }
        private bool _isVisible = false;
        /// <summary>
        /// Created on the first BroughtIntoView and reused after that.
        /// </summary>
        private Timer _broughtIntoViewTimer;

        public GalleryImagesRowViewModel(double height, double verticalOffset, System.Collections.Generic.IEnumerable<GalleryImageViewModel> images)
        {
            Height = height;
            VerticalOffset = verticalOffset;
            Images = new ObservableCollection<GalleryImageViewModel>(images);
        }

        public GalleryImageViewModel GetImageAtOffset(double horizontalOffset)
        {
            // Returns the last image starting at or before the offset, which is the one under it
            // when Images run left to right. An offset left of every image falls back to the first
            // image. An empty row throws from First().
            return Images.LastOrDefault(image => image.HorizontalOffset <= horizontalOffset) ?? Images.First();
        }

        public GalleryImageViewModel GetFirstImageAfterOffset(double horizontalOffset)
        {
            // Returns null when no image starts to the right of the offset.
            return Images.FirstOrDefault(image => image.HorizontalOffset > horizontalOffset);
        }

        public GalleryImageViewModel GetLastImageBeforeOffset(double horizontalOffset)
        {
            // Compares each image's right edge: with offsets 0 and 100 and width 90, offset 95
            // returns the first image, while offset 85 returns null.
            return Images.LastOrDefault(image => image.HorizontalOffset + image.PreviewWidth <= horizontalOffset);
        }

        private Timer CreateBringIntoViewTimer()
        {
            // AutoReset false makes the timer fire once per Start.
            Timer newBringIntoViewTimer = new Timer
            {
                Interval = BroughtIntoViewDelayMilliseconds,
                Enabled = false,
                AutoReset = false
            };

            newBringIntoViewTimer.Elapsed += OnBringIntoViewTimerElapsed;

            return newBringIntoViewTimer;
        }

        private void OnBringIntoViewTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // System.Timers raises Elapsed on a thread-pool thread, not the UI thread.
            foreach (var galleryImage in Images) galleryImage.BroughtIntoView();
        }

        public void BroughtIntoView(bool isForceUpdate = false)
        {
            if (_isVisible && !isForceUpdate)
                return;

            if (_broughtIntoViewTimer == null)
            {
                _broughtIntoViewTimer = CreateBringIntoViewTimer();
            }
            _broughtIntoViewTimer.Start();
            _isVisible = true;
        }

        public void BroughtOutOfView()
        {
            if (!_isVisible)
                return;

            // Stopping here cancels a pending notification when the row leaves view within the
            // delay.
            _broughtIntoViewTimer.Stop();

            foreach (var galleryImage in Images) galleryImage.BroughtOutOfView();
            _isVisible = false;
        }
    }
}
