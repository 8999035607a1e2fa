/*
 * Loads a video file into a one-clip media composition and produces WPF thumbnails for chosen
 * timestamps, caching each decoded frame by its timestamp. CaptureAsync must run first, because it
 * sets the clip and composition that the other members read. It also clears the cache so frames
 * from an earlier video are not reused. SpreadTimestamps picks evenly spaced times, GetVideoFrames
 * fetches only the uncached ones, and GetNearestCachedFrame answers from the cache alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Media;
using Windows.Graphics.Imaging;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Common.Infrastructure.Logics.Loggers;

namespace Luminar5.UI
{
    public class VideoFrameCaptureHelper
    {
        const double DurationTrimLength = 250;
        private MediaComposition? _composition;
        private MediaClip? _clip;

        public async Task CaptureAsync(string path)
        {
            var file = await StorageFile.GetFileFromPathAsync(path);
            _clip = await MediaClip.CreateFromFileAsync(file);
            _composition = new MediaComposition();
            _composition.Clips.Add(_clip);
            _cache.Clear();
        }

        public TimeSpan GetVideoDuration()
        {
            return _clip?.OriginalDuration ?? TimeSpan.Zero;
        }

        public System.Windows.Size GetVideoDimensions()
        {
            var props = _clip?.GetVideoEncodingProperties();
            return new (props?.Width ?? 0, props?.Height ?? 0);
        }

        /// <summary>
        /// Converts a time to a frame number using the clip's rational frame rate: at 30000/1001
        /// fps (about 29.97) and 2 seconds, 59.94 rounds to 60. If there are no encoding properties
        /// or the denominator is zero, it logs a warning and returns 0.
        /// </summary>
        public int GetFrameIndexByTimeSpan(TimeSpan time)
        {
            var prop = _clip?.GetVideoEncodingProperties();
            if (prop is not null && prop.FrameRate?.Denominator != 0)
            {
                var framerate = (double)prop.FrameRate.Numerator / prop.FrameRate.Denominator;
                return (int)Math.Round(time.TotalMilliseconds / 1000 * framerate);
            }
            
            Log.Warning("Couldn't get FrameRate for video.");
            return 0;
        }

        /// <summary>
        /// Spaces count times evenly within the clip length minus DurationTrimLength, rounded to
        /// whole hundreds of milliseconds. For a 5,250 ms clip and count 2, the step is 1666.7,
        /// giving 1,700 ms and 3,300 ms.
        /// </summary>
        public TimeSpan[] SpreadTimestamps(int count)
        {
            var length = _clip.OriginalDuration.TotalMilliseconds - DurationTrimLength;
            var step = length / (count + 1);
            return Enumerable.Range(1, count).Select(i => TimeSpan.FromMilliseconds(Math.Round(i * step / 100) * 100))
                .ToArray();
        }

        public int GetMaxAvailableUnqieFrames()
        {
            // For a 10,000 ms clip this gives (10,000 - 250) / 150 = 65.
            return (int)((_clip.OriginalDuration.TotalMilliseconds - DurationTrimLength) / 150);
        }

        private Dictionary<TimeSpan, ImageSource?> _cache = new();

        public async Task<Dictionary<TimeSpan, ImageSource?>> GetVideoFrames(TimeSpan[] timestamps,
             System.Windows.Size size)
        {
            if (_composition == null)
            {
                throw new InvalidOperationException("Video stream has not been captured yet!");
            }

            // prefill
            var result = new Dictionary<TimeSpan, ImageSource?>(timestamps.Length);
            for (int i = 0; i < timestamps.Length; i++)
            {
                result[timestamps[i]] = _cache.ContainsKey(timestamps[i]) ? _cache[timestamps[i]] : null;
            }

            // Only timestamps missing from the cache are requested, since cached ones were already
            // copied into result above.
            timestamps = timestamps.Where(ts => !_cache.ContainsKey(ts)).ToArray();

            if (timestamps.Length != 0)
            {
                var images = await _composition.GetThumbnailsAsync(
                    timestamps,
                    (int)size.Width,
                    (int)size.Height,
                    VideoFramePrecision.NearestFrame);

                for (int i = 0; i < timestamps.Length; i++)
                {
                    try
                    {
                        // https://stackoverflow.com/questions/7695078/application-cant-load-all-images-in-directory-or-access-files-socket-already-i
                        using var stream = images[i].AsStream();
                        var bi = new System.Windows.Media.Imaging.BitmapImage();
                        bi.BeginInit();
                        // OnLoad decodes the whole stream during EndInit, so the stream can be
                        // disposed when this iteration ends. Freeze makes the bitmap usable from
                        // other threads.
                        bi.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        bi.StreamSource = stream;
                        bi.EndInit();
                        bi.Freeze();
                        _cache[timestamps[i]] = bi;
                        result[timestamps[i]] = bi;
                    }
                    catch (Exception ex)
                    {
                        // A failed frame is logged and stays null in result and absent from the
                        // cache, so a later call requests it again.
                        Log.Error(ex);
                    }
                }
            }

            return result;
        }

        public ImageSource? GetNearestCachedFrame(TimeSpan ts)
        {
            if (_cache?.Any() == true)
            {
                var totalMs = ts.TotalMilliseconds;
                // Keeps the entry whose key is closer to ts. On equal distance, the strict
                // comparison keeps the entry enumerated later.
                var nearest = _cache.Aggregate((x, y) =>
                    Math.Abs(x.Key.TotalMilliseconds - totalMs) < Math.Abs(y.Key.TotalMilliseconds - totalMs) ? x : y);
                return nearest.Value;
            }

            return null;
        }
    }
}
