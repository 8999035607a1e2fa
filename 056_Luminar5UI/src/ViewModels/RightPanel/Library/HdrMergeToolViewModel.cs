/*
 * Exposes HDR merge as a right-panel extension tool. The constructor sets the extension name and
 * type, builds the inner HdrMergeViewModel from the injected services, and subscribes to its
 * MergeExecuted event so that IsDiscovered is re-raised. Dropping a collection of DAM images
 * starts adding items to the merge, and the tool expands when that call returns true. On expand, a
 * settings flag turns on the reflecting animation once and is then cleared. Reflecting and
 * discovery state are forwarded to the inner view model, which holds the real values.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.Common.Services.AIService;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Plugins;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Utilities;
using Common.Web.Extensions;
using Common.Web.Interfaces;
using LuminarAI.Messages.ToolsMessages;
using LuminarAI.Messages.TutorialMessages;
using Luminar.DAM.Core.Extensions.Managers;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using Luminar.UI.Enums;
using Luminar.UI.Events;
using Luminar.UI.RightPanel.ViewModels;
using Common.Settings.FeaturesDiscoverability;
using Luminar.DAM.Core;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Enums.Common;
using Prism.Events;
using Luminar.UI.Interfaces;
using System.Windows;
using Luminar.UI.Helpers;
using Common.Core.Interfaces;
using Luminar.DAM.Core.Containers;
using Common.Infrastructure.Common.Messaging;
using MessageType = Common.Infrastructure.Common.Enums.MessageType;

namespace Luminar5.UI.ViewModels.RightPanel.Library
{
    /// <summary>
    /// Hdr merge tool view model.
    /// </summary>
    public class HdrMergeToolViewModel : BaseExtensionToolViewModel
    {
        /// <summary>
        /// Stored as the extension name in the constructor.
        /// </summary>
        private const string Name = "HDR Merge";

        /// <summary>
        /// Holds the IsHdrMergeAnimationNeeded flag read and cleared in OnExpandStartedCommand.
        /// </summary>
        private readonly IDAMSettings _settings;

        /// <inheritdoc/>
        public override string IconPath => "pack://application:,,,/LuminarAI.UI;component/Resources/hdrMergeNew.png";

        /// <inheritdoc />
        public override string ShadowColor => "#F565E9";

        /// <summary>
        /// Hdr merge view model.
        /// </summary>
        public HdrMergeViewModel HdrMergeViewModel { get; }

        /// <summary>
        /// Is discovered.
        /// </summary>
        public bool IsDiscovered => HdrMergeViewModel?.IsDiscovered ?? false;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="previewGetter">Preview getter.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        /// <param name="hdrMergeModel">Hdr Merge Model.</param>
        /// <param name="galleryManager">Gallery manager.</param>
        /// <param name="commonSettings">Common settings.</param>
        /// <param name="mainContainer">Main container.</param>
        /// <param name="exifLoader">Exif loader.</param>
        /// <param name="eventAggregator">Event aggregator.</param>
        /// <param name="hdrMergeViewAssociation">Hdr Merge view association.</param>
        /// <param name="hdrMergeNavigationService">Hdr merge navigation service.</param>
        /// <param name="featuresDiscoverabilityHelper">Features discoverability helper.</param>
        /// <param name="extensionsManager">Extensions manager.</param>
        /// <param name="settings">Settings.</param>
        /// <param name="freemiumFeatureHelper">Freemium feature helper.</param>
        /// <param name="pathsProvider">Paths provider.</param>
        /// <param name="applicationInfo">Application info.</param>
        /// <param name="descriptionInfoProvider">Description info provider.</param>
        public HdrMergeToolViewModel(
            IPreviewGetter previewGetter,
            IDispatcher dispatcher,
            HdrMergeModel hdrMergeModel,
            GalleryManager galleryManager,
            ICommonSettings commonSettings,
            MainContainer mainContainer,
            IExifLoader exifLoader,
            IEventAggregator eventAggregator,
            IHdrMergeViewAssociation hdrMergeViewAssociation,
            IHdrMergeNavigationService hdrMergeNavigationService,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IExtensionsManager extensionsManager,
            IDAMSettings settings,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IPathsProvider pathsProvider,
            IApplicationInfo applicationInfo,
            IDescriptionInfoProvider descriptionInfoProvider)
            : base(commonSettings, mainContainer, pathsProvider, applicationInfo, descriptionInfoProvider)
        {
            // Both are base-class fields that identify this tool as an extension.
            _extensionName = Name;
            _extensionType = ExtensionType.Extensions;
            _settings = settings;
            // The inner view model is built here from the same services, so the tool and the merge
            // screen share the model, dispatcher and navigation service.
            HdrMergeViewModel = new HdrMergeViewModel(
                previewGetter,
                hdrMergeModel,
                galleryManager,
                dispatcher,
                mainContainer,
                exifLoader,
                eventAggregator,
                hdrMergeViewAssociation,
                hdrMergeNavigationService,
                featuresDiscoverabilityHelper,
                extensionsManager,
                freemiumFeatureHelper,
                pathsProvider,
                applicationInfo,
                descriptionInfoProvider);
            // IsDiscovered is computed from the inner view model, so listeners are notified
            // explicitly after each merge.
            HdrMergeViewModel.MergeExecuted += OnMergeExecuted;
        }

        /// <inheritdoc />
        public override void OnDropCommand(DragEventArgs e)
        {
            // The payload type only decides whether to proceed; the dropped items themselves are
            // not passed to StartAddItems.
            if (e.Data.GetData(typeof(IEnumerable<IDAMImageModel>)) is IEnumerable<IDAMImageModel>)
            {
                var contains = HdrMergeViewModel.StartAddItems();

                if (contains)
                {
                    // Null-conditional, so nothing happens if the command has not been set.
                    ExpandStartedCommand?.Execute();
                }
            }
        }

        /// <inheritdoc />
        protected override void OnExpandStartedCommand()
        {
            base.OnExpandStartedCommand();

            // The flag is cleared right after the animation starts, so later expands skip it while
            // the flag stays false.
            if (_settings.IsHdrMergeAnimationNeeded)
            {
                this.SetIsReflecting(true);
                _settings.IsHdrMergeAnimationNeeded = false;
            }
        }

        private void OnMergeExecuted(object sender, EventArgs e)
        {
            // Without this, bindings would keep the old value, because the property has no backing
            // field of its own.
            this.RaisePropertyChanged(nameof(IsDiscovered));
        }

        /// <inheritdoc />
        public override void SetIsReflecting(bool isReflecting)
        {
            // Base state and inner view model are set together so both show the same reflecting
            // state.
            base.SetIsReflecting(isReflecting);
            HdrMergeViewModel.IsReflecting = isReflecting;
        }

        /// <inheritdoc/>
        public override void UpdateIsDiscovered() => HdrMergeViewModel.UpdateIsDiscovered();

        /// <inheritdoc/>
        public override void SetIsDiscovered()
        {
            // The inner view model records discovery; the notification updates bindings on this
            // tool's computed IsDiscovered.
            HdrMergeViewModel.SetIsDiscovered();
            this.RaisePropertyChanged(nameof(IsDiscovered));
        }
    }
}
