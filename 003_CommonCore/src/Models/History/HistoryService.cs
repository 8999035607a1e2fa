using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Common.Core.Helpers.Files;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.Document;
using Common.Infrastructure.Interfaces;
using PListNet.Nodes;

namespace Common.Core.Models.History
{
    /// <summary>
    /// Records the edits of a document as history steps and moves the document between them. Each step is the
    /// document's state written to the step file the cache keeps under the step's id; undo, redo and going to a step
    /// restore the document from that file.
    /// </summary>
    public class HistoryService
    {
        private readonly HistoryManager _historyManager;
        private readonly IImageDocument _document;
        private readonly IRenderManager _renderManager;
        private readonly ILayersManager _layersManager;
        private readonly IBrushService _brushService;

        /// <summary>
        /// The application's identity is not kept: the step writer reads the version it records from the
        /// application itself.
        /// </summary>
        public HistoryService(HistoryManager historyManager, IImageDocument document, IRenderManager renderManager,
            ILayersManager layersManager, IBrushService brushService, IApplicationInfo applicationInfo)
        {
            _historyManager = historyManager ?? throw new ArgumentNullException(nameof(historyManager));
            _document = document ?? throw new ArgumentNullException(nameof(document));
            _renderManager = renderManager;
            _layersManager = layersManager;
            _brushService = brushService;
        }

        /// <summary>
        /// Raised before and after a step is written, so that the document is not torn down in between.
        /// </summary>
        public event Action SaveHistoryStepStarted;

        public event Action SaveHistoryStepFinished;

        /// <summary>
        /// The state a document goes back to when a step's own record cannot be read: the document as it was loaded.
        /// </summary>
        public DictionaryNode DefaultStep { get; private set; }

        public void CreateDefaultStep()
        {
            DefaultStep = new SerializeDocument(_document).CreateHistoryStep().Step;
        }

        /// <summary>
        /// Starts the history anew with one step, the document as it is now.
        /// </summary>
        public void CreateFirstStep()
        {
            _historyManager.SetSteps(new[] { SaveStep(ImageDocumentParser.FirstStepName, null, true) }, 0);
        }

        /// <summary>
        /// Takes the steps a document's history was saved with, the document being at activeStepNumber.
        /// </summary>
        public void CreateHistory(List<HistoryStepInfo> steps, int activeStepNumber)
        {
            _historyManager.SetSteps(steps, activeStepNumber);
        }

        /// <summary>
        /// Records the document's state as a step after the current one, unless the edit was cancelled. The steps
        /// undone before are dropped, and with them a save checkpoint set on one of them.
        /// </summary>
        public void AddStep(string description, CancellationToken cancellationToken, string historyData = null)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (_document.LastSavedHistoryStep > _historyManager.CurrentStepIndex)
            {
                _document.LastSavedHistoryStep = -1;
            }

            _historyManager.AddStep(SaveStep(description, historyData, false));
        }

        public bool GetCanUndo()
        {
            return _historyManager.CurrentStepIndex > 0;
        }

        public bool GetCanRedo()
        {
            return _historyManager.CurrentStepIndex < _historyManager.Steps.Count - 1;
        }

        public int GetIndexOfCurrentHistoryStep()
        {
            return _historyManager.CurrentStepIndex;
        }

        /// <summary>
        /// True when the document is at the step of the given index, the one it was saved at.
        /// </summary>
        public bool IsCheckPoint(int index)
        {
            return index == _historyManager.CurrentStepIndex;
        }

        public Task Undo<T>(T document, IDeserializeSpecific<T> deserializeSpecific, CancellationToken cancellationToken)
            where T : IImageDocument
        {
            return GetCanUndo()
                ? GoToStepAsync(document, deserializeSpecific, _historyManager.CurrentStepIndex - 1, cancellationToken)
                : Task.CompletedTask;
        }

        public Task Redo<T>(T document, IDeserializeSpecific<T> deserializeSpecific, CancellationToken cancellationToken)
            where T : IImageDocument
        {
            return GetCanRedo()
                ? GoToStepAsync(document, deserializeSpecific, _historyManager.CurrentStepIndex + 1, cancellationToken)
                : Task.CompletedTask;
        }

        /// <summary>
        /// Moves the document to the step with the given id; a step the history does not hold, or the current one,
        /// changes nothing.
        /// </summary>
        public Task ToStepAsync<T>(T document, IDeserializeSpecific<T> deserializeSpecific, string guid,
            CancellationToken cancellationToken)
            where T : IImageDocument
        {
            var index = _historyManager.Steps.ToList().FindIndex(step => step.Guid == guid);
            return index < 0 || index == _historyManager.CurrentStepIndex
                ? Task.CompletedTask
                : GoToStepAsync(document, deserializeSpecific, index, cancellationToken);
        }

        private Task GoToStepAsync<T>(T document, IDeserializeSpecific<T> deserializeSpecific, int index,
            CancellationToken cancellationToken)
            where T : IImageDocument
        {
            cancellationToken.ThrowIfCancellationRequested();
            return _historyManager.SetCurrentStepAsync(document, deserializeSpecific, _renderManager, _layersManager,
                _brushService, index, cancellationToken);
        }

        private HistoryStepInfo SaveStep(string name, string historyData, bool isFirstStep)
        {
            SaveHistoryStepStarted?.Invoke();
            try
            {
                var id = Guid.NewGuid().ToString();
                var serializer = new SerializeDocument(_document);
                var (state, step, cropDescription) = serializer.CreateHistoryStep();
                serializer.SaveHistoryStep(id, step);
                return new HistoryStepInfo(id, name, historyData, null, PListHelper.ConvertNodeToString(cropDescription),
                    state.ImageOrientation, id, isFirstStep);
            }
            finally
            {
                SaveHistoryStepFinished?.Invoke();
            }
        }
    }
}
