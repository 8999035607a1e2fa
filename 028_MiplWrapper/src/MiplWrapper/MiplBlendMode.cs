/*
 * Wraps the engine's blend mode enum in a value type that implements IMiplBlendMode, so composer
 * code can handle blend modes without the engine type. Conversions both ways are explicit and keep
 * the value unchanged. The named static properties build fresh values, and ToString with TryParse
 * turns a mode into text and back. Equality and hashing follow the wrapped enum value.
 */
using System;
using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    /// <summary>
    /// Blend mode of a layer, convertible to and from the engine's blend mode by value; boxed, it
    /// is the IMiplBlendMode the composer interfaces pass around.
    /// </summary>
    public readonly struct MiplBlendMode : IMiplBlendMode
    {
        private readonly mipl.BlendModeType _mode;

        private MiplBlendMode(mipl.BlendModeType mode)
        {
            _mode = mode;
        }

        /// <summary>
        /// Nothing is checked here: an undefined enum value converts as is, unlike in TryParse.
        /// </summary>
        public static explicit operator MiplBlendMode(mipl.BlendModeType mode) => new MiplBlendMode(mode);

        public static explicit operator mipl.BlendModeType(MiplBlendMode mode) => mode._mode;

        /// <summary>
        /// Builds a new struct on each read, equal by value to any other Normal.
        /// </summary>
        public static MiplBlendMode Normal => new MiplBlendMode(mipl.BlendModeType.Normal);

        public static MiplBlendMode Overlay => new MiplBlendMode(mipl.BlendModeType.Overlay);

        public static MiplBlendMode Darken => new MiplBlendMode(mipl.BlendModeType.Darken);

        public static MiplBlendMode Multiply => new MiplBlendMode(mipl.BlendModeType.Multiply);

        public static MiplBlendMode ColorBurn => new MiplBlendMode(mipl.BlendModeType.ColorBurn);

        public static MiplBlendMode Lighten => new MiplBlendMode(mipl.BlendModeType.Lighten);

        public static MiplBlendMode Screen => new MiplBlendMode(mipl.BlendModeType.Screen);

        public static MiplBlendMode SoftLight => new MiplBlendMode(mipl.BlendModeType.SoftLight);

        public static MiplBlendMode HardLight => new MiplBlendMode(mipl.BlendModeType.HardLight);

        public static MiplBlendMode Difference => new MiplBlendMode(mipl.BlendModeType.Difference);

        public static MiplBlendMode Subtract => new MiplBlendMode(mipl.BlendModeType.Subtract);

        public static MiplBlendMode Hue => new MiplBlendMode(mipl.BlendModeType.Hue);

        public static MiplBlendMode Color => new MiplBlendMode(mipl.BlendModeType.Color);

        public static MiplBlendMode Luminosity => new MiplBlendMode(mipl.BlendModeType.Luminosity);

        /// <summary>
        /// The blend mode of this name, as ToString writes it; null for an unknown name.
        /// </summary>
        public static MiplBlendMode? TryParse(string name)
        {
            // Enum.TryParse is case-sensitive here and also accepts numeric text. So "Overlay"
            // succeeds and "overlay" gives null, and IsDefined rejects any number outside the
            // defined values.
            return Enum.TryParse(name, out mipl.BlendModeType mode) && Enum.IsDefined(mode) ? new MiplBlendMode(mode) : null;
        }

        public override string ToString() => _mode.ToString();

        public static bool operator ==(MiplBlendMode first, MiplBlendMode second) => first._mode == second._mode;

        public static bool operator !=(MiplBlendMode first, MiplBlendMode second) => first._mode != second._mode;

        /// <summary>
        /// Only another MiplBlendMode, boxed or not, can be equal; a different IMiplBlendMode type
        /// never is.
        /// </summary>
        public override bool Equals(object obj) => obj is MiplBlendMode other && other._mode == _mode;

        public override int GetHashCode() => _mode.GetHashCode();
    }
}
