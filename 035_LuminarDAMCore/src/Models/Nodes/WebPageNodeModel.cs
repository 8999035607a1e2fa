/*
 * Represents a portfolio album as a catalog page node: it reports the album's name, creation time,
 * id and image count. Image binding, drops, renaming, shortcuts, child creation and cache removal
 * are all turned off, each override doing nothing or returning false. UpdateAlbum replaces the
 * held album and then calls UpdateImagesCount. RemoveAlbum hands deletion to the portfolio manager
 * on a background task that is not awaited. AlbumRemoved fires only when a caller invokes
 * RaiseWebAlbumRemoved.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Common.Web.Cloud.DataModels;
using DBCoreWinWrapper;
using Luminar.DAM.Core;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;


namespace Luminar.DAM.Core.Models.Nodes
{
    public class WebPageNodeModel : CatalogNodeModel, IDisposable
    {
        private readonly PortfolioManager _portfolioManager;
        private PortfolioAlbum _album;
        private bool _disposed;

        public override NodeTypeEnum NodeType => NodeTypeEnum.Page;

        /// <summary>
        /// Id is -1 for every instance, so nodes of this type cannot be told apart by Id; AlbumId
        /// carries the album's identity instead.
        /// </summary>
        public override long Id => -1;

        // Override Name для отдачи имени альбома
        public override string Name => _album?.Name;

        protected override bool ShowChildImages => true;

        public event System.Action AlbumRemoved;

        /// <summary>
        /// With no album set, these fall back to DateTimeOffset.MinValue, an empty string and zero
        /// rather than null.
        /// </summary>
        public DateTimeOffset CreatedAt => _album?.CreateAt ?? DateTimeOffset.MinValue;
        public string AlbumId => _album?.AlbumId ?? string.Empty;
        public int ImagesCount => _album?.ImagesCount ?? 0;
 
        public WebPageNodeModel(PortfolioAlbum album, CatalogNodeModel parent, PortfolioManager portfolioManager, INodeManager nodeManager, ContainerEventManager containerEventManager)
            : base(parent, nodeManager, containerEventManager)
        {
            _album = album;
            _portfolioManager = portfolioManager;
        }

        /// <summary>
        /// Base removal runs first, then RemoveFromCache, which is overridden below to do nothing.
        /// </summary>
        public override void Remove()
        {
           base.Remove();
           RemoveFromCache();
        }

        /// <summary>
        /// The task is discarded, so this returns before deletion finishes and an exception from
        /// DeleteAlbumAsync never reaches the caller.
        /// </summary>
        public void RemoveAlbum()
        {
            _ = Task.Run(async () =>
            {
                await _portfolioManager.DeleteAlbumAsync(_album);
            });
        }

        /// <summary>
        /// The album is swapped before UpdateImagesCount is called, so ImagesCount already reads
        /// from the new album by then.
        /// </summary>
        public void UpdateAlbum(PortfolioAlbum album)
        {
            _album = album;
            UpdateImagesCount();
        }

        // Переопределяем всё, что заведомо управляет кэшем и изображениями
        public override void RemoveFromCache() { }
        public override void UnbindImagesFromNode(List<IDAMImageModel> images) { }
        public override void CreateChildNode() { }
        public override void AddToShortcuts(DBFavoriteAliasWrapper alias) { }
        public override void RemoveFromShortcuts() { }

        public override bool GetIsDropAllowed()
        {
            return false;
        }

        protected override bool CanAddImage(IDAMImageModel imageModel)
        {
            return false;
        }

        /// <summary>
        /// Returns an already completed task, so awaiting callers continue at once and nothing is
        /// stored.
        /// </summary>
        public override Task BindImagesToNodeAsync(List<IDAMImageModel> images)
        {
            // Для веб-страниц не нужно биндить изображения в БД
            // Возвращаем завершенную задачу
            return Task.CompletedTask;
        }

        // Публичный метод для инициации события
        public void RaiseWebAlbumRemoved()
        {
            AlbumRemoved?.Invoke();
        }

        protected override Task<bool> CreateRenameTask(string newName)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// The _disposed flag makes repeat calls, including the one from the finalizer, return
        /// early; the only other effect is suppressing finalization.
        /// </summary>
        public void Dispose()
        {
           if (_disposed) return;
           GC.SuppressFinalize(this);
           _disposed = true;
        }

        ~WebPageNodeModel()
        {
            Dispose();
        }
    }
}
