/*
 * Runs a version check on a thread-pool thread and reports the outcome through
 * CheckUpdateFinished. FinishUpdating passes the end of an update to the request helper, then
 * raises UpdateFinished. An exception thrown while fetching the version is swallowed and reported
 * as false.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Logics;
using Common.MVVM;
using Common.Update.Interfaces;
using Microsoft.Win32;
using Prism.Ioc;
using System;
using System.Threading.Tasks;
using Unity;

namespace Common.Update.Models
{
    public class CheckUpdateModel
    {
        private readonly IRequestHelper _requestHelper;
        private readonly IVersionHelper _versionHelper;

        public Action UpdateFinished;
        public Action<bool> CheckUpdateFinished;

        public CheckUpdateModel(IRequestHelper requestHelper, IVersionHelper versionHelper)
        {
            _requestHelper = requestHelper;
            _versionHelper = versionHelper;
        }


        public void CheckForUpdatesAsync()
        {
            // The task is not awaited, so CheckUpdateFinished is raised on a background thread
            // rather than on the caller's thread.
            Task.Run(() => { CheckForUpdates(); });
        }

        private void CheckForUpdates()
        {
            string actualVersion = string.Empty;

            try
            {
                actualVersion = _requestHelper.GetActualVersion();
            }
            catch { }
            // True only when a non-empty version string came back and IsVersionActual accepted it;
            // a failed request leaves the string empty, so the result is false.
            CheckUpdateFinished?.Invoke(!string.IsNullOrEmpty(actualVersion) && _versionHelper.IsVersionActual(actualVersion));
        }

        public void FinishUpdating()
        {
            _requestHelper.FinishUpdate();
            UpdateFinished?.Invoke();
        }
    }
}
