/*
 * Relays the request helper's download events (start size, progress, finish flag) to its own
 * actions, and launches the downloaded installer. InstallUpdate starts the file at GetDownloadPath
 * with its folder as the working directory, then shuts the application down whether or not the
 * start succeeded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

using Common.Update.Interfaces;

namespace Common.Update.Models
{
    public class LoadUpdateModel
    {
        private readonly IRequestHelper _requestHelper;
        public Action<double> LoadingStarted;
        public Action<double> ProgressChanged;
        public Action<bool> UpdateLoaded;
        public Action UpdateFinished;

        public LoadUpdateModel(IRequestHelper requestHelper)
        {
            _requestHelper = requestHelper;
            // Handlers are added to the helper's actions, so every LoadUpdateModel built on the
            // same helper receives them.
            _requestHelper.ProgressChanged += OnProgressChanged;
            _requestHelper.LoadingStarted += OnLoadingStarted;
            _requestHelper.LoadingFinished += OnLoadingFinished;
        }

        private void OnLoadingFinished(bool isSuccess)
        {
            UpdateLoaded?.Invoke(isSuccess);
        }

        private void OnProgressChanged(double progress)
        {
            ProgressChanged?.Invoke(progress);
        }

        private void OnLoadingStarted(double size)
        {
            LoadingStarted?.Invoke(size);
        }

        public void FinishUpdating()
        {
            _requestHelper.FinishUpdate();
            UpdateFinished?.Invoke();
        }

        public void InstallUpdate()
        {
            string path = _requestHelper.GetDownloadPath();

            ProcessStartInfo processInfo = new ProcessStartInfo(path)
            {
                WorkingDirectory = Path.GetDirectoryName(path) ?? string.Empty
            };

            try
            {
                Process.Start(processInfo);
            }
            catch { }

            Application.Current.Shutdown();
        }

        public bool CanInstallUpdate()
        {
            // Serves as the Install command's CanExecute, so the button is enabled once the file
            // exists.
            return File.Exists(_requestHelper.GetDownloadPath());
        }
    }
}
