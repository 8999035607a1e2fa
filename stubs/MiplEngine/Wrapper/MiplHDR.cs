// Stand-in for the engine's HDR merge (part of the image engine, not rebuilt): every bracket counts
// as 0 EV and the merged image is the middle bracket as read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiplWrapper
{
    /// <summary>
    /// Merges exposure brackets into one HDR image through the engine. The stand-in engine merges nothing and knows no exposures: every bracket counts as 0 EV, and the merged image is the middle bracket as read.
    /// </summary>
    public sealed class MiplHDR : IDisposable
    {
        private readonly MiplImageReader _reader = new MiplImageReader(new ResultFactory(), null);

        /// <summary>
        /// The brackets with their exposures, from the darkest to the brightest.
        /// </summary>
        public List<KeyValuePair<string, float>> SortPathsByEV(List<string> pathToFiles)
        {
            return pathToFiles.Select(path => new KeyValuePair<string, float>(path, 0f)).OrderBy(pair => pair.Value).ToList();
        }

        /// <summary>
        /// The merged image and the data of the middle bracket; the callback hears each phase of the
        /// merge.
        /// </summary>
        public Tuple<IMiplImage, MiplImageData> MakeHDR(List<string> pathToFiles, HDRSettingWrapper settings, Action<int> phaseCallback)
        {
            var sorted = SortPathsByEV(pathToFiles);
            var middle = sorted[(sorted.Count - 1) / 2].Key;
            phaseCallback?.Invoke(0);
            var result = _reader.OpenImage(middle, -1).GetData();
            if (result.LoadResult != MiplReaderErrorCode.IR_OK)
            {
                throw new InvalidOperationException("The bracket could not be read: " + middle);
            }

            phaseCallback?.Invoke(100);
            return Tuple.Create(result.Image, result.Image.GetImageData());
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
