/*
 * Turns the shared show-progress and hide-progress events into one true or false state event,
 * delivered on the UI thread.
 */
using System;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics;
using Prism.Events;

namespace Common.GLImageView.Models
{
    /// <summary>
    /// Tells whether the image is being processed: from the processing progress being shown until
    /// it is hidden.
    /// </summary>
    public class ProcessingStateModel
    {
        public event Action<bool> ImageProcessingStateChanged;

        public ProcessingStateModel() : this(EventContainer.EventInstance.EventAggregator)
        {
        }

        public ProcessingStateModel(IEventAggregator eventAggregator)
        {
            // Each show reports true and each hide reports false, with no counting: show, show,
            // hide gives true, true, false even though one progress may still be shown.
            eventAggregator.GetEvent<ShowProgress>().Subscribe(OnShowProgress, ThreadOption.UIThread);
            eventAggregator.GetEvent<HideProgress>().Subscribe(OnHideProgress, ThreadOption.UIThread);
        }

        private void OnShowProgress(ProgressInfo progressInfo)
        {
            ImageProcessingStateChanged?.Invoke(true);
        }

        private void OnHideProgress()
        {
            ImageProcessingStateChanged?.Invoke(false);
        }
    }
}
