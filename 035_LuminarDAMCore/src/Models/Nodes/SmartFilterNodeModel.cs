using System.Collections.Generic;
using System.Threading.Tasks;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;

namespace Luminar.DAM.Core.Models.Nodes
{
    /// <summary>
    /// A smart filter of a container: the catalogue's filter node, bound to the container whose
    /// images it shows.
    /// </summary>
    public class SmartFilterNodeModel : SmartFilterModel
    {
        public SmartFilterNodeModel(DefaultSmartFiltersEnum type, CatalogNodeModel parent, INodeManager nodeManager, DBSmartFilterWrapper dbSmartFilter,
            DBImageSelectWrapper selectQuery, ContainerEventManager containerEventManager)
            : base(type, parent, nodeManager, dbSmartFilter, selectQuery)
        {
            ContainerEventManager = containerEventManager;
        }

        public bool IsLuminarMobile => SmartFilterType == DefaultSmartFiltersEnum.LuminarMobile;

        protected override bool IsTrashNode => IsTrash;

        /// <summary>
        /// A filter's images are those its query selects: one is added or removed as its attributes
        /// change.
        /// </summary>
        protected override bool CanAddImage(IDAMImageModel imageModel)
        {
            return IsTrash ? imageModel != null && !imageModel.IsRemoved && imageModel.IsTrashed : base.CanAddImage(imageModel);
        }

        /// <summary>
        /// Images dropped on the trash are moved to the trash, as its command moves them; a drop on
        /// another shortcut does nothing.
        /// </summary>
        public override Task BindImagesToNodeAsync(List<IDAMImageModel> images)
        {
            return IsTrash ? ContainerEventManager.LuminarContainer.ImagesManager.SetImagesTrashedAttribute(images, true, true) : Task.CompletedTask;
        }
    }
}
