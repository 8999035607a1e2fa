/*
 * Adapts a focus stacking view model, which the constructor builds from the injected services, to
 * the base extension tool contract. Reflecting and discovery calls are forwarded to that inner
 * model, and IsDiscovered is re-raised when the inner model reports a finished stack. A drop of
 * image models triggers the inner AddItems: a returned error is published as a drop error and
 * shown, otherwise the tool asks to expand. The first expansion made while a settings flag is set
 * turns reflecting on and clears the flag, so later expansions skip it.
 */
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using System;
using System.Collections.Generic;
using System.Windows;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Core.Extensions.Items;

namespace Luminar5.UI.ViewModels.RightPanel.Library;

public class FocusStackingToolViewModel : BaseExtensionToolViewModel
{
    private const string Name = "Focus Stacking";

    private readonly IDAMSettings _settings;
    private readonly IFeaturesDiscoverabilityHelper _featuresDiscoverabilityHelper;

    public FocusStackingViewModel FocusStackingViewModel { get; }

    public override string IconPath => "pack://application:,,,/LuminarAI.UI;component/Resources/focusStackingNew.png";

    public override string ShadowColor => "#FE9A7E";

    /// <summary>
    /// Computed from the inner model, so bindings only see a change when IsDiscovered is raised by
    /// hand, as OnStackExecuted and SetIsDiscovered do.
    /// </summary>
    public bool IsDiscovered => FocusStackingViewModel?.IsDiscovered ?? false;

    public FocusStackingToolViewModel(IPreviewGetter previewGetter, FocusStackingModel focusStackingModel, GalleryManager galleryManager,
        ICommonSettings commonSettings, MainContainer mainContainer, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
        IExtensionsManager extensionsManager, IDAMSettings settings, IFreemiumFeatureHelper freemiumFeatureHelper, IPathsProvider pathsProvider,
        IApplicationInfo applicationInfo, IDescriptionInfoProvider descriptionInfoProvider)
            : base(commonSettings, mainContainer, pathsProvider, applicationInfo, descriptionInfoProvider)
    {
        _extensionName = Name;
        _extensionType = ExtensionType.BuiltIn;
        _settings = settings;
        _featuresDiscoverabilityHelper = featuresDiscoverabilityHelper;
        FocusStackingViewModel = new FocusStackingViewModel(previewGetter, focusStackingModel, galleryManager,
            mainContainer, featuresDiscoverabilityHelper, extensionsManager, freemiumFeatureHelper);
        // The handler only re-raises IsDiscovered, because a finished stack marks the feature
        // discovered inside the inner model.
        FocusStackingViewModel.StackExecuted += OnStackExecuted;
    }

    public override void OnDropCommand(DragEventArgs e)
    {
        // The dropped sequence is only tested for its type and is not passed on; AddItems gathers
        // the new images itself through TryGetNewImages.
        if (e.Data.GetData(typeof(IEnumerable<IDAMImageModel>)) is IEnumerable<IDAMImageModel>)
        {
            string error = FocusStackingViewModel.AddItems();
            // An empty string means the images were accepted.
            if(!string.IsNullOrEmpty(error))
            {
                EventContainer.EventInstance.EventAggregator.GetEvent<Common.Infrastructure.Events.UIEvents.DropError>().Publish();
                FocusStackingViewModel.ShowError(error);
            }
            else
            {
                // The null-conditional call skips expansion when the base has no
                // ExpandStartedCommand set.
                ExpandStartedCommand?.Execute();
            }
        }
    }

    protected override void OnExpandStartedCommand()
    {
        base.OnExpandStartedCommand();
        // The flag lives in the persisted settings, so reflecting is switched on at most once
        // until the flag is set again.
        if (_settings.IsFocusStackingAnimationNeeded)
        {
            SetIsReflecting(true);
            _settings.IsFocusStackingAnimationNeeded = false;
        }
    }

    private void OnStackExecuted(object sender, EventArgs e)
    {
        RaisePropertyChanged(nameof(IsDiscovered));
    }

    public override void SetIsReflecting(bool isReflecting)
    {
        // The inner model is kept in step so both views show the same reflecting state.
        base.SetIsReflecting(isReflecting);
        FocusStackingViewModel.IsReflecting = isReflecting;
    }

    public override void UpdateIsDiscovered()
    {
        FocusStackingViewModel.UpdateIsDiscovered();
    }

    public override void SetIsDiscovered()
    {
        FocusStackingViewModel.SetIsDiscovered();
        // Raised after the inner call, so the recomputed IsDiscovered already reads the new state.
        RaisePropertyChanged(nameof(IsDiscovered));
    }
}
