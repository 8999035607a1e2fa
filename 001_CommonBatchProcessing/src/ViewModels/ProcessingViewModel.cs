using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.BatchProcessing.DataModels;
using Common.BatchProcessing.Enums;
using Common.BatchProcessing.ViewModels.Base;
using Common.Core.Containers;
using Common.Core.Interfaces.Filters;
using Common.Core.MiplModels;
using Common.Core.Models.Export;
using Common.Files.Export;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Prism.Commands;
using Unity;

namespace Common.BatchProcessing.ViewModels
{
    /// <summary>
    /// Writes every image of the batch with its settings, one after another on a worker task: the
    /// engine's composer opens it, applies the chosen preset at its amount and renders it at the
    /// resized size with the chosen sharpening. Then it moves to the finish page, or to the error
    /// page when any image failed.
    /// </summary>
    public class ProcessingViewModel : BatchBaseViewModel
    {
        private readonly CommonWrapper _wrapper = new CommonWrapper();
        private readonly ImageExporter _exporter = new ImageExporter(null, new ImageWriterWrapper());
        private readonly IComposerFactory _composerFactory;
        private readonly ILockedToolsHelper _lockedToolsHelper;
        private BatchData _data;
        private CancellationTokenSource _cancellation;
        private volatile bool _isClosed;
        private int _progress;
        private string _currentFileName;

        /// <summary>
        /// The preset's filters are the engine's to apply, so the filters info is not needed here.
        /// </summary>
        public ProcessingViewModel(BatchData data, IFiltersInfo filtersInfo)
        {
            Width = 700;
            Height = 437;
            _data = data;
            _composerFactory = IOContainer.Instance.Resolve<IComposerFactory>();
            _lockedToolsHelper = IOContainer.Instance.Resolve<ILockedToolsHelper>();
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
            // The next page is shown on the thread that started the batch (the window's).
            var context = SynchronizationContext.Current;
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
                        ProcessFile(file, token);
                        _data.ProcessedCount++;
                    }
                    catch (OperationCanceledException)
                    {
                        break;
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
                    if (context == null)
                    {
                        NavgateTo?.Invoke(next, _data);
                    }
                    else
                    {
                        context.Post(_ => NavgateTo?.Invoke(next, _data), null);
                    }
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
        /// Renders the image through the engine's composer and writes it in the chosen format; the
        /// paid tools that this licence does not unlock stay locked.
        /// </summary>
        private void ProcessFile(string file, CancellationToken token)
        {
            var settings = _data.Settings;
            var size = settings.ResizeSettings.GetSize(_wrapper.GetImageSize(file));
            var lockedTools = _lockedToolsHelper.GetNotSupportedTools();

            IExportImageInfo rendered;
            using (IComposer composer = _composerFactory.CreateComposerOnlyForExport(file, null, new StateSettings(null, null), null,
                       lockedTools, true, Guid.NewGuid().ToString()))
            {
                if (_data.Preset != null)
                {
                    var presetPath = _data.Preset.PresetFilePath;
                    composer.ApplyWhitePreset(new PresetSettings(presetPath, Path.GetDirectoryName(presetPath), (float)_data.Preset.Amount),
                        lockedTools);
                }

                var render = new TaskCompletionSource<IExportImageInfo>(TaskCreationOptions.RunContinuationsAsynchronously);
                composer.ExportRequested += info => render.TrySetResult(info);
                composer.GenerateDataForExport(new IntSize(size.Width, size.Height), false, false, null, settings.SharpenSettings.SharpenType);
                render.Task.Wait(token);
                rendered = render.Task.Result;
            }

            var export = settings.ExportSettings;
            try
            {
                _exporter.Export(rendered, new ExportParameters
                {
                    ExportFilePath = settings.NamingSettings.GetFilePath(file, ExportParameters.GetExtension(export.FileFormat)),
                    FilePathOriginalMiddle = file,
                    FileFormat = export.FileFormat,
                    ColorSpace = export.ColorSpace,
                    ColorDepth = export.ColorDepth,
                    CompressionType = export.CompressionType,
                    Quality = export.Quality,
                    SharpenType = settings.SharpenSettings.SharpenType
                });
            }
            finally
            {
                // The rendered image is the engine's memory, released once it is written.
                rendered?.GetExportedImage()?.Dispose();
            }

            if (_exporter.ExportError != null)
            {
                throw new Exception(_exporter.ExportError);
            }
        }
    }
}
