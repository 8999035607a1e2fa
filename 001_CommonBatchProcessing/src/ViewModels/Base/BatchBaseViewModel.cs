/*
 * Base for each page of the batch dialog. The navigator sets NavgateTo so a page can request the
 * next page, calls OnNavigateTo when it reuses some pages, and calls OnClose when closing.
 */
using Common.BatchProcessing.DataModels;
using Common.BatchProcessing.Enums;
using Common.MVVM;
using System;

namespace Common.BatchProcessing.ViewModels.Base
{
    public abstract class BatchBaseViewModel : ObservableItem
    {
        public bool IsShowHeader { get; set; }

        public int Height { get; set; }
        public int Width { get; set; }

        public Action<BatchNavigationEnum, BatchData> NavgateTo { get; set; }

        public abstract bool IsRawDevelopApply { get; }

        public abstract void OnNavigateTo(BatchData data);

        public abstract void OnClose();
    }
}
