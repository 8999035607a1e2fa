/*
 * Serves the update description screen: it loads release notes on a pool thread and formats the
 * available version. It then either starts the download, raising LoadUpdate first so the progress
 * screen appears, or cancels and ends the flow.
 */
using System;

using Common.Update.Interfaces;

namespace Common.Update.Models
{
    public class UpdateDescriptionModel
    {
        private readonly IRequestHelper _requestHelper;
        public Action LoadUpdate { get; set; }
        public Action UpdateFinished { get; set; }
        public Action<string> DescriptionLoaded { get; set; }

        public UpdateDescriptionModel(IRequestHelper requestHelper)
        {
            _requestHelper = requestHelper;
        }


        public void GetUpdateDecriptionAsync()
        {
            // DescriptionLoaded is raised on the pool thread.
            System.Threading.Tasks.Task.Run(() => { GetUpdateDescription(); });
        }

        private void GetUpdateDescription()
        {
            string description = _requestHelper.GetUpdateDescription();
            DescriptionLoaded?.Invoke(description);
        }

        public string GetUpdateVersion()
        {
            Version fileVersion = new Version(_requestHelper.GetActualVersion());
            return $"{fileVersion.Major}.{fileVersion.Minor}.{fileVersion.Build} ({fileVersion.Revision})";
        }

        public void InstallUpdate()
        {
            // LoadUpdate comes first so the progress view model subscribes before the download
            // raises LoadingStarted.
            LoadUpdate?.Invoke();
            _requestHelper.DownloadApplicationAsync();
        }

        public void RemindLater()
        {
            _requestHelper.FinishUpdate();
            UpdateFinished?.Invoke();
        }
    }
}
