using System;
using System.Linq;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;

namespace Luminar.DAM.Core.Models.Nodes
{
    /// <summary>
    /// The shortcuts: the smart filters (all photos, the trash and the others) shown at the top of
    /// the catalogue tree.
    /// </summary>
    public class RootFavoritesNodeModel : CatalogNodeModel
    {
        public RootFavoritesNodeModel(INodeManager nodeManager, ContainerEventManager containerEventManager)
            : base(null, nodeManager, containerEventManager)
        {
            _name = "Shortcuts";
        }

        /// <summary>
        /// A node left the shortcuts.
        /// </summary>
        public event Action<CatalogNodeModel> ShortcutRemoved;

        protected override bool ShowChildImages => false;

        public SmartFilterNodeModel GetSmartFilter(DefaultSmartFiltersEnum type)
        {
            return Children.OfType<SmartFilterNodeModel>().FirstOrDefault(x => x.SmartFilterType == type);
        }

        public void RemoveShortcut(CatalogNodeModel node)
        {
            RemoveChild(node);
            ShortcutRemoved?.Invoke(node);
        }

        public override bool GetIsDropAllowed()
        {
            return false;
        }
    }
}
