using System;
using System.Drawing;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Operations;
using Common.Core.Processing.RenderSettings;
using Common.Files.Export;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Loggers;
using MiplWrapper;

namespace Common.Core.Managers
{
    /// <summary>
    /// Exports a document: a copy of its main processing, taken in order with the work queued
    /// before, renders the image at the export size and writes it, so the document goes on being
    /// edited meanwhile.
    /// </summary>
    public class ExportManager : IExportManager
    {
        private readonly IProcessingManager _processingManager;
        private readonly IImageStorage _imageStorage;
        private readonly ProcessingSettings _processingSettings;
        private readonly ExportSettingsHelper _settingsHelper = new ExportSettingsHelper();

        /// <summary>
        /// The copy renders the filters and effects the processing already holds, so the export
        /// needs no ids, filter information or effect parameters of its own.
        /// </summary>
        public ExportManager(IProcessingManager processingManager, IImageStorage imageStorage, ProcessingSettings processingSettings,
            INumberGeneratorService numberGeneratorService, IFiltersInfo filtersInfo, IEffectParameterFactory effectParameterFactory)
        {
            _processingManager = processingManager ?? throw new ArgumentNullException(nameof(processingManager));
            _imageStorage = imageStorage ?? throw new ArgumentNullException(nameof(imageStorage));
            _processingSettings = processingSettings;
        }

        /// <summary>
        /// The image is written at the parameters' width and height, or at its own size when they
        /// are not given. The callback comes once the copy has ended, also when the writing failed
        /// (the failure is logged).
        /// </summary>
        public void ExportImage(ExportParameters parameters, Action callback)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            var size = parameters.Width > 0 && parameters.Height > 0
                ? new Size(parameters.Width, parameters.Height)
                : _imageStorage.ImageInfo.CurrentImageSize;
            var imageProcessorSettings = _settingsHelper.CreateRenderSettingForExport(_imageStorage, size).ImageProcessorSettings;
            var exportParameters = GetMiplExportParameters(parameters);

            _processingManager.EnqueueOperationMain(new PauseOperation<bool>(processing =>
            {
                var copy = _processingManager.CreateCopyProcessing(processing, ProcessingTypeEnum.CopyMain, _processingSettings);
                copy.OperationFailed = args => Log.Error(args.Exception);
                copy.ProcessingStopped = _ => callback?.Invoke();
                copy.EnqueueOperation(new ExportImageOperation(exportParameters, imageProcessorSettings, null));
                copy.StopProcessing();
                return true;
            }));
        }

        /// <summary>
        /// The engine's file type of an export format; a format the engine has no type for is
        /// written as JPEG.
        /// </summary>
        public static ExportFileTypeEnum GetExportFileType(FileFormats fileFormat)
        {
            switch (fileFormat)
            {
                case FileFormats.PNG:
                    return ExportFileTypeEnum.PNG;
                case FileFormats.TIFF:
                    return ExportFileTypeEnum.TIFF;
                case FileFormats.Gif:
                    return ExportFileTypeEnum.GIF;
                default:
                    return ExportFileTypeEnum.JPEG;
            }
        }

        internal static MiplExportParameters GetMiplExportParameters(ExportParameters parameters)
        {
            return new MiplExportParameters
            {
                FileName = parameters.ExportFilePath,
                OriginalFileName = parameters.FilePathOriginalMiddle,
                Ext = GetExportFileType(parameters.FileFormat),
                ColorDepth = (int)parameters.ColorDepth,
                Quality = parameters.Quality,
                Resolution = parameters.Resolution,
                ResolutionUnits = parameters.ResolutionUnit == ResolutionUnits.PixelsPerCentimeter ? ResolutionUnitsEnum.DPC : ResolutionUnitsEnum.DPI,
                Compression = (ExportCompressionTypeEnum)parameters.CompressionType,
                IsPluginMode = parameters.IsPluginMode,
                IsSaveTransparency = parameters.IsSaveTransparency
            };
        }
    }
}
