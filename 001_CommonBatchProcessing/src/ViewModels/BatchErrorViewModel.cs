/*
 * Backs the page reached when a batch ended with failed images. It reads the error count and the
 * processed count straight from the shared BatchData. Its two commands pass that same BatchData on
 * through NavgateTo, one to the error list and one to the finish page.
 */
using Common.BatchProcessing.DataModels;
using Common.BatchProcessing.Enums;
using Common.BatchProcessing.ViewModels.Base;
using Common.Core.Containers;
using Prism.Commands;

namespace Common.BatchProcessing.ViewModels
{
    /// <summary>
    /// The page shown when some images failed: how many, with the way to their list.
    /// </summary>
    public class BatchErrorViewModel : BatchBaseViewModel
    {
        private readonly BatchData _data;

        public BatchErrorViewModel(BatchData data)
        {
            _data = data;
            ShowErrorListCommand = new DelegateCommand(() => NavgateTo?.Invoke(BatchNavigationEnum.ErrorList, _data));
            FinishCommand = new DelegateCommand(() => NavgateTo?.Invoke(BatchNavigationEnum.Finish, _data));
        }

        /// <summary>
        /// Computed on each read, so it reflects the Errors collection as it stands when the view
        /// asks.
        /// </summary>
        public int ErrorsCount => _data.Errors.Count;

        public int ProcessedCount => _data.ProcessedCount;

        public DelegateCommand ShowErrorListCommand { get; }

        public DelegateCommand FinishCommand { get; }

        public override bool IsRawDevelopApply => AppStorages.AppSettings.IsRawDevelopApplyInLoadImage;

        public override void OnNavigateTo(BatchData data)
        {
        }

        public override void OnClose()
        {
        }
    }
}
