/*
 * Runs metadata updates on one long-running background worker started by the constructor. Callers
 * enqueue UpdateImageMetadataModel batches at high or low priority. On each wake, from a signal or
 * a 200 ms timeout, the worker runs every high-priority batch. While no folder import is in
 * progress, it also runs one low-priority batch, flushes the collected exif results and removals
 * in groups of up to 300, and fires any pending finish callback. Restart starts a new worker, and
 * the old one exits because its task id no longer matches _workerTask.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Mediators;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Luminar.DAM.Core.Models.Metadata
{
  /// <summary>
  /// Queue to update metadata.
  /// </summary>
  public class UpdateMetadataQueue : IRestartable
  {
    private const int UpdateImagesCount = 300;
    private readonly TimeSpan _idleSpinTimeout = TimeSpan.FromMilliseconds(200);
    private readonly ConcurrentQueue<UpdateImageMetadataModel> _queueModelsLowPriority;
    private readonly ConcurrentQueue<UpdateImageMetadataModel> _queueModelsHighPriority;
    private readonly ManualResetEventSlim _resetEvent;
    private readonly IImagesManager _imagesManager;
    private readonly MetadataModel _exivUpdateModel;
    private Action _finishLowPriorityAction;
    private Action _finishHighPriorityAction;
    private volatile Task _workerTask;
    /// <summary>
    /// Queue sizes seen at the previous check. A flush happens when a size stays the same across
    /// two checks, meaning no new results arrived in between.
    /// </summary>
    public int _previousImageUpdateExifCountCheck;
    public int _previousImageRemovedCountCheck;

    /// <summary>
    /// Gets a value indicating whether [is running].
    /// </summary>
    /// <value>
    /// <c>true</c> if [is running]; otherwise, <c>false</c>.
    /// </value>
    public bool IsRunning { get; private set; }

    public ConcurrentQueue<UpdateMetadataArg> _updateMetadata;
    public ConcurrentQueue<IDAMImageModel> _imagesToRemove;
    public ConcurrentQueue<UpdateMetadataArg> _addImages;

    /// <summary>
    /// Occurs when update metadata finished.
    /// </summary>
    public event Action FinishMetadataUpdating;

    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateMetadataQueue"/> class.
    /// </summary>
    public UpdateMetadataQueue(IImagesManager imagesManager, MetadataModel exivUpdateModel)
    {
      _queueModelsLowPriority = new ConcurrentQueue<UpdateImageMetadataModel>();
      _queueModelsHighPriority = new ConcurrentQueue<UpdateImageMetadataModel>();
      _resetEvent = new ManualResetEventSlim();
      _imagesManager = imagesManager;
      _exivUpdateModel = exivUpdateModel;
      _updateMetadata = new ConcurrentQueue<UpdateMetadataArg>();
      _imagesToRemove = new ConcurrentQueue<IDAMImageModel>();
      // The worker starts at construction, so enqueued work is picked up without calling Restart.
      InitTask();
    }

    /// <summary>
    /// Enqueue an action to add metadata into queue.
    /// </summary>
    public void EnqueueUpdateMetadataLow(UpdateImageMetadataModel model)
    {
      _queueModelsLowPriority.Enqueue(model);
      _resetEvent.Set();
    }

    /// <summary>
    /// Enqueue an action to add metadata into queue.
    /// </summary>
    public void EnqueueUpdateMetadataHigh(UpdateImageMetadataModel model)
    {
      _queueModelsHighPriority.Enqueue(model);
      _resetEvent.Set();
    }

    /// <summary>
    /// Stops updating.
    /// </summary>
    public void Stop()
    {
      // Clearing IsRunning and setting the event wakes the worker so it leaves its loop. All
      // pending batches and collected results are discarded, and the event is rearmed afterwards.
      IsRunning = false;
      _resetEvent.Set();
      while (_queueModelsLowPriority.TryDequeue(out _)) ;
      while (_queueModelsHighPriority.TryDequeue(out _)) ;
      while (_updateMetadata.TryDequeue(out _)) ;
      while (_imagesToRemove.TryDequeue(out _)) ;
      _resetEvent.Reset();
    }

    public void Restart()
    {
      Stop();
      InitTask();
    }

    private void InitTask()
    {
      // IsRunning must be set and _workerTask assigned before Start; otherwise the new task's
      // first check in UpdateImagesEvents could fail and it would exit at once.
      IsRunning = true;
      Task task = new Task(UpdateImagesEvents,
        CancellationToken.None,
        TaskCreationOptions.LongRunning);
      _workerTask = task;
      task.Start(TaskScheduler.Default);
    }

    private void UpdateImagesEvents()
    {
      // Only the task held in _workerTask keeps looping, so after Restart the previous worker
      // exits at its next check.
      while (IsRunning && Task.CurrentId == _workerTask?.Id)
      {
        _ = _resetEvent.Wait(_idleSpinTimeout);
        // Reset after the wait so the next wait blocks until a new signal or the timeout.
        _resetEvent.Reset();

        // Checked again because Stop or Restart may have run during the wait.
        if (IsRunning && Task.CurrentId == _workerTask?.Id)
        {
          try
          {
            ExecuteOperations();
          }
          catch (Exception e)
          {
            // Errors are logged and the loop goes on, so one failing pass does not stop the
            // worker; the rest of that pass is skipped.
            Log.Error("Error in UpdateImagesEvents", e);
          }
        }
      }
    }

    private void ExecuteOperations()
    {
      // All high-priority batches are drained first and run even during folder imports. Their
      // results wait in the queues until the import ends.
      while (_queueModelsHighPriority.TryDequeue(out UpdateImageMetadataModel item))
      {
        UpdateMetadata(item);
      }

      if (!_imagesManager.IsFoldersImporting)
      {
        // At most one low-priority batch runs per pass, and only when no high-priority batch
        // arrived meanwhile.
        if (_queueModelsHighPriority.IsEmpty &&
            _queueModelsLowPriority.TryDequeue(out UpdateImageMetadataModel model))
        {
          UpdateMetadata(model);
        }

        // Flushes and finish callbacks run only while no folder import is in progress.
        RaiseExifUpdated();
        RaiseImagesRemoved();
        RaiseIfUpdateFinished();
      }
    }

    /// <summary>
    /// Sets the low priority finish action.
    /// </summary>
    public void SetLowPriorityFinishAction()
    {
      // Copies the event's current subscribers; handlers added later are not included.
      _finishLowPriorityAction = FinishMetadataUpdating;
    }

    /// <summary>
    /// Sets the high priority finish action.
    /// </summary>
    public void SetHighPriorityFinishAction()
    {
      _finishHighPriorityAction = FinishMetadataUpdating;
    }

    private void UpdateMetadata(UpdateImageMetadataModel model)
    {
      if (model != null)
      {
        model.UpdateExiv();

        // Exif results are dropped when the token is cancelled or the catalog node is removed, but
        // the removals below are queued either way.
        if (!model.Token.IsCancellationRequested && model.CanUpdate())
        {
          model.ImageExifs?.ForEach(_updateMetadata.Enqueue);
        }

        model.ImagesToRemove?.ForEach(_imagesToRemove.Enqueue);
      }
    }

    private void RaiseExifUpdated()
    {
      int count = _updateMetadata.Count;
      if (count != 0)
      {
        // Flushes when a full group of 300 is waiting or the size is unchanged since the last
        // pass. For example, 120 followed by 120 flushes 120, while 120 followed by 150 only
        // records 150 and waits.
        if (count >= UpdateImagesCount || _previousImageUpdateExifCountCheck == count)
        {
          int i = 0;
          List<UpdateMetadataArg> model = new();
          // Takes at most 300 items and leaves the rest for a later pass. Stopping ends this loop
          // early.
          while (i < UpdateImagesCount && IsRunning && _updateMetadata.TryDequeue(out UpdateMetadataArg imageModel))
          {
            model.Add(imageModel);
            i++;
          }

          // If the queue was stopped, the items already dequeued are dropped rather than written.
          if (IsRunning)
          {
            _exivUpdateModel.UpdateImagesExif(model);
          }
          // Example: with 350 waiting, 300 go now. The 50 left are recorded on the next pass and
          // flushed on the one after that if unchanged.
          _previousImageUpdateExifCountCheck = 0;
          return;
        }
      }

      // Reached for an empty queue or a still-changing one. Recording 0 for an empty queue keeps a
      // later count from matching a stale value.
      _previousImageUpdateExifCountCheck = count;
    }

    private void RaiseImagesRemoved()
    {
      int count = _imagesToRemove.Count;
      if (count != 0)
      {
        // Same grouping rule as RaiseExifUpdated, applied to images marked for removal.
        if (count >= UpdateImagesCount || _previousImageRemovedCountCheck == count)
        {
          int i = 0;
          List<IDAMImageModel> model = new();
          while (i < UpdateImagesCount && IsRunning && _imagesToRemove.TryDequeue(out IDAMImageModel imageModel))
          {
            model.Add(imageModel);
            i++;
          }

          if (IsRunning)
          {
            _exivUpdateModel.RemoveImages(model);
          }
          _previousImageRemovedCountCheck = 0;
          return;
        }
      }

      _previousImageRemovedCountCheck = count;
    }

    private void RaiseIfUpdateFinished()
    {
      // Each finish action fires once, because it is cleared before it is invoked. Both checks use
      // the shared _updateMetadata, so results from either priority delay both actions, while
      // pending removals are ignored.
      if (_queueModelsLowPriority.IsEmpty && _updateMetadata.IsEmpty && _finishLowPriorityAction != null)
      {
        Action localAction = _finishLowPriorityAction;
        _finishLowPriorityAction = null;
        localAction?.Invoke();
      }
      if (_queueModelsHighPriority.IsEmpty && _updateMetadata.IsEmpty && _finishHighPriorityAction != null)
      {
        Action localAction = _finishHighPriorityAction;
        _finishHighPriorityAction = null;
        localAction?.Invoke();
      }
    }
  }
}
