/*
 * Holds one mask-brush preset as three values. Each starts at its Default constant and raises
 * change notification through SetProperty.
 */
using System;
using Common.MVVM;

namespace Common.Brush.ViewModels
{
    /// <summary>
    /// A brush preset of the mask brush: its size, softness and opacity.
    /// </summary>
    public class BrushPresetViewModel : ObservableItem, ICloneable
    {
        public const double DefaultSize = 50;
        public const double DefaultSoftness = 50;
        public const double DefaultOpacity = 100;

        private double _size = DefaultSize;
        private double _softness = DefaultSoftness;
        private double _opacity = DefaultOpacity;

        public double Size
        {
            get => _size;
            set => SetProperty(ref _size, value);
        }

        public double Softness
        {
            get => _softness;
            set => SetProperty(ref _softness, value);
        }

        public double Opacity
        {
            get => _opacity;
            set => SetProperty(ref _opacity, value);
        }

        /// <summary>
        /// Only the three values go into a new object, so editing the copy leaves this preset
        /// untouched.
        /// </summary>
        public object Clone()
        {
            return new BrushPresetViewModel { Size = Size, Softness = Softness, Opacity = Opacity };
        }
    }
}
