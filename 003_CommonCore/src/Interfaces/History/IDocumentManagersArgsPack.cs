/*
 * Groups one document's cache, layers, image storage, number generator, flip-rotate, crop and
 * brush managers and services so they pass as one value.
 */
using Common.Core.Managers;
using Common.Core.Services;

namespace Common.Core.Interfaces.History
{
	public interface IDocumentManagersArgsPack
	{
		ICacheManager CacheManager { get; }
		ILayersManager LayersManager { get; }
		IImageStorage ImageStorage { get; }
		INumberGeneratorService NumberGeneratorService { get; }
		FlipRotateImageManager FlipRotateImageManager { get; }
		CropManager CropManager { get; }
		BrushService BrushService { get; }
	}
}
