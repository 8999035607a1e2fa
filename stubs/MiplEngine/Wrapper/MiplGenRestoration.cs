// Stand-in for the engine's photo restoration processor (part of the image engine, not rebuilt): it
// loads no ML framework and prepares nothing, so its request carries the photo's file as it is, and
// a response is the restored image read from the file the service's answer was saved to.
using System;
using System.IO;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;
using ImageProcessing;

namespace MiplWrapper
{
    /// <summary>
    /// Makes a restoration request of one photo and reads back the restored image.
    /// </summary>
    public sealed class MiplGenRestoration : IGenRestorationWrapper
    {
        private readonly MiplImageReader _reader = new MiplImageReader(new ResultFactory(), null);
        private readonly string _imagePath;

        public MiplGenRestoration(string imagePath)
        {
            _imagePath = imagePath;
        }

        public RestorationRequest GenerateRequest() => new RestorationRequest { Image = File.ReadAllBytes(_imagePath) };

        /// <summary>
        /// Null when the image at the path can't be read.
        /// </summary>
        public IExportImageInfo ApplyResponse(string imagePath)
        {
            var result = _reader.OpenImage(imagePath, -1).GetData();
            if (result.LoadResult != MiplReaderErrorCode.IR_OK)
            {
                return null;
            }

            using (var image = result.Image)
            {
                return new ExportImageInfo(new CreatedImageInfo(image.GetImageData()), WrapRenderResultStatusEnum.Success, string.Empty);
            }
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
