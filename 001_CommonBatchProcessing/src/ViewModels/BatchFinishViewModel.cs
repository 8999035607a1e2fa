using Common.BatchProcessing.DataModels;
using Common.BatchProcessing.Enums;
using Common.BatchProcessing.ViewModels.Base;
using Common.Core.Containers;
using Prism.Commands;

namespace Common.BatchProcessing.ViewModels
{
    /// <summary>
    /// The last page: how many images were written and where; from here a new batch starts.
    /// </summary>
    public class BatchFinishViewModel : BatchBaseViewModel
    {
        private readonly BatchData _data;

        public BatchFinishViewModel(BatchData data)
        {
            _data = data;
            NewBatchCommand = new DelegateCommand(() => NavgateTo?.Invoke(BatchNavigationEnum.Load, new BatchData()));
        }

        public int ProcessedCount => _data.ProcessedCount;

        public string ExportDirectory => _data.Settings.NamingSettings.ExportDirectory;

        public DelegateCommand NewBatchCommand { get; }

        public override bool IsRawDevelopApply => AppStorages.AppSettings.IsRawDevelopApplyInLoadImage;

        public override void OnNavigateTo(BatchData data)
        {
        }

        public override void OnClose()
        {
        }
    }
}
