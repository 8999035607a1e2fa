using System;

namespace Common.Infrastructure.Modes
{
    /// <summary>
    /// Steps a brush size up and down (buttons, shortcuts, the mouse wheel) and keeps it within the
    /// tool's bounds.
    /// </summary>
    public class BrushSizeHelper
    {
        private const int DefaultMinBrushSize = 1;
        private const int DefaultMaxBrushSize = 500;

        public int MinBrushSize { get; }

        public int MaxBrushSize { get; }

        public BrushSizeHelper()
            : this(DefaultMinBrushSize, DefaultMaxBrushSize)
        {
        }

        public BrushSizeHelper(int minBrushSize, int maxBrushSize)
        {
            MinBrushSize = minBrushSize;
            MaxBrushSize = maxBrushSize;
        }

        public int IncreaseBrushSize(int size, int delta) => ChangeBrushSize(size, Math.Abs(delta));

        public int DecreaseBrushSize(int size, int delta) => ChangeBrushSize(size, -Math.Abs(delta));

        /// <summary>
        /// The size moved by the delta (negative: smaller), kept within the bounds.
        /// </summary>
        public int ChangeBrushSize(int size, int delta) => Math.Clamp(size + delta, MinBrushSize, MaxBrushSize);
    }
}
