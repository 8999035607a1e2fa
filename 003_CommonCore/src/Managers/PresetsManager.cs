using Common.Core.DataModels;
using Common.Core.DataModels.Parameters;
using Common.Core.DTO;
using Common.Core.Events.DocumentEvents;
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Managers.Special;
using Common.Core.Managers.SpecialProcessing;
using Common.Core.Models;
using Common.Core.Models.Document;
using Common.Core.Models.Image;
using Common.Core.Operations;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Models.FlipRotate;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EventContainer = Common.Infrastructure.Logics.EventContainer;

namespace Common.Core.Managers
{
    public class PresetsManager : IPresetsManager
    {
        private readonly IEventAggregator _eventAggregator;

        private readonly PresetsProcessingQueue _model;

        /// <summary>
        /// Создание класса PresetManager
        /// </summary>
        /// <param name="filterinfo">информация о фильтрах</param>
        /// <param name="workspacesList">список фильтров</param>
        [Unity.InjectionConstructor]
        public PresetsManager(IFiltersInfo filterinfo, IWorkspacesList workspacesList)
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            // The preview queue gets its own SimpleLayersManager instead of the document's layers
            // manager.
            _model = new PresetsProcessingQueue(new SimpleLayersManager(filterinfo, workspacesList), filterinfo);
        }

        /// <summary>
        /// Остановка обновления превью
        /// </summary>
        public void StopUpdatePresetPreview()
        {
            _model?.CleanQueue();
        }

        /// <summary>
        /// Проверка активности пресета
        /// </summary>
        /// <param name="document">активный документ</param>
        /// <param name="layersManager">менеджер работы со слоями</param>
        /// <returns></returns>
        public bool IsDcpPresentInCurrentFilters(IImageDocument document, ILayersManager layersManager)
        {
            var currentLayer = document.CurrentLayer;
            if (currentLayer == null)
                return false;

            var dcpEffect = layersManager.GetDcpEffect(currentLayer.FiltersGroup, currentLayer.IsRaw);
            // A DCP counts as present only when its OptionalData is a non-empty string; a missing
            // effect gives false.
            return !string.IsNullOrEmpty(dcpEffect?.OptionalData as string);
        }

        /// <summary>
        /// Добавление нового пресета
        /// </summary>
        /// <param name="document">активный документ</param>
        /// <param name="layersManager">менеджер работы со слоями</param>
        /// <param name="presetsStorage">хранилище пресетов</param>
        /// <param name="newPresetName">название пресета</param>
        /// <param name="saveDcp">признак сохранения dcp</param>
        /// <returns></returns>
        public IFiltersGroupDTO AddNewPreset(IImageDocument document, ILayersManager layersManager,
            IPresetsStorage presetsStorage, string newPresetName, bool saveDcp = true)
        {
            var currentLayer = document.CurrentLayer;
            if (currentLayer == null)
                return null;

            var clonePreset = layersManager.CloneFiltersGroupForNewPreset(document, currentLayer.ID);
            if (clonePreset == null)
                return null;

            // The DCP is cleared on the clone, so the current layer's own filters stay unchanged.
            if (!saveDcp)
                RemoveDcp(layersManager, clonePreset, currentLayer);

            // The cast assumes the storage returns a FiltersGroupDTO; any other type would throw
            // InvalidCastException.
            var result = (FiltersGroupDTO)presetsStorage.AddNewPreset(newPresetName, clonePreset, currentLayer.Opacity);
            if (result == null)
                return null;

            currentLayer.PresetCreated(result);
            var paramPreset = new PresetAddedParamters(result);
            _eventAggregator.GetEvent<PresetAdded>().Publish(paramPreset);

            // A clone is returned so that callers cannot change the instance held by the storage
            // and the layer.
            return result.Clone();
        }

        /// <summary>
        /// Получить превью для пресета
        /// </summary>
        /// <param name="updateDTO">объект обновления</param>
        public void GetPreviewImage(PresetUpdateDTO updateDTO)
        {
            _model.GetPreviewImage(updateDTO);
        }

		/// <summary>
		/// Определить необходимость клонировать документ
		/// </summary>
		/// <param name="document">активный документ</param>
		/// <param name="copyDocument">копия активного документа</param>
		/// <returns></returns>
		public bool GetNeedCloneDocument(IImageDocument document, IImageDocument copyDocument)
        {
            // A new clone is needed unless the copy shares the same original, the same crop and
            // flip/rotate, and the same layer IDs in the same order. A null copy always needs
            // cloning.
            if (copyDocument != null && copyDocument.Original == document?.Original)
            {
                var isEqualImageInfo = CompareImageInfo(copyDocument.ImageStorage, document.ImageStorage);
                if (isEqualImageInfo)
                {
                    var isEqualMiplImages = CompareLayers(document.Layers, copyDocument.Layers, document.CancellationToken);
                    return !isEqualMiplImages;
                }
            }
            return true;
        }

		/// <summary>
		/// Клонировать документ
		/// </summary>
		/// <param name="original">активный документ</param>
		/// <param name="token">CancellationToken</param>
		/// <returns></returns>
		public async Task<IImageDocument> CloneDocumentAsync(IImageDocument original, CancellationToken token)
        {
            // The processing is cloned inside a PauseOperation on the main queue, so nothing else
            // changes it during the copy.
            var operation = new PauseOperation<IProcessing>(processing =>
                original.ProcessingManager.CloneProcessingForAnotherProcessor(
                    processing,
                    Core.Containers.AppStorages.AppSettings.ProcessingSettings));

            // Cancellation is checked against the original document's token between steps; the
            // token argument only goes to the new document.
            original.CancellationToken.ThrowIfCancellationRequested();
            
            var copyIProcessing = await original.ProcessingManager.EnqueueOperationMainAsync(operation);
            var copyProcessingManager = new SimpleProcessingManager(copyIProcessing);

            var imgStorage = new ImageStorage { ImageState = new Models.Image.ImageState() };
            imgStorage.ImageState.SetImageLoadState(new ImageLoadState());

            original.CancellationToken.ThrowIfCancellationRequested();
            imgStorage.CropAdjustment = original.ImageStorage.CropAdjustment;
            imgStorage.SetImageInfo(original.ImageStorage.ImageInfo);

            // The flip/rotate info is copied by value into a new object, so later rotations of the
            // original do not change the preview.
            var cloneFlipRotate = original?.ImageStorage?.FlipRotateInfo == null
                ? new FlipRotateInfo()
	            : new FlipRotateInfo(original.ImageStorage.FlipRotateInfo.Angle,
		            original.ImageStorage.FlipRotateInfo.FlipVertical,
		            original.ImageStorage.FlipRotateInfo.FlipHorizontal);

            imgStorage.UpdateImageSize(cloneFlipRotate);

            original.CancellationToken.ThrowIfCancellationRequested();

            var copyDocument = new PreviewImageDocument(original.Original, copyProcessingManager, original.CacheManager, imgStorage, token);

            var clonedLayers = original.Layers.Select(l => l.Clone() as ILayer).ToList();
            copyDocument.Layers = clonedLayers;
            // If the original has no current layer, this throws NullReferenceException. If no
            // clone has a matching ID, the current layer becomes null.
            copyDocument.CurrentLayer = clonedLayers.FirstOrDefault(l => l.ID == original.CurrentLayer.ID);

            return copyDocument;
        }

        private static bool CompareImageInfo(IImageStorage current, IImageStorage incoming)
        {
            // A missing crop or flip/rotate on either side counts as different, which forces a
            // re-clone.
            if (current?.CropAdjustment == null || incoming?.CropAdjustment == null)
                return false;

            if (current?.FlipRotateInfo == null || incoming?.FlipRotateInfo == null)
                return false;

            if (current.CropAdjustment.Equals(incoming.CropAdjustment) &&
                current.FlipRotateInfo.Angle.Equals(incoming.FlipRotateInfo.Angle) &&
                current.FlipRotateInfo.FlipVertical == incoming.FlipRotateInfo.FlipVertical &&
                current.FlipRotateInfo.FlipHorizontal == incoming.FlipRotateInfo.FlipHorizontal)
                return true;

            return false;
        }

        private static bool CompareLayers(List<ILayer> x, List<ILayer> y, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            // Layers are compared by ID and order only, so edited filter values on the same layers
            // are not detected here.
            return x.SequenceEqual(y, new LayerByIDComparer());
        }

        private static void RemoveDcp(ILayersManager layersManager, IFiltersGroupDTO clonePreset, ILayer layer)
        {
            var dcpEffect = layersManager.GetDcpEffect(clonePreset, layer.IsRaw);
            if (dcpEffect == null)
                return;

            // The effect is kept but its data is emptied, which IsDcpPresentInCurrentFilters then
            // treats as absent.
            dcpEffect.OptionalData = string.Empty;
            dcpEffect.OptionalDataInfo = string.Empty;
        }
    }
}
