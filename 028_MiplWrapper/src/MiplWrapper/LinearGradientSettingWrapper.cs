using System.Windows;

namespace MiplWrapper
{
    /// <summary>
    /// A linear gradient mask: its centre, angle and blend distance, and whether it subtracts from the mask.
    /// </summary>
    public class LinearGradientSettingWrapper
    {
        public Point CenterPoint { get; set; }
        public float RotationRadians { get; set; }
        public float BlendDistance { get; set; }
        public bool DoSubtract { get; set; }
    }
}
