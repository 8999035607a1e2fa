/*
 * Builds overlay and overlay-category models and keeps them in two concurrent dictionaries keyed
 * by Guid, so one object is both the factory and the store that other overlay code queries.
 * Overlay creation goes through GetOrAdd, so a Guid that is already present returns the existing
 * model and the new arguments are ignored. Category creation replaces any earlier category with
 * the same Guid. Each overlay's preview texture comes from the cache manager. When the notifier
 * reports a removed overlay, the model is dropped from the dictionary and from every category, and
 * its texture is evicted from the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Common.Files.FileSystem;
using Common.ImageProcessing.Primitives;
using Common.Web.Interfaces;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Containers;
using Luminar5.Core.Overlays.Dialogs;
using Luminar5.Core.Overlays.Models;
using Luminar5.Core.Overlays.Notifiers;
using MiplWrapper;

namespace Luminar5.Core.Overlays.Factories
{
    internal class OverlaysCreator : IOverlaysStorage, IOverlaysFactory
    {
        private readonly IOverlayDialog _overlayDialog;
        private readonly IOverlaysReporter _reporter;
        private readonly IOverlaysCacheManager _overlaysCacheManager;
        private readonly IOverlaysManager _overlaysManager;
        private readonly MainContainer _mainContainer;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IHintExecutor _hintExecutor;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        /// <summary>
        /// Concurrent dictionaries make GetOrAdd, AddOrUpdate and TryRemove atomic per key, and
        /// enumeration doesn't throw if the dictionary changes meanwhile.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IOverlayModel> _overlays = new();
        private readonly ConcurrentDictionary<Guid, IOverlayCategoryModel> _overlayCategories = new();

        public OverlaysCreator(
            IOverlayDialog overlayDialog,
            IOverlaysNotifier overlaysNotifier,
            IOverlaysReporter reporter,
            IOverlaysCacheManager overlaysCacheManager,
            IOverlaysManager overlaysManager,
            IExtensionsManager extensionsManager,
            IHintExecutor hintExecutor,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            MainContainer mainContainer)
        {
            _overlayDialog = overlayDialog;
            _reporter = reporter;
            _overlaysCacheManager = overlaysCacheManager;
            _overlaysManager = overlaysManager;
            _extensionsManager = extensionsManager;
            _hintExecutor = hintExecutor;
            _mainContainer = mainContainer;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            // This subscription keeps both dictionaries and the texture cache in step when an
            // overlay is deleted; see OnOverlayRemoved.
            overlaysNotifier.OverlayRemoved += OnOverlayRemoved;
        }

        public IOverlayModel CreateOverlay(Guid guid, string name, OverlayType overlayType, IFileInfo fileInfo, float opacity, IMiplBlendMode blendMode,
            ScaleMode scaleMode, IFileInfo previewInfo = null)
        {
            // Under concurrent calls for the same Guid, ConcurrentDictionary may run the factory
            // delegate more than once, and then only one resulting model is stored; the cache
            // lookup in CreateOverlayModel can run each of those times.
            return _overlays.GetOrAdd(guid,key=>CreateOverlayModel(name, overlayType, key, fileInfo, blendMode, opacity, scaleMode, previewInfo));
        }

        public IOverlayModel CreateUserOverlay(IFileInfo fileInfo)
        {
            // A fresh Guid means every call creates a new model, even when a user overlay for the
            // same file already exists.
            var guid = Guid.NewGuid();
            // For example, "grain.png" gives the name "grain".
            var name = Path.GetFileNameWithoutExtension(fileInfo.Name);
            return CreateOverlay(guid, name, OverlayType.User, fileInfo, 0.5f, MiplBlendMode.Normal, ScaleMode.Preserve);
        }

        public IOverlayCategoryModel CreateOverlayCategory(
            Guid guid,
            string name,
            OverlayType overlayType,
            string description,
            List<OverlayPack> packs)
        {
            var category = new OverlayCategoryModel(guid, name, overlayType, description, packs, _overlaysManager, _extensionsManager, _hintExecutor, _freemiumFeatureHelper);
            // The same instance is passed to both the add and update paths, so the last call wins
            // and fully replaces an earlier category together with its children.
            return _overlayCategories.AddOrUpdate(guid, key => category, (_, _) => category);
        }

        public KeyValuePair<Guid, IOverlayCategoryModel> GetXMembershipCategory()
        {
            // When nothing matches, the default pair is returned: Guid.Empty with a null Value.
            return _overlayCategories.FirstOrDefault(x => x.Value.OverlayType == OverlayType.XMembership);
        }

        public KeyValuePair<Guid, IOverlayCategoryModel> GetPurchasedCategory()
        {
            return _overlayCategories.FirstOrDefault(x => x.Value.OverlayType == OverlayType.Purchased);
        }

        public IReadOnlyCollection<IOverlayModel> GetAllOverlays() => _overlays.Select(x => x.Value).ToArray();

        public IReadOnlyCollection<IOverlayCategoryModel> GetAllOverlayCategories() =>
           _overlayCategories.Select(x => x.Value)
               .Where(x => x.Children is { Count: > 0 } || x.OverlayType == OverlayType.User).ToArray();

        public IOverlayCategoryModel GetUserCategory()
        {
            return _overlayCategories.Values.FirstOrDefault(x => x.OverlayType == OverlayType.User);
        }

        public IOverlayModel GetUserOverlay(FileInfo file)
        {
            // The match compares full path strings exactly, so the same file reached by a
            // differently written path won't match.
            return _overlays.Values.FirstOrDefault(x => x.Type == OverlayType.User && x.FileInfo.FullName == file.FullName);
        }

        private OverlayModel CreateOverlayModel(string name, OverlayType overlayType, Guid key, IFileInfo fileInfo,
            IMiplBlendMode blendMode, float opacity, ScaleMode scaleMode, IFileInfo previewInfo = null)
        {
            // previewInfo is optional, so a null preview path is passed when it is missing.
            var preview = _overlaysCacheManager.AddOrGetTextureFromCache(fileInfo.FullName, previewInfo?.FullName);
            return new OverlayModel(key, name, overlayType, preview, fileInfo, opacity, blendMode, scaleMode, _overlayDialog, _reporter, _extensionsManager, _freemiumFeatureHelper, _mainContainer);
        }

        private void OnOverlayRemoved(Guid guid, string filePath)
        {
            // Categories are updated only when the overlay was still registered, but the texture
            // is evicted from the cache in either case.
            if (_overlays.TryRemove(guid, out var overlay))
            {
                foreach (var category in _overlayCategories.Values)
                {
                    category.RemoveChild(overlay);
                }
            }

            _overlaysCacheManager.RemoveTexureFromCache(filePath);
        }
    }
}
