/*
 * Creates a menu item that pairs an overlay filter model with its texture frame.
 */
using Common.Core.Interfaces.Textures;
using Luminar4.Filters.Models.Filters;

namespace Luminar5.Core.Overlays.Menu;

public interface IOverlayMenuItemsFactory
{
	IOverlayMenuItem CreateMenuItem(OverlayFilterModel filter, ITextureFrame frame);
}
