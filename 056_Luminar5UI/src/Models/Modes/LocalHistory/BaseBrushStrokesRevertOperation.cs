/*
 * Shared base for revert operations that replay brush strokes. The constructor binds the manager,
 * the model that receives the restored state and the memento to restore, and helpers apply one
 * stroke or reload a saved tile snapshot into the document's current layer.
 */
using System.Threading;
using Common.Core.DTO.Brush;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Operations;
using Common.Infrastructure.Common.Extensions;

namespace Luminar5.UI.Models.Modes.LocalHistory
{
    public abstract class BaseBrushStrokesRevertOperation<TState, TManager> : RevertibleOperation<TState, TManager>
        where TState : ILocalHistoryState
        where TManager : IBrushManager
    {
        protected IImageDocument ImageDocument { get; }
        private readonly CancellationToken _token = CancellationToken.None;

        protected BaseBrushStrokesRevertOperation(TManager manager, IStatefullObject<TState> model, IMemento<TState> memento, IImageDocument imageDocument)
        {
            ImageDocument = imageDocument;

            SetManager(manager);
            SetTarget(model);
            SetState(memento);
        }

        protected void ApplyStroke(Stroke stroke)
        {
            Manager.StartBrush();

            Manager.SetBrushSetting(stroke.Settings);
            // The stroke task is started without waiting for it, so FinishBrush follows right
            // after it begins.
            Manager.StrokeAsync(stroke).DontAwait();

            Manager.FinishBrush();
        }

        /// <summary>
        /// The token is never cancelled, so the load cannot be stopped from here.
        /// </summary>
        protected void LoadTiledImageData(System.Guid tiledState)
        {
            ImageDocument.TiledImageDataManager
                .LoadTiledImageData(ImageDocument, tiledState, ImageDocument.CurrentLayer, _token);
        }
    }
}
