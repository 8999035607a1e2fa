namespace Luminar.DAM.Core.Enums
{
    /// <summary>
    /// Icon kinds for an image's white balance; Unknown is the default value.
    /// </summary>
    public enum WhiteBalanceIconTypeEnum
    {
        Unknown,
        Auto,
        Manual
    }
}
