using System.Collections.Generic;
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
            NewBatchCommand = new DelegateCommand(StartNewBatch);
        }

        public int ProcessedCount => _data.ProcessedCount;

        public string ExportDirectory => _data.Settings.NamingSettings.ExportDirectory;

        public DelegateCommand NewBatchCommand { get; }

        public override bool IsRawDevelopApply => AppStorages.AppSettings.IsRawDevelopApplyInLoadImage;

        /// <summary>
        /// The same data starts again with no images, keeping the settings: the error and finish
        /// pages keep the data they were made with.
        /// </summary>
        private void StartNewBatch()
        {
            _data.Files = new List<string>();
            _data.Errors.Clear();
            _data.ProcessedCount = 0;
            NavgateTo?.Invoke(BatchNavigationEnum.Load, _data);
        }

        public override void OnNavigateTo(BatchData data)
        {
        }

        public override void OnClose()
        {
        }
    }
}
