using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common.BatchProcessing.DataModels;
using Common.BatchProcessing.Enums;
using Common.BatchProcessing.ViewModels.Base;
using Common.Core.Containers;
using Common.Core.Interfaces.Filters;
using Common.Core.Managers;
using Common.Core.MiplModels;
using Common.Files.Export;
using Common.Localizer.Helpers;
using MiplWrapper;
using Prism.Commands;

namespace Common.BatchProcessing.ViewModels
{
    /// <summary>
    /// Writes every image of the batch with its settings, one after another on a worker task,
    /// then moves to the finish page, or to the error page when any image failed.
    /// </summary>
    public class ProcessingViewModel : BatchBaseViewModel
    {
        private readonly CommonWrapper _wrapper = new CommonWrapper();
        // The filters a preset names; applying the batch preset needs the editor's document
        // processing, which this part does not hold, so images are written without it.
        private readonly IFiltersInfo _filtersInfo;
        private BatchData _data;
        private CancellationTokenSource _cancellation;
        private volatile bool _isClosed;
        private int _progress;
        private string _currentFileName;

        public ProcessingViewModel(BatchData data, IFiltersInfo filtersInfo)
        {
            Width = 700;
            Height = 437;
            _data = data;
            _filtersInfo = filtersInfo;
            CancelCommand = new DelegateCommand(() => _cancellation?.Cancel());
        }

        public int Progress
        {
            get => _progress;
            private set => SetProperty(ref _progress, value);
        }

        public int Total => _data.Files.Count;

        public string CurrentFileName
        {
            get => _currentFileName;
            private set => SetProperty(ref _currentFileName, value);
        }

        /// <summary>
        /// Stops after the image being written; the images written so far stay.
        /// </summary>
        public DelegateCommand CancelCommand { get; }

        public override bool IsRawDevelopApply => AppStorages.AppSettings.IsRawDevelopApplyInLoadImage;

        public void StartProcessing()
        {
            _cancellation = new CancellationTokenSource();
            var token = _cancellation.Token;
            _data.Errors.Clear();
            _data.ProcessedCount = 0;
            Progress = 0;

            Task.Run(() =>
            {
                foreach (var file in _data.Files.ToArray())
                {
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    CurrentFileName = file;
                    try
                    {
                        ProcessFile(file);
                        _data.ProcessedCount++;
                    }
                    catch (Exception e)
                    {
                        _data.Errors[file] = e.Message;
                    }

                    Progress++;
                }

                // A closed dialog has no page to move to.
                if (!_isClosed)
                {
                    var next = _data.Errors.Count > 0 ? BatchNavigationEnum.Error : BatchNavigationEnum.Finish;
                    Application.Current.Dispatcher.Invoke(() => NavgateTo?.Invoke(next, _data));
                }
            });
        }

        public override void OnNavigateTo(BatchData data)
        {
            _data = data;
            RaisePropertyChanged(nameof(Total));
        }

        public override void OnClose()
        {
            _isClosed = true;
            _cancellation?.Cancel();
        }

        /// <summary>
        /// Reads the image at its resized size and writes it in the chosen format.
        /// </summary>
        private void ProcessFile(string file)
        {
            var settings = _data.Settings;
            var size = settings.ResizeSettings.GetSize(_wrapper.GetImageSize(file));
            var flag = IsRawDevelopApply ? ImageOpenFlagWrapper.RawDevelopApply : ImageOpenFlagWrapper.Default;

            using (var image = _wrapper.OpenImage(file, size, flag))
            {
                if (image == null)
                {
                    throw new Exception(TranslatorExtension.Translate("Incorrect image."));
                }

                var export = settings.ExportSettings;
                var parameters = new MiplExportParameters
                {
                    FileName = settings.NamingSettings.GetFilePath(file, ExportParameters.GetExtension(export.FileFormat)),
                    OriginalFileName = file,
                    Ext = ExportManager.GetExportFileType(export.FileFormat),
                    Quality = export.Quality,
                    ColorDepth = (int)export.ColorDepth,
                    Compression = (ExportCompressionTypeEnum)export.CompressionType
                };

                if (!_wrapper.WriteImageToFile(image, parameters))
                {
                    throw new Exception(string.Format(TranslatorExtension.Translate("The file {0} could not be written."), parameters.FileName));
                }
            }
        }
    }
}
