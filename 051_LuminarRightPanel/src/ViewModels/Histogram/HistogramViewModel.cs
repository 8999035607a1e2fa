/*
 * Exposes the current histogram as a bindable ImageSource, plus a command that cycles the
 * histogram type. It owns a HistogramModel and subscribes to it before calling Init, so it
 * receives the initial histogram. Each new image is marshalled through the dispatcher before the
 * bound property is set.
 */
using System;
using System.Windows.Media;
using Common.Core.Images.Bitmap;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Special;
using Common.MVVM;
using Common.Web.Helpers;
using Luminar.RightPanel.Models;
using Prism.Commands;

namespace Luminar.RightPanel.ViewModels.Histogram
{
    public class HistogramViewModel : ObservableItem
    {
        private readonly IDispatcher _dispatcher;
        private readonly HistogramModel _histogramModel;
        private ImageSource _histogramImage;
        private DelegateCommand _histogramChangeCommand;

        public ImageSource HistogramImage
        {
            get => _histogramImage;
            set
            {
                if (_histogramImage != value)
                {
                    _histogramImage = value;
                    RaisePropertyChanged(nameof(HistogramImage));
                }
            }
        }

        public DelegateCommand HistogramChangeCommand =>
            _histogramChangeCommand ??= new DelegateCommand(HistogramChangeCommandExecute);

        public HistogramViewModel(IHistogramManager histogramManager, IDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            _histogramModel = new HistogramModel(histogramManager);
            // Subscribe before Init, because Init raises HistogramChanged right away.
            _histogramModel.HistogramChanged += OnHistogramChanged;
            _histogramModel.Init();
        }

        private void OnHistogramChanged(IImageControl histogram)
        {
            // Only bitmap-backed controls are shown. A null histogram or any other control type
            // leaves the previous image in place.
            if (histogram is BitmapImageControl image)
            {
                // BeginInvoke queues the assignment on the dispatcher without blocking the thread
                // that raised the event.
                _dispatcher.BeginInvoke(new Action(() => HistogramImage = image.Source));
            }
        }

        private void HistogramChangeCommandExecute()
        {
            _histogramModel.SelectNextHistogram();
            // The analytics event is sent after the switch and carries no payload.
            Analytics.Send(AnalyticsEventsEnum.HistogramTypeChanged, null);
        }
    }
}
