/*
 * Shows the failed files of a batch, each paired with its error text, read straight from the
 * shared BatchData. Its only command sends that same BatchData back to the error summary page
 * through NavgateTo.
 */
using System.Collections.Generic;
using Common.BatchProcessing.DataModels;
using Common.BatchProcessing.Enums;
using Common.BatchProcessing.ViewModels.Base;
using Common.Core.Containers;
using Prism.Commands;

namespace Common.BatchProcessing.ViewModels
{
    /// <summary>
    /// The files that failed, each with its error.
    /// </summary>
    public class ErrorListViewModel : BatchBaseViewModel
    {
        private readonly BatchData _data;

        public ErrorListViewModel(BatchData data)
        {
            _data = data;
            BackCommand = new DelegateCommand(() => NavgateTo?.Invoke(BatchNavigationEnum.Error, _data));
        }

        /// <summary>
        /// Exposes the Errors collection itself rather than a copy.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> Errors => _data.Errors;

        public DelegateCommand BackCommand { get; }

        public override bool IsRawDevelopApply => AppStorages.AppSettings.IsRawDevelopApplyInLoadImage;

        public override void OnNavigateTo(BatchData data)
        {
        }

        public override void OnClose()
        {
        }
    }
}
