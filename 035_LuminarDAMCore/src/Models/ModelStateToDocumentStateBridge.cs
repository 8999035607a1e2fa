/*
 * Carries an image model's current history state over to what the user sees. If the model is the
 * selected one and an editing document is open, the document's history moves to the model's
 * current state Guid. Otherwise a fresh preview of the model is queued.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Luminar.Core.Documents;
using Luminar.Core.Storages;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Storages;

namespace Luminar.DAM.Core.Models
{
    public class ModelStateToDocumentStateBridge : IImageModelToDocumentBridge
    {
        private readonly LuminarStorage _luminarStorage;
        private readonly DAMStorage _DAMStorage;
        private readonly IPreviewManager _previewManager;
        private readonly IDeserializeSpecific<ILuminarImageDocument> _deserializeSpecific;

        internal ModelStateToDocumentStateBridge(
            IDeserializeSpecific<ILuminarImageDocument> deserializeSpecific, 
            DAMStorage damStorage, 
            LuminarStorage luminarStorage,
            IPreviewManager previewManager)
        {
            _deserializeSpecific = deserializeSpecific.OrThrowIfNull(nameof(deserializeSpecific));
            _DAMStorage = damStorage.OrThrowIfNull(nameof(damStorage));
            _luminarStorage = luminarStorage.OrThrowIfNull(nameof(luminarStorage));
            _previewManager = previewManager.OrThrowIfNull(nameof(previewManager));
        }

        public async Task SetCurrentStepAsync(IDAMImageModel imageModel, CancellationToken cancellationToken)
        {
            // Both conditions must hold. A selected model without an open document falls through
            // to the preview path.
            if (imageModel == _DAMStorage.SelectedModel && _luminarStorage.CurrentImageDocument != null)
            {
                var document = _luminarStorage.CurrentImageDocument;
                await document.HistoryService.ToStepAsync(document, _deserializeSpecific, imageModel.CurrentState.Guid,
                    cancellationToken).ConfigureAwait(false);
                // Returning here keeps the open document from also queuing a preview.
                return;
            }

            // The preview is delivered back through the model's own SetImagePreview callback.
            var parameters = new ImageGetPreviewParameters(imageModel, _previewManager.GetNeededPreviewSize(),
                            imageModel.SetImagePreview, false);
            // The queued refresh uses CancellationToken.None rather than the caller's token, and
            // runs at NormalThird sub-priority.
            _previewManager.EnqueueUpdatePreview(parameters, CancellationToken.None, SubPriorityEnum.NormalThird);
        }
    }
}
