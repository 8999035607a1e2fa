using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;

namespace Luminar.DAM.Core.Models.Nodes
{
    /// <summary>
    /// An album: images chosen from the catalogue and kept in it, and the albums in it. The root of
    /// the albums has no record of its own.
    /// </summary>
    public class CollectionNodeModel : CatalogNodeModel
    {
        private const string NewAlbumName = "Album";

        private readonly IDBManager _dbManager;

        public CollectionNodeModel(DBFilterWrapper dbFilter, CatalogNodeModel parent, INodeManager nodeManager, IDBManager dbManager,
            ContainerEventManager containerEventManager)
            : base(parent, nodeManager, containerEventManager)
        {
            DBFilter = dbFilter;
            _dbManager = dbManager;
            _name = dbFilter?.Name ?? "Albums";
            Order = dbFilter?.Order ?? 0;
        }

        public DBFilterWrapper DBFilter { get; }

        public override long Id => DBFilter?.Id ?? 0;

        public override NodeTypeEnum NodeType => NodeTypeEnum.Collection;

        /// <summary>
        /// An album shows its own images, not those of the albums in it.
        /// </summary>
        protected override bool ShowChildImages => false;

        public override bool GetIsDropAllowed()
        {
            return DBFilter != null;
        }

        /// <summary>
        /// A new album in this one (or among the first albums, for the root), named apart from its
        /// siblings.
        /// </summary>
        public override void CreateChildNode()
        {
            CreateChildCollection(NewAlbumName);
        }

        public CollectionNodeModel CreateChildCollection(string name)
        {
            string uniqueName = UniqueNamingHelper.GetUniqueName(name, Children.Select(x => x.Name));
            CollectionNodeModel collection = new CollectionNodeModel(_dbManager.CreateCollection(uniqueName, Id), this, NodeManager, _dbManager, ContainerEventManager);
            AddChild(collection);
            return collection;
        }

        /// <summary>
        /// The images join the album, in the catalogue too.
        /// </summary>
        public override async Task BindImagesToNodeAsync(List<IDAMImageModel> images)
        {
            if (DBFilter == null)
            {
                return;
            }
            IReadOnlyCollection<IDAMImageModel> added = AddChildImageModels(images);
            if (added.Count > 0)
            {
                await _dbManager.AddImagesToCollectionAsync(DBFilter.Id, added.Select(x => x.Id)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The images leave the album; they stay in the catalogue.
        /// </summary>
        public override void UnbindImagesFromNode(List<IDAMImageModel> images)
        {
            if (DBFilter == null)
            {
                return;
            }
            RemoveImagesFromNode(images);
            _dbManager.RemoveImagesFromCollection(DBFilter.Id, images.Select(x => x.Id));
        }

        public override void Remove(bool refreshImagesCount)
        {
            if (DBFilter != null)
            {
                _dbManager.RemoveCollection(DBFilter.Id);
            }
            base.Remove(refreshImagesCount);
        }

        protected override Task<bool> CreateRenameTask(string newName)
        {
            if (DBFilter == null)
            {
                return Task.FromResult(false);
            }
            _dbManager.RenameCollection(DBFilter.Id, newName);
            _name = newName;
            return Task.FromResult(true);
        }
    }
}
