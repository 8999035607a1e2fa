/*
 * Base for brush-stroke modes that record each finished stroke as a local undo step. NavigateTo
 * opens local history and starts from an empty state plus a snapshot of it. Each non-empty stroke
 * then updates CurrentState through the subclass, turns the snapshot taken before it into a
 * memento and revert operation for the operation manager, and takes a new snapshot. Undo and redo
 * come back through SetStateAsync, which swaps in the stored state on the dispatcher and returns a
 * memento of the state it replaced. NavigateFrom clears both states and closes local history.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Core.DTO.Brush;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Models.State;
using Common.Core.Models.Zoom.Points;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using MiplWrapper;
using DispatcherPriority = Common.Infrastructure.ApplicationEnvironment.DispatcherPriority;

namespace Luminar5.UI.Models.Modes.Base
{
    public abstract class BaseStrokesModel<TState, TManager> : IStatefullObject<TState>
        where TState : ILocalHistoryState
        where TManager : IBrushManager
    {
        protected TState CurrentState { get; private set; }

        protected BrushSettingWrapper BrushSettings { get; private set; }

        public event Action<TState> StateChanged;

        /// <summary>
        /// Snapshot of the state before the next stroke; it becomes the undo memento when that
        /// stroke finishes.
        /// </summary>
        private TState _previewsState;

        private readonly IOperationManager _operationManager;
        private readonly IDispatcher _dispatcher;

        protected BaseStrokesModel(IOperationManager operationManager, IDispatcher dispatcher)
        {
            _operationManager = operationManager;
            _dispatcher = dispatcher;
        }

        protected bool IsMaskChanged { get; set; }
        protected bool IsApplied { get; set; }

        public virtual void StopStroke(IReadOnlyCollection<ImagePoint> points)
        {
            // A stroke with no points adds nothing to history.
            if (points.HasItems())
            {
                AddStroke(points);
                AddOperationToRevertStack();
            }
        }

        protected abstract void AddStroke(IReadOnlyCollection<ImagePoint> points);

        protected abstract IRevertibleOperation<TState, TManager> CreateRevertOperation(Memento<TState> memento);

        public async Task<IMemento<TState>> SetStateAsync(IMemento<TState> state)
        {
            return await _dispatcher.InvokeAsync(() => SetState(state));
        }

        protected abstract IMemento<TState> CreateMemento(TState state);

        public virtual void NavigateTo(IImageDocument document)
        {
            _operationManager.StartLocalHistory();
            ResetCurrentState();
        }

        public virtual void NavigateFrom()
        {
            _previewsState = default;
            CurrentState = default;
            _operationManager.FinishLocalHistory();
        }
        protected void ResetCurrentState()
        {
            CurrentState = CreateEmptyState();
            CreatePreviewsStateFromCurrent();
        }

        protected void RaiseCurrentStateChanged()
        {
            StateChanged?.Invoke(CurrentState);
        }

        protected abstract void SetStateAfterRevertFinished();
        protected virtual void SetBrushSettings(BrushSettingWrapper brushSetting)
        {
            BrushSettings = brushSetting;
        }

        protected void AddOperationToRevertStack()
        {
            // With no snapshot, as after NavigateFrom cleared it, no step is recorded, but a fresh
            // snapshot is still taken below.
            if (_previewsState != null)
            {
                Memento<TState> memento = new Memento<TState>(_previewsState);
                IRevertibleOperation<TState, TManager> operation = CreateRevertOperation(memento);
                _operationManager.Add(operation, memento);

                // A new step invalidates any redo entries left from earlier undos.
                _operationManager.ClearRedoStack();

                Log.ConsoleOutput(() => $"Add step to local history: {_previewsState.GetInfo()}");

                _previewsState = default;
            }

            CreatePreviewsStateFromCurrent();
        }

        /// <summary>
        /// Runs on the dispatcher. The incoming state becomes current and a new snapshot is taken
        /// from it, so the next stroke's undo returns here; the replaced state comes back as a
        /// memento the caller can keep to reverse this change.
        /// </summary>
        private IMemento<TState> SetState(IMemento<TState> state)
        {
            // Passes the current settings back through the virtual setter so an override can
            // reapply them.
            SetBrushSettings(BrushSettings);
            TState oldState = CurrentState;
            CurrentState = state.GetData();

            RaiseCurrentStateChanged();

            CreatePreviewsStateFromCurrent();

            // Example: a restored state with 0 strokes sets IsApplied true and IsMaskChanged
            // false; with 3 strokes the two flags flip.
            IsApplied = CurrentState.StrokesCount == 0;
            IsMaskChanged = CurrentState.StrokesCount != 0;

            SetStateAfterRevertFinished();

            return CreateMemento(oldState);
        }

        private void CreatePreviewsStateFromCurrent()
        {
            _previewsState = CreateState();
        }

        protected abstract TState CreateState();

        protected abstract TState CreateEmptyState();
    }
}
