/*
 * Adds overlay images to the open document as new layers and sends an analytics event for each
 * overlay added. NavigateToMoveTextureModeAsync collapses the most recently expanded instrument
 * before the move-texture mode. GetOverlays supplies no menu items at all.
 */
using Common.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.Layers;
using Common.Core.Presets.DataModels;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar5.Core.Overlays.Menu;

namespace Luminar5.Core.Overlays
{
    /// <summary>
    /// Class is responsible for layer, that is added to Main Document
    /// </summary>
    internal class OverlaysManager : IOverlaysManager
    {
        private readonly IInstrumentCollapser _instrumentCollapser;
        /// <summary>
        /// The type is written with global:: so that the name resolves from the root namespace
        /// rather than from a nearby namespace that has the same name.
        /// </summary>
        private readonly global::Common.Core.Interfaces.ILayerManipulator _layerCreator;

        public OverlaysManager(IInstrumentCollapser instrumentCollapser,
            global::Common.Core.Interfaces.ILayerManipulator layerCreator)
        {
            _instrumentCollapser = instrumentCollapser;
            _layerCreator = layerCreator;
        }

        public async Task NavigateToMoveTextureModeAsync()
        {
            await _instrumentCollapser.CollapseLastExpandedAsync().FreeContext();
        }

        public void AddOverlayToImage(ResourceInfo resourceInfo, float opacity, IMiplBlendMode blendMode, ScaleMode scaleMode, ICacheManager cacheManager)
        {
            // The layer is built straight from the resource's file path, using the caller's
            // opacity, blend mode, scale mode and cache manager.
            _layerCreator.CreateLayer(resourceInfo.FilePath,
                opacity: opacity,
                blendMode: blendMode,
                scaleMode: scaleMode,
                cacheManager: cacheManager);

            // The event label joins category and name with an underscore: category "Grunge" and
            // name "Dust01" give "Grunge_Dust01". It is sent only after CreateLayer returns
            // without throwing.
            Analytics.Send(AnalyticsEventsEnum.Creative_Overlays_AddOverlayButton, resourceInfo.Category + "_" + resourceInfo.Name);
        }

        public IReadOnlyCollection<IOverlayMenuItem> GetOverlays()
        {
            // Always returns a new empty array and never null, so callers can enumerate the result
            // without checking it.
            return Enumerable.Empty<IOverlayMenuItem>().ToArray();
        }
    }
}
