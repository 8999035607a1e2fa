using System;
using System.Threading;
using Common.Core.DataModels.History;
using Common.Core.Managers;
using MiplWrapper;
using PListNet.Nodes;

namespace Common.Core.Models.History
{
    /// <summary>
    /// Records the edits of a document as named history steps, with the tool data each was made with, in the document's history.
    /// </summary>
    public class HistoryService
    {
        private readonly HistoryManager _historyManager;

        public HistoryService(HistoryManager historyManager)
        {
            _historyManager = historyManager ?? throw new ArgumentNullException(nameof(historyManager));
        }

        /// <summary>
        /// The state a document goes back to when a step's own record cannot be read.
        /// </summary>
        public DictionaryNode DefaultStep { get; set; }

        /// <summary>
        /// Records a step unless the edit was cancelled.
        /// </summary>
        public void AddStep(string description, CancellationToken cancellationToken, string historyData = null)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var id = Guid.NewGuid().ToString();
            _historyManager.AddStep(new HistoryStepInfo(id, description, historyData, null, string.Empty,
                ImageOrientationEnum.Default0, id, false));
        }
    }
}
