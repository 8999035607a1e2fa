/*
 * Imports a disk folder's image files and document files into a catalog folder node, turning them
 * into image models that are stored in the database, registered in the storage image cache and
 * announced through the images manager. AddImagesToFolderAsync first attaches the folder's
 * existing database images. It then sends image files in chunks to GetImageModelsForFolder, which
 * moves matching cached images into the folder and creates database records for new supported
 * files. Document files are then deserialized chunk by chunk into history steps and resolved to
 * image models. After each chunk the models are attached to the folder, an added-images event is
 * raised, and the progress reporter gets one unit per file.
 */
using Common.Core.Containers.Models;
using Common.Core.DataModels.History;
using Common.Core.DataModels.Interfaces;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Abstract;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.FileSystem;
using Luminar.Core.Documents;
using Luminar.Core.Storages;
using Luminar.DAM.Core.Converters;
using Luminar.DAM.Core.Events.ImagesModule;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Storages;
using Luminar.DAM.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DBCoreWinWrapper;
using Unity;

namespace Luminar.DAM.Core.Managers
{
	public class ImportManager
	{
		private readonly DAMStorage _storage;

		private readonly LuminarStorage _luminarStorage;

		private readonly IDBManager _dbManager;

		private readonly IImagesManager _imagesManager;

		private readonly IFilePathsModel _blackListManager;

		private readonly IOperationManager _operationManager;

		private readonly IPreviewManager _previewManager;

		private readonly IBackupManager _backupManager;

		private readonly IDAMPathsProvider _pathsProvider;

		private readonly IExifLoader _exifLoader;

		private readonly IImageLoader _imageLoader;

		/// <summary>
		/// Chunk size for both file kinds: 600 image files become chunks of 250, 250 and 100, and
		/// each chunk gets its own database batch and its own added-images event.
		/// </summary>
		private const int CountItemsByIteration = 250;

		public FolderNodeModel RootFolder => _storage.RootFolder;

		public ImportManager(IDBManager dbManager, DAMStorage storage, LuminarStorage luminarStorage, IOperationManager operationManager, IPreviewManager previewManager, IFilePathsModel blackListManager, IImagesManager imagesManager, IBackupManager backupManager, IDAMPathsProvider pathsProvider, IExifLoader exifLoader, IImageLoader imageLoader)
		{
			_storage = storage.OrThrowIfNull("storage");
			_luminarStorage = luminarStorage.OrThrowIfNull("luminarStorage");
			_dbManager = dbManager.OrThrowIfNull("dbManager");
			_imagesManager = imagesManager.OrThrowIfNull("imagesManager");
			_blackListManager = blackListManager.OrThrowIfNull("blackListManager");
			_operationManager = operationManager.OrThrowIfNull("operationManager");
			_previewManager = previewManager.OrThrowIfNull("previewManager");
			_backupManager = backupManager.OrThrowIfNull("backupManager");
			_pathsProvider = pathsProvider.OrThrowIfNull("pathsProvider");
			_exifLoader = exifLoader.OrThrowIfNull("exifLoader");
			_imageLoader = imageLoader.OrThrowIfNull("imageLoader");
		}

		/// <summary>
		/// Passing null for either list makes the method scan the folder's path with the
		/// filtered-path model. Existing database images are attached and counted as progress
		/// before any file is processed.
		/// </summary>
		public async Task AddImagesToFolderAsync(FolderNodeModel newFolder, CancellationToken token, List<FileInfo> imageFileInfos = null, List<FileInfo> documentFileInfos = null, bool updateGallery = true, ProgressReporter progressReporter = null)
		{
			newFolder = newFolder.OrThrowIfNull("newFolder");
			if (imageFileInfos == null)
			{
				imageFileInfos = NodeManagerHelper.GetFilteredFiles(newFolder.Path, _blackListManager);
			}
			if (documentFileInfos == null)
			{
				documentFileInfos = _blackListManager.GetFilteredDocumentPaths(newFolder.Path);
			}
			// These records are also passed to GetImageModelsForFolder, so a stale record with the
			// same path as an incoming supported file is removed before the new one is created.
			List<IDAMImageModel> existingImages = await _imagesManager.GetExistingImageModelsAsync(newFolder.FolderPathModel.DBPath).ConfigureAwait(continueOnCapturedContext: false);
			if (existingImages.HasItems())
			{
				newFolder.AddChildImageModels(existingImages, updateGallery);
				_imagesManager.RaiseNewImagesAdded(existingImages);
				progressReporter?.ReportProgress(existingImages.Count);
			}
			// If both lists are empty, the method skips straight to a zero-unit progress report.
			// When either list has items, the return inside the try block ends the method, so that
			// final report is not reached.
			if (imageFileInfos.Count + documentFileInfos.Count != 0)
			{
				// Image chunks run synchronously on this thread. Cancellation is checked per file
				// inside GetImageModelsForFolder, which throws and ends the whole import.
				foreach (IEnumerable<FileInfo> item in imageFileInfos.ChunkBy(CountItemsByIteration))
				{
					List<FileInfo> list = item.ToList();
					if (list.Count > 0)
					{
						List<IDAMImageModel> imageModelsForFolder = GetImageModelsForFolder(list, newFolder, existingImages, progressReporter, token);
						newFolder.AddChildImageModels(imageModelsForFolder, updateGallery);
						_imagesManager.RaiseNewImagesAdded(imageModelsForFolder);
					}
				}
				// The document enumerator is walked by hand, and the finally block disposes it on
				// normal exit, on a thrown cancellation and on the early return.
				IEnumerator<IEnumerable<FileInfo>> documentChunks = documentFileInfos.ChunkBy(CountItemsByIteration).GetEnumerator();
				try
				{
					while (documentChunks.MoveNext())
					{
						IEnumerable<FileInfo> documentChunk = documentChunks.Current;
						// The token is checked before a chunk and again after its models are
						// attached, so a cancelled chunk can end up in the folder without an
						// added-images event being raised.
						token.ThrowIfCancellationRequested();
						List<FileInfo> documentFiles = documentChunk.ToList();
						if (documentFiles.Count <= 0)
						{
							continue;
						}
						List<IDAMImageModel> documentImageModels = await GetImageModelsFromDocuments(documentFiles, newFolder, progressReporter, token).ConfigureAwait(continueOnCapturedContext: false);
						newFolder.AddChildImageModels(documentImageModels, updateGallery);
						token.ThrowIfCancellationRequested();
						_imagesManager.RaiseNewImagesAdded(documentImageModels);
					}
					return;
				}
				finally
				{
					documentChunks.Dispose();
				}
			}
			progressReporter?.ReportProgress(0);
		}

		/// <summary>
		/// A single-file import with no cancellation. Because no document list is passed, the
		/// folder's document files are still scanned and imported.
		/// </summary>
		public Task AddImagesToFolderAsync(FolderNodeModel folderModel, FileInfo fileInfo)
		{
			return AddImagesToFolderAsync(folderModel, CancellationToken.None, fileInfo.ToSingleItemList());
		}

		/// <summary>
		/// Used when the metadata is already loaded. Null entries are dropped, the gallery is not
		/// updated, and the query is deferred, so the add arguments are only created when the
		/// private AddImagesToFolder materializes the sequence.
		/// </summary>
		public void AddImagesToFolder(FolderNodeModel newFolder, IEnumerable<ImageMetadata> imagesMetadata, ProgressReporter progressReporter, CancellationToken token)
		{
			IEnumerable<AddNewImageArgs> enumerable = from x in imagesMetadata.Where(delegate(ImageMetadata x)
				{
					return x != null;
				})
				select _imagesManager.CreateAddImageArgs(x.FileInfo, newFolder, newFolder.FolderPathModel, x);
			IEnumerable<AddNewImageArgs> source = enumerable.WithProgressReporting(progressReporter, token);
			List<IDAMImageModel> list = AddImagesToFolder(newFolder, source);
			newFolder.AddChildImageModels(list, updateGalleryType: false);
			_imagesManager.RaiseNewImagesAdded(list);
		}

		/// <summary>
		/// Each validated file that matches a lost image in the cache only has its lost flag
		/// cleared. The rest are imported by a call whose task is not awaited, so this method
		/// returns before that import finishes.
		/// </summary>
		public void AddValidatedDataToFolder(FolderNodeModel folderModel, List<FileInfo> validatedFileInfoList, CancellationToken cancellationToken)
		{
			List<FileInfo> newFileInfos = new List<FileInfo>();
			List<IDAMImageModel> lostImages = new List<IDAMImageModel>();
			foreach (FileInfo fileInfo in validatedFileInfoList)
			{
				if (_storage.ImageCache.TryGetLostImageByFileInfo(fileInfo, out IDAMImageModel image))
				{
					lostImages.Add(image);
				}
				else
				{
					newFileInfos.Add(fileInfo);
				}
			}
			if (lostImages.HasItems())
			{
				_imagesManager.SetImagesLostAttribute(lostImages, isLost: false);
			}
			if (validatedFileInfoList.HasItems())
			{
				AddImagesToFolderAsync(folderModel, cancellationToken, newFileInfos).DontAwait();
			}
		}

		/// <summary>
		/// One database call inserts the whole batch. Each returned wrapper becomes a DAMImageModel
		/// with its own history bridge and is added to the image cache. The event group is resolved
		/// once per batch and shared by these models.
		/// </summary>
		private List<IDAMImageModel> AddImagesToFolder(FolderNodeModel parentFolder, IEnumerable<AddNewImageArgs> imageArgsList)
		{
			List<IDAMImageModel> list = new List<IDAMImageModel>();
			List<IDBImageWrapper> dbImages = _dbManager.AddImagesToFolder(imageArgsList.ToList(), parentFolder.DBFolder, parentFolder.FolderPathModel.DBPath);
			ImageModelEventsGroup events = IOContainer.Instance.Resolve<IEventMediatorContainer>().GetEvents<ImageModelEventsGroup>();
			foreach (IDBImageWrapper item in dbImages)
			{
				ModelStateToDocumentStateBridge historyDataBridge = new ModelStateToDocumentStateBridge(new LuminarDeserializeSpecific(_imageLoader), _storage, _luminarStorage, _previewManager);
				DAMImageModel dAMImageModel = new DAMImageModel(_exifLoader, item, _dbManager, _operationManager, historyDataBridge, parentFolder.FolderPathModel, _pathsProvider, events);
				_storage.ImageCache.TryAdd(dAMImageModel);
				list.Add(dAMImageModel);
			}
			return list;
		}

		/// <summary>
		/// Each file takes one of three paths. A cached image that is not lost gets its stored file
		/// name updated and is moved into this folder. A cached image flagged as lost is skipped
		/// entirely, though it is still counted as progress. A file with no cache match has its
		/// metadata read and becomes an add argument if supported; otherwise its path is added to
		/// the filtered-path hash.
		/// </summary>
		private List<IDAMImageModel> GetImageModelsForFolder(List<FileInfo> fileInfos, FolderNodeModel parentFolder, IEnumerable<IDAMImageModel> existingImages, ProgressReporter progressReporter, CancellationToken token)
		{
			if (parentFolder == null)
			{
				throw new ArgumentNullException("parentFolder");
			}
			List<IDAMImageModel> cachedImages = new List<IDAMImageModel>();
			List<AddNewImageArgs> newImageArgs = new List<AddNewImageArgs>();
			List<IDAMImageModel> imagesFrom = new List<IDAMImageModel>();
			foreach (FileInfo fileInfo in fileInfos)
			{
				token.ThrowIfCancellationRequested();
				string path = fileInfo.FullName;
				if (_storage.ImageCache.TryGetImageByFileInfo(fileInfo, out IDAMImageModel image) && !image.IsLost)
				{
					image.DBImage.FileName = fileInfo.Name;
					cachedImages.Add(image);
				}
				else if (image == null || !image.IsLost)
				{
					ImageMetadata imageMetadataDTO = ExivAttributesHelper.GetImageMetadataDTO(_exifLoader, fileInfo);
					if (ImportHelper.IsFileSupported(imageMetadataDTO))
					{
						List<IDAMImageModel> samePathImages = (from img in existingImages
							where img.GetImagePath().EqualsIgnoreCase(path)
							select img).ToList();
						if (samePathImages.HasItems())
						{
							_imagesManager.RemoveImagesFromCatalogImmediately(samePathImages);
						}
						AddNewImageArgs item = _imagesManager.CreateAddImageArgs(fileInfo, parentFolder, parentFolder.FolderPathModel, imageMetadataDTO);
						newImageArgs.Add(item);
					}
					else
					{
						_blackListManager.AddFileToHash(path);
					}
				}
				progressReporter?.ReportProgress(1);
			}
			// Only newly created models are returned. Moved cached images are attached and
			// announced inside ChangeImagesFolder.
			if (newImageArgs.HasItems())
			{
				imagesFrom = AddImagesToFolder(parentFolder, newImageArgs);
			}
			if (cachedImages.HasItems())
			{
				// Grouping by PathId means each source folder is looked up once. If the lookup
				// fails, the source folder is null and ChangeImagesFolder skips removing the
				// images from it.
				foreach (IGrouping<long, IDAMImageModel> folderGroup in (from x in cachedImages
					group x by x.PathId).ToList())
				{
					List<IDAMImageModel> images = folderGroup.ToList();
					NodeManagerHelper.TryGetDirectory(folderGroup.Key, _storage, out FolderNodeModel result);
					ChangeImagesFolder(images, result, parentFolder);
				}
			}
			return imagesFrom;
		}

		/// <summary>
		/// The order matters: the images are unlinked from the old node and attached to the
		/// destination, their path links are dropped from the cache before the database folder
		/// change, and they are then re-added to the cache. Each image is renamed to the file name
		/// set in GetImageModelsForFolder, and a backup is requested once per moved group.
		/// </summary>
		private void ChangeImagesFolder(List<IDAMImageModel> images, FolderNodeModel originalFolder, FolderNodeModel destinationFolder)
		{
			originalFolder?.RemoveImagesFromNode(images);
			destinationFolder.AddChildImageModels(images, updateGalleryType: true);
			_storage.ImageCache.RemoveImagesByPathLink(images);
			_dbManager.ChangeImagesFolderSync(images, destinationFolder.FolderPathModel);
			foreach (IDAMImageModel item in images)
			{
				item.SetMarkedToDelete(value: false);
				_storage.ImageCache.TryAdd(item);
				item.Rename(item.DBImage.FileName);
			}
			_imagesManager.RaiseNewImagesAdded(images);
			_backupManager.RequestBackup();
		}

		/// <summary>
		/// Unlike the image path, cancellation here breaks out of the loop and returns the models
		/// gathered so far instead of throwing. A new document manager and cache manager are built
		/// for every document.
		/// </summary>
		private async Task<List<IDAMImageModel>> GetImageModelsFromDocuments(List<FileInfo> documents, FolderNodeModel parentFolder, ProgressReporter progressReporter, CancellationToken token)
		{
			List<IDAMImageModel> imageModelList = new List<IDAMImageModel>();
			foreach (FileInfo document in documents)
			{
				if (token.IsCancellationRequested)
				{
					break;
				}
				FiltersPreviewCollection filtersPreviewCollection = IOContainer.Instance.Resolve<FiltersPreviewCollection>();
				System.IO.Abstractions.IFileSystem fileSystemApi = IOContainer.Instance.Resolve<System.IO.Abstractions.IFileSystem>();
				IDeserializeDocumentResult deserializeDocumentResult = new DocumentManager().DeserializeDocument<LuminarDocumentInfo>(document.FullName, new DAMCacheManager(_pathsProvider, _dbManager.CatalogPathsProvider, filtersPreviewCollection, fileSystemApi, IOContainer.Instance.Resolve<Common.Infrastructure.ImageProcessing.IImageComposerStorage>()), new LuminarDocumentInfoFactory());
				if (token.IsCancellationRequested)
				{
					break;
				}
				if (deserializeDocumentResult.IsSuccess)
				{
					List<HistoryStepInfo> historySteps = deserializeDocumentResult.HistorySteps;
					int activeHistoryStepIndex = deserializeDocumentResult.ActiveHistoryStepIndex;
					string imagePath = deserializeDocumentResult.ImagePath;
					// The document's target image path, its history steps and its active step
					// index all come from the deserialized result. A null model is left out of the
					// list, but the file is still counted as progress.
					IDAMImageModel imageModelAsync = await _imagesManager.GetImageModelAsync(imagePath, parentFolder, historySteps, activeHistoryStepIndex, document);
					if (imageModelAsync != null)
					{
						imageModelList.Add(imageModelAsync);
					}
				}
				else
				{
					// A document that fails to deserialize has its path added to the filtered-path
					// hash.
					_blackListManager.AddFileToHash(document.FullName);
				}
				progressReporter?.ReportProgress(1);
			}
			return imageModelList;
		}
	}
}
