/*
 * Computes a shot's exposure value from the aperture and exposure time in its exif data.
 */
using System;
using MiplWrapper;

namespace Common.BatchProcessing.Helpers
{
    public static class BatchExifDataExtensions
    {
        public static double CalcEV(this BatchExifData data)
        {
            // A missing value counts as 1, whose logarithm is 0.
            var aperture = data.FNumber ?? 1;
            var exposureTime = data.ExposureTime ?? 1;
            // For f/8 at 1/125 s this gives 2·3 − log2(0.008) ≈ 12.97.
            return 2 * Math.Log(aperture, 2) - Math.Log(exposureTime, 2);
        }
    }
}
