/*
 * Reads what the batch pages need from image files through the MiplWrapper types: a thumbnail
 * loaded on a worker task, the original pixel size, and the batch EXIF data.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Common.BatchProcessing.DataModels;
using Common.Core.MiplModels;
using Common.Core.Models;
using MiplWrapper;

namespace Common.BatchProcessing.Models
{
    public class PreviewModel
    {
        /// <summary>
        /// The result is delivered through progress.Report, not through the returned task. If
        /// loading throws, the exception is discarded and a report with a null image and IsRaw
        /// false is still sent.
        /// </summary>
        public Task GetPreviewImage(string fileName, int previewWidth, IProgress<PreviewData> progress)
        {
            return Task.Factory.StartNew(() =>
            {
                PreviewLoader loader = new PreviewLoader();
                IMiplImage image = null;
                try
                {
                    image = loader.GetThumbnail(fileName, new Size(previewWidth, -1), (ImageOpenFlagWrapper)96);
                }
                catch (Exception)
                {
                }

                var photoPreview = image?.GetImage();
                progress.Report(new PreviewData() { Image = photoPreview, IsRaw = image != null && image.GetIsRaw() });
            });
        }

        public Size GetOriginalSize(string fileName)
        {
            return new CommonWrapper().GetImageSize(fileName);
        }

        /// <summary>
        /// Returns null when reading fails and discards the exception. GetOriginalSize, by
        /// contrast, lets exceptions reach the caller.
        /// </summary>
        public BatchExifData ReadExifData(string fileName)
        {
            CommonWrapper wrapper = new CommonWrapper();
            BatchExifData batchExifData = null;
            try
            {
                batchExifData = wrapper.ReadBatchExif(fileName);
            }
            catch { }
            return batchExifData;
        }
    }
}
