/*
 * Undoes or redoes an erase step by rebuilding the mask from scratch. With rendering disabled, it
 * resets the brush, creates a controller, clears the mask and cached processors, and replays the
 * stored strokes, each with its own brush mode. It then loads the saved tile snapshot, resumes
 * rendering and passes the memento to the model.
 */
using System.Threading.Tasks;
using Common.Core.DTO.Brush;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.State;
using Common.Core.Operations;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;

namespace Luminar5.UI.Models.Modes.LocalHistory
{
    public class EraseRevertOperation : BaseBrushStrokesRevertOperation<BrushLocalHistoryState, EraseManager>
    {
        private readonly EraseManager _manager;

        internal EraseRevertOperation(IStatefullObject<BrushLocalHistoryState> model, EraseManager manager, IImageDocument imageDocument, Memento<BrushLocalHistoryState> memento)
            : base(manager, model, memento, imageDocument)
        {
            _manager = manager;
        }

        protected override async Task<IMemento> ExecuteOperationAsync(IStatefullObject<BrushLocalHistoryState> target, IMemento<BrushLocalHistoryState> memento, EraseManager manager)
        {
            await manager.DisableRenderAsync().FreeContext();

            await manager.ResetBrushAsync().FreeContext();

            // Strokes are replayed only after the mask is cleared, so the result holds just the
            // stored strokes.
            Manager.CreateController();
            manager.StartReceiveMask();
            manager.ClearMask();

            manager.ClearCacheProcessors();

            BrushLocalHistoryState state = memento.GetData();
            state.Strokes.ForEachNullSafe(ApplyStroke);
            LoadTiledImageData(state.TiledState);

            await manager.ResumeRenderAsync().FreeContext();
            manager.RenderFitToScreen();

            // The zoom render is started without waiting; the state update below is awaited.
            manager.RenderZoomAsync().DontAwait();

            return await target.SetStateAsync(memento).FreeContext();
        }

        private async Task CreateBrushControllerAsync()
        {
            await Manager.CreateMiplBrushControllerAsync(ImageDocument.BaseLayer.ID).FreeContext();
        }

        /// <summary>
        /// Each stroke sets its own brush mode first, so histories that mix modes replay each
        /// stroke in its own mode.
        /// </summary>
        protected void ApplyStroke(EraseStroke stroke)
        {
            Manager.SetBrushMode(stroke.BrushMode);
            base.ApplyStroke(stroke);
        }
    }
}
