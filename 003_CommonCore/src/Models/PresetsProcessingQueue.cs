/*
 * Serializes preset preview rendering. Requests go into a concurrent queue, and a single chain of
 * passes takes one item at a time, renders its preview with a fresh PresetUpdateModel and reports
 * the bitmap through the item's own ReportPreviewUpdated. The _processing flag marks a running
 * chain, so a new request starts a chain only when none is active. Each pass calls itself again
 * for the next item instead of looping. CleanQueue swaps in a new empty queue and clears the flag,
 * but a pass already running keeps the queue reference it was given.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.Presets;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Unity;

namespace Common.Core.Models
{
    public class PresetsProcessingQueue
    {
        private readonly ICommonLayersManager _layersManager;

        private ConcurrentQueue<PresetUpdateDTO> _processingQueue;
        private bool _processing = false;
        private IFiltersInfo _filtersInfo;

        /// <summary>
        /// Unity builds this class through this constructor. layersManager is required, while
        /// filtersInfo is not checked and goes to each PresetUpdateModel as given.
        /// </summary>
        [InjectionConstructor]
        public PresetsProcessingQueue(ICommonLayersManager layersManager, IFiltersInfo filtersInfo)
        {
            _filtersInfo = filtersInfo;
            _layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
            _processingQueue = new ConcurrentQueue<PresetUpdateDTO>();
        }

        internal void GetPreviewImage(PresetUpdateDTO updateData)
        {
            try
            {
                Enqueue(_processingQueue, updateData);
            }
            catch (OperationCanceledException)
            {
            }
        }

        internal void GetPreviewImage(List<PresetUpdateDTO> updateDataList)
        {
            try
            {
                Enqueue(_processingQueue, updateDataList);
            }
            catch (OperationCanceledException)
            {
            }
        }

        internal void CleanQueue()
        {
            // The compare-exchange installs the new queue only if no other call has swapped it
            // since it was read here.
            var processingQueue = _processingQueue;
            Interlocked.CompareExchange(ref _processingQueue, new ConcurrentQueue<PresetUpdateDTO>(),
                processingQueue);

            _processing = false;
        }

        #region private

        private void Enqueue(ConcurrentQueue<PresetUpdateDTO> processingQueue, PresetUpdateDTO updateData)
        {
            processingQueue.Enqueue(updateData);
            if (!_processing)
            {
                RunQueueAsync(processingQueue);
            }
        }

        /// <summary>
        /// All items are queued before the flag is checked, so a whole batch starts at most one new
        /// pass from this call.
        /// </summary>
        private void Enqueue(ConcurrentQueue<PresetUpdateDTO> processingQueue, List<PresetUpdateDTO> updateDataList)
        {
            for (int i = 0; i < updateDataList.Count; ++i)
            {
                processingQueue.Enqueue(updateDataList[i]);
            }

            if (!_processing)
            {
                RunQueueAsync(processingQueue);
            }
        }

        /// <summary>
        /// async void: the caller regains control at the first await and cannot observe the
        /// outcome. Rendering uses the document's current layer and the crop stored in its image
        /// storage.
        /// </summary>
        private async void RunQueueAsync(ConcurrentQueue<PresetUpdateDTO> processingQueue)
        {
            if (processingQueue.TryDequeue(out var data))
            {
                _processing = true;
                // A cancelled item starts another pass, and this one ends without rendering it.
                if (data.Document.CancellationToken.IsCancellationRequested)
                {
                    RunQueueAsync(processingQueue);
                    return;
                }

                var updateModel = new PresetUpdateModel(_filtersInfo);

                try
                {
                    var bitmap = await updateModel.GetPreviewImage(data.Document, _layersManager, data.Preset,
                        data.Document.CurrentLayer, data.Document.ImageStorage.CropAdjustment);
                    // A null bitmap, or a cancel that arrived during rendering, drops the result
                    // without reporting it and moves on to the next item.
                    if (bitmap == null || data.Document.CancellationToken.IsCancellationRequested)
                    {
                        RunQueueAsync(processingQueue);
                        return;
                    }
                    else
                    {
                        data.ReportPreviewUpdated(new PresetUpdateResult(data.Document, data.Preset, bitmap));
                    }
                }
                catch (OperationCanceledException)
                {
                    RunQueueAsync(processingQueue);
                    return;
                }
            }

            // Re-entry keeps draining until the queue is empty, and only the pass that finds it
            // empty clears the flag.
            if (!processingQueue.IsEmpty)
            {
                RunQueueAsync(processingQueue);
                return;
            }
            _processing = false;
        }

        #endregion
    }
}
