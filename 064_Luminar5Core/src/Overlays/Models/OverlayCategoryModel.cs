/*
 * Represents one overlay category. It holds the packs it was built from and a flat, mutable child
 * list that starts with all the packs' overlays. Children can be added or removed through the
 * interface's explicit methods, each of which raises a matching event; the packs themselves don't
 * change. Applying an overlay to the image goes through the overlays manager, but only for
 * overlays in this category. The shop action routes to the upgrade prompt when IsFreemium is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.DataModels;
using Common.Core.Helpers;
using Common.Web.Interfaces;
using Luminar.Core.Interfaces.Tutorial;

namespace Luminar5.Core.Overlays.Models
{
    internal class OverlayCategoryModel : IOverlayCategoryModel
    {
        private readonly IOverlaysManager _overlaysManager;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IHintExecutor _hintExecutor;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        private readonly List<IOverlayModel> _children;
        private readonly List<OverlayPack> _packs;

        public Guid Guid { get; }
        public IReadOnlyCollection<IOverlayModel> Children => _children;

        public IReadOnlyCollection<OverlayPack> Packs => _packs;

        public string LocalizedName { get; }
        public string LocalizedDescription { get; }
        public OverlayType OverlayType { get; }

        public event Action<IOverlayModel> ChildRemoved;

        public event Action<IOverlayModel> ChildAdded;

        public OverlayCategoryModel(
            Guid guid,
            string localizedName,
            OverlayType overlayType,
            string localizedDescription,
            List<OverlayPack> packs,
            IOverlaysManager overlaysManager,
            IExtensionsManager extensionsManager,
            IHintExecutor hintExecutor,
            IFreemiumFeatureHelper freemiumFeatureHelper)
        {
            _overlaysManager = overlaysManager;
            _extensionsManager = extensionsManager;
            _hintExecutor = hintExecutor;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            LocalizedName = localizedName;
            OverlayType = overlayType;
            LocalizedDescription = localizedDescription;
            // The list is copied, so later changes to the caller's list don't affect Packs.
            _packs = packs.ToList();
            // Two packs holding 3 and 2 overlays give 5 children; later adds and removals change
            // only this list, never a pack's Children.
            _children = _packs.SelectMany(x => x.Children).ToList();
            Guid = guid;
        }

        /// <summary>
        /// OverlaysCreator calls this on every category when an overlay is removed, so the event
        /// fires only in categories that actually held the overlay.
        /// </summary>
        bool IOverlayCategoryModel.RemoveChild(IOverlayModel overlayModel)
        {
            var result = _children.Remove(overlayModel);
            if (result)
                ChildRemoved?.Invoke(overlayModel);

            return result;
        }

        void IOverlayCategoryModel.AddChild(IOverlayModel overlay)
        {
            // There is no duplicate check, so adding the same overlay twice lists it twice and
            // raises ChildAdded both times.
            _children.Add(overlay);
            ChildAdded?.Invoke(overlay);
        }

        public void AddOverlayToImage(IOverlayModel overlayModel)
        {
            // Overlays that aren't in this category are ignored silently, so nothing is added and
            // no hint is triggered.
            if (_children.Contains(overlayModel))
            {
                var resourceInfo = CreateResourceInfo(overlayModel);
                _overlaysManager.AddOverlayToImage(resourceInfo, overlayModel.Opacity, overlayModel.BlendMode, overlayModel.ScaleMode, overlayModel.CurrentCacheManager);
                _hintExecutor.UserSelectLayer();
            }        
        }
        public void GoToShop()
        {
            if (_freemiumFeatureHelper.IsFreemium)
            {
                _freemiumFeatureHelper.ShowUpgrade();
            }
            else
            {
                _extensionsManager.GoToShop();
            }    
        }

        /// <summary>
        /// Pairs the overlay's file path with this category's localized name.
        /// </summary>
        private ResourceInfo CreateResourceInfo(IOverlayModel overlayModel) => new(overlayModel.FileInfo.FullName, LocalizedName);
    }
}
