namespace Common.Infrastructure.Enums
{
    public enum LayerTypeEnum
    {
        /// <summary>
        /// Default value 0 means Image.
        /// </summary>
        Image = 0,
        Adjustment = 1,

        /// <summary>
        /// The same types under the names the editor core uses; the background is an image layer.
        /// </summary>
        ImageLayer = Image,
        AdjustmentLayer = Adjustment,
        BackgroundImage = Image,
        BackgroundLayer = Image,
        File = Image
    }
}
