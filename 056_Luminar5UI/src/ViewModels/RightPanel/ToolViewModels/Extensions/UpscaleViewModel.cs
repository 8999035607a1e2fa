/*
 * Backs the upscale panel, which holds at most one image. It lets the user pick a 2x, 4x or 6x
 * factor, an upscale type and face enhancement, then runs the upscale through UpscaleModel on a
 * background task. Adding an image records its longer side, which decides which factors stay
 * enabled, and falls back to 2x when the chosen factor would exceed the output limit. Factor and
 * type reach the model only through their commands or SetDefaultFactor, while face enhancement
 * only goes into the settings built when a run starts. Freemium users are stopped before a run
 * when no attempts remain, and an attempt is counted only after a successful run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Common.Infrastructure.Extensions.SingleModels;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM.Controls.RightPanel.Extensions.Base.ViewModels;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Enums;
using Luminar.DAM.Core.Extensions.Events;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Threading;
using MiplWrapper;
using Prism.Commands;
using Prism.Events;
using System.IO;
using System.Threading.Tasks;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Services;
using Luminar.DAM.Core.Utils;
using Common.Settings.Freemium;
using Luminar5.UI.ViewModels.RightPanel.Library;

namespace Luminar5.UI.ViewModels.RightPanel.ToolViewModels.Extensions;

public class UpscaleViewModel : BaseExtensionsViewModel<IExtensionItem>
{
    private readonly UpscaleModel _upscaleModel;
    private readonly IExtensionsManager _extensionsManager;

    /// <summary>
    /// Longer side of the loaded image in pixels. It is 0 until an image is added, so every factor
    /// is enabled before then.
    /// </summary>
    private int _factor;
    private int _longSide;
    /// <summary>
    /// Limit for the upscaled longer side, checked by the Is...FactorEnabled properties.
    /// </summary>
    private const int _maxOutputSize = 32000;
    private const int _defaultFactor = 2;
    private bool _faceEnhancerChecked;
    private string _faceEnhancerText = TranslatorExtension.Translate("Face Enhancer AI");
    /// <summary>
    /// Each check flag sets Factor when turned on. Turning a flag off leaves Factor unchanged.
    /// </summary>
    private bool _is2xFactorChecked;
    private bool _is4xFactorChecked;
    private bool _is6xFactorChecked;

    private DelegateCommand _factorChangedCommand;
    private UpscaleType _selectedType;
    private DelegateCommand<SelectionChangedEventArgs> _selectedTypeChangedCommand;
    private DelegateCommand _faceEnhancerChangedCommand;

    public Action SelectResult => _upscaleModel.SelectAddedImage;

    public event EventHandler UpscaleExecuted;
    public event EventHandler UpscaleCancel;
    
    /// <summary>
    /// A fresh copy of Items in its current order, or an empty list when Items is null, so callers
    /// can index into it without a null check.
    /// </summary>
    public List<IExtensionItem> SortedItems
    {
        get
        {
            if (Items == null)
                return new List<IExtensionItem>();
            return Items.ToList();
        }
    }

    public override bool IsInstalled => _extensionsManager.IsUpscaleInstalled;
    protected override FreemiumFeatures FreemiumType => FreemiumFeatures.Upscaling;

    public int Factor
    {
        get => _factor;
        set => SetProperty(ref _factor, value);
    }

    public bool FaceEnhancerChecked
    {
        get => _faceEnhancerChecked;
        set => SetProperty(ref _faceEnhancerChecked, value);
    }

    public string FaceEnhancerText
    {
        get => _faceEnhancerText;
        set => SetProperty(ref _faceEnhancerText, value);
    }

    public UpscaleType SelectedType
    {
        get => _selectedType;
        set => SetProperty(ref _selectedType, value);
    }

    public bool Is2xFactorChecked
    {
        get => _is2xFactorChecked;
        set
        {
            SetProperty(ref _is2xFactorChecked, value);
            if (value)
                Factor = 2;
        }
    }

    public bool Is4xFactorChecked
    {
        get => _is4xFactorChecked;
        set
        {
            SetProperty(ref _is4xFactorChecked, value);
            if (value)
                Factor = 4;
        }
    }

    public bool Is6xFactorChecked
    {
        get => _is6xFactorChecked;
        set
        {
            SetProperty(ref _is6xFactorChecked, value);
            if (value)
                Factor = 6;
        }
    }

    /// <summary>
    /// A factor is enabled only while factor times the longer side stays below 32000. A 6000-pixel
    /// side gives 12000 and 24000 for 2x and 4x, but 36000 for 6x, which is disabled.
    /// </summary>
    public bool Is2xFactorEnabled => 2 * _longSide < _maxOutputSize;
    public bool Is4xFactorEnabled => 4 * _longSide < _maxOutputSize;
    public bool Is6xFactorEnabled => 6 * _longSide < _maxOutputSize;
    protected override PreviewSizeEnum PreviewSize => PreviewSizeEnum.Small;

    public DelegateCommand FactorChangedCommand => _factorChangedCommand ??= new DelegateCommand(FactorChangedExecute);

    public DelegateCommand<SelectionChangedEventArgs> SelectedTypeChangedCommand => _selectedTypeChangedCommand ??=
        new DelegateCommand<SelectionChangedEventArgs>(SelectedTypeChangedCommandExecute);

    public DelegateCommand FaceEnhancerChangedCommand => _faceEnhancerChangedCommand ??=
        new DelegateCommand(FaceEnhancerChangedCommandExecute);

    public UpscaleViewModel(IPreviewGetter previewGetter, UpscaleModel upscaleModel, GalleryManager galleryManager,
        MainContainer mainContainer, IEventAggregator eventAggregator,
        IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper, IExtensionsManager extensionsManager,
        IFreemiumFeatureHelper freemiumFeatureHelper) : base(previewGetter, galleryManager, mainContainer,
        featuresDiscoverabilityHelper, freemiumFeatureHelper)
    {
        SelectedType = UpscaleType.Natural;

        _type = DiscoverableFeatures.UpscalePanel;
        // Must be assigned before SetDefaultFactor, which writes the factor into this model.
        _upscaleModel = upscaleModel;
        // Limits the panel to one image, so AddItems replaces the current item instead of
        // appending.
        _maxCount = 1;
        SetDefaultFactor();
        // Navigating to Correct or Template clears the panel; the handler runs on the UI thread.
        eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>()
            .Subscribe(OnNavigationToModuleRightPanelChanged, ThreadOption.UIThread);
        _extensionsManager = extensionsManager;
    }

    /// <summary>
    /// Apply is allowed only with an image loaded and no upscale running.
    /// </summary>
    protected override bool ApplyExtensionCanExecute()
    {
        return Items?.Count > 0 && !OperationInProgress;
    }

    protected override void CheckEnabling()
    {
        IsSettingsEnabled = Items?.Count > 0;
    }

    /// <summary>
    /// The checks run in order. A freemium user with no attempts left gets the upgrade prompt, an
    /// empty SelectedImage stops silently, and a missing source file shows its error and raises
    /// UpscaleCancel. Only then are the busy flags set and the commands re-evaluated so their
    /// buttons disable.
    /// </summary>
    protected override async Task ApplyExtensionCommandExecute()
    {
        if (_freemiumFeatureHelper.IsFreemium &&
            _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType) <= 0)
        {
            _freemiumFeatureHelper.ShowUpgrade();
            return;
        }            
        
        if (string.IsNullOrEmpty(SelectedImage)) return;

        var error = _upscaleModel.GetLostFileError(SortedItems.Select(x => x.ImageModel).ToList());
        if (!string.IsNullOrEmpty(error))
        {
            ShowError(error);
            UpscaleCancel?.Invoke(this, EventArgs.Empty);
            return;
        }

        IsApplying = true;
        OperationInProgress = true;
        ApplyExtension.RaiseCanExecuteChanged();
        RemoveAllImagesCommand.RaiseCanExecuteChanged();
        var referenceItem = GetReferenceItem();

        // MakeUpscale runs on the thread pool, and its boolean result selects the branch below.
        if (await Task.Run(() => _upscaleModel.MakeUpscale(SortedItems, GetUpscaleSettings(), referenceItem)))
        {
            IsApplying = false;
            SetIsDiscovered();
            UpscaleExecuted?.Invoke(this, EventArgs.Empty);
            // A freemium attempt is counted only after a successful upscale.
            if (_freemiumFeatureHelper.IsFreemium)
            {
                _freemiumFeatureHelper.ChangeAttemptsCount(FreemiumType);
            }
        }
        else
        {
            // On failure the busy flags are cleared and both commands are re-evaluated so the
            // panel can be used again.
            IsApplying = false;
            UpscaleCancel?.Invoke(this, EventArgs.Empty);
            OperationInProgress = false;
            ApplyExtension.RaiseCanExecuteChanged();
            RemoveAllImagesCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Finds SelectedImage's position in ImagesNameList and takes the item at that position in
    /// SortedItems. A missing name (index -1), a null list or an index past the end gives null.
    /// </summary>
    private IExtensionItem GetReferenceItem()
    {
        var array = SortedItems;
        IExtensionItem referenceItem = null;
        int? index = ImagesNameList?.IndexOf(SelectedImage);
        if (index.HasValue && index.Value >= 0 && index.Value < array.Count)
        {
            referenceItem = array[index.Value];
        }

        return referenceItem;
    }


    public void ShowError(string error)
    {
        _upscaleModel.ShowError(error);
    }

    /// <summary>
    /// Returns an empty string both on success and when adding is not allowed right now, and the
    /// validation message otherwise. Callers tell these cases apart only by emptiness.
    /// </summary>
    public string AddItems()
    {
        var error = string.Empty;
        if (OperationsAllowed && !OperationInProgress)
        {
            var imageGuids = new List<string>();
            var items = Items ?? new ObservableCollection<IExtensionItem>();
            var newImages = TryGetNewImages();
            // New images are validated against _maxCount before anything changes. A non-empty
            // message returns at once and leaves the current item in place.
            error = _upscaleModel.GetPathesError(newImages, _maxCount);
            if (!string.IsNullOrEmpty(error))
                return error;
            var item = items.FirstOrDefault();
            var imageModel = newImages.FirstOrDefault();
            if (!ReferenceEquals(item, imageModel))
            {
                // When no image was loaded yet, the factor goes back to 2x.
                if (item == null)
                {
                    SetDefaultFactor();
                }

                // Any existing item is swapped for the new one, so the panel keeps a single image.
                items.Remove(item);
                items.Add(CreateItemViewModel(imageModel));
                imageGuids.Add(imageModel.DBImage.Guid);
                OperationInProgress = false;
                ApplyExtension.RaiseCanExecuteChanged();
                Analytics.Send(AnalyticsEventsEnum.UpscaleImageAdded, imageGuids);
                Items = items;
                // Example: a 5000 by 7000 image gives a longer side of 7000. 2x (14000) and 4x
                // (28000) stay enabled, and 6x (42000) is disabled.
                _longSide = imageModel.Width > imageModel.Height ? imageModel.Width : imageModel.Height;
                RaisePropertyChanged(nameof(Is2xFactorEnabled));
                RaisePropertyChanged(nameof(Is4xFactorEnabled));
                RaisePropertyChanged(nameof(Is6xFactorEnabled));

                // If the chosen factor is now disabled, it falls back to 2x. With a longer side of
                // 16000 or more, 2x is disabled too, yet the factor is still set to 2.
                switch (Factor)
                {
                    case 2 when !Is2xFactorEnabled:
                    case 4 when !Is4xFactorEnabled:
                    case 6 when !Is6xFactorEnabled:
                        SetDefaultFactor();
                        break;
                }
            }
        }

        return error;
    }

    /// <summary>
    /// Every image passes through CheckImageMetadata and is kept; this method itself removes none.
    /// </summary>
    protected override List<IDAMImageModel> CheckFiles(IEnumerable<IDAMImageModel> items)
    {
        var validatedFiles = new List<IDAMImageModel>();
        foreach (var image in items)
        {
            CheckImageMetadata(image);
            validatedFiles.Add(image);
        }
        return validatedFiles;
        
    }

    /// <summary>
    /// File names without extension, in SortedItems order.
    /// </summary>
    protected override IEnumerable<string> GetImagesNames()
    {
        var names = new List<string>();
        SortedItems.ForEach(x => { names.Add(System.IO.Path.GetFileNameWithoutExtension(x.ImagePath)); });
        return names;
    }

    /// <summary>
    /// Ignored while an upscale runs or operations are not allowed. Otherwise the ids of the
    /// removed images go to analytics.
    /// </summary>
    protected override void RemoveAllImagesExecute()
    {
        if (OperationsAllowed && !OperationInProgress)
        {
            var imageGuids = RemoveImages();
            Analytics.Send(AnalyticsEventsEnum.UpscaleImageClosed, imageGuids);
        }
    }

    private IExtensionItem CreateItemViewModel(IDAMImageModel imageModel)
    {
        return new ExtensionItemViewModel
        {
            ImagePath = imageModel.GetImagePath(), Preview = GetImagePreview(imageModel, false),
            ImageModel = imageModel
        };
    }

    /// <summary>
    /// Chromatic aberration and lens correction are always off. The other values are a snapshot of
    /// the panel's choices at the moment the upscale starts.
    /// </summary>
    private UpscaleSettingsWrapper GetUpscaleSettings()
    {
        return new UpscaleSettingsWrapper
        {
            ChromaticAberrations = false,
            LensCorrection = false,
            FaceEnhance = FaceEnhancerChecked,
            Factor = Factor,
            Type = SelectedType
        };
    }

    /// <summary>
    /// Leaving for Correct or Template while an image is loaded removes it.
    /// </summary>
    private void OnNavigationToModuleRightPanelChanged(NavigationToViewRightPanelEnum rightPanelMode)
    {
        if (HasItems && (rightPanelMode == NavigationToViewRightPanelEnum.Correct ||
                         rightPanelMode == NavigationToViewRightPanelEnum.Template))
        {
            RemoveAllImagesCommand.Execute();
        }
    }

    /// <summary>
    /// Copies the current Factor into the model and logs it as text such as "x4".
    /// </summary>
    private void FactorChangedExecute()
    {
        _upscaleModel.Factor = Factor;
        Analytics.Send(AnalyticsEventsEnum.UpscaleFactorChanged, "x" + Factor);
    }

    /// <summary>
    /// Checking 2x sets Factor to 2 through its setter, and that value is then copied into the
    /// model.
    /// </summary>
    private void SetDefaultFactor()
    {
        Is2xFactorChecked = true;
        _upscaleModel.Factor = Factor;
    }

    /// <summary>
    /// The event args are unused. The bound SelectedType is copied into the model.
    /// </summary>
    private void SelectedTypeChangedCommandExecute(SelectionChangedEventArgs args)
    {
        _upscaleModel.SelectedType = SelectedType;
        Analytics.Send(AnalyticsEventsEnum.UpscaleModeChanged, SelectedType);
    }

    private void FaceEnhancerChangedCommandExecute()
    {
        Analytics.Send(AnalyticsEventsEnum.FaceEnhancementsChanged, _faceEnhancerChecked ? "On" : "Off");
    }

    protected override void SettingCommandExecute()
    {
        Analytics.Send(AnalyticsEventsEnum.UpscaleSettingsClicked, null);
    }

    /// <summary>
    /// These base-class hooks do nothing for upscaling.
    /// </summary>
    protected override void AutoAlignmentCommandExecute()
    {
    }

    protected override void GhostReductionCommandExecute()
    {
    }

    protected override void ChromaticAberrationReductionCommandExecute()
    {
    }

    protected override void AmountChangedCommandExecute()
    {
    }
}
