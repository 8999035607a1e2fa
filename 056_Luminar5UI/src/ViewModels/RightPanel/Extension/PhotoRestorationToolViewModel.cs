/*
 * Adapts the restoration tool for the extensions panel. The constructor builds an inner
 * PhotoRestorationViewModel that does the image and processing work, and this class forwards drop,
 * expand, reflection and discovery calls to it. A successful run in the inner model raises
 * PhotoRestorationExecuted, which this class turns into a change notification for IsDiscovered. A
 * one-shot flag in the settings makes the first expand after it is set start the reflection
 * animation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Interfaces;
using Luminar;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using Prism.Events;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Events.UIEvents;
using Luminar5.UI.ViewModels.RightPanel.Library;

namespace Luminar5.UI.ViewModels.RightPanel.Extension
{
	public class PhotoRestorationToolViewModel : BaseExtensionToolViewModel
	{
		private const string Name = "Restoration";

		private readonly IDAMSettings _settings;

		#region Properties

		public PhotoRestorationViewModel PhotoRestorationViewModel { get; }

		public override string IconPath => "pack://application:,,,/LuminarAI.UI;component/Resources/" + "photoRestorationNew.png";
		public override string ShadowColor => "#D7D7D7";

        /// <summary>
        /// Reads through to the inner model and gives false when that model is missing, so bindings
        /// never receive null.
        /// </summary>
        public bool IsDiscovered => PhotoRestorationViewModel?.IsDiscovered ?? false;

		#endregion

		public PhotoRestorationToolViewModel(
			IPreviewGetter previewGetter,
			PhotoRestorationModel photoRestorationModel,
			GalleryManager galleryManager,
			ICommonSettings commonSettings,
			IEventAggregator eventAggregator,
			MainContainer mainContainer,
			IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
			IExtensionsManager extensionsManager,
			IDAMSettings settings,
			IFreemiumFeatureHelper freemiumFeatureHelper,
			IPathsProvider pathsProvider,
			IApplicationInfo applicationInfo,
			IDescriptionInfoProvider descriptionInfoProvider)
			: base(commonSettings, mainContainer, pathsProvider, applicationInfo, descriptionInfoProvider)
		{
			// These base fields tell the base class which extension this panel represents.
			_extensionName = Name;
			_extensionType = ExtensionType.photoRestoration;

			_settings = settings;
			PhotoRestorationViewModel = new PhotoRestorationViewModel(previewGetter, photoRestorationModel,
				galleryManager, mainContainer, eventAggregator, featuresDiscoverabilityHelper, extensionsManager,
                freemiumFeatureHelper);
			// This subscription lets the panel refresh IsDiscovered after each successful
			// restoration.
			PhotoRestorationViewModel.PhotoRestorationExecuted += OnPhotoRestorationExecuted;
		}

		public override void OnDropCommand(DragEventArgs e)
		{
			// Only drops that carry library image models are acted on, and any other drop is
			// ignored.
			if (e.Data.GetData(typeof(IEnumerable<IDAMImageModel>)) is IEnumerable<IDAMImageModel> mediaItems)
			{
				var addingError = PhotoRestorationViewModel.AddItems();
				// AddItems returns an empty string on success. Any other string is a validation
				// error, so the handler publishes DropError, shows the message and does not expand
				// the panel.
				if (!string.IsNullOrEmpty(addingError))
				{
					EventContainer.EventInstance.EventAggregator.GetEvent<DropError>().Publish();
					PhotoRestorationViewModel.ShowError(addingError);

					return;
				}

				// The panel expands only after a successful add, so it stays closed when nothing
				// was accepted.
				ExpandStartedCommand?.Execute();
			}
		}

		protected override void OnExpandStartedCommand()
		{
			base.OnExpandStartedCommand();

			// The flag is cleared right after use, so the reflection animation plays on one expand
			// only, until the settings set the flag again.
			if (_settings.IsUpscaleAnimationNeeded)
			{
				SetIsReflecting(true);
				_settings.IsUpscaleAnimationNeeded = false;
			}
		}

		private void OnPhotoRestorationExecuted(object sender, EventArgs e)
		{
			RaisePropertyChanged(nameof(IsDiscovered));
		}

		public override void SetIsReflecting(bool isReflecting)
		{
			base.SetIsReflecting(isReflecting);

			// Copies the state onto the inner model so that its view animates together with this
			// tool.
			PhotoRestorationViewModel.IsReflecting = isReflecting;
		}

		public override void UpdateIsDiscovered()
		{
			PhotoRestorationViewModel.UpdateIsDiscovered();
		}

		public override void SetIsDiscovered()
		{
			PhotoRestorationViewModel.SetIsDiscovered();
            // IsDiscovered reads through to the inner model, so the change has to be announced
            // here for bindings on this class to update.
            RaisePropertyChanged(nameof(IsDiscovered));
		}
	}
}
