/*
 * Turns zoom rendering off while the image is being moved and back on when the move stops. It then
 * queues one zoom render built from the image state. StartMoveImage and StopMoveImage are meant to
 * be called as a pair around a move.
 */
using Common.Core.Interfaces;
using Common.Core.Processing.RenderSettings;
using System;

namespace Common.Core.Managers
{
    public class MoveManager
    {
        private readonly IProcessingManager _processingManager;
        private readonly IImageState _imageState;
        private LayersSettingsHelper _layersSettingsHelper;

        /// <summary>
        /// Создание класса MoveManager
        /// </summary>
        /// <param name="processingManager">IProcessingManager</param>
        /// <param name="imageState">ImageState</param>
        public MoveManager(IProcessingManager processingManager, IImageState imageState)
        {
            _processingManager = processingManager;
            _imageState = imageState;

            Init();
        }

        /// <summary>
        /// Начало перемещения изображения
        /// </summary>
        public void StartMoveImage()
        {
            MoveOperationStart();
        }

        /// <summary>
        /// Окончание перемещения изображения
        /// </summary>
        public void StopMoveImage()
        {
            // A cancelled operation while stopping is swallowed, so ending a move never throws
            // OperationCanceledException to the caller.
            try
            {
                MoveOperationFinished();
            }
            catch (OperationCanceledException)
            {
                //do nothing
            }
        }

        private void Init()
        {
            _layersSettingsHelper = new LayersSettingsHelper();
        }

        private void MoveOperationStart()
        {
            _processingManager.IsRenderZoom(false);
        }

        private void MoveOperationFinished()
        {
            _processingManager.IsRenderZoom(true);

            var gridSize = _imageState.ImageStateInfo.ImagesGridSize;
            // Zoom rendering is already re-enabled here. A grid with zero or negative width or
            // height skips only the render.
            if (!(gridSize.Width > 0 && gridSize.Height > 0))
                return;

            var renderSetting = _layersSettingsHelper.CreateRenderSettingForZoom(_imageState, true);
            _processingManager.AddRenderOperationZoomAsync(renderSetting, false);
        }
    }
}
