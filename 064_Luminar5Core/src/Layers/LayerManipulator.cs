/*
 * Sends layer create, duplicate and remove requests to whichever image composer is current in
 * storage at the time of the call. When no composer is current, the request does nothing. Create
 * and duplicate first publish SplitCompareEnabled with false. Remove does not publish it.
 */
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.ImageProcessing;
using Prism.Events;
using Common.Infrastructure.Interfaces.Managers;
using Common.ImageProcessing.Primitives;

namespace Luminar5.Core.Layers
{
    public class LayerManipulator : ILayerManipulator
    {
        private readonly IImageComposerStorage _composerStorage;
        private readonly IEventAggregator _eventAggregator;
        public LayerManipulator(IImageComposerStorage composerStorage, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _composerStorage = composerStorage;
        }

        public void CreateLayer(string filePath, float opacity, IMiplBlendMode blendMode, ScaleMode scaleMode, ICacheManager cacheManager, bool isForce = false)
        {
            // The file is copied into the cache first, and the layer is built from the cached
            // path, not the original one. isForce is passed on to the cache manager. A null or
            // empty cached path ends the call with no event and no layer.
            var cachedPath = cacheManager.AddImageFileToCache(filePath, isForce);
            if (!string.IsNullOrEmpty(cachedPath))
            {
                // This is published before the composer null check. Split compare is therefore
                // switched off even when no composer is current and no layer gets created.
                _eventAggregator
                    .GetEvent<SplitCompareEnabled>()
                    .Publish(false);

                _composerStorage.CurrentImageComposer?.CreateLayer(cachedPath, opacity, blendMode, scaleMode);
            }
        }

        public void DublicateLayer(string layerId, string name)
        {
            // As in CreateLayer, split compare is switched off before the duplicate, whether or
            // not a composer exists.
            _eventAggregator
                .GetEvent<SplitCompareEnabled>()
                .Publish(false);

            _composerStorage.CurrentImageComposer?.DuplicateLayer(layerId, name);
        }

        public void RemoveLayer(string layerId, string name)
        {
            _composerStorage.CurrentImageComposer?.RemoveLayer(layerId, name);
        }
    }
}
