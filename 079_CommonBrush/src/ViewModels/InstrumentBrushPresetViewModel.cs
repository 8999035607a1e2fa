using System;
using Common.Brush.Models;
using Common.Cursors.DynamicCursors;
using Common.MVVM;

namespace Common.Brush.ViewModels
{
    /// <summary>
    /// A tool's brush preset: its size (the diameter in screen pixels, which the round cursor
    /// shows), softness and opacity (in percent).
    /// </summary>
    public class InstrumentBrushPresetViewModel : ObservableItem, ICloneable
    {
        public const int MinSize = 10;
        public const int MaxSize = 200;
        public const int DefaultSize = 50;

        public const int MinSoftness = 0;
        public const int MaxSoftness = 100;
        public const int DefaultSoftness = 50;

        public const int MinOpacity = 1;
        public const int MaxOpacity = 100;
        public const int DefaultOpacity = 100;

        private readonly DynamicRoundCursor _cursor;
        private int _size = DefaultSize;
        private int _softness = DefaultSoftness;
        private int _opacity = DefaultOpacity;

        public InstrumentBrushPresetViewModel(DynamicRoundCursor cursor)
        {
            _cursor = cursor;
            _cursor?.SetRadius(_size / 2);
        }

        public int Size
        {
            get => _size;
            set
            {
                if (SetProperty(ref _size, value))
                {
                    _cursor?.SetRadius(value / 2);
                }
            }
        }

        public int Softness
        {
            get => _softness;
            set => SetProperty(ref _softness, value);
        }

        /// <summary>
        /// The preset's picture, where it has one.
        /// </summary>
        public System.Windows.Media.ImageSource Image { get; set; }

        public int Opacity
        {
            get => _opacity;
            set => SetProperty(ref _opacity, value);
        }

        /// <summary>
        /// The preset's values, for the engine's brush.
        /// </summary>
        public BrushPresetModel Model => new BrushPresetModel { Size = Size, Softness = Softness, Opacity = Opacity };

        public object Clone()
        {
            return new InstrumentBrushPresetViewModel(_cursor) { Image = Image, Size = Size, Softness = Softness, Opacity = Opacity };
        }
    }
}
