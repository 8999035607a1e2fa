/*
 * Wraps the image reader in one class that opens images, thumbnails and metadata, reads image size
 * and color depth, writes files and cancels loads. The open methods check the reader's error code
 * and turn any failure into an Exception with a translated message from ParseError. They then
 * reject images smaller than 50x50. Full opens and thumbnails also pass through
 * GetCheckedToRawImage, which can return null for raw images depending on application permissions.
 * The first OpenImage overload and both cancel methods go through one shared static reader
 * instance; the other calls use the reader's static methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;
using Common.Core.Interfaces;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using MiplWrapper;

namespace Common.Core.MiplModels
{
    public class CommonWrapper : IImageReaderWrapper
    {
        /// <summary>
        /// Both width and height must reach these values; for example 49x1000 is rejected because
        /// the width alone is under 50.
        /// </summary>
        readonly Size MinimalSupportedImageSize = new Size(50, 50);

        /// <summary>
        /// Static, so every CommonWrapper shares it; the id passed to OpenImage is what
        /// CancelImageLoad later hands to this same instance.
        /// </summary>
        private static readonly MiplImageReader Reader = new MiplImageReader(new ResultFactory(), null);

        public IMiplImage OpenImage(string fileName, ImageOpenFlagWrapper flag, long id = -1L)
        {
            // Unlike the other overloads, this one uses the shared instance, so the load can be
            // cancelled by id, and the image is not passed through GetCheckedToRawImage.
            var loadResult = Reader.OpenImage(fileName, flag, id).GetData();

            if (loadResult.LoadResult != MiplReaderErrorCode.OK)
            {
                throw new Exception(ParseError(loadResult.LoadResult, fileName));
            }

            var size = loadResult.Image.GetSize();

            if (size.Width < MinimalSupportedImageSize.Width || size.Height < MinimalSupportedImageSize.Height)
            {
                throw new Exception(ParseError(MiplReaderErrorCode.SIZE_ERROR, fileName));
            }

            return loadResult.Image;
        }

        public IMiplImage OpenImage(string fileName, Size requestedSize, ImageOpenFlagWrapper flag, long id = -1L)
        {
            // The error and size checks below turn a failed load into an exception, so callers
            // only ever get a loaded image or null.
            var loadResult = MiplImageReader.OpenImage(fileName, requestedSize, flag, id);

            if (loadResult.LoadResult != MiplReaderErrorCode.OK)
            {
                throw new Exception(ParseError(loadResult.LoadResult, fileName));
            }

            var size = loadResult.Image.GetSize();

            if (size.Width < MinimalSupportedImageSize.Width || size.Height < MinimalSupportedImageSize.Height)
            {
                throw new Exception(ParseError(MiplReaderErrorCode.SIZE_ERROR, fileName));
            }

            // Can return null even after a successful load, when GetCheckedToRawImage rejects a
            // raw file.
            return GetCheckedToRawImage(loadResult.Image);
        }

        /// <summary>
        /// Checks cancellation only before the load starts. It returns the reader's result as is,
        /// without the error-code or minimum-size checks, so the caller must inspect LoadResult.
        /// </summary>
        public MiplImageLoadResult OpenImage(string fileName, Size requestedSize, ImageOpenFlagWrapper flag, CancellationToken token, long id = -1L)
        {
            token.ThrowIfCancellationRequested();
            var loadResult = MiplImageReader.OpenImage(fileName, requestedSize, flag, id);

            return loadResult;
        }

        public IMiplImage OpenThumbnail(string fileName, Size requestedSize, ImageOpenFlagWrapper flag)
        {
            // Reads only the size first, so a too-small file is rejected before any thumbnail is
            // decoded.
            var size = MiplImageReader.GetImageSize(fileName);

            if (size.Width < MinimalSupportedImageSize.Width || size.Height < MinimalSupportedImageSize.Height)
            {
                throw new Exception(ParseError(MiplReaderErrorCode.SIZE_ERROR, fileName));
            }

            var image = MiplImageReader.OpenThumbnail(fileName, requestedSize);

            if (image == null)
            {
                // When the file yields no thumbnail, the method falls back to a full open at the
                // requested size, which brings its own error and size checks.
                image = OpenImage(fileName, requestedSize, flag);
            }
            else
            {
                // A thumbnail that GetCheckedToRawImage rejects becomes null here and does not
                // fall back to the full open.
                image = GetCheckedToRawImage(image);
            }

            return image;
        }

        public Size GetImageSize(string fileName)
        {
            return MiplImageReader.GetImageSize(fileName);
        }

        public int GetColorDepth(string fileName)
        {
            return MiplImageReader.GetColorDepth(fileName);
        }

        public void CancelImageLoad(long id)
        {
            Reader.CancelLoad(id);
        }

        public void CancellAllLoads()
        {
            Reader.CancelAllTasks();
        }

        public MiplImageData GetImageData(IMiplImage image)
        {
            return image.GetImageData();
        }

        public System.Windows.Media.Imaging.BitmapSource GetOriginalImage(IMiplImage image)
        {
            return image.GetImage();
        }

        public System.Windows.Media.Imaging.BitmapSource GetOriginalImage(MiplImageData image, Rectangle imageRect, Size imageSize)
        {
            return image.GetImage(imageSize);
        }

        public bool WriteImageToFile(IMiplImage image, MiplExportParameters parameters)
        {
            if (image == null) throw new ArgumentNullException(nameof(image));
            if (parameters == null) throw new ArgumentNullException(nameof(parameters));

            if (string.IsNullOrEmpty(parameters.OriginalFileName))
            {
                // Fills in the caller's parameters object itself, so the change remains visible to
                // the caller after the call.
                parameters.OriginalFileName = parameters.FileName;
            }


            return MiplImageReader.WriteImageToFile(image, parameters);
        }

        public bool WriteImageToFile(List<IMiplImage> layers, MiplExportParameters parameters)
        {
            if (layers == null) throw new ArgumentNullException(nameof(layers));
            if (parameters == null) throw new ArgumentNullException(nameof(parameters));

            return MiplImageReader.WriteImageToFile(layers, parameters);
        }

        public BatchExifData ReadBatchExif(string fileName)
        {
            return MiplImageReader.ReadBatchExif(fileName);
        }

        /// <summary>
        /// This attribute lets the catch below also receive corrupted-state exceptions such as
        /// access violations from the native reader. Any failure then ends as a null result rather
        /// than a crash.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static ExifDataWrapper ReadMetadata(string path)
        {
            try
            {
                return MiplImageReader.ReadMetadata(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string ParseError(MiplReaderErrorCode code, string fileName)
        {
            // Unlisted codes fall to the generic message; only FORMAT_ERROR puts the file name
            // into the text.
            switch (code)
            {
                case var _ when code == MiplReaderErrorCode.SIZE_ERROR:
                    return TranslatorExtension.Translate("Incorrect image size.\nThe minimum image size is 50x50 pixels.");
                case var _ when code == MiplReaderErrorCode.FORMAT_ERROR:
                    return string.Format(TranslatorExtension.Translate("The file {0} could not be opened.\nIt may be damaged or use a file format that application doesn't recognize."), fileName);
                case var _ when code == MiplReaderErrorCode.FILE_NOT_FOUND:
                    return TranslatorExtension.Translate("Incorrect image. File not found.");
                default:
                    return TranslatorExtension.Translate("Incorrect image.");
            }
        }

        private IMiplImage GetCheckedToRawImage(IMiplImage image)
        {
            // Returns null when the image is null, or when it is raw while the application flag is
            // set and the Base permission is missing; every other image passes through unchanged.
            if (image != null &&
                (!image.GetIsRaw() || !ApplicationHelper.Instance.IsLuminar ||
                 ApplicationHelper.Instance.IsEnabled(Infrastructure.Enums.PermissionEnum.Base)))
            {
                return image;
            }

            return null;
        }
    }
}
