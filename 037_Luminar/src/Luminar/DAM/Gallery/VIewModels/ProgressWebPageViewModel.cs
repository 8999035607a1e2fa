using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Web.DataModels;
using Common.Web.Interfaces;
using Common.WebBrowser.ViewModels;

namespace Luminar.DAM.Gallery.VIewModels
{
    /// <summary>
    /// The web pages site's progress page while photos are published: the export's progress and
    /// the step the publishing has reached (exporting, uploading, done).
    /// </summary>
    public class ProgressWebPageViewModel : WebViewModel
    {
        private double _exportingProgress;
        private int _step;

        public ProgressWebPageViewModel(IWebBrowserSettings settings,
                                        ISpecialWebHelper specialWebHelper,
                                        IInternetConnectionMonitor connectionMonitor,
                                        IDispatcher dispatcher)
            : base(settings, specialWebHelper, connectionMonitor, dispatcher)
        {
        }

        /// <summary> The share of photos exported, 0 to 1. </summary>
        public double ExportingProgress
        {
            get => _exportingProgress;
            private set => SetProperty(ref _exportingProgress, value);
        }

        /// <summary> 0 while exporting, 1 while uploading, 2 when the page is published. </summary>
        public int Step
        {
            get => _step;
            private set => SetProperty(ref _step, value);
        }

        public void UpdateExportingProgress(double progress) => ExportingProgress = progress;

        public void GoToNextStep() => Step++;
    }
}
