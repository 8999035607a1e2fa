using System;

namespace Common.Infrastructure.Modes
{
    /// <summary>
    /// Steps a brush's size (in screen pixels) up and down within its range.
    /// </summary>
    public class BrushSizeHelper
    {
        public BrushSizeHelper()
            : this(10, 200)
        {
        }

        public BrushSizeHelper(int minBrushSize, int maxBrushSize)
        {
            MinBrushSize = minBrushSize;
            MaxBrushSize = maxBrushSize;
        }

        public int MinBrushSize { get; }

        public int MaxBrushSize { get; }

        public int IncreaseBrushSize(int size, int step) => ChangeBrushSize(size, Math.Abs(step));

        public int DecreaseBrushSize(int size, int step) => ChangeBrushSize(size, -Math.Abs(step));

        /// <summary>
        /// The size moved by the delta, kept within the range.
        /// </summary>
        public int ChangeBrushSize(int size, int delta) => Math.Clamp(size + delta, MinBrushSize, MaxBrushSize);
    }
}
