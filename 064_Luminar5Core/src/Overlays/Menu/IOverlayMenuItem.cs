/*
 * One overlay menu entry, with its filter, texture frame, name, and selection and highlight state.
 * It is disposable so its resources can be released.
 */
using Common.Core.Interfaces.Textures;
using Luminar4.Filters.Models.Filters;

namespace Luminar5.Core.Overlays.Menu;

public interface IOverlayMenuItem : IDisposable
{
	bool IsSelected { get; }

	string Name { get; }

	ITextureFrame TextureFrame { get; }

	OverlayFilterModel Filter { get; }

	void Select();

	void SetHighlighted(bool isHighlighted);
}
