/*
 * Presents upscaling as a right-panel tool. It builds its own UpscaleViewModel, forwards drops,
 * reflection and discovery state to it, and refreshes IsDiscovered after each successful upscale.
 * Dropping image models asks the inner view model to add images. A failure publishes DropError and
 * shows the message, while success expands the tool. Expanding can play a reflection animation
 * once, controlled by a stored setting that is cleared after it plays.
 */
using System;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Extensions.SingleModels;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using Prism.Events;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions.Media;
using Luminar.DAM.Core.Extensions.Events;
using Luminar.DAM.Core.Services;
using Luminar5.UI.ViewModels.RightPanel.ToolViewModels.Extensions;
using Luminar5.UI.ViewModels.RightPanel.Library;

namespace Luminar5.UI.ViewModels.RightPanel.ToolViewModels;

public class UpscaleToolViewModel : BaseExtensionToolViewModel
{
    private const string Name = "Upscale";
    private readonly IDAMSettings _settings;

    public UpscaleViewModel UpscaleViewModel { get; }
    public override string IconPath => "pack://application:,,,/LuminarAI.UI;component/Resources/upscaleNew.png";
    public override string ShadowColor => "#78D7FF";
    /// <summary>
    /// Derived from the inner view model, so a change notification has to be raised by hand
    /// whenever that model's discovery state changes.
    /// </summary>
    public bool IsDiscovered => UpscaleViewModel?.IsDiscovered ?? false;

    public UpscaleToolViewModel(IPreviewGetter previewGetter, UpscaleModel upscaleModel, GalleryManager galleryManager,
        ICommonSettings commonSettings, IEventAggregator eventAggregator, MainContainer mainContainer, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper, IExtensionsManager extensionsManager, IDAMSettings settings, 
        IFreemiumFeatureHelper freemiumFeatureHelper, IOnlineUrls onlineUrls, Common.Infrastructure.ApplicationEnvironment.IPathsProvider pathsProvider, Common.Infrastructure.Interfaces.IApplicationInfo applicationInfo, IDescriptionInfoProvider descriptionInfoProvider) : base(commonSettings, mainContainer, pathsProvider, applicationInfo, descriptionInfoProvider)
    {
        _extensionName = Name;
        _extensionType = ExtensionType.upscale;
        _settings = settings;

        // The inner view model is created here from the same services instead of being injected,
        // and its success event refreshes IsDiscovered.
        UpscaleViewModel = new UpscaleViewModel(previewGetter, upscaleModel, galleryManager,
            mainContainer, eventAggregator,
            featuresDiscoverabilityHelper, extensionsManager, freemiumFeatureHelper);
        UpscaleViewModel.UpscaleExecuted += OnUpscaleExecuted;
    }

    public override void OnDropCommand(DragEventArgs e)
    {
        // The drop payload only decides whether to call AddItems, which fetches the new images
        // itself and is not passed this data.
        if (e.Data.GetData(typeof(IEnumerable<IDAMImageModel>)) is IEnumerable<IDAMImageModel>)
        {
            var error = UpscaleViewModel.AddItems();
            // On error the tool stays collapsed.
            if (!string.IsNullOrEmpty(error))
            {
                Common.Infrastructure.Logics.EventContainer.EventInstance.EventAggregator
                    .GetEvent<DropError>()
                    .Publish();
                UpscaleViewModel.ShowError(error);
                return;
            }

            ExpandStartedCommand?.Execute();
        }
    }

    protected override void OnExpandStartedCommand()
    {
        base.OnExpandStartedCommand();
        // The setting is switched off as soon as the animation starts, so later expansions skip
        // it.
        if (_settings.IsUpscaleAnimationNeeded)
        {
            SetIsReflecting(true);
            _settings.IsUpscaleAnimationNeeded = false;
        }
    }

    private void OnUpscaleExecuted(object sender, EventArgs e)
    {
        RaisePropertyChanged(nameof(IsDiscovered));
    }

    public override void SetIsReflecting(bool isReflecting)
    {
        base.SetIsReflecting(isReflecting);
        // The reflecting state is kept on both the tool and the inner panel.
        UpscaleViewModel.IsReflecting = isReflecting;
    }

    public override void UpdateIsDiscovered()
    {
        UpscaleViewModel.UpdateIsDiscovered();
    }

    /// <summary>
    /// IsDiscovered is derived, so its change is raised here after the inner model updates.
    /// </summary>
    public override void SetIsDiscovered()
    {
        UpscaleViewModel.SetIsDiscovered();
        RaisePropertyChanged(nameof(IsDiscovered));
    }
}
