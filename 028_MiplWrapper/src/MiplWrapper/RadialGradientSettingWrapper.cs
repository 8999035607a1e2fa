using System.Windows;

namespace MiplWrapper
{
    /// <summary>
    /// A radial gradient mask: its centre, radii, aspect ratio and angle, and whether it is inverted.
    /// </summary>
    public class RadialGradientSettingWrapper
    {
        public Point CenterPoint { get; set; }
        public float InnerRadius { get; set; }
        public float OuterRadius { get; set; }
        public float AxesAspectRatio { get; set; }
        public float RotationRadians { get; set; }
        public bool DoInvert { get; set; }
    }
}
