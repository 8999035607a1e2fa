using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Plugin;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.UI.Interfaces;
using Luminar5.UI.Models;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

/// <summary>
/// Final step of the panorama flow: renders a preview of the adjusted panorama, then builds the
/// full panorama when the user moves on.
/// </summary>
internal class PanoramaFinalPreviewViewModel : PanoramaNavigationViewModel
{
    #region Private Fields

    private const string TitleView = "Final Preview";

    private readonly IDispatcher _dispatcher;
    private readonly PanoramaModel _panoramaModel;
    private readonly IPluginHelper _pluginHelper;
    private readonly IApplicationInfo _applicationInfo;
    private readonly IDialogCreator _dialogCreator;

    private IPanoramaComposerStorage _composerStorage;
    private PanoramaAdjustment _adjustment;

    private bool _isProcessing;
    private bool _isImageVisible;
    private BitmapSource _imageSource;
    private bool _isFinalising;

    #endregion


    #region Public Properties

    public bool IsProcessing
    {
        get => _isProcessing;
        set => SetProperty(ref _isProcessing, value);
    }

    public bool IsImageVisible
    {
        get => _isImageVisible;
        set => SetProperty(ref _isImageVisible, value);
    }

    public BitmapSource ImageSource
    {
        get => _imageSource;
        set => SetProperty(ref _imageSource, value);
    }

    #endregion


    #region Constructor

    public PanoramaFinalPreviewViewModel(IPanoramaNavigationService navigationService, IPanoramaComposerStorage composerStorage, PanoramaModel panoramaModel, IDispatcher dispatcher, IApplicationInfo applicationInfo, IDialogCreator dialogCreator, IPluginHelper pluginHelper) : base(navigationService, composerStorage)
    {
        _composerStorage = composerStorage;
        _dispatcher = dispatcher;
        _panoramaModel = panoramaModel;
        _pluginHelper = pluginHelper;
        _applicationInfo = applicationInfo;
        _dialogCreator = dialogCreator;
        Title = TitleView.Translate();


    }

    #endregion


    #region Public Methods

    /// <summary>
    /// The preview is only requested when the parameter is a PanoramaAdjustment and a composer
    /// exists. Otherwise IsProcessing stays true and Next stays disabled.
    /// </summary>
    public override Task OnNavigatedTo(NavigationMode mode, object parameter = null)
    {
        IsImageVisible = false;
        _isFinalising = false;

        StartProgress();
        if (parameter is PanoramaAdjustment adjustment && _composerStorage.CurrentImageComposer != null)
        {
            _adjustment = adjustment;
            // Subscribe before starting the render so a quickly raised PreviewExportChanged is not
            // missed.
            _composerStorage.PreviewExportChanged += OnPreviewExportChanged;
            // Rendering runs on a worker thread. The result comes back through
            // OnPreviewExportChanged, not through this task.
            Task.Run(() =>
            {
                _composerStorage.CurrentImageComposer?.GeneratePreviewPanorama(_adjustment.CropAdjustment,
                    new ImageContext(_adjustment.Size, _adjustment.Rect), string.Empty, IntSize.Empty);
            }).DontAwaitLogError();
        }

        return Task.CompletedTask;
    }

    #endregion


    #region Protected Methods

    /// <summary>
    /// Relies on _adjustment having been set by OnNavigatedTo. Next is only enabled after the
    /// preview finishes, so that has already happened.
    /// </summary>
    protected override void GoNextCommandExecute()
    {
        if (_composerStorage.CurrentImageComposer != null)
        {
            // Blocks Back for the rest of this visit, even after the export completes.
            _isFinalising = true;
            StartProgress();
            // Subscribe before GeneratePanorama starts so the ExportRequested result is caught.
            _composerStorage.CurrentImageComposer.ExportRequested +=
                OnExportRequested;
            Task.Run(() =>
            {
                _composerStorage.CurrentImageComposer?.GeneratePanorama(_adjustment.CropAdjustment,
                    new ImageContext(_adjustment.Size, _adjustment.Rect),
                    string.Empty);
            }).DontAwaitLogError();
        }
    }

    protected override bool GoNextCommandCanExecute()
    {
        return !IsProcessing;
    }

    protected override bool GoBackCommandCanExecute()
    {
        return !_isFinalising;
    }

    #endregion


    #region Private Methods

    /// <summary>
    /// Both commands must re-query CanExecute, because Next depends on IsProcessing and Back
    /// depends on _isFinalising.
    /// </summary>
    private void StartProgress()
    {
        IsProcessing = true;
        GoNextCommand.RaiseCanExecuteChanged();
        GoBackCommand.RaiseCanExecuteChanged();
    }


    private void ProcessFinished()
    {
        IsProcessing = false;
        GoNextCommand.RaiseCanExecuteChanged();
        GoBackCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// A one-shot handler that unsubscribes itself, so a later preview render does not update this
    /// screen twice.
    /// </summary>
    private void OnPreviewExportChanged(RenderImageArgs args)
    {
        if (_composerStorage.CurrentImageComposer != null && args != null)
        {
            _composerStorage.PreviewExportChanged -= OnPreviewExportChanged;
            if (args.Status == WrapRenderResultStatusEnum.Success)
            {
                ImageSource = (args.MiplImage as CreatedImageInfo)
                    .Bitmap;
                IsImageVisible = true;
            }
            else
            {
                // Every status other than Success is reported as a low-memory error.
                ShowError(
                    "Not enough memory to create the panorama. Try reducing your photo sizes or closing other apps, then try again."
                        .Translate());
            }

            ProcessFinished();
        }
    }

    /// <summary>
    /// A one-shot handler for the full panorama export, mirroring the preview handler.
    /// </summary>
    private void OnExportRequested(IExportImageInfo image)
    {
        if (_composerStorage.CurrentImageComposer != null)
        {

            _composerStorage.CurrentImageComposer.ExportRequested -= OnExportRequested;
            if (image.GetRenderResultStatus() == WrapRenderResultStatusEnum.Success)
            {
                _panoramaModel.Make(image);
                // In plugin mode the flow is not finished here. Only the panorama is made.
                if (!_pluginHelper.IsPluginMode)
                {
                    _dispatcher.Invoke(Finish);
                }
            }
            else
            {
                ShowError(
                    "Not enough memory to create the panorama. Try reducing your photo sizes or closing other apps, then try again."
                        .Translate());
            }
            ProcessFinished();
        }
    }

    private void ShowError(string error)
    {
        // Marshalled to the dispatcher, because the export callbacks may arrive off the UI thread.
        _dispatcher.Invoke(() =>
            _dialogCreator.MessageBox.Show(_applicationInfo.AppName, error.Translate()));
    }
    #endregion

}
