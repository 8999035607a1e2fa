/*
 * Drives the restoration panel for one image at a time. AddItems validates the new image and loads
 * it as the only item. The user picks a RestorationTask, which is pushed into
 * PhotoRestorationModel. ApplyExtensionCommandExecute checks freemium attempts and lost files,
 * then runs the model on a background task. OperationInProgress and IsApplying gate the commands,
 * and the Apply and Remove All commands are re-queried whenever those flags change. Results leave
 * through the PhotoRestorationExecuted and PhotoRestorationCancel events and the ShowFeedback
 * aggregator event. Navigating to the Develop or SmartEditing panels clears the loaded image.
 */
using Common.Core.Common;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Logics.Special;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Utils;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.ImageProcessing.Primitives;
using Common.Settings.Freemium;
using Common.Web.Models;
using Luminar.DAM.Core.Enums;
using Common.Web.Constants;
using Luminar.DAM.Core.Settings;
using Common.Infrastructure.Logics;
using Luminar5.UI.ViewModels.RightPanel.Library;

namespace Luminar5.UI.ViewModels.RightPanel.Extension
{
    public class PhotoRestorationViewModel : BaseExtensionsViewModel<IExtensionItem>
    {
        #region Fields

        private readonly PhotoRestorationModel _photoRestorationModel;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IEventAggregator _eventAggregator;
        private static string _featureName = "Restoration";

        #endregion

        #region Properties

        public event EventHandler PhotoRestorationExecuted;
        public event EventHandler PhotoRestorationCancel;

        public Action SelectResult => _photoRestorationModel.SelectAddedImage;

        /// <summary>
        /// Returns a new list on every read, in Items order, or an empty list when Items is null.
        /// Callers therefore enumerate a snapshot rather than the live collection.
        /// </summary>
        public List<IExtensionItem> SortedItems => Items == null ? new List<IExtensionItem>() : Items.ToList();
        /// <summary>
        /// Re-announced by OnPhotoRestorationAvailabilityChanged whenever the extensions manager
        /// reports a change.
        /// </summary>
        public override bool IsInstalled => _extensionsManager.IsPhotoRestorationAvailable;
        protected override FreemiumFeatures FreemiumType => FreemiumFeatures.PhotoRestoration;

        private RestorationTask _selectedRestorationTask;

        public RestorationTask SelectedRestorationTask
        {
            get => _selectedRestorationTask;
            set => SetProperty(ref _selectedRestorationTask, value);
        }

        protected override PreviewSizeEnum PreviewSize => PreviewSizeEnum.ExtensionSidePanelPreviewMedium;

        private int _longSide;

        private const int _maxOutputSize = 32000;

        /// <summary>
        /// SetDefaultFactor applies this value at construction and again whenever an image is added
        /// to an empty panel.
        /// </summary>
        const RestorationTask _defaultRestorationTask = RestorationTask.Autodetect;

        #endregion

        #region Commands

        private DelegateCommand _restorationTaskChangedCommand;

        public DelegateCommand RestorationTaskChangedCommand => _restorationTaskChangedCommand ??= new DelegateCommand(RestorationTaskChangedExecute);

        #endregion

        #region Constructor

        public PhotoRestorationViewModel(
            IPreviewGetter previewGetter,
            PhotoRestorationModel photoRestorationModel,
            GalleryManager galleryManager,
            MainContainer mainContainer,
            IEventAggregator eventAggregator,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IExtensionsManager extensionsManager,
            IFreemiumFeatureHelper freemiumFeatureHelper)
            : base(previewGetter, galleryManager, mainContainer, featuresDiscoverabilityHelper, freemiumFeatureHelper)
        {
            _type = DiscoverableFeatures.PhotoRestoration;
            _photoRestorationModel = photoRestorationModel;
            // Allows one image per run. AddItems passes this limit to the path check and replaces
            // the first item instead of appending.
            _maxCount = 1;
            SetDefaultFactor();

            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>()
                .Subscribe(OnNavigationToModuleRightPanelChanged, ThreadOption.UIThread);

            _extensionsManager = extensionsManager;
            _extensionsManager.PhotoRestorationAvailabilityChanged += OnPhotoRestorationAvailabilityChanged;
        }

        #endregion

        protected override bool ApplyExtensionCanExecute()
        {
            // Apply needs at least one item and no running operation. A null Items gives false
            // through the lifted comparison.
            return Items?.Count > 0  && !OperationInProgress;
        }

        protected override async Task ApplyExtensionCommandExecute()
        {
            // Freemium users with zero or fewer remaining attempts get the upgrade prompt, and
            // nothing runs.
            if (_freemiumFeatureHelper.IsFreemium)
            {
                if (_freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType) <= 0)
                {
                    _freemiumFeatureHelper.ShowUpgrade();
                    return;
                }
            }

            if (string.IsNullOrEmpty(SelectedImage))
                return;

            // Missing source files stop the run before any flag is set, so the commands stay
            // enabled and listeners receive PhotoRestorationCancel.
            var error = _photoRestorationModel.GetLostFileError(SortedItems.Select(x => x.ImageModel).ToList());
            if (!string.IsNullOrEmpty(error))
            {
                ShowError(error);
                PhotoRestorationCancel?.Invoke(this, EventArgs.Empty);
                return;
            }

            IsApplying = true;
            OperationInProgress = true;
            // Apply's can-execute check reads OperationInProgress, which has just become true, so
            // Apply and Remove All are re-queried.
            ApplyExtension.RaiseCanExecuteChanged();
            RemoveAllImagesCommand.RaiseCanExecuteChanged();

            var referenceItem = GetReferenceItem();

            // The model call runs on a thread-pool task so the UI stays responsive. Its bool
            // result chooses between the success branch and the cancel branch.
            if (await Task.Run(async () =>
                await _photoRestorationModel.MakePhotoRestorationAsync(SortedItems, referenceItem)))
            {
                IsApplying = false;
                SetIsDiscovered();
                PhotoRestorationExecuted?.Invoke(this, EventArgs.Empty);
                // The feedback is tagged with the feature name and with the file name of the
                // gallery's current selection, which can be null.
                _eventAggregator.GetEvent<ShowFeedback>()
                    .Publish((_featureName, _galleryManager.CurrentSelectedModel?.GetFileName()));

                // An attempt is counted only after a successful run, so a failed or cancelled run
                // costs the user nothing.
                if (_freemiumFeatureHelper.IsFreemium)
                    _freemiumFeatureHelper.ChangeAttemptsCount(FreemiumType);
            }
            else
            {
                IsApplying = false;
                PhotoRestorationCancel?.Invoke(this, EventArgs.Empty);
                // Clearing the flag and re-querying the commands re-enables Apply and Remove All
                // so the user can try again.
                OperationInProgress = false;
                ApplyExtension.RaiseCanExecuteChanged();
                RemoveAllImagesCommand.RaiseCanExecuteChanged();
            }
        }

        private IExtensionItem GetReferenceItem()
        {
            var sortedItems = SortedItems;
            IExtensionItem referenceItem = null;

            // Finds the position of the selected name in ImagesNameList and takes the item at the
            // same index, which requires the name list to follow SortedItems order. With names [a,
            // b] and selection b, index 1 gives the second item. An unknown name gives -1 and a
            // null list gives null, and both return null.
            var referenceIndex = ImagesNameList?.IndexOf(SelectedImage);
            if (referenceIndex is >= 0 && referenceIndex < sortedItems.Count)
                referenceItem = sortedItems[(int)referenceIndex];

            return referenceItem;
        }

        public void ShowError(string error) => _photoRestorationModel.ShowError(error);

        public string AddItems()
        {
            var error = string.Empty;

            // A blocked or busy panel returns an empty string. OnDropCommand treats that as
            // success, so the drop is skipped without an error.
            if (!OperationsAllowed || OperationInProgress)
                return error;

            var changedFileNames = new List<string>();
            var extensionItems = Items ?? new ObservableCollection<IExtensionItem>();
            var newImages = TryGetNewImages();

            // Checks the new images against the one-item limit. Any message is returned unchanged
            // for the caller to show.
            error = _photoRestorationModel.GetPathesError(newImages, _maxCount);
            if (!string.IsNullOrEmpty(error))
                return error;

            var firstItem = extensionItems.FirstOrDefault();
            var smartObject = newImages.FirstOrDefault();

            // The loaded item is replaced only when the first new image differs from it by
            // reference. When the panel was empty, the restoration task is first reset to the
            // default.
            if (firstItem != smartObject)
            {
                if (firstItem == null)
                    SetDefaultFactor();

                extensionItems.Remove(firstItem);
                extensionItems.Add(CreateItemViewModel(smartObject));
                changedFileNames.Add(smartObject.DBImage.Guid);

                // The flag is set as soon as the image is loaded, and Apply is re-queried, which
                // leaves Apply disabled until the flag is cleared.
                OperationInProgress = true;
                ApplyExtension.RaiseCanExecuteChanged();

                Analytics.Send(AnalyticsEventsEnum.kdaBeforeUploadForPhotoRestoration, changedFileNames);
                // The reassignment matters when Items was null, because a freshly created
                // collection becomes visible only here.
                Items = extensionItems;

                // Keeps the longer dimension. For example, a 4000 × 3000 image gives 4000.
                _longSide = smartObject.Width > smartObject.Height ? smartObject.Width : smartObject.Height;
            }

            return error;
        }

        protected override List<IDAMImageModel> CheckFiles(IEnumerable<IDAMImageModel> items)
        {
            var result = new List<IDAMImageModel>();
            foreach (var item in items)
            {
                // Every file gets its metadata check and is kept, so nothing is filtered out here.
                CheckImageMetadata(item);
                result.Add(item);
            }

            return result;
        }

        protected override IEnumerable<string> GetImagesNames()
        {
            var names = new List<string>();
            // Each name drops the file extension, one name per item, in SortedItems order.
            SortedItems.ForEach(x => { names.Add(System.IO.Path.GetFileNameWithoutExtension(x.ImagePath)); });

            return names;
        }

        protected override void RemoveAllImagesExecute()
        {
            // Uses the same guard as AddItems, so nothing is removed while an operation is
            // running.
            if (!OperationsAllowed || OperationInProgress)
                return;

            var imagesNames = RemoveImages();
            Analytics.Send(AnalyticsEventsEnum.KdaPhotoRestorationDropAll, imagesNames);
        }

        private IExtensionItem CreateItemViewModel(IDAMImageModel imageModel)
        {
            return new ExtensionItemViewModel
            {
                ImagePath = imageModel.GetImagePath(),
                Preview = GetImagePreview(imageModel),
                ImageModel = imageModel
            };
        }

        private void OnNavigationToModuleRightPanelChanged(NavigationToViewRightPanelEnum rightPanelMode)
        {
            if (!HasItems)
                return;

            // Switching to Develop or SmartEditing clears the panel, while other panel modes keep
            // the image.
            if (rightPanelMode == NavigationToViewRightPanelEnum.Develop ||
                rightPanelMode == NavigationToViewRightPanelEnum.SmartEditing)
                RemoveAllImagesCommand.Execute();
        }

        private void RestorationTaskChangedExecute()
        {
            // Pushing the selection into the model makes the next run use it. The analytics event
            // carries the task's description text.
            _photoRestorationModel.RestorationTask = SelectedRestorationTask;
           Analytics.Send(AnalyticsEventsEnum.PhotoRestorationOption, SelectedRestorationTask.GetDescription());
        }

        private void SetDefaultFactor()
        {
            SelectedRestorationTask = _defaultRestorationTask;
            // Keeps the model's task in step with the bound property, because bindings update only
            // SelectedRestorationTask.
            _photoRestorationModel.RestorationTask = SelectedRestorationTask;
        }

        private void OnPhotoRestorationAvailabilityChanged() => RaisePropertyChanged(nameof(IsInstalled));

        protected override void SettingCommandExecute()
        {
           Analytics.Send(AnalyticsEventsEnum.PhotoRestorationOnExtensionPanelAction);
        }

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
}
