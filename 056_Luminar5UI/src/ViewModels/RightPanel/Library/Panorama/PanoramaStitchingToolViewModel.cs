/*
 * Library tool tile for panorama stitching. It builds a PanoramaStitchingViewModel from its
 * injected services and forwards drop, reflecting and discovery state to it. A drop of image
 * models calls AddItems on the inner model: an error string publishes DropError and is shown,
 * otherwise the tile expands and raises ItemsDropped. The reflecting animation plays on expansion
 * only while a settings flag is set, which is then cleared. IsDiscovered is re-raised when the
 * inner model reports a panorama run or when discovery is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums.Events;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Common.MVVM;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Web;
using Common.Web.Enums.Backend;
using Common.Web.Enums.Errors;
using Common.Web.Enums.Flows;
using Common.Web.Interfaces;
using Luminar.UI.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Enums.Events;
using Luminar.DAM.Core.Events;
using Luminar.DAM.Core.Extensions;
using Luminar.DAM.Core.Extensions.LibraryContainers;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Core.Stories.StateStories;
using Luminar.DAM.Core.Structs;
using Luminar4.MainContent.Prism;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

public class PanoramaStitchingToolViewModel : BaseExtensionToolViewModel
{
    /// <summary>
    /// Used as the extension name given to the base class in the constructor.
    /// </summary>
    private const string Name = "Panorama Stitching";

    private readonly IDAMSettings _settings;
    private readonly IFeaturesDiscoverabilityHelper _featuresDiscoverabilityHelper;

    /// <summary>
    /// A public delegate field that receives a list copy of the dropped models, only after AddItems
    /// returned no error.
    /// </summary>
    public Action<List<IDAMImageModel>> ItemsDropped;

    #region Properties

    public PanoramaStitchingViewModel PanoramaStitchingViewModel { get; }
    public override string IconPath => "pack://application:,,,/LuminarAI.UI;component/Resources/panoramaNew.png";
    public override string ShadowColor => "#8AF565";
    /// <summary>
    /// Reads false when the inner view model is null.
    /// </summary>
    public bool IsDiscovered => PanoramaStitchingViewModel?.IsDiscovered ?? false;
    #endregion Properties

    public PanoramaStitchingToolViewModel(
        IPreviewGetter previewGetter,
        PanoramaModel panoramaModel,
        GalleryManager galleryManager,
        ICommonSettings commonSettings,
        IDialogCreator dialogCreator,
        IPanoramaViewAssociation viewAssociation,
        IExifLoader exifLoader,
        IPanoramaComposerStorage composerStorage,
        IEventAggregator eventAggregator,
        MainContainer mainContainer,
        IPanoramaNavigationService panoramaNavigationService,
        IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
        IExtensionsManager extensionsManager,
        IDAMSettings settings,
        IFreemiumFeatureHelper freemiumFeatureHelper,
        IPathsProvider pathsProvider,
        IApplicationInfo applicationInfo,
        IDescriptionInfoProvider descriptionInfoProvider) : base(commonSettings, mainContainer, pathsProvider, applicationInfo, descriptionInfoProvider)
    {
        _extensionName = Name;
        _extensionType = ExtensionType.PanoramaStitching;
        _settings = settings;
        _featuresDiscoverabilityHelper = featuresDiscoverabilityHelper;
        PanoramaStitchingViewModel = new PanoramaStitchingViewModel(previewGetter, panoramaModel, galleryManager,
            mainContainer, dialogCreator, viewAssociation, exifLoader, composerStorage, eventAggregator, panoramaNavigationService, featuresDiscoverabilityHelper, extensionsManager, freemiumFeatureHelper, pathsProvider, descriptionInfoProvider, applicationInfo);
        // The subscription makes IsDiscovered raise a change after a panorama run, because the
        // property only reads the inner model's value.
        PanoramaStitchingViewModel.PanoramaExecuted += OnPanoramaExecuted;
    }

    public override void OnDropCommand(DragEventArgs e)
    {
        // Only data in the IEnumerable<IDAMImageModel> format is handled; any other drop is
        // ignored.
        if (e.Data.GetData(typeof(IEnumerable<IDAMImageModel>)) is IEnumerable<IDAMImageModel> files)
        {
            var error = PanoramaStitchingViewModel.AddItems();
            // A null or empty string means success, and any text is treated as the error to show.
            if (!string.IsNullOrEmpty(error))
            {
                EventContainer.EventInstance.EventAggregator.GetEvent<Common.Infrastructure.Events.UIEvents.DropError>().Publish();
                PanoramaStitchingViewModel.ShowError(error);
                return;
            }

            // The tile expands before ItemsDropped fires, so handlers run with the tool already
            // open.
            ExpandStartedCommand?.Execute();
            ItemsDropped?.Invoke(files.ToList());
        }
    }

    protected override void OnExpandStartedCommand()
    {
        base.OnExpandStartedCommand();
        // Acts as a one-shot: clearing the setting stops the animation on later expansions.
        if(_settings.IsPanoramaAnimationNeeded)
        {
            SetIsReflecting(true);
            _settings.IsPanoramaAnimationNeeded = false;
        }
    }

    private void OnPanoramaExecuted(object sender, EventArgs e)
    {
        RaisePropertyChanged(nameof(IsDiscovered));
    }

    public override void SetIsReflecting(bool isReflecting)
    {
        base.SetIsReflecting(isReflecting);
        // Mirrored into the inner view model so both layers show the same reflecting state.
        PanoramaStitchingViewModel.IsReflecting = isReflecting;
    }

    public override void UpdateIsDiscovered()
    {
        // This delegates without raising IsDiscovered, unlike SetIsDiscovered below.
        PanoramaStitchingViewModel.UpdateIsDiscovered();
    }

    public override void SetIsDiscovered()
    {
        PanoramaStitchingViewModel.SetIsDiscovered();
        RaisePropertyChanged(nameof(IsDiscovered));
    }
}
