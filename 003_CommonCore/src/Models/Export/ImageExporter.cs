using System;
using System.Threading;
using Common.Core.Interfaces;
using Common.Files.Export;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Interfaces;

namespace Common.Core.Models.Export
{
    /// <summary>
    /// Writes one rendered image to the file the export parameters name. ExportError tells why the
    /// last export wrote nothing; it is empty after a written file.
    /// </summary>
    public class ImageExporter
    {
        private readonly IApplicationInfo _applicationInfo;
        private readonly IImageWriterWrapper _imageWriter;

        public ImageExporter(IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter)
        {
            _applicationInfo = applicationInfo;
            _imageWriter = imageWriter;
        }

        /// <summary>
        /// True while a file is written.
        /// </summary>
        public event Action<bool> SaveImageStatusChanged;

        public string ExportError { get; private set; }

        public void Export(IExportImageInfo exportImageInfo, ExportParameters parameters)
        {
            Export(exportImageInfo, parameters, CancellationToken.None, null);
        }

        /// <summary>
        /// The document the image was rendered from is not needed: the rendered image carries it all.
        /// </summary>
        public void Export(IExportImageInfo exportImageInfo, ExportParameters parameters, CancellationToken token, IImageDocument document)
        {
            ExportError = null;
            if (exportImageInfo == null || exportImageInfo.GetRenderResultStatus() != WrapRenderResultStatusEnum.OK)
            {
                ExportError = "The image was not rendered.";
                return;
            }

            var image = exportImageInfo.GetExportedImage();
            if (image == null)
            {
                ExportError = "The image was not rendered.";
                return;
            }

            token.ThrowIfCancellationRequested();
            SaveImageStatusChanged?.Invoke(true);
            try
            {
                if (!_imageWriter.WriteImage(image, parameters))
                {
                    ExportError = $"The image could not be written to {parameters.ExportFilePath}.";
                }
            }
            finally
            {
                SaveImageStatusChanged?.Invoke(false);
            }
        }
    }
}
