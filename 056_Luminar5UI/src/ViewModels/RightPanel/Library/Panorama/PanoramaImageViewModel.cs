/*
 * Holds the bindable display state of the panorama image view, such as orientation, sizes, GL
 * images, mask and grid flags. It also owns a PanoramaZoomImageViewModel, and zoom, key and
 * control-settings calls are forwarded to it. A ProcessingStateModel built from the event
 * aggregator reports image processing state. Its handler is attached in LoadControl and detached
 * in ResetControlSettings, so calling LoadControl twice without a reset attaches the handler
 * twice. The two trigger properties are toggled rather than set so that each call produces a
 * change the view can react to.
 */
using MiplWrapper;
using Size = System.Windows.Size;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.GLImageView.Models;
using Common.ImageProcessing.Primitives;
using Common.MVVM;
using Luminar.DAM.Core.Interfaces;
using Prism.Events;
using System.Windows.Input;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

public class PanoramaImageViewModel : ObservableItem
{
    #region Private Fields

    private ISplitCompareVisibilityViewModel _splitCompareVisibilityViewModel;
    private ImageVary _glImageOriginal;
    private bool _isGridLinesVisible;
    private ImageOrientationEnum _imageOrientation;
    private ImageVary _glImage;
    private double _imageWidth;
    private double _imageHeight;
    private bool _isImageProcessingNow;
    private IntSize _imageSize;
    private bool _updateControlTrigger;
    private bool _clearMaskTrigger;

    /// <summary>
    /// Created once in Init and never replaced, so Subscribe and Unsubscribe always act on the same
    /// instance.
    /// </summary>
    private ProcessingStateModel _processingStateModel;
    private ImageVary _partImageZoom;
    private bool _isMaskVisible;
    private bool _isFillEmptyMask;

    #endregion


    #region Constructor

    /// <summary>
    /// The zoom view model shares the render manager, aggregator and composer storage given here.
    /// Init then builds the processing-state model from the same aggregator.
    /// </summary>
    public PanoramaImageViewModel(IPanoramaRenderManager renderManager, IEventAggregator eventAggregator,
        IPanoramaComposerStorage panoramaComposer)
    {
        ZoomImageViewModel = new PanoramaZoomImageViewModel(renderManager, eventAggregator,
            panoramaComposer);
        Init(eventAggregator);
    }

    #endregion


    #region Public Properties

    #region View Properties

    public bool IsGridLinesVisible
    {
        get => _isGridLinesVisible;
        set => SetProperty(ref _isGridLinesVisible, value);
    }

    #endregion


    public ImageOrientationEnum ImageOrientation
    {
        get => _imageOrientation;
        set => SetProperty(ref _imageOrientation, value);
    }

    public IntSize ImageSize
    {
        get => _imageSize;
        set => SetProperty(ref _imageSize, value);
    }

    public double ImageWidth
    {
        get => _imageWidth;
        set => SetProperty(ref _imageWidth, value);
    }

    public double ImageHeight
    {
        get => _imageHeight;
        set => SetProperty(ref _imageHeight, value);
    }

    public ImageVary GLImageOriginal
    {
        get => _glImageOriginal;
        set => SetProperty(ref _glImageOriginal, value);
    }

    public ImageVary GLImage
    {
        get => _glImage;
        set => SetProperty(ref _glImage, value);
    }

    public bool IsImageProcessingNow
    {
        get => _isImageProcessingNow;
        set => SetProperty(ref _isImageProcessingNow, value);
    }

    public ISplitCompareVisibilityViewModel SplitCompareVisibilityViewModel
    {
        get => _splitCompareVisibilityViewModel;
        set => SetProperty(ref _splitCompareVisibilityViewModel, value);
    }

    public PanoramaZoomImageViewModel ZoomImageViewModel { get; set; }
    
    /// <summary>
    /// Flipped by LoadControl on every call. Its value carries no meaning; only the change does.
    /// </summary>
    public bool UpdateControlTrigger
    {
        get => _updateControlTrigger;
        set => SetProperty(ref _updateControlTrigger, value);
    }

    /// <summary>
    /// Flipped by ResetControlSettings on every call, in the same way as UpdateControlTrigger.
    /// </summary>
    public bool ClearMaskTrigger
    {
        get => _clearMaskTrigger;
        set => SetProperty(ref _clearMaskTrigger, value);
    }

    public ImageVary PartImageZoom
    {
        get => _partImageZoom;
        set => SetProperty(ref _partImageZoom, value);
    }

    public bool IsMaskVisible
    {
        get => _isMaskVisible;
        set => SetProperty(ref _isMaskVisible, value);
    }

    public bool IsFillEmptyMask
    {
        get => _isFillEmptyMask;
        set => SetProperty(ref _isFillEmptyMask, value);
    }

    #endregion


    #region Public Methods

    public void LoadControl()
    {
        Subscribe();
        UpdateControlTrigger = !UpdateControlTrigger;
        ZoomImageViewModel.LoadControlSettings();
    }

    /// <summary>
    /// Delegates entirely to the zoom view model; this class keeps no size of its own for the
    /// available area.
    /// </summary>
    public Size GetAvailableImageSize()
    {
        return ZoomImageViewModel.GetAvailableImageSize();
    }

    public void ResetControlSettings()
    {
        // Settings are reset and the mask trigger flipped before unsubscribing, so a processing
        // change raised during the reset still updates IsImageProcessingNow.
        ZoomImageViewModel.ResetControlSettings();
        ClearMaskTrigger = !ClearMaskTrigger;
        Unsubscribe();
    }
    #endregion


    public void KeyDownCommand(KeyEventArgs args)
    {
        ZoomImageViewModel.KeyDownCommand(args);
    }


    #region Private Methods

    private void Init(IEventAggregator eventAggregator)
    {
        _processingStateModel = new ProcessingStateModel(eventAggregator);
        // Assigned to the field directly, so no property change is raised during construction.
        _isGridLinesVisible = false;
    }


    private void Subscribe()
    {
        _processingStateModel.ImageProcessingStateChanged += OnImageProcessingStateChanged;
    }

    private void Unsubscribe()
    {
        _processingStateModel.ImageProcessingStateChanged -= OnImageProcessingStateChanged;
    }

    /// <summary>
    /// Copies the flag reported by ProcessingStateModel into a bindable property for the view.
    /// </summary>
    private void OnImageProcessingStateChanged(bool isProcessing)
    {
        IsImageProcessingNow = isProcessing;
    }

    #endregion

}
