/*
 * Tracks which catalogue node the gallery shows and switches it, with SetCurrentNode as the single
 * path every switch takes; the other setters only pick a smart filter from the node manager and
 * pass it on. A switch stores the node here and in the storage, saves its extended id in the
 * settings outside plugin mode, raises the local event and the aggregator event, then starts a
 * refresh of the node and asks for metadata updates of its visible images. Init must supply the
 * node manager before smart-filter or saved-node lookups can find anything; until then they yield
 * null, which SetCurrentNode ignores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Core.Storages;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Keeps the node that the gallery shows: a new one is kept in the settings, shown in the
    /// gallery, and its images' metadata read where it is missing.
    /// </summary>
    public class NodeNavigator : INodeNavigator
    {
        private readonly DAMStorage _storage;
        private readonly IPluginHelper _pluginHelper;
        private readonly IImageImportingManager _imageUpdatingManager;
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
        /// <summary>
        /// Set only by Init, not by the constructor, so every use goes through ?. and a lookup made
        /// before Init yields null.
        /// </summary>
        private INodeManager _nodeManager;

        public NodeNavigator(DAMStorage storage, ITaskManager taskManager, IRightPanelNavigationModel rightPanelNavigationModel, IPluginHelper pluginHelper,
            IImageImportingManager imageUpdatingManager)
        {
            _storage = storage;
            _pluginHelper = pluginHelper;
            _imageUpdatingManager = imageUpdatingManager;
            _rightPanelNavigationModel = rightPanelNavigationModel;
        }

        public event Action<CatalogNodeModel> CurrentNodeChanged;

        public CatalogNodeModel CurrentNode { get; private set; }

        /// <summary>
        /// The == true turns the lifted null of a node that is not a smart filter into false; the
        /// enum comparisons below give false for such nodes the same way.
        /// </summary>
        public bool IsCurrentNodeTrash => (CurrentNode as SmartFilterModel)?.IsTrash == true;

        public bool IsCurrentNodeLostEdits => (CurrentNode as SmartFilterModel)?.SmartFilterType == DefaultSmartFiltersEnum.LostEdits;

        public bool IsCurrentNodeLuminarMobile => (CurrentNode as SmartFilterModel)?.SmartFilterType == DefaultSmartFiltersEnum.LuminarMobile;

        public bool IsCurrentNodeTutorial => (CurrentNode as SmartFilterModel)?.SmartFilterType == DefaultSmartFiltersEnum.Tutorial;

        public bool IsAllPhotosSelected => (CurrentNode as SmartFilterModel)?.SmartFilterType == DefaultSmartFiltersEnum.AllPhotos;

        /// <summary>
        /// The node manager whose nodes this navigator shows.
        /// </summary>
        public void Init(INodeManager nodeManager)
        {
            _nodeManager = nodeManager;
        }

        public void SetCurrentNode(CatalogNodeModel nodeModel, bool keepPanelMode = false)
        {
            // A null node, such as a smart filter the node manager lacks, or the same instance
            // again, is a no-op, so no events fire and no refresh or metadata pass repeats;
            // equality is by reference, so a distinct but equal model still switches.
            if (nodeModel == null || ReferenceEquals(nodeModel, CurrentNode))
            {
                return;
            }
            // Callers that switch nodes without leaving the right panel's current view pass
            // keepPanelMode; otherwise the panel returns to its main view.
            if (!keepPanelMode)
            {
                _rightPanelNavigationModel?.SetView(NavigationToViewRightPanelEnum.MainView);
            }
            CurrentNode = nodeModel;
            _storage.CurrentNode = nodeModel;
            // In plugin mode the choice is not saved, so SetCurrentNodeFromSettings on a later
            // start does not see nodes picked there.
            if (!_pluginHelper.IsPluginMode && SettingsProvider.DAMSettings != null)
            {
                SettingsProvider.DAMSettings.SelectedNodeId = nodeModel.ExtendedId;
            }
            // Both events fire after CurrentNode and the storage hold the new node, so handlers
            // that read either see it.
            CurrentNodeChanged?.Invoke(nodeModel);
            EventContainer.EventInstance.EventAggregator.GetEvent<SelectedNodeModelChanged>().Publish(nodeModel);
            // The refresh is started without awaiting it, so the metadata pass below runs at once
            // on the images visible now.
            nodeModel.RefreshCurrentNodeAsync();
            _imageUpdatingManager?.UpdateImagesMetadataIfNeeded(nodeModel.GetAllVisibleNodeImages().ToList());
        }

        public void SetAllPhotosAsCurrentNode()
        {
            SetCurrentNode(_nodeManager?.GetSmartFilterModel(DefaultSmartFiltersEnum.AllPhotos));
        }

        public void SetTutorialAsCurrentNode()
        {
            SetCurrentNode(_nodeManager?.GetSmartFilterModel(DefaultSmartFiltersEnum.Tutorial));
        }

        public void SetLuminarMobileAsCurrentNode()
        {
            SetCurrentNode(_nodeManager?.GetSmartFilterModel(DefaultSmartFiltersEnum.LuminarMobile));
        }

        /// <summary>
        /// Adds the images to the filter without switching to it; nothing happens before Init or
        /// when the node manager has no such filter.
        /// </summary>
        public void AddModelsToLuminarMobileNode(List<IDAMImageModel> imageModels)
        {
            _nodeManager?.GetSmartFilterModel(DefaultSmartFiltersEnum.LuminarMobile)?.AddImagesToFilter(imageModels);
        }

        /// <summary>
        /// Restores the node SetCurrentNode saved, falling back to All Photos when no id is saved,
        /// no tree holds it, or the node is hidden; for example, a saved folder that is now hidden
        /// has IsVisible false, so All Photos is shown.
        /// </summary>
        public virtual void SetCurrentNodeFromSettings()
        {
            string selectedNodeId = SettingsProvider.DAMSettings?.SelectedNodeId;
            CatalogNodeModel node = string.IsNullOrEmpty(selectedNodeId) ? null : FindNode(selectedNodeId);
            if (node != null && node.IsVisible)
            {
                SetCurrentNode(node);
            }
            else
            {
                SetAllPhotosAsCurrentNode();
            }
        }

        public IDAMImageModel TryGetSelectedImageModel(string fileName)
        {
            // Matches the full path, or only the file-name part of fileName, ignoring case; the
            // first visible image that matches wins, so two images of one name in different
            // folders resolve to whichever comes first, and null comes back without a current
            // node.
            return CurrentNode?.GetAllVisibleNodeImages().FirstOrDefault(x => string.Equals(x.GetImagePath(), fileName, StringComparison.OrdinalIgnoreCase)
                                                                           || string.Equals(x.GetFileName(), Path.GetFileName(fileName), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A catalogue made now opens on the tutorial's images; another shows its node again.
        /// </summary>
        public void UpdateNodeAfterTutorialAdded(bool isCatalogCreatedInCurrentSession)
        {
            if (isCatalogCreatedInCurrentSession)
            {
                SetTutorialAsCurrentNode();
            }
            else
            {
                CurrentNode?.RefreshCurrentNodeAsync();
            }
        }

        /// <summary>
        /// Searches favourites, then folders, then collections, skipping any null root, and returns
        /// the first node whose extended id matches.
        /// </summary>
        private CatalogNodeModel FindNode(string extendedId)
        {
            return new CatalogNodeModel[] { _nodeManager?.RootFavorites, _nodeManager?.RootFolder, _nodeManager?.RootCollection }
                .Where(x => x != null)
                .SelectMany(Flatten)
                .FirstOrDefault(x => x.ExtendedId == extendedId);
        }

        private static System.Collections.Generic.IEnumerable<CatalogNodeModel> Flatten(CatalogNodeModel node)
        {
            // Prepend puts each node before its descendants, giving a depth-first walk with
            // parents first; the recursion goes as deep as the tree.
            return node.Children.SelectMany(Flatten).Prepend(node);
        }
    }
}
