/*
 * Bindable data for one frame in a video strip: its image, a StubPreview image, its timestamp and
 * display width, each stored through SetProperty when set.
 */
using System;
using System.Windows.Media;
using Common.MVVM;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama
{
  public class VideoStripFrameViewModel : ObservableItem
  {
    private ImageSource _image;
    private ImageSource _stubPreview;
    private TimeSpan _timestamp;
    private double _width;

    public ImageSource Image              { get => _image;       set => SetProperty(ref _image, value); }
    public ImageSource StubPreview        { get => _stubPreview; set => SetProperty(ref _stubPreview, value); }
    public TimeSpan    Timestamp          { get => _timestamp;   set => SetProperty(ref _timestamp, value); }
    public double      Width              { get => _width;       set => SetProperty(ref _width, value); }

    public VideoStripFrameViewModel() { }
  }
}
