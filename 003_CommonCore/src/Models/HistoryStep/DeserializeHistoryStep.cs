/*
 * Restores a saved history step into an open image document, either from a parsed plist dictionary
 * or from a step file already on disk. The dictionary overload writes the dictionary to a uniquely
 * named binary step file, hands that path to the path overload, and deletes the file afterwards.
 * The path overload can mark the constructor's layers manager as loading, then runs a new
 * SetHistoryStepDocumentModel over the file. It reports the error that model returns, the index of
 * the current layer, and whether the image orientation changed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Models.Document;
using Common.Core.Models.History;
using PListNet;
using PListNet.Nodes;

namespace Common.Core.Models.HistoryStep
{
    /// <summary>
    /// Restores a history step into an open document through SetHistoryStepDocumentModel; the brush it is handed
    /// follows a restored orientation.
    /// </summary>
    public class DeserializeHistoryStep : IDeserializeHistoryStep
    {
        /// <summary>
        /// Used only to start and stop the loading state; the restore itself uses the layersManager
        /// passed to each call, which can be a different instance.
        /// </summary>
        private readonly IUIController _uiController;
        private readonly ILayersManager _layersManager;
        private readonly IBrushService _brushService;

        public DeserializeHistoryStep(IUIController uiController, ILayersManager layersManager, IBrushService brushService)
        {
            _uiController = uiController ?? throw new ArgumentNullException(nameof(uiController));
            _layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
            // Stored as given, with no null check, and only passed on to each
            // SetHistoryStepDocumentModel.
            _brushService = brushService;
        }

        /// <summary>
        /// The parsed step is written to a step file of its own in the document's history folder for the time of the
        /// restore.
        /// </summary>
        public async Task<IDeserializeHistoryStepResult> SetHistoryStep<T>(T document,
            IDeserializeSpecific<T> deserializeSpecific, IRenderManager renderManager, ILayersManager layersManager,
            DictionaryNode rootNode, CancellationToken cancellationToken, bool canSetDocumentLoading = true)
            where T : IImageDocument
        {
            // A new GUID for each call keeps repeated or overlapping restores from writing to the
            // same step file.
            var pathToStep = document.CacheManager.GetNameHistoryStepFile(Guid.NewGuid().ToString());
            SerializeDocument.Save(rootNode, pathToStep, PListFormat.Binary);
            try
            {
                return await SetHistoryStep(document, deserializeSpecific, renderManager, layersManager, pathToStep,
                    cancellationToken, canSetDocumentLoading);
            }
            finally
            {
                // Runs on success, error and cancellation alike, so the step file written above is
                // removed once the restore returns or throws.
                System.IO.File.Delete(pathToStep);
            }
        }

        /// <summary>
        /// With canSetDocumentLoading the document shows as loading while the step is restored.
        /// </summary>
        public async Task<IDeserializeHistoryStepResult> SetHistoryStep<T>(T document,
            IDeserializeSpecific<T> deserializeSpecific, IRenderManager renderManager, ILayersManager layersManager,
            string pathToStep, CancellationToken cancellationToken, bool canSetDocumentLoading = true)
            where T : IImageDocument
        {
            // Read before the restore and compared afterwards, so a step that flips or rotates the
            // image gives OrientationCanged true.
            var orientation = document.FlipRotateImageManager.FlipRotateInfo.GetImageOrientation();
            if (canSetDocumentLoading)
            {
                _layersManager.StartDocumentLoad();
            }

            try
            {
                var error = await new SetHistoryStepDocumentModel(_uiController, renderManager, layersManager, _brushService)
                    .SetStep(document, deserializeSpecific, pathToStep, cancellationToken);
                return new DeserializeHistoryStepResult(error, string.Empty)
                {
                    CurrentLayerPosition = document.Layers.IndexOf(document.CurrentLayer),
                    OrientationCanged = orientation != document.FlipRotateImageManager.FlipRotateInfo.GetImageOrientation()
                };
            }
            finally
            {
                // Tested against the same flag as the start, so each StartDocumentLoad has exactly
                // one StopDocumentLoad, even when SetStep throws.
                if (canSetDocumentLoading)
                {
                    _layersManager.StopDocumentLoad();
                }
            }
        }
    }
}
