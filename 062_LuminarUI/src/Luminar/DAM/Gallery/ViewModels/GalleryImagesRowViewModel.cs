/*
 * Models one row of gallery images at a fixed height and vertical offset, finds images by
 * horizontal offset, and passes visibility changes on to its images. Entering view starts a
 * one-shot 500 ms timer, and only when it fires are the images told they are in view. Leaving view
 * stops the timer and tells them at once, so a row scrolled past quickly never notifies them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using Common.MVVM;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.UI.ViewModels.BottomPanel;

namespace Luminar.DAM.Gallery.ViewModels
{
  public class GalleryImagesRowViewModel : ObservableItem, IGalleryImagesRowViewModel
  {
    private const int BroughtIntoViewDelayMilliseconds = 500;

    public ObservableCollection<IGalleryImageViewModel> Images { get; }

    public double Height { get; }

    public double VerticalOffset { get; }

    public GalleryImagesRowViewModel(double height, double verticalOffset, IEnumerable<GalleryImageViewModel> images)
    {
      _isVisible = false;
      Height = height;
      VerticalOffset = verticalOffset;
      Images = new ObservableCollection<IGalleryImageViewModel>(images);
    }

    /// <summary>
    /// If the images are in ascending offset order with offsets 0, 100 and 200, an offset of 150
    /// picks the image at 100.
    /// </summary>
    public IGalleryImageViewModel GetImageAtOffset(double horizontalOffset)
    {
      // Falls back to the first image when the offset lies before every image; throws if the row
      // has no images.
      return
        Images.LastOrDefault(image => image.HorizontalOffset <= horizontalOffset) ??
        Images.First();
    }

    public IGalleryImageViewModel GetFirstImageAfterOffset(double horizontalOffset)
    {
      return
        Images.FirstOrDefault(image => image.HorizontalOffset > horizontalOffset);
    }

    public IGalleryImageViewModel GetLastImageBeforeOffset(double horizontalOffset)
    {
      // Tests each image's right edge: with images at 0 and 100, each 100 wide, an offset of 150
      // gives the first one; returns null when no image ends by then.
      return
        Images.LastOrDefault(image => (image.HorizontalOffset + image.PreviewWidth) <= horizontalOffset);
    }

    private Timer CreateBringIntoViewTimer()
    {
      var timer =
        new Timer
        {
          Interval = BroughtIntoViewDelayMilliseconds,
          Enabled = false,
          AutoReset = false
        };

      // Because AutoReset is false, Elapsed fires once per Start, on a thread-pool thread since no
      // SynchronizingObject is set.
      timer.Elapsed += OnBringIntoViewTimerElapsed;

      return timer;
    }

    private bool _isVisible;
    private Timer _broughtIntoViewTimer;

    private void OnBringIntoViewTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
    {
      foreach (var image in Images)
      {
        image.BroughtIntoView();
      }
    }

    public void BroughtIntoView(bool isForceUpdate = false)
    {
      // A forced update starts the timer again even while the row is already visible.
      if (!_isVisible | isForceUpdate)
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
        // The timer is not null here, because _isVisible becomes true only after the timer is
        // created.
        _broughtIntoViewTimer.Stop();

        foreach (var image in Images)
        {
          image.BroughtOutOfView();
        }

        _isVisible = false;
      }
    }
  }
}
