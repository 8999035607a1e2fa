/*
 * A smart filter node with no members of its own, so all its behaviour comes from
 * SmartFilterNodeModel.
 */
using DBCoreWinWrapper;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;

namespace Luminar.DAM.Core.Models.Nodes
{
    /// <summary>
    /// The smart filter that shows every photo of the catalogue.
    /// </summary>
    public class AllPhotosNodeModel : SmartFilterNodeModel
    {
        /// <summary>
        /// Each argument, the select query included, goes to the base unchanged; this type keeps no
        /// state.
        /// </summary>
        public AllPhotosNodeModel(DefaultSmartFiltersEnum type, CatalogNodeModel parent, INodeManager nodeManager, DBSmartFilterWrapper dbSmartFilter,
            DBImageSelectWrapper selectQuery, ContainerEventManager containerEventManager)
            : base(type, parent, nodeManager, dbSmartFilter, selectQuery, containerEventManager)
        {
        }
    }
}
