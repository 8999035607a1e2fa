/*
 * Undoes or redoes a clone-stamp step by rebuilding it from a stored state. ExecuteOperationAsync
 * clears the brush through an overridable reset, replays the stored strokes with each stroke's
 * clone and stamp points, and then restores the state's final points. It restarts rendering and
 * finally hands the memento to the model, whose returned memento becomes the operation's result.
 */
using System;
using System.Threading.Tasks;
using Common.Core.DTO.Brush;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Managers;
using Common.Core.Operations;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Luminar5.UI.Models.Modes.CloneStamp;

namespace Luminar5.UI.Models.Modes.LocalHistory
{
    internal class CloneStampRevertOperation : BaseBrushStrokesRevertOperation<CloneStampLocalHistoryState, CloneAndStampManager>
    {
        protected L5CloneStampModel Model { get; }

        public CloneStampRevertOperation(L5CloneStampModel model, CloneAndStampManager manager, IMemento<CloneStampLocalHistoryState> memento, IImageDocument document)
            : base(manager, model, memento, document)
        {
            Model = model;
        }

        protected override async Task<IMemento> ExecuteOperationAsync(IStatefullObject<CloneStampLocalHistoryState> target, IMemento<CloneStampLocalHistoryState> memento, CloneAndStampManager manager)
        {
            CloneStampLocalHistoryState state = memento.GetData();
            Log.ConsoleOutput(() => $"Revert state: {state.GetInfo()}");

            // Subclasses override this reset; here it only disables rendering and resets the
            // brush, ignoring the tile id.
            await ResetImageDataAsync(state.TiledState).FreeContext();

            state.Strokes.ForEachNullSafe(ApplyStroke);
            // Set after the replay so the manager ends on the state's points rather than the last
            // stroke's.
            SetClonePoint(state.ClonePoint);
            SetStampPoint(state.StampPoint);

            // Render calls are started without waiting; only the model update is awaited.
            manager.ResumeRenderAsync().DontAwait();
            manager.RenderAsync().DontAwait();

            return await target.SetStateAsync(memento);
        }

        protected virtual async Task ResetImageDataAsync(Guid tiledState)
        {
            await Task.CompletedTask.FreeContext();

            await Manager.DisableRenderAsync().FreeContext();

            Manager.ResetBrush();
        }

        protected void ApplyStroke(CloneStroke stroke)
        {
            SetClonePoint(stroke.ClonePoint);
            SetStampPoint(stroke.StampPoint);

            base.ApplyStroke(stroke);
        }

        private void SetStampPoint(Common.Core.Models.Zoom.Points.ImagePoint stateStampPoint)
        {
            // A default point is skipped, leaving the manager's previous stamp point in place.
            if (stateStampPoint != default)
            {
                Manager.SetStampPoint(stateStampPoint);
            }
        }

        private void SetClonePoint(Common.Core.Models.Zoom.Points.ImagePoint clonePoint)
        {
            if (clonePoint != default)
            {
                Manager.SetClonePoint(clonePoint);
            }
        }
    }
}
