/*
 * Saves, loads and unpacks documents of a type T that must be an IImageDocument. Saving has a
 * synchronous form and an async form that also takes an ITaskManager. Loading takes the render
 * manager, layers manager and UI controller it works with, and the plugin variant also takes the
 * original image path and name. Unpacking is generic over an IDocumentInfo type built by the given
 * factory, and InitDocumentWithImageAsync fills a document from an image and its info. The last
 * members pick document or preset pack files out of a list of file names.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces.History;
using MiplWrapper;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Common.Core.Interfaces
{
	public interface ILoadManager<T> where T : IImageDocument
	{
		bool SaveDocument(IDocumentManager documentManager, T document, string fileName);

		Task<bool> SaveDocumentAsync(IDocumentManager documentManager, ITaskManager taskManager, T document, string fileName);

		Task<ILoadDocumentResult<T>> LoadDocument(
			string fileName,
			IDocumentManager documentManager,
			T document,
			IDeserializeSpecific<T> deserializeSpecific,
			IRenderManager renderManager,
			ILayersManager layersManager,
			IUIController uiController);

		Task<ILoadDocumentResult<T>> LoadDocumentPluginSmart(
			string fileName,
			IDocumentManager documentManager,
			T document,
			IDeserializeSpecific<T> deserializeSpecific,
			IRenderManager renderManager,
			ILayersManager layersManager,
			IUIController uiController,
			string originalImagePath,
			string originalImageName);

		/// <summary>
		/// Synchronous and async unpack differ only in the ITaskManager the async form takes.
		/// </summary>
		IDeserializeDocumentResult UnpackDocument<U>(
			string path,
			IDocumentManager documentManager,
			ICacheManager cacheManager,
			IDocumentInfoFactory<U> infoFactory)
			where U : IDocumentInfo;

		Task<IDeserializeDocumentResult> UnpackDocumentAsync<U>(
			string path,
			IDocumentManager documentManager,
			ITaskManager taskManager,
			ICacheManager cacheManager,
			IDocumentInfoFactory<U> infoFactory)
			where U : IDocumentInfo;

		Task InitDocumentWithImageAsync(
			T document,
			IRenderManager renderManager,
			IMiplImage image,
			ImageInfo imageInfo,
			bool isNewDocument,
			System.Threading.CancellationToken token);

		string GetLoadingFileDocument(IEnumerable<string> fileNames);

		List<string> GetLoadingFilesDocument(IEnumerable<string> filesPath);

		/// <summary>
		/// Checks a single file name, whereas the two methods above pick from a list.
		/// </summary>
		bool CheckLoadingFileDocument(string fileName);

		string GetLoadingFilePresetPack(IEnumerable<string> fileNames);
	}
}
