/*
 * Maintains the breadcrumb trail for the top toolbar and handles navigation from it. Prism events
 * for image selection, folder selection and module navigation are delivered on the UI thread. They
 * rebuild the trail and refresh the cached gallery and edit-mode flags, and the new list reaches
 * LocationsListChanged through the dispatcher. Navigation requests switch to the gallery view
 * before changing the current node in NodeManager. While in the gallery, NavigateToParentLocation
 * uses the remembered parent folder. Consumers attach the two public delegates and query
 * GetCanNavigateToParentLocation when CanNavigateToParentLocationChanged fires.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.TopToolBar.DataModels;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using IDispatcher = Common.Infrastructure.ApplicationEnvironment.IDispatcher;

namespace Luminar.DAM.TopToolBar.Models
{
    internal class CurrentLocationModel
    {
        private readonly IDispatcher _dispatcher;
        private readonly IEventAggregator _eventAggregator;
        private readonly NodeManager _nodeManager;
        private readonly DAMLoader _loader;

        /// <summary>
        /// Last image reported by SelectedImageModelChanged; outside the gallery its file name
        /// heads the trail, and comparing against it suppresses duplicate rebuilds.
        /// </summary>
        private IDAMImageModel _lastSelectedImageModel;
        /// <summary>
        /// Parent of the folder last navigated to or selected; null after navigating to All Photos
        /// or to a root node.
        /// </summary>
        private CatalogNodeModel _parentNodeModel;

        /// <summary>
        /// Both flags are cached from the current module at construction and on every module
        /// navigation, so they reflect the last navigation event rather than a live query.
        /// </summary>
        private bool _isInGalleryMode;
        private bool _isImageEditMode;

        /// <summary>
        /// Receives the trail ordered from the innermost entry outward: image name, then the
        /// folders above it up from the current one, then All Photos.
        /// </summary>
        public Action<IReadOnlyList<LocationDataModel>> LocationsListChanged;
        public Action CanNavigateToParentLocationChanged;

        public CurrentLocationModel(IDispatcher dispatcher, NodeManager nodeManager, DAMLoader loader)
        {
            _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            _nodeManager = nodeManager ?? throw new ArgumentNullException(nameof(nodeManager));
            _loader = loader ?? throw new ArgumentNullException(nameof(loader));

            _eventAggregator = EventContainer.EventInstance.EventAggregator;

            Init();
        }

        /// <summary>
        /// Only entries with IsFolder set trigger navigation; null and any other entries are
        /// ignored.
        /// </summary>
        public void SetLocation(LocationDataModel locationModel)
        {
            if (locationModel == null)
            {
                return;
            }

            if (locationModel.IsFolder)
            {
                NavigateToFolder(locationModel.NodeModel);
            }
        }

        /// <summary>
        /// In the gallery this moves up one level using the remembered parent; elsewhere, such as
        /// from an image view, it returns to the gallery on the current node itself. A null target
        /// lands on All Photos, and the trail is then rebuilt here as well.
        /// </summary>
        public void NavigateToParentLocation()
        {
            var parentNode = _isInGalleryMode ? _parentNodeModel : _nodeManager.CurrentNode;

            NavigateToFolder(parentNode);
            UpdateLocationsList();
        }

        /// <summary>
        /// In the gallery, moving up is refused only when All Photos is already current; outside
        /// it, it is refused in the views listed in GetIsImageEditMode.
        /// </summary>
        public bool GetCanNavigateToParentLocation()
        {
            if (_isInGalleryMode)
            {
                return !_nodeManager.NodeNavigator.IsAllPhotosSelected;
            }

            return !_isImageEditMode;
        }

        private void Init()
        {
            _isInGalleryMode = IsInGalleryMode();

            // A null event payload passes a null image, which removes the image-name entry from
            // the trail on the next rebuild.
            _eventAggregator.GetEvent<SelectedImageModelChanged>().Subscribe(x => OnSelectedImageModelChanged(x?.SelectedModel), ThreadOption.UIThread);
            _eventAggregator.GetEvent<SelectedNodeModelChanged>().Subscribe(OnSelectedFolderModelChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigatedToModule, ThreadOption.UIThread);
        }

        /// <summary>
        /// The view is switched to the gallery first, then the node is set. A null or root node
        /// maps to All Photos with no remembered parent.
        /// </summary>
        private void NavigateToFolder(CatalogNodeModel nodeModel)
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.GalleryView);

            if (nodeModel != null && !nodeModel.IsRootNode)
            {
                _nodeManager.NodeNavigator.SetCurrentNode(nodeModel);
                _parentNodeModel = nodeModel.Parent;
                return;
            }

            _nodeManager.NodeNavigator.SetAllPhotosAsCurrentNode();
            _parentNodeModel = null;
        }

        /// <summary>
        /// Reference comparison skips the rebuild when the same image is reported again.
        /// </summary>
        private void OnSelectedImageModelChanged(IDAMImageModel imageModel)
        {
            if (_lastSelectedImageModel != imageModel)
            {
                _lastSelectedImageModel = imageModel;
                UpdateLocationsList();
            }
        }

        private void OnSelectedFolderModelChanged(CatalogNodeModel nodeModel)
        {
            UpdateParentLocation(nodeModel);
            UpdateLocationsList();
        }

        /// <summary>
        /// The view argument is unused; both flags are re-read from NavigationManager before
        /// notifying and rebuilding, so the rebuilt trail sees the new gallery state.
        /// </summary>
        private void OnNavigatedToModule(NavigationToViewEnum currentView)
        {
            _isInGalleryMode = IsInGalleryMode();
            _isImageEditMode = GetIsImageEditMode();

            RaiseCanNavigateToParentLocationChanged();
            UpdateLocationsList();
        }

        private void UpdateLocationsList()
        {
            var imageModel = _lastSelectedImageModel;
            var list = new List<LocationDataModel>();

            // The selected image's file name heads the trail only outside the gallery.
            if (!_isInGalleryMode && imageModel != null)
            {
                var name = Path.GetFileName(imageModel.GetPath().PathToFile);
                list.Add(new LocationDataModel(name));
            }

            var nodeModel = _nodeManager.CurrentNode;
            var parentNodeModel = nodeModel?.Parent;

            // Walks up while a parent exists, adding each node but stopping before the topmost
            // one. With current C under B under root A, this adds C and then B, leaving nodeModel
            // at A.
            while (parentNodeModel != null)
            {
                list.Add(new LocationDataModel(nodeModel.Name, nodeModel));

                nodeModel = parentNodeModel;
                parentNodeModel = nodeModel.Parent;
            }

            // The topmost node is replaced by a translated All Photos entry with no node, unless
            // it is a smart filter. With no current node at all, the trail holds at most the image
            // name.
            if (nodeModel != null && !(nodeModel is SmartFilterModel))
            {
                list.Add(new LocationDataModel("All Photos".Translate(), null));
            }

            RaiseLocationsListChanged(list);
        }

        private void UpdateParentLocation(CatalogNodeModel folderModel)
        {
            _parentNodeModel = folderModel?.Parent;
            RaiseCanNavigateToParentLocationChanged();
        }

        private void RaiseLocationsListChanged(List<LocationDataModel> list)
        {
            // Delivered through the dispatcher, whereas the can-navigate notification below is
            // invoked directly on the calling thread.
            _dispatcher.Invoke(() => { LocationsListChanged?.Invoke(list); });
        }

        private void RaiseCanNavigateToParentLocationChanged()
        {
            CanNavigateToParentLocationChanged?.Invoke();
        }

        /// <summary>
        /// Views in which parent navigation is refused; this list is wider than the four edit views
        /// ImportModel uses to disable its menu.
        /// </summary>
        private bool GetIsImageEditMode()
        {
            var currentView = NavigationManager.Instance.GetCurrentModule();

            return (currentView == NavigationToViewEnum.EraserEditView ||
                    currentView == NavigationToViewEnum.ErasingEditingView ||
                    currentView == NavigationToViewEnum.PortraitEditingView ||
                    currentView == NavigationToViewEnum.PortraitRelightEditView ||
                    currentView == NavigationToViewEnum.SuspendingNodeLinkView ||
                    currentView == NavigationToViewEnum.ExtensionsNodeWidgetView ||
                    currentView == NavigationToViewEnum.WaitingView);
        }

        private static bool IsInGalleryMode()
        {
            return NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.GalleryView);
        }
    }
}
