namespace Common.Infrastructure.Enums
{
    public enum LayerTypeEnum
    {
        /// <summary>
        /// Default value 0 means Image.
        /// </summary>
        Image = 0,
        Adjustment = 1
    }
}
