/*
 * Keeps the images queued for focus stacking and runs the stack. AddItems merges newly found
 * images into Items after the model checks them against a cap of 100. ApplyExtensionCommandExecute
 * checks freemium attempts, the chosen reference image and missing files. It then runs
 * MakeFocusStack on a worker thread with settings built from the toggles and reports the outcome
 * through StackExecuted or StackCancel. OperationInProgress gates adding, removing and applying;
 * in this class it is set when items are added or a stack starts, and cleared only after a failed
 * stack. The remaining command overrides just send analytics for toggle changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Infrastructure.Logics.Loggers;
using Common.Styles.Control;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.ExtensionItems;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using MiplWrapper;
using Prism.Commands;
using Luminar.DAM.Core.Events.Modules;
using Common.Settings.Freemium;
using LuminarAI.Core.Filters.PixelMath;
using Luminar.DAM.Core.Extensions.Items;

namespace Luminar5.UI.ViewModels.RightPanel.Library;

public class FocusStackingViewModel : BaseExtensionsViewModel<IFocusStackingItem>
{
    private readonly FocusStackingModel _focusStackingModel;
    private readonly IExtensionsManager _extensionsManager;

    public event EventHandler StackExecuted;
    public event EventHandler StackCancel;

    /// <summary>
    /// Despite the name, no sorting happens: it returns a new List copy of Items in their current
    /// order, or an empty list when Items is null.
    /// </summary>
    public List<IFocusStackingItem> SortedItems
    {
        get
        {
            if (Items == null)
            {
                return new List<IFocusStackingItem>();
            }

                return Items.ToList();
        }
    }

    /// <summary>
    /// Exposes the model's SelectAddedImage method as a delegate, so the view can invoke it without
    /// holding the model.
    /// </summary>
    public Action SelectResult
    {
        get { return _focusStackingModel.SelectAddedImage; }
    }

    public override bool IsInstalled => _extensionsManager.IsFocusStackingInstalled;
    
    protected override FreemiumFeatures FreemiumType => FreemiumFeatures.FocusStacking;

    public FocusStackingViewModel(IPreviewGetter previewGetter, FocusStackingModel focusStackingModel, GalleryManager galleryManager, 
        MainContainer mainContainer, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
        IExtensionsManager extensionsManager, IFreemiumFeatureHelper freemiumFeatureHelper)
        : base(previewGetter, galleryManager, mainContainer, featuresDiscoverabilityHelper, freemiumFeatureHelper)
    {
        _focusStackingModel = focusStackingModel;
        _type = DiscoverableFeatures.FocusStacking;
        // The cap is handed to GetPathesError in AddItems, which decides whether a batch is too
        // large.
        _maxCount = 100;
        AutoAlignment = true;
        _extensionsManager = extensionsManager;
    }

    protected override bool ApplyExtensionCanExecute()
    {
        // Stacking needs at least two images and is blocked while adding or stacking is in
        // progress.
        return Items?.Count > 1 && !OperationInProgress;
    }

    protected override async Task ApplyExtensionCommandExecute()
    {
        // Free-tier users with no attempts left get the upgrade prompt; an attempt is only
        // consumed after a successful stack.
        if (_freemiumFeatureHelper.IsFreemium && _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType) <= 0)
        {
            _freemiumFeatureHelper.ShowUpgrade();
            return;
        }

        // Without a selected reference image the command returns without raising StackCancel.
        if (string.IsNullOrEmpty(SelectedImage))
        {
            return;
        }

        // Missing files are checked before the UI is locked, and StackCancel tells listeners the
        // run was abandoned.
        string lostError = _focusStackingModel.GetLostFileError(Items.Select(x => x.ImageModel).ToList());
        if (!string.IsNullOrEmpty(lostError))
        {
            ShowError(lostError);
            StackCancel?.Invoke(this, EventArgs.Empty);
            return;
        }

        // The flags are set and both commands re-queried so the apply and remove-all buttons
        // disable for the duration of the run.
        IsApplying = true;
        OperationInProgress = true;
        ApplyExtension.RaiseCanExecuteChanged();
        RemoveAllImagesCommand.RaiseCanExecuteChanged();

        // The output file name and folder are taken from the reference item's path.
        var referenceItem = GetReferenceItem();

        // SortedItems and GetFocusStackingSettings are called inside the lambda, so they run on
        // the worker thread and read the view-model state at that moment; the await resumes on the
        // captured context.
        var task = Task.Run(() => _focusStackingModel.MakeFocusStack(SortedItems, GetFocusStackingSettings(),
            Path.GetFileName(referenceItem.ImagePath), Path.GetDirectoryName(referenceItem.ImagePath)));
        if (await task)
        {
            // On success OperationInProgress stays set and the commands are not re-queried, so
            // this class's add, remove and apply checks keep refusing.
            IsApplying = false;
            SetIsDiscovered();
            StackExecuted?.Invoke(this, EventArgs.Empty);
            if (_freemiumFeatureHelper.IsFreemium)
            {
                _freemiumFeatureHelper.ChangeAttemptsCount(FreemiumType);
            }
        }
        else
        {
            // Failure undoes the lock from before the run and re-queries both commands so the
            // buttons enable again.
            IsApplying = false;
            StackCancel?.Invoke(this, EventArgs.Empty);
            OperationInProgress = false;
            ApplyExtension.RaiseCanExecuteChanged();
            RemoveAllImagesCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Relies on ImagesNameList and SortedItems sharing one order. With names [a, b, c] and
    /// SelectedImage "b", index 1 returns the second item. An unknown name gives -1 and the method
    /// returns null.
    /// </summary>
    private IFocusStackingItem GetReferenceItem()
    {
        var sortedItems = SortedItems;
        IFocusStackingItem referenceItem = null;

        var selectedIndex = ImagesNameList?.IndexOf(SelectedImage);
        if (selectedIndex.HasValue && selectedIndex.Value >= 0 && selectedIndex.Value < sortedItems.Count)
        {
            return sortedItems[selectedIndex.Value];
        }

        return referenceItem;
    }

    public void ShowError(string error)
    {
        _focusStackingModel.ShowError(error);
    }

    /// <summary>
    /// Returns an empty string on success or when adding is not allowed, otherwise the model's
    /// validation message.
    /// </summary>
    public string AddItems()
    {
        string pathesError = string.Empty;

        if (OperationsAllowed && !OperationInProgress)
        {
            List<string> ids = new();

            // The collection expression supplies an empty collection when Items is null, so the
            // loop below can add to it.
            var items = Items ?? [];
            var imageModels = TryGetNewImages();
            // The whole new batch is validated against the cap before Items is touched.
            pathesError = _focusStackingModel.GetPathesError(imageModels, _maxCount);
            if (!string.IsNullOrEmpty(pathesError))
            {
                return pathesError;
            }

            // Nothing is added when the returned count equals the current item count. For example,
            // three queued items and three returned images leave Items unchanged.
            if (imageModels != null && imageModels.Count > 0 && imageModels.Count != items.Count)
            {
                OperationInProgress = true;
                for (int i = 0; i < imageModels.Count; i++)
                {
                    var imageModel = imageModels[i];
                    // Interface == compares references, so an image model already queued is
                    // skipped. Index is the 1-based position in the returned list, so the third
                    // returned image gets index 3 even if earlier ones were skipped.
                    if (items.FirstOrDefault(x => x.ImageModel == imageModel) == null)
                    {
                        items.Add(CreateItemViewModel(imageModel, i + 1));
                        ids.Add(imageModel.DBImage.Guid);
                    }
                }

                ApplyExtension.RaiseCanExecuteChanged();

                Analytics.Send(AnalyticsEventsEnum.AddedToFocusStacking, ids);
                // The mutated list is assigned back only after all additions.
                Items = items;
            }
        }
        return pathesError;
    }

    protected override IEnumerable<string> GetImagesNames()
    {
        List<string> names = new List<string>();
        // Names drop the extension and follow SortedItems order, which GetReferenceItem depends on
        // when it maps a name back to an item.
        SortedItems.ForEach(x => names.Add(Path.GetFileNameWithoutExtension(x.ImagePath)));
        return names;
    }

    protected override void RemoveAllImagesExecute()
    {
        // Removal is refused while a run or an addition is in progress.
        if (OperationsAllowed && !OperationInProgress)
        {
            List<string> ids = RemoveImages();
            IsSettingsChecked = false;
            Analytics.Send(AnalyticsEventsEnum.ExtensionsRemoveAllImages, ids);
        }
    }

    private IFocusStackingItem CreateItemViewModel(IDAMImageModel imageModel, int index)
    {
        return new FocusStackingItemViewModel
        {
            ImagePath = imageModel.GetImagePath(),
            Preview = GetImagePreview(imageModel, true),
            ImageModel = imageModel,
            Index = index
        };
    }

    /// <summary>
    /// Chromatic aberration always follows its toggle. Alignment, deghosting and the deghost
    /// reference are only taken from the UI when more than one item is queued, otherwise the
    /// defaults stand. The alignment reference index and lens correction always keep their
    /// defaults.
    /// </summary>
    private FocusStackingSettingsWrapper GetFocusStackingSettings()
    {
        FocusStackingSettingsWrapper focusStackingSettings = new FocusStackingSettingsWrapper
        {
            Alignment = true,
            Deghost = false,
            ChromaticAberrations = false,
            DeghostReferenceImageIndex = 0,
            DeghostAmount = 0,
            AlignmentReferenceImageIndex = 0,
            LensCorrection = false
        };

        focusStackingSettings.ChromaticAberrations = ChromaticAberrationReduction;

        if (Items?.Count > 1)
        {
            focusStackingSettings.Alignment = AutoAlignment;
            focusStackingSettings.Deghost = GhostReduction;
            // IndexOf returns -1 when the selected name is not in the list.
            focusStackingSettings.DeghostReferenceImageIndex = !string.IsNullOrEmpty(SelectedImage) ? ImagesNameList.IndexOf(SelectedImage) : 0;
            // The amount is sent as its position in AmountList, so the second entry becomes 1.
            focusStackingSettings.DeghostAmount = AmountList.IndexOf(SelectedAmount);
        }

        return focusStackingSettings;
    }

    protected override void SettingCommandExecute()
    {
        Analytics.Send(AnalyticsEventsEnum.ExtensionsShowSettings, null);
    }

    protected override void AutoAlignmentCommandExecute()
    {
        // The toggle's new state is sent as the strings "On" or "Off".
        Analytics.Send(AnalyticsEventsEnum.ExtensionsAutoAlignment, AutoAlignment ? "On" : "Off");
    }

    protected override void GhostReductionCommandExecute()
    {
        Analytics.Send(AnalyticsEventsEnum.ExtensionsGhostReduction, GhostReduction ? "On" : "Off");
    }

    protected override void ChromaticAberrationReductionCommandExecute()
    {
        Analytics.Send(AnalyticsEventsEnum.ExtensionsAberrationReduction, ChromaticAberrationReduction ? "On" : "Off");
    }

    protected override void AmountChangedCommandExecute()
    {
        Analytics.Send(AnalyticsEventsEnum.ExtensionsGhostReductionChanged, GetSelectAmountForAnalytics());
    }
}
