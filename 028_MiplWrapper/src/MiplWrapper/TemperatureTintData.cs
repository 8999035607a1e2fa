namespace MiplWrapper
{
    /// <summary>
    /// White balance of an image as the engine measured it.
    /// </summary>
    public class TemperatureTintData
    {
        public float Temperature;

        public float Tint;
    }
}
