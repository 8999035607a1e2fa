using System;
using Common.Core.Events.HistoryEvents;
using Prism.Events;

namespace Common.Core.Managers
{
    /// <summary>
    /// The local history of a tool that works on one edit of the image while its own view is open
    /// (the studio light): while it runs, the image's move to another history step is told before
    /// it starts and once it is done, so the tool can put its controls away and bring them back.
    /// </summary>
    public class SteplessHistoryManager
    {
        public SteplessHistoryManager(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<StepChanging>().Subscribe(OnStepChanging, ThreadOption.PublisherThread, true);
        }

        public event Action ImageHistoryStepChanging;

        public event Action ImageHistoryStepChanged;

        public event Action HistoryFinished;

        /// <summary>
        /// The edit the local history works on; null while none runs.
        /// </summary>
        public string ImageEditId { get; private set; }

        public void StartLocalHistory(string imageEditId)
        {
            ImageEditId = imageEditId;
        }

        public void FinishLocalHistory()
        {
            if (ImageEditId == null)
            {
                return;
            }

            ImageEditId = null;
            HistoryFinished?.Invoke();
        }

        private void OnStepChanging(bool isChanging)
        {
            if (ImageEditId == null)
            {
                return;
            }

            if (isChanging)
            {
                ImageHistoryStepChanging?.Invoke();
            }
            else
            {
                ImageHistoryStepChanged?.Invoke();
            }
        }
    }
}
