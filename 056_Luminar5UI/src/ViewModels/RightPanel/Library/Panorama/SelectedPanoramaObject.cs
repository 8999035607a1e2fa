/*
 * Marks a region of interest in one video frame, keeping its rectangle both in original integer
 * pixels and as a scaled Rect; only the two flags go through SetProperty, the other properties are
 * plain.
 */
using System.Windows;
using Common.Infrastructure.Common.Collections;
using Common.ImageProcessing.Primitives;
using Common.MVVM;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama
{
  public class SelectedPanoramaObject : ObservableItem
  {
    private bool _isSelected;
    private bool _isOutsideOfSelectedRange;

    public int FrameIndex { get; }
    public IntRect OriginalRoi { get; set; }
    public Rect ScaledRoi { get; set; }
    public double Timestamp { get; set; }

    public bool IsSelected
    {
      get => _isSelected;
      set => SetProperty(ref _isSelected, value);
    }

    public bool IsOutsideOfSelectedRange
    {
      get => _isOutsideOfSelectedRange;
      set => SetProperty(ref _isOutsideOfSelectedRange, value);
    }

    public SelectedPanoramaObject(int frameIndex, IntRect originalRoi, Rect scaledRoi)
    {
      FrameIndex = frameIndex;
      OriginalRoi = originalRoi;
      ScaledRoi = scaledRoi;
      // New objects start selected.
      IsSelected = true;
    }
  }
}
