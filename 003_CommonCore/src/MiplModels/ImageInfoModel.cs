/*
 * Builds an ImageInfo summary from a loaded image, its EXIF data and its file. It also builds one
 * for a bracketed set, where the summary uses the middle file and adds EV figures from the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Core.DataModels;
using MiplWrapper;

namespace Common.Core.MiplModels
{
    public class ImageInfoModel
    {
        /// <summary>
        /// A null image gives Size.Empty and skips EXIF. The EV fields are zeroed here and filled
        /// only by the bracketed overload. Cancellation is checked before the size and the EXIF
        /// reads.
        /// </summary>
        public ImageInfo GetImageInfo(IMiplImage miplImage, string path, CancellationToken token)
        {
            var imageInfo = new ImageInfo();

            token.ThrowIfCancellationRequested();

            imageInfo.ImageSize = miplImage?.GetSize() ?? Size.Empty;
            imageInfo.CurrentImageSize = imageInfo.ImageSize;
            imageInfo.OriginalImagesCount = 1;

            token.ThrowIfCancellationRequested();

            var exif = miplImage?.GetExifData();

            if (exif != null)
            {
                imageInfo.IsoSpeed = exif.IsoSpeed;
                imageInfo.ShutterSpeed = exif.ShutterSpeed;
                imageInfo.FNumber = exif.FNumber;
                imageInfo.FocalLength = exif.FocalLength;
                imageInfo.FocalLength35mm = exif.FocalLength35mm;
                imageInfo.AvgEV = 0;
                imageInfo.MinEV = 0;
                imageInfo.MaxEV = 0;
                imageInfo.MinFocalLength = exif.MinFocalLength;
                imageInfo.MaxFocalLength = exif.MaxFocalLength;
                imageInfo.MinShutter = exif.MinShutter;
                imageInfo.MaxShutter = exif.MaxShutter;
                imageInfo.CameraName = exif.CameraName;
                imageInfo.CameraModel = exif.CameraModel;
            }

            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    // Any error building FileInfo is swallowed, leaving FileInfo unset while the
                    // rest of the summary is kept.
                    imageInfo.FileInfo = new FileInfo(path);
                }
                catch
                {
                }
            }

            return imageInfo;
        }


        public ImageInfo GetImageInfo(List<KeyValuePair<string, float>> paths, IMiplImage miplImage, CancellationToken token)
        {
            // Picks the middle entry: 3 paths give index 1, and 4 paths also give index 1, the
            // lower middle. An empty list gives index 0 and then throws on access.
            int index = (paths.Count - 1) / 2;
            var imageInfo = GetImageInfo(miplImage, paths[index].Key, token);
            imageInfo.OriginalImagesCount = paths.Count;
            var evs = paths.Select(item => item.Value).ToList();
            evs.Sort();
            imageInfo.MinEV = evs.First();
            imageInfo.MaxEV = evs.Last();

            // With four EVs of -2, 0, 1 and 3, the average is 2/4 = 0.5. With an odd count, the
            // value is taken from the middle entry in the given order of the paths, not from the
            // sorted list.
            if (evs.Count % 2 == 0)
            {
                imageInfo.AvgEV = evs.Sum() / evs.Count;
            }
            else
            {
                imageInfo.AvgEV = paths[index].Value;
            }

            return imageInfo;
        }
    }
}
