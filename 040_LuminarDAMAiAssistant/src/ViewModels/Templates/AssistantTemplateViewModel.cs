/*
 * View model for one preset offered in an assistant answer for one image. It shows the image's
 * original preview and a preview of the preset at the default amount, and applies the preset at
 * that amount on command. Preview requests use a cancellation token that is replaced on each load
 * and cancelled on clear, and late callbacks check it and are ignored. While the model is
 * selected, IsApplying stays true until the composer reports Finished for this preset's Guid.
 */
using Common.Core.Extensions;
using Common.Files.Helpers;
using Common.ImageProcessing.Primitives;
using Common.ImageProcessing.Processing;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Images;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Resources;
using Common.MVVM;
using Common.Platform;
using Common.Web.Helpers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Models;
using Luminar5.Core.Templates.Models;
using Prism.Commands;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Common.Extensions;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.AiAssistant.ViewModels.Templates;

public class AssistantTemplateViewModel : ObservableItem
{
    /// <summary>
    /// The same 0.75 amount is used both to render previews and when applying the preset.
    /// </summary>
    private const float DefaultAmount = 0.75f;
    private DelegateCommand? _applyTemplateCommand;
    private IImageControl? _image;
    private IImageControl? _originalImage;
    private PresetSettings? _presetSettings;
    private CancellationTokenSource? _previewTokenSource;
    /// <summary>
    /// Token of the current source, checked by preview callbacks that arrive after a cancel.
    /// </summary>
    private CancellationToken _previewToken;
    private bool _isApplying;
    private readonly IDAMImageModel _imageModel;
    private readonly IPreviewManager _previewManager;
    private readonly IDispatcher _dispatcher;
    private readonly IImageComposerStorage _composerStorage;
    public string ImageGuid { get; }
    public INewTemplateModel Model { get; }

    public IImageControl? Image
    {
        get => _image;
        private set => SetProperty(ref _image, value);
    }

    public IImageControl? OriginalImage
    {
        get => _originalImage;
        private set => SetProperty(ref _originalImage, value);
    }

    public bool IsPreviewExist => Image != null;
    public bool IsApplying
    {
        get => _isApplying;
        private set => SetProperty(ref _isApplying, value);
    }

    public bool IsSelected => Model.IsSelected;
    
    public DelegateCommand ApplyTemplateCommand => _applyTemplateCommand ??= new DelegateCommand(ApplyTemplateCommandExecute);

    public AssistantTemplateViewModel(IDAMImageModel imageModel, INewTemplateModel model, IPreviewManager previewManager, IDispatcher dispatcher, IImageComposerStorage composerStorage)
    {
        _previewManager = previewManager;
        _dispatcher = dispatcher;
        // Subscribed only while this look is applying; see OnSelectionChanged.
        _composerStorage = composerStorage;
        
        ImageGuid = imageModel.Guid;
        _imageModel = imageModel;
        Model = model;
        Initialize();
    }

    private void Initialize()
    {
        // Not awaited, so construction goes on without waiting for the original preview.
        UpdateOriginalImageAsync().FreeContext();
        Model.SelectionChanged += OnSelectionChanged;
    }

    private void OnSelectionChanged(bool isSelected)
    {
        RaisePropertyChanged(nameof(IsSelected));
        IsApplying = IsSelected;
        // Removing before adding keeps at most one handler when the selection flips repeatedly.
        // Deselecting leaves no handler attached.
        _composerStorage.PresetApplyingStatusChanged -= OnPresetApplyingStatusChanged;
        if (IsApplying)
            _composerStorage.PresetApplyingStatusChanged += OnPresetApplyingStatusChanged;
    }

    private async Task UpdateOriginalImageAsync()
    {
        // The original preview is fetched only while none is set. It is assigned through the
        // dispatcher rather than on the awaiting thread.
        if (OriginalImage == null)
            if (await _previewManager.GetPreviewAsync(_imageModel, PreviewSizeEnum.Preview,
                    CancellationToken.None, isThumbnailRequired: false, updateImageSize: false) is { } preview)
                _dispatcher.BeginInvoke(() => OriginalImage = preview.Preview?.UniformImage);
    }

    private void OnPreviewExistsChanged(PresetSettings presetSettings, bool previewExists, bool isAmountChange)
    {
        // Once ClearImage or a newer LoadPreviews cancels the token, late preview results are
        // dropped.
        if (!_previewToken.IsCancellationRequested)
        {
            if (previewExists)
            {
                // Settings are kept so that a later LoadPreviews can rebuild the image without
                // asking for a new render.
                _presetSettings = presetSettings;
                SetPresetPreview(presetSettings);
            }

            RaisePropertyChanged(nameof(IsPreviewExist));
        }
    }

    private bool SetPresetPreview(PresetSettings presetSettings)
    {
        var previewImage = Model.GetPresetPreviewImage(presetSettings)?.UniformImage;
        if (previewImage != null)
            _dispatcher.BeginInvoke(() => Image = previewImage);
        // The return value says whether an image was obtained. Image itself is assigned later,
        // when the dispatcher runs the queued action.
        return previewImage != null;
    }

    private void ApplyTemplateCommandExecute()
    {
        // If the model is already selected, nothing is applied again and no analytics event is
        // sent.
        if (!Model.IsSelected)
        {
            Model.SelectWithSetAmount(DefaultAmount);
            RaisePropertyChanged(nameof(IsSelected));
            Analytics.Send(Common.Infrastructure.Logics.Special.AnalyticsEventsEnum.EditPhotoTemplate, Model.AnalyticsName!);
        }
    }

    private void OnPresetApplyingStatusChanged(ProcessingStatusEnum status, string guid)
    {
        if (status == ProcessingStatusEnum.Finished && string.Equals(Model.Guid, guid, StringComparison.OrdinalIgnoreCase))
        {
            IsApplying = false;
            // The handler detaches itself after the first Finished for this preset, matching the
            // subscription made in OnSelectionChanged.
            _composerStorage.PresetApplyingStatusChanged -= OnPresetApplyingStatusChanged;
        }
    }

    public void LoadPreviews()
    {
        // Cached settings that no longer give an image are dropped, and LoadPreviews runs once
        // more. On that second pass this branch is skipped because _presetSettings is null.
        if (_presetSettings != null && !SetPresetPreview(_presetSettings))
        {
            _presetSettings = null;
            LoadPreviews();
            return;
        }

        if (Image == null)
        {
            // The handler is removed first to avoid a duplicate. Resetting the token cancels any
            // earlier request before the new one starts at 0.75.
            Model.PreviewExistsChanged -= OnPreviewExistsChanged;
            ResetPreviewTokenSource();
            Model.PreviewExistsChanged += OnPreviewExistsChanged;
            Model.UpdatePreviewAmount(ImageGuid, _previewToken, DefaultAmount);
        } 
    }
    
    public void ClearImage()
    {
        Image = null;
        // Cancelling makes OnPreviewExistsChanged ignore results still on the way, and
        // unsubscribing stops further callbacks.
        _previewTokenSource?.Cancel();
        Model.PreviewExistsChanged -= OnPreviewExistsChanged;
    }
    
    private void ResetPreviewTokenSource()
    {
        _previewTokenSource?.Cancel();
        _previewTokenSource = new CancellationTokenSource();
        _previewToken = _previewTokenSource.Token;
    }
}
