/*
 * Builds overlay models and categories. CreateOverlay takes every property explicitly, while
 * CreateUserOverlay needs only a file. Each Get method returns a special category paired with its
 * Guid, ready to be added to a Guid-keyed dictionary.
 */
using System.IO.Abstractions;
using Common.ImageProcessing.Primitives;
using Luminar5.Core.Overlays.Models;

namespace Luminar5.Core.Overlays.Factories;

internal interface IOverlaysFactory
{
	IOverlayModel CreateOverlay(Guid guid, string name, OverlayType overlayType, IFileInfo fileInfo, float opacity, IMiplBlendMode blendMode, ScaleMode scaleMode, IFileInfo previewInfo = null);

	IOverlayModel CreateUserOverlay(IFileInfo fileInfo);

	IOverlayCategoryModel CreateOverlayCategory(Guid guid, string name, OverlayType overlayType, string description, List<OverlayPack> packs);

	KeyValuePair<Guid, IOverlayCategoryModel> GetXMembershipCategory();

	KeyValuePair<Guid, IOverlayCategoryModel> GetPurchasedCategory();
}
