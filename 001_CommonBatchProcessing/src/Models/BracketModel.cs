/*
 * Decides whether a preview may join an HDR bracket kept in an observable collection and, if so,
 * inserts it in timestamp order. ManualAdd checks only size and file extension against the last
 * item, while Add also compares EXIF data with the preview's nearest shot in time, rejects
 * repeated exposures and requires the shots to be close in time. Both treat the items as
 * HDRPreviewViewModel and expect the list to be sorted by Timestamp.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Common.BatchProcessing.Helpers;
using Common.BatchProcessing.ViewModels;
using Common.Core.MiplModels;
using MiplWrapper;

namespace Common.BatchProcessing.Models
{
    public class BracketModel
    {
        private CommonWrapper _reader = new CommonWrapper();

        /// <summary>
        /// On rejection it returns false and leaves the collection unchanged. If the collection is
        /// empty or its last item is not an HDRPreviewViewModel, the preview is appended without
        /// any checks.
        /// </summary>
        public bool ManualAdd(ObservableCollection<PreviewViewModel> collection, HDRPreviewViewModel preview)
        {
            if(preview == null)
            {
                return false;
            }

            var last = collection.LastOrDefault() as HDRPreviewViewModel;
            if(last == null)
            {
                collection.Add(preview);
                return true;
            }

            if (last.Size != preview.Size)
            {
                return false;
            }

            if (last.FileInfo.Extension != preview.FileInfo.Extension)
            {
                return false;
            }

            // Inserts before the first shot taken strictly later, so a preview with the same
            // timestamp as an existing one goes after it. Unlike Add, the collection is changed on
            // the calling thread.
            var first = collection.FirstOrDefault(i => ((HDRPreviewViewModel)i).Timestamp > preview.Timestamp);
            var index = first == null ? collection.Count : collection.IndexOf(first);
            collection.Insert(index, preview);

            return true;
        }

        /// <summary>
        /// Automatic add accepts a shot only if it fits the bracket: same size, extension, program,
        /// focal length and orientation as its time neighbour, a different exposure, and taken close
        /// enough in time to it.
        /// </summary>
        public bool Add(ObservableCollection<PreviewViewModel> collection, HDRPreviewViewModel preview)
        {
            if (preview == null)
            {
                return false;
            }

            if(!collection.Any())
            {
                AddPreview(collection, preview);
                return true;
            }

            // The neighbour is the closest earlier shot or, when the preview is the earliest, the
            // first shot at or after it.
            var last = collection.LastOrDefault(i => ((HDRPreviewViewModel)i).Timestamp < preview.Timestamp) as HDRPreviewViewModel;
            if(last == null)
            {
                last = collection.FirstOrDefault(i => ((HDRPreviewViewModel)i).Timestamp >= preview.Timestamp) as HDRPreviewViewModel;
            }

            if (last.ExifData == null  || preview.ExifData == null)
            {
                return false;
            }

            // When every shot shares the preview's bias and ISO, a shot with the same CalcEV
            // result counts as a repeat; otherwise any shot with the same bias and ISO does. For
            // example, in a bracket holding bias 0 at ISO 100 and bias 0 at ISO 200, a new bias 0,
            // ISO 100 shot is rejected.
            if(collection.All(i => ((HDRPreviewViewModel)i).ExifData.ExposureBiasValue == preview.ExifData.ExposureBiasValue && ((HDRPreviewViewModel)i).ExifData.ISOSpeedRatings == preview.ExifData.ISOSpeedRatings))
            {
                if(collection.Any(i => ((HDRPreviewViewModel)i).ExifData.CalcEV() == preview.ExifData.CalcEV()))
                {
                    return false;
                }
            }
            else if (collection.Any(i => ((HDRPreviewViewModel)i).ExifData.ExposureBiasValue == preview.ExifData.ExposureBiasValue && ((HDRPreviewViewModel)i).ExifData.ISOSpeedRatings == preview.ExifData.ISOSpeedRatings))
            {
                return false;
            }
            

            if (last.Size != preview.Size)
            {
                return false;
            }

            if (last.FileInfo.Extension != preview.FileInfo.Extension)
            {
                return false;
            }

            if (last.ExifData.ExposureProgram != preview.ExifData.ExposureProgram)
            {
                return false;
            }
            if (last.ExifData.FocalLength != preview.ExifData.FocalLength)
            {
                return false;
            }
            if (last.ExifData.Orientation != preview.ExifData.Orientation)
            {
                return false;
            }

            // Rejects a shot whose shutter speed, ISO and bias all equal the neighbour's. If a
            // value is missing on either side, And returns false, so this check does not reject
            // the shot.
            if(And(last.ExifData.ShutterSpeedValue, preview.ExifData.ShutterSpeedValue)
               && And(last.ExifData.ISOSpeedRatings, preview.ExifData.ISOSpeedRatings)
               && And(last.ExifData.ExposureBiasValue, preview.ExifData.ExposureBiasValue))
            {
                return false;
            }

            // The allowed gap is 15 seconds plus the whole seconds of the preview's exposure time,
            // plus that same whole part again as milliseconds. ExposureTime 2.5 gives 17 s and
            // 2000 ms, 19 s in all, and a missing exposure time gives 15 s. The gap is checked in
            // both directions.
            var time = new TimeSpan(0, 0, 0, (int)(15 + Math.Floor(preview.ExifData.ExposureTime.GetValueOrDefault())), (int)(Math.Truncate(preview.ExifData.ExposureTime.GetValueOrDefault()) * 1000));
            if (preview.Timestamp - last.Timestamp > time || last.Timestamp - preview.Timestamp > time)
            {
                return false;
            }

            var firstPreview = collection.FirstOrDefault(i => ((HDRPreviewViewModel)i).Timestamp >= preview.Timestamp);
            var index = firstPreview == null ? collection.Count : collection.IndexOf(firstPreview);
            AddPreview(collection, preview, index);
            
            return true;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the change on the application's UI thread and waits for it to
        /// finish. The default index of -1 appends, and any other value inserts at that position.
        /// </summary>
        private void AddPreview(ObservableCollection<PreviewViewModel> collection, HDRPreviewViewModel preview, int index = -1)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (index < 0)
                {
                    collection.Add(preview);
                }
                else
                {
                    collection.Insert(index, preview);
                }
            });
        }

        private bool And(double? first, double? second)
        {
            return first != null && second != null && first == second;
        }
    }
}
