namespace MiplWrapper
{
    /// <summary>
    /// A brush's opacity, radius and softness, as fractions.
    /// </summary>
    public class BrushSettingWrapper
    {
        public float Opacity { get; set; }
        public float Radius { get; set; }
        public float Softness { get; set; }
    }
}
