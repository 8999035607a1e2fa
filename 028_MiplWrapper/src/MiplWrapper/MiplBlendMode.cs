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

        public static explicit operator MiplBlendMode(mipl.BlendModeType mode) => new MiplBlendMode(mode);

        public static explicit operator mipl.BlendModeType(MiplBlendMode mode) => mode._mode;
    }
}
