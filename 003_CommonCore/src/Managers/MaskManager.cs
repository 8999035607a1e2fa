/*
 * Provides two separate sets of mask actions, and which one works depends on the constructor that
 * built the instance. The composer path clears, inverts or fills the mask of the current image
 * composer. If no drawing session is active, it wraps the action in one, then tells the UI that
 * the filter mask changed. The id-based path enqueues a mask operation on the zoom processing
 * queue. For most operations it then renders at zoom and queues a pause step that copies the zoom
 * processor to the fit-to-screen, main and low queues and renders fit-to-screen. Each constructor
 * leaves the other path's fields unset.
 */
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Operations;
using Common.Core.Operations.Mask;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Models.FlipRotate;
using Common.Core.Processing.RenderSettings;
using Prism.Events;
using Common.Core.Models.Image;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;

namespace Common.Core.Managers
{
    /// <summary>
    /// Менеджер маски
    /// </summary>
    public class MaskManager : IMaskManager
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IProcessingManager _processingManager;
        private readonly IImageStorage _imageStorage;

        /// <summary>
        /// Created only through Init in the processing-based constructor; the id-based methods that
        /// render rely on it.
        /// </summary>
        private MaskSettingsHelper _maskSettingsHelper;

        private readonly IImageComposerStorage _composerStorage;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IUIController _uiController;

        /// <summary>
        /// The current editor's form: the mask actions go to the open image's current edit, or in
        /// the Layers tool (which has no edit) to the current layer's own mask; the tools hear that
        /// the mask changed.
        /// </summary>
        public MaskManager(IImageComposerStorage composerStorage, ICurrentInstrumentStorage instrumentStorage = null, IUIController uiController = null)
        {
            _composerStorage = composerStorage;
            _instrumentStorage = instrumentStorage;
            _uiController = uiController;
        }

        public void ClearMask() => OnCurrentMask(composer => composer.ClearMask());

        public void InvertMask() => OnCurrentMask(composer => composer.InvertMask());

        public void FillMask() => OnCurrentMask(composer => composer.FillMask());

        /// <summary>
        /// While a mask tool draws, its mask is acted on; otherwise the current edit's mask, or the
        /// Layers tool's layer mask, is drawn into for the action only.
        /// </summary>
        private void OnCurrentMask(System.Action<IImageComposer> action)
        {
            var composer = _composerStorage.CurrentImageComposer;
            var layer = composer?.CurrentLayer;
            // With no instrument storage or no current instrument, this is false and the edit mask
            // is used.
            var isLayerMask = _instrumentStorage?.CurrentInstrument?.FilterType == FilterType.Layers;
            // Example: in the Layers tool the mask id is the layer's Id; otherwise it is the
            // current edit's Id, or null when there is no layer or edit.
            var maskId = isLayerMask ? layer?.Id : layer?.GetCurrentEdit()?.Id;
            // The null-conditional lookups above let this check come after them without throwing.
            if (composer == null)
            {
                return;
            }

            // A session is opened only when none is active and there is a mask id. If a mask tool
            // is already drawing, the action joins that session and leaves it open. With no id,
            // the action runs with no session.
            var isDrawingBegun = !composer.IsDrawingActive && !string.IsNullOrEmpty(maskId);
            if (isDrawingBegun && isLayerMask)
            {
                composer.BeginDrawingForLayer(maskId);
            }
            else if (isDrawingBegun)
            {
                // An edit mask needs both the edit's id and the id of the layer that owns it.
                composer.BeginDrawingForEdit(maskId, layer.Id);
            }
            action(composer);
            if (isDrawingBegun)
            {
                // Only a session opened above is finished, so an outside drawing session stays
                // active.
                composer.FinishDrawing();
            }
            // Raised whenever a composer exists, even if the action ran without a session.
            _uiController?.RaiseFilterMaskChanged();
        }

        public void SetShowMask(bool isShow) => _composerStorage.CurrentImageComposer?.SetShowMask(isShow);

        /// <summary>
        /// False when there is no composer or layer. The check looks only at the current edit,
        /// whatever tool is selected.
        /// </summary>
        public bool CanExecuteMaskActions() =>
            _composerStorage.CurrentImageComposer?.CurrentLayer?.GetCurrentEditHasMask() == true;

        /// <summary>
        /// Создание класса MaskManager
        /// </summary>
        /// <param name="processingManager">IProcessingManager</param>
        /// <param name="imageStorage">IImageStorage</param>
        public MaskManager(IProcessingManager processingManager, IImageStorage imageStorage)
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _processingManager = processingManager;
            _imageStorage = imageStorage;

            // Init must run here, because Enqueue with rendering uses the settings helper.
            Init();
        }

        /// <summary>
        /// Очистка маски
        /// </summary>
        /// <param name="idLayer">идентификатор слоя</param>
        public void ClearMask(uint idLayer)
        {
            ProcessingOperation operation = new ClearMaskOperation(idLayer);
            Enqueue(operation, true);
        }

        /// <summary>
        /// Инвертирования маски
        /// </summary>
        /// <param name="idLayer">идентификатор слоя</param>
        public void InvertMask(uint idLayer)
        {
            ProcessingOperation operation = new InvertMaskOperation(idLayer);
            Enqueue(operation, true);
        }

        /// <summary>
        /// Заполнение маски
        /// </summary>
        /// <param name="idLayer">идентификатор слоя</param>
        public void FillMask(uint idLayer)
        {
            ProcessingOperation operation = new FillMaskOperation(idLayer);
            Enqueue(operation, true);
        }

        /// <summary>
        /// Копирования маски
        /// </summary>
        /// <param name="idLayer">идентификатор слоя</param>
        public void CopyMask(uint idLayer)
        {
            ProcessingOperation operation = new CopyMaskOperation(idLayer);
            // Copy is the only operation queued without a zoom render or processor copy.
            Enqueue(operation, false);
        }

        /// <summary>
        /// Вставления маски
        /// </summary>
        /// <param name="idLayer">идентификатор слоя</param>
        public void PasteMask(uint idLayer)
        {
            ProcessingOperation operation = new PasteMaskOperation(idLayer);
            Enqueue(operation, true);
        }

        /// <summary>
        /// Показать/скрыть маску
        /// </summary>
        /// <param name="isShow">признак отображения маски</param>
        public void ShowMask(bool isShow)
        {
            // Publishes an event for listeners instead of setting the composer, unlike
            // SetShowMask.
            _eventAggregator.GetEvent<ShowMask>().Publish(isShow);
        }

        /// <summary>
        /// Удаление маски
        /// </summary>
        /// <param name="idLayer">идентификатор слоя</param>
        public void RemoveMask(uint idLayer)
        {
            ProcessingOperation operation = new RemoveMaskOperation(idLayer);
            Enqueue(operation, true);
        }

        private void Init()
        {
            _maskSettingsHelper = new MaskSettingsHelper();
        }

        private void Enqueue(ProcessingOperation operation, bool isRender)
        {
            // The returned tasks are not awaited. The mask operation, the zoom render and the
            // processor-copy step are queued one after another on the zoom queue, with the copy
            // last so it follows the mask change.
            _processingManager.EnqueueOperationZoomAsync(operation);
            if (isRender)
            {
                _processingManager.AddRenderOperationZoomAsync(
                    _maskSettingsHelper.CreateRenderSettingForZoom(_imageStorage.ImageState), false);
                CopyProcessorFromZoomToFitToScreenAsync();
            }
        }

        private Task CopyProcessorFromZoomToFitToScreenAsync()
        {
            // The pause step receives the zoom processing and runs CopyProcessorAndRender against
            // it; the result is always true.
            var operation = new PauseOperation<bool>(CopyProcessorAndRender);
            return _processingManager.EnqueueOperationZoomAsync(operation);
        }

        private bool CopyProcessorAndRender(IProcessingExtended processingZoom)
        {
            SetMiplProcessorOperation copyOperation;

            // Each of the three other queues gets its own copy of the zoom processor, made by a
            // separate call.
            copyOperation = new SetMiplProcessorOperation(processingZoom.CopyMiplImageProcessor());
            _processingManager.EnqueueOperationFitToScreenAsync(copyOperation);

            copyOperation = new SetMiplProcessorOperation(processingZoom.CopyMiplImageProcessor());
            _processingManager.EnqueueOperationMainAsync(copyOperation);

            copyOperation = new SetMiplProcessorOperation(processingZoom.CopyMiplImageProcessor());
            _processingManager.EnqueueOperationLowAsync(copyOperation);

            // The fit-to-screen render is queued after that queue has received its new processor.
            var setting = _maskSettingsHelper.CreateRenderSettingForFitToScreen(_imageStorage.ImageState);
            _processingManager.AddRenderOperationFitToScreenAsync(setting);
            return true;
        }
    }
}
