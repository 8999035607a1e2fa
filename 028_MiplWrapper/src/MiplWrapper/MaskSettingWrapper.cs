namespace MiplWrapper
{
    /// <summary>
    /// A mask's feather and density.
    /// </summary>
    public class MaskSettingWrapper
    {
        public float Feather { get; set; }
        public float Density { get; set; }
    }
}
