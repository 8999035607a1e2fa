/*
 * Immutable brush value holding radius, opacity and softness, passed by value to Stroke and
 * Preview.
 */
namespace Common.ImageProcessing.Base
{
    public readonly struct RoundBrushSettings
    {
        public double Radius { get; }
        public double Opacity { get; }
        public double Softness { get; }

        public RoundBrushSettings(double radius, double opacity, double softness)
        {
            Radius = radius;
            Opacity = opacity;
            Softness = softness;
        }
    }
}
