/*
 * Decides whether a photo may join a bracketing group of images. Add compares the candidate with
 * the group's newest frame by EXIF data and timing, and ManualAdd checks only the file extension.
 * Subclasses can change the time window and the exposure test.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using MiplWrapper;
using Luminar.DAM.Core.Extensions.Interfaces;

namespace Luminar.DAM.Core.Models.Extensions;

public class BracketModel
{
    /// <summary>
    /// Extra seconds allowed between frames on top of the candidate's own exposure time.
    /// </summary>
    public virtual int AdditionalExposureTime => 30;

    public bool Add(ObservableCollection<IBracketExtensionItem> images, IBracketExtensionItem image)
    {
        if (image == null)
        {
            return false;
        }

        // The first image is always accepted without any EXIF checks.
        if (!images.Any())
        {
            AddPreview(images, image);
            return true;
        }

        // Images without a timestamp sort first, so the newest timestamped frame is taken as the
        // reference.
        var lastImage = images.OrderBy(i => i.ExifData?.Timestamp).LastOrDefault() ??
                        images.FirstOrDefault(i => i.ExifData?.Timestamp >= image.ExifData?.Timestamp);

        if (lastImage?.ExifData == null || image.ExifData == null)
        {
            return false;
        }

        if (!CheckCalcEV(images, image))
        {
            return false;
        }

        // Rejected only when both width and height differ; a frame matching one dimension passes.
        if (lastImage.ImageModel.Width != image.ImageModel.Width && lastImage.ImageModel.Height != image.ImageModel.Height)
        {
            return false;
        }

        if (lastImage.ImageModel.GetFileExtension() != image.ImageModel.GetFileExtension())
        {
            return false;
        }

        if (lastImage.ExifData.ExposureProgram != image.ExifData.ExposureProgram)
        {
            return false;
        }

        if (lastImage.ExifData.FocalLength != image.ExifData.FocalLength)
        {
            return false;
        }

        if (lastImage.ExifData.Orientation != image.ExifData.Orientation)
        {
            return false;
        }

        // Frames whose shutter, ISO, bias and aperture are all present and equal are treated as
        // duplicates; a missing value never matches.
        if (And(lastImage.ExifData.ShutterSpeedValue, image.ExifData.ShutterSpeedValue))
        {
            if (And(lastImage.ExifData.ISOSpeedRatings, image.ExifData.ISOSpeedRatings) &&
                And(lastImage.ExifData.ExposureBiasValue, image.ExifData.ExposureBiasValue) &&
                And(lastImage.ExifData.ApertureValue, image.ExifData.ApertureValue))
            {
                return false;
            }
        }

        double exposureTime = image.ExifData.ExposureTime ?? 0;
        // Seconds are floor(exposure)+30 and milliseconds truncate(exposure)*1000, so 2.5 s gives
        // 32 s plus 2000 ms, a 34 s window.
        var exposureTimeSpan = new TimeSpan(0, 0, 0, (int)Math.Floor(exposureTime) + AdditionalExposureTime, (int)(Math.Truncate(exposureTime) * 1000));
        var timestampTimeSpan = image.ExifData.Timestamp - lastImage.ExifData.Timestamp;
        // The gap to the newest frame must not exceed that window.
        if (timestampTimeSpan > exposureTimeSpan)
        {
            return false;
        }

        AddPreview(images, image);

        return true;
    }

    public bool ManualAdd(ObservableCollection<IBracketExtensionItem> images, IBracketExtensionItem image)
    {
        if (image == null)
        {
            return false;
        }

        // Only the extension is compared, case-insensitively, and the item is added directly on
        // the calling thread.
        var lastImage = images.LastOrDefault();

        if (lastImage == null)
        {
            images.Add(image);
            return true;
        }

        if (!string.Equals(lastImage.ImageModel.GetFileExtension(), image.ImageModel.GetFileExtension(), StringComparison.InvariantCultureIgnoreCase))
        {
            return false;
        }

        images.Add(image);
        return true;
    }

    /// <summary>
    /// When every frame shares the candidate's bias and ISO, the candidate is refused if its EV
    /// equals any frame's. Otherwise it is refused if any single frame shares its bias and ISO.
    /// </summary>
    protected virtual bool CheckCalcEV(ObservableCollection<IBracketExtensionItem> images, IBracketExtensionItem image)
    {
        bool result = true;

        if (images.All(i => i.ExifData.ExposureBiasValue == image.ExifData.ExposureBiasValue &&
            i.ExifData.ISOSpeedRatings == image.ExifData.ISOSpeedRatings))
        {
            if (images.Any(i => CalcEV(i.ExifData) == CalcEV(image.ExifData)))
            {
                result = false;
            }
        }
        else if (images.Any(i => i.ExifData.ExposureBiasValue == image.ExifData.ExposureBiasValue &&
                            i.ExifData.ISOSpeedRatings == image.ExifData.ISOSpeedRatings))
        {
            result = false;
        }

        return result;
    }

    protected void AddPreview(ObservableCollection<IBracketExtensionItem> collection, IBracketExtensionItem preview)
    {
        // Adds synchronously on the UI thread, as Add may run off it.
        Application.Current.Dispatcher.Invoke(() =>
        {
            collection.Add(preview);
        });
    }

    protected bool And(double? first, double? second)
    {
        if (first != null && second != null)
        {
            return first == second;
        }
        return false;
    }

    /// <summary>
    /// EV = 2·log2(N) − log2(t); a missing value defaults to 1 and adds 0. E.g. f/4 at 1/60 s gives
    /// 4 + 5.91 ≈ 9.91.
    /// </summary>
    protected double CalcEV(BatchExifData data)
    {
        var aperture = data.FNumber ?? 1;
        var shutterSpeed = data.ExposureTime ?? 1;
        var dividendAperture = 2 * Math.Log(aperture, 2);
        var dividendShutterSpeed = -Math.Log(shutterSpeed, 2);
        return dividendAperture + dividendShutterSpeed;
    }
}
