/*
 * Clone-stamp undo variant that restores pixels from a saved tile snapshot. With rendering off, it
 * finishes the current clone-stamp session and writes its result back to the document, then loads
 * the saved tiles. It re-renders the layers from the zoom processor and prepares clone-and-stamp
 * on the model again before strokes are replayed.
 */
using System.Threading.Tasks;
using Common.Core.DTO.Brush;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Infrastructure.Common.Extensions;
using Luminar5.UI.Models.Modes.CloneStamp;

namespace Luminar5.UI.Models.Modes.LocalHistory
{
    internal class CloneStampTiledRevertOperation : CloneStampRevertOperation
    {
        public CloneStampTiledRevertOperation(L5CloneStampModel model, CloneAndStampManager manager, IMemento<CloneStampLocalHistoryState> memento, IImageDocument document)
            : base(model, manager, memento, document) { }

        protected override async Task ResetImageDataAsync(System.Guid tiledState)
        {
            await Manager.DisableRenderAsync().FreeContext();

            await ResetCloneStampAsync().FreeContext();

            LoadTiledImageData(tiledState);

            await ImageDocument.LayersManager.CopyProcessorFromZoomAndRenderAsync(ImageDocument).FreeContext();

            await Model.PrepareCloneAndStampAsync();
        }

        private async Task ResetCloneStampAsync()
        {
            // FinishAsync yields the tile id for the finished session's data, which is then
            // attached to the document.
            System.Guid tiledState = await Manager.FinishAsync().FreeContext();
            await Manager.CopyCloneAndStampResultAsync().FreeContext();
            Manager.SetTiledImageDataToDocument(ImageDocument, tiledState);
        }
    }
}
