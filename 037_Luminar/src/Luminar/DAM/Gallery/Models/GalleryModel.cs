/*
 * Keeps the gallery's view models in step with the catalog: a dictionary maps each image model to
 * one GalleryImageViewModel. Prism events fill and prune it when images are added or removed, and
 * it is also updated on item height, monitor color profile and raw/jpg display option changes.
 * After a change it raises its own events for the view layer, but ImagesUpdated fires only after
 * the gallery manager has signalled that it is ready for image loading. All view models share one
 * priority task provider, which the constructor registers with the task manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Gallery.Interfaces;
using Common.Core.Cache;
using Common.Core.Infrastructure.Extensions;
using Common.Core.Interfaces;
using Common.Core.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.Navigation;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Gallery.Helpers;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Gallery.VIewModels;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Core.Settings;
using Prism.Events;

namespace Luminar.DAM.Gallery.Models
{
    internal class GalleryModel
    {
        #region Events

        public event Action ImagesUpdated;
        public event Action ImagesRemoved;
        public event Action<PreferredItemHeightEnum> PreferredItemHeightChanged;

        #endregion Events

        #region Private fields

        private readonly GalleryManager _galleryManager;
        private readonly DAMLoader _loader;
        private readonly IContextMenuItemsFactory _menuItemsFactory;
        private readonly INodeManager _nodeManager;
        private readonly IPreviewManager _previewManager;
        private readonly ITaskManager _taskManager;
        private readonly IDAMCommandMediatorContainer _commandMediatorContainer;
        
        private readonly IRawJpgPairManager _rawJpgPairManager;
        
        /// <summary>
        /// Holds one view model per image model. Re-adding a model that is already present keeps
        /// its existing view model, unless an Add-mode update has cleared the dictionary first.
        /// </summary>
        private readonly Dictionary<IDAMImageModel, GalleryImageViewModel> _images;
        private readonly PriorityQueuedTaskProvider _priorityTaskProvider;
        private readonly IGalleryImageViewModelUIBehavior _galleryImageViewModelUIBehavior;
        private IEventAggregator _eventAggregator;
        
        /// <summary>
        /// Stays false until ReadyForImagesLoading fires. Before then, images are still collected
        /// into _images but ImagesUpdated is held back. Nothing here sets it back to false.
        /// </summary>
        private bool _canUpdateImages;
        
        #endregion Private fields

        #region Constructor

        public GalleryModel(GalleryManager galleryManager,
            DAMLoader loader,
            IContextMenuItemsFactory menuItemsFactory,
            INodeManager nodeManager,
            IPreviewManager previewManager,
            ITaskManager taskManager,
            IRawJpgPairManager rawJpgPairManager,
            IGalleryImageViewModelUIBehavior galleryImageViewModelUIBehavior,
            IDAMSettings damSettings,
            IEventMediatorContainer mediatorContainer,IEventAggregator eventAggregator)
        {
            _galleryManager = galleryManager.OrThrowIfNull(nameof(galleryManager));
            _loader = loader.OrThrowIfNull(nameof(loader));
            _menuItemsFactory = menuItemsFactory.OrThrowIfNull(nameof(menuItemsFactory));
            _nodeManager = nodeManager.OrThrowIfNull(nameof(nodeManager));
            _previewManager = previewManager.OrThrowIfNull(nameof(previewManager));
            _taskManager = taskManager.OrThrowIfNull(nameof(taskManager));
            _rawJpgPairManager = rawJpgPairManager.OrThrowIfNull(nameof(rawJpgPairManager));
            _galleryImageViewModelUIBehavior=galleryImageViewModelUIBehavior.OrThrowIfNull(nameof(galleryImageViewModelUIBehavior));
            _commandMediatorContainer = Common.Infrastructure.Mediators.CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
            _images = new Dictionary<IDAMImageModel, GalleryImageViewModel>();
            _eventAggregator = eventAggregator;
            // The provider gets one sub-level per SubPriorityEnum value. It is registered with
            // PreviewQueueThreadsCount as its thread limit, at normal thread priority and Level5.
            int subPriorityItemsCount = Common.Infrastructure.Common.EnumHelper<SubPriorityEnum>.GetValues().Count();
            _priorityTaskProvider = new PriorityQueuedTaskProvider(subPriorityItemsCount);
            int taskProviderMaxThreadsCount = damSettings.PreviewQueueThreadsCount;
            _taskManager.RegisterTaskProvider(_priorityTaskProvider, taskProviderMaxThreadsCount, System.Threading.ThreadPriority.Normal, PriorityEnum.Level5);

            // Init subscribes the handlers, so it runs last, after every field they use has been
            // assigned.
            Init(mediatorContainer);
        }
        #endregion Constructor

        #region Public methods

        public void SelectImage(IDAMImageModel modelDamModel, Common.Core.Images.Base.IPreviewImage previewImage)
        {
            _galleryManager.SelectImage(modelDamModel, previewImage, false);
        }

        /// <summary>
        /// Returns a new list, so callers can enumerate it while later events add or remove entries
        /// in _images.
        /// </summary>
        public List<GalleryImageViewModel> GetSortedImages()
        {
            return _images.Values.ToList();
        }

        public List<IDAMImageModel> GetSelectedImageModels()
        {
            var selectedModels = _galleryManager.GetMultiselectedImageModels();
            
            // The gallery manager's multi-selection is passed through the raw/jpg pair manager,
            // and that manager's result is returned instead of the plain selection.
            var resultModels = _rawJpgPairManager.GetMultiSelectedWithAllPairs(selectedModels);
            
            return resultModels;
        }

        public IDAMImageModel GetSelectedImageModel()
        {
            return _galleryManager.CurrentSelectedModel;
        }

        public void SetRawPairFilterOption(RawJpgPairDisplayOptions rawJpgPairDisplayOption)
        {            
            // Does nothing when there is no current node.
            _nodeManager.CurrentNode?.SetRawJpgFilterSettings(rawJpgPairDisplayOption);
        }
        
        #region Begin/End load
        
        /// <summary>
        /// Outside plugin mode, any running load of the loader is cancelled on entering. The top
        /// toolbar zoom is enabled in both modes.
        /// </summary>
        public void NavigateTo()
        {
            if (!Common.Plugin.PluginHelper.Instance.IsPluginMode)
            {
                _loader.CancelLoad();
            }
            
            _eventAggregator.GetEvent<TopToolbarEnabledEvents.ZoomEnabled>().Publish(true);
        }

        public void NavigateFrom()
        {
        }

        #endregion
        #endregion Public methods

        #region Private methods
        
        #region Init
        
        private void Init(IEventMediatorContainer mediatorContainer)
        {
            _galleryManager.ReadyForImagesLoading += OnReadyForImagesLoading;
            // ThreadOption.UIThread makes Prism run these handlers on the UI thread, whichever
            // thread publishes.
            _eventAggregator.GetEvent<GalleryImagesAdded>().Subscribe(OnGalleryImagesUpdated, Prism.Events.ThreadOption.UIThread);
            _eventAggregator.GetEvent<GalleryImagesRemoved>().Subscribe(OnGalleryImagesRemoved, Prism.Events.ThreadOption.UIThread);
            _eventAggregator.GetEvent<PreferredItemHeightChanged>().Subscribe(OnPreferredItemHeightChanged, Prism.Events.ThreadOption.UIThread);
            _eventAggregator.GetEvent<Common.Infrastructure.Events.SystemEvents.MonitorColorProfileChanged>().Subscribe(OnMonitorColorProfileChanged, Prism.Events.ThreadOption.UIThread);
            
            var galleryEvents = mediatorContainer.GetEvents<RawJpgPairEventsGroup>();
            
            // The returned subscription is kept in a field. This handler is subscribed without a
            // thread option.
            _rawJpgPairDisplayOptionChangedSubscription = galleryEvents.RawJpgPairDisplayOptionChanged.Subscribe(OnRawJpgPairDisplayOptionChanged);
        }

        #endregion Init
        
        private void OnReadyForImagesLoading()
        {
            _canUpdateImages = true;
            UpdateImages();
        }

        private void OnPreferredItemHeightChanged(PreferredItemHeightEnum itemHeight)
        {
            _galleryManager.SetPreferredItemHeight(itemHeight);
            PreferredItemHeightChanged?.Invoke(itemHeight);
        }

        /// <summary>
        /// Order matters: the gallery manager is told first, an Add-mode update then drops all
        /// existing view models, and view models are created for images not yet present. Navigation
        /// and ImagesUpdated follow, and the edit-mode switch comes last. For example, with A and B
        /// shown, an Add of B and C leaves fresh view models for B and C only, while a non-Add
        /// update keeps A and B and adds C. An OperationCanceledException skips the remaining steps
        /// silently.
        /// </summary>
        private void OnGalleryImagesUpdated(ImagesUpdatedArgs updateArgs)
        {
            try
            {
                _galleryManager.GalleryImagesUpdated(updateArgs);
                
                CleanDependencies(updateArgs);

                var imagesList = updateArgs.ChildImages.ToList();
                
                if (imagesList.HasItems())
                {
                    foreach (var childImage in imagesList)
                    {
                        if (!_images.ContainsKey(childImage))
                        {
                            _images.Add(childImage, CreateImageViewModel(childImage));
                        }
                    }
                }

                TryNavigateToGallery(updateArgs);
                UpdateImages();
                if (updateArgs.NeedSwitchToEditMode)
                {
                    _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Publish(NavigationToViewRightPanelEnum.EditMode);
                }
            }
            catch (OperationCanceledException)
            {

            }
        }

        /// <summary>
        /// Returns without notifying the gallery manager when either the removed set or the gallery
        /// is empty. Each removed view model is disposed. ImagesRemoved is raised only if at least
        /// one image was actually removed, and emptying the gallery also navigates to the Gallery
        /// module.
        /// </summary>
        private void OnGalleryImagesRemoved(IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            if (!imageModels.HasItems() || !_images.HasItems())
            {
                return;
            }
            
            ImagesUpdatedArgs updateArgs = new ImagesUpdatedArgs(imageModels, ImagesUpdateModeEnum.Remove);
            _galleryManager.GalleryImagesUpdated(updateArgs);
            var result = false;
            foreach (var child in imageModels)
            {
                if (_images.TryGetValue(child, out GalleryImageViewModel vm))
                {
                    // The |= keeps result true once any removal succeeds, so later models that are
                    // not in the gallery cannot reset it.
                    result |= _images.Remove(child);
                    vm?.Dispose();
                }
            }

            if (result)
            {
                if (!_images.HasItems())
                {
                    NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Gallery);
                }
                ImagesRemoved?.Invoke();                
            }
        }

        /// <summary>
        /// Only Add mode rebuilds the whole set, so only then is the preview queue cleared and the
        /// old view models disposed.
        /// </summary>
        private void CleanDependencies(ImagesUpdatedArgs updateArgs)
        {
            if (updateArgs.UpdateMode == ImagesUpdateModeEnum.Add)
            {
                _galleryManager.ClearImagesPreviewsQueue();
                CleanViewModelDependencies();
            }
        }

        /// <summary>
        /// Each view model is disposed before the dictionary is cleared, so none leaves _images
        /// undisposed.
        /// </summary>
        private void CleanViewModelDependencies()
        {
            foreach (var image in _images.Values)
            {
                image.Dispose();
            }

            _images.Clear();
        }

        private void TryNavigateToGallery(ImagesUpdatedArgs updateArgs)
        {
            if (updateArgs.NeedNavigateToGallery)
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Gallery);
            }
        }

        private void UpdateImages()
        {            
            if (_canUpdateImages)
            {
                ImagesUpdated?.Invoke();
            }
        }

        /// <summary>
        /// Every view model gets the same managers and the single _priorityTaskProvider created in
        /// the constructor.
        /// </summary>
        private GalleryImageViewModel CreateImageViewModel(IDAMImageModel model)
        {                                    
			return new GalleryImageViewModel(model,
	            _galleryManager,
	            _nodeManager,
	            _previewManager,
	            _priorityTaskProvider,
	            _menuItemsFactory,
	            _galleryImageViewModelUIBehavior, 
	            _commandMediatorContainer, 
	            _rawJpgPairManager);
        }

        /// <summary>
        /// Passes the option to each view model's attributes. A null attributes view model, or a
        /// change to _images during the loop, throws an exception that is swallowed and ends the
        /// loop, so later view models keep the previous option.
        /// </summary>
        private void OnRawJpgPairDisplayOptionChanged(RawJpgPairDisplayOptions rawJpgPairDisplayOptions)
        {            
            try
            {
                foreach (var imageViewModel in _images.Values)
                {
                    imageViewModel.AttributesViewModel
                        .RawJpgPairDisplayOptionChanged(
                            rawJpgPairDisplayOptions);
                }
            }
            catch (NullReferenceException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }
        
        #region OnMonitorColorProfileChanged

        /// <summary>
        /// Only visible view models refresh their color context; hidden ones are skipped.
        /// Exceptions are handled the same way as in OnRawJpgPairDisplayOptionChanged.
        /// </summary>
        private void OnMonitorColorProfileChanged(MonitorColorProfileChangedEventArgs args)
        {
            try
            {
                foreach (var galleryImageViewModel in _images.Values.Where(x => x.IsVisible))
                {
                    galleryImageViewModel.UpdateColorContextAsync();
                }
            }
            catch (NullReferenceException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }

        #endregion

        #endregion Private methods

        #region Dispose

        /// <summary>
        /// Holds the token returned by the mediator subscription made in Init.
        /// </summary>
        private IEventSubscription _rawJpgPairDisplayOptionChangedSubscription;
        #endregion
    }
}
