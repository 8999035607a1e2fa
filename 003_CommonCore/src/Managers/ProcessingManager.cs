/*
 * Routes work and renders to four processings created in the constructor, plus two mode
 * processings created on demand. All shared state is guarded by one lock object. Renders can be
 * held by a nested counter and released together, and zoom renders can be switched off. Mode
 * processings are made lazily from a copy of the main processor and leave the manager when they
 * stop. StopProcessings sets _isStopping, which ends lazy creation and unregistering and raises
 * AllProcessingsStopped once, after everything has ended. Dispose stops and then disposes every
 * registered processing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Operations;
using Common.Core.Processing;
using Common.Infrastructure.Enums;
using MiplWrapper;

namespace Common.Core.Managers
{
    /// <summary>
    /// The processings of one document. The fit-to-screen, zoom and low-resolution views are each
    /// rendered by a processing of their own, and the main processing takes the work that shows
    /// nothing; each holds its own copy of the document, so what changes the document goes to all
    /// four. The clone-and-stamp and erase tools work on a copy of the main processing while their
    /// mode is on. The events of every registered processing are raised as the manager's.
    /// </summary>
    public class ProcessingManager : IProcessingManager
    {
        /// <summary>
        /// Guards the processings list, mode fields, hold counter, held renders, subscriber map and
        /// stopping flags. Monitor locks are reentrant, which the mode getters rely on, because
        /// they call Enter...Mode and RegisterProcessing while holding this lock.
        /// </summary>
        private readonly object _sync = new object();
        private readonly ProcessingSettings _settings;
        /// <summary>
        /// Gives each RenderOperation its id; shared by every processing of this manager.
        /// </summary>
        private readonly IOpreationIdGenerator _idGenerator = new OpreationIdGenerator();
        private readonly IProcessing _processingMain;
        private readonly IProcessing _processingFitToScreen;
        private readonly IProcessing _processingZoom;
        private readonly IProcessing _processingLow;
        private readonly List<IProcessing> _processings = new List<IProcessing>();
        /// <summary>
        /// Holds one multicast delegate per processing type. Handlers are only ever added here.
        /// </summary>
        private readonly Dictionary<ProcessingTypeEnum, Action<IRenderResult>> _renderFinishedByType = new Dictionary<ProcessingTypeEnum, Action<IRenderResult>>();

        /// <summary>
        /// Renders added between StartAddRenderOperations and StopAddRenderOperations, queued
        /// together by the last stop.
        /// </summary>
        private readonly List<(IProcessing Processing, RenderOperation Operation)> _heldRenderOperations = new List<(IProcessing, RenderOperation)>();

        /// <summary>
        /// Null while the mode is off; read and written under _sync.
        /// </summary>
        private IProcessing _processingCloneAndStamp;
        private IProcessing _processingErase;
        /// <summary>
        /// The depth of nested Start/StopAddRenderOperations calls; renders are held while it is
        /// above zero.
        /// </summary>
        private int _countAddRenderOperations;
        /// <summary>
        /// Volatile because IsRenderZoom writes it and AddRenderOperationZoomAsync reads it without
        /// taking the lock.
        /// </summary>
        private volatile bool _isRenderZoom = true;
        /// <summary>
        /// Once true, it stays true: no more mode processings are created, and stopped processings
        /// stay registered so the all-stopped check can still see them.
        /// </summary>
        private bool _isStopping;
        /// <summary>
        /// Makes AllProcessingsStopped fire at most once.
        /// </summary>
        private bool _isAllStopped;

        public event Action<IRenderSetting> RenderStarted;
        public event Action<IRenderResult> RenderFinished;
        public event Action<IPropagateExceptionEventArgs<IDisposable>> OperationFailed;
        public event Action AllProcessingsStopped;
        public event Action ImageLoadStateChanged;

        public ProcessingManager(ProcessingSettings settings)
        {
            _settings = settings;
            _processingMain = CreateProcessing(ProcessingTypeEnum.Main);
            _processingFitToScreen = CreateProcessing(ProcessingTypeEnum.FitToScreen);
            _processingZoom = CreateProcessing(ProcessingTypeEnum.Zoom);
            _processingLow = CreateProcessing(ProcessingTypeEnum.Low);

            // The others take copies of the zoom processor, so its processor is the one that tells
            // when the image it holds has loaded further.
            _processingZoom.SetMiplImageProcessorUpdateCallback(() => ImageLoadStateChanged?.Invoke());
        }

        /// <summary>
        /// Built anew on each access. Its order is the order in which the four receive broadcast
        /// operations.
        /// </summary>
        private IEnumerable<IProcessing> AllMain => new[] { _processingMain, _processingFitToScreen, _processingZoom, _processingLow };

        #region Operations

        public void EnqueueOperationAllMain(ProcessingOperation operation)
        {
            foreach (var processing in AllMain)
            {
                // The same operation instance is handed to all four queues.
                processing.EnqueueOperation(operation);
            }
        }

        public void EnqueueOperationsAllMain(IEnumerable<ProcessingOperation> operations)
        {
            // Taken once, as the caller may refill its batch afterwards.
            var batch = operations?.ToList();
            // A null sequence stays null and is passed as null to each processing.
            foreach (var processing in AllMain)
            {
                processing.EnqueueOperations(batch);
            }
        }

        public void EnqueueOperationMain(ProcessingOperation operation) => _processingMain.EnqueueOperation(operation);

        public Task<T> EnqueueOperationMainAsync<T>(ProcessingOperationWaitable<T> operation) => _processingMain.EnqueueOperationAsync(operation);

        public void EnqueueOperationFitToScreen(ProcessingOperation operation) => _processingFitToScreen.EnqueueOperation(operation);

        public Task<T> EnqueueOperationFitToScreenAsync<T>(ProcessingOperationWaitable<T> operation) => _processingFitToScreen.EnqueueOperationAsync(operation);

        /// <summary>
        /// Despite its name, this overload returns nothing; the generic overload below returns the
        /// waitable task.
        /// </summary>
        public void EnqueueOperationZoomAsync(ProcessingOperation operation) => _processingZoom.EnqueueOperation(operation);

        public Task<T> EnqueueOperationZoomAsync<T>(ProcessingOperationWaitable<T> operation) => _processingZoom.EnqueueOperationAsync(operation);

        public void EnqueueOperationsZoom(IEnumerable<ProcessingOperation> operations) => _processingZoom.EnqueueOperations(operations);

        public void EnqueueOperationLow(ProcessingOperation operation) => _processingLow.EnqueueOperation(operation);

        public Task<T> EnqueueOperationLowAsync<T>(ProcessingOperationWaitable<T> operation) => _processingLow.EnqueueOperationAsync(operation);

        public void EnqueueOperationsLow(IEnumerable<ProcessingOperation> operations) => _processingLow.EnqueueOperations(operations);

        /// <summary>
        /// The clone-and-stamp and erase calls may create their mode processing as a side effect;
        /// see GetProcessingCloneAndStamp.
        /// </summary>
        public void EnqueueOperationCloneAndStamp(ProcessingOperation operation) => GetProcessingCloneAndStamp().EnqueueOperation(operation);

        public Task<T> EnqueueOperationCloneAndStampAsync<T>(ProcessingOperationWaitable<T> operation) => GetProcessingCloneAndStamp().EnqueueOperationAsync(operation);

        public void EnqueueOperationsCloneAndStamp(IEnumerable<ProcessingOperation> operations) => GetProcessingCloneAndStamp().EnqueueOperations(operations);

        public void EnqueueOperationErase(ProcessingOperation operation) => GetProcessingErase().EnqueueOperation(operation);

        public Task<T> EnqueueOperationEraseAsync<T>(ProcessingOperationWaitable<T> operation) => GetProcessingErase().EnqueueOperationAsync(operation);

        public void EnqueueOperationsErase(IEnumerable<ProcessingOperation> operations) => GetProcessingErase().EnqueueOperations(operations);

        /// <summary>
        /// The render caches of the document's processings are emptied, in order with their work.
        /// </summary>
        public void ClearRender() => EnqueueOperationAllMain(new ClearCacheOperation());

        #endregion

        #region Render

        public void StartAddRenderOperations()
        {
            lock (_sync)
            {
                // A counter rather than a flag, so nested pairs hold renders until the outermost
                // stop.
                _countAddRenderOperations++;
            }
        }

        public void StopAddRenderOperations()
        {
            List<(IProcessing Processing, RenderOperation Operation)> held;
            lock (_sync)
            {
                // An unmatched stop at zero is ignored, so the count never goes negative. Only the
                // stop that brings the count to zero releases the held renders. For example, after
                // two starts and three renders, the first stop leaves the count at 1 and queues
                // nothing; the second stop queues the three renders in the order they were added.
                if (_countAddRenderOperations == 0 || --_countAddRenderOperations > 0)
                {
                    return;
                }

                // Copied and cleared under the lock, then queued outside it, so no processing is
                // called while _sync is held.
                held = _heldRenderOperations.ToList();
                _heldRenderOperations.Clear();
            }

            foreach (var (processing, operation) in held)
            {
                // Uses EnqueueOperation, not the async form, because callers already hold
                // operation.Task, which was returned when the render was held.
                processing.EnqueueOperation(operation);
            }
        }

        public Task<IRenderResult> AddRenderOperationLowAsync(RenderSetting renderSetting) => AddRenderOperation(_processingLow, renderSetting);

        /// <summary>
        /// While the image is moved the zoom view is not rendered (the result is null), unless the
        /// render is forced.
        /// </summary>
        public Task<IRenderResult> AddRenderOperationZoomAsync(RenderSetting renderSetting, bool isForceRender = false)
        {
            // When zoom rendering is off and the render is not forced, nothing is queued or held,
            // and the caller gets an already completed task with null.
            if (!_isRenderZoom && !isForceRender)
            {
                return Task.FromResult<IRenderResult>(null);
            }

            return AddRenderOperation(_processingZoom, renderSetting);
        }

        public Task<IRenderResult> AddRenderOperationFitToScreenAsync(RenderSetting renderSetting) => AddRenderOperation(_processingFitToScreen, renderSetting);

        public Task<IRenderResult> AddRenderOperationCloneAndStampAsync(RenderSetting renderSetting) => AddRenderOperation(GetProcessingCloneAndStamp(), renderSetting);

        public Task<IRenderResult> AddRenderOperationEraseAsync(RenderSetting renderSetting) => AddRenderOperation(GetProcessingErase(), renderSetting);

        /// <summary>
        /// The processing does not have to be registered, but its render still follows the hold
        /// counter.
        /// </summary>
        public Task<IRenderResult> AddRenderOperationCopyProcessingAsync(IProcessing processing, RenderSetting renderSetting) => AddRenderOperation(processing, renderSetting);

        public void IsRenderZoom(bool isRenderZoom) => _isRenderZoom = isRenderZoom;

        /// <summary>
        /// Goes straight to the zoom processing, bypassing both the hold counter and the zoom
        /// render switch.
        /// </summary>
        public void SetRenderMaskZoom(uint idLayout, bool isRenderMask) => _processingZoom.SetRenderMask(idLayout, isRenderMask);

        public void SetRenderMaskErase(uint idLayout, bool isRenderMask) => GetProcessingErase().SetRenderMask(idLayout, isRenderMask);

        public void SubscribeOnRenderFinished(Action<IRenderResult> renderFinished, ProcessingTypeEnum processingType)
        {
            lock (_sync)
            {
                // When the type has no entry, subscribers is null, and null plus a delegate gives
                // just the new delegate. Adding the same handler twice makes it run twice.
                _renderFinishedByType.TryGetValue(processingType, out var subscribers);
                _renderFinishedByType[processingType] = subscribers + renderFinished;
            }
        }

        private Task<IRenderResult> AddRenderOperation(IProcessing processing, RenderSetting renderSetting)
        {
            // Created before the hold check, so a held render can return its Task straight away.
            var operation = new RenderOperation(_idGenerator, renderSetting);
            lock (_sync)
            {
                // The target processing is fixed when the render is held, not when it is released.
                if (_countAddRenderOperations > 0)
                {
                    _heldRenderOperations.Add((processing, operation));
                    return operation.Task;
                }
            }

            return processing.EnqueueOperationAsync(operation);
        }

        #endregion

        #region Modes

        public void EnterCloneAndStampMode(IProcessing cloneAndStampProcessing)
        {
            // Any previous mode processing is stopped first, so at most one clone-and-stamp
            // processing is current.
            ExitCloneAndStampMode();
            // Registered before it becomes current, so its events are wired before the getter can
            // hand it out.
            RegisterProcessing(cloneAndStampProcessing);
            lock (_sync)
            {
                _processingCloneAndStamp = cloneAndStampProcessing;
            }
        }

        /// <summary>
        /// The mode's processing runs what it was given, then ends and leaves the manager.
        /// </summary>
        public void ExitCloneAndStampMode()
        {
            IProcessing processing;
            lock (_sync)
            {
                // Cleared under the lock and stopped outside it. Outside shutdown,
                // OnProcessingStopped later unregisters the stopped processing.
                processing = _processingCloneAndStamp;
                _processingCloneAndStamp = null;
            }

            processing?.StopProcessing();
        }

        public void EnterEraseMode(IProcessing eraseProcessing)
        {
            ExitEraseMode();
            RegisterProcessing(eraseProcessing);
            lock (_sync)
            {
                _processingErase = eraseProcessing;
            }
        }

        public void ExitEraseMode()
        {
            IProcessing processing;
            lock (_sync)
            {
                processing = _processingErase;
                _processingErase = null;
            }

            // Same pattern as ExitCloneAndStampMode, for the erase processing.
            processing?.StopProcessing();
        }

        /// <summary>
        /// The clone-and-stamp work enters its mode with a copy of the main processing when it
        /// is not on.
        /// </summary>
        private IProcessing GetProcessingCloneAndStamp()
        {
            lock (_sync)
            {
                // While stopping, no new mode is created, and the call falls back to the main
                // processing, so clone-and-stamp work then runs on main.
                if (_processingCloneAndStamp == null && !_isStopping)
                {
                    EnterCloneAndStampMode(CreateModeProcessing(ProcessingTypeEnum.CloneAndStamp));
                }

                return _processingCloneAndStamp ?? _processingMain;
            }
        }

        private IProcessing GetProcessingErase()
        {
            lock (_sync)
            {
                // Same lazy creation and fallback as for clone-and-stamp.
                if (_processingErase == null && !_isStopping)
                {
                    EnterEraseMode(CreateModeProcessing(ProcessingTypeEnum.Erase));
                }

                return _processingErase ?? _processingMain;
            }
        }

        /// <summary>
        /// A processing whose first work takes a copy of the main processor as it is once the work
        /// queued on the main processing before has run.
        /// </summary>
        private IProcessing CreateModeProcessing(ProcessingTypeEnum processingType)
        {
            var processing = new Processing.Processing(processingType, _settings);
            // Queued on main before the copy's first operation, so the copy reflects every
            // operation queued on main before this call.
            var processor = _processingMain.EnqueueOperationAsync(new PauseOperation<MiplImageProcessor>(main => main.CopyMiplImageProcessor()));
            processing.EnqueueOperation(new PauseOperation<bool>(copy =>
            {
                // Blocks the new processing's queue until main has produced the copy. If the copy
                // failed on main, GetResult rethrows its exception inside this operation.
                copy.SetMiplProcessor(processor.GetAwaiter().GetResult());
                return true;
            }));
            return processing;
        }

        #endregion

        #region Processings

        public void RegisterProcessing(IProcessing processing)
        {
            lock (_sync)
            {
                // Null and repeat registrations are ignored, so the event wiring below happens
                // once per processing.
                if (processing == null || _processings.Contains(processing))
                {
                    return;
                }

                _processings.Add(processing);
            }

            // These are plain assignments, so they replace any handlers the processing already
            // had. The lambdas read this manager's events at call time, so subscribers added later
            // are reached too.
            processing.RenderStarted = setting => RenderStarted?.Invoke(setting);
            processing.RenderFinished = OnRenderFinished;
            processing.OperationFailed = args => OperationFailed?.Invoke(args);
            processing.ProcessingStopped = OnProcessingStopped;
        }

        public void UnregisterProcessing(IProcessing processing)
        {
            lock (_sync)
            {
                // Remove returns false for a processing that is not registered, and that
                // processing is left untouched.
                if (processing == null || !_processings.Remove(processing))
                {
                    return;
                }
            }

            processing.RenderStarted = null;
            processing.RenderFinished = null;
            processing.OperationFailed = null;
            processing.ProcessingStopped = null;
        }

        /// <summary>
        /// The copy is the caller's, who registers it when its events are to be the manager's.
        /// </summary>
        public IProcessing CreateCopyProcessing(IProcessingExtended processing, ProcessingTypeEnum type, ProcessingSettings settings)
        {
            // The copy is not registered, so its events don't reach this manager, and
            // StopProcessings and Dispose skip it.
            return new Processing.Processing(processing.CopyMiplImageProcessor(), type, settings);
        }

        public IProcessing CloneProcessingForAnotherProcessor(IProcessingExtended processing, ProcessingSettings settings)
        {
            // Keeps the source's processing type.
            return CreateCopyProcessing(processing, processing.ProcessingType, settings);
        }

        /// <summary>
        /// Each processing runs what it holds and then ends; AllProcessingsStopped is raised once,
        /// when the last of them has ended.
        /// </summary>
        public void StopProcessings()
        {
            IProcessing[] processings;
            lock (_sync)
            {
                // Set before the snapshot is taken, so a mode processing requested after this
                // point is not created.
                _isStopping = true;
                processings = _processings.ToArray();
            }

            foreach (var processing in processings)
            {
                // When a processing reports that it has stopped, OnProcessingStopped now keeps it
                // registered and checks whether all have stopped.
                processing.StopProcessing();
            }
        }

        public void Dispose()
        {
            // Stops first, so _isStopping keeps every processing registered and the snapshot below
            // covers all of them.
            StopProcessings();
            IProcessing[] processings;
            lock (_sync)
            {
                processings = _processings.ToArray();
            }

            foreach (var processing in processings)
            {
                // Includes a current mode processing; unregistered copies are left to whoever
                // created them.
                processing.Dispose();
            }
        }

        private IProcessing CreateProcessing(ProcessingTypeEnum processingType)
        {
            var processing = new Processing.Processing(processingType, _settings);
            // The four fixed processings are registered here, so their events are wired from the
            // start.
            RegisterProcessing(processing);
            return processing;
        }

        private void OnRenderFinished(IRenderResult result)
        {
            // The general event fires first, then the handlers for the result's processing type.
            // The lookup is done under the lock and the calls outside it.
            RenderFinished?.Invoke(result);
            Action<IRenderResult> subscribers;
            lock (_sync)
            {
                _renderFinishedByType.TryGetValue(result.ProcessingType, out subscribers);
            }

            subscribers?.Invoke(result);
        }

        /// <summary>
        /// A processing that ends while the manager runs (one whose mode was left) leaves it.
        /// </summary>
        private void OnProcessingStopped(IProcessing processing)
        {
            bool isAllStopped;
            lock (_sync)
            {
                // Outside shutdown, a stopped processing is one whose mode was left, so it is
                // unregistered and the all-stopped check is skipped. UnregisterProcessing takes
                // the lock again, which is allowed because the lock is reentrant.
                if (!_isStopping)
                {
                    UnregisterProcessing(processing);
                    return;
                }

                // Every registered processing must report IsProcessingStopped. _isAllStopped
                // ensures that only the first callback to see this raises the event.
                isAllStopped = !_isAllStopped && _processings.All(item => item.IsProcessingStopped);
                _isAllStopped |= isAllStopped;
            }

            if (isAllStopped)
            {
                // Raised outside the lock.
                AllProcessingsStopped?.Invoke();
            }
        }

        #endregion
    }
}
