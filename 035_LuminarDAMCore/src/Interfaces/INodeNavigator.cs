using System;
using System.Collections.Generic;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Moves the gallery from one catalogue node to another.
    /// </summary>
    public interface INodeNavigator
    {
        event Action<CatalogNodeModel> CurrentNodeChanged;

        CatalogNodeModel CurrentNode { get; }

        bool IsCurrentNodeTrash { get; }

        bool IsCurrentNodeLostEdits { get; }

        bool IsAllPhotosSelected { get; }

        /// <summary>
        /// Shows the node; the right panel goes back to its main view unless keepPanelMode is set.
        /// </summary>
        void SetCurrentNode(CatalogNodeModel nodeModel, bool keepPanelMode = false);

        void SetAllPhotosAsCurrentNode();

        void SetTutorialAsCurrentNode();

        void SetLuminarMobileAsCurrentNode();

        /// <summary>
        /// Puts images that came from the cloud into the mobile photos' node.
        /// </summary>
        void AddModelsToLuminarMobileNode(List<IDAMImageModel> imageModels);

        /// <summary>
        /// Shows the node kept in the settings, or all photos when it is gone.
        /// </summary>
        void SetCurrentNodeFromSettings();

        /// <summary>
        /// The image of the current node whose file has the name given; null when it has none.
        /// </summary>
        IDAMImageModel TryGetSelectedImageModel(string fileName);

        /// <summary>
        /// Shows the tutorial's images after they came into the catalogue, on its first start.
        /// </summary>
        void UpdateNodeAfterTutorialAdded(bool isCatalogCreatedInCurrentSession);
    }
}
