/*
 * Checks that a set of bracketed exposure files can be merged and runs the HDR merge through the
 * native HDR object. GetHDRPathesError must run before GetLastImagesSize and
 * GetLastHDRPathesError, because it resets and then sets the two fields those getters return.
 * MakeHDR stores the merged image and middle-frame data in properties, and the native progress
 * callback is relayed as the MakeHDRStatus event. Size and color-depth checks are delegated to a
 * private CommonWrapper.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Files.Helpers;
using MiplWrapper;
using Common.Localizer.Helpers;

namespace Common.Core.MiplModels
{
    public class HdrWrapper
    {
        /// <summary>
        /// Raised with each phase number the native merge reports through MakeHDRCallBack; it fires
        /// on the thread that runs MakeHDR.
        /// </summary>
        public event Action<int> MakeHDRStatus;

        public IMiplImage MiplImage { get; private set; }

        public MiplImageData MiplMiddle { get; private set; }

        private readonly CommonWrapper _commonWrapper;
        private Size _lastImagesSize;
        private HDRPathesErrorEnum _lastHDRPathesError;

        public HdrWrapper()
        {
            _commonWrapper = new CommonWrapper();
        }

        public void MakeHDR(string[] pathToFiles, HDRSettingWrapper settings)
        {
            var mipl = new MiplHDR();
            // The native call returns a pair: Item1 is the merged image and Item2 the middle image
            // data, stored below.
            var miplHdrResult = mipl.MakeHDR(pathToFiles.ToList(), settings, MakeHDRCallBack);
            MiplImage = miplHdrResult.Item1;
            MiplMiddle = miplHdrResult.Item2;
            mipl.Dispose();
        }

        public void MakeHDRCallBack(int phase)
        {
            RaiseMakeHDRStatus(phase);
        }

        /// <summary>
        /// The attribute lets the catch below receive the access violation the native code can
        /// throw. It is rethrown as a NullReferenceException with a readable message. Other
        /// exception types pass through unchanged.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public static List<KeyValuePair<string, float>> SortPathsByEV(List<string> pathToFiles)
        {
            MiplHDR miplHdr = new MiplHDR();
            try
            {
                var pair = miplHdr.SortPathsByEV(pathToFiles);
                return pair;
            }
            catch (AccessViolationException)
            {
                throw new NullReferenceException("Mipl failed to open image file(s)");
            }
        }

        private string ParseError(MiplReaderErrorCode code, string fileName)
        {
            switch (code)
            {
                case var _ when code == MiplReaderErrorCode.SIZE_ERROR:
                    return TranslatorExtension.Translate("Incorrect image size.\\nThe minimum image size is 50x50 pixels.");
                case var _ when code == MiplReaderErrorCode.FORMAT_ERROR:
                    return string.Format(TranslatorExtension.Translate("The file {0} could not be opened.\\nIt may be damaged or use a file format that application doesn't recognize."), fileName);
                case var _ when code == MiplReaderErrorCode.FILE_NOT_FOUND:
                    return TranslatorExtension.Translate("Incorrect image. File not found.");
                default:
                    return TranslatorExtension.Translate("Incorrect image.");
            }
        }

        /// <summary>
        /// Returns an empty string when the files can be merged, otherwise the first problem found
        /// as a message, with the matching enum kept for GetLastHDRPathesError. The checks run in a
        /// fixed order: file count, bracket limit, first file's type, raw permission, first file's
        /// size, then each further file against the first.
        /// </summary>
        public string GetHDRPathesError(string[] pathToFiles)
        {
            var error = string.Empty;
            // Resets both fields, so the getters never report a previous call's result after a new
            // validation.
            _lastImagesSize = Size.Empty;
            _lastHDRPathesError = HDRPathesErrorEnum.Unknown;

            if (pathToFiles == null || !pathToFiles.Any())
            {
                error = TranslatorExtension.Translate("No files to open.");
                _lastHDRPathesError = HDRPathesErrorEnum.NoFilesToOpen;
                return error;
            }

            // Without the HDR permission, at most three files are accepted; a fourth fails here
            // before any file is opened.
            if (!ApplicationHelper.Instance.IsEnabled(PermissionEnum.HDR) && pathToFiles.Length > 3)
            {
                error = TranslatorExtension.Translate("Aurora HDR Express can not merge more than 3 brackets.\\nTo merge 4 and more exposure brackets, get Aurora HDR 2019.\\nYou’ll also get access to additional tools and features.");
                _lastHDRPathesError = HDRPathesErrorEnum.BracketsLimited;
                return error;
            }

            if (!ImageFileTypes.CheckFileName(pathToFiles[0]))
            {
                error = string.Format(TranslatorExtension.Translate("The file {0} could not be opened.\\nIt may be damaged or use a file format that application doesn't recognize."), pathToFiles[0]);
                _lastHDRPathesError = HDRPathesErrorEnum.UnknownFileType;
                return error;
            }

            var ext = System.IO.Path.GetExtension(pathToFiles[0]); //take ext for first file
            if (!ApplicationHelper.Instance.IsEnabled(PermissionEnum.Base))
            {
                if (ImageFileTypes.IsRawExtension(ext?.ToLower()))
                {
                    // Here the error is the bare extension, not a translated sentence; callers can
                    // tell this case apart through the RawLimit enum.
                    error = ext;
                    _lastHDRPathesError = HDRPathesErrorEnum.RawLimit;
                    return error;
                }
            }

            Size firstSize = GetImageSize(pathToFiles[0]);
            // GetImageSize gives Size.Empty when the reader cannot read the file, so an empty size
            // is treated as an unreadable file.
            if (firstSize == Size.Empty)
            {
                error = string.Format(TranslatorExtension.Translate("The file {0} could not be opened.\\nIt may be damaged or use a file format that application doesn't recognize."), pathToFiles[0]);
                _lastHDRPathesError = HDRPathesErrorEnum.UnknownFileType;
                return error;
            }

            // A single file needs no cross-file checks; its size is recorded and success (an empty
            // string) returned.
            if (pathToFiles.Skip(1).Any() == false)
            {
                _lastImagesSize = firstSize;
                return error;
            }

            // The first file's color depth is read only when there are others to compare it with.
            int firstColorDepth = GetColorDepth(pathToFiles[0]);
            for (int i = 1; i < pathToFiles.Length; i++)
            {
                var path = pathToFiles[i];
                Size curSize = GetImageSize(path);

                if (curSize == Size.Empty)
                {
                    error = string.Format(TranslatorExtension.Translate("The file {0} could not be opened.\\nIt may be damaged or use a file format that application doesn't recognize."), path);
                    _lastHDRPathesError = HDRPathesErrorEnum.UnknownFileType;
                    return error;
                }

                // This check allows a rotated match, so a following width test can report
                // orientation on its own. For example, with a first image of 6000x4000, an image
                // of 5000x4000 fails here as a different size. An image of 4000x6000 passes here
                // but fails the width test below.
                if (!AreSizesSimilar(curSize, firstSize))
                {
                    error = string.Format(TranslatorExtension.Translate("Error\\nFirst image is {0} but image {1} is {2}.\\nImages do not have the same width and height."), firstSize, i + 1, curSize);
                    _lastHDRPathesError = HDRPathesErrorEnum.ImagesDifferentSize;
                    return error;
                }
                if (curSize.Width != firstSize.Width)
                {
                    error = TranslatorExtension.Translate("Error\\nImages do not have the same orientation.");
                    _lastHDRPathesError = HDRPathesErrorEnum.ImagesDifferentOrientation;
                    return error;
                }

                if (!ImageFileTypes.CheckFileName(path))
                {
                    error = string.Format(TranslatorExtension.Translate("The file {0} could not be opened.\\nIt may be damaged or use a file format that application doesn't recognize."), path);
                    _lastHDRPathesError = HDRPathesErrorEnum.UnknownFileType;
                    return error;
                }

                var exten = System.IO.Path.GetExtension(path);
                // Extensions are compared against the first file's, so a mix such as .jpg and .png
                // fails, while .tif against .TIFF passes.
                if (!IsExtentionsEqual(exten, ext))
                {
                    error = TranslatorExtension.Translate("Error\\nAll images should have the same file extension.");
                    _lastHDRPathesError = HDRPathesErrorEnum.ImagesDifferentExtentions;
                    return error;
                }

                if (GetColorDepth(path) != firstColorDepth)
                {
                    error = TranslatorExtension.Translate("Error\\nImages do not have the same number of bits per channel.");
                    _lastHDRPathesError = HDRPathesErrorEnum.ImagesDifferentBitsPerChannel;
                    return error;
                }
            }

            // Only reached when every file passed, so a non-empty size from GetLastImagesSize
            // means the last validation succeeded.
            _lastImagesSize = firstSize;
            return error;
        }

        public Size GetLastImagesSize()
        {
            return _lastImagesSize;
        }

        public HDRPathesErrorEnum GetLastHDRPathesError()
        {
            return _lastHDRPathesError;
        }

        public Size GetImageSize(string pathToFile)
        {
            return _commonWrapper.GetImageSize(pathToFile);
        }

        public int GetColorDepth(string fileName)
        {
            return _commonWrapper.GetColorDepth(fileName);
        }

        /// <summary>
        /// True for equal sizes or for the same two sides swapped, such as 6000x4000 against
        /// 4000x6000.
        /// </summary>
        private static bool AreSizesSimilar(Size size1, Size size2)
        {
            return (size1.Height == size2.Height && size1.Width == size2.Width) || (size1.Height == size2.Width && size1.Width == size2.Height);
        }

        private void RaiseMakeHDRStatus(int phase)
        {
            MakeHDRStatus?.Invoke(phase);
        }

        /// <summary>
        /// Compares case-insensitively and treats .tif and .tiff as the same; an empty or null
        /// extension on either side never matches.
        /// </summary>
        private bool IsExtentionsEqual(string ext1, string ext2)
        {
            if (string.IsNullOrEmpty(ext1) || string.IsNullOrEmpty(ext2))
                return false;

            if (ext1.ToLower() == ext2.ToLower()) return true;
            if (ext1.ToLower() == ".tiff" || ext1.ToLower() == ".tif")
            {
                if (ext2.ToLower() == ".tiff" || ext2.ToLower() == ".tif")
                    return true;
            }
            return false;
        }
    }
}
