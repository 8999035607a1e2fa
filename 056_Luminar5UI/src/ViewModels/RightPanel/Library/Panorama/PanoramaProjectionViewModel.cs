/*
 * Drives the projection step of building a panorama. On a new navigation it picks the source (an
 * image list, HDR brackets or a video path), starts building an image composer on a background
 * task and puts the view into its progress state. The composer storage reports back through the
 * events subscribed in the constructor. Load-phase percentages become localized phase text, and
 * the first underlay update ends the progress state. A failed load or render shows a message and
 * cancels. The selected projection mode is mapped to a warp type both when the composer is created
 * and when the user changes it later.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Common.Core.Interfaces;
using Common.Core.Interfaces.AlignmentAdjustments;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar5.UI.Enums;
using Luminar5.UI.Models;
using Luminar5.UI.Models.Factories;
using Luminar5.UI.Models.Navigation;
using Luminar5.UI.Views.Warden.Views.Library.Panorama;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.EventArgs.String;
using Common.UI.Helpers;
using Luminar.DAM.Core.Services;
using Prism.Commands;
using NavigationMode = System.Windows.Navigation.NavigationMode;
using Size = System.Windows.Size;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

internal class PanoramaProjectionViewModel : PanoramaNavigationViewModel
{
    /// <summary>
    /// These strings are translation keys: each is passed through TranslatorExtension.Translate
    /// before it is shown.
    /// </summary>
    private const string TitleView = "Projection View";
    public const string RenderPanoramaError = 
        "Not enough memory to create the panorama. " +
            "Try reducing your photo sizes or closing other apps, then try again.";
    private const string ErrorPanoramaLoad = 
        "There seems to be problem with your panorama. Try again";
    private const string Phase1 = "Loading and preparing images";
    private const string Phase2 = "Finding key points";
    private const string Phase3 = "Aligning images using key points";
    private const string Phase4 = "Applying projection";
    private const string Phase5 = "Tidying things up";
    private const string Phase6 = "Stitching";
    /// <summary>
    /// Number of the last progress phase: 100 percent divided by _step (20) gives 5, which selects
    /// Phase6.
    /// </summary>
    private const int ProcessingStepsCount = 5;
    private const PanoramaModesEnum DefaultPanoramaMode = PanoramaModesEnum.Spherical;

    private readonly IDispatcher _dispatcher;
    private readonly IDialogCreator _dialogCreator;
    private readonly PanoramaModeFactory _panoramaModeFactory;
    private readonly IApplicationInfo _applicationInfo;
    private readonly PanoramaModel _model;
    private readonly PanoramaTrimViewModel _panoramaTrimViewModel;
    private readonly IPanoramaRenderManager _renderManager;
    private readonly IDAMSettings _settings;
    private PanoramaImageViewModel _panoramaImageViewModel;
    private PanoramaScaleViewModel _scaleViewModel;
    private IPanoramaComposerStorage _composerStorage;
    private ObservableCollection<PanoramaModeViewModel> _panoramaModeList;
    private PanoramaModeViewModel _panoramaMode;
    private DelegateCommand _panoramaModeCommand;
    private DelegateCommand _animationStopCommand;
    /// <summary>
    /// Percentage width of one processing phase, used to turn a load percentage into a phase
    /// number.
    /// </summary>
    private readonly int _step = 20;

    public DelegateCommand PanoramaModeCommand => _panoramaModeCommand ??= new DelegateCommand(PanoramaModeCommandExecute);
    public DelegateCommand AnimationStopCommand => _animationStopCommand ??= new DelegateCommand(AnimationStopCommandExecute);

    


    private double _availableWidth;
    private double _availableHeight;
    private bool _isImageVisible;
    private bool _isCanMakeActions;
    private bool _isStartAnimationVisible;
    private bool _isFirstPage;
    private string _processingPhase;
    private int _stepNumber;



    #region Public Properties

    public PanoramaImageViewModel PanoramaImageViewModel
    {
        get => _panoramaImageViewModel;
        set => SetProperty(ref _panoramaImageViewModel, value);
    }

    public PanoramaScaleViewModel ScaleViewModel
    {
        get => _scaleViewModel;
        set => SetProperty(ref _scaleViewModel, value);
    }

    public double AvailableWidth
    {
        get => _availableWidth;
        set => SetProperty(ref _availableWidth, value);
    }

    public double AvailableHeight
    {
        get => _availableHeight;
        set => SetProperty(ref _availableHeight, value);
    }

    public bool IsFirstPage
    {
        get => _isFirstPage;
        set => SetProperty(ref _isFirstPage, value);
    }

    public bool IsStartAnimationVisible
    {
        get => _isStartAnimationVisible;
        set => SetProperty(ref _isStartAnimationVisible, value);
    }

    public bool IsImageVisible
    {
        get => _isImageVisible;
        set => SetProperty(ref _isImageVisible, value);
    }

    public bool IsCanMakeActions
    {
        get => _isCanMakeActions;
        set => SetProperty(ref _isCanMakeActions, value);
    }

    public ObservableCollection<PanoramaModeViewModel> PanoramaModeList
    {
        get => _panoramaModeList;
        set => SetProperty(ref _panoramaModeList, value);
    }

    public PanoramaModeViewModel PanoramaMode
    {
        get => _panoramaMode;
        set => SetProperty(ref _panoramaMode, value);
    }

    public string ProcessingPhase
    {
        get => _processingPhase;
        set => SetProperty(ref _processingPhase, value);
    }



    #endregion

    #region Public Method

    /// <summary>
    /// Subscribes to five composer storage events, so every later stage of the build reaches this
    /// view model through those handlers. Spherical is selected as the starting projection mode.
    /// </summary>
    public PanoramaProjectionViewModel(IPanoramaNavigationService navigationService, IPanoramaComposerStorage composerStorage, PanoramaImageViewModel panoramaImageViewModel, PanoramaTrimViewModel panoramaTrimViewModel, IDispatcher dispatcher, IDialogCreator dialogCreator, IPanoramaRenderManager renderManager, IDAMSettings settings, IApplicationInfo applicationInfo, PanoramaModel model) : base(navigationService, composerStorage)
    {
        _composerStorage = composerStorage;
        _dispatcher = dispatcher;
        _dialogCreator = dialogCreator;
        _applicationInfo = applicationInfo;
        _model = model;
        _renderManager = renderManager;

        _panoramaImageViewModel = panoramaImageViewModel;
        _panoramaTrimViewModel = panoramaTrimViewModel;
        _settings = settings;

        _panoramaModeFactory = new PanoramaModeFactory();
        ScaleViewModel = new PanoramaScaleViewModel(_renderManager);

        _composerStorage.ComposerLoading += OnComposerLoading;
        _composerStorage.PanoramaLoadPhaseChanged += OnPanoramaLoadPhaseChanged;
        _composerStorage.ComposerLoaded += OnComposerLoaded;
        _composerStorage.RenderFailed += OnRenderFailed;
        _composerStorage.UnderlayDataChanged += OnUnderlayDataChanged;

        Title = TranslatorExtension.Translate(TitleView);

        PanoramaModeList = _panoramaModeFactory.CreatePanoramaModeMenuItems();
        PanoramaMode = PanoramaModeList.FirstOrDefault(x => x.Mode == PanoramaModesEnum.Spherical);
    }

    /// <summary>
    /// Turns a 0..1 load fraction into a phase index in steps of 20 percent. For example, 0.37
    /// gives 37 / 20 = 1, which shows Phase2, and 1.0 gives 5, which shows Phase6. The text is only
    /// updated when the index changes, so repeated reports within one band cost nothing. Indices
    /// above five are remembered but leave the text unchanged.
    /// </summary>
    private void OnPanoramaLoadPhaseChanged(float percent)
    {
        var step = (int)(percent * 100) / _step;
        if (_stepNumber == step)
            return;

        _stepNumber = step;
        
        switch (step)
        {
            case 0:
                ProcessingPhase = TranslatorExtension.Translate(Phase1);
                break;
            case 1:
                ProcessingPhase = TranslatorExtension.Translate(Phase2);
                break;
            case 2:
                ProcessingPhase = TranslatorExtension.Translate(Phase3);
                break;
            case 3:
                ProcessingPhase = TranslatorExtension.Translate(Phase4);
                break;
            case 4:
                ProcessingPhase = TranslatorExtension.Translate(Phase5);
                break;
            case ProcessingStepsCount:
                ProcessingPhase = TranslatorExtension.Translate(Phase6);
                break;
        }
    }

    /// <summary>
    /// Resets the phase counter and text on every navigation, but only a New navigation clears the
    /// zoom slider, restores the Spherical mode and starts a build. Back or refresh navigations
    /// keep the current composer.
    /// </summary>
    public override Task OnNavigatedTo(NavigationMode mode, object parameter = null)
    {
        _stepNumber = 0;
        ProcessingPhase = TranslatorExtension.Translate(Phase1);
        if (NavigationMode.New != mode)
            return Task.CompletedTask;

        _scaleViewModel.CleanZoomSlider();
        PanoramaMode = PanoramaModeList.FirstOrDefault(x => x.Mode == PanoramaModesEnum.Spherical);

        switch (parameter)
        {
            // Images take precedence over Brackets when both are set, and a path string selects a
            // video panorama. Any other parameter starts nothing.
            case NavigationParams navigationParams:
            {
                if (navigationParams.Images != null)
                {
                    InitImagesPanorama(navigationParams.Images, navigationParams.Settings);
                }
                else if (navigationParams.Brackets != null)
                {
                    InitHDRPanorama(navigationParams.Brackets, 
                        navigationParams.Settings,
                        navigationParams.HDRSettings);
                }

                break;
            }
            case string videoPath:
                InitVideoPanorama(videoPath);
                break;
        }


        return Task.CompletedTask;
    }

    /// <summary>
    /// Undoes alignment adjustments on the current composer. If no composer exists yet, nothing
    /// happens.
    /// </summary>
    public override void Reset()
    {
        _composerStorage.CurrentImageComposer?.ResetAlignmentAdjustments();
    }

    public override void KeyDownCommand(KeyEventArgs args)
    {
        _panoramaImageViewModel.KeyDownCommand(args);
    }

    #endregion

    #region Private Method

    /// <summary>
    /// Reads the trim range and, for object composition, the selected objects' frame indices and
    /// regions from the trim view model. Outside object composition both sequences are empty. The
    /// build runs on a background task and is not awaited; its outcome arrives through the composer
    /// storage events.
    /// </summary>
    private void InitVideoPanorama(string videoPath)
    {
        IsFirstPage = false;

        if (videoPath == null)
            return;

        StartProgress();

        // The render size is taken from the current available area before the task starts, so
        // later resizes do not affect this build.
        var renderSize = new Size(AvailableWidth, AvailableHeight);
        var startFrame = _panoramaTrimViewModel.StartFrame;
        var stopFrame = _panoramaTrimViewModel.EndFrame;
        var indices = !_panoramaTrimViewModel.IsObjectComposition ? [] : _panoramaTrimViewModel.SelectedObjects.Select(x => x.FrameIndex);
        var rois = !_panoramaTrimViewModel.IsObjectComposition ? [] : _panoramaTrimViewModel.SelectedObjects.Select(x => x.OriginalRoi);
        Task.Run(() =>
            _composerStorage.CreateImageComposer(videoPath,
                renderSize, 
                    GetWarpType(PanoramaMode?.Mode ?? PanoramaModesEnum.Cylindrical),
                    startFrame,
                    stopFrame,
                    indices,
                    rois)).DontAwait();
    }

    /// <summary>
    /// IsFirstPage is true only for an image-list build, and nothing starts when the list is null.
    /// </summary>
    private void InitImagesPanorama(List<IDAMImageModel> images, PanoramaSettings panoramaSettings)
    {
        IsFirstPage = images != null;

        if (images == null)
            return;

        StartProgress();

        var renderSize = new Size(AvailableWidth, AvailableHeight);

        Task.Run(() =>
            _composerStorage.CreateImageComposer(images,
                panoramaSettings,
                renderSize,
                GetWarpType(PanoramaMode?.Mode ?? PanoramaModesEnum.Cylindrical))).DontAwait();
    }

    /// <summary>
    /// Each bracket becomes one sequence of image paths. Missing files are checked before the
    /// background build is started.
    /// </summary>
    private void InitHDRPanorama(IEnumerable<IBracketViewModel> brackets, 
        PanoramaSettings panoramaSettings, ExtensionHDRSettings hdrSettings)
    {
        IsFirstPage = false;

        if (brackets == null)
            return;

        StartProgress();

        var renderSize = new Size(AvailableWidth, AvailableHeight);
        var list = brackets.Select(bracket => bracket.Images.Select(image => image.ImagePath)).ToList();

        if (!CheckFilesExist(list))
            return;

        Task.Run(() =>
            _composerStorage.CreateImageComposer(list,
                panoramaSettings,
                hdrSettings,
                renderSize,
                GetWarpType(PanoramaMode?.Mode ?? PanoramaModesEnum.Cylindrical))).DontAwait();
    }

    /// <summary>
    /// Flattens all bracket paths, skips null or empty ones and finds the first path that does not
    /// exist on disk. For example, with [[a.jpg, b.jpg], [c.jpg]] and b.jpg absent, b.jpg is
    /// reported, the dialog is closed and false is returned. It returns true when every path is
    /// present.
    /// </summary>
    private bool CheckFilesExist(List<IEnumerable<string>> list)
    {
        var path = list.SelectMany(bracketsPath => bracketsPath, (bracketsPath, path) => new { bracketsPath, path })
            .Where(a => !string.IsNullOrEmpty(a.path) && !File.Exists(a.path))
            .Select(a => a.path).FirstOrDefault();
        if (path is null)
            return true;
        _model.ShowFileNotFoundError(path);
        _navigationService.CloseDialog();
        return false;
    }

    /// <summary>
    /// Switches the projection of the existing composer. When no mode is selected, Cylindrical is
    /// used.
    /// </summary>
    private void ChangePanoramaMode()
    {
        _composerStorage.ChangeProjectionType(GetWarpType(PanoramaMode?.Mode ?? PanoramaModesEnum.Cylindrical));
    }

    /// <summary>
    /// Runs when the storage starts loading a composer: it clears the image control's settings,
    /// then loads the control again.
    /// </summary>
    private void OnComposerLoading()
    {
        _panoramaImageViewModel.ResetControlSettings();
        _panoramaImageViewModel.LoadControl();
    }

    /// <summary>
    /// A status of General is ignored. Any other failure status shows the out-of-memory message and
    /// cancels. The work is done through the dispatcher so the message box and OnCancel run on its
    /// thread.
    /// </summary>
    private void OnRenderFailed(WrapRenderResultStatusEnum status)
    {
        if (status != WrapRenderResultStatusEnum.General)
        {
            _dispatcher.Invoke(() =>
            {
                _dialogCreator.MessageBox.Show(_applicationInfo.AppName, 
                    TranslatorExtension.Translate(RenderPanoramaError));
                OnCancel();
            });
        }
    }

    /// <summary>
    /// A successful load needs no action here, because the progress state is ended by
    /// OnUnderlayDataChanged. A failed load shows the generic error and cancels.
    /// </summary>
    private void OnComposerLoaded(bool isLoad)
    {
        if (isLoad)
            return;

        _dispatcher.Invoke(() =>
        {
            _dialogCreator.MessageBox.Show(_applicationInfo.AppName, 
                TranslatorExtension.Translate(ErrorPanoramaLoad));
            OnCancel();
        });
    }
    
    /// <summary>
    /// After the base navigation, pending composer work is cancelled and the current composer is
    /// discarded, so the next visit builds a new one.
    /// </summary>
    protected override void GoBackCommandExecute()
    {
        base.GoBackCommandExecute();
        _composerStorage.CancelAll();
        _composerStorage.CleanCurrentComposer();
    }

    /// <summary>
    /// The first underlay update after StartProgress ends the progress state. Later updates arrive
    /// while the image is visible and are ignored.
    /// </summary>
    private void OnUnderlayDataChanged(RenderImageArgs args, IntRect rect)
    {
        if (!IsImageVisible)
            ProcessFinished();
    }

    /// <summary>
    /// Moves to the Crop view and sends an analytics event carrying the current composer's panorama
    /// id. The id is null if there is no composer.
    /// </summary>
    protected override void GoNextCommandExecute()
    {
        _navigationService.Navigate(PanoramaViews.Crop, null);
        Analytics.Send(AnalyticsEventsEnum.ApplyProjections, _composerStorage?.CurrentImageComposer?.PanoramaGuid);
    }

    /// <summary>
    /// Moving on is allowed only once a rendered image is visible. For this reason StartProgress
    /// and ProcessFinished both re-query GoNextCommand.
    /// </summary>
    protected override bool GoNextCommandCanExecute()
    {
        return IsImageVisible;
    }

    /// <summary>
    /// Hides the image, blocks user actions and reset, and disables moving on until ProcessFinished
    /// runs.
    /// </summary>
    private void StartProgress()
    {
        IsStartAnimationVisible = false;
        IsImageVisible = false;
        IsCanMakeActions = false;
        base.IsCanReset = false;
        GoNextCommand.RaiseCanExecuteChanged();
        OnDataUpdated();
    }

    /// <summary>
    /// The intro animation appears only if it has not been shown before. While it is visible,
    /// actions stay blocked until AnimationStopCommandExecute runs. The zoom slider is set from the
    /// rendered image's state at this point.
    /// </summary>
    private void ProcessFinished()
    {
        IsStartAnimationVisible = !_settings.IsPanoramaAnimationShowed;
        IsImageVisible = true;
        IsCanMakeActions = !IsStartAnimationVisible;
        IsCanReset = true;
        _scaleViewModel.InitZoomSlider();
        GoNextCommand.RaiseCanExecuteChanged();
        OnDataUpdated();
    }

    private void PanoramaModeCommandExecute()
    {
        ChangePanoramaMode();
    }

    /// <summary>
    /// Stores that the animation has been seen, so later builds skip it in ProcessFinished, then
    /// enables actions.
    /// </summary>
    private void AnimationStopCommandExecute()
    {
        _settings.IsPanoramaAnimationShowed = true;
        IsStartAnimationVisible = false;
        IsCanMakeActions = true;
    }

    /// <summary>
    /// Maps each projection mode to the warp type of the same name. Any mode not listed falls back
    /// to Spherical.
    /// </summary>
    private WarpTypeEnum GetWarpType(PanoramaModesEnum mode)
    {
        var result = WarpTypeEnum.Spherical;
        switch (mode)
        {
            case PanoramaModesEnum.Cylindrical:
                result = WarpTypeEnum.Cylindrical;
                break;
            case PanoramaModesEnum.Plane:
                result = WarpTypeEnum.Plane;
                break;
            case PanoramaModesEnum.FishEye:
                result = WarpTypeEnum.FishEye;
                break;
            case PanoramaModesEnum.Spherical:
                result = WarpTypeEnum.Spherical;
                break;
            case PanoramaModesEnum.Mercator:
                result = WarpTypeEnum.Mercator;
                break;
        }

        return result;
    }

    #endregion
}
