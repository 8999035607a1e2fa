/*
 * Implements IProcessingManager over a single IProcessing instance that serves only the main
 * queue. The main enqueue methods, their obsolete aliases and the awaitable main enqueue all
 * forward to that instance, and the fit-to-screen render returns an empty result. Most other
 * queue, render and mode members throw NotSupportedException. The instance comes from the
 * constructor argument or is built by default as a Watermark processing using the settings in
 * AppStorages. Dispose stops processing and then disposes the instance. None of the declared
 * events is raised in this class.
 */
using Common.Core.DataModels;
using Common.Core.Containers;
using Common.Core.Operations;
using Common.Core.Processing;
using Common.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using Common.Core.Interfaces;
using System.Threading.Tasks;

namespace Common.Core.Managers.SpecialProcessing
{
    /// <summary>
    /// Класс, который должен использоваться на данный момент только в unit тестах.
    /// </summary>
    public class SimpleProcessingManager : IProcessingManager, IDisposable
    {
        public event Action<IRenderSetting> RenderStarted;
        public event Action<IRenderResult> RenderFinished;
        public event Action AllProcessingsStopped;
        public event Action<IPropagateExceptionEventArgs<IDisposable>> OperationFailed;
        public event Action ImageLoadStateChanged;

        /// <summary>
        /// Processing is stopped before the instance is disposed, so queued work is halted first.
        /// </summary>
        public void Dispose()
        {
            StopProcessings();
            _processingMain?.Dispose();
        }

        /// <summary>
        /// Assigned once in a constructor and disposed by Dispose, so this manager owns the
        /// instance.
        /// </summary>
        private readonly IProcessing _processingMain = null;

        #region IProcessingManagerBase

        public SimpleProcessingManager(IProcessing processing)
        {
            // A null processing is rejected immediately, so the other members can assume an
            // instance exists.
            _processingMain = processing ?? throw new ArgumentNullException("processing");
        }

        public SimpleProcessingManager()
        {
            // Settings are read from the global app storage once, at construction time.
            ProcessingSettings ps = AppStorages.AppSettings.ProcessingSettings;
            _processingMain = new Core.Processing.Processing(ProcessingTypeEnum.Watermark, ps);
        }
        #endregion

        #region Obsolete

        /// <summary>
        /// Same as EnqueueOperationMain; there is no separate "all" queue here.
        /// </summary>
        public void EnqueueOperationAllMain(ProcessingOperation operation)
        {
            EnqueueOperationMain(operation);
        }

        public void EnqueueOperationsAllMain(IEnumerable<ProcessingOperation> operations)
        {
            // The whole sequence is handed over in one call instead of one operation at a time.
            _processingMain.EnqueueOperations(operations);
        }

        #endregion Obsolete

        #region IProcessingManager

        public void EnqueueOperationMain(ProcessingOperation operation)
        {
            _processingMain.EnqueueOperation(operation);
        }

        public Task<IRenderResult> AddRenderOperationFitToScreenAsync(RenderSetting renderSetting)
        {
            // Returns an already completed task with a null result, so awaiting callers get null
            // and no render happens.
            return Task.FromResult((IRenderResult)null);
        }

        public void StopProcessings()
        {
            _processingMain.StopProcessing();
        }

        /// <summary>
        /// Identical to EnqueueOperationMain under a different name.
        /// </summary>
        public void EnqueueMainOperation(ProcessingOperation operation)
        {
            _processingMain.EnqueueOperation(operation);
        }

        public void EnqueueOperationFitToScreen(ProcessingOperation operation)
        {
            // This queue and every other non-main queue below throw for any input, so callers of
            // this manager must use the main queue only.
            throw new NotSupportedException();
        }

        public void EnqueueOperationZoomAsync(ProcessingOperation operation)
        {
            throw new NotSupportedException();
        }

        public void EnqueueOperationLow(ProcessingOperation operation)
        {
            throw new NotSupportedException();
        }

        public void EnqueueOperationCloneAndStamp(ProcessingOperation operation)
        {
            throw new NotSupportedException();
        }

        public void EnqueueOperationsZoom(IEnumerable<ProcessingOperation> operations)
        {
            throw new NotSupportedException();
        }

        public void EnqueueOperationsLow(IEnumerable<ProcessingOperation> operations)
        {
            throw new NotSupportedException();
        }

        public void EnqueueOperationsCloneAndStamp(IEnumerable<ProcessingOperation> operations)
        {
            throw new NotSupportedException();
        }

        public void StartAddRenderOperations()
        {
            throw new NotSupportedException();
        }

        public void StopAddRenderOperations()
        {
            throw new NotSupportedException();
        }

        public Task<IRenderResult> AddRenderOperationLowAsync(RenderSetting renderSetting)
        {
            throw new NotSupportedException();
        }

        public Task<IRenderResult> AddRenderOperationZoomAsync(RenderSetting renderSetting, bool isForceRender = false)
        {
            throw new NotSupportedException();
        }

        public Task<IRenderResult> AddRenderOperationCloneAndStampAsync(RenderSetting renderSetting)
        {
            throw new NotSupportedException();
        }

        public Task<IRenderResult> AddRenderOperationCopyProcessingAsync(IProcessing processing, RenderSetting renderSetting)
        {
            throw new NotSupportedException();
        }

        public void IsRenderZoom(bool isRenderZoom)
        {
            throw new NotSupportedException();
        }

        public void SetRenderMaskZoom(uint idLayout, bool isRenderMask)
        {
            throw new NotSupportedException();
        }

        public void EnterCloneAndStampMode(IProcessing cloneAndStampProcessing)
        {
            throw new NotSupportedException();
        }

        public void ExitCloneAndStampMode()
        {
            throw new NotSupportedException();
        }

        public void SetImageProcessorUpdateCallback(Action action)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No-op: this manager keeps no registry of processings.
        /// </summary>
        public void RegisterProcessing(IProcessing processing)
        {
        }

        public void UnregisterProcessing(IProcessing processing)
        {
        }

        public IProcessing CreateCopyProcessing(IProcessingExtended processing, ProcessingTypeEnum type, ProcessingSettings settings)
        {
            // All arguments are ignored and the shared main processing is returned, so work sent
            // to this "copy" goes to the main instance.
            return _processingMain;
        }
        public void SubscribeOnRenderFinished(Action<IRenderResult> renderFinished, ProcessingTypeEnum processingType)
        {
            throw new NotSupportedException();
        }

        public void ClearRender()
        {
            throw new NotSupportedException();
        }

        public void ExitEraseMode()
        {
            throw new NotSupportedException();
        }

        public void EnqueueOperationErase(ProcessingOperation operation)
        {
            throw new NotSupportedException();
        }

        public void EnqueueOperationsErase(IEnumerable<ProcessingOperation> operations)
        {
            throw new NotSupportedException();
        }

        public Task<IRenderResult> AddRenderOperationEraseAsync(RenderSetting renderSetting)
        {
            throw new NotSupportedException();
        }

        public void SetRenderMaskErase(uint idLayout, bool isRenderMask)
        {
            throw new NotSupportedException();
        }

        public void EnterEraseMode(IProcessing eraseProcessing)
        {
            throw new NotSupportedException();
        }

        public Task<T> EnqueueOperationFitToScreenAsync<T>(ProcessingOperationWaitable<T> operation)
        {
            throw new NotSupportedException();
        }

        public Task<T> EnqueueOperationZoomAsync<T>(ProcessingOperationWaitable<T> operation)
        {
            throw new NotSupportedException();
        }

        public Task<T> EnqueueOperationLowAsync<T>(ProcessingOperationWaitable<T> operation)
        {
            throw new NotSupportedException();
        }

        public Task<T> EnqueueOperationCloneAndStampAsync<T>(ProcessingOperationWaitable<T> operation)
        {
            throw new NotSupportedException();
        }

        public Task<T> EnqueueOperationEraseAsync<T>(ProcessingOperationWaitable<T> operation)
        {
            throw new NotSupportedException();
        }

        public Task<T> EnqueueOperationMainAsync<T>(ProcessingOperationWaitable<T> operation)
        {
            // The operation's own Task is read before enqueuing and returned, so the caller awaits
            // that task for the result.
            var t = operation.Task;
            _processingMain.EnqueueOperationAsync(operation);
            return t;
        }

        public IProcessing CloneProcessingForAnotherProcessor(IProcessingExtended processing, ProcessingSettings settings)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
