/*
 * Applies an overlay resource to the image with the given opacity, blend mode and scale mode. It
 * also lists the overlay menu items and switches to the texture-moving mode.
 */
using Common.Core.Interfaces;
using Common.Core.DataModels;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Interfaces.Managers;
using Luminar5.Core.Overlays.Menu;

namespace Luminar5.Core.Overlays;

public interface IOverlaysManager
{
	void AddOverlayToImage(ResourceInfo resourceInfo, float opacity, IMiplBlendMode blendMode, ScaleMode scaleMode, ICacheManager cacheManager);

	IReadOnlyCollection<IOverlayMenuItem> GetOverlays();

	Task NavigateToMoveTextureModeAsync();
}
