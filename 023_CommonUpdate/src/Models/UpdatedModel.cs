/*
 * Backs the up-to-date screen: it supplies the running application's version and raises
 * UpdateFinished when the user confirms.
 */
using Common.Update.Interfaces;
using System;

namespace Common.Update.Models
{
    public class UpdatedModel
    {
        private readonly IVersionHelper _versionHelper;

        public Action UpdateFinished { get; set; }

        public UpdatedModel(IVersionHelper versionHelper)
        {
            _versionHelper = versionHelper;
        }

        public void FinishUpdating()
        {
            UpdateFinished?.Invoke();
        }

        public string GetApplicationVersion()
        {
            return _versionHelper.GetApplicationVersion();
        }
    }
}
