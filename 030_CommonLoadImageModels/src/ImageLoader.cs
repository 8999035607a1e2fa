/*
 * Subscribes on construction to image-add requests on the shared Prism event aggregator, delivered
 * on the UI thread, and holds helpers that publish show and hide progress events on that same
 * aggregator.
 */
using System;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics;
using Prism.Events;

namespace Common.LoadImage.Models
{
    public class ImageLoader
    {
        protected readonly IEventAggregator _eventAggregator;

        public ImageLoader()
        {
            // The aggregator must be assigned before Init runs, because Init subscribes through
            // it.
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            Init();
        }

        private void Init()
        {
            // Passing false keeps only a weak reference, so the subscription lasts only while this
            // loader is referenced elsewhere.
            _eventAggregator.GetEvent<ImageAddRequestEvent>().Subscribe(OnAddImages, ThreadOption.UIThread, false);
        }

        private void OnAddImages(string imagePath)
        {
        }

        private void RaiseShowProgress(string message)
        {
            _eventAggregator.GetEvent<ShowProgress>().Publish(new BlockingProgressInfo(message));
        }

        private void RaiseHideProgress()
        {
            _eventAggregator.GetEvent<HideProgress>().Publish();
        }
    }
}
