/*
 * Gives export code what it needs about one image document. Each value is read from the document
 * when asked, so it reflects the document's state at that moment.
 */
using System;
using System.Linq;
using Common.Core.Interfaces;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Models.FlipRotate;

namespace Luminar.Core.Models.Files
{
    public class LuminarExportInformationProvider : IExportInformationProvider, IDisposable
    {
        private readonly IImageDocument _document;

        public LuminarExportInformationProvider(IImageDocument document)
        {
            _document = document.OrThrowIfNull(nameof(document));
        }

        public string OriginalImagePath => _document.ImagePath;

        public string ExportFileName => _document.Name;

        /// <summary>
        /// With no image storage, the width and height fall back to 1 rather than 0.
        /// </summary>
        public int OriginalImageWidth => _document.ImageStorage?.ImageInfo.CurrentImageSize.Width ?? 1;

        public int OriginalImageHeight => _document.ImageStorage?.ImageInfo.CurrentImageSize.Height ?? 1;

        /// <summary>
        /// Empty string when the document has no layer list, no layers, or a first layer with a
        /// null name.
        /// </summary>
        public string FirstLayerName => _document.Layers?.FirstOrDefault()?.Name ?? string.Empty;

        public FlipRotateInfo FlipRotateInfo => _document.ImageStorage?.FlipRotateInfo;

        /// <summary>
        /// A document is in no catalogue: it has no guid and no rating.
        /// </summary>
        public string OriginalImageGuid => null;

        public int Rating => 0;

        public bool IsConstructed => true;

        public IImageDocument Document => _document;

        public IExportManager GetExportManager()
        {
            return _document.ExportManager;
        }

        public ICommonLayersManager GetLayersManager()
        {
            return _document.LayersManager;
        }

        public void SetSaveCheckPoint()
        {
            _document.SetSaveCheckPoint();
        }

        /// <summary>
        /// Dispose does nothing; the document passed in is neither released nor changed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
