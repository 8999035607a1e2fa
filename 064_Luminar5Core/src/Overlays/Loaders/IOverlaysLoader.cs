/*
 * Tries to load a custom overlay and reports success as a bool.
 */
namespace Luminar5.Core.Overlays.Loaders;

public interface IOverlaysLoader
{
	bool TryLoadCustomOverlay();
}
