// Stand-in for the engine's focus stacking (part of the image engine, not rebuilt): it stacks
// nothing, and the stacked image is the alignment reference shot as read.
using System;
using System.Collections.Generic;

namespace MiplWrapper
{
    /// <summary>
    /// Stacks shots focused at different distances into one image through the engine. The stand-in
    /// engine gives the alignment reference shot (the first when the index is out of range) as read.
    /// </summary>
    public sealed class MiplFocusStacking : IDisposable
    {
        private readonly MiplImageReader _reader = new MiplImageReader(new ResultFactory(), null);

        public IMiplImage MakeFocusStacking(List<string> pathToFiles, FocusStackingSettingsWrapper settings)
        {
            var index = settings.AlignmentReferenceImageIndex;
            var path = pathToFiles[index >= 0 && index < pathToFiles.Count ? index : 0];
            var result = _reader.OpenImage(path, -1).GetData();
            if (result.LoadResult != MiplReaderErrorCode.IR_OK)
            {
                throw new InvalidOperationException("The shot could not be read: " + path);
            }

            return result.Image;
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
