namespace Common.Core.Storages
{
    /// <summary>
    /// The kind of layer a filter's effect description applies to: any, a raw image or another image.
    /// </summary>
    public enum EffectInfoTypeEnum
    {
        Normal,
        Raw,
        Img
    }
}
